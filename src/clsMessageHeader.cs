namespace PSTtoMBOXConverter
{
    // One row of the message list; the list's columns show these properties by name.
    public class clsMessageHeader
    {
        public int no { get; set; }

        public bool Att { get; set; }

        public string From { get; set; }

        public string Subject { get; set; }

        public string Date { get; set; }
    }
}
