namespace Obdanix.MetaPiping.Project
{
    /// <summary>
    /// The 64-pixel icon the Repository's name prompts show: its folder and file, as the ribbon's
    /// add-study button names them.
    /// </summary>
    public static class ObdanixGraphRsc
    {
        public const string IconPath64 = "/Obdanix.MetaPiping.Project;component/External/";
        public const string IconName64 = "project.png";
    }
}
