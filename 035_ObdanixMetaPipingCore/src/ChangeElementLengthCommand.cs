using Obdanix;
using Obdanix.MetaPiping.Core;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Holds the element changed; no Redo or Undo of its own: its child commands move the nodes.
    /// </summary>
    public class ChangeElementLengthCommand : BaseCommand
    {
        #region Variables

        List<Element> elements;

        #endregion

        /// <summary>
        /// Lengthens aElement by aDelta (negative shortens it) along its direction: its far node moves,
        /// or, with aShift, every node beyond its first node moves and the elements there follow.
        /// </summary>
        public ChangeElementLengthCommand(Model aConceptionModel, Element aElement, double aDelta, bool aShift)
            : base(aConceptionModel)
        {
            elements = new List<Element> { aElement };
            Vector3D move = aElement.DL;
            move.Normalize();
            move *= aDelta;
            if (aShift)
            {
                List<Node> nodes = new List<Node>();
                ModelHelper.FillNextNodes(aElement.Node1, aElement, nodes, aElement.Node1);
                nodes.Remove(aElement.Node1);
                AddChild(new MoveNodesCommand(aConceptionModel, nodes, move.X, move.Y, move.Z, true));
            }
            else
            {
                AddChild(new MoveNodeElementCommand(aConceptionModel, aElement, aElement.Node2, move.X, move.Y, move.Z));
            }
        }

        internal static bool CancelOrder()
        {
            return true;
        }

        internal static bool VisitOrder()
        {
            return false;
        }

    }
}
