// Stand-in for the public draws service that the app downloads each day's draws from: a small HTTP
// server on 127.0.0.1 whose draws are computed, the same every time, from the date and the draw's slot.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace DrawsService
{
    // One draw: Time is Greek local time, DrawTime the same instant in epoch milliseconds,
    // Numbers the 20 numbers in drawing order.
    public sealed record Draw(long DrawId, long DrawTime, DateTime Time, int[] Numbers, int Bonus, int WinningColumn);

    public sealed class DrawsServer : IDisposable
    {
        public const string BasePath = "/draws/v3.0/1100/draw-date/";
        static readonly TimeZoneInfo Athens = TimeZoneInfo.FindSystemTimeZoneById("Europe/Athens");
        static readonly DateTime FullDaysFrom = new DateTime(2021, 2, 18);

        readonly HttpListener listener = new HttpListener();
        readonly List<string> requests = new List<string>();

        public int Port { get; }
        public string KinoUrl => $"http://127.0.0.1:{Port}{BasePath}";
        public Func<DateTime> Now { get; set; } = () => TimeZoneInfo.ConvertTime(DateTime.UtcNow, Athens);
        // How long each answer takes to arrive, as on a slow network.
        public TimeSpan Delay { get; set; } = TimeSpan.Zero;
        // Answers wait until this task ends, as on a network that is slow for as long as a test needs.
        public Task Hold { get; set; } = Task.CompletedTask;
        public List<string> Requests { get { lock (requests) return new List<string>(requests); } }
        public int RequestCount { get { lock (requests) return requests.Count; } }
        int answering; long lastAnswer;
        // True when no request is being answered and none was answered within the span.
        public bool QuietFor(TimeSpan span) => System.Threading.Volatile.Read(ref answering) == 0
            && DateTime.UtcNow.Ticks - System.Threading.Interlocked.Read(ref lastAnswer) >= span.Ticks;

        DrawsServer(int port)
        {
            Port = port;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Serve);
        }

        // On a free port of 127.0.0.1.
        public static DrawsServer Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new DrawsServer(port);
        }

        public void WriteOverlay(string path) =>
            System.IO.File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<resources>\n  <string name=\"KinoUrl\">"
                + KinoUrl + "</string>\n</resources>\n");

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; } // stopped
                await Hold.ConfigureAwait(false);
                System.Threading.Interlocked.Increment(ref answering);
                if (Delay > TimeSpan.Zero) await Task.Delay(Delay).ConfigureAwait(false);
                try { Answer(ctx); }
                catch (Exception e) { Console.Error.WriteLine("DrawsServer: " + e); ctx.Response.Abort(); }
                finally { lastAnswer = DateTime.UtcNow.Ticks; System.Threading.Interlocked.Decrement(ref answering); }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var url = ctx.Request.Url;
            lock (requests) requests.Add(url.PathAndQuery);
            var res = ctx.Response;
            string body = Body(url.AbsolutePath, ctx.Request.QueryString, Now());
            res.StatusCode = body == null ? 404 : 200;
            res.ContentType = body == null ? "text/plain" : "application/json; charset=utf-8";
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not Found");
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }

        // The JSON for a path and query, or null when the path is not a day range.
        static string Body(string path, System.Collections.Specialized.NameValueCollection query, DateTime now)
        {
            if (!path.StartsWith(BasePath, StringComparison.Ordinal)) return null;
            string[] parts = path.Substring(BasePath.Length).Trim('/').Split('/');
            if (parts.Length != 2
                || !DateTime.TryParseExact(parts[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)
                || !DateTime.TryParseExact(parts[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var to))
                return null;
            var draws = new List<Draw>();
            for (var day = from; day <= to && day <= now.Date; day = day.AddDays(1)) draws.AddRange(DrawsOf(day, now));
            if (query["sort"] == "desc") draws.Reverse();
            int limit = int.TryParse(query["limit"], out var l) && l >= 0 ? l : int.MaxValue;
            int page = int.TryParse(query["page"], out var p) && p >= 0 ? p : 0;
            var content = draws.Skip((int)Math.Min((long)page * limit, int.MaxValue)).Take(limit).Select(d => new
            {
                drawId = d.DrawId,
                drawTime = d.DrawTime,
                winningNumbers = new { list = d.Numbers, bonus = new[] { d.Bonus }, sidebets = new { winningColumn = d.WinningColumn } }
            });
            return JsonSerializer.Serialize(new { content });
        }

        // The draws of a Greek day that are already drawn at `now` (Greek time), in time order.
        public static List<Draw> DrawsOf(DateTime day, DateTime now)
        {
            day = day.Date;
            int slots = day < FullDaysFrom ? 180 : 192;
            var list = new List<Draw>();
            for (int slot = 0; slot < slots; slot++)
            {
                var time = day.AddHours(8).AddMinutes(5 * slot);
                if (time > now) break;
                long ms = new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(time, DateTimeKind.Unspecified), Athens)).ToUnixTimeMilliseconds();
                int[] numbers = NumbersOf(day, slot);
                long id = (long)(day - new DateTime(2000, 1, 1)).TotalDays * 192 + slot + 1;
                list.Add(new Draw(id, ms, time, numbers, numbers[19], WinningColumn(numbers)));
            }
            return list;
        }

        // 20 distinct numbers 1..80 from a splitmix64 generator seeded with yyyymmdd * 1000 + slot.
        static int[] NumbersOf(DateTime day, int slot)
        {
            ulong state = (ulong)((day.Year * 10000 + day.Month * 100 + day.Day) * 1000L + slot);
            var numbers = new List<int>(20);
            while (numbers.Count < 20)
            {
                state += 0x9E3779B97F4A7C15UL;
                ulong z = state;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                z ^= z >> 31;
                int n = (int)(z % 80) + 1;
                if (!numbers.Contains(n)) numbers.Add(n);
            }
            return numbers.ToArray();
        }

        // The last digit (10 for 0) holding most numbers; on a tie the one whose count reached the
        // maximum first in drawing order.
        public static int WinningColumn(int[] numbers)
        {
            var count = new int[10];
            foreach (int n in numbers) count[n % 10]++;
            int max = count.Max();
            var running = new int[10];
            foreach (int n in numbers)
                if (++running[n % 10] == max) return n % 10 == 0 ? 10 : n % 10;
            return 0;
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        public void Dispose() => Stop();
    }
}
