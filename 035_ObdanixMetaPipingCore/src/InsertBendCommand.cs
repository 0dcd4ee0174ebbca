/*
 * Turns the corner at a node between two non-collinear pipes into a bend. The previous pipe is
 * given a start offset, a new end node is placed along the next pipe, and the next pipe is
 * reconnected to that end node. A bend spanning the two is then built from the current values. All
 * geometry is computed once in the constructor, and the model changes are stored as child
 * commands. Redo runs them and then inserts the bend at the position the next pipe held; Undo
 * removes the bend and reverses the children.
 */
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class InsertBendCommand : BaseCommand
    {
        private Bend bend;

        /// <summary>
        /// Position of the next pipe in the model's element list when the command was built; the
        /// bend is placed there.
        /// </summary>
        public int index;

        public InsertBendCommand(Model aConceptionModel, Node aNode, CurrentPipingValues aCurrentValues)
            : base(aConceptionModel)
        {
            BuildBend(aNode, aCurrentValues);
        }

        public Bend Bend
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => bend;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set => bend = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildBend(Node node, CurrentPipingValues currentValues)
        {
            // Returning here leaves Bend null and adds no children; Redo and Undo both check for
            // that and then do nothing.
            if (!ModelHelper.NodeIsBetween2NonColinearPipes(node))
                return;

            Point3D coor = node.Coor;
            double x = coor.X;
            coor = node.Coor;
            double y = coor.Y;
            coor = node.Coor;
            double z = coor.Z;

            AddPipingSectionCommand sectionCommand = new AddPipingSectionCommand(conceptionModel, true, currentValues);
            AddChild(sectionCommand);
            AddMaterialCommand materialCommand = new AddMaterialCommand(conceptionModel, currentValues);
            AddChild(materialCommand);

            // Both neighbours must be Pipe instances; any other element type makes these casts
            // throw.
            Pipe previousPipe = (Pipe)ModelHelper.GetPreviousElementOnNode(node);
            Pipe nextPipe = (Pipe)ModelHelper.GetNextElementOnNode(node);
            double bendRadius = currentValues.MKS_BendRadius;
            double angle = ModelHelper.CalculateAngle(previousPipe, nextPipe, false);
            // This is the distance from the corner to each bend end. E.g. radius 100 and a
            // 90-degree turn (π/2 in radians, as Math.Tan takes) give 100 × tan(π/4) = 100.
            double tangentLength = bendRadius * System.Math.Tan(angle / 2.0);

            double length = previousPipe.DL.Length;
            // Negating the length when the pipe starts at the node makes the offset point back
            // along the previous pipe, whichever way its DL runs. E.g. DL (200,0,0) ending at the
            // node, with a tangent length of 100, gives a start offset of (-100,0,0).
            if (previousPipe.Node1 == node)
                length = -length;
            double startX = -tangentLength * previousPipe.DL.X / length;
            double startY = -tangentLength * previousPipe.DL.Y / length;
            double startZ = -tangentLength * previousPipe.DL.Z / length;

            length = nextPipe.DL.Length;
            // Likewise, the end offset points away from the node along the next pipe for either
            // orientation of its DL.
            if (nextPipe.Node2 == node)
                length = -length;
            double endX = tangentLength * nextPipe.DL.X / length;
            double endY = tangentLength * nextPipe.DL.Y / length;
            double endZ = tangentLength * nextPipe.DL.Z / length;

            // The end node sits at the corner plus the end offset. The tip keeps the corner
            // coordinates read above, before any child command runs.
            AddNodeCommand endNodeCommand = new AddNodeCommand(conceptionModel, x + endX, y + endY, z + endZ, "", false, currentValues, -1);
            AddNodeCommand tipNodeCommand = new AddNodeCommand(conceptionModel, x, y, z, node.Name + Obdanix.Wrappers.AnnotationInterpreter.HiddenString(16) + endNodeCommand.Node.Name, false, currentValues, -1);
            tipNodeCommand.Node.JointType = JointType.None;
            AddChild(tipNodeCommand);
            AddChild(endNodeCommand);
            // The next pipe is reconnected from node to the new end node, and the previous pipe is
            // given the start offset at node.
            AddChild(new ChangeNodeElementCommand(conceptionModel, nextPipe, node, endNodeCommand.Node, true));
            AddChild(new MoveNodeElementCommand(conceptionModel, previousPipe, node, startX, startY, startZ));

            // The first tangent is the negated start offset, pointing from the bend start toward
            // the tip.
            Bend = new Bend(-1, node, endNodeCommand.Node, currentValues.MKS_BendMiter, new Vector3D(-startX, -startY, -startZ), new Vector3D(endX, endY, endZ), materialCommand.Material, currentValues.MKS_BendRadius, angle, sectionCommand.Section);
            Bend.Node3 = tipNodeCommand.Node;
            Bend.NbDivisions = currentValues.MKS_BendElements;
            Bend.Spacing = currentValues.MKS_BendSpacing;
            Bend.LongWeldType = currentValues.LongWeldType;
            Bend.LongWeldMismatch = currentValues.MKS_LongWeldMismatch;
            Bend.Layer = currentValues.Layer;
            Bend.NbFlanges = currentValues.MKS_BendFlange;
            Bend.UserFlex = currentValues.MKS_BendFlex;
            Bend.Label = currentValues.Label;

            index = conceptionModel.Elements.IndexOf(nextPipe);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            if (Bend != null)
            {
                base.Redo();
                ModelHelper.AddElementToModel(conceptionModel, Bend, index);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (Bend != null)
            {
                ModelHelper.RemoveElementFromModel(conceptionModel, Bend, index);
                base.Undo();
            }
        }
    }
}
