namespace PSTtoMBOXConverter
{
    // The program's settings, handed to the about dialog.
    public class InitSetting
    {
    }
}
