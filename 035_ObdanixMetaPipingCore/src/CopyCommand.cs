/*
 * Builds an undoable command that places several transformed copies of a set of pipe elements,
 * together with the supports and data attached to their nodes, into a model. The constructor does
 * all the geometry once. It creates every copied node, element, restraint, tee, lumped mass, local
 * system and SIF, and records which copied nodes coincide with existing model nodes. Redo then
 * adds those prepared objects to the model and swaps each coinciding existing node for its copy.
 * Undo rewires and removes them in roughly the reverse order, so the same objects can be added and
 * removed repeatedly.
 */
using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Each list-of-lists field below holds one entry per copy, in copy order, so index k in every
    /// list belongs to the same copy.
    /// </summary>
    public class CopyCommand : BaseCommand
    {
        /// <summary>
        /// The selected elements in selection order; copies are matched to them by position in this
        /// list.
        /// </summary>
        private List<Element>                         originalElements;
        /// <summary>
        /// Distinct, non-null end nodes of the selected elements, including a bend's third node, in
        /// first-seen order.
        /// </summary>
        private List<Node>                            originalNodes;
        /// <summary>
        /// Name of the last node created in the constructor; it is handed to ModelHelper in Redo
        /// and Undo.
        /// </summary>
        private string                                nodeName; 
        private int                                   copyCount;
        private List<List<Element>>                   copiedElements;
        private List<Dictionary<Node, Node>>          copiedNodes;
        /// <summary>
        /// Per copy, maps a copied node to the existing model node it landed on; Redo replaces that
        /// existing node with the copy.
        /// </summary>
        private List<Dictionary<Node, Node>>          mergedNodes;
        /// <summary>
        /// Per copy, the copied nodes as a flat list, searched by FindNode.
        /// </summary>
        private List<List<Node>>                      copiedNodeLists;
        private List<List<Restraint>>                 copiedRestraints;
        private List<List<Tee>>                       copiedTees;
        private List<List<LumpedMass>>                copiedLumpedMasses;
        private List<List<DLCS>>                      copiedDLCSs;
        private List<List<UserSIF>>                   copiedUserSIFs;

        /// <summary>
        /// Copies aElements aCount times, copy k being moved k times by the translation (parameters
        /// 0 to 2), rotated k times about the centre (0 to 2) and axis (3: 0 X, 1 Y, 2 Z) by the angle
        /// in degrees (4), or mirrored once in the plane (0 to 3). Their nodes, the restraints, tees,
        /// lumped masses, local coordinate systems and SIFs at those nodes are copied too; a copied node
        /// that lands on a node of the model takes that node's place.
        /// </summary>
        public CopyCommand(Model aConceptionModel, List<Element> aElements, CopyMode aMode, List<double> aParameters, int aCount)
            : base(aConceptionModel)
        {
            originalElements = aElements;
            originalNodes = new List<Node>();
            foreach (Element element in aElements)
            {
                // A bend carries a third node besides its two ends, so it is gathered here to be
                // copied as well.
                var ends = new List<Node> { element.Node1, element.Node2 };
                if (element is Bend bend)
                    ends.Add(bend.Node3);
                foreach (Node node in ends.Where(n => n != null && !originalNodes.Contains(n)))
                    originalNodes.Add(node);
            }
            copyCount = aCount;
            copiedElements = new List<List<Element>>();
            copiedNodes = new List<Dictionary<Node, Node>>();
            mergedNodes = new List<Dictionary<Node, Node>>();
            copiedNodeLists = new List<List<Node>>();
            copiedRestraints = new List<List<Restraint>>();
            copiedTees = new List<List<Tee>>();
            copiedLumpedMasses = new List<List<LumpedMass>>();
            copiedDLCSs = new List<List<DLCS>>();
            copiedUserSIFs = new List<List<UserSIF>>();
            for (int copy = 0; copy < aCount; copy++)
            {
                // Copy k uses multiplier k+1, so the first copy is already moved once and the
                // originals are never duplicated in place.
                int index = copy + 1;
                var nodes = new Dictionary<Node, Node>();
                var merged = new Dictionary<Node, Node>();
                foreach (Node node in originalNodes)
                {
                    Point3D p = node.Coor;
                    // The translation result is the default; rotation and mirror overwrite x, y, z
                    // below. Example: translation (10,0,0), node at (1,2,3), second copy (index 2)
                    // gives (21,2,3).
                    double x = p.X + index * aParameters[0], y = p.Y + index * aParameters[1], z = p.Z + index * aParameters[2];
                    // Parameter 3 picks the axis as a one-hot flag. Rotation angle grows with the
                    // index, so copy 3 at 30 degrees turns 90 degrees. Mirror ignores the index,
                    // so every mirrored copy lands in the same place.
                    if (aMode == CopyMode.Rotation)
                        Geometry.RotateAroundAxis(p.X, p.Y, p.Z, aParameters[0], aParameters[1], aParameters[2], aParameters[3] == 0 ? 1 : 0,
                                                  aParameters[3] == 1 ? 1 : 0, aParameters[3] == 2 ? 1 : 0, index * aParameters[4], out x, out y, out z);
                    else if (aMode == CopyMode.Mirror)
                        Geometry.Mirror(p.X, p.Y, p.Z, aParameters[0], aParameters[1], aParameters[2], aParameters[3], out x, out y, out z);
                    Point3D position = new Point3D(x, y, z);
                    // The new node gets a fresh name and copies only the joint type, mismatch,
                    // fillet length and TMax of its source.
                    Node newNode = new Node(ModelHelper.CreateNodeName()) { Coor = position, JointType = node.JointType, Mismatch = node.Mismatch, FilletLength = node.FilletLength, TMax = node.TMax };
                    nodes[node] = newNode;
                    nodeName = newNode.Name;
                    // A copy within 0.001 of a model node that is not itself one of the originals
                    // is recorded for merging. Originals are excluded so a copy landing on its own
                    // source is not merged.
                    Node existing = ModelHelper.FindNode(aConceptionModel, position.X, position.Y, position.Z, 0.001);
                    if (existing != null && !originalNodes.Contains(existing))
                        merged[newNode] = existing;
                }
                var elements = new List<Element>();
                foreach (Element element in aElements)
                {
                    // Shallow clone, then the node references and direction vectors are replaced
                    // so the copy shares no nodes with the original.
                    Element newElement = (Element)((IDuplicatable)element).ShallowClone();
                    newElement.Node1 = nodes[element.Node1];
                    newElement.Node2 = nodes[element.Node2];
                    newElement.DL = GetTransformedVector(element.DL, aMode, aParameters, false, index);
                    // A zero-length XDir is left as cloned, so it is never normalized.
                    if (element.XDir.Length != 0)
                        newElement.XDir = GetTransformedVector(element.XDir, aMode, aParameters, true, index);
                    // The clone is tested here, but its Node3 is still the original's until
                    // remapped through the node map on the next line.
                    if (newElement is Bend newBend)
                    {
                        newBend.Node3 = nodes[newBend.Node3];
                        newBend.DL1 = GetTransformedVector(newBend.DL1, aMode, aParameters, false, index);
                        newBend.DL2 = GetTransformedVector(newBend.DL2, aMode, aParameters, false, index);
                    }
                    // Only the new nodes' element lists are updated; nothing is added to the model
                    // until Redo.
                    newElement.Node1.Elements.Add(newElement);
                    newElement.Node2.Elements.Add(newElement);
                    elements.Add(newElement);
                }
                // Maps an original element to its copy at the same index. An element outside the
                // selection, or null, is returned unchanged, so a copied item may still point at
                // an uncopied element.
                Element Copied(Element e) => e != null && aElements.Contains(e) ? elements[aElements.IndexOf(e)] : e;
                var restraints = new List<Restraint>();
                // Only restraints that support IDuplicatable and sit on a copied node are copied.
                foreach (Restraint restraint in aConceptionModel.Restraints.Where(r => originalNodes.Contains(r.Node) && r is IDuplicatable))
                {
                    Restraint newRestraint = (Restraint)((IDuplicatable)restraint).ShallowClone();
                    newRestraint.Node = nodes[restraint.Node];
                    newRestraint.AttachedElement = Copied(restraint.AttachedElement);
                    restraints.Add(newRestraint);
                }
                var tees = new List<Tee>();
                // A tee is copied only when its node and all three of its pipes belong to the
                // selection; otherwise its copy would reference uncopied pipes.
                foreach (Tee tee in aConceptionModel.Tees.Values.Where(t => originalNodes.Contains(t.Node)
                         && aElements.Contains(t.Run1) && aElements.Contains(t.Run2) && aElements.Contains(t.Branch)))
                {
                    Tee newTee = (Tee)tee.ShallowClone();
                    newTee.Node = nodes[tee.Node];
                    newTee.Run1 = (Pipe)Copied(tee.Run1);
                    newTee.Run2 = (Pipe)Copied(tee.Run2);
                    newTee.Branch = (Pipe)Copied(tee.Branch);
                    tees.Add(newTee);
                }
                // Lumped masses are rebuilt from node and mass alone rather than cloned.
                var masses = aConceptionModel.LumpedMasses.Where(m => originalNodes.Contains(m.Node))
                             .Select(m => new LumpedMass { Node = nodes[m.Node], Mass = m.Mass }).ToList();
                // Both axes of a local system are transformed as directions and normalized, so a
                // rotated or mirrored copy keeps unit axes.
                var systems = aConceptionModel.DLCSs.Where(d => originalNodes.Contains(d.NodeAt))
                              .Select(d => new DLCS(0) { NodeAt = nodes[d.NodeAt], X = GetTransformedVector(d.X, aMode, aParameters, true, index), Z = GetTransformedVector(d.Z, aMode, aParameters, true, index) }).ToList();
                var sifs = new List<UserSIF>();
                // A SIF is copied when its second node is absent or also copied, so NodeAf can
                // always be remapped.
                foreach (UserSIF sif in aConceptionModel.UserSIFs.Where(s => originalNodes.Contains(s.NodeAt) && (s.NodeAf == null || originalNodes.Contains(s.NodeAf))))
                {
                    sifs.Add(new UserSIF(sif) { NodeAt = nodes[sif.NodeAt], NodeAf = sif.NodeAf != null ? nodes[sif.NodeAf] : null });
                }
                // All per-copy lists are appended together so their indices stay aligned.
                copiedNodes.Add(nodes);
                mergedNodes.Add(merged);
                copiedNodeLists.Add(nodes.Values.ToList());
                copiedElements.Add(elements);
                copiedRestraints.Add(restraints);
                copiedTees.Add(tees);
                copiedLumpedMasses.Add(masses);
                copiedDLCSs.Add(systems);
                copiedUserSIFs.Add(sifs);
            }
        }

        /// <summary>
        /// Returns the first copied node, across all copies in copy order, whose coordinates match
        /// within the tolerance, or null if none matches.
        /// </summary>
        private Node FindNode(double            x, double              y, double z, double tolerance)
        {
            foreach (List<Node> collection in copiedNodeLists)
            {
                foreach (Node node2 in collection)
                {
                    if (Geometry.Equal(x, y, z, node2.Coor.X, node2.Coor.Y, node2.Coor.Z, tolerance))
                    {
                        return node2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Transforms a direction rather than a point. It maps both the origin and the vector's
        /// tip, then subtracts, so the rotation centre or mirror plane offset cancels out.
        /// Translation has no case, which leaves the vector unchanged (p2 minus p1 equals the
        /// input).
        /// </summary>
        private Vector3D GetTransformedVector(Vector3D       vector, CopyMode     mode, List<double>       parameters, bool               normalize, int               index)
        {
            Vector3D p1 = new Vector3D(0, 0, 0);
            Vector3D p2 = new Vector3D(0, 0, 0);

            // The transform runs only when PrepareIssuer(100) returns false. Otherwise p1 and p2
            // stay zero and a zero vector is produced.
            if (!AnnotationInterpreter.PrepareIssuer(100))
            {
                p1 = new Vector3D(0, 0, 0);
                p2 = new Vector3D(vector.X, vector.Y, vector.Z);

                switch (mode)
                {
                    case CopyMode.Rotation:
                        double X = parameters[0];
                        double Y = parameters[1];
                        double Z = parameters[2];
                        double Type = parameters[3];
                        double val = parameters[4];
                        int Is1 = Type == 0 ? 1 : 0;
                        int Is2 = Type == 1 ? 1 : 0;
                        int Is3 = Type == 2 ? 1 : 0;
                        double xrot, yrot, zrot;

                        Geometry.RotateAroundAxis(p1.X, p1.Y, p1.Z, X, Y, Z, Is1, Is2, Is3, index * val, out xrot, out yrot, out zrot);
                        p1 = new Vector3D(xrot, yrot, zrot);

                        Geometry.RotateAroundAxis(p2.X, p2.Y, p2.Z, X, Y, Z, Is1, Is2, Is3, index * val, out xrot, out yrot, out zrot);
                        p2 = new Vector3D(xrot, yrot, zrot);
                        break;
                    case CopyMode.Mirror:
                        var x1 = parameters[0];
                        var x2 = parameters[1];
                        var x3 = parameters[2];
                        var x4 = parameters[3];
                        double xm, ym, zm;
                        Geometry.Mirror(p1.X, p1.Y, p1.Z, x1, x2, x3, x4, out xm, out ym, out zm);
                        p1 = new Vector3D(xm, ym, zm);

                        Geometry.Mirror(p2.X, p2.Y, p2.Z, x1, x2, x3, x4, out xm, out ym, out zm);
                        p2 = new Vector3D(xm, ym, zm);
                        break; 
                }
            }

            // Example: rotating (1,0,0) by 90 degrees about Z through centre (5,5,0) moves the
            // origin and the tip by the same offset. The difference is (0,1,0), matching a pure
            // rotation of the direction.
            Vector3D p5 = new Vector3D(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            if (normalize)
                p5.Normalize();
            return p5;
        }

        /// <summary>
        /// Rewrites a node's element list when PrepareIssuer(104) is true and skip is false.
        /// Originals are swapped for their copies at the same index, and entries that are neither
        /// original nor copied are dropped.
        /// </summary>
        private void ReplaceElements(Node     node, List<Element>   newElements, bool      skip)
        {
            if (AnnotationInterpreter.PrepareIssuer(104) && !skip)
            {
                for (int i = 0; i < node.Elements.Count; i++)
                {

                    Element e = node.Elements[i];
                    if (originalElements.Contains(e))
                    {
                        int num = originalElements.IndexOf(e);
                        node.Elements[i] = newElements[num];
                    }
                    else if (!newElements.Contains(e))
                    {
                        // Entries are nulled rather than removed during the loop so the index i
                        // stays valid; the RemoveAll below compacts the list afterwards.
                        node.Elements[i] = null;
                    }
                }

                node.Elements.RemoveAll((Obdanix.MetaPiping.Core.Element e) => e == null);
            }
        }

        /// <summary>
        /// Runs nothing unless PrepareIssuer(108) returns true. Each copy is added in order, then
        /// every merged existing node is removed in a separate pass at the end.
        /// </summary>
        public override void Redo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(108))
                return;

            for (int copy = 0; copy < copyCount; copy++)
            {
                List<Element> elements = copiedElements[copy];
                Dictionary<Node, Node> merged = mergedNodes[copy];

                foreach (Node node in copiedNodes[copy].Values.ToList<Node>())
                {
                    // Nodes already in the model are skipped, so a copied node is not added twice.
                    if (conceptionModel.Nodes.Contains(node))
                        continue;

                    // A merged copy is inserted at the existing node's position, so it takes that
                    // node's place in the node order.
                    if (merged.ContainsKey(node))
                    {
                        Node existing = merged[node];
                        conceptionModel.Nodes.Insert(conceptionModel.Nodes.IndexOf(existing), node);
                    }
                    else
                    {
                        conceptionModel.Nodes.Add(node);
                    }
                }

                foreach (Element element in elements)
                    conceptionModel.Elements.Add(element);

                foreach (Restraint restraint in copiedRestraints[copy])
                    conceptionModel.Restraints.Add(restraint);

                foreach (Tee tee in copiedTees[copy])
                    conceptionModel.Tees.Add(tee.Node, tee);

                foreach (LumpedMass mass in copiedLumpedMasses[copy])
                    conceptionModel.LumpedMasses.Add(mass);

                foreach (DLCS dlcs in copiedDLCSs[copy])
                    conceptionModel.DLCSs.Add(dlcs);

                foreach (UserSIF sif in copiedUserSIFs[copy])
                    conceptionModel.UserSIFs.Add(sif);

                // Elements attached to the existing node are repointed to its copy, so the copy
                // now joins both the model's elements and the copied ones.
                foreach (KeyValuePair<Node, Node> pair in merged)
                {
                    Node newNode = pair.Key;
                    Node oldNode = pair.Value;

                    foreach (Element element in oldNode.Elements)
                    {
                        if (element.Node1 == oldNode)
                            element.Node1 = newNode;
                        if (element.Node2 == oldNode)
                            element.Node2 = newNode;
                    }

                    foreach (Element element in originalElements)
                    {
                        if (element.Node1 == oldNode)
                            element.Node1 = newNode;
                        if (element.Node2 == oldNode)
                            element.Node2 = newNode;
                    }
                }
            }

            // Removal waits until every copy is placed. A later copy may merge onto the same
            // existing node, and it needs IndexOf on that node to still find it.
            for (int copy = 0; copy < copyCount; copy++)
            {
                foreach (Node node in mergedNodes[copy].Values)
                {
                    if (conceptionModel.Nodes.Contains(node))
                        conceptionModel.Nodes.Remove(node);
                }
            }

            // Called once with the last created node name rather than once per node.
            ModelHelper.NodeNameAdded(conceptionModel, nodeName);
        }

        /// <summary>
        /// Runs nothing unless PrepareIssuer(112) returns true. For each copy it first restores
        /// merged nodes, then removes the copied data in the reverse order of Redo.
        /// </summary>
        public override void Undo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(112))
                return;

            for (int copy = 0; copy < copyCount; copy++)
            {
                List<Element> elements = copiedElements[copy];
                Dictionary<Node, Node> nodes = copiedNodes[copy];

                // The existing node is reinserted just before its copy's position, which the copy
                // still holds at this point. Its attached elements are pointed back at it before
                // the copies are removed.
                foreach (KeyValuePair<Node, Node> pair in mergedNodes[copy])
                {
                    Node newNode = pair.Key;
                    Node oldNode = pair.Value;

                    foreach (Element element in oldNode.Elements)
                    {
                        if (element.Node1 == newNode)
                            element.Node1 = oldNode;
                        if (element.Node2 == newNode)
                            element.Node2 = oldNode;
                    }

                    foreach (Element element in originalElements)
                    {
                        if (element.Node1 == newNode)
                            element.Node1 = oldNode;
                        if (element.Node2 == newNode)
                            element.Node2 = oldNode;
                    }

                    if (!conceptionModel.Nodes.Contains(oldNode))
                        conceptionModel.Nodes.Insert(conceptionModel.Nodes.IndexOf(newNode), oldNode);
                }

                foreach (UserSIF sif in copiedUserSIFs[copy])
                    conceptionModel.UserSIFs.Remove(sif);

                foreach (DLCS dlcs in copiedDLCSs[copy])
                    conceptionModel.DLCSs.Remove(dlcs);

                foreach (LumpedMass mass in copiedLumpedMasses[copy])
                    conceptionModel.LumpedMasses.Remove(mass);

                // Tees are stored by node, so each copied tee is removed using its copied node as
                // the key.
                foreach (Tee tee in copiedTees[copy])
                    conceptionModel.Tees.Remove(tee.Node);

                foreach (Restraint restraint in copiedRestraints[copy])
                    conceptionModel.Restraints.Remove(restraint);

                foreach (Element element in elements)
                    conceptionModel.Elements.Remove(element);

                // Copied nodes go last, after nothing added by this command references them any
                // more; the Contains check tolerates nodes already absent.
                foreach (Node node in nodes.Values.ToList<Node>())
                {
                    if (conceptionModel.Nodes.Contains(node))
                        conceptionModel.Nodes.Remove(node);
                }
            }

            // Mirrors the single NodeNameAdded call in Redo, with the same last node name.
            ModelHelper.NodeNameRemoved(conceptionModel, nodeName);
        }
    }
}
