/*
 * Moves an element from its two current nodes to two new ones as an undoable step. The constructor
 * records the old nodes and, for a beam, its end links and the beams whose end links point at it.
 * Redo rewires the node lists and clears those links, and Undo puts everything back from the
 * recorded state. The state is captured once, at construction, so the command must be built while
 * the model still holds the old layout, before the first Redo.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class ChangeNodesElementCommand : BaseCommand
    {
        public Node oldNode1;
        public Node oldNode2;
        public Node newNode1;
        public Node newNode2;
        public Element element;
        /// <summary>
        /// Beams whose end link points at this beam, with 1 or 2 naming which of their ends it is;
        /// filled only when the element is a beam, and empty otherwise.
        /// </summary>
        private Dictionary<Beam, int> connectedBeams;
        /// <summary>
        /// End links and end types of the beam at construction; Undo restores them only for the
        /// ends whose node changed.
        /// </summary>
        private Beam oldExtremity1Beam;
        private Beam oldExtremity2Beam;
        private BeamExtremity oldExtremity1;
        private BeamExtremity oldExtremity2;

        /// <summary>
        /// Puts aElement between aNewNode1 and aNewNode2; a beam loses the end connections at a changed
        /// node, and the beams connected to it lose theirs.
        /// </summary>
        public ChangeNodesElementCommand(Model aConceptionModel, Element aElement, Node aNewNode1, Node aNewNode2)
            : base(aConceptionModel)
        {
            element = aElement;
            oldNode1 = aElement.Node1;
            oldNode2 = aElement.Node2;
            newNode1 = aNewNode1;
            newNode2 = aNewNode2;
            connectedBeams = new Dictionary<Beam, int>();
            if (aElement is Beam beam)
            {
                oldExtremity1Beam = beam.Extremity1Beam;
                oldExtremity2Beam = beam.Extremity2Beam;
                oldExtremity1 = beam.Extremity1;
                oldExtremity2 = beam.Extremity2;
                // Each other beam is checked once; if both of its ends point at this beam, only
                // end 1 is recorded because of the else-if.
                foreach (var other in aConceptionModel.Elements.OfType<Beam>())
                {
                    if (other.Extremity1Beam == beam)
                        connectedBeams[other] = 1;
                    else if (other.Extremity2Beam == beam)
                        connectedBeams[other] = 2;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            //
            // Remove the element in old node and add it to the new one
            oldNode1.Elements.Remove(element);
            // Removal happens before the node fields change, so the old nodes lose the element
            // even when a new node equals an old one, and the adds below then put it back.
            oldNode2.Elements.Remove(element);
            element.Node1 = newNode1; // Update the elements references               
            element.Node2 = newNode2; // Update the elements references               
            newNode1.Elements.Add(element);
            newNode2.Elements.Add(element);
            // Check directions on the node
            element.DL = element.Node2.Coor - element.Node1.Coor;

            // Set rules
            Beam beam = element as Beam;
            if (beam != null)
            {
                // An end keeps its link and end type only when its node is unchanged; with both
                // nodes kept, the beam's own ends are untouched.
                if (oldNode1 != newNode1)
                {
                    beam.Extremity1Beam = null;
                    beam.Extremity1 = BeamExtremity.None;
                }

                if (oldNode2 != newNode2)
                {
                    beam.Extremity2Beam = null;
                    beam.Extremity2 = BeamExtremity.None;
                }

                // The connected beams lose their link at the recorded end whichever node changed;
                // only the beam reference is cleared, and their end types stay as they are.
                using (Dictionary<Beam, int>.Enumerator enumerator = connectedBeams.GetEnumerator())
                {
                    KeyValuePair<Beam, int> current;
                    while (enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        Beam key = current.Key;

                        if (current.Value == 1)
                        {
                            key.Extremity1Beam = null;
                        }
                        else
                        {
                            key.Extremity2Beam = null;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            newNode1.Elements.Remove(element);
            newNode2.Elements.Remove(element);
            element.Node1 = oldNode1; // Restore the element references
            element.Node2 = oldNode2; // Restore the element references      
            oldNode1.Elements.Add(element);
            oldNode2.Elements.Add(element);
            // DL is recomputed from the restored nodes, e.g. Node1 at (0,0,0) and Node2 at (2,0,1)
            // give (2,0,1).
            element.DL = element.Node2.Coor - element.Node1.Coor;

            Beam beam = element as Beam;
            if (beam != null)
            {
                if (oldNode1 != newNode1)
                {
                    beam.Extremity1Beam = oldExtremity1Beam;
                    beam.Extremity1 = oldExtremity1;
                }

                if (oldNode2 != newNode2)
                {
                    beam.Extremity2Beam = oldExtremity2Beam;
                    beam.Extremity2 = oldExtremity2;
                }

                using (Dictionary<Beam, int>.Enumerator enumerator = connectedBeams.GetEnumerator())
                {
                    KeyValuePair<Beam, int> current;
                    while (enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        Beam key = current.Key;

                        // Each connected beam gets its link back at the end the constructor
                        // recorded: 1, or otherwise 2.
                        if (current.Value == 1)
                        {
                            key.Extremity1Beam = beam;
                            continue;
                        }
                        key.Extremity2Beam = beam;
                    }
                }
            }
        }
    }
}
