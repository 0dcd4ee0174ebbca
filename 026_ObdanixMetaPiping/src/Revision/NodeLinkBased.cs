/*
 * Models a link with a display brush, an external 3D point, static and dynamic friction values,
 * study and node names, and a list of connected nodes. Node1 through Node4 read the names of the
 * first four connected nodes through one shared index lookup, so each returns an empty string when
 * the list is too short.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Obdanix.MetaPiping.Revision
{
    public class NodeLinkBased
    {
        public SolidColorBrush Brush { get; set; }

        public Point3D ExternalPoint { get; set; }

        /// <summary>
        /// Starts empty, so all four Node properties return empty strings until nodes are added.
        /// </summary>
        public List<Node> ConnectedNodes { get; set; } = new List<Node>();

        public double StaticFriction { get; set; }

        public double DynamicFriction { get; set; }

        public string StudyName { get; set; }

        public string NodeName { get; set; }

        public string Node1
        {
            get
            {
                return CancelTest(0);
            }
        }

        public string Node2
        {
            get
            {
                return CancelTest(1);
            }
        }

        public string Node3
        {
            get
            {
                return CancelTest(2);
            }
        }

        public string Node4
        {
            get
            {
                return CancelTest(3);
            }
        }

        private string CancelTest(int e)
        {
            // Returns an empty string past the end instead of throwing: with two connected nodes,
            // Node3 (index 2) returns "".
            if (e >= ConnectedNodes.Count)
            {
                return "";
            }
            return ConnectedNodes[e].Name;
        }

        internal static bool ResetDescriptor()
        {
            return true;
        }

        internal static bool DefineDescriptor()
        {
            return false;
        }
    }
}
