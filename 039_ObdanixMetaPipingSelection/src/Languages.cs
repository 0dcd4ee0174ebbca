namespace Obdanix.MetaPiping.Selection
{
    /// <summary>
    /// Keys of the texts this part asks the application to translate.
    /// </summary>
    public static class Languages
    {
        public const string MSG_END = "MSG_END";
    }
}
