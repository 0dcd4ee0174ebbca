/*
 * Creates a bend element, with any tip node, end node, section and material it needs, and adds it
 * to or removes it from the model as one undoable step. Each constructor works out the two tangent
 * vectors, the tip node and the angle in its own way. It then hands them to Build, which registers
 * section and material child commands and fills the Bend from the current piping values. Redo runs
 * the child commands first, so the nodes, section and material exist before the bend is added at
 * the stored index. Undo removes the bend first and then undoes the children in reverse.
 */
using System.Windows.Media.Media3D;
using System;
namespace Obdanix.MetaPiping.Core
{
    public class AddBendCommand : BaseCommand
    {
        /// <summary>
        /// Set once by Build; each Redo adds this same instance, so Undo can remove it by
        /// reference.
        /// </summary>
        private Bend bend;

        private int index;

        /// <summary>
        /// A bend from aNode1 to aNode2 with its tip node aNode3: the tangents are (aDX1, aDY1, aDZ1)
        /// from aNode1 to the tip and (aDX2, aDY2, aDZ2) from the tip to aNode2; radius, miter and the
        /// other bend values come from the current values.
        /// </summary>
        public AddBendCommand(Model aConceptionModel, Node aNode1, Node aNode2, Node aNode3, double aDX1, double aDY1, double aDZ1, double aDX2, double aDY2, double aDZ2,
                              double aAngle, CurrentPipingValues aCurrentPipingValues, int aIndex)
            : base(aConceptionModel)
        {
            // The tip aNode3 already exists, so no tip node child is created, and the caller's
            // angle is passed through unchanged.
            Build(aNode1, aNode2, aNode3, new Vector3D(aDX1, aDY1, aDZ1), new Vector3D(aDX2, aDY2, aDZ2), aAngle, aCurrentPipingValues, aIndex);
        }

        /// <summary>
        /// A bend from aNode1 to a new node at (aEndX, aEndY, aEndZ), its tip a new node at
        /// (aTipX, aTipY, aTipZ).
        /// </summary>
        public AddBendCommand(Model aConceptionModel, Node aNode1, double aEndX, double aEndY, double aEndZ, double aTipX, double aTipY, double aTipZ,
                              double aAngle, CurrentPipingValues aCurrentPipingValues, int aIndex)
            : base(aConceptionModel)
        {
            // The end node's command is created before the tip so the tip can be named after it.
            // It is added as a child after the tip, so Redo creates the tip first and Undo removes
            // the end node before the tip.
            AddNodeCommand endNode = new AddNodeCommand(aConceptionModel, aEndX, aEndY, aEndZ, "", false, aCurrentPipingValues, -1);
            Node tip = AddTip(aNode1, endNode.Node, new Point3D(aTipX, aTipY, aTipZ), aCurrentPipingValues);
            AddChild(endNode);
            // The tangents run from aNode1 to the tip and from the tip to the new end node; e.g.
            // start (0,0,0), tip (100,0,0) and end (100,100,0) give (100,0,0) and (0,100,0).
            Build(aNode1, endNode.Node, tip, tip.Coor - aNode1.Coor, endNode.Node.Coor - tip.Coor, aAngle, aCurrentPipingValues, aIndex);
        }

        /// <summary>
        /// A bend between two existing nodes, its tip where the runs at the two nodes meet.
        /// </summary>
        public AddBendCommand(Model aConceptionModel, Node aNode1, Node aNode2, CurrentPipingValues aCurrentPipingValues, int aIndex)
            : base(aConceptionModel)
        {
            Vector3D direction1 = new Vector3D();
            Vector3D direction2 = new Vector3D();
            // Each call fills the run direction at its node; the tip is placed where the two lines
            // through the nodes along those directions cross.
            ModelHelper.CalculateDirection(aNode1, ref direction1, null);
            ModelHelper.CalculateDirection(aNode2, ref direction2, null);
            Node tip = AddTip(aNode1, aNode2, Obdanix.Helper.Geometry.IntersectionCoplanarLines(aNode1.Coor, direction1, aNode2.Coor, direction2), aCurrentPipingValues);
            Vector3D dl1 = tip.Coor - aNode1.Coor;
            Vector3D dl2 = aNode2.Coor - tip.Coor;
            // AngleBetween gives degrees and is turned into radians; e.g. tangents (100,0,0) and
            // (0,100,0) give 90 degrees, passed on as π/2.
            Build(aNode1, aNode2, tip, dl1, dl2, Vector3D.AngleBetween(dl1, dl2) * Math.PI / 180.0, aCurrentPipingValues, aIndex);
        }

        /// <summary>
        /// Adds the tip node of a bend, named after its end nodes as InsertBendCommand does.
        /// </summary>
        private Node AddTip(Node aNode1, Node aNode2, Point3D aTip, CurrentPipingValues aCurrentPipingValues)
        {
            AddNodeCommand tipNode = new AddNodeCommand(conceptionModel, aTip.X, aTip.Y, aTip.Z, aNode1.Name + Obdanix.Wrappers.AnnotationInterpreter.HiddenString(16) + aNode2.Name, false, aCurrentPipingValues, -1);
            // The tip is a construction point of the bend, so it carries no joint.
            tipNode.Node.JointType = JointType.None;
            AddChild(tipNode);
            return tipNode.Node;
        }

        private void Build(Node aNode1, Node aNode2, Node aNode3, Vector3D aDL1, Vector3D aDL2, double aAngle, CurrentPipingValues aCurrentPipingValues, int aIndex)
        {
            // Section and material are added as children before the Bend is built because the Bend
            // takes their results; in Redo they run before the bend is added.
            AddPipingSectionCommand sectionCommand = new AddPipingSectionCommand(conceptionModel, true, aCurrentPipingValues);
            AddChild(sectionCommand);
            AddMaterialCommand materialCommand = new AddMaterialCommand(conceptionModel, aCurrentPipingValues);
            AddChild(materialCommand);
            Bend = new Bend(-1, aNode1, aNode2, aCurrentPipingValues.MKS_BendMiter, aDL1, aDL2,
                            materialCommand.Material, aCurrentPipingValues.MKS_BendRadius, aAngle, sectionCommand.Section);
            Bend.Node3 = aNode3;
            Bend.NbDivisions = aCurrentPipingValues.MKS_BendElements;
            Bend.Spacing = aCurrentPipingValues.MKS_BendSpacing;
            Bend.LongWeldType = aCurrentPipingValues.LongWeldType;
            Bend.LongWeldMismatch = aCurrentPipingValues.MKS_LongWeldMismatch;
            Bend.Layer = aCurrentPipingValues.Layer;
            Bend.NbFlanges = aCurrentPipingValues.MKS_BendFlange;
            Bend.UserFlex = aCurrentPipingValues.MKS_BendFlex;
            Bend.Label = aCurrentPipingValues.Label;
            // Kept for Redo and Undo, which pass it to ModelHelper to place the bend in the
            // element list and to take it out again.
            index = aIndex;
        }

        public Bend Bend
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => bend;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set => bend = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();
            if (Bend != null)
                ModelHelper.AddElementToModel(conceptionModel, Bend, index);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (Bend != null)
                ModelHelper.RemoveElementFromModel(conceptionModel, Bend, index);
            base.Undo();
        }
    }
}
