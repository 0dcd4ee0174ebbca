namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Messages of the model: SF057 warns that a model file comes from a newer version
    /// (Model.LoadFromFile).
    /// </summary>
    public static class Resource
    {
        public const string SF057 = "The model file version {0} is newer than the program's model version {1}; it is read as far as this version knows it.";
    }
}
