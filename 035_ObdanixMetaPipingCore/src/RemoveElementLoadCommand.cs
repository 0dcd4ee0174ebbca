/*
 * Detaches every load tied to a set of elements from the model's static and thermal cases, and
 * puts those loads back on undo. Redo takes each element through the six load dictionaries of
 * every static case and the transients of every thermal case. Each load it finds moves into a
 * per-element dictionary keyed by its case. The seven lists run parallel to the element list, one
 * entry per element at the same index, and Undo relies on that index to know which element each
 * saved load belongs to. Undo reads the lists that Redo builds, so Redo must run first.
 */
using System.Collections.Generic;

using Obdanix.MetaPiping;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Undoable command to remove specific element loads from elements
    /// </summary>
    public class RemoveElementLoadCommand : BaseCommand
    {
        /// <summary>
        /// Copied from the caller's list in the constructor, so the command's index order stays
        /// fixed if that list changes later.
        /// </summary>
        private List<Element> _elements;
        private List<Dictionary<StaticCase, OperatingCondition>> _operatingConditions;
        private List<Dictionary<StaticCase, ContentDensity>> _contentDensities;
        private List<Dictionary<StaticCase, StaticAcceleration>> _staticAccelerations;
        private List<Dictionary<StaticCase, DistributedLoad>> _distributedLoads;
        private List<Dictionary<StaticCase, Stratification>> _stratifications;
        private List<Dictionary<StaticCase, ColdSpring>> _coldSprings;
        private List<Dictionary<ThermalCase, Transient>> _transients;

        ///<inheritdoc/>
        public RemoveElementLoadCommand(Model aConceptionModel, List<Element> aElements) :
            base(aConceptionModel)
        {
            NeedToReloadModelAfterCommand = false;
            _elements = new(aElements);
        }

        /// <summary>
        /// Moves the load keyed by the element from a case's dictionary into the saved dictionary,
        /// under that case. A null source or a missing key leaves both untouched, so an element
        /// without that kind of load gets no entry for the case.
        /// </summary>
        private void MoveLoad<T, U>(Element element, U loadCase, Dictionary<Element, T> source, Dictionary<U, T> target) where T : PSObject where U : PSObject
        {
            if (source != null && source.TryGetValue(element, out T load))
            {
                target[loadCase] = load;
                source.Remove(element);
            }
        }

        ///<inheritdoc/>
        public override void Redo()
        {
            // Each Redo starts with fresh lists and discards what an earlier Redo captured, so a
            // Redo after Undo records the current state again.
            _operatingConditions = new();
            _contentDensities = new();
            _staticAccelerations = new();
            _distributedLoads = new();
            _stratifications = new();
            _coldSprings = new();
            _transients = new();
            foreach (Element element in _elements)
            {
                // Every element gets its dictionaries even when it has no loads, which keeps index
                // n of each list aligned with _elements[n].
                Dictionary<StaticCase, OperatingCondition> operatingConditions = new();
                _operatingConditions.Add(operatingConditions);
                Dictionary<StaticCase, ContentDensity> contentDensities = new();
                _contentDensities.Add(contentDensities);
                Dictionary<StaticCase, StaticAcceleration> staticAccelerations = new();
                _staticAccelerations.Add(staticAccelerations);
                Dictionary<StaticCase, DistributedLoad> distributedLoads = new();
                _distributedLoads.Add(distributedLoads);
                Dictionary<StaticCase, Stratification> stratifications = new();
                _stratifications.Add(stratifications);
                Dictionary<StaticCase, ColdSpring> coldSprings = new();
                _coldSprings.Add(coldSprings);
                Dictionary<ThermalCase, Transient> transients = new();
                _transients.Add(transients);
                // Example: an element with an operating condition in cases S1 and S2 ends with
                // operatingConditions holding S1 and S2 mapped to those loads, and it is gone from
                // both cases' OperatingConditions dictionaries.
                foreach (StaticCase staticCase in conceptionModel.StaticCases)
                {
                    MoveLoad(element, staticCase, staticCase.OperatingConditions, operatingConditions);
                    MoveLoad(element, staticCase, staticCase.ContentDensities, contentDensities);
                    MoveLoad(element, staticCase, staticCase.StaticAccelerations, staticAccelerations);
                    MoveLoad(element, staticCase, staticCase.DistributedLoads, distributedLoads);
                    MoveLoad(element, staticCase, staticCase.Stratifications, stratifications);
                    MoveLoad(element, staticCase, staticCase.ColdSprings, coldSprings);
                }
                foreach (ThermalCase thermalCase in conceptionModel.ThermalCases)
                {
                    MoveLoad(element, thermalCase, thermalCase.Transients, transients);
                }
            }
        }

        ///<inheritdoc/>
        public override void Undo()
        {
            for (int index = 0; index < _elements.Count; index++)
            {
                Element element = _elements[index];
                // The indexer writes each saved load back into the case's dictionary, adding the
                // element's entry or overwriting one already there.
                foreach (KeyValuePair<StaticCase, OperatingCondition> pair in _operatingConditions[index])
                {
                    pair.Key.OperatingConditions[element] = pair.Value;
                }
                foreach (KeyValuePair<StaticCase, ContentDensity> pair in _contentDensities[index])
                {
                    pair.Key.ContentDensities[element] = pair.Value;
                }
                foreach (KeyValuePair<StaticCase, StaticAcceleration> pair in _staticAccelerations[index])
                {
                    pair.Key.StaticAccelerations[element] = pair.Value;
                }
                foreach (KeyValuePair<StaticCase, DistributedLoad> pair in _distributedLoads[index])
                {
                    pair.Key.DistributedLoads[element] = pair.Value;
                }
                foreach (KeyValuePair<StaticCase, Stratification> pair in _stratifications[index])
                {
                    pair.Key.Stratifications[element] = pair.Value;
                }
                foreach (KeyValuePair<StaticCase, ColdSpring> pair in _coldSprings[index])
                {
                    pair.Key.ColdSprings[element] = pair.Value;
                }
                foreach (KeyValuePair<ThermalCase, Transient> pair in _transients[index])
                {
                    pair.Key.Transients[element] = pair.Value;
                }
            }
            // Clearing the saved lists drops the references to the removed loads; the next Redo
            // rebuilds them.
            _transients = null;
            _stratifications = null;
            _coldSprings = null;
            _contentDensities = null;
            _staticAccelerations = null;
            _distributedLoads = null;
            _operatingConditions = null;
        }
    }
}
