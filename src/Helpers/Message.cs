/*
 * Holds a title and a content string as one message.
 */
namespace KinoStats.Helpers
{
    public class Message
    {
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
