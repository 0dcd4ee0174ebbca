using System.Windows.Media.Media3D;


namespace Obdanix.MetaPiping.Core {
  /// <summary>
  /// Move node
  /// </summary>
  public class MoveNodeCommand : BaseCommand {
    #region private:
    private Node _PoolPage;
    private double _QueuePage;
    private double specificationPage;
    private double infoPage;

    public MoveNodeCommand(Model aConceptionModel, Node aNode, double aDX, double aDY, double aDZ)
      : base(aConceptionModel) {
      _PoolPage = aNode;
      _QueuePage = aDX;
      specificationPage = aDY;
      infoPage = aDZ;
    }

    #endregion

    #region public override:
    public override void Redo() {
      // Moves by a relative offset, so Redo then Undo restores the start point, e.g. (1,2,3) plus
      // (5,0,0) gives (6,2,3) and back.
      _PoolPage.Coor = new Point3D(_PoolPage.Coor.X + _QueuePage, _PoolPage.Coor.Y + specificationPage, _PoolPage.Coor.Z + infoPage);
    }

    public override void Undo() {
      _PoolPage.Coor = new Point3D(_PoolPage.Coor.X - _QueuePage, _PoolPage.Coor.Y - specificationPage, _PoolPage.Coor.Z - infoPage);
    }
    #endregion
  }
}
