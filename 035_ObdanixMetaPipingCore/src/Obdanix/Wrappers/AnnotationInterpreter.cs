namespace Obdanix.Wrappers
{
    internal partial class AnnotationInterpreter
    {
        // Hidden-string and hidden-flag members that the callers use and no file holds: written with
        // the called signatures only; they decode nothing (a string is empty, a flag is false).
        internal static string HiddenString(int id) { return ""; }

        internal static string Issue(Obdanix.MetaPiping.Core.MetaPiping.MetaPipingPrecompiledAliases id) { return ""; }

        internal static bool PrepareIssuer(int id) { return false; }

        internal static byte[] CheckIssuer(byte[] data) { return null; }

        private static System.Security.Cryptography.SymmetricAlgorithm LoginIssuer() { return null; }
    }
}
