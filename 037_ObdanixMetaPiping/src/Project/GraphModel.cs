/*
 * Holds a node graph as plain data: GraphModel owns a list of GraphNodeModel entries, a list of
 * GraphConnectionModel entries, a zoom level and a view position. Connections point at nodes and
 * controls by name strings, not by object reference, so renaming a node without updating the
 * matching connection entries leaves those connections naming a node that no longer exists.
 * SolverGraphNode and ThfGraphNode read and write NodeX, NodeY and NodeDatas, and they call a save
 * action after each change.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaPiping.Project
{
    #region Declarations
    /// <summary>
    /// The saved state of one diagram node: a name, a tag, a stored position and a list of string
    /// slots that each node kind reads by index.
    /// </summary>
    public class GraphNodeModel
    {
        /// <summary>
        /// SolverGraphNode copies this into the control's Name and passes it to the frame-naming
        /// function, so the frame names depend on it too.
        /// </summary>
        string m_NodeName;
        string m_NodeTag;
        /// <summary>
        /// The stored Y is 36 greater than the control's Position.Y, because the node classes add
        /// 36 on save and SolverGraphNode subtracts it on load. For example, a control at Y=100 is
        /// stored as 136.
        /// </summary>
        double m_NodeX;
        double m_NodeY;
        /// <summary>
        /// Both node classes read and write index 0 without adding an element first, so a list left
        /// empty by the constructor makes those accesses throw ArgumentOutOfRangeException.
        /// SolverGraphNode keeps a combo-box index as text in slot 0, and ThfGraphNode keeps a file
        /// name there.
        /// </summary>
        List<string> m_NodeDatas;

        public GraphNodeModel()
        {
            // Starts empty rather than null, but the NodeDatas setter accepts any list, including
            // null.
            m_NodeDatas = new List<string>();
        }

        public string NodeName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_NodeName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_NodeName = value; }
        }
        public string NodeTag
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_NodeTag; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_NodeTag = value; }
        }
        public double NodeX
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_NodeX; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_NodeX = value; }
        }
        public double NodeY
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_NodeY; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_NodeY = value; }
        }
        public List<string> NodeDatas
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_NodeDatas; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_NodeDatas = value; }
        }
    }
    /// <summary>
    /// One edge of the graph: each end is named by a node name plus a control name within that
    /// node. Nothing here checks that a node with that name exists.
    /// </summary>
    public class GraphConnectionModel
    {
        string m_SourceNodeName;
        string m_TargetNodeName;
        string m_SourceControlName;
        string m_TargetControlName;

        public string SourceNodeName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_SourceNodeName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_SourceNodeName = value; }
        }
        public string TargetNodeName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_TargetNodeName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_TargetNodeName = value; }
        }
        public string SourceControlName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_SourceControlName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_SourceControlName = value; }
        }
        public string TargetControlName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_TargetControlName; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_TargetControlName = value; }
        }
    }
    /// <summary>
    /// The whole graph together with its view settings, meaning zoom and scroll position.
    /// </summary>
    public class GraphModel
    {
        /// <summary>
        /// Defaults to 0; nothing in this class sets or checks it.
        /// </summary>
        int m_Version;
        List<GraphNodeModel> m_GraphNodes;
        List<GraphConnectionModel> m_GraphConnections;

        /// <summary>An empty graph, shown at the default zoom.</summary>
        public GraphModel()
        {
            // Both lists start empty so callers can add to them without a null check; the setters
            // can still replace them with null.
            m_GraphNodes = new List<GraphNodeModel>();
            m_GraphConnections = new List<GraphConnectionModel>();
            zoom = 1;
        }
        public int Version
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_Version; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_Version = value; }
        }
        /// <summary>
        /// zoom, positionX and positionY are public fields rather than properties; the two
        /// positions start at 0.
        /// </summary>
        public double zoom;
        public double positionX;
        public double positionY;
        /// <summary>
        /// Returns the live list, so additions made by callers change this model directly.
        /// </summary>
        public List<GraphNodeModel> GraphNodes
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_GraphNodes; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_GraphNodes = value; }
        }
        public List<GraphConnectionModel> GraphConnections
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_GraphConnections; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { m_GraphConnections = value; }
        }
    }
    #endregion
}
