/*
 * Turns one drawing step from a start node into child commands: a plain pipe, a reducer with or
 * without a following pipe, or a bend with its corner and end nodes and an optional pipe. The
 * choice depends on the single pipe already on the start node. All work happens in the constructor
 * through DrawPiping, which reads the current piping values and may write back bend radius, bend
 * spacing and next node name. A piece that would not fit shows a message and adds nothing. In the
 * bend case the existing pipe is then removed or shortened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class DrawPipingCommand : BaseCommand
    {
        public DrawPipingCommand(Model aConceptionModel, Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            DrawPiping(aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues);
        }

        /// <summary>
        /// Creates Reducer, Bend and Pipe elements that are needed to continue piping from a node
        /// </summary>
        /// <param name="aNode1">StartNode</param>
        /// <param name="aNode2">EndNode</param>
        /// <param name="aDX">X component of direction vector</param>
        /// <param name="aDY">Y component of direction vector</param>
        /// <param name="aDZ">Z component of direction vector</param>
        /// <param name="aXX">XX component of normal vector</param>
        /// <param name="aXY">XY component of normal vector</param>
        /// <param name="aXZ">XZ component of normal vector</param>
        /// <param name="aCurrentPipingValues">CurrentPipingValues</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawPiping(Node aNode1, Node aNode2, double aDX, double aDY, double aDZ, double aXX, double aXY, double aXZ, CurrentPipingValues aCurrentPipingValues)
        {
            AddPipeCommand lMakePipeCommand = null;
            Pipe lPipe = null;

            // Existing pipe at the start node
            if (aNode1.Elements.Count == 1)
            {
                // Only a start node with exactly one element, and that one a pipe, is continued;
                // zero or several elements leave lPipe null.
                lPipe = aNode1.Elements[0] as Pipe;
            }

            // No existing pipe: just draw a pipe
            if (lPipe == null)
            {
                // Plain case: one pipe over the whole vector, appended with the current values'
                // material and section.
                lMakePipeCommand = new AddPipeCommand(conceptionModel, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues, -1);
                AddChild(lMakePipeCommand);
                return;
            }

            double lDistanceB = aCurrentPipingValues.MKS_BendRadius;
            double lReducerDistance = aCurrentPipingValues.MKS_ReducerLength;
            // Converted to MKS so it can be compared with the existing pipe's diameter within
            // 0.001.
            double lDiameter = conceptionModel.Units.ConvertToMKS(UNIT.Diameter, aCurrentPipingValues.SpecPipe.OutsideDiameter);
            Vector3D lDV = new Vector3D(aDX, aDY, aDZ);

            // Diameter changes: draw a reducer
            if (Math.Abs(lPipe.Diameter - lDiameter) > 0.001)
            {
                // AngleBetween gives degrees; a reducer is only placed along the pipe's line, at
                // about 0 or 180 degrees.
                double lPipeAngle = Vector3D.AngleBetween(lPipe.DL, lDV);

                // No reducer length or not in line with the existing pipe: just draw a pipe
                if ((lReducerDistance == 0) || ((lPipeAngle > 0.001) && (lPipeAngle < 179.999)))
                {
                    lMakePipeCommand = new AddPipeCommand(conceptionModel, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues, -1);
                    AddChild(lMakePipeCommand);
                    return;
                }

                // Reducer longer than the new piping
                if (lReducerDistance > lDV.Length + 0.001)
                {
                    // The reducer does not fit in the drawn vector, so the command gets no
                    // children.
                    System.Windows.MessageBox.Show("Do not press ESC key when the selection failed. Unexpected error maybe occurred. Please contact obdanix.com");
                    return;
                }

                // Reducer followed by a pipe
                if (lReducerDistance < lDV.Length - 0.001)
                {
                    // NextNodeName is blanked while the reducer is set up with a null end node,
                    // then restored, so the pipe that follows still sees the saved name.
                    string lTmpNextNodeName = aCurrentPipingValues.NextNodeName;
                    aCurrentPipingValues.NextNodeName = "";

                    // Share of the vector taken by the reducer: length 0.2 on a vector of length
                    // 1.0 gives 0.2, so the reducer covers 0.2 of the vector and the pipe the
                    // other 0.8.
                    double lRatio = lReducerDistance / lDV.Length;
                    AddReducerCommand lMkRed1 = new AddReducerCommand(conceptionModel,
                        aNode1,
                        null,
                        lRatio * lDV.X,
                        lRatio * lDV.Y,
                        lRatio * lDV.Z,
                        aXX, aXY, aXZ,
                        lPipe.Section,
                        aCurrentPipingValues,
                        -1);

                    AddChild(lMkRed1);
                    aCurrentPipingValues.NextNodeName = lTmpNextNodeName;

                    // The pipe starts at the node the reducer set-up supplied as Node2 and uses
                    // the reducer's material and Section2.
                    Reducer lReducer = lMkRed1.Reducer;
                    lMakePipeCommand = new AddPipeCommand(conceptionModel,
                        lReducer.Node2,
                        aNode2,
                        (1.0 - lRatio) * aDX,
                        (1.0 - lRatio) * aDY,
                        (1.0 - lRatio) * aDZ,
                        aXX, aXY, aXZ,
                        lReducer.Material,
                        lReducer.Section2,
                        aCurrentPipingValues,
                        -1);

                    AddChild(lMakePipeCommand);
                    return;
                }

                // Reducer only
                AddReducerCommand lMkRed2 = new AddReducerCommand(conceptionModel,
                    aNode1,
                    aNode2,
                    aDX, aDY, aDZ,
                    aXX, aXY, aXZ,
                    lPipe.Section,
                    aCurrentPipingValues,
                    -1);

                // Reducer length equals the vector length within 0.001, so the reducer alone spans
                // aNode1 to aNode2.
                AddChild(lMkRed2);
                return;
            }

            // Vector parallel to existing pipe, pointing away from the start node
            Vector3D lPipeN = lPipe.DL;
            // DL is flipped when aNode1 is the pipe's Node1, so lPipeN runs along the pipe and
            // ends at aNode1; continuing straight on then gives angle 0.
            if (aNode1 == lPipe.Node1)
            {
                lPipeN.Negate();
            }

            // Converted to radians for the tangent formulas below; 90 degrees becomes about 1.571.
            double lAngle = Vector3D.AngleBetween(lPipeN, lDV) * Math.PI / 180;

            // Miter without bend radius: distance computed from the pipe section
            if (((aCurrentPipingValues.MKS_BendRadius == double.PositiveInfinity) || double.IsNaN(aCurrentPipingValues.MKS_BendRadius)) && aCurrentPipingValues.MKS_BendMiter)
            {
                var lOuterDiameter = conceptionModel.Units.ConvertToMKS(UNIT.Diameter, aCurrentPipingValues.SpecPipe.OutsideDiameter);
                var lThickness = conceptionModel.Units.ConvertToMKS(UNIT.Diameter, aCurrentPipingValues.SpecPipe.Thickness);
                var lRadius = (lOuterDiameter - lThickness) / 2.0;

                if (double.IsNaN(aCurrentPipingValues.MKS_BendSpacing) || (aCurrentPipingValues.MKS_BendSpacing == 0))
                {
                    // Without spacing: 0.5·r·(1 + 1/tan(θ/2)); r 0.1 and θ 90° give 0.5·0.1·2 =
                    // 0.1.
                    lDistanceB = 0.5 * lRadius * (1.0 + 1.0 / Math.Tan(lAngle / 2.0));
                }
                else
                {
                    // With spacing s and n elements: 0.5·s/tan(θ/n/2); s 0.05, n 3 and θ 90° give
                    // 0.025/tan 15° ≈ 0.093.
                    lDistanceB = 0.5 * aCurrentPipingValues.MKS_BendSpacing / Math.Tan(lAngle / aCurrentPipingValues.MKS_BendElements / 2.0);
                }

                if (double.IsNaN(aCurrentPipingValues.MKS_BendRadius))
                {
                    // Only a NaN radius stores spacing back: in the spacing branch this returns
                    // the same spacing, and in the other it derives a spacing from the computed
                    // distance.
                    aCurrentPipingValues.MKS_BendSpacing = 2.0 * lDistanceB * Math.Tan(lAngle / aCurrentPipingValues.MKS_BendElements / 2.0);
                }

                // Written into the piping values, so later drawing steps find a finite bend radius
                // and skip this branch.
                aCurrentPipingValues.MKS_BendRadius = lDistanceB;
            }

            // Distance of the bend ends from the start node
            double lBendDistance = lDistanceB * Math.Tan(lAngle / 2.0);

            // No bend needed: just draw a pipe
            if ((lDistanceB == 0) || (lAngle < 0.001))
            {
                // A zero radius or an angle under 0.001 radians is a straight continuation, drawn
                // as one pipe.
                lMakePipeCommand = new AddPipeCommand(conceptionModel, aNode1, aNode2, aDX, aDY, aDZ, aXX, aXY, aXZ, aCurrentPipingValues, -1);
                AddChild(lMakePipeCommand);
                return;
            }

            // Bend longer than the existing pipe or the new piping
            if ((lBendDistance > lPipeN.Length + 0.001) || (lBendDistance > lDV.Length + 0.001))
            {
                // The bend does not fit on the existing pipe or on the new vector, so no children
                // are added.
                System.Windows.MessageBox.Show("Do not press ESC key when the selection failed. Unexpected error maybe occurred. Please contact obdanix.com");
                return;
            }

            // lBendDistance = R·tan(θ/2) is the distance from the corner to each bend end; R 0.1
            // at 90° gives 0.1. The two ratios are the shares of lPipeN and of the new vector that
            // this distance takes.
            double lXRatio = lBendDistance / lPipeN.Length;
            double lDirRatio = lBendDistance / lDV.Length;

            // Bend takes the whole existing pipe: it starts at the other end of the pipe
            Node lStartNode;
            bool lRemovePipe;
            // If the tangent reaches the pipe's far end within 0.001, the bend starts at that far
            // node and the pipe is removed at the end. Otherwise the bend starts at aNode1 and the
            // pipe is shortened.
            if (lBendDistance >= lPipeN.Length - 0.001)
            {
                lRemovePipe = true;
                lStartNode = aNode1 == lPipe.Node1 ? lPipe.Node2 : lPipe.Node1;
            }
            else
            {
                lRemovePipe = false;
                lStartNode = aNode1;
            }

            if (lBendDistance < lDV.Length - 0.001)
            {
                // Bend followed by a pipe
                AddNodeCommand lMkDummyOut = new AddNodeCommand(conceptionModel,
                    aNode1.Coor.X + lDirRatio * lDV.X,
                    aNode1.Coor.Y + lDirRatio * lDV.Y,
                    aNode1.Coor.Z + lDirRatio * lDV.Z,
                    "",
                    false,
                    aCurrentPipingValues,
                    -1);

                // The out node is built first, so it takes the automatic name and the coordinate
                // setting first. The corner node sits at aNode1 and is named from the start and
                // out nodes: N1 and N7 give N1_N7.
                AddNodeCommand lMkDummyIn = new AddNodeCommand(conceptionModel,
                    aNode1.Coor.X,
                    aNode1.Coor.Y,
                    aNode1.Coor.Z,
                    lStartNode.Name + "_" + lMkDummyOut.Node.Name,
                    false,
                    aCurrentPipingValues,
                    -1);

                lMkDummyIn.Node.JointType = JointType.None;
                AddChild(lMkDummyIn);
                AddChild(lMkDummyOut);

                // Bend from the start node to the out node, with the corner as its third node. Its
                // legs are the lPipeN share leading into the corner and the vector share leading
                // out of it, and the angle is in radians.
                AddBendCommand lBendCommand = new AddBendCommand(conceptionModel,
                    lStartNode,
                    lMkDummyOut.Node,
                    lMkDummyIn.Node,
                    lXRatio * lPipeN.X, lXRatio * lPipeN.Y, lXRatio * lPipeN.Z,
                    lDirRatio * lDV.X, lDirRatio * lDV.Y, lDirRatio * lDV.Z,
                    lAngle,
                    aCurrentPipingValues,
                    -1);

                AddChild(lBendCommand);

                Bend lBend = lBendCommand.Bend;

                // The remaining (1 − lDirRatio) of the vector becomes a pipe from the bend's
                // Node2, using the bend's material and section.
                lMakePipeCommand = new AddPipeCommand(conceptionModel,
                    lBend.Node2,
                    aNode2,
                    (1.0 - lDirRatio) * aDX,
                    (1.0 - lDirRatio) * aDY,
                    (1.0 - lDirRatio) * aDZ,
                    aXX, aXY, aXZ,
                    lBend.Material,
                    lBend.Section,
                    aCurrentPipingValues,
                    -1);

                AddChild(lMakePipeCommand);
            }
            else
            {
                // Bend ends at the end node
                AddNodeCommand lMkEditedOut = null;
                Node lLastNode;
                // An existing end node closes the bend; otherwise a new node is made at aNode1
                // plus the whole vector.
                if (aNode2 != null)
                {
                    lLastNode = aNode2;
                }
                else
                {
                    lMkEditedOut = new AddNodeCommand(conceptionModel,
                        aNode1.Coor.X + aDX,
                        aNode1.Coor.Y + aDY,
                        aNode1.Coor.Z + aDZ,
                        "",
                        false,
                        aCurrentPipingValues,
                        -1);

                    lLastNode = lMkEditedOut.Node;
                }

                // Corner node at aNode1, named start_end and without a joint, as in the branch
                // above.
                AddNodeCommand lMkEditedIn = new AddNodeCommand(conceptionModel,
                    aNode1.Coor.X,
                    aNode1.Coor.Y,
                    aNode1.Coor.Z,
                    lStartNode.Name + "_" + lLastNode.Name,
                    false,
                    aCurrentPipingValues,
                    -1);

                lMkEditedIn.Node.JointType = JointType.None;
                AddChild(lMkEditedIn);

                if (lMkEditedOut != null)
                {
                    AddChild(lMkEditedOut);
                }

                // Here the bend's second leg is the whole vector, because its tangent spans it.
                AddBendCommand lEditedBendCommand = new AddBendCommand(conceptionModel,
                    lStartNode,
                    lLastNode,
                    lMkEditedIn.Node,
                    lXRatio * lPipeN.X, lXRatio * lPipeN.Y, lXRatio * lPipeN.Z,
                    lDV.X, lDV.Y, lDV.Z,
                    lAngle,
                    aCurrentPipingValues,
                    -1);

                AddChild(lEditedBendCommand);
            }

            // Shortening moves the pipe's aNode1 end back along lPipeN by the bend's share, which
            // puts that end where the bend starts.
            if (lRemovePipe)
            {
                // Existing pipe is replaced by the bend
                AddChild(new RemoveElementCommand(conceptionModel, new List<Element>() { lPipe }, true));
            }
            else
            {
                // Shorten existing pipe by the bend length
                AddChild(new MoveNodeElementCommand(conceptionModel, lPipe, aNode1, -lXRatio * lPipeN.X, -lXRatio * lPipeN.Y, -lXRatio * lPipeN.Z));
            }
        }
    }
}
