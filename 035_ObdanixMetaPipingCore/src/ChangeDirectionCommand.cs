/*
 * Changes the direction of one element as an undoable command. The constructor works out how far
 * the far end, or every node beyond the first, must move, and wraps that move in a child command.
 * Redo and Undo run the children through the base class and then refit the neighbours at both
 * ends. A neighbouring bend is refitted by its own UpdateBendCommand, built at construction from
 * the bend's tip at that time. Other neighbours get their length vector recomputed, valve points
 * recentred and tee angles updated, and Redo finally keeps XDir off the element's axis.
 */
using System;
using Obdanix.Helper;
using Obdanix.Wrappers;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    public class ChangeDirectionCommand : BaseCommand
    {
        private Element m_Element;
        private Element m_EndElement;
        private Bend m_StartBend;
        private Element m_StartElement;
        private UpdateBendCommand m_EndUpdateCommand;
        private UpdateBendCommand m_StartUpdateCommand;
        private Bend m_EndBend;
        /// <summary>
        /// XDir as it was before the change, put back by Undo.
        /// </summary>
        private Vector3D m_OldXDir;
        private bool m_Inverted;
        private System.Collections.Generic.List<Node> m_Nodes;
        private Point3D m_Point2;
        private Point3D m_Point1;

        /// <summary>
        /// Gives aElement the vector (aDX, aDY, aDZ) from its first node to its far end: the far node
        /// moves, or, with aShift, every node beyond the first node moves. A bend next to the element is
        /// refitted about its tip; another neighbour takes its new length.
        /// </summary>
        public ChangeDirectionCommand(Model aConceptionModel, Element aElement, double aDX, double aDY, double aDZ, bool aShift)
            : base(aConceptionModel)
        {
            m_Element = aElement;
            m_OldXDir = aElement.XDir;
            m_Point1 = aElement.Node1.Coor;
            m_Point2 = aElement.Node1.Coor + new Vector3D(aDX, aDY, aDZ);
            // With Node1 at (0,0,0), Node2 at (1000,0,0) and a requested (0,1000,0), move is
            // (-1000,1000,0).
            Vector3D move = m_Point2 - aElement.Node2.Coor;
            if (aShift)
            {
                m_Nodes = new System.Collections.Generic.List<Node>();
                ModelHelper.FillNextNodes(aElement.Node1, aElement, m_Nodes, aElement.Node1);
                // Node1 is removed so the start of the element stays put while every collected
                // node shifts.
                m_Nodes.Remove(aElement.Node1);
                AddChild(new MoveNodesCommand(aConceptionModel, m_Nodes, move.X, move.Y, move.Z, true));
            }
            else
            {
                AddChild(new MoveNodeElementCommand(aConceptionModel, aElement, aElement.Node2, move.X, move.Y, move.Z));
                // Only filled without aShift, so after a shift Redo and Undo refit just the start
                // neighbour.
                m_EndElement = ModelHelper.FindOppositeElement(aElement.Node2, aElement);
                m_EndBend = m_EndElement as Bend;
                if (m_EndBend != null)
                    m_EndUpdateCommand = new UpdateBendCommand(aConceptionModel, m_EndBend, m_EndBend.Node3.Coor);
            }
            m_StartElement = ModelHelper.FindOppositeElement(aElement.Node1, aElement);
            m_StartBend = m_StartElement as Bend;
            if (m_StartBend != null)
                m_StartUpdateCommand = new UpdateBendCommand(aConceptionModel, m_StartBend, m_StartBend.Node3.Coor);
        }

        public override void Redo()
        {
            if (!AnnotationInterpreter.PrepareIssuer(84))
                return;

            // The child move runs first, so the neighbours below are refitted from the moved
            // coordinates.
            base.Redo();

            if (m_StartBend != null)
                m_StartUpdateCommand.Redo();
            else if (m_StartElement != null)
                UpdateElement(m_StartElement);

            if (m_EndBend != null)
                m_EndUpdateCommand.Redo();
            else if (m_EndElement != null)
                UpdateElement(m_EndElement);

            Vector3D direction = m_Element.DL / m_Element.DL.Length;
            double length = m_Element.XDir.Length;
            // The threshold is the cosine of one degree, so an XDir within about a degree of the
            // axis, either way round, is replaced by the x axis from GetLocalAxes.
            if (length != 0)
                if (Math.Abs(Vector3D.DotProduct(m_Element.XDir, direction) / length) > 0.999847695156391d)
                {
                    m_Element.GetLocalAxes(0, out Vector3D xAxis, out Vector3D yAxis, out direction);
                    m_Element.XDir = new Vector3D(xAxis.X, xAxis.Y, xAxis.Z);
                }
        }

        public override void Undo()
        {
            // Node positions are restored before the neighbours are refitted from them again.
            base.Undo();

            if (m_StartBend != null)
                m_StartUpdateCommand.Undo();
            else if (m_StartElement != null)
                UpdateElement(m_StartElement);

            if (m_EndBend != null)
                m_EndUpdateCommand.Undo();
            else if (m_EndElement != null)
                UpdateElement(m_EndElement);

            m_Element.XDir = new Vector3D(m_OldXDir.X, m_OldXDir.Y, m_OldXDir.Z);
        }

        private void UpdateElement(Element element)
        {
            // Returns without any change when PrepareIssuer(88) returns true.
            if (AnnotationInterpreter.PrepareIssuer(88))
                return;

            // A bend's DL is left to UpdateBendCommand and is not recomputed here.
            if (!(element is Bend))
                element.DL = element.Node2.Coor - element.Node1.Coor;

            Valve valve = element as Valve;
            if (valve != null)
            {
                // With ends at (0,0,0) and (200,0,0) and BL (0,50,0), PB goes to (100,0,0) and PC
                // to (100,50,0).
                double x = (valve.Node1.Coor.X + valve.Node2.Coor.X) / 2;
                double y = (valve.Node1.Coor.Y + valve.Node2.Coor.Y) / 2;
                double z = (valve.Node1.Coor.Z + valve.Node2.Coor.Z) / 2;
                if (valve.PB != null)
                    valve.PB.Coor = new Point3D(x, y, z);
                if (valve.PC != null)
                    valve.PC.Coor = new Point3D(x + valve.BL.X, y + valve.BL.Y, z + valve.BL.Z);
            }

            Pipe pipe = element as Pipe;
            if (pipe != null)
            {
                UpdateTeeAngle(pipe.Node1);
                UpdateTeeAngle(pipe.Node2);
            }
        }

        private void UpdateTeeAngle(Node node)
        {
            if (AnnotationInterpreter.PrepareIssuer(92))
                return;

            if (!conceptionModel.Tees.ContainsKey(node))
                return;

            Tee tee = conceptionModel.Tees[node];
            if (tee == null || tee.Run1 == null || tee.Branch == null)
                return;

            Vector3D runDirection = tee.Run1.DL;
            Vector3D branchDirection = tee.Branch.DL;
            tee.Angle = Geometry.GetVectorsAngle(runDirection.X, runDirection.Y, runDirection.Z, branchDirection.X, branchDirection.Y, branchDirection.Z);
            // Folds the angle into the range up to π/2, so 2π/3 becomes π/3.
            if (tee.Angle > (Math.PI / 2))
                tee.Angle = Math.PI - tee.Angle;
        }

        /// <summary>
        /// Always returns true, while SetOrder always returns false.
        /// </summary>
        internal static bool DeleteOrder()
        {
            return true;
        }

        internal static bool SetOrder()
        {
            return false;
        }
    }
}
