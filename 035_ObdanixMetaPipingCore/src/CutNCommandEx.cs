/*
 * Splits a straight element or a bend into several equal parts as an undoable edit. The
 * constructor computes every cut point and clones the element for each later part. For a bend it
 * also builds one tip node per part and sets the later parts' tangent vectors and angle, leaving
 * the original untouched. Redo inserts the new nodes and parts into the model, shrinks the
 * original to the first part, and hands its far node, tee slot, restraints and loads to the last
 * part. Undo reverses these steps and rebuilds the original's full-angle bend geometry, and the
 * same objects are reused on each Redo after an Undo.
 */
using Obdanix.Helper;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public class CutNCommandEx : BaseCommand
    {
        private Tee _tee;
        private List<Node> _newThirdNodes;
        private List<Element> _newElements;
        private Element _element;
        private Node _oldThirdNode;
        /// <summary>
        /// Angle of one part, bend.Angle / aCount, which the code treats as radians (it passes
        /// through RadianToDegree and Math.Tan). Undo restores the whole angle as _angle * _count.
        /// </summary>
        private double _angle;
        private Point3D _center;
        private Vector3D _axis;
        private List<Node> _newNodes;
        private int _elementIndex;
        /// <summary>
        /// Set by each Redo to the slot just after the start node in Nodes. Undo reinserts the old
        /// tip node there.
        /// </summary>
        private int _nodeIndex;
        private int _count;
        private int _teeMember;
        /// <summary>
        /// Restraints on the far node that are attached to this element. They move to the last part
        /// on Redo and back to the element on Undo.
        /// </summary>
        private List<Restraint> _restraints;

        /// <summary>
        /// Cuts aElement into aCount equal parts: a straight element at equal steps along it, a bend
        /// into aCount bends of equal angle around its centre, each with its own tip node. The last part
        /// takes the element's place at its far node (tee, restraints attached there). The cut points are
        /// equally spaced whether or not aIntersection is set.
        /// </summary>
        public CutNCommandEx(Model aConceptionModel, Element aElement, int aCount, bool aIntersection)
            : base(aConceptionModel)
        {
            _element = aElement;
            _count = aCount;
            _elementIndex = aConceptionModel.Elements.IndexOf(aElement) + 1;
            _restraints = aConceptionModel.Restraints.FindAll(r => r.Node == aElement.Node2 && r.AttachedElement == aElement);
            if (aElement is Pipe pipe)
                _tee = ModelHelper.TeeAtPipeNode(aConceptionModel, pipe, aElement.Node2, out _teeMember);
            _newNodes = new List<Node>();
            _newThirdNodes = new List<Node>();
            Bend bend = aElement as Bend;
            if (bend != null)
            {
                _oldThirdNode = bend.Node3;
                _angle = bend.Angle / aCount;
                _center = ModelHelper.CalculateBendCenter(bend);
                // Normal to the bend plane, taken from the start tangent and the direction from
                // Node1 to the centre. It is normalised so it serves as a pure rotation direction.
                _axis = Vector3D.CrossProduct(bend.DL1, _center - bend.Node1.Coor);
                _axis.Normalize();
            }
            // The new nodes, then the element's own far node last.
            for (int i = 1; i < aCount; i++)
            {
                Point3D point;
                if (bend != null)
                {
                    // Cut point i lies on the arc: Node1 rotated about the centre by i
                    // part-angles. For example, a 90-degree bend cut in 3 gives points at 30 and
                    // 60 degrees.
                    Geometry.RotateAroundAxis(bend.Node1.Coor.X, bend.Node1.Coor.Y, bend.Node1.Coor.Z, _center.X, _center.Y, _center.Z,
                                              _axis.X, _axis.Y, _axis.Z, Geometry.RadianToDegree(_angle * i), out double x, out double y, out double z);
                    point = new Point3D(x, y, z);
                }
                else
                {
                    // For a straight element, point i sits at i / aCount of DL from Node1.
                    point = aElement.Node1.Coor + aElement.DL * i / aCount;
                }
                _newNodes.Add(new Node(ModelHelper.CreateNodeName()) { Coor = point });
            }
            _newNodes.Add(aElement.Node2);
            _newElements = new List<Element> { aElement };
            for (int i = 0; i < aCount - 1; i++)
            {
                Element part = (Element)((IDuplicatable)aElement).ShallowClone();
                part.Node1 = _newNodes[i];
                part.Node2 = _newNodes[i + 1];
                part.DL = part.Node2.Coor - part.Node1.Coor;
                // Every part starts at a new node, so its start-end beam settings are cleared. Its
                // far-end settings are cleared too, except on the last part (i == aCount - 2),
                // which keeps the original's far-end settings that Undo later copies back.
                if (part is Beam beamPart)
                {
                    beamPart.Extremity1 = BeamExtremity.None;
                    beamPart.Extremity1Beam = null;
                    beamPart.Joint1 = null;
                    beamPart.Offset1 = 0;
                    if (i < aCount - 2)
                    {
                        beamPart.Extremity2 = BeamExtremity.None;
                        beamPart.Extremity2Beam = null;
                        beamPart.Joint2 = null;
                        beamPart.Offset2 = 0;
                    }
                }
                // Inner node i holds the part ending at it and the one starting at it. These links
                // are set once and kept across Undo and Redo.
                _newNodes[i].Elements.Add(_newElements[i]);
                _newNodes[i].Elements.Add(part);
                _newElements.Add(part);
            }
            if (bend != null)
            {
                // One tip per part, where the tangents at its two ends meet.
                double tangent = bend.Radius * Math.Tan(_angle / 2.0);
                Node start = bend.Node1;
                for (int i = 0; i < aCount; i++)
                {
                    Vector3D dl1 = ModelHelper.CalculateBendPointDL(_center, start.Coor, _axis);
                    dl1.Normalize();
                    dl1 *= tangent;
                    // The tip sits one tangent length along the direction at the part's start, and
                    // its name joins the names of the part's two end nodes.
                    Node tip = new Node(start.Name + AnnotationInterpreter.HiddenString(16) + _newNodes[i].Name) { Coor = start.Coor + dl1, JointType = JointType.None };
                    _newThirdNodes.Add(tip);
                    // Part 0 is the original element. Its tangents and tip are set only in Redo,
                    // so it stays a whole bend until then.
                    if (i > 0)
                    {
                        Bend part = (Bend)_newElements[i];
                        Vector3D dl2 = ModelHelper.CalculateBendPointDL(_center, _newNodes[i].Coor, _axis);
                        dl2.Normalize();
                        dl2 *= tangent;
                        part.DL1 = dl1;
                        part.DL2 = dl2;
                        // For a bend, DL is the sum of the two tangent vectors, replacing the
                        // chord set earlier.
                        part.DL = dl1 + dl2;
                        part.Node3 = tip;
                        part.Angle = _angle;
                    }
                    start = _newNodes[i];
                }
            }
        }

        #region EditableGroup
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(156))
                return;

            _nodeIndex = conceptionModel.Nodes.IndexOf(_element.Node1) + 1;

            // A cut bend no longer uses its old tip node; Undo puts it back at _nodeIndex.
            if (_oldThirdNode != null)
                conceptionModel.Nodes.Remove(_oldThirdNode);

            for (int i = 0; i < _count - 1; i++)
                conceptionModel.Nodes.Insert(_nodeIndex + i, _newNodes[i]);

            // Inserting tip i at _nodeIndex + 2i interleaves the tips: with 3 parts the order
            // becomes Node1, t0, n1, t1, n2, t2, so each tip follows its part's start node. For a
            // straight element this list is empty.
            for (int i = 0; i < _newThirdNodes.Count; i++)
                conceptionModel.Nodes.Insert(_nodeIndex + i * 2, _newThirdNodes[i]);

            for (int j = 0; j < _count - 1; j++)
                conceptionModel.Elements.Insert(_elementIndex + j, _newElements[j + 1]);

            // The far node swaps the original for the last part before Node2 is reassigned to the
            // first cut point.
            _element.Node2.Elements.Remove(_element);
            _element.Node2.Elements.Add(_newElements[_newElements.Count - 1]);
            _element.Node2 = _newNodes[0];
            _element.DL = _element.Node2.Coor - _element.Node1.Coor;

            Beam beam = _element as Beam;
            // The original's far end is now an inner node, so its far-end beam settings are
            // cleared; the last part carries them.
            if (beam != null)
            {
                beam.Extremity2 = BeamExtremity.None;
                beam.Extremity2Beam = null;
                beam.Joint2 = null;
                beam.Offset2 = 0D;
            }
            else
            {
                Bend bend = _element as Bend;
                if (bend != null)
                {
                    // The original becomes part 0, with the same tangent length as the other
                    // parts, tangents at Node1 and at the first cut point, and tip
                    // _newThirdNodes[0].
                    double d = bend.Radius * Math.Tan(_angle / 2D);
                    Vector3D loads = ModelHelper.CalculateBendPointDL(_center, bend.Node1.Coor, _axis);
                    loads.Normalize();
                    loads *= d;
                    Vector3D vector = ModelHelper.CalculateBendPointDL(_center, _newNodes[0].Coor, _axis);
                    vector.Normalize();
                    vector *= d;
                    bend.DL1 = loads;
                    bend.DL2 = vector;
                    bend.DL = loads + vector;
                    bend.Node3 = _newThirdNodes[0];
                    bend.Angle = _angle;
                }
            }

            foreach (Restraint restraint in _restraints)
                restraint.AttachedElement = _newElements[_newElements.Count - 1];

            if (_tee != null && _element is Pipe)
                ModelHelper.SetTeeMember(_tee, (Pipe)_newElements[_newElements.Count - 1], _teeMember);

            for (int k = 0; k < _count - 1; k++)
                ModelHelper.CopyElementloads(conceptionModel, _element, _newElements[k + 1], false);

            for (int l = 0; l < _count - 1; l++)
                ModelHelper.NodeNameAdded(conceptionModel, _newNodes[l].Name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(160))
                return;

            for (int i = 0; i < _count - 1; i++)
                conceptionModel.Nodes.Remove(_newNodes[i]);

            foreach (Node node in _newThirdNodes)
                conceptionModel.Nodes.Remove(node);

            if (_oldThirdNode != null)
                conceptionModel.Nodes.Insert(_nodeIndex, _oldThirdNode);

            // Removing at the same index relies on the parts still sitting right after the
            // original, as Redo left them.
            for (int k = 0; k < _count - 1; k++)
                conceptionModel.Elements.RemoveAt(_elementIndex);

            _element.Node2 = _newNodes[_newNodes.Count - 1];
            _element.Node2.Elements.Remove(_newElements[_newElements.Count - 1]);
            _element.Node2.Elements.Add(_element);
            _element.DL = _element.Node2.Coor - _element.Node1.Coor;

            Beam beam = _element as Beam;
            if (beam != null)
            {
                // The last part kept the original's far-end beam settings, so they are copied
                // back.
                Beam lastBeam = (Beam)_newElements[_newElements.Count - 1];
                beam.Extremity2 = lastBeam.Extremity2;
                beam.Extremity2Beam = lastBeam.Extremity2Beam;
                beam.Joint2 = lastBeam.Joint2;
                beam.Offset2 = lastBeam.Offset2;
            }
            else
            {
                Bend bend = _element as Bend;
                if (bend != null)
                {
                    // The full-bend tangent length uses the whole angle; 90 degrees gives Radius *
                    // tan(45°) = Radius.
                    double d = bend.Radius * Math.Tan(_angle * _count / 2D);
                    Vector3D loads = ModelHelper.CalculateBendPointDL(_center, bend.Node1.Coor, _axis);
                    loads.Normalize();
                    loads *= d;
                    Vector3D vector = ModelHelper.CalculateBendPointDL(_center, bend.Node2.Coor, _axis);
                    vector.Normalize();
                    vector *= d;
                    bend.DL1 = loads;
                    bend.DL2 = vector;
                    bend.DL = loads + vector;
                    bend.Node3 = _oldThirdNode;
                    bend.Angle = _angle * _count;
                }
            }

            foreach (Restraint restraint in _restraints)
                restraint.AttachedElement = _element;

            if (_tee != null && _element is Pipe)
                ModelHelper.SetTeeMember(_tee, (Pipe)_element, _teeMember);

            // Redo copied loads onto each part. Only those copies are removed here, and the
            // original keeps its own loads.
            for (int l = 0; l < _count - 1; l++)
                ModelHelper.RemoveElementloads(conceptionModel, _newElements[l + 1], false);

            for (int j = 0; j < _count - 1; j++)
                ModelHelper.NodeNameRemoved(conceptionModel, _newNodes[j].Name);
        }

        #endregion EditableGroup
        /// <summary>
        /// Matches a restraint on the element's far node that is attached to the element, the same
        /// condition the constructor uses to fill _restraints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRestraintAtCutEnd(Restraint a) { return a.Node == _element.Node2 && a.AttachedElement == _element; }
    }
}
