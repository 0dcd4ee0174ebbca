/*
 * Applies one joint type, mismatch, fillet length and TMax to every given node on Redo, and gives
 * each node back its own earlier values on Undo.
 */
using System.Linq;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Undoable command to set end conditions to selected nodes
    /// </summary>
    public class SetEndConditionCommand : BaseCommand
    {
        private JointType _jointType;
        private double _mismatch;
        private double _filletLength;
        private double _tMax;
        private List<Node> _nodes;
        /// <summary>
        /// Four lists parallel to _nodes: entry n holds node n's values as they were when the
        /// command was built.
        /// </summary>
        private List<JointType> _oldJointTypes;
        private List<double> _oldMismatches;
        private List<double> _oldFilletLengths;
        private List<double> _oldTMaxes;

        public SetEndConditionCommand(Model aConceptionModel, JointType aJointType, double aMismatch, double aFilletLength, double aTMax, List<Node> aNodes)
            : base(aConceptionModel)
        {
            _jointType = aJointType;
            _mismatch = aMismatch;
            _filletLength = aFilletLength;
            _tMax = aTMax;
            _nodes = aNodes;
            // The old values are read here rather than in Redo, so every Undo returns the nodes to
            // their state at construction time.
            _oldJointTypes = aNodes.Select(n => n.JointType).ToList();
            _oldMismatches = aNodes.Select(n => n.Mismatch).ToList();
            _oldFilletLengths = aNodes.Select(n => n.FilletLength).ToList();
            _oldTMaxes = aNodes.Select(n => n.TMax).ToList();
        }

        ///<inheritdoc/>
        public override void Redo()
        {
            // Every node receives the same four values, so repeating Redo does not change the
            // result.
            for (int index = 0; index < _nodes.Count; index++)
            {
                _nodes[index].JointType = _jointType;
                _nodes[index].Mismatch = _mismatch;
                _nodes[index].FilletLength = _filletLength;
                _nodes[index].TMax = _tMax;
            }
        }

        ///<inheritdoc/>
        public override void Undo()
        {
            // Restores each node by index, so the node list and the old-value lists must keep the
            // same order and count.
            for (int index = 0; index < _nodes.Count; index++)
            {
                _nodes[index].JointType = _oldJointTypes[index];
                _nodes[index].Mismatch = _oldMismatches[index];
                _nodes[index].FilletLength = _oldFilletLengths[index];
                _nodes[index].TMax = _oldTMaxes[index];
            }
        }
    }
}
