// The device's console: boots the app with the draws service stand-in, then reads one action a
// line from standard input and prints the screen after each (see README.md).
using System;
using System.IO;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Path.GetTempPath(), "kinostats-phone");
            bool email = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--no-email-app") email = false;
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            using var phone = Phone.Boot(data, hasEmailApp: email);
            Console.WriteLine("draws service: " + phone.Server.KinoUrl);
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
                if (line.Trim() == "quit") break;
            }
            return 0;
        }
    }
}
