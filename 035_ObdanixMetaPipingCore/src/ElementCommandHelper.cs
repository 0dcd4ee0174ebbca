/*
 * Helpers that put the pieces of an element edit into a parent command as child commands: new
 * nodes, reattached or moved elements, materials and sections. PrepareElementInsertion works out
 * where a new element of a given length goes at a node and returns its start and end nodes.
 * SetUpElement then fills the element from those nodes and from the current piping values, and
 * SetBeamValues adds the beam-only values; because it reads the beam's nodes, it comes after them.
 * UpdateMaterial and UpdatePipingSection swap in the current material or section only when its
 * name differs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public static class ElementCommandHelper
    {
        /// <summary>
        /// Checks the node and, when the insertion can go ahead, adds the child commands that make
        /// room for it, returning true with the new element's end nodes; a blocked node shows a
        /// message box and returns false. The displacement is the node's direction times aLength,
        /// e.g. direction (1,0,0) and length 500 give aDX=500 and aDY=aDZ=0. An unknown mode
        /// returns false with both nodes null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool PrepareElementInsertion(BaseCommand aCommand, Model aModel, Node aNode, double aLength, InsertMode aInsertionMode, CurrentPipingValues aCurrentPipingValues,
                                                   out Node aStartNode, out Node aEndNode, out double aDX, out double aDY, out double aDZ, out int aIndex)
        {
            Element previousElement;
            Element nextElement;
            Node currentNode = aNode;
            Vector3D currentDirection = new Vector3D(0, 0, 0);
            List<Node> localList = new List<Node>();
            AddNodeCommand addNode = null;
            ModelHelper.CalculateDirection(currentNode, ref currentDirection, null);
            aDX = currentDirection.X * aLength;
            aDY = currentDirection.Y * aLength;
            aDZ = currentDirection.Z * aLength;

            previousElement = ModelHelper.GetPreviousElementOnNode(currentNode);
            nextElement = ModelHelper.GetNextElementOnNode(currentNode);
            aStartNode = null;
            aEndNode = null;
            // Set before any branch, so it holds even when the method returns false.
            aIndex = aModel.Elements.IndexOf(nextElement);
            if (aInsertionMode == InsertMode.ReducePrevious)
            {
                // A restraint at this node on the previous element, with a coordinate system other
                // than None or Local, blocks the insertion; the previous element is the one handed
                // to the node change below.
                if (aModel.Restraints.Find(x => x.Node == currentNode && x.LCS != CoordinateSystem.None && x.LCS != CoordinateSystem.Local
                                                && x.AttachedElement == previousElement) != null)
                {
                    MessageBox.Show("Node " + currentNode.Name + " has local restraints or local forces or moments on *previousElement* and cannot be directly inserted." + "\n" +
                                    "please select a different node");
                    return false;
                }
                // The new node sits one length back from the node, e.g. a node at X=1000 with
                // aDX=500 gives X=500. It gets the node's own list index, where the forward modes
                // pass one more.
                addNode = new AddNodeCommand(aModel, currentNode.Coor.X - aDX, currentNode.Coor.Y - aDY, currentNode.Coor.Z - aDZ, aCurrentPipingValues.NextNodeName, false, aCurrentPipingValues, aModel.Nodes.IndexOf(currentNode));
                aCommand.AddChild(addNode);
                aCommand.AddChild(new ChangeNodeElementCommand(aModel, previousElement, currentNode, addNode.Node, true));
                aStartNode = addNode.Node;
                // The new element then runs from the new node to the current node.
                aEndNode = currentNode;
                return true;
            }
            else if (aInsertionMode == InsertMode.ReduceNext)
            {
                if (aModel.Restraints.Find(x => x.Node == currentNode && x.LCS != CoordinateSystem.None && x.LCS != CoordinateSystem.Local
                                                && x.AttachedElement == nextElement) != null)
                {
                    MessageBox.Show("Node " + currentNode.Name + " has local restraints or local forces or moments on *nextElement* and cannot be directly inserted." + "\n" +
                                    "please select a different node");
                    return false;
                }
                // Mirror of the previous mode: the new node lies one length ahead, e.g. X=1000
                // with aDX=500 gives X=1500, and the next element is handed to it.
                addNode = new AddNodeCommand(aModel, currentNode.Coor.X + aDX, currentNode.Coor.Y + aDY, currentNode.Coor.Z + aDZ, aCurrentPipingValues.NextNodeName, false, aCurrentPipingValues, aModel.Nodes.IndexOf(currentNode) + 1);
                aCommand.AddChild(addNode);
                aCommand.AddChild(new ChangeNodeElementCommand(aModel, nextElement, currentNode, addNode.Node, true));
                aStartNode = currentNode;
                aEndNode = addNode.Node;
                return true;
            }
            else if (aInsertionMode == InsertMode.ReduceNeighbors)
            {
                // In this mode only the restraint on the next element is checked.
                if (aModel.Restraints.Find(x => x.Node == currentNode && x.LCS != CoordinateSystem.None && x.LCS != CoordinateSystem.Local
                                                && x.AttachedElement == nextElement) != null)
                {
                    MessageBox.Show("Node " + currentNode.Name + " has local restraints or local forces or moments on *nextElement* and cannot be directly inserted." + "\n" +
                                    "please select a different node");
                    return false;
                }
                else
                {
                    // Here the new node is only half a length ahead, e.g. X=1000 with aDX=500
                    // gives X=1250. The previous element and the current node are then given the
                    // negated half, -250, in a move command.
                    addNode = new AddNodeCommand(aModel, currentNode.Coor.X + aDX / 2, currentNode.Coor.Y + aDY / 2, currentNode.Coor.Z + aDZ / 2, aCurrentPipingValues.NextNodeName, false, aCurrentPipingValues, aModel.Nodes.IndexOf(currentNode) + 1);
                    aCommand.AddChild(addNode);
                    aCommand.AddChild(new ChangeNodeElementCommand(aModel, nextElement, currentNode, addNode.Node, true));
                    aCommand.AddChild(new MoveNodeElementCommand(aModel, previousElement, currentNode, -aDX / 2, -aDY / 2, -aDZ / 2));
                    aStartNode = currentNode;
                    aEndNode = addNode.Node;
                    return true;
                }
            }
            else if (aInsertionMode == InsertMode.ShiftForward)
            {
                if (aModel.Restraints.Find(x => x.Node == currentNode && x.LCS != CoordinateSystem.None && x.LCS != CoordinateSystem.Local
                                                && x.AttachedElement == nextElement) != null)
                {
                    MessageBox.Show("Node " + currentNode.Name + " has local restraints or local forces or moments on *nextElement* and cannot be directly inserted." + "\n" +
                                    "please select a different node");
                    return false;
                }
                else
                {
                    // FillNextNodes collects into localList the nodes reached from the node
                    // through the next element; a false result is reported with the message below
                    // and stops the insertion.
                    if (!ModelHelper.FillNextNodes(currentNode, nextElement, localList, currentNode))
                    {
                        MessageBox.Show("Node " + currentNode.Name + " has neighbouring nodes where restraints or forces or moments are attached to local elements and cannot be directly inserted." + "\n" +
                                        "please select a different node");
                        return false;
                    }

                    // The move command for the collected nodes is added before the node and
                    // element children, so it is the first of them. The new node is one full
                    // length ahead of the current node.
                    aCommand.AddChild(new MoveNodesCommand(aModel, localList, aDX, aDY, aDZ, false));
                    addNode = new AddNodeCommand(aModel, currentNode.Coor.X + aDX, currentNode.Coor.Y + aDY, currentNode.Coor.Z + aDZ, aCurrentPipingValues.NextNodeName, false, aCurrentPipingValues, aModel.Nodes.IndexOf(currentNode) + 1);
                    aCommand.AddChild(addNode);
                    aCommand.AddChild(new ChangeNodeElementCommand(aModel, nextElement, currentNode, addNode.Node, false));
                    aStartNode = currentNode;
                    aEndNode = addNode.Node;
                    return true;
                }
            }
            else if (aInsertionMode == InsertMode.ShiftBackward)
            {
                if (aModel.Restraints.Find(x => x.Node == currentNode && x.LCS != CoordinateSystem.None && x.LCS != CoordinateSystem.Local
                                                && x.AttachedElement == previousElement) != null)
                {
                    MessageBox.Show("Node " + currentNode.Name + " has local restraints or local forces or moments on *previousElement* and cannot be directly inserted." + "\n" +
                                    "please select a different node");
                    return false;
                }
                else
                {
                    if (!ModelHelper.FillNextNodes(currentNode, previousElement, localList, currentNode))
                    {
                        MessageBox.Show("Node " + currentNode.Name + " has neighbouring nodes where restraints or forces or moments are attached to local elements and cannot be directly inserted." + "\n" +
                                        "please select a different node");
                        return false;
                    }

                    // Backward counterpart: the nodes reached through the previous element are
                    // shifted by the negated displacement, and the new node goes one length back,
                    // taking the current node's own list index.
                    aCommand.AddChild(new MoveNodesCommand(aModel, localList, -aDX, -aDY, -aDZ, false));
                    addNode = new AddNodeCommand(aModel, currentNode.Coor.X - aDX, currentNode.Coor.Y - aDY, currentNode.Coor.Z - aDZ, aCurrentPipingValues.NextNodeName, false, aCurrentPipingValues, aModel.Nodes.IndexOf(currentNode));
                    aCommand.AddChild(addNode);
                    aCommand.AddChild(new ChangeNodeElementCommand(aModel, previousElement, currentNode, addNode.Node, false));
                    aStartNode = addNode.Node;
                    aEndNode = currentNode;
                    return true;
                }
            }
            // Reached only for a mode that none of the branches handle; the out nodes are still
            // null.
            return false;
        }

        /// <summary>
        /// Gives a new element its nodes, DL, local X axis, layer and label, and the material and
        /// (for a piping) the section of the current values, added by child commands of aCommand,
        /// unless a material or section of the model is given. Without an end node, a new node at
        /// aNode1 + (aDX, aDY, aDZ) is added too.
        /// </summary>
        public static void SetUpElement(BaseCommand aCommand, Model aModel, Element aElement, Node aNode1, Node aNode2,
                                        double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ, CurrentPipingValues aCurrentPipingValues,
                                        Material aMaterial = null, PipeSection aSection = null)
        {
            // Without an end node, one is created at aNode1 plus the displacement, with an empty
            // name and index -1, using default current values when none are given.
            if (aNode2 == null)
            {
                AddNodeCommand endNode = new AddNodeCommand(aModel, aNode1.Coor.X + aDX, aNode1.Coor.Y + aDY, aNode1.Coor.Z + aDZ, "", false, aCurrentPipingValues ?? new CurrentPipingValues(), -1);
                aCommand.AddChild(endNode);
                aNode2 = endNode.Node;
            }
            aElement.Node1 = aNode1;
            aElement.Node2 = aNode2;
            // DL is taken from the given displacement, not from the node coordinates, so it
            // matches the nodes only when the deltas match aNode2's offset from aNode1.
            aElement.DL = new Vector3D(aDX, aDY, aDZ);
            aElement.XDir = new Vector3D(aXX, aXY, aXZ);
            // With no current values the element gets only its nodes, DL and XDir; its layer,
            // label, material and section are not touched.
            if (aCurrentPipingValues == null)
                return;
            aElement.Layer = aCurrentPipingValues.Layer;
            aElement.Label = aCurrentPipingValues.Label;
            // A given material takes precedence. Otherwise a material command is added only when
            // the current values carry a spec material; if they don't, the element's material is
            // not changed.
            if (aMaterial != null)
                aElement.Material = aMaterial;
            else if (aCurrentPipingValues.SpecMaterial != null)
            {
                AddMaterialCommand material = new AddMaterialCommand(aModel, aCurrentPipingValues);
                aCommand.AddChild(material);
                aElement.Material = material.Material;
            }
            // Section and longitudinal weld values apply only to a piping element, and only when a
            // section is given or specified; a given section is used as it is, with no child
            // command.
            if (aElement is Piping piping && (aSection != null || aCurrentPipingValues.SpecSection != null))
            {
                if (aSection != null)
                    piping.Section = aSection;
                else
                {
                    AddPipingSectionCommand section = new AddPipingSectionCommand(aModel, aCurrentPipingValues);
                    aCommand.AddChild(section);
                    piping.Section = section.Section;
                }
                piping.LongWeldType = aCurrentPipingValues.LongWeldType;
                piping.LongWeldMismatch = aCurrentPipingValues.MKS_LongWeldMismatch;
            }
        }

        /// <summary>
        /// Gives a beam the section (added by a child command of aCommand unless the model holds it)
        /// and the buckling, extremity, offset, joint and cable values of the current values.
        /// </summary>
        public static void SetBeamValues(BaseCommand aCommand, Model aModel, Beam aBeam, CurrentPipingValues aCurrentPipingValues)
        {
            // The specified section is looked up in the model and a match is reused. If none is
            // found, a child command adds the specified section and the beam takes that same
            // object.
            BeamSection section = aCurrentPipingValues.MKS_SpecBeamSection;
            if (section != null)
            {
                BeamSection modelSection = ModelHelper.FindSection(aModel, section);
                if (modelSection == null)
                    aCommand.AddChild(new AddBeamSectionCommand(aModel, section));
                aBeam.Section = modelSection ?? section;
            }
            aBeam.BucklingX = aCurrentPipingValues.BeamBucklingX;
            aBeam.BucklingY = aCurrentPipingValues.BeamBucklingY;
            aBeam.BucklingZ = aCurrentPipingValues.BeamBucklingZ;
            aBeam.LTBmodel = aCurrentPipingValues.BeamLTBModel;
            aBeam.Extremity1 = aCurrentPipingValues.BeamExtremity1;
            aBeam.Extremity2 = aCurrentPipingValues.BeamExtremity2;
            // The end links are resolved at the beam's own nodes, so Node1 and Node2 must be set
            // before this call, for example by SetUpElement.
            aBeam.Extremity1Beam = aBeam.GetAdjacentBeamByIndex(aBeam.Node1, aCurrentPipingValues.BeamIndexExtremity1);
            aBeam.Extremity2Beam = aBeam.GetAdjacentBeamByIndex(aBeam.Node2, aCurrentPipingValues.BeamIndexExtremity2);
            aBeam.Offset1 = aCurrentPipingValues.BeamOffset1;
            aBeam.Offset2 = aCurrentPipingValues.BeamOffset2;
            aBeam.Joint1 = aCurrentPipingValues.BeamJoint1;
            aBeam.Joint2 = aCurrentPipingValues.BeamJoint2;
            aBeam.IsCable = aCurrentPipingValues.BeamIsCable;
        }

        /// <summary>
        /// Keeps the element's material when its name equals the current spec denomination.
        /// Otherwise it adds, in this order, a child that creates the current material and one that
        /// removes the element's material, and returns the new material. Both the spec material and
        /// the element's material are read without null checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateMaterial(BaseCommand aCommand, Model aModel, Element aElement, CurrentPipingValues aCurrentPipingValues, out Material aMaterial)
        {
            AddMaterialCommand _material = null;
            aMaterial = aElement.Material;

            if (aCurrentPipingValues.SpecMaterial.Denomination != aMaterial.Name)
            {
                _material = new AddMaterialCommand(aModel, aCurrentPipingValues);
                aCommand.AddChild(_material as BaseCommand);
                aCommand.AddChild(new RemoveMaterialCommand(aModel, aElement));
                aMaterial = _material.Material;
            }
        }

        /// <summary>
        /// Same pattern for a piping section, comparing the spec section's ID with aSection's name.
        /// aSection is passed in rather than read from aPiping, and the remove command receives
        /// both.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdatePipingSection(BaseCommand aCommand, Model aModel, PipeSection aSection, Piping aPiping, CurrentPipingValues aCurrentPipingValues, out PipeSection aNewSection)
        {
            AddPipingSectionCommand _section = null;
            aNewSection = aSection;

            if (aCurrentPipingValues.SpecSection.ID != aSection.Name)
            {
                _section = new AddPipingSectionCommand(aModel, aCurrentPipingValues);
                aCommand.AddChild(_section as BaseCommand);
                aCommand.AddChild(new RemovePipingSectionCommand(aModel, aSection, aPiping));
                aNewSection = _section.Section;
            }
        }
    }
}
