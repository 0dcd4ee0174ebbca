using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Stand-in for the reader of PIPESTRESS time-history (.thf) files that THFEvent.ReadThfFile
    /// imports: that program's file layout is not in the project, so no file is read and the
    /// import reports its failure as ReadThfFile does for a file it can't read. Only the members
    /// the importer uses.
    /// </summary>
    public class THistReader
    {
        /// <summary>One force or moment of the file, on a node of the model.</summary>
        public class THistForce
        {
            public Node Node;
            public bool IsForce;
            public Vector3D Force;
            public int FunctionIndex;
        }

        public int NbFunctions;
        public int NbTimeSteps;
        public string[] FunctionIDs;
        public double[,] TimeHistories;
        public List<THistForce> Forces = new List<THistForce>();

        public THistReader(string filename, Model model)
        {
            throw new System.NotSupportedException("PIPESTRESS time-history files can't be read here: " + filename);
        }
    }
}
