/*
 * Moves a node by a fixed offset: Redo adds the deltas to its coordinates and Undo subtracts them,
 * so each Undo reverses one Redo.
 */
using System.Windows.Media.Media3D;


namespace Obdanix.MetaPiping.Core {
  /// <summary>
  /// Move node
  /// </summary>
  public class MoveNodeCommand : BaseCommand {
    #region private:
    private Node _node;
    private double _dx;
    private double _dy;
    private double _dz;

    public MoveNodeCommand(Model aConceptionModel, Node aNode, double aDX, double aDY, double aDZ)
      : base(aConceptionModel) {
      _node = aNode;
      _dx = aDX;
      _dy = aDY;
      _dz = aDZ;
    }

    #endregion

    #region public override:
    public override void Redo() {
      // Each call shifts the node again; for example, Coor (1,2,3) with deltas (1,0,0) becomes
      // (2,2,3), then (3,2,3) on a second Redo.
      _node.Coor = new Point3D(_node.Coor.X + _dx, _node.Coor.Y + _dy, _node.Coor.Z + _dz);
    }

    public override void Undo() {
      _node.Coor = new Point3D(_node.Coor.X - _dx, _node.Coor.Y - _dy, _node.Coor.Z - _dz);
    }
    #endregion
  }
}
