/*
 * Moves a bend's intersection point (Node3) and refits the bend's tangent lengths, angle and
 * contact nodes, then refits the bends next to it. UpdateBend fits the moved bend.
 * UpdateNeighbours then recomputes the lengths of the straight elements beside it, repositions
 * valve points, and refits any other bend joined to those elements around that bend's own fixed
 * tip. Redo and Undo run the same fit with the new or the old tip, so derived values are
 * recomputed rather than restored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// This command updates a bend from given datas.
    /// It is used to move the intersection point of a bend.
    /// </summary>
    public class UpdateBendCommand : BaseCommand
    {
        /// <summary>
        /// This bend is also skipped in the neighbour loops, so it is not refitted a second time
        /// around its own tip.
        /// </summary>
        private Bend m_Bend;
        /// <summary>
        /// The tip position is read when the command is built, and Undo refits the bend around it.
        /// </summary>
        private Point3D m_OldPoint;
        private Point3D m_NewPoint;

        /// <summary>
        /// Moves the tip of aBend to aNewPoint and refits the bend and its neighbours.
        /// </summary>
        public UpdateBendCommand(Model aConceptionModel, Bend aBend, Point3D aNewPoint)
            : base(aConceptionModel)
        {
            m_Bend = aBend;
            m_OldPoint = aBend.Node3.Coor;
            m_NewPoint = aNewPoint;
        }

        /// <inheritdoc />
        public override void Redo()
        {
            UpdateBend(m_Bend, m_NewPoint);
        }

        /// <inheritdoc />
        public override void Undo()
        {
            UpdateBend(m_Bend, m_OldPoint);
        }

        private void UpdateBend(Bend bend, Point3D endPoint)
        {
            Element elem1 = ModelHelper.FindOppositeElement(bend.Node1, bend);
            Element elem2 = ModelHelper.FindOppositeElement(bend.Node2, bend);

            // Each direction runs from the far node of a neighbour. The fallback to the bend's own
            // end node only matters in the else branch.
            Node direction1Node1 = (elem1 != null ? ModelHelper.FindOppositeNodeForDirection2(bend.Node1, elem1) : bend.Node1);
            Node direction2Node2 = (elem2 != null ? ModelHelper.FindOppositeNodeForDirection2(bend.Node2, elem2) : bend.Node2);

            // The tip moves only when both neighbours exist and neither is a bend. Otherwise
            // endPoint is ignored and the bend is only made consistent with its current nodes.
            if (elem1 != null && elem2 != null && !(elem1 is Bend) && !(elem2 is Bend))
            {
                bend.Node3.Coor = new Point3D(endPoint.X, endPoint.Y, endPoint.Z);

                Vector3D vector1 = bend.Node3.Coor - direction1Node1.Coor;
                vector1.Normalize();

                Vector3D vector2 = direction2Node2.Coor - bend.Node3.Coor;
                vector2.Normalize();

                // AngleBetween returns degrees, while the bend stores radians. For example,
                // directions (1,0,0) and (0,1,0) give 90°, so Angle is π/2.
                bend.Angle = Vector3D.AngleBetween(vector1, vector2) * Math.PI / 180.0;

                if (bend.Miter && bend.NbDivisions == 1)
                {
                    double radius = (bend.Diameter - bend.Thickness) / 2.0;

                    // A single-division miter gets its radius from the geometry. With Diameter 110
                    // and Thickness 10, r is 50. At 90°, cot 45° is 1, so Radius = 0.5·50·2 = 50.
                    bend.Radius = 0.5 * radius * (1.0 + (1.0 / Math.Tan(bend.Angle / 2.0)));
                }

                // This is the tangent length from the tip to each contact point. With Radius 100
                // at 90°, tan 45° is 1, so tg is 100.
                double tg = bend.Radius * Math.Tan(bend.Angle / 2.0);

                bend.DL1 = vector1 * tg;

                bend.DL2 = vector2 * tg;

                bend.DL = bend.DL1 + bend.DL2;

                // Calcul des points de contact
                bend.Node1.Coor = bend.Node3.Coor - bend.DL1;
                // The contact points lie on the two directions, tg away from the tip. For example,
                // with the tip at the origin, Node1 = (-100,0,0) and Node2 = (0,100,0).
                bend.Node2.Coor = bend.Node3.Coor + bend.DL2;

                // Update neighbours
                UpdateNeighbours(elem1);
                // Neighbours are updated only after both contact nodes are placed, because their
                // lengths are read from those nodes.
                UpdateNeighbours(elem2);
            }
            else
            {
                // With a neighbour on side 1 the tip is rebuilt from Node1 and the stored DL1.
                // Failing that, it is rebuilt from Node2 and DL2. With no neighbour at all the tip
                // stays where it is.
                if (elem1 != null)
                    bend.Node3.Coor = bend.Node1.Coor + bend.DL1;
                else if (elem2 != null)
                    bend.Node3.Coor = bend.Node2.Coor - bend.DL2;

                // The vectors are recomputed from the nodes. When the tip was rebuilt from side 1,
                // DL1 comes out unchanged.
                bend.DL1 = bend.Node3.Coor - bend.Node1.Coor;
                bend.DL2 = bend.Node2.Coor - bend.Node3.Coor;
                bend.DL = bend.DL1 + bend.DL2;

                if (elem1 != null && elem2 != null)
                {
                    // The angle is refreshed only when both neighbours exist, which here means at
                    // least one of them is a bend.
                    bend.Angle = Vector3D.AngleBetween(bend.DL1, bend.DL2) * Math.PI / 180.0;
                }
            }
        }

        /// <summary>
        /// Refits what surrounds one neighbour of the moved bend. Its own length comes first, then
        /// valve points, then every other bend attached at either of its nodes. Only this one ring
        /// is refitted; elements farther out are not touched.
        /// </summary>
        private void UpdateNeighbours(Element element)
        {
            List<Element>.Enumerator iter;
            Valve valve = element as Valve;

            if (!(element is Bend))
            {
                // Bends keep their fitted tangent vectors, so only straight elements take their
                // length from their nodes.
                element.DL = element.Node2.Coor - element.Node1.Coor;
            }

            if (valve != null)
            {
                // PB goes to the midpoint of the valve's two nodes, and PC goes to that midpoint
                // offset by BL.
                Point3D point = new Point3D();

                point.X = (valve.Node1.Coor.X + valve.Node2.Coor.X) / 2;
                point.Y = (valve.Node1.Coor.Y + valve.Node2.Coor.Y) / 2;
                point.Z = (valve.Node1.Coor.Z + valve.Node2.Coor.Z) / 2;

                if (valve.PB != null)
                {
                    valve.PB.Coor = new Point3D(point.X, point.Y, point.Z);
                }

                if (valve.PC != null)
                {
                    valve.PC.Coor = new Point3D(point.X + valve.BL.X,
                                                      point.Y + valve.BL.Y,
                                                      point.Z + valve.BL.Z);
                }
            }

            //First - Change neighbouring bends
            double Tg = 0.0;
            Vector3D Direction1Vector;
            Vector3D Direction2Vector;
            iter = element.Node1.Elements.GetEnumerator();

            while (iter.MoveNext())
            {
                Bend element1Bend = iter.Current as Bend;

                // The neighbouring bend keeps its tip. Only its angle, tangents and contact nodes
                // are refitted.
                if (element1Bend != null && element1Bend != m_Bend)
                {
                    Element elem1 = ModelHelper.FindOppositeElement(element1Bend.Node1, element1Bend);
                    Element elem2 = ModelHelper.FindOppositeElement(element1Bend.Node2, element1Bend);

                    Node direction1Node1 = (elem1 != null ? ModelHelper.FindOppositeNodeForDirection2(element1Bend.Node1, elem1) : element1Bend.Node1);
                    Node direction2Node2 = (elem2 != null ? ModelHelper.FindOppositeNodeForDirection2(element1Bend.Node2, elem2) : element1Bend.Node2);

                    // The far node of this bend's neighbour may be the node just moved by the
                    // first fit, so the bend follows the new pipe direction.
                    Direction1Vector = element1Bend.Node3.Coor - direction1Node1.Coor;
                    Direction1Vector.Normalize();

                    Direction2Vector = direction2Node2.Coor - element1Bend.Node3.Coor;
                    Direction2Vector.Normalize();

                    element1Bend.Angle = Vector3D.AngleBetween(Direction1Vector, Direction2Vector) * Math.PI / 180.0;

                    if (element1Bend.Miter && element1Bend.NbDivisions == 1)
                    {
                        double bendRadius = (element1Bend.Diameter - element1Bend.Thickness) / 2.0;

                        element1Bend.Radius = 0.5 * bendRadius * (1.0 + (1.0 / Math.Tan(element1Bend.Angle / 2.0)));
                    }

                    Tg = element1Bend.Radius * Math.Tan(element1Bend.Angle / 2.0);

                    element1Bend.DL1 = Direction1Vector * Tg;

                    element1Bend.DL2 = Direction2Vector * Tg;

                    element1Bend.DL = element1Bend.DL1 + element1Bend.DL2;

                    // Calcul des points de contact
                    element1Bend.Node1.Coor = element1Bend.Node3.Coor - element1Bend.DL1;
                    element1Bend.Node2.Coor = element1Bend.Node3.Coor + element1Bend.DL2;

                    // Update neighbours if existing
                    if (elem1 != null)
                    {
                        // The elements on either side of the refitted bend get their lengths
                        // reset, because its contact nodes just moved.
                        elem1.DL = elem1.Node2.Coor - elem1.Node1.Coor;
                    }

                    if (elem2 != null)
                    {
                        elem2.DL = elem2.Node2.Coor - elem2.Node1.Coor;
                    }
                }
            }
            
            //Second - Change neighbouring bends
            iter = element.Node2.Elements.GetEnumerator();

            // The same refit is applied to bends joined at the element's second node.
            while (iter.MoveNext())
            {
                Bend element2Bend = iter.Current as Bend;

                if (element2Bend != null && element2Bend != m_Bend)
                {
                    Element elem1 = ModelHelper.FindOppositeElement(element2Bend.Node1, element2Bend);
                    Element elem2 = ModelHelper.FindOppositeElement(element2Bend.Node2, element2Bend);

                    Node direction1Node1 = (elem1 != null ? ModelHelper.FindOppositeNodeForDirection2(element2Bend.Node1, elem1) : element2Bend.Node1);
                    Node direction2Node2 = (elem2 != null ? ModelHelper.FindOppositeNodeForDirection2(element2Bend.Node2, elem2) : element2Bend.Node2);

                    Direction1Vector = element2Bend.Node3.Coor - direction1Node1.Coor;
                    Direction1Vector.Normalize();

                    Direction2Vector = direction2Node2.Coor - element2Bend.Node3.Coor;
                    Direction2Vector.Normalize();
               
                    element2Bend.Angle = Vector3D.AngleBetween(Direction1Vector, Direction2Vector) * Math.PI / 180.0;

                    if (element2Bend.Miter && element2Bend.NbDivisions == 1)
                    {
                        double bendRadius = (element2Bend.Diameter - element2Bend.Thickness) / 2.0;

                        element2Bend.Radius = 0.5 * bendRadius * (1.0 + (1.0 / Math.Tan(element2Bend.Angle / 2.0)));
                    }

                    Tg = element2Bend.Radius * Math.Tan(element2Bend.Angle / 2.0);

                    element2Bend.DL1 = Direction1Vector * Tg;

                    element2Bend.DL2 = Direction2Vector * Tg;

                    element2Bend.DL = element2Bend.DL1 + element2Bend.DL2;

                    // Calcul des points de contact
                    element2Bend.Node1.Coor = element2Bend.Node3.Coor - element2Bend.DL1;
                    element2Bend.Node2.Coor = element2Bend.Node3.Coor + element2Bend.DL2;

                    // Update neighbours if existing
                    if (elem1 != null)
                    {
                        elem1.DL = elem1.Node2.Coor - elem1.Node1.Coor;
                    }
                    if (elem2 != null)
                    {
                        elem2.DL = elem2.Node2.Coor - elem2.Node1.Coor;
                    }
                }
            }
        }
    }
}
