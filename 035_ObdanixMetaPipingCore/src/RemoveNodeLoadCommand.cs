/*
 * Removes the loads attached to a group of nodes from the model's static cases, THF events and
 * thermal cases, and puts them back on undo. Redo walks the nodes in order and, for each case,
 * saves the node's entry into a per-node dictionary before deleting it from that case. The three
 * saved lists run parallel to the node list, so entry i in each belongs to the node at index i.
 * Undo writes those entries back by that index and then clears the saved lists, so it relies on a
 * preceding Redo.
 */
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Command to remove node load.
    /// </summary>
    public class RemoveNodeLoadCommand :BaseCommand
    {
        /// <summary>
        /// Object nodes.
        /// </summary>
        private List<Node> _Nodes;

        #region "Load Cases saved for deleting Load Cases"
        /// <summary>
        /// Node loads.
        /// </summary>
        private List<Dictionary<StaticCase, NodeLoad>> _NodeLoads;

        /// <summary>
        /// dynamic node loads.
        /// </summary>
        private List<Dictionary<THFEvent, DynamicNodeLoad>> _DynamicNodeLoads;

        /// <summary>
        /// Gross discs.
        /// </summary>
        private List<Dictionary<ThermalCase, GrossDisc>> _GrossDiscs; 
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aConceptionModel">The conception model.</param>
        /// <param name="aNodes">The nodes.</param>
        public RemoveNodeLoadCommand(Model aConceptionModel, List<Node> aNodes) : base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;

            // The node list is copied so later changes to the caller's list cannot shift the
            // per-node indices that Undo relies on.
            _Nodes = new List<Node>(aNodes);
        }

        /// <summary>
        /// Redo the command.
        /// </summary>
        public override void Redo()
        {
            // Fresh lists are built on every Redo, so a Redo after an Undo records the loads
            // present at that moment.
            _NodeLoads = new List<Dictionary<StaticCase, NodeLoad>>();
            _DynamicNodeLoads = new List<Dictionary<THFEvent, DynamicNodeLoad>>();
            _GrossDiscs = new List<Dictionary<ThermalCase, GrossDisc>>();

            foreach (Node lNode in _Nodes)
            {
                Dictionary<StaticCase, NodeLoad> lStaticCaseDictionary = new Dictionary<StaticCase, NodeLoad>();
                // The dictionary is added even when it stays empty, which keeps this list aligned
                // with the node list by index.
                _NodeLoads.Add(lStaticCaseDictionary);

                foreach (StaticCase lLC in base.conceptionModel.StaticCases)
                {
                    NodeLoad lNodeLoad = null;
                    if (lLC.NodeLoads != null)
                    {
                        if (lLC.NodeLoads.TryGetValue(lNode, out lNodeLoad))
                        {
                            lStaticCaseDictionary[lLC] = lNodeLoad;
                        }
                        // Remove runs whether or not a load was found; removing a missing key from
                        // a Dictionary just returns false.
                        lLC.NodeLoads.Remove(lNode);
                    }
                }

                Dictionary<THFEvent, DynamicNodeLoad> lTHFEventDictionary = new Dictionary<THFEvent, DynamicNodeLoad>();
                _DynamicNodeLoads.Add(lTHFEventDictionary);

                foreach (THFEvent lLC in conceptionModel.THFEvents)
                {
                    DynamicNodeLoad lNodeLoad = null;
                    if (lLC.NodeLoads.TryGetValue(lNode, out lNodeLoad))
                    {
                        lTHFEventDictionary[lLC] = lNodeLoad;
                        lLC.NodeLoads.Remove(lNode);
                    }
                }

                Dictionary<ThermalCase, GrossDisc> lGrossDictionary = new Dictionary<ThermalCase, GrossDisc>();
                _GrossDiscs.Add(lGrossDictionary);

                foreach (ThermalCase lLC in conceptionModel.ThermalCases)
                {
                    GrossDisc lGrossDisc;
                    // The null check comes first, and && skips TryGetValue for a thermal case that
                    // has no gross disc dictionary.
                    if (lLC.GrossDiscs != null && lLC.GrossDiscs.TryGetValue(lNode, out lGrossDisc))
                    {
                        lGrossDictionary[lLC] = lGrossDisc;
                        lLC.GrossDiscs.Remove(lNode);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the command.
        /// </summary>
        public override void Undo()
        {
            // With nodes [A, B], index 1 selects B together with B's saved static, dynamic and
            // gross disc entries.
            for (int lIndex = 0; lIndex < _Nodes.Count; ++lIndex)
            {
                Node lNode = _Nodes[lIndex];

                foreach (KeyValuePair<StaticCase, NodeLoad> keyValuePair in _NodeLoads[lIndex])
                {
                    // The indexer adds the entry back, or overwrites one that is there now.
                    keyValuePair.Key.NodeLoads[lNode] = keyValuePair.Value;
                }

                foreach (KeyValuePair<THFEvent, DynamicNodeLoad> keyValuePair in _DynamicNodeLoads[lIndex])
                {
                    keyValuePair.Key.NodeLoads[lNode] = keyValuePair.Value;
                }

                foreach (KeyValuePair<ThermalCase, GrossDisc> keyValuePair in _GrossDiscs[lIndex])
                {
                    keyValuePair.Key.GrossDiscs[lNode] = keyValuePair.Value;
                }
            }

            // The saved lists are dropped here; the next Redo rebuilds them from the current
            // model.
            _NodeLoads = null;
            _DynamicNodeLoads = null;
            _GrossDiscs = null;
        }
    }
}
