/*
 * Holds one time-history load event: counts, function IDs, a table of time-history values, and a
 * map from model nodes to the dynamic force and moment on each. LoadFromFile fills it by reading
 * the text that SaveToFile writes, and ReadThfFile fills it by copying from a THistReader.
 * DeepClone and SaveToFile loop by NbFunctions and NbTimeSteps rather than by array lengths, so
 * those counts must agree with the arrays. Only Name passes through GetProperties and
 * SetProperties.
 */
using System.Text;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class THFEvent : IDuplicatable, ISerializable
    {
        private string m_Name;
        public string Name { get { return m_Name; } set { m_Name = value; } }
        private string m_Title;
        public string Title { get { return m_Title; } set { m_Title = value; } }
        
        // NOTE: there should be as many functions as there are distinct non-zero function indexes in the dynamic node loads
        public int NbFunctions;
        // The number of time steps in all of the functions
        public int NbTimeSteps;

        // FunctionIDs[k] is the ID of the function used for node load k
        public string[] FunctionIDs;
        // TimeHistories[n,k] is the nth value in time history column k
        public double[,] TimeHistories;

        // The nodes that have dynamic node loads (force and/or moment)
        private Dictionary<Node, DynamicNodeLoad> m_NodeLoads;

        public THFEvent()
        {
            // Starts empty so that LoadFromFile and ReadThfFile can clear and fill it directly.
            m_NodeLoads = new Dictionary<Node, DynamicNodeLoad>();
        }
        public Dictionary<Node, DynamicNodeLoad> NodeLoads { get { return m_NodeLoads; } set { m_NodeLoads = value; } }

        public object ShallowClone()
        {
            // MemberwiseClone copies field references, so the clone shares the arrays and the
            // NodeLoads dictionary with this event.
            return MemberwiseClone();
        }

        public object DeepClone()
        {
            int i, j;

            // Starts from a memberwise copy and then gives the clone its own arrays; NodeLoads
            // stays shared with the original.
            var theTHFEvent = (THFEvent)MemberwiseClone();
            // Every row is NbFunctions+1 wide, the width the loaders allocate, so copying indexes
            // 0 through NbFunctions inclusive covers every column. For example, NbFunctions 2 and
            // NbTimeSteps 3 copy a 3 by 3 table.
            theTHFEvent.TimeHistories = new double[NbTimeSteps, NbFunctions+1];	// NOTE: NbFunctions+1
            for (i = 0; i < NbTimeSteps; i++)
                for (j = 0; j <= NbFunctions; j++)	// NOTE: <=
                    theTHFEvent.TimeHistories[i, j] = TimeHistories[i, j];

            theTHFEvent.FunctionIDs = new string[NbFunctions];
            for (j = 0; j < NbFunctions; j++)
                theTHFEvent.FunctionIDs[j] = FunctionIDs[j];
            return theTHFEvent;
        }

        public void ShallowCopy(object other)
        {
            // Copies references, not contents, so both events then share the same arrays and
            // node-load dictionary.
            var theTHFEvent = (THFEvent)other;

            NbFunctions = theTHFEvent.NbFunctions;
            NbTimeSteps = theTHFEvent.NbTimeSteps;
            TimeHistories = theTHFEvent.TimeHistories;
            FunctionIDs = theTHFEvent.FunctionIDs;
            Name = theTHFEvent.Name;
            Title = theTHFEvent.Title;
            NodeLoads = theTHFEvent.NodeLoads;
        }

        public Dictionary<string, object> GetProperties(Model aModel)
        {
            return new Dictionary<string, object>
                {
                    { "Name", Name },
                };
        }

        public void SetProperties(Dictionary<string, object> aProperties, Model aModel, int aVersion)
        {
            Name = (string)aProperties["Name"];
        }

        public void SaveToFile(string filename)
        {
            // save to file
            try
            {
                // Overwrites any existing file with ISO-8859-1 text in the layout LoadFromFile
                // reads. The layout is name, title, the three counts, the function IDs, one line
                // per node load, then one line per time step.
                using (StreamWriter writetext = new StreamWriter(filename, false, Encoding.GetEncoding("iso-8859-1")))
                {
                    writetext.WriteLine(Name);
                    writetext.WriteLine(Title);
                    writetext.WriteLine("{0} {1} {2}", NbFunctions, NbTimeSteps, NodeLoads.Count);
                    writetext.WriteLine(string.Join("\t", FunctionIDs));
                    // Each load line has nine tab-separated fields: node name, force X Y Z, force
                    // function, moment X Y Z, moment function.
                    foreach (var theEntry in NodeLoads)
                        writetext.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}", theEntry.Key.Name, theEntry.Value.Force.X, theEntry.Value.Force.Y, theEntry.Value.Force.Z, 
                                            theEntry.Value.ForceFunction, theEntry.Value.Moment.X, theEntry.Value.Moment.Y, theEntry.Value.Moment.Z, theEntry.Value.MomentFunction);
                    var tabbits = new string[NbFunctions + 1];
                    for (int it = 0; it < NbTimeSteps; it++)
                    {
                        for (int k = 0; k <= NbFunctions; k++)	// NOTE: <=
                            tabbits[k] = TimeHistories[it, k].ToString();
                        writetext.WriteLine(string.Join("\t", tabbits));
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are shown in a message box and not rethrown, so the caller cannot tell
                // whether the save succeeded.
                MessageBox.Show(e.Message);
            }
        }

        public bool LoadFromFile(string filename, Model model)
        {
            try
            {
                using (StreamReader readtext = new StreamReader(filename, Encoding.GetEncoding("iso-8859-1")))
                {
                    string[] bits;

                    Name = readtext.ReadLine();	// The name
                    Title = readtext.ReadLine();
                    // This line holds the function, time-step and node-load counts. A field that
                    // fails to parse becomes 0, and a line with fewer than three fields throws on
                    // indexing into the catch.
                    bits = readtext.ReadLine().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    int.TryParse(bits[0], out NbFunctions);	// Number of functions
                    int.TryParse(bits[1], out NbTimeSteps);	// Number of time steps
                    int nLoads;
                    int.TryParse(bits[2], out nLoads);

                    if (NbFunctions == 0) throw new System.Exception("Number of functions is zero.");
                    // IDs are split on spaces as well as tabs, and their number must equal
                    // NbFunctions. For example, with NbFunctions 2 the line "F1\tF2" passes and
                    // "F1" alone throws.
                    FunctionIDs = readtext.ReadLine().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (FunctionIDs.Length != NbFunctions) throw new System.Exception("Mismatch in number of function IDs.");

                    NodeLoads.Clear();
                    for (int k = 0; k < nLoads; k++)
                    {
                        bits = readtext.ReadLine().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                        // Loads are matched to model nodes by name, and one unknown name aborts
                        // the whole load.
                        var theNode = model.Nodes.Find(n => n.Name == bits[0]);
                        if (theNode == null) throw new System.Exception("Unknown node number " + bits[0]);
                        double.TryParse(bits[1], out var fx);
                        double.TryParse(bits[2], out var fy);
                        double.TryParse(bits[3], out var fz);
                        int.TryParse(bits[4], out var nfx);
                        double.TryParse(bits[5], out var mx);
                        double.TryParse(bits[6], out var my);
                        double.TryParse(bits[7], out var mz);
                        int.TryParse(bits[8], out var nmx);
                        var theLoad = new DynamicNodeLoad { Force = new Vector3D(fx, fy, fz), ForceFunction = nfx, Moment = new Vector3D(mx, my, mz), MomentFunction = nmx };
                        // Uses indexer assignment, so a node listed twice keeps the values from
                        // its last line instead of throwing.
                        NodeLoads[theNode] = theLoad;
                    }
 
                    // Rows are NbFunctions+1 wide to match SaveToFile. Each line needs at least
                    // that many fields, or indexing throws into the catch.
                    TimeHistories = new double[NbTimeSteps, NbFunctions + 1]; // NOTE: NbFunctions + 1
                    for (int k = 0; k < NbTimeSteps; k++)
                    {
                        bits = readtext.ReadLine().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                        for (int k2 = 0; k2 <= NbFunctions; k2++) // NOTE: <=
                            double.TryParse(bits[k2], out TimeHistories[k, k2]);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Zeroes the counts and clears the node loads so that loops driven by the counts
                // see an empty event. Name, Title and the arrays keep whatever was read before the
                // error.
                MessageBox.Show(e.Message);
                NbFunctions = 0;
                NbTimeSteps = 0;
                NodeLoads.Clear();
                return false;
            }
            return true;
        }

        //-------------------------------------- Import THF file ----------------------------------------//
        public bool ReadThfFile(string filename, Model model)
        {
            try
            {
                // Read the THF info
                var reader = new THistReader(filename, model);
                NbFunctions = reader.NbFunctions;
                NbTimeSteps = reader.NbTimeSteps;
                FunctionIDs = new string[reader.NbFunctions];
                for (int k = 0; k < reader.NbFunctions; k++)
                    FunctionIDs[k] = reader.FunctionIDs[k];
                TimeHistories = new double[reader.NbTimeSteps, reader.NbFunctions + 1];
                for (int i = 0; i < reader.NbTimeSteps; i++)
                    for (int j = 0; j < reader.NbFunctions + 1; j++)
                        TimeHistories[i, j] = reader.TimeHistories[i, j];

                NodeLoads.Clear();
                // The reader gives forces and moments as separate entries, and entries for the
                // same node merge into one load. For example, a force on function 1 and a moment
                // on function 2 at node N give one load with both set.
                foreach (var theForce in reader.Forces)
                {
                    if (theForce.Node == null) continue;
                    DynamicNodeLoad theLoad;
                    // A new load keeps a zero vector and function 0 on whichever side no entry
                    // sets.
                    if (!NodeLoads.TryGetValue(theForce.Node, out theLoad)) theLoad = new DynamicNodeLoad();
                    if (theForce.IsForce)
                    {
                        theLoad.Force = theForce.Force;
                        theLoad.ForceFunction = theForce.FunctionIndex;
                    }
                    else
                    {
                        theLoad.Moment = theForce.Force;
                        theLoad.MomentFunction = theForce.FunctionIndex;
                    }
                    // Stores a new load, or reassigns the same object for an existing one. A later
                    // entry of the same kind for a node replaces the earlier one.
                    NodeLoads[theForce.Node] = theLoad;
                }
            }
            catch (System.Exception e)
            {
                // Unlike LoadFromFile, this catch does not reset fields that were already
                // assigned.
                MessageBox.Show(e.Message);
                return false;
            }
            return true;
        }

    }
}
