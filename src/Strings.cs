/*
 * appTitle gives the about dialog its caption and its first line.
 */
namespace PSTtoMBOXConverter
{
    // The program's plain resource texts.
    public static class Strings
    {
        public const string appTitle = "PST to MBOX Converter";
        public const string appTitleTrial = "PST to MBOX Converter - Trial Version";
        public const string unlimited = "Licensed: unlimited";
        public const string days = "Trial version";
        public const string facebook = "https://www.facebook.com/";
    }
}
