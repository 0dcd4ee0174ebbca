/*
 * Builds the solver's working analysis model from the source model and from any distant structures
 * listed in ModelHelper. It takes a copy through CreateAnalysisModel, gives it fresh lists,
 * shallow-clones the load cases and points their case references at those clones. It then appends
 * each distant structure's nodes, elements, restraints and per-case load data. Wherever a distant
 * link meets the main model, the restraints there are replaced by a StructLink with generated
 * nodes, springs and rigids. Finally the model is reindexed and soil springs are adjusted. The
 * per-build state lives in the solver's fields, and the result comes back as 0 or -1.
 */
namespace Obdanix.Aster.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Media3D;
    using Obdanix.MetaPiping.Core;
    using Obdanix.Aster.Core.Messages;

    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Returns 0 when every step succeeded and -1 when any problem occurred. A problem does not
        /// stop the build: the step is skipped and the warning is recorded. When keepDistantModels
        /// is true, each distant structure's analysis copy is kept in _models at its structure
        /// index, but only if the build succeeds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int BuildAnalysisModel(bool keepDistantModels = false)
        {
            _solvedModel = _model;

            // Per-build state is recreated here, so stiffness entries, soil springs and link
            // springs left over from an earlier build are dropped. _nextNodeNumber restarts at 1
            // and numbers the names of the nodes generated below.
            _springStiffnesses = new Dictionary<Spring, Tuple<double, double, double>>();
            _soilSprings = new List<SoilSpring>();
            _linkSprings = new Dictionary<StructLink, Spring>();
            _nextNodeNumber = 1;

            // The working model starts as the result of CreateAnalysisModel on the source model. The lists
            // below are then replaced by new lists, so items can be appended without touching the
            // source lists.
            _solvedModel = CreateAnalysisModel(_model);
            // Holds 0 until the first failing step sets it to -1, and nothing resets it. The loops
            // go on after a failure so that every warning is still collected before ShowWarnings
            // runs.
            int sign = 0;

            // These arrays stay null when there are no distant structures. That is harmless,
            // because the integration loop runs once per distant structure and so never indexes
            // them in that case.
            _models = null;
            _nodeIndexes = null;
            _elementIndexes = null;

            if (ModelHelper.distantStructures.datas.Count > 0)
            {
                if (keepDistantModels)
                {
                    _models = new Model[ModelHelper.distantStructures.datas.Count];
                }

                // Both arrays always get one slot per distant structure, whereas _models is only
                // allocated when the copies must be kept.
                _nodeIndexes = new int[ModelHelper.distantStructures.datas.Count];
                _elementIndexes = new int[ModelHelper.distantStructures.datas.Count];
            }

            // Default Material
            RegularMaterial defaultMaterial = new RegularMaterial(-1);

            // This material is shared by every anchor spring, link spring and rigid created below.
            // Its property table has a single entry, keyed at the model's default room
            // temperature.
            defaultMaterial.Type = MaterialType.THERMAL_EXPANSION;
            defaultMaterial.ThermalExpansionOption = 2;
            defaultMaterial.RefTemperature = _solvedModel.DefaultRoomTemperature;
            defaultMaterial.Poisson = 0.3;

            defaultMaterial.Properties = new SortedList<double, Dictionary<string, double>>
            {
                [_solvedModel.DefaultRoomTemperature] = new Dictionary<string, double>
                {
                    [AccountCandidateMessage.HiddenString(2840)] = 0,
                    [AccountCandidateMessage.HiddenString(720)] = 2.1E11,
                }
            };

            // ColdModulus only adds a warning here and changes nothing else in this method.
            if (_solvedModel.ColdModulus)
            {
                Warnings.Add(AccountCandidateMessage.HiddenString(2844));
            }

            // These lists are built from the source model's lists, not from the
            // CreateAnalysisModel result. Because they are new lists, the later appends and the
            // RemoveAt on Restraints leave _model untouched.
            _solvedModel.Restraints = new List<Restraint>(_model.Restraints);
            _solvedModel.Sections = new List<Section>(_model.Sections);
            _solvedModel.Materials = new List<Obdanix.MetaPiping.Core.Material>(_model.Materials);
            _solvedModel.DLCSs = new List<DLCS>(_model.DLCSs);
            _solvedModel.Joints = new List<Joint>(_model.Joints);
            _solvedModel.StaticCases = new List<StaticCase>();

            // Load Case Dictionary
            Dictionary<LoadCase, LoadCase> clones = new Dictionary<LoadCase, LoadCase>();

            //Static Cases
            foreach (StaticCase sc in _model.StaticCases)
            {
                // Each per-element dictionary that is present is replaced by a new copy. The
                // merges and removals made later on the clone therefore do not reach the source
                // case's dictionaries.
                StaticCase clone = (StaticCase)sc.ShallowClone();
                _solvedModel.StaticCases.Add(clone);
                clones[sc] = clone;

                if (sc.OperatingConditions != null)
                {
                    clone.OperatingConditions = new Dictionary<Element, OperatingCondition>(sc.OperatingConditions);
                }

                if (sc.ContentDensities != null)
                {
                    clone.ContentDensities = new Dictionary<Element, ContentDensity>(sc.ContentDensities);
                }

                if (sc.StaticAccelerations != null)
                {
                    clone.StaticAccelerations = new Dictionary<Element, StaticAcceleration>(sc.StaticAccelerations);
                }

                if (sc.DistributedLoads != null)
                {
                    clone.DistributedLoads = new Dictionary<Element, DistributedLoad>(sc.DistributedLoads);
                }

                if (sc.ColdSprings != null)
                {
                    clone.ColdSprings = new Dictionary<Element, ColdSpring>(sc.ColdSprings);
                }

                if (sc.Stratifications != null)
                {
                    clone.Stratifications = new Dictionary<Element, Stratification>(sc.Stratifications);
                }

                if (sc.NodeLoads != null)
                {
                    clone.NodeLoads = new Dictionary<Node, NodeLoad>(sc.NodeLoads);
                }

                if (sc.RestraintMovements != null)
                {
                    clone.RestraintMovements = new Dictionary<Restraint, RestraintMovement>(sc.RestraintMovements);
                }
            }

            // RefCase is redirected in a second pass because a static case may refer to one that
            // comes later in the list, and all static clones must exist first.
            foreach (StaticCase sc in _solvedModel.StaticCases)
            {
                if (sc.RefCase != null)
                {
                    sc.RefCase = (StaticCase)clones[sc.RefCase];
                }
            }

            if (_solvedModel.ModalRefCase != null)
            {
                _solvedModel.ModalRefCase = (StaticCase)clones[_solvedModel.ModalRefCase];
            }

            //Modal Sets 
            _solvedModel.ModalSets = new List<ModalSet>();
            foreach (ModalSet ms in _model.ModalSets)
            {
                ModalSet clone = (ModalSet)ms.ShallowClone();

                if (clone.RefCase != null)
                {
                    clone.RefCase = (StaticCase)clones[clone.RefCase];
                }

                _solvedModel.ModalSets.Add(clone);
            }

            //Response Spectrum Cases 
            foreach (RPrimCase rpc in _model.RPrimCases)
            {
                clones[rpc] = rpc;
            }

            //Response Spectrum Cases (By section displacement)
            foreach (RSecCase rsc in _model.RSecCases)
            {
                clones[rsc] = rsc;
            }

            //THF Cases
            foreach (THFCase thf in _model.THFCases)
            {
                clones[thf] = thf;
            }

            //Combination Cases
            _solvedModel.CombiCases = new List<CombiCase>();
            // Combination cases are registered as they are processed. A combination that contains
            // another combination therefore only resolves if the inner one appears earlier in the
            // list.
            foreach (CombiCase ccc in _model.CombiCases)
            {
                CombiCase clone = (CombiCase)ccc.ShallowClone();
                _solvedModel.CombiCases.Add(clone);

                clones[ccc] = clone;
                if (clone.RefCase != null)
                {
                    clone.RefCase = (StaticCase)clones[clone.RefCase];
                }

                clone.Cases = new List<LoadCase>();
                // Every entry is looked up, including null ones; the stress case loop below is the
                // one that carries null entries through unchanged.
                foreach (LoadCase node in ccc.Cases)
                {
                    clone.Cases.Add(clones[node]);
                }
            }

            //Stress Cases
            _solvedModel.StressCases = new List<StressCase>();
            // Stress cases come after combinations, so they can refer to static, spectrum, THF and
            // combination cases through clones.
            foreach (StressCase sc in _model.StressCases)
            {
                StressCase clone = (StressCase)sc.ShallowClone();
                _solvedModel.StressCases.Add(clone);

                clones[sc] = clone;
                if (clone.RefCase != null)
                {
                    clone.RefCase = (StaticCase)clones[clone.RefCase];
                }

                clone.Cases = new List<LoadCase>();
                foreach (LoadCase node in sc.Cases)
                {
                    // A null entry stays null in the clone rather than being looked up.
                    clone.Cases.Add(node == null ? null : clones[node]);
                }
            }

            //Load Sets
            _solvedModel.LoadSets = new List<LoadSet>();

            // Each load set can refer to up to three static cases, and every one that is set is
            // redirected to its clone.
            foreach (LoadSet ls in _model.LoadSets)
            {
                LoadSet clone = (LoadSet)ls.ShallowClone();
                _solvedModel.LoadSets.Add(clone);

                if (clone.RefCase != null)
                {
                    clone.RefCase = (StaticCase)clones[clone.RefCase];
                }

                if (clone.PressureCase != null)
                {
                    clone.PressureCase = (StaticCase)clones[clone.PressureCase];
                }

                if (clone.MomentCase != null)
                {
                    clone.MomentCase = (StaticCase)clones[clone.MomentCase];
                }
            }

            // Integration of Distant Structures
            for (int k = 0; k < ModelHelper.distantStructures.datas.Count; ++k)
            {
                // These record where structure k's nodes and elements begin in the merged lists.
                // For example, with 120 main nodes and a first structure of 40 nodes plus 2 nodes
                // generated for its links, the offsets are 120 and then 162. An offset is recorded
                // even when the structure is skipped.
                _nodeIndexes[k] = _solvedModel.Nodes.Count;
                _elementIndexes[k] = _solvedModel.Elements.Count;

                string station = ModelHelper.distantStructures.datas[k].study.StudyName;
                Model model = ModelHelper.distantStructures.datas[k].model;
                // A structure without a model is reported with its study name and fails the build.
                // Nothing from it is merged.
                if (model == null)
                {
                    Warnings.Add(AccountCandidateMessage.HiddenString(2848) + station);
                    sign = -1;
                    continue;
                }

                // A different vertical axis fails the build but the structure is still merged. The
                // room temperature and consistent masses differences below only add warnings.
                if (model.ZVertical != _solvedModel.ZVertical)
                {
                    Warnings.Add(AccountCandidateMessage.HiddenString(2852) + station);
                    sign = -1;
                }

                if (model.DefaultRoomTemperature != _solvedModel.DefaultRoomTemperature)
                {
                    Warnings.Add(AccountCandidateMessage.HiddenString(2856) + station + AccountCandidateMessage.HiddenString(2860));
                }

                if (model.ConsistentMasses != _solvedModel.ConsistentMasses)
                {
                    Warnings.Add(AccountCandidateMessage.HiddenString(2864) + station + AccountCandidateMessage.HiddenString(2860));
                }

                // The distant model goes through the same CreateAnalysisModel step as the main
                // one, and its lists are appended to the working model.
                Model copy = CreateAnalysisModel(model);
                if (keepDistantModels)
                {
                    _models[k] = copy;
                }

                _solvedModel.Nodes.AddRange(copy.Nodes);
                _solvedModel.Elements.AddRange(copy.Elements);
                _solvedModel.Restraints.AddRange(copy.Restraints);
                _solvedModel.Sections.AddRange(copy.Sections);
                _solvedModel.Materials.AddRange(copy.Materials);
                _solvedModel.DLCSs.AddRange(copy.DLCSs);
                _solvedModel.Joints.AddRange(copy.Joints);

                // Entries are set by key, so a key that is already present gets the distant
                // structure's value.
                foreach (KeyValuePair<Element, Element> kvp in copy.SupElements)
                {
                    _solvedModel.SupElements[kvp.Key] = kvp.Value;
                }

                foreach (KeyValuePair<Element, List<Element>> kvp in copy.SubElements)
                {
                    _solvedModel.SubElements[kvp.Key] = kvp.Value;
                }

                // Merge of Load Cases
                foreach (StaticCase ssc in _solvedModel.StaticCases)
                {
                    MethodCandidateMessage message = new MethodCandidateMessage
                    {
                        lc0 = ssc
                    };
                    StaticCase distantCase = model.StaticCases.Find(message.CallToken);
                    // With no matching distant case, each default that the solved case defines
                    // gives every distant element an explicit null entry in the matching
                    // dictionary. The case's other data is left alone.
                    if (distantCase == null)
                    {
                        if (message.lc0.DefaultOperatingCondition != null)
                        {
                            foreach (Element e in model.Elements)
                            {
                                message.lc0.OperatingConditions[e] = null;
                            }
                        }

                        if (message.lc0.DefaultStaticAcceleration != null)
                        {
                            foreach (Element e in model.Elements)
                            {
                                message.lc0.StaticAccelerations[e] = null;
                            }
                        }

                        if (message.lc0.DefaultDistributedLoad != null)
                        {
                            foreach (Element e in model.Elements)
                            {
                                message.lc0.DistributedLoads[e] = null;
                            }
                        }

                        continue;
                    }

                    // A reference case mismatch only adds a warning. If only the solved case has a
                    // reference, a warning is given only when the distant case found by ViewToken
                    // has operating conditions. Otherwise a warning is given when the solved case
                    // has no reference or when the two reference numbers differ.
                    if (distantCase.RefCase != null || message.lc0.RefCase != null)
                    {
                        if (distantCase.RefCase == null)
                        {
                            StaticCase refCase = model.StaticCases.Find(message.ViewToken);
                            if (refCase != null && refCase.OperatingConditions != null)
                            {
                                Warnings.Add(AccountCandidateMessage.HiddenString(2868) + station);
                            }
                        }
                        else if (message.lc0.RefCase == null || distantCase.RefCase.Number != message.lc0.RefCase.Number)
                        {
                            Warnings.Add(AccountCandidateMessage.HiddenString(2868) + station);
                        }
                    }

                    // MergeWithDefaults receives the distant elements, both dictionaries and both
                    // defaults. Its result replaces the solved case's dictionary.
                    message.lc0.OperatingConditions = MergeWithDefaults(model.Elements, distantCase.OperatingConditions, message.lc0.OperatingConditions, distantCase.DefaultOperatingCondition, message.lc0.DefaultOperatingCondition);
                    // Distributed loads are left unmerged when both cases have them but their
                    // DistributedLoadType values differ, and this fails the build.
                    if (distantCase.DistributedLoads != null && message.lc0.DistributedLoads != null && message.lc0.DistributedLoadType != distantCase.DistributedLoadType)
                    {
                        Warnings.Add(string.Format(AccountCandidateMessage.HiddenString(2872), distantCase.Number, station));
                        sign = -1;
                    }
                    else
                    {
                        message.lc0.DistributedLoads = MergeWithDefaults(model.Elements, distantCase.DistributedLoads, message.lc0.DistributedLoads, distantCase.DefaultDistributedLoad, message.lc0.DefaultDistributedLoad);
                    }

                    message.lc0.StaticAccelerations = MergeWithDefaults(model.Elements, distantCase.StaticAccelerations, message.lc0.StaticAccelerations, distantCase.DefaultStaticAcceleration, message.lc0.DefaultStaticAcceleration);
                    // Node loads and restraint movements have no case default, so null is passed
                    // for both defaults.
                    message.lc0.NodeLoads = MergeWithDefaults(model.Nodes, distantCase.NodeLoads, message.lc0.NodeLoads, null, null);
                    message.lc0.RestraintMovements = MergeWithDefaults(model.Restraints, distantCase.RestraintMovements, message.lc0.RestraintMovements, null, null);
                }

                // A structure without links is finished once its load data is merged.
                if (model.Links.Count <= 0)
                {
                    continue;
                }

                // Links
                Dictionary<StaticCase, RestraintMovement> abRestraints = new Dictionary<StaticCase, RestraintMovement>();
                bool collectMovements = true, warnMismatch = true;

                // Only links that pass AdapterAttributeException.k.SelectToken are processed.
                foreach (NodeLink nl in model.Links.Where(AdapterAttributeException.k.SelectToken))
                {
                    FieldListStatus status = new FieldListStatus();
                    status.link = nl;
                    Node external = status.link.ExternalNode;

                    // Membership is checked against the source model's nodes. When the link's node
                    // object is not among them, the node found by status.RevertToken takes its
                    // place and is written back into the link.
                    if (!_model.Nodes.Contains(external))
                    {
                        external = _model.Nodes.Find(status.RevertToken);
                        if (external == null)
                        {
                            Warnings.Add(AccountCandidateMessage.HiddenString(2876) + status.link.ExternalNode.Name + AccountCandidateMessage.HiddenString(2880) + station);
                            sign = -1;
                            continue;
                        }

                        status.link.ExternalNode = external;
                    }

                    // A link rejected by InitializeLink is skipped, and the build is marked as
                    // failed.
                    if (!InitializeLink(status.link, _model))
                    {
                        sign = -1;
                        continue;
                    }

                    Layer layer = null;
                    string level = "";

                    // The loop runs backwards so that RemoveAt(i) does not shift restraints still
                    // to be visited. Because of that order, layer and level end up taken from the
                    // matching restraint with the lowest index.
                    for (int i = this._solvedModel.Restraints.Count - 1; i >= 0; --i)
                    {
                        Restraint restraint = this._solvedModel.Restraints[i];
                        if (restraint.Node != external)
                        {
                            continue;
                        }

                        layer = restraint.Layer;
                        level = restraint.Level;

                        foreach (StaticCase staticCase in _solvedModel.StaticCases)
                        {
                            if (staticCase.RestraintMovements == null)
                            {
                                continue;
                            }

                            RestraintMovement movement, previous;
                            staticCase.RestraintMovements.TryGetValue(restraint, out movement);

                            if (collectMovements)
                            {
                                if (movement != null)
                                {
                                    abRestraints[staticCase] = movement;
                                }
                            }
                            else
                            {
                                abRestraints.TryGetValue(staticCase, out previous);
                                if (movement != null || previous != null)
                                {
                                    bool equivalent = movement != null && previous != null && movement.IsEquivalent(previous);
                                    if (!equivalent && warnMismatch)
                                    {
                                        warnMismatch = false;
                                        Warnings.Add(AccountCandidateMessage.HiddenString(2884) + station + AccountCandidateMessage.HiddenString(2888) + station + AccountCandidateMessage.HiddenString(2892));
                                    }
                                }
                            }

                            if (movement == null)
                            {
                                continue;
                            }

                            // The removed restraint's movement is dropped from every case. Its
                            // first collected value is re-applied to the distant restraints below.
                            staticCase.RestraintMovements.Remove(restraint);
                        }

                        _solvedModel.Restraints.RemoveAt(i);
                        collectMovements = false;
                    }

                    // Each collected movement is written onto every restraint of the distant copy
                    // for that case, and a differing movement already there is reported. The
                    // case's RestraintMovements is never null here, because values are only
                    // collected from cases that have one.
                    foreach (KeyValuePair<StaticCase, RestraintMovement> kvp in abRestraints)
                    {
                        StaticCase staticCase = kvp.Key;
                        RestraintMovement movement = kvp.Value;

                        foreach (Restraint restraint in copy.Restraints)
                        {
                            RestraintMovement existing;
                            if (staticCase.RestraintMovements.TryGetValue(restraint, out existing) && existing != null && !existing.IsEquivalent(movement))
                            {
                                Warnings.Add(AccountCandidateMessage.HiddenString(2896) + station + AccountCandidateMessage.HiddenString(2900));
                            }

                            staticCase.RestraintMovements[restraint] = movement;
                        }
                    }

                    // The StructLink takes the place of the removed restraints at the external
                    // node, using the link's axes. Layer and level remain null and empty when no
                    // restraint was found. AttachedElement needs the external node to have at
                    // least one element.
                    StructLink structLink = new StructLink
                    {
                        Node = external,
                        AttachedElement = external.Elements[0],
                        X = status.link.LocalAxes[0],
                        Y = status.link.LocalAxes[1],
                        Z = status.link.LocalAxes[2],
                        Layer = layer,
                        Level = level
                    };

                    _solvedModel.Restraints.Add(structLink);

                    // Create the Support Node.
                    Node anchorNode = new Node
                    {
                        Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++),
                        IsGenerated = true,
                        Coor = external.Coor
                    };

                    _solvedModel.Nodes.Add(anchorNode);

                    // The anchor spring ties the external node to a new node at the same position
                    // using the anchor stiffness in all six directions. _linkSprings maps the
                    // StructLink to this spring.
                    Spring anchorSpring = new Spring(-1, external, anchorNode, status.link.LocalAxes[0], defaultMaterial, status.link.LocalAxes[2], 0.001)
                    {
                        Kx = Model.ANCH_TSTIFF,
                        Ky = Model.ANCH_TSTIFF,
                        Kz = Model.ANCH_TSTIFF,

                        Krx = Model.ANCH_RSTIFF,
                        Kry = Model.ANCH_RSTIFF,
                        Krz = Model.ANCH_RSTIFF,
                    };
                    // Every link gets this anchor spring whatever its node count. Link node counts
                    // other than 1, 2 or 4 produce only the StructLink, the anchor node and this
                    // spring.
                    _solvedModel.Elements.Add(anchorSpring);

                    _linkSprings[structLink] = anchorSpring;

                    // A single-node link chain runs: anchor node, optional static and dynamic
                    // springs, a generated link node, then a rigid to the link's node.
                    if (status.link.NodeList.Count == 1)
                    {
                        Node linkNode = new Node
                        {
                            Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++),
                            IsGenerated = true,
                            Coor = external.Coor
                        };
                        _solvedModel.Nodes.Add(linkNode);

                        // Only the dynamic spring carries IsDynamic, and it takes just the first
                        // three KDyn values, with no rotational stiffness.
                        if (status.link.KStat.Any(AdapterAttributeException.k.SetupToken))
                        {
                            Spring staticSpring = new Spring(-1, anchorNode, linkNode, status.link.LocalAxes[0], defaultMaterial, status.link.LocalAxes[2], 0.001)
                            {
                                Kx = status.link.KStat[0],
                                Ky = status.link.KStat[1],
                                Kz = status.link.KStat[2],

                                Krx = status.link.KStat[3],
                                Kry = status.link.KStat[4],
                                Krz = status.link.KStat[5],
                            };

                            _solvedModel.Elements.Add(staticSpring);
                        }

                        if (status.link.KDyn.Any(AdapterAttributeException.k.InsertToken))
                        {
                            Spring dynamicSpring = new Spring(-1, anchorNode, linkNode, status.link.LocalAxes[0], defaultMaterial, status.link.LocalAxes[2], 0.001)
                            {
                                Kx = status.link.KDyn[0],
                                Ky = status.link.KDyn[1],
                                Kz = status.link.KDyn[2],
                                IsDynamic = true
                            };
                            _solvedModel.Elements.Add(dynamicSpring);
                        }

                        // The rigid's vector is the offset from the link node to the linked node.
                        // It is computed from anchorNode.Coor, which equals the link node's
                        // coordinates.
                        Rigid rigid = new Rigid(-1, linkNode, status.link.NodeList[0], status.link.NodeList[0].Coor - anchorNode.Coor, defaultMaterial, new Vector3D(), 0.001, 0.0);
                        _solvedModel.Elements.Add(rigid);

                        // The preload is converted from local to global axes. For example, FSpring
                        // (100, 0, 0) with LocalAxes[0] = (0, 0, 1) gives (0, 0, 100) on the
                        // anchor node and (0, 0, -100) on the link node, so the pair balances.
                        // Cases whose Weight is IGNORED get no preload.
                        if (status.link.FSpring[0] != 0 || status.link.FSpring[1] != 0 || status.link.FSpring[2] != 0)
                        {
                            Vector3D force = status.link.FSpring[0] * status.link.LocalAxes[0] + status.link.FSpring[1] * status.link.LocalAxes[1] + status.link.FSpring[2] * status.link.LocalAxes[2];

                            //Record the load for static cases
                            foreach (StaticCase sc in _solvedModel.StaticCases)
                            {
                                if (sc.Weight == WeightOption.IGNORED)
                                {
                                    continue;
                                }

                                sc.NodeLoads.Add(anchorNode, new NodeLoad { Force = force });
                                sc.NodeLoads.Add(linkNode, new NodeLoad { Force = -force });
                            }
                        }
                    }
                    else if (status.link.NodeList.Count == 2)
                    {
                        // Each stiffness is either zero or the anchor stiffness, depending on
                        // whether the matching KStat entry is zero, and kx carries a minus sign.
                        // The rotations about Y and Z are always zero. Both nodes get the same
                        // values and differ only in the last argument.
                        double kx = status.link.KStat[0] == 0.0 ? 0.0 : -Model.ANCH_TSTIFF;
                        double ky = status.link.KStat[1] == 0.0 ? 0.0 : Model.ANCH_TSTIFF;
                        double kz = status.link.KStat[2] == 0.0 ? 0.0 : Model.ANCH_TSTIFF;
                        double krx = status.link.KStat[3] == 0.0 ? 0.0 : Model.ANCH_RSTIFF;

                        AddLinkSupport(anchorNode, status.link.NodeList[0], defaultMaterial, status.link.LocalAxes, kx, ky, kz, krx, 0.0, 0.0, true);
                        AddLinkSupport(anchorNode, status.link.NodeList[1], defaultMaterial, status.link.LocalAxes, kx, ky, kz, krx, 0.0, 0.0, false);
                    }
                    else if (status.link.NodeList.Count == 4)
                    {
                        double kx1 = 0.0;
                        double ky1 = 0.0;
                        double kz1 = 0.0;
                        double kx2 = 0.0;
                        double ky2 = 0.0;
                        double kz2 = 0.0;

                        if (status.link.KStat[5] == 0)
                        {
                            if (status.link.KStat[0] != 0.0)
                            {
                                kx1 = -Model.ANCH_TSTIFF;
                            }

                            if (status.link.KStat[1] != 0.0)
                            {
                                ky2 = -Model.ANCH_TSTIFF;
                            }
                        }
                        else
                        {
                            if (status.link.KStat[0] != 0.0)
                            {
                                kx2 = Model.ANCH_TSTIFF;
                            }

                            if (status.link.KStat[1] != 0.0)
                            {
                                ky1 = Model.ANCH_TSTIFF;
                            }
                        }

                        if (status.link.KStat[3] == 0)
                        {
                            if (status.link.KStat[2] != 0.0)
                            {
                                kz1 = Model.ANCH_TSTIFF;
                            }
                        }
                        else if (status.link.KStat[4] == 0)
                        {
                            if (status.link.KStat[2] != 0.0)
                            {
                                kz2 = Model.ANCH_TSTIFF;
                            }
                        }
                        else
                        {
                            if (status.link.KStat[2] != 0.0)
                            {
                                kz1 = Model.ANCH_TSTIFF;
                            }

                            if (status.link.KStat[2] != 0.0)
                            {
                                kz2 = Model.ANCH_TSTIFF;
                            }
                        }

                        AddLinkSupport(anchorNode, status.link.NodeList[status.link.NodeIndices[0]], defaultMaterial, status.link.LocalAxes, kx1, ky1, kz1, 0.0, 0.0, 0.0, true);
                        AddLinkSupport(anchorNode, status.link.NodeList[status.link.NodeIndices[1]], defaultMaterial, status.link.LocalAxes, kx1, ky1, kz1, 0.0, 0.0, 0.0, false);

                        AddLinkSupport(anchorNode, status.link.NodeList[status.link.NodeIndices[2]], defaultMaterial, status.link.LocalAxes, kx2, ky2, kz2, 0.0, 0.0, 0.0, true);
                        AddLinkSupport(anchorNode, status.link.NodeList[status.link.NodeIndices[3]], defaultMaterial, status.link.LocalAxes, kx2, ky2, kz2, 0.0, 0.0, 0.0, false);
                    }
                }
            }

            // Reindexing comes only after every node and element has been appended. The restrained
            // node list is rebuilt after the restraints were removed and the StructLinks added.
            _solvedModel.ReindexNodesAndElements();
            _solvedModel.CreateRestrainedNodeList();

            foreach (SoilSpring soilSpring in _soilSprings)
            {
                // The horizontal components are X and whichever of Y or Z is not vertical. For a
                // unit axis a sum below 0.5 means the axis is closer to vertical than 45 degrees.
                // For example, (0.3, 0, 0.95) with Z vertical gives 0.09, so Kd, Ku, Gd and Gu
                // take the Kh and Gh values.
                if (Math.Pow(soilSpring.Axis.X, 2) + Math.Pow((_solvedModel.ZVertical ? soilSpring.Axis.Y : soilSpring.Axis.Z), 2) < 0.5)
                {
                    soilSpring.Kd = soilSpring.Kh;
                    soilSpring.Ku = soilSpring.Kh;
                    soilSpring.Gd = soilSpring.Gh;
                    soilSpring.Gu = soilSpring.Gh;
                }
            }

            // On failure the warnings are shown and the kept distant copies are dropped, so
            // _models is only set after a successful build.
            if (sign < 0)
            {
                ShowWarnings(AccountCandidateMessage.HiddenString(2908), AccountCandidateMessage.HiddenString(2912));
                _models = null;
            }

            return sign;
        }
    }
}
