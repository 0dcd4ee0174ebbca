/*
 * Builds the load commands for one static case and writes them to a stream. One method gathers
 * six-slot node and element load vectors from direct nodal loads, spring hanger forces, bellows
 * pressure thrust, weight and static accelerations, bellows thermal loads and distributed loads,
 * then writes them as field sets of an AsterCommand. Imposed restraint movements follow, in the
 * same command or, when renew is set, in a second one. Per-element strain entries from
 * temperature, pressure elongation, cold springs and stratification come next, and when cancel is
 * set a further command carries friction forces for nonlinear restraints.
 */
using Obdanix.MetaPiping.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Emits up to three commands in a fixed order: loads, then movements and element strains
        /// (after a split when renew is true), then friction loads only when cancel is true and at
        /// least one friction entry exists.
        /// </summary>
        private void WriteLoads(StaticCase loadCase, StreamWriter stream, bool renew, bool cancel)
        {
            // When WritePrototype(144) returns true, nothing at all is written to the stream.
            if (Messages.AccountCandidateMessage.WritePrototype(144))
                return;

            // Operating conditions are read from the reference case when there is one, while
            // loads, weights and flags are always read from loadCase itself.
            StaticCase staticCase = loadCase.RefCase ?? loadCase;
            var command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1268), Messages.AccountCandidateMessage.HiddenString(1052), "");
            command.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
            // Reused as a scratch grouping map several times below, so it is cleared before each
            // new section that fills it.
            var kFactor = new Dictionary<string, List<string>>();
            // Each node gets one six-slot vector, created at zero on first use and then
            // accumulated into by every load source; slots 0–2 are force X, Y, Z and slots 3–5
            // moment X, Y, Z.
            var nodeLoadVectors = new Dictionary<Node, Vector>();
            // Element vectors follow the same accumulate-on-first-use pattern; slots 3–5 receive
            // rotational-mass or distributed-moment terms.
            var elementLoadVectors = new Dictionary<Element, Vector>();

            if (loadCase.NodeLoads != null)
            {
                // The local axes are declared once and overwritten for each local load, because
                // the later lines depend only on the current node's axes.
                Vector3D left = default(Vector3D), centerPartitionVector = default(Vector3D), expansion = default(Vector3D);
                foreach (var restraint in loadCase.NodeLoads)
                {
                    // Loads on construction nodes are dropped, and a warning naming the node and
                    // the case number is recorded instead.
                    if (restraint.Key.IsConstructionNode)
                    {
                        Warnings.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(2800), restraint.Key.Name, loadCase.Number));
                        continue;
                    }

                    Vector sums;
                    if (!nodeLoadVectors.TryGetValue(restraint.Key, out sums))
                    {
                        sums = new Vector(6, 0.0);
                        nodeLoadVectors[restraint.Key] = sums;
                    }
                    var force = restraint.Value.Force;
                    var moment = restraint.Value.Moment;
                    // Local loads are rotated into global axes; for example a local force (10, 0,
                    // 0) becomes 10 times the node's first local axis.
                    if (restraint.Value.Local)
                    {
                        _solvedModel.GetLocalAxesAtNode(restraint.Key, out left, out centerPartitionVector, out expansion);
                        force = force.X * left + force.Y * centerPartitionVector + force.Z * expansion;
                        moment = moment.X * left + moment.Y * centerPartitionVector + moment.Z * expansion;
                    }
                    // Adding rather than assigning lets several loads on the same node, and the
                    // sources further down, sum into one vector.
                    sums[0] = sums[0] + force.X;
                    sums[1] = sums[1] + force.Y;
                    sums[2] = sums[2] + force.Z;
                    sums[3] = sums[3] + moment.X;
                    sums[4] = sums[4] + moment.Y;
                    sums[5] = sums[5] + moment.Z;
                }
            }

            // Hanger forces apply for every weight option except None and InitialOnly.
            if (loadCase.Weight != WeightOption.None && loadCase.Weight != WeightOption.InitialOnly)
            {
                foreach (SpringHanger hanger in _solvedModel.Restraints.Where(o => o is SpringHanger))
                {
                    // ColdSpringsOnly skips hangers pinned on the weight case, and
                    // NoColdSpringsOnly skips those pinned on the operating case; other options
                    // keep both.
                    if (hanger.PinnedCase == PinnedCase.Weight && loadCase.Weight == WeightOption.ColdSpringsOnly)
                        continue;
                    if (hanger.PinnedCase == PinnedCase.Operating && loadCase.Weight == WeightOption.NoColdSpringsOnly)
                        continue;

                    Vector loadData;
                    if (!nodeLoadVectors.TryGetValue(hanger.Node, out loadData))
                    {
                        loadData = new Vector(6, 0.0);
                        nodeLoadVectors[hanger.Node] = loadData;
                    }
                    // The hanger force is spread along its direction divided by the direction's
                    // length, so only the direction's orientation matters; direction (0, 0, 2)
                    // with force 500 gives (0, 0, 500).
                    var direction = hanger.Direction;
                    var length = direction.Length;
                    loadData[0] = loadData[0] + direction.X * hanger.Force / length;
                    loadData[1] = loadData[1] + direction.Y * hanger.Force / length;
                    loadData[2] = loadData[2] + direction.Z * hanger.Force / length;
                }
            }

            // Bellows pressure thrust needs both a weight option other than None and operating
            // conditions on the reference case.
            if (loadCase.Weight != WeightOption.None && staticCase.OperatingConditions != null)
            {
                foreach (Bellow element in _solvedModel.Elements.Where(o => o is Bellow))
                {
                    // The thrust runs along the Node1-to-Node2 vector scaled by the element's DL
                    // length; with A 0.01, pressure 1e6, vector (2, 0, 0) and DL length 2 the
                    // thrust is (1e4, 0, 0).
                    var vector = element.Node2.Coor - element.Node1.Coor;
                    var op = staticCase.GetOperatingCondition(element);
                    // An element with no operating condition gets zero pressure, so its thrust is
                    // zero but its nodes still receive load vectors.
                    var endloadDataF = element.A * (op == null ? 0d : op.Pressure);
                    var dl = element.DL;
                    var endloadDataFxyz = vector * (endloadDataF / dl.Length);

                    Vector loadData1;
                    if (!nodeLoadVectors.TryGetValue(element.Node1, out loadData1))
                    {
                        loadData1 = new Vector(6, 0.0);
                        nodeLoadVectors[element.Node1] = loadData1;
                    }
                    Vector loadData2;
                    if (!nodeLoadVectors.TryGetValue(element.Node2, out loadData2))
                    {
                        loadData2 = new Vector(6, 0.0);
                        nodeLoadVectors[element.Node2] = loadData2;
                    }
                    // Node1 gets the thrust negated and Node2 gets it as is, so the pair sums to
                    // zero; in the example Node1 gets -1e4 and Node2 +1e4 in X.
                    loadData1[0] = loadData1[0] - endloadDataFxyz.X;
                    loadData1[1] = loadData1[1] - endloadDataFxyz.Y;
                    loadData1[2] = loadData1[2] - endloadDataFxyz.Z;
                    loadData2[0] = loadData2[0] + endloadDataFxyz.X;
                    loadData2[1] = loadData2[1] + endloadDataFxyz.Y;
                    loadData2[2] = loadData2[2] + endloadDataFxyz.Z;
                }
            }

            // Mass loads are built when the case carries weight, static accelerations, or both;
            // gravity stays zero when only accelerations apply.
            if (loadCase.Weight != WeightOption.None || loadCase.StaticAccelerations != null)
            {
                var gravity = new Vector3D(0.0, 0.0, 0.0);
                if (loadCase.Weight != WeightOption.None)
                {
                    // The downward unit vector is -Z for a Z-vertical model and -Y otherwise.
                    if (_solvedModel.ZVertical)
                        gravity.Z = -1.0;
                    else
                        gravity.Y = -1.0;
                }

                // Lumped node masses, plus any extra entry in _contentMasses for the same node, are turned
                // into nodal forces. A node whose total acceleration is exactly zero is skipped
                // and gets no entry.
                foreach (var nodeMass in _nodeMasses)
                {
                    var acceleration = gravity;
                    if (loadCase.StaticAccelerations != null)
                    {
                        // The static acceleration for a node mass is looked up through the first
                        // element attached to that node.
                        var staticAcceleration = loadCase.GetStaticAcceleration(nodeMass.Key.Elements[0]);
                        if (staticAcceleration != null)
                            acceleration += staticAcceleration.Acceleration;
                    }
                    // An exactly zero total acceleration, for example a static acceleration that
                    // cancels gravity, adds nothing and creates no vector.
                    if (acceleration.X == 0.0 && acceleration.Y == 0.0 && acceleration.Z == 0.0)
                        continue;

                    Vector FodderVector;
                    if (!nodeLoadVectors.TryGetValue(nodeMass.Key, out FodderVector))
                    {
                        FodderVector = new Vector(6, 0.0);
                        nodeLoadVectors[nodeMass.Key] = FodderVector;
                    }
                    // Content mass for the node is added on top of the lumped node mass before the
                    // force is formed.
                    var mass = nodeMass.Value;
                    if (_contentMasses.TryGetValue(nodeMass.Key, out var additionalMass))
                        mass += additionalMass;

                    // Each component is acceleration times mass times 9.80665; mass 10 under
                    // gravity -Z alone gives Fz = -98.0665.
                    FodderVector[0] = FodderVector[0] + acceleration.X * mass * 9.80665;
                    FodderVector[1] = FodderVector[1] + acceleration.Y * mass * 9.80665;
                    FodderVector[2] = FodderVector[2] + acceleration.Z * mass * 9.80665;
                }

                // Element masses go into element vectors, not node vectors, so they are written
                // later as element loads.
                foreach (var element in _solvedModel.Elements)
                {
                    // ComputeFactory supplies translational and rotational mass for the element
                    // under this case; elements where both are zero are skipped.
                    ComputeFactory(element, loadCase, false, out var mass, out var rotationalMass);
                    if (mass == 0.0 && rotationalMass == 0.0)
                        continue;

                    var acceleration = gravity;
                    if (loadCase.StaticAccelerations != null)
                    {
                        // Accelerations for elements are looked up on the element returned by
                        // FindSupElement, not on the element itself.
                        var staticAcceleration = loadCase.GetStaticAcceleration(_solvedModel.FindSupElement(element));
                        if (staticAcceleration != null)
                            acceleration += staticAcceleration.Acceleration;
                    }
                    if (acceleration.X == 0.0 && acceleration.Y == 0.0 && acceleration.Z == 0.0)
                        continue;

                    Vector FodderVector;
                    if (!elementLoadVectors.TryGetValue(element, out FodderVector))
                    {
                        FodderVector = new Vector(6, 0.0);
                        elementLoadVectors[element] = FodderVector;
                    }
                    FodderVector[0] = FodderVector[0] + acceleration.X * mass * 9.80665;
                    FodderVector[1] = FodderVector[1] + acceleration.Y * mass * 9.80665;
                    FodderVector[2] = FodderVector[2] + acceleration.Z * mass * 9.80665;
                    // Rotational mass fills slots 3–5 with the same acceleration scaling, and only
                    // when it is non-zero.
                    if (rotationalMass == 0.0)
                        continue;
                    FodderVector[3] = FodderVector[3] + acceleration.X * rotationalMass * 9.80665;
                    FodderVector[4] = FodderVector[4] + acceleration.Y * rotationalMass * 9.80665;
                    FodderVector[5] = FodderVector[5] + acceleration.Z * rotationalMass * 9.80665;
                }
            }

            // Bellows thermal loads need thermal expansion on the case and operating conditions on
            // the reference case.
            if (loadCase.ThermalExpansion && staticCase.OperatingConditions != null)
            {
                foreach (var element in _solvedModel.Elements.Where(o => o is Bellow))
                {
                    // GetBellowsThermalLoads returns one vector per end node; each non-zero one is
                    // summed into that node's vector, or stored as the node's vector if it has
                    // none yet.
                    GetBellowsThermalLoads(element, staticCase.GetOperatingCondition(element), loadCase.ColdModulus, loadCase.Duration, out var vector1, out var vector2);
                    if (!vector1.Equal(0.0, 0.0))
                    {
                        if (nodeLoadVectors.TryGetValue(element.Node1, out var sum1))
                            sum1.Add(vector1);
                        else
                            nodeLoadVectors[element.Node1] = vector1;
                    }
                    if (vector2.Equal(0.0, 0.0))
                        continue;
                    if (nodeLoadVectors.TryGetValue(element.Node2, out var sum2))
                        sum2.Add(vector2);
                    else
                        nodeLoadVectors[element.Node2] = vector2;
                }
            }

            // Distributed loads are resolved per element through its FindSupElement lookup;
            // contact elements never receive them.
            if (loadCase.DistributedLoads != null)
            {
                foreach (var element in _solvedModel.Elements)
                {
                    if (element is Contact)
                        continue;
                    var distributedLoad = loadCase.GetDistributedLoad(_solvedModel.FindSupElement(element));
                    if (distributedLoad == null)
                        continue;

                    GetLoadVector(element, distributedLoad, out var distribudedLoadLoadFxyz, out var distributedForce, out var distributedMoment);
                    // Elements whose distributed force and moment intensities are both zero are
                    // skipped.
                    if (distributedForce == 0.0 && distributedMoment == 0.0)
                        continue;

                    // Spring, matrix and bellows elements take the load lumped at their two nodes,
                    // each node getting intensity times half the DL length.
                    if (element is Spring || element is Matrix || element is Bellow)
                    {
                        var dl = element.DL;
                        // With DL length 2, intensity 100 and direction (0, 0, -1), each end node
                        // receives -100 in Z.
                        var halfLength = dl.Length / 2.0;

                        Vector vectorNodeLoadVector1;
                        if (!nodeLoadVectors.TryGetValue(element.Node1, out vectorNodeLoadVector1))
                        {
                            vectorNodeLoadVector1 = new Vector(6, 0.0);
                            nodeLoadVectors[element.Node1] = vectorNodeLoadVector1;
                        }
                        vectorNodeLoadVector1[0] = vectorNodeLoadVector1[0] + distribudedLoadLoadFxyz.X * halfLength * distributedForce;
                        vectorNodeLoadVector1[1] = vectorNodeLoadVector1[1] + distribudedLoadLoadFxyz.Y * halfLength * distributedForce;
                        vectorNodeLoadVector1[2] = vectorNodeLoadVector1[2] + distribudedLoadLoadFxyz.Z * halfLength * distributedForce;

                        Vector vectorNodeLoadVector2;
                        if (!nodeLoadVectors.TryGetValue(element.Node2, out vectorNodeLoadVector2))
                        {
                            vectorNodeLoadVector2 = new Vector(6, 0.0);
                            nodeLoadVectors[element.Node2] = vectorNodeLoadVector2;
                        }
                        vectorNodeLoadVector2[0] = vectorNodeLoadVector2[0] + distribudedLoadLoadFxyz.X * halfLength * distributedForce;
                        vectorNodeLoadVector2[1] = vectorNodeLoadVector2[1] + distribudedLoadLoadFxyz.Y * halfLength * distributedForce;
                        vectorNodeLoadVector2[2] = vectorNodeLoadVector2[2] + distribudedLoadLoadFxyz.Z * halfLength * distributedForce;
                        continue;
                    }

                    // All other elements keep the distributed load as an element vector of
                    // direction times intensity, not multiplied by length.
                    Vector elementVector;
                    if (!elementLoadVectors.TryGetValue(element, out elementVector))
                    {
                        elementVector = new Vector(6, 0.0);
                        elementLoadVectors[element] = elementVector;
                    }
                    elementVector[0] = elementVector[0] + distribudedLoadLoadFxyz.X * distributedForce;
                    elementVector[1] = elementVector[1] + distribudedLoadLoadFxyz.Y * distributedForce;
                    elementVector[2] = elementVector[2] + distribudedLoadLoadFxyz.Z * distributedForce;
                    // The distributed moment adds slots 3–5 only when it is non-zero.
                    if (distributedMoment == 0.0)
                        continue;
                    elementVector[3] = elementVector[3] + distribudedLoadLoadFxyz.X * distributedMoment;
                    elementVector[4] = elementVector[4] + distribudedLoadLoadFxyz.Y * distributedMoment;
                    elementVector[5] = elementVector[5] + distribudedLoadLoadFxyz.Z * distributedMoment;
                }
            }

            // Node vectors are written one field set per node, with the node index and all six
            // components.
            if (nodeLoadVectors.Count > 0)
            {
                command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1292));
                foreach (var nodeLoadVector in nodeLoadVectors)
                {
                    var row = nodeLoadVector.Value;
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1276), string.Format(Messages.AccountCandidateMessage.HiddenString(1296), nodeLoadVector.Key.Index));
                    command.Add_FfieldField("", string.Format(Messages.AccountCandidateMessage.HiddenString(2804), row[0], row[1], row[2], row[3], row[4], row[5]));
                }
            }

            // Element loads are grouped in kFactor by formatted value string; each group is
            // written below as its list of labels followed by its key.
            if (elementLoadVectors.Count > 0)
            {
                kFactor.Clear();
                foreach (var item in elementLoadVectors)
                {
                    var values = string.Format(Messages.AccountCandidateMessage.HiddenString(1300), item.Value[0], item.Value[1], item.Value[2]);
                    // Bends and other non-reducer elements write only the three force components,
                    // each type with its own label format.
                    if (item.Key is Bend)
                    {
                        AddToGroup(kFactor, values, string.Format(Messages.AccountCandidateMessage.HiddenString(2500), item.Key.Index));
                        continue;
                    }
                    if (!(item.Key is Reducer))
                    {
                        AddToGroup(kFactor, values, string.Format(Messages.AccountCandidateMessage.HiddenString(2512), item.Key.Index));
                        continue;
                    }
                    // Reducers are the only elements whose slots 3–5 are written, under a second
                    // label format, after the force entry.
                    AddToGroup(kFactor, values, string.Format(Messages.AccountCandidateMessage.HiddenString(2504), item.Key.Index));
                    values = string.Format(Messages.AccountCandidateMessage.HiddenString(1300), item.Value[3], item.Value[4], item.Value[5]);
                    AddToGroup(kFactor, values, string.Format(Messages.AccountCandidateMessage.HiddenString(2508), item.Key.Index));
                }

                // Each kFactor group becomes one field set: a fixed field, the collected labels as
                // values, then the shared formatted loads.
                command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(2808));
                foreach (var item in kFactor)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");
                    foreach (var item1 in item.Value)
                    {
                        command.Add_FfieldFieldValue(item1);
                    }
                    command.Add_FfieldField("", item.Key);
                }
            }

            // With renew, the load command is written now and a new command, built with different
            // header strings, receives the movements and strains.
            if (renew)
            {
                command.Output(stream);
                command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1268), Messages.AccountCandidateMessage.HiddenString(1060), "");
                command.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
            }

            // Every restraint gets a movement entry; one with no movement in this case gets an
            // all-zero one.
            kFactor.Clear();
            Vector3D ratio = default(Vector3D), valMotorIndex = default(Vector3D), recvFlag = default(Vector3D);
            foreach (var restraint in _solvedModel.Restraints)
            {
                _solvedModel.GetLocalAxesAtNode(restraint.Node, out ratio, out valMotorIndex, out recvFlag);
                var outAttribute2 = new Vector3D(0.0, 0.0, 0.0);
                var delta2 = new Vector3D(0.0, 0.0, 0.0);
                // Movements are taken only when the case has a movement table containing this
                // restraint.
                if (loadCase.RestraintMovements != null && loadCase.RestraintMovements.TryGetValue(restraint, out var outAttribute))
                {
                    outAttribute2 = outAttribute.Translation;
                    delta2 = outAttribute.Rotation;
                    // Local movements are rotated into global axes using the restraint node's
                    // local axes, in the same way as local node loads.
                    if (outAttribute.Local)
                    {
                        outAttribute2 = outAttribute2.X * ratio + outAttribute2.Y * valMotorIndex + outAttribute2.Z * recvFlag;
                        delta2 = delta2.X * ratio + delta2.Y * valMotorIndex + delta2.Z * recvFlag;
                    }
                }

                // The six translation and rotation values are formatted once and reused for any
                // extra labels of the same restraint, so they fall into the same group.
                var movementValues = string.Format(Messages.AccountCandidateMessage.HiddenString(2812), outAttribute2.X, outAttribute2.Y, outAttribute2.Z, delta2.X, delta2.Y, delta2.Z);
                AddToGroup(kFactor, movementValues, string.Format(Messages.AccountCandidateMessage.HiddenString(2740), restraint.Index));

                // Nonlinear restraints also list the movement under a second label for a non-zero
                // K1m and a third for a non-zero K1p.
                var nonLinearRestraint = restraint as NonLinearRestraint;
                if (nonLinearRestraint == null)
                    continue;
                if (nonLinearRestraint.K1m != 0.0)
                    AddToGroup(kFactor, movementValues, string.Format(Messages.AccountCandidateMessage.HiddenString(2544), restraint.Index));
                if (nonLinearRestraint.K1p != 0.0)
                    AddToGroup(kFactor, movementValues, string.Format(Messages.AccountCandidateMessage.HiddenString(2552), restraint.Index));
            }

            // This field is added even when no restraint exists, in which case it has no field
            // sets.
            command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1272));
            foreach (var item in kFactor)
            {
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1276), "");
                foreach (var item1 in item.Value)
                {
                    command.Add_FfieldFieldValue(item1);
                }
                command.Add_FfieldField("", item.Key);
            }

            // Each element maps to three values: slot 0 an axial strain term, slots 1 and 2 the
            // two stratification gradients.
            var elConteof = new Dictionary<Element, double[]>();
            if (staticCase.OperatingConditions != null)
            {
                foreach (var el in _solvedModel.Elements)
                {
                    // Bellows, springs, matrices and contacts receive no strain entry here.
                    if (el is Bellow)
                        continue;
                    if (el is Spring)
                        continue;
                    if (el is Matrix)
                        continue;
                    if (el is Contact)
                        continue;

                    // Operating conditions come from the reference case, looked up on the element
                    // from FindSupElement.
                    var op = staticCase.GetOperatingCondition(_solvedModel.FindSupElement(el));
                    double deltaT = 0;

                    // The temperature change counts only when the case includes thermal expansion;
                    // otherwise slot 0 starts from zero.
                    if (loadCase.ThermalExpansion)
                        deltaT = GetTemperatureChange(el, op);

                    // For pipes with pressure elongation on, a pressure strain term from
                    // GetPressureStrainFactor is added to the same slot, using the modulus for the
                    // case's cold-modulus and duration settings.
                    if (loadCase.PressureElongation && el is Pipe pipe)
                    {
                        var pressureRatio = GetYoungModulus(pipe, op, loadCase.ColdModulus, loadCase.Duration);
                        deltaT += GetPressureStrainFactor(pipe, op == null ? 0d : op.Pressure, pressureRatio);
                    }

                    // Elements whose combined slot 0 is exactly zero get no entry at this point,
                    // though cold springs or stratification may still add one.
                    if (deltaT == 0)
                    {
                        continue;
                    }
                    elConteof[el] = new double[] { deltaT, 0, 0 };
                }
            }

            // Cold springs run after thermal strain so their delta_l adds on top of any existing
            // slot 0, or creates a new entry with only slot 0 set.
            if (loadCase.ColdSprings != null)
            {
                foreach (var item in loadCase.ColdSprings)
                {
                    InstantiateColdSpring(item, out var springPipe, out var delta_l);

                    if (elConteof.TryGetValue(springPipe, out var elConteofSpring))
                    {
                        elConteofSpring[0] += delta_l;
                        continue;
                    }

                    elConteof[springPipe] = new double[] { delta_l, 0, 0 };
                }
            }

            // Stratification uses the vertical unit vector of the model: +Z when Z is vertical, +Y
            // otherwise.
            if (loadCase.Stratifications != null)
            {
                Vector3D refConfSubB;
                // The reference direction points up, opposite to the gravity vector built above.
                if (_solvedModel.ZVertical)
                {
                    refConfSubB = new Vector3D(0, 0, 1);
                }
                else
                {
                    refConfSubB = new Vector3D(0, 1, 0);
                }

                foreach (var el in _solvedModel.Elements)
                {
                    if (!(el is Piping))
                        continue;
                    if (el is Bellow)
                        continue;
                    if (el is Branch)
                        continue;
                    // Only piping elements other than bellows and branches, with a stratification
                    // entry for their FindSupElement result, are considered.
                    if (!loadCase.Stratifications.TryGetValue(_solvedModel.FindSupElement(el), out var stratification))
                        continue;

                    GetStratificationBending((Piping)el, stratification, refConfSubB, out var gradient1, out var gradient2);
                    if (gradient1 == 0 && gradient2 == 0)
                        continue;

                    // Gradients overwrite slots 1 and 2; these slots are still zero at this point
                    // because the passes above only fill slot 0.
                    if (elConteof.TryGetValue(el, out var elConteofValues))
                    {
                        elConteofValues[1] = gradient1;
                        elConteofValues[2] = gradient2;
                        continue;
                    }
                    elConteof[el] = new double[] { 0, gradient1, gradient2 };
                }
            }

            // Each element's non-zero slots are joined into one string, so elements with identical
            // strings share a group.
            if (elConteof.Count != 0)
            {
                kFactor.Clear();
                foreach (var item in elConteof)
                {
                    var line_no = "";
                    // Each slot uses one format when it starts the string and another when it
                    // follows an earlier slot; for [0, 0.002, 0] only the leading format for slot
                    // 1 is used.
                    if (item.Value[0] != 0)
                    {
                        line_no += string.Format(Messages.AccountCandidateMessage.HiddenString(2816), item.Value[0]);
                    }
                    if (item.Value[1] != 0)
                    {
                        line_no += line_no != ""
                            ? string.Format(Messages.AccountCandidateMessage.HiddenString(2824), item.Value[1])
                            : string.Format(Messages.AccountCandidateMessage.HiddenString(2820), item.Value[1]);
                    }
                    if (item.Value[2] != 0)
                    {
                        line_no += line_no != ""
                            ? string.Format(Messages.AccountCandidateMessage.HiddenString(2832), item.Value[2])
                            : string.Format(Messages.AccountCandidateMessage.HiddenString(2828), item.Value[2]);
                    }

                    // Grouping is by the joined string, with the element as the member of that
                    // group.
                    AddElementToGroup(kFactor, line_no, item.Key);
                }

                command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(2836));
                foreach (var item in kFactor)
                {
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1092), "");
                    foreach (var item1 in item.Value)
                    {
                        command.Add_FfieldFieldValue(item1);
                    }
                    command.Add_FfieldField("", item.Key);
                }
            }
            // This writes the movement and strain sections in the current command, which also
            // holds the loads when renew is false.
            command.Output(stream);

            // Without cancel the method ends here and no friction command is built.
            if (!cancel)
                return;

            // Friction loads go into a separate command, built with its own header strings.
            command = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1268), Messages.AccountCandidateMessage.HiddenString(1064), "");
            command.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
            command.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1292));
            // Counts friction entries written into the command; it decides at the end whether the
            // command is output at all.
            var frictionCount = 0;
            foreach (var restraint in _solvedModel.Restraints)
            {
                var nonLinearRestraint = restraint as NonLinearRestraint;
                if (nonLinearRestraint == null)
                    continue;
                // Only nonlinear restraints with a non-zero friction coefficient Mu get an entry.
                if (nonLinearRestraint.Mu == 0.0)
                    continue;

                // The size of the force is the attached piping section area times 5e6, or 1000
                // when no piping is attached; area 0.002 gives 1e4.
                var piping = restraint.AttachedElement as Piping;
                double stiffness;
                if (piping != null)
                    stiffness = ((Section)piping.Section).A * 5e6 * 1.0;
                else
                    stiffness = 1000.0;

                // A non-zero K1m gives a force along the negative direction, and the K1p check is
                // skipped for that restraint; direction (0, 0, 2) with size 1e4 gives (0, 0,
                // -1e4).
                if (nonLinearRestraint.K1m != 0.0)
                {
                    frictionCount++;
                    var direction = nonLinearRestraint.Direction;
                    var frictionForce = direction * (-stiffness / direction.Length);
                    command.Add_FfieldFieldSet();
                    command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1276), string.Format(Messages.AccountCandidateMessage.HiddenString(1296), restraint.Node.Index));
                    command.Add_FfieldField("", string.Format(Messages.AccountCandidateMessage.HiddenString(1300), frictionForce.X, frictionForce.Y, frictionForce.Z));
                    continue;
                }

                // K1p alone gives the same size along the positive direction; a restraint where
                // both are zero adds nothing.
                if (nonLinearRestraint.K1p == 0.0)
                    continue;

                frictionCount++;
                var directionPositive = nonLinearRestraint.Direction;
                var frictionForcePositive = directionPositive * (stiffness / directionPositive.Length);
                command.Add_FfieldFieldSet();
                command.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1276), string.Format(Messages.AccountCandidateMessage.HiddenString(1296), restraint.Node.Index));
                command.Add_FfieldField("", string.Format(Messages.AccountCandidateMessage.HiddenString(1300), frictionForcePositive.X, frictionForcePositive.Y, frictionForcePositive.Z));
            }

            // When no friction entry was added, the command is built but never written to the
            // stream.
            if (frictionCount == 0)
                return;

            command.Output(stream);
        }
    }
}
