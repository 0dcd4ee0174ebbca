// Other half of the Python part's hidden-string and hidden-flag table, with the called signatures
// only. The table's data is not in the project and is not decoded: a string returns "".
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace Obdanix.Python.Importers
{
    internal partial class ValueRecordImporter
    {
        private static Byte[] _SpecificationImporter = new Byte[0];
        private static Byte[] listImporter = new Byte[0];

        internal static String WriteTask(Int32 aq) => "";

        private static SymmetricAlgorithm RateTask() => null;

        private static Byte[] OrderTask(String aValue) => new Byte[0];

        private static Object ViewTask(Assembly aAssembly) => "";
    }
}
