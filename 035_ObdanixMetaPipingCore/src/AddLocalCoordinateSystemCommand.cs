/*
 * Adds one DLCS, built from a node and X and Z axis vectors, to the model's DLCSs list on Redo,
 * and removes that same instance on Undo.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Undoable command to add a local coordinate systems to the selected node
    /// </summary>
    public class AddLocalCoordinateSystemCommand : BaseCommand
    {
        private DLCS _dlcs;
        private Node _node;
        private Vector3D _xAxis;
        private Vector3D _zAxis;

        public AddLocalCoordinateSystemCommand(Model aConceptionModel, Node aNode, Vector3D aXAxis, Vector3D aZAxis)
            : base(aConceptionModel)
        {
            _node = aNode;
            _xAxis = aXAxis;
            _zAxis = aZAxis;
        }

        ///<inheritdoc/>
        public override void Redo()
        {
            // The DLCS is built only on the first Redo, so any later Redo re-adds the same
            // instance that Undo removed.
            if (_dlcs == null)
            {
                _dlcs = new DLCS(0)
                {
                    NodeAt = _node,
                    X = _xAxis,
                    Z = _zAxis
                };
            }
            conceptionModel.DLCSs.Add(_dlcs);
        }

        ///<inheritdoc/>
        public override void Undo()
        {
            conceptionModel.DLCSs.Remove(_dlcs);
        }
    }
}
