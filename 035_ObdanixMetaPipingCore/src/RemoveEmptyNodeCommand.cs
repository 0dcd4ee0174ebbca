/*
 * Removes the given nodes from the model and puts them back on Undo at the indexes they had when
 * the command was built, recalculating node indexes after each change. Base Redo runs first and
 * base Undo runs last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class RemoveEmptyNodeCommand : BaseCommand
    {
        private List<Node> m_List;
        private List<int> m_Position;

        /// <summary>
        /// Removes the given nodes; their places in the model's node list are kept for Undo.
        /// </summary>
        public RemoveEmptyNodeCommand(Model aConceptionModel, List<Node> aNodes)
            : base(aConceptionModel)
        {
            m_List = aNodes;
            m_Position = new List<int>();
            foreach (var node in aNodes)
            {
                // IndexOf gives -1 for a node that is not in the list, and Undo then appends that
                // node.
                m_Position.Add(aConceptionModel.Nodes.IndexOf(node));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            base.Redo();

            foreach (var node in m_List)
            {
                conceptionModel.Nodes.Remove(node);
            }

            ModelHelper.CalculateNodeIndex(conceptionModel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            // Inserting in list order restores the layout when the indexes ascend: removing
            // positions 2 and 5 from eight nodes leaves six, then Undo inserts at 2 and at 5. An
            // index past the end appends the node.
            for (int i = 0; i < m_List.Count; i++)
            {
                var index = m_Position[i];

                if ((index < conceptionModel.Nodes.Count) && (index >= 0))
                {
                    conceptionModel.Nodes.Insert(index, m_List[i]);
                }
                else
                {
                    conceptionModel.Nodes.Add(m_List[i]);
                }
            }

            ModelHelper.CalculateNodeIndex(conceptionModel);

            base.Undo();
        }
    }
}
