namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Messages of the model: SF057 warns that a model file comes from a newer version
    /// (Model.LoadFromFile). SpecDBDelete asks whether a specification kept in the central directory
    /// is copied into the study (SpecController); ApplicationName is the message boxes' caption.
    /// </summary>
    public static class Resource
    {
        public const string SF057 = "The model file version {0} is newer than the program's model version {1}; it is read as far as this version knows it.";
        public const string SpecDBDelete = "The specification {0} is in the central directory. Copy it into the current study?";
        public const string ApplicationName = "MetaPiping";
    }
}
