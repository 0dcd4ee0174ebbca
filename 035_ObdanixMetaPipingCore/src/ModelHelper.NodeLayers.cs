/*
 * Static ModelHelper utilities that have no state of their own and read only the arguments they
 * are given. They compute an element's local X axis from its direction and decide node visibility
 * from element layers, recursing through node names for one special case. They also find the node
 * link that contains a node, build a product version label from an updater executable's file
 * version, and gather the distinct nodes used by a set of elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    public static partial class ModelHelper
    {
        /// <summary>
        /// The direction is normalized first. A vertical direction (X and Z both zero) uses global
        /// X. Any other direction uses global Y crossed with it, which gives a horizontal axis at
        /// right angles to the element. For example, direction (1,0,0) gives (0,0,-1).
        /// </summary>
        public static void GetLocalXDir(Vector3D aElementDirection, out double aXx, out double aXy, out double aXz)
        {
            Vector3D localDirection, vectorh;
            vectorh = aElementDirection / aElementDirection.Length;

            if (vectorh.Z == 0 && vectorh.X == 0)
                localDirection = new Vector3D(1, 0, 0);
            else
                localDirection = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vectorh);
            localDirection.Normalize();
            aXx = localDirection.X;
            aXy = localDirection.Y;
            aXz = localDirection.Z;
        }

        public static bool IsNodeLayeredVisible(Node aNode, Model aModel)
        {
            // A node not connected to any element is visible
            bool isVisible = aNode.Elements.Count == 0;

            // Controls the behavior of studies with duplicated nodes
            if (isVisible && aNode.Name.Contains(Strings.IdRigidModelWithNoPiping))
            {
                isVisible = false;
                // The name is split on '-', and each part is looked up as a node name. The node is
                // visible if any node found this way is visible.
                string[] node = aNode.Name.Split('-');
                for (int i = 0; i < node.Length; i++)
                {
                    var temp = new { nodeName = node[i] };

                    var nodeX = aModel.Nodes.Find(n => n.Name == temp.nodeName);

                    if (nodeX != null && IsNodeLayeredVisible(nodeX, aModel))
                    {
                        isVisible = true;
                        break;
                    }
                }
            }

            // This loop does nothing for a node with no elements, so the result from the name
            // lookup above stays as it is.
            foreach (Element e in aNode.Elements)
            {
                // If any element connected to this node is visible, the node is visible
                if (e.Layer.Visible)
                {
                    isVisible = true;
                    break;
                }
            }

            return isVisible;
        }

        /// <summary>
        /// Returns the first NodeLink in aModel.Links whose NodeList contains the node. Other link
        /// types are ignored, and null means no link contains it.
        /// </summary>
        public static NodeLink GetNodeLinkOnNode(Node aNode, Model aModel)
        {
            foreach (Link link in aModel.Links)
            {
                NodeLink nLink = link as NodeLink;

                if (nLink != null && nLink.NodeList.Contains(aNode))
                {
                    return nLink;
                }
            }

            return null;
        }
        public static string GetApplicationVersion()
        {
            string ret;
            string updaterPath;

            // As a fail over use the product name
            ret = "C-PIPE CALC + C-RISER";

            // The updater is looked for next to the executing assembly first, and then in that
            // folder's parent.
            var strAppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            updaterPath = Path.Combine(strAppDir, "AutoUpdater.exe");
            // Otherwise look for the updater in the parent folder
            if (!File.Exists(updaterPath))
            {
                strAppDir = Directory.GetParent(strAppDir).FullName;
                updaterPath = Path.Combine(strAppDir, "AutoUpdater.exe");
                if (!File.Exists(updaterPath))
                    return ret;
            }

            // Get the version from the updater executable
            var fileVersion = FileVersionInfo.GetVersionInfo(updaterPath);

            // The year is 2022 plus the major part. File version 3.1 gives "C-PIPE CALC V2025R1",
            // and 3.0 gives "C-PIPE CALC SP6 - V2025".
            if (fileVersion.FileMinorPart != 0)
                ret = string.Format("C-PIPE CALC V{0}R{1}", 2022 + fileVersion.FileMajorPart, fileVersion.FileMinorPart);
            else
                ret = string.Format("C-PIPE CALC SP6 - V{0}", 2022 + fileVersion.FileMajorPart);

            return ret;            
        }
        
        /// <summary>
        /// Collects each element's nodes in first-seen order, using List.Contains to skip repeats.
        /// Bends also add Node3, and valves add PB and PC when they are not null.
        /// </summary>
        public static List<Node> GetAllNodesFromElements(List<Element> aElementList)
        {
            List<Node> listNode = new List<Node>();
            foreach (Element e in aElementList)
            {
                if (!listNode.Contains(e.Node1))
                    listNode.Add(e.Node1);
                if (!listNode.Contains(e.Node2))
                    listNode.Add(e.Node2);
                if (e as Bend is Bend b && !listNode.Contains(b.Node3))
                {
                    listNode.Add(b.Node3);
                }
                else if (e as Valve is Valve v)
                {
                    if (v.PB != null && !listNode.Contains(v.PB))
                        listNode.Add(v.PB);
                    if (v.PC != null && !listNode.Contains(v.PC))
                        listNode.Add(v.PC);
                }
            }

            return listNode;
        }
    }
}
