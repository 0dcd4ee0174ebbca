/*
 * Keeps a graph of named nodes and the connections between node controls, and loads it from or
 * saves it to a JSON file with Newtonsoft.Json. Every method reads or changes the shared
 * graphModel field, which LoadFromFile replaces with a new object. Loading removes any connection
 * whose source and target node names are equal. Connection lookups compare strings exactly. The
 * add and delete methods use them so that an identical connection is never added twice and a
 * missing connection is quietly ignored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Project
{
    public class GraphViewModel
    {
        /// <summary>
        /// LoadFromFile puts a new instance here, so a reference to the old graphModel taken
        /// earlier no longer sees later changes.
        /// </summary>
        public GraphModel graphModel;

        /// <summary>
        /// Starts with an empty model, so the methods can be used before any file is loaded.
        /// </summary>
        public GraphViewModel()
        {
            graphModel = new GraphModel();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            graphModel.GraphNodes.Clear();
            graphModel.GraphConnections.Clear();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool LoadFromFile(string filename)
        {
            bool tmpResult = false;

            List<GraphConnectionModel> tmpGraphConnectionModels;

            if (System.IO.File.Exists(filename) == false)
            {
                graphModel = new GraphModel();
                SaveToFile(filename);
            }
            else
            {
                try
                {
                    // Open and read the file contents
                    string FileContents = System.IO.File.ReadAllText(filename);

                    // Deserialize to graph model
                    graphModel = JsonConvert.DeserializeObject<GraphModel>(FileContents) ?? new GraphModel();
                }
                // File has wrong content
                catch (InvalidCastException)
                {
                    graphModel = new GraphModel();
                    // Save the sample file as new
                    SaveToFile(filename);
                }
                // Set after the try/catch, so it is also true when the catch replaced the contents
                // with an empty model.
                tmpResult = true;
            }

            // Remove parts with connection to itself
            tmpGraphConnectionModels = new List<GraphConnectionModel>();
            // A connection counts as a self-loop by node name alone, so A.out to A.in is removed
            // even though the control names differ.
            foreach (GraphConnectionModel element in graphModel.GraphConnections)
            {
                if (element.SourceNodeName == element.TargetNodeName)
                    tmpGraphConnectionModels.Add(element);
            }

            // Removal happens in a second loop because removing items from a List while a foreach
            // walks it throws InvalidOperationException.
            foreach (GraphConnectionModel element in tmpGraphConnectionModels)
                graphModel.GraphConnections.Remove(element);

            return tmpResult;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SaveToFile(string filename)
        {
            string FileContents ="";

            // Serialize graph to text, but skip if file path is not exist
            FileContents = JsonConvert.SerializeObject(graphModel);
            {
                // If the target directory does not exist, the method returns without writing and
                // without any error.
                if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(filename)) == false)
                    return;
            }

            // Save contents to file
            try
            {
                // Overwrites any existing file. Only UnauthorizedAccessException is caught, so
                // other IO exceptions reach the caller.
                System.IO.File.WriteAllText(filename, FileContents);
            }
            // Do not handle error
            catch (UnauthorizedAccessException)
            {
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void GetGraphNodePosition(string nodeName, out double X, out double Y)
        {
            // Uses the first node with an exactly equal name.
            foreach (GraphNodeModel element in graphModel.GraphNodes)
            {
                if (element.NodeName == nodeName)
                {
                    X = element.NodeX;
                    Y = element.NodeY;
                    return;
                }
            }

            // Unknown names get the fixed position (100, 100) rather than an error.
            X = 100.0;
            Y = 100.0;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public GraphNodeModel AddGraphNode(string nodeName, string nodeTag, double X, double Y)
        {
            GraphNodeModel tmpGraphNodeModel;

            tmpGraphNodeModel = new GraphNodeModel();
            tmpGraphNodeModel.NodeName = nodeName;
            tmpGraphNodeModel.NodeTag = nodeTag;

            tmpGraphNodeModel.NodeX = X;
            tmpGraphNodeModel.NodeY = Y;

            graphModel.GraphNodes.Add(tmpGraphNodeModel);

            return tmpGraphNodeModel;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void DeleteGraphNode(string nodeName)
        {
            // Removes only the first matching node. The break is needed because continuing the
            // foreach after Remove would throw. Connections that name this node are left in place.
            foreach (GraphNodeModel element in graphModel.GraphNodes)
            {
                if (element.NodeName == nodeName)
                {
                    graphModel.GraphNodes.Remove(element);
                    break;
                }
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void DeleteGraphConnection(string sourceNodeName, string sourceControlName, string targetNodeName, string targetControlName)
        {
            GraphConnectionModel tmpGraphConnectionModel = null;

            tmpGraphConnectionModel = FindGraphConnection(sourceNodeName, sourceControlName, targetNodeName, targetControlName);

            if (tmpGraphConnectionModel != null)
                graphModel.GraphConnections.Remove(tmpGraphConnectionModel);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void DeleteGraphConnection(string targetNodeName, string targetControlName)
        {
            GraphConnectionModel tmpGraphConnectionModel;

            tmpGraphConnectionModel = FindGraphConnection(targetNodeName, targetControlName);

            if (tmpGraphConnectionModel != null)
                graphModel.GraphConnections.Remove(tmpGraphConnectionModel);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public GraphConnectionModel FindGraphConnection(string sourceNodeName, string sourceControlName, string targetNodeName, string targetControlName)
        {
            GraphConnectionModel tmpGraphConnectionModel = null;

            tmpGraphConnectionModel = null;

            // All four fields must match with case-sensitive string equality. The first match is
            // returned, or null if there is none.
            foreach (GraphConnectionModel element in graphModel.GraphConnections)
            {
                if (element.SourceNodeName == sourceNodeName)
                {
                    if (element.TargetNodeName == targetNodeName)
                    {
                        if (element.SourceControlName == sourceControlName)
                        {
                            if (element.TargetControlName == targetControlName)
                            {
                                tmpGraphConnectionModel = element;
                                break;
                            }
                        }
                    }
                }
            }

            return tmpGraphConnectionModel;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public GraphConnectionModel FindGraphConnection(string targetNodeName, string targetControlName)
        {
            GraphConnectionModel tmpGraphConnectionModel = null;

            tmpGraphConnectionModel = null;

            // Ignores the source and returns the first connection ending at the given node and
            // control, or null.
            foreach (GraphConnectionModel element in graphModel.GraphConnections)
            {
                if (element.TargetControlName == targetControlName)
                {
                    if (element.TargetNodeName == targetNodeName)
                    {
                        tmpGraphConnectionModel = element;
                        break;
                    }
                }
            }

            return tmpGraphConnectionModel;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void AddGraphConnection(
            string sourceNodeName,
            string sourceControlName,
            string targetNodeName,
            string targetControlName
            )
        {
            GraphConnectionModel tmpGraphConnectionModel;

            // Prevents exact duplicates. Adding A.out to B.in twice leaves one connection, but
            // A.out to B.in2 is added as a separate one.
            if (FindGraphConnection(sourceNodeName, sourceControlName, targetNodeName, targetControlName) != null)
                return;

            tmpGraphConnectionModel = new GraphConnectionModel();
            tmpGraphConnectionModel.SourceNodeName = sourceNodeName;
            tmpGraphConnectionModel.SourceControlName = sourceControlName;

            tmpGraphConnectionModel.TargetNodeName = targetNodeName;
            tmpGraphConnectionModel.TargetControlName = targetControlName;
            graphModel.GraphConnections.Add(tmpGraphConnectionModel);
        }
    }
}
