/*
 * Moves a set of piping nodes by a translation, a rotation or a mirror as one undoable command.
 * The constructor works out every target position up front. This covers the given nodes, plus the
 * bend tips and valve stem nodes of elements whose two end nodes both move, so Redo and Undo only
 * write stored coordinates back. When attached elements are to follow, UpdateElements transforms
 * each element's direction vectors once per pass. It then rebuilds the bends on and next to the
 * moved nodes, which re-transform their straight neighbours and refresh tee angles. Redo then
 * resets local X directions that became nearly parallel to their element, and Undo puts back the X
 * directions recorded at construction.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Obdanix.Wrappers;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// This command is a typical command for moving nodes specified in arguments.
    /// </summary>
    public class MoveNodesCommand : BaseCommand
    {
        #region Private Fields

        private MoveMode m_MoveMode;
        /// <summary>
        /// Parameters of the move, read by both TransformPoint and TransformVector, so the
        /// constructor must store them before it computes any target point.
        /// </summary>
        private List<double> m_Values;

        private List<Node> m_Nodes;
        /// <summary>
        /// Parallel to m_Nodes by index: entry i holds the position of m_Nodes[i] before and after
        /// the move, captured once in the constructor.
        /// </summary>
        private List<Point3D> m_OldCoordinates;
        private List<Point3D> m_NewCoordinates;
        private bool m_UpdateAttachedElements;

        /// <summary>
        /// Only nodes outside m_Nodes that are dragged along: bend tips (Node3) and valve PB/PC
        /// nodes of elements whose Node1 and Node2 are both moved.
        /// </summary>
        private Dictionary<Node, Point3D> m_OldLinkedCoordinates;
        private Dictionary<Node, Point3D> m_NewLinkedCoordinates;

        /// <summary>
        /// Elements whose direction vectors were already transformed in the current UpdateElements
        /// pass; TransformElement checks it so that repeated visits from several passes and bends
        /// rotate or mirror a vector only once.
        /// </summary>
        private List<Element> m_UpdatedElements;
        /// <summary>
        /// Each element's X direction before any move, for every element on every given node,
        /// including elements with only one end moving; Undo restores from it.
        /// </summary>
        private Dictionary<Element, Vector3D> m_OldXDirections;

        /// <summary>
        /// Moves the nodes: a translation by (values[0], values[1], values[2]), a rotation about
        /// the center (values[0..2]) around the axis values[3] (0 X, 1 Y, 2 Z) by values[4] degrees, or
        /// a mirror in the plane values[0] x + values[1] y + values[2] z + values[3] = 0. The tips of
        /// bends and the stem nodes of valves between two moved nodes move with them; with
        /// aUpdateAttachedElements the elements on the nodes follow.
        /// </summary>
        public MoveNodesCommand(Model aConceptionModel, List<Node> aNodes, MoveMode aMoveMode, List<double> aValues, bool aUpdateAttachedElements)
            : base(aConceptionModel)
        {
            m_MoveMode = aMoveMode;
            m_Values = aValues;
            m_Nodes = aNodes;
            m_UpdateAttachedElements = aUpdateAttachedElements;
            // The targets are fixed here from the coordinates at construction time, so a later
            // Redo replays the same absolute positions rather than applying the move again to
            // wherever the nodes are.
            m_OldCoordinates = aNodes.Select(n => n.Coor).ToList();
            m_NewCoordinates = aNodes.Select(n => TransformPoint(n.Coor)).ToList();
            m_OldLinkedCoordinates = new Dictionary<Node, Point3D>();
            m_NewLinkedCoordinates = new Dictionary<Node, Point3D>();
            m_UpdatedElements = new List<Element>();
            m_OldXDirections = new Dictionary<Element, Vector3D>();
            foreach (var node in aNodes)
            {
                foreach (var element in node.Elements)
                {
                    m_OldXDirections[element] = element.XDir;
                    // An element with only one moved end is stretched rather than carried, so its
                    // bend tip or valve stem nodes keep their positions.
                    if (!aNodes.Contains(element.Node1) || !aNodes.Contains(element.Node2))
                        continue;
                    var linked = new List<Node>();
                    if (element is Bend bend)
                        linked.Add(bend.Node3);
                    if (element is Valve valve)
                    {
                        linked.Add(valve.PB);
                        linked.Add(valve.PC);
                    }
                    foreach (var linkedNode in linked)
                    {
                        // A node that is itself in aNodes already has its target in
                        // m_NewCoordinates, and ContainsKey stops a tip shared by two elements
                        // from being captured twice.
                        if (linkedNode != null && !aNodes.Contains(linkedNode) && !m_OldLinkedCoordinates.ContainsKey(linkedNode))
                        {
                            m_OldLinkedCoordinates[linkedNode] = linkedNode.Coor;
                            m_NewLinkedCoordinates[linkedNode] = TransformPoint(linkedNode.Coor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shortcut for a pure translation by (aDX, aDY, aDZ).
        /// </summary>
        public MoveNodesCommand(Model aConceptionModel, List<Node> aNodes, double aDX, double aDY, double aDZ, bool aUpdateAttachedElements)
            : this(aConceptionModel, aNodes, MoveMode.Translation, new List<double> { aDX, aDY, aDZ }, aUpdateAttachedElements)
        {
        }

        /// <summary>
        /// The default branch handles Translation and any other mode: for example, (1, 2, 3) with
        /// values (10, 0, -1) becomes (11, 2, 2).
        /// </summary>
        private Point3D TransformPoint(Point3D point)
        {
            double x, y, z;
            switch (m_MoveMode)
            {
                case MoveMode.Rotation:
                    // The axis code turns into a unit axis vector: 0 gives (1,0,0), 1 gives
                    // (0,1,0), 2 gives (0,0,1); any other value gives (0,0,0).
                    double axis = m_Values[3];
                    Geometry.RotateAroundAxis(point.X, point.Y, point.Z, m_Values[0], m_Values[1], m_Values[2],
                                              axis == 0.0 ? 1 : 0, axis == 1.0 ? 1 : 0, axis == 2.0 ? 1 : 0, m_Values[4], out x, out y, out z);
                    return new Point3D(x, y, z);
                case MoveMode.Mirror:
                    Geometry.Mirror(point.X, point.Y, point.Z, m_Values[0], m_Values[1], m_Values[2], m_Values[3], out x, out y, out z);
                    return new Point3D(x, y, z);
                default:
                    return new Point3D(point.X + m_Values[0], point.Y + m_Values[1], point.Z + m_Values[2]);
            }
        }

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Node coordinates are written before UpdateElements runs, because TransformElement and
        /// UpdateBend rebuild DL vectors and valve stem positions from the current node
        /// coordinates. The parallel check runs last so that it sees the transformed X directions
        /// and rebuilt DL vectors.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            // Nothing is moved unless PrepareIssuer(8) returns true.
            if (!Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(8)) return;

            for (var i = 0; i < m_Nodes.Count; i++)
            {
                m_Nodes[i].Coor = m_NewCoordinates[i];
            }

            foreach (var node in m_NewLinkedCoordinates.Keys)
            {
                node.Coor = m_NewLinkedCoordinates[node];
            }

            if (m_UpdateAttachedElements)
            {
                UpdateElements(true);
            }

            foreach (var item in m_Nodes)
            {
                foreach (var element in item.Elements)
                {
                    var direction = element.DL / element.DL.Length;
                    var length = element.XDir.Length;
                    // A zero X direction is left alone, which also avoids dividing by zero below.
                    if (length == 0.0) continue;

                    // The X direction is almost parallel to the element: reset it to the default local axis.
                    if (Math.Abs(Vector3D.DotProduct(element.XDir, direction) / length) > 0.999847695156391)
                    {
                        element.GetLocalAxes(0, out var localX, out var localY, out var localZ);
                        element.XDir = new Vector3D(localX.X, localX.Y, localX.Z);
                    }
                }
            }
        }

        /// <summary>
        /// The recorded X directions are written back after UpdateElements(false), overriding what
        /// it computed. This is needed because the reset to default local axes in Redo cannot be
        /// undone by an inverse transform.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            if (Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(12)) return;

            for (var i = 0; i < m_Nodes.Count; i++)
            {
                m_Nodes[i].Coor = m_OldCoordinates[i];
            }

            foreach (var node in m_OldLinkedCoordinates.Keys)
            {
                node.Coor = m_OldLinkedCoordinates[node];
            }

            if (m_UpdateAttachedElements)
            {
                UpdateElements(false);
            }

            foreach (var item in m_Nodes)
            {
                foreach (var element in item.Elements)
                {
                    // The elements on each node must be the ones present at construction: the
                    // Dictionary indexer throws KeyNotFoundException for any other element.
                    var xDir = m_OldXDirections[element];
                    element.XDir = new Vector3D(xDir.X, xDir.Y, xDir.Z);
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Transforms a direction, not a position, by mapping both the origin and the tip of the
        /// vector and taking their difference. With a translation neither point changes in the
        /// switch, so the vector comes back unchanged. With a rotation, the center offset cancels
        /// in the difference, leaving only the turn about the axis.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Vector3D TransformVector(Vector3D vector, MoveMode mode, List<double> values, bool normalize, bool up)
        {
            var origin = default(Point3D);
            var end = default(Point3D);
            if (!Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(16))
            {
                origin = new Point3D(0.0, 0.0, 0.0);
                end = new Point3D(vector.X, vector.Y, vector.Z);
                switch (mode)
                {
                    case MoveMode.Rotation:
                        {
                            double centerX = values[0], centerY = values[1], centerZ = values[2];
                            var axis = values[3];
                            // With up false the angle is negated, giving the inverse rotation for
                            // the undo pass; a mirror is its own inverse, so that branch ignores
                            // up.
                            var angle = up ? values[4] : (-values[4]);
                            double axisX = (axis == 0.0) ? 1 : 0;
                            double axisY = (axis == 1.0) ? 1 : 0;
                            double axisZ = (axis == 2.0) ? 1 : 0;
                            Geometry.RotateAroundAxis(origin.X, origin.Y, origin.Z, centerX, centerY, centerZ, axisX, axisY, axisZ, angle, out var originX, out var originY, out var originZ);
                            origin = new Point3D(originX, originY, originZ);
                            Geometry.RotateAroundAxis(end.X, end.Y, end.Z, centerX, centerY, centerZ, axisX, axisY, axisZ, angle, out var endX, out var endY, out var endZ);
                            end = new Point3D(endX, endY, endZ);
                            break;
                        }
                    case MoveMode.Mirror:
                        {
                            double planeA = values[0], planeB = values[1], planeC = values[2];
                            var planeD = values[3];
                            Geometry.Mirror(origin.X, origin.Y, origin.Z, planeA, planeB, planeC, planeD, out var originX, out var originY, out var originZ);
                            origin = new Point3D(originX, originY, originZ);
                            Geometry.Mirror(end.X, end.Y, end.Z, planeA, planeB, planeC, planeD, out var endX, out var endY, out var endZ);
                            end = new Point3D(endX, endY, endZ);
                            break;
                        }
                }
            }

            // Mirroring the origin and the tip and subtracting removes the plane offset values[3]:
            // only the reflection of the direction through the plane normal remains.
            var result = new Vector3D(end.X - origin.X, end.Y - origin.Y, end.Z - origin.Z);
            if (normalize)
            {
                result.Normalize();
            }

            return result;
        }

        /// <summary>
        /// Runs in three passes. First, every element on a moved node gets its directions
        /// transformed. Second, bends on the moved nodes, or the bend whose tip is a bare moved
        /// node, are rebuilt, and valves are revisited to place their stem nodes. Third, bends that
        /// share an end node with those elements are rebuilt, because the straight run next to them
        /// may have changed direction.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateElements(bool up)
        {
            if (!Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(20)) return;

            // Cleared per call so that each Redo or Undo transforms every element's vectors once
            // again.
            m_UpdatedElements.Clear();

            foreach (var node in m_Nodes)
            {
                foreach (var element in node.Elements)
                {
                    TransformElement(element, up);
                }
            }

            foreach (var node in m_Nodes)
            {
                if (node.Elements.Count > 0)
                {
                    foreach (var element in node.Elements)
                    {
                        var bend = element as Bend;
                        if (bend != null)
                        {
                            UpdateBend(bend, up);
                        }
                        else if (element is Valve)
                        {
                            // The second call for a valve skips the direction part, since the
                            // valve is already in m_UpdatedElements. It still recomputes DL and
                            // places PB and PC from the final end coordinates.
                            TransformElement(element, up);
                        }
                    }
                }
                else
                {
                    // A node without elements is handled as a possible bend tip: the bend that
                    // ModelHelper.IsNodeABendNode3 returns is rebuilt around the moved tip.
                    var bend = ModelHelper.IsNodeABendNode3(conceptionModel, node);
                    if (bend != null)
                    {
                        UpdateBend(bend, up);
                    }
                }
            }

            foreach (var node in m_Nodes)
            {
                if (node.Elements.Count > 0)
                {
                    foreach (var element in node.Elements)
                    {
                        foreach (var neighbour in element.Node1.Elements)
                        {
                            var neighbourBend = neighbour as Bend;
                            if (neighbourBend != null)
                            {
                                UpdateBend(neighbourBend, up);
                            }
                        }

                        foreach (var neighbour in element.Node2.Elements)
                        {
                            var neighbourBend = neighbour as Bend;
                            if (neighbourBend != null)
                            {
                                UpdateBend(neighbourBend, up);
                            }
                        }
                    }
                }
                else
                {
                    var bend = ModelHelper.IsNodeABendNode3(conceptionModel, node);
                    if (bend == null) continue;

                    // For a moved bend tip, the bends beyond the straight elements on either side
                    // are refreshed; the bend itself is skipped because the second pass already
                    // rebuilt it.
                    foreach (var element in bend.Node1.Elements)
                    {
                        foreach (var neighbour in element.Node1.Elements)
                        {
                            var neighbourBend = neighbour as Bend;
                            if (neighbourBend != null && !ReferenceEquals(neighbourBend, bend))
                            {
                                UpdateBend(neighbourBend, up);
                            }
                        }

                        foreach (var neighbour in element.Node2.Elements)
                        {
                            var neighbourBend = neighbour as Bend;
                            if (neighbourBend != null && !ReferenceEquals(neighbourBend, bend))
                            {
                                UpdateBend(neighbourBend, up);
                            }
                        }
                    }

                    foreach (var element in bend.Node2.Elements)
                    {
                        foreach (var neighbour in element.Node1.Elements)
                        {
                            var neighbourBend = neighbour as Bend;
                            if (neighbourBend != null && !ReferenceEquals(neighbourBend, bend))
                            {
                                UpdateBend(neighbourBend, up);
                            }
                        }

                        foreach (var neighbour in element.Node2.Elements)
                        {
                            var neighbourBend = neighbour as Bend;
                            if (neighbourBend != null && !ReferenceEquals(neighbourBend, bend))
                            {
                                UpdateBend(neighbourBend, up);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Work guarded by m_UpdatedElements happens once per pass: rotating or mirroring XDir,
        /// valve BL, and the ZDir of springs, matrices and contacts, and refreshing bend DL
        /// vectors. DL, valve stem nodes and tee angles are recomputed on every call from the
        /// current coordinates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TransformElement(Element element, bool up)
        {
            if (!Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(24)) return;

            if (!m_UpdatedElements.Contains(element))
            {
                // Zero vectors are skipped, since normalizing them would not yield a direction.
                if (element.XDir.LengthSquared > 0.0)
                {
                    element.XDir = TransformVector(element.XDir, m_MoveMode, m_Values, true, up);
                }

                var bend = element as Bend;
                if (bend != null)
                {
                    bend.DL1 = bend.Node3.Coor - bend.Node1.Coor;
                    bend.DL2 = bend.Node2.Coor - bend.Node3.Coor;
                    bend.DL = bend.DL1 + bend.DL2;
                }
                else
                {
                    var valveElement = element as Valve;
                    var spring = element as Spring;
                    var matrix = element as Matrix;
                    var contact = element as Contact;
                    if (valveElement != null)
                    {
                        // BL is not normalized, so the stem keeps its length; only its direction
                        // turns with the move.
                        valveElement.BL = TransformVector(valveElement.BL, m_MoveMode, m_Values, false, up);
                    }
                    else if (spring != null)
                    {
                        if (spring.ZDir.LengthSquared > 0.0)
                        {
                            spring.ZDir = TransformVector(spring.ZDir, m_MoveMode, m_Values, true, up);
                        }
                    }
                    else if (matrix != null)
                    {
                        if (matrix.ZDir.LengthSquared > 0.0)
                        {
                            matrix.ZDir = TransformVector(matrix.ZDir, m_MoveMode, m_Values, true, up);
                        }
                    }
                    else if (contact != null)
                    {
                        if (contact.ZDir.LengthSquared > 0.0)
                        {
                            contact.ZDir = TransformVector(contact.ZDir, m_MoveMode, m_Values, true, up);
                        }
                    }
                }

                m_UpdatedElements.Add(element);
            }

            if (!(element is Bend))
            {
                element.DL = element.Node2.Coor - element.Node1.Coor;
            }

            var valve = element as Valve;
            if (valve != null)
            {
                // The stem nodes follow the valve: PB sits at the midpoint of Node1 and Node2, and
                // PC sits at PB + BL. For example, ends (0,0,0) and (2,0,0) with BL (0,0.5,0) give
                // PB (1,0,0) and PC (1,0.5,0).
                var centerX = (valve.Node1.Coor.X + valve.Node2.Coor.X) / 2.0;
                var centerY = (valve.Node1.Coor.Y + valve.Node2.Coor.Y) / 2.0;
                var centerZ = (valve.Node1.Coor.Z + valve.Node2.Coor.Z) / 2.0;
                if (valve.PB != null)
                {
                    valve.PB.Coor = new Point3D(centerX, centerY, centerZ);
                }

                if (valve.PC != null)
                {
                    valve.PC.Coor = new Point3D(centerX + valve.BL.X, centerY + valve.BL.Y, centerZ + valve.BL.Z);
                }
            }

            var pipe = element as Pipe;
            if (pipe == null) return;

            // A pipe end may be the center of a tee whose run or branch direction has just
            // changed.
            UpdateTeeAngle(pipe.Node1);
            UpdateTeeAngle(pipe.Node2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateTeeAngle(Node node)
        {
            if (!Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(28)) return;
            if (!conceptionModel.Tees.ContainsKey(node)) return;

            var tee = conceptionModel.Tees[node];
            if (tee == null || tee.Run1 == null || tee.Branch == null) return;

            // The angle is folded into 0 to π/2, so a result of 2π/3 between run and branch is
            // stored as π/3.
            tee.Angle = Geometry.GetVectorsAngle(tee.Run1.DL.X, tee.Run1.DL.Y, tee.Run1.DL.Z, tee.Branch.DL.X, tee.Branch.DL.Y, tee.Branch.DL.Z);
            if (tee.Angle > Math.PI / 2.0)
            {
                tee.Angle = Math.PI - tee.Angle;
            }
        }

        /// <summary>
        /// Rebuilds a bend from the straight elements on either side of it. The bend's ends are
        /// looked up through ModelHelper.FindOppositeElement, and the far nodes through
        /// FindOppositeNodeForDirection2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateBend(Bend bend, bool up)
        {
            if (Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(32)) return;

            var previousElement = ModelHelper.FindOppositeElement(bend.Node1, bend);
            var nextElement = ModelHelper.FindOppositeElement(bend.Node2, bend);
            var startNode = (previousElement != null) ? ModelHelper.FindOppositeNodeForDirection2(bend.Node1, previousElement) : bend.Node1;
            var endNode = (nextElement != null) ? ModelHelper.FindOppositeNodeForDirection2(bend.Node2, nextElement) : bend.Node2;

            // With straight neighbours on both sides, the tip Node3 stays put and the end nodes
            // slide along the tangent lines toward the far nodes.
            if (previousElement != null && nextElement != null && !(previousElement is Bend) && !(nextElement is Bend))
            {
                var startDirection = bend.Node3.Coor - startNode.Coor;
                startDirection.Normalize();
                var endDirection = endNode.Coor - bend.Node3.Coor;
                endDirection.Normalize();
                // Vector3D.AngleBetween returns degrees, so the result is turned into radians
                // here.
                bend.Angle = Vector3D.AngleBetween(startDirection, endDirection) * Math.PI / 180.0;

                if (bend.Miter && bend.NbDivisions == 1)
                {
                    var radius = (bend.Diameter - bend.Thickness) / 2.0;
                    // For a single-cut miter, the radius comes from the mean radius and the angle.
                    // For example, diameter 200 and thickness 10 give 95; at an angle of π/2, 1 /
                    // tan(π/4) = 1, so Radius = 0.5 × 95 × 2 = 95.
                    bend.Radius = 0.5 * radius * (1.0 + 1.0 / Math.Tan(bend.Angle / 2.0));
                }

                // Tangent length is R·tan(θ/2): a radius of 100 at π/2 gives 100, placing Node1
                // 100 back along startDirection from Node3 and Node2 100 forward along
                // endDirection.
                var tangentLength = bend.Radius * Math.Tan(bend.Angle / 2.0);
                bend.DL1 = startDirection * tangentLength;
                bend.DL2 = endDirection * tangentLength;
                bend.DL = bend.DL1 + bend.DL2;
                bend.Node1.Coor = bend.Node3.Coor - bend.DL1;
                bend.Node2.Coor = bend.Node3.Coor + bend.DL2;

                // Both neighbours share the end nodes that were just moved, so their DL vectors,
                // valve stem nodes and tee angles are refreshed.
                TransformElement(previousElement, up);
                TransformElement(nextElement, up);
                return;
            }

            // Otherwise the tip keeps its old offset from whichever end has a neighbour, Node1
            // first. If neither end has a neighbour, the nodes stay put and only the vectors are
            // refreshed.
            if (previousElement != null)
            {
                bend.Node3.Coor = bend.Node1.Coor + bend.DL1;
            }
            else if (nextElement != null)
            {
                bend.Node3.Coor = bend.Node2.Coor - bend.DL2;
            }

            bend.DL1 = bend.Node3.Coor - bend.Node1.Coor;
            bend.DL2 = bend.Node2.Coor - bend.Node3.Coor;
            bend.DL = bend.DL1 + bend.DL2;

            // The angle is recomputed only when both neighbours exist, which here means at least
            // one is a bend.
            if (previousElement == null || nextElement == null) return;

            bend.Angle = Vector3D.AngleBetween(bend.DL1, bend.DL2) * Math.PI / 180.0;
        }
        #endregion Private Methods
    }
}
