// Stands in for the BeamStress model library's converter from a .bst structure file to a META-L
// model. The library and the .bst format are not in the project, so nothing is converted: the call
// reports failure and writes no file.
namespace Obdanix.BSTModel.Core
{
    public static class BstConverter
    {
        public static bool ConvertToMetal(string aBstFilename, string aMetalFilename)
        {
            return false;
        }
    }
}
