using Obdanix.Lists;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Names of the study-local library files that SpecController reads and writes in a study folder.
    /// </summary>
    public static class Global
    {
        // The extension the specification libraries use (SpecificationLibraryViewModel.GetLibraryFullPath).
        public static string SpecificationExtension { get { return MethodDispatcher.HiddenString(1288); } }

        public static string SpecificationFilename { get { return "Specification" + SpecificationExtension; } }

        public const string PipingLibraryFilename = "PipingLibrary.psg";

        public const string MaterialLibraryFilename = "MaterialLibrary.mat";

        public const string BeamSectionLibraryFilename = "BeamSectionLibrary.bsl";
    }
}
