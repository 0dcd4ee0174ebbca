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
        private double _angle;
        private Point3D _center;
        private Vector3D _axis;
        private List<Node> _newNodes;
        private int _elementIndex;
        private int _nodeIndex;
        private int _count;
        private int _teeMember;
        private List<Restraint> _restraints;

        #region EditableGroup
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Undoable split of a pipe, beam or bend into _count segments. For a bend, _angle is
            // the angle of one segment, so the full bend angle is _angle * _count.
            if (!AnnotationInterpreter.PrepareIssuer(156))
                return;

            // Computed on every redo so the new nodes follow Node1 even if the node list changed
            // since the command was built.
            _nodeIndex = conceptionModel.Nodes.IndexOf(_element.Node1) + 1;

            if (_oldThirdNode != null)
                conceptionModel.Nodes.Remove(_oldThirdNode);

            for (int i = 0; i < _count - 1; i++)
                conceptionModel.Nodes.Insert(_nodeIndex + i, _newNodes[i]);

            // Third nodes are inserted at even offsets so that each lands just before its matching
            // segment node. With two of each, the order becomes T0, N0, T1, N1.
            for (int i = 0; i < _newThirdNodes.Count; i++)
                conceptionModel.Nodes.Insert(_nodeIndex + i * 2, _newThirdNodes[i]);

            for (int j = 0; j < _count - 1; j++)
                conceptionModel.Elements.Insert(_elementIndex + j, _newElements[j + 1]);

            _element.Node2.Elements.Remove(_element);
            _element.Node2.Elements.Add(_newElements[_newElements.Count - 1]);
            _element.Node2 = _newNodes[0];
            _element.DL = _element.Node2.Coor - _element.Node1.Coor;

            Beam beam = _element as Beam;
            if (beam != null)
            {
                // The cut end of the shortened beam is now an interior node, so its end joint,
                // offset and linked beam are cleared. Undo copies them back from the last new
                // beam.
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
                    // Tangent length for one segment: R·tan(θ/2). For example, R = 100 and a 30°
                    // segment give about 26.8. Undo uses _angle * _count to get back the full-bend
                    // tangent.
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

            // Restraints at the cut end move to the last segment, which now owns the original far
            // end node.
            foreach (Restraint restraint in _restraints)
                restraint.AttachedElement = _newElements[_newElements.Count - 1];

            // Tee links are kept only for pipes, because SetTeeMember takes a Pipe.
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

            // The old third node goes back at _nodeIndex from the last redo, after the new nodes
            // are gone, which restores its original position.
            if (_oldThirdNode != null)
                conceptionModel.Nodes.Insert(_nodeIndex, _oldThirdNode);

            // Every removal at _elementIndex takes out the next inserted segment as the list
            // shifts.
            for (int k = 0; k < _count - 1; k++)
                conceptionModel.Elements.RemoveAt(_elementIndex);

            _element.Node2 = _newNodes[_newNodes.Count - 1];
            _element.Node2.Elements.Remove(_newElements[_newElements.Count - 1]);
            _element.Node2.Elements.Add(_element);
            _element.DL = _element.Node2.Coor - _element.Node1.Coor;

            Beam beam = _element as Beam;
            if (beam != null)
            {
                // This cast assumes all new segments of a beam are Beams.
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

            for (int l = 0; l < _count - 1; l++)
                ModelHelper.RemoveElementloads(conceptionModel, _newElements[l + 1], false);

            for (int j = 0; j < _count - 1; j++)
                ModelHelper.NodeNameRemoved(conceptionModel, _newNodes[j].Name);
        }

        #endregion EditableGroup
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRestraintAtCutEnd(Restraint a) { return a.Node == _element.Node2 && a.AttachedElement == _element; }
    }
}
