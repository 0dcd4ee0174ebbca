/*
 * StoreResultFields builds a MED mesh file next to `_studyFile` from the nodes, elements,
 * restrained nodes and restraints of `_solvedModel`. It then copies result fields into that file
 * from each of `_commandFileCount` per-run result files. For each field and step it reads values,
 * reorders and re-signs components, substitutes link forces and optionally tracks an envelope,
 * then writes the step into `_medFile`. `_medFile`, `_linkSprings` and `_solvedModel` are shared
 * across all of this, and `CreateMEDFile` and `WriteProfile` must run before any field is written.
 * Each result file is closed and then deleted once its fields are copied.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Stops before any file is created or deleted when `WritePrototype(84)` returns false.
        /// Otherwise it rewrites the mesh file and consumes and deletes every per-run result file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StoreResultFields()
        {
            if (!AccountCandidateMessage.WritePrototype(84))
                return;

            int nodeCount = _solvedModel.Nodes.Count;
            // Names are fixed-width byte blocks of MedNameSize bytes per node, padded with spaces, so
            // node i starts at byte i * MedNameSize.
            byte[] names = new byte[nodeCount * MedNameSize];
            // Coordinates are interleaved X, Y, Z per node, so node 2's Y sits at index 2 * 3 + 1
            // = 7.
            double[] coords = new double[nodeCount * 3];
            for (int node = 0; node < nodeCount; node++)
            {
                // Copies exactly MedNameSize bytes, so a name longer than MedNameSize is cut off in its
                // UTF-8 form.
                Array.Copy(Encoding.UTF8.GetBytes(_solvedModel.Nodes[node].Name.PadRight(MedNameSize)),
                    0, names, node * MedNameSize, MedNameSize);
                coords[node * 3] = _solvedModel.Nodes[node].Coor.X;
                coords[node * 3 + 1] = _solvedModel.Nodes[node].Coor.Y;
                coords[node * 3 + 2] = _solvedModel.Nodes[node].Coor.Z;
            }

            int elementCount = _solvedModel.Elements.Count;
            // Two node numbers per element, converted to 1-based by the +1. An element joining
            // nodes at indices 0 and 3 is stored as 1, 4.
            int[] connectivity = new int[elementCount * 2];
            for (int element = 0; element < elementCount; element++)
            {
                connectivity[element * 2] = _solvedModel.Elements[element].Node1.Index + 1;
                connectivity[element * 2 + 1] = _solvedModel.Elements[element].Node2.Index + 1;
            }

            int restrainedNodeCount = _solvedModel.RestrainedNodes.Count;
            // 1-based node numbers of the restrained nodes. It is written as a profile below and
            // passed to `GetAsterReactions`.
            int[] restrainedNodes = new int[restrainedNodeCount];
            for (int index = 0; index < restrainedNodeCount; index++)
            {
                restrainedNodes[index] = _solvedModel.RestrainedNodes[index].Index + 1;
            }

            int restraintCount = _solvedModel.Restraints.Count;
            // One entry per restraint rather than per node, so a node carrying two restraints
            // appears twice here.
            int[] restraintNodes = new int[restraintCount];
            for (int index = 0; index < restraintCount; index++)
            {
                restraintNodes[index] = _solvedModel.Restraints[index].Node.Index + 1;
            }

            string meshFile = Path.ChangeExtension(_studyFile, AccountCandidateMessage.HiddenString(608));
            if (File.Exists(meshFile))
            {
                // Attributes are reset first because `File.Delete` throws on a read-only file.
                File.SetAttributes(meshFile, FileAttributes.Normal);
                File.Delete(meshFile);
            }
            // _medFile is filled here and later receives the node group and every result field of
            // every step.
            CreateMEDFile(meshFile, ref _medFile, nodeCount, names, coords,
                restraintCount, restraintNodes, elementCount, connectivity);
            // The profile is stored under the same `HiddenString(648)` name that the
            // `GetAsterReactions` branch uses as its group name. Those fields therefore rely on
            // this call having run first.
            WriteProfile(_medFile, AccountCandidateMessage.HiddenString(648),
                restrainedNodeCount, restrainedNodes);

            // These hold the mesh read back from the first result file. Later result files reuse
            // the arrays without reading again.
            int resultNodeCount = 0;
            int spareCount = 0;
            int resultElementCount = 0;
            StringBuilder meshName = new StringBuilder(65);
            byte[] elementNames = null;

            for (int resultIndex = 0; resultIndex < _commandFileCount; resultIndex++)
            {
                IntPtr handle = IntPtr.Zero;
                // The result file path comes from `_workingDirectory` and `resultIndex`. The same
                // format string is used to delete the file at the end of the iteration.
                OpenMED(string.Format(AccountCandidateMessage.HiddenString(676),
                    _workingDirectory, resultIndex), ref handle);

                if (resultIndex == 0)
                {
                    // After this block, `connectivity` holds the result file's own element
                    // connectivity rather than the one built from `_solvedModel`, and that array
                    // is what `GetAsterForces` receives.
                    ReadMeshInfo(handle, meshName, ref resultNodeCount, ref spareCount, ref resultElementCount);
                    names = new byte[resultNodeCount * MedNameSize];
                    coords = new double[3 * resultNodeCount];
                    ReadMeshNodes(handle, meshName.ToString(), resultNodeCount, names, coords);
                    elementNames = new byte[resultElementCount * MedNameSize];
                    connectivity = new int[2 * resultElementCount];
                    ReadMeshEntities(handle, meshName.ToString(), 2, resultElementCount, elementNames, connectivity);
                }

                // springForces holds one row per _linkSprings entry, per step, with six components.
                // It is filled only while the element-force field is read and used by reaction and
                // restraint-force fields read after it, so the field order in the file matters.
                int springCount = _linkSprings.Count;
                double[,,] springForces = null;
                // The reader numbers fields from 1, hence `fieldIndex + 1` below.
                int fieldCount = ReadNumberOfFields(handle);
                StringBuilder fieldBuilder = new StringBuilder(65);

                for (int fieldIndex = 0; fieldIndex < fieldCount; fieldIndex++)
                {
                    ReadFieldName(handle, fieldIndex + 1, fieldBuilder);
                    string fieldName = fieldBuilder.ToString();
                    string resultName = fieldName;
                    // The type tag is everything after the first eight characters. Characters 4 to
                    // 7 carry the load case number padded with underscores.
                    string fieldType = fieldName.Substring(8);
                    // This tag is routed through the same branch as `HiddenString(620)`. Its
                    // output name is cut to the first 12 characters of the field name, so a
                    // 20-character field name is written under its first 12.
                    if (fieldType == AccountCandidateMessage.HiddenString(680))
                    {
                        fieldType = AccountCandidateMessage.HiddenString(620);
                        resultName = fieldName.Remove(12);
                    }

                    // Names whose first five or four characters match these markers are not tied
                    // to one load case. For them `loadCase` stays null and `isStatic` stays true.
                    bool isCombinedResult = fieldName.Substring(0, 5) == AccountCandidateMessage.HiddenString(684);
                    bool isMergedResult = fieldName.Substring(0, 4) == AccountCandidateMessage.HiddenString(604);
                    LoadCase loadCase = null;
                    bool isStatic = true;
                    // Scratch buffer for reordering six components. In-place swapping would
                    // overwrite a source value before it is read.
                    double[] swap = new double[6];

                    if (!isCombinedResult && !isMergedResult)
                    {
                        // For example, characters 4 to 7 reading "12__" trim to "12" and look up
                        // case 12.
                        int caseNumber = int.Parse(fieldName.Substring(4, 4).TrimEnd(new char[] { '_' }));
                        loadCase = _solvedModel.FindLoadCase(caseNumber);
                        // `isStatic` selects the signs applied below and whether link forces
                        // combine as signed sums or as sums of absolute values.
                        isStatic = loadCase is StaticCase;
                    }

                    int stepCount = 0;
                    ReadFieldNumberOfSteps(handle, fieldName, ref stepCount);

                    // Envelopes are built only for single-case fields with more than one step. The
                    // envelope is written as an extra step after the last one.
                    bool envelope = !isCombinedResult && !isMergedResult && stepCount > 1;
                    bool resultantEnvelope = false;
                    // The resultant form applies only to the `HiddenString(628)` branch, and only
                    // when the case is a `THFCase` with `ResultantMoment` set.
                    if (envelope && fieldType == AccountCandidateMessage.HiddenString(628))
                    {
                        THFCase thfCase = loadCase as THFCase;
                        resultantEnvelope = thfCase != null && thfCase.ResultantMoment;
                    }

                    int entityCount = 0;
                    // Every branch writes six components. `entries` counts value blocks per
                    // entity, and `typeCode` is passed straight to `WriteFieldValues`.
                    int componentCount = 6;
                    int entries = 1;
                    int typeCode = 0;
                    string componentNames = null;
                    string groupName = null;
                    // Six blank name slots of `MedNameSize` each, passed alongside the component
                    // names.
                    string blankNames = new string(' ', componentCount * MedNameSize);

                    if (fieldType == AccountCandidateMessage.HiddenString(616) ||
                        fieldType == AccountCandidateMessage.HiddenString(620))
                    {
                        // The entity count is taken from `_solvedModel`'s node count, not from
                        // `resultNodeCount` read from the file.
                        entityCount = nodeCount;
                        componentNames = string.Concat(new string[] {
                            AccountCandidateMessage.HiddenString(12).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(MedNameSize).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(20).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(688).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(692).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(696).PadRight(MedNameSize) });
                        groupName = "";
                    }
                    else if (fieldType == AccountCandidateMessage.HiddenString(624))
                    {
                        // Only restrained nodes carry values here, matching the profile written
                        // earlier under the same group name.
                        entityCount = restrainedNodeCount;
                        componentNames = string.Concat(new string[] {
                            AccountCandidateMessage.HiddenString(36).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(40).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(44).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(48).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(52).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(56).PadRight(MedNameSize) });
                        groupName = AccountCandidateMessage.HiddenString(648);
                    }
                    else if (fieldType == AccountCandidateMessage.HiddenString(628))
                    {
                        entityCount = elementCount;
                        // Two ends per element give 12 values per element. With 10 elements,
                        // `size` is 6 * 2 * 10 = 120.
                        entries = 2;
                        typeCode = 2;
                        componentNames = string.Concat(new string[] {
                            AccountCandidateMessage.HiddenString(700).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(704).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(708).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(48).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(52).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(712).PadRight(MedNameSize) });
                        groupName = "";
                        // This is the only place `springForces` is allocated, and only when links
                        // exist. It is sized by this field's step count.
                        if (springCount != 0)
                            springForces = new double[springCount, stepCount, 6];
                    }
                    else if (fieldType == AccountCandidateMessage.HiddenString(632))
                    {
                        entityCount = restraintCount;
                        entries = 1;
                        typeCode = 1;
                        componentNames = string.Concat(new string[] {
                            AccountCandidateMessage.HiddenString(700).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(704).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(716).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(48).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(52).PadRight(MedNameSize),
                            AccountCandidateMessage.HiddenString(56).PadRight(MedNameSize) });
                        groupName = "";
                    }

                    int size = componentCount * entries * entityCount;
                    double[] values = new double[size];
                    double[] envelopeValues = null;
                    // The envelope starts at zero, so the first step's absolute values always
                    // replace it.
                    if (envelope)
                    {
                        envelopeValues = new double[size];
                        for (int index = 0; index < size; index++)
                            envelopeValues[index] = 0d;
                    }

                    // Steps are 1-based for both reader and writer, hence `step + 1`.
                    for (int step = 0; step < stepCount; step++)
                    {
                        double stepValue = 0d;

                        if (fieldType == AccountCandidateMessage.HiddenString(616) ||
                            fieldType == AccountCandidateMessage.HiddenString(620))
                        {
                            GetAsterDisplacements(handle, fieldName, loadCase, step + 1, ref stepValue, ref values);
                        }
                        else if (fieldType == AccountCandidateMessage.HiddenString(624))
                        {
                            GetAsterReactions(handle, fieldName, restrainedNodes, loadCase, step + 1, ref stepValue, ref values);
                            // Each link's row, at its restrained node's position times 6, is
                            // overwritten with the same step's forces saved from the
                            // `GetAsterForces` branch. Those forces are rotated from link axes
                            // into global axes as f1·X + f2·Y + f3·Z, with the first and last
                            // three components handled separately.
                            for (int spring = 0; spring < springCount; spring++)
                            {
                                StructLink link = _linkSprings.ElementAt(spring).Key;
                                int offset = _solvedModel.RestrainedNodes.IndexOf(((Restraint)link).Node) * 6;
                                Vector3D axisX = link.X;
                                Vector3D axisY = link.Y;
                                Vector3D axisZ = link.Z;
                                for (int part = 0; part < 2; part++)
                                {
                                    int first = part * 3;
                                    double f1 = springForces[spring, step, first];
                                    double f2 = springForces[spring, step, first + 1];
                                    double f3 = springForces[spring, step, first + 2];
                                    // With f = (10, 0, 0) and link X axis (0, 1, 0), the row
                                    // becomes (0, 10, 0). The non-static branch adds absolute
                                    // values of each term, so every result is non-negative.
                                    if (isStatic)
                                    {
                                        values[offset + first] = f1 * axisX.X + f2 * axisY.X + f3 * axisZ.X;
                                        values[offset + first + 1] = f1 * axisX.Y + f2 * axisY.Y + f3 * axisZ.Y;
                                        values[offset + first + 2] = f1 * axisX.Z + f2 * axisY.Z + f3 * axisZ.Z;
                                    }
                                    else
                                    {
                                        values[offset + first] = Math.Abs(f1 * axisX.X) + Math.Abs(f2 * axisY.X) + Math.Abs(f3 * axisZ.X);
                                        values[offset + first + 1] = Math.Abs(f1 * axisX.Y) + Math.Abs(f2 * axisY.Y) + Math.Abs(f3 * axisZ.Y);
                                        values[offset + first + 2] = Math.Abs(f1 * axisX.Z) + Math.Abs(f2 * axisY.Z) + Math.Abs(f3 * axisZ.Z);
                                    }
                                }
                            }
                        }
                        else if (fieldType == AccountCandidateMessage.HiddenString(628))
                        {
                            GetAsterForces(handle, fieldName, connectivity, loadCase, step + 1, ref stepValue, ref values);
                            // In each triple of six values, the first and third components swap,
                            // and the new first takes `axialSign`. On the second end every value
                            // is also negated when static.
                            double axialSign = isStatic ? -1 : 1;
                            for (int element = 0; element < elementCount; element++)
                            {
                                for (int end = 0; end < 2; end++)
                                {
                                    int offset = element * 12 + end * 6;
                                    // Static example: end 0 (a, b, c, d, e, f) becomes (-c, b, a,
                                    // -f, e, d), and end 1 becomes (c, -b, -a, f, -e, -d).
                                    // Non-static gives (c, b, a, f, e, d) on both ends.
                                    double endSign = (end == 1 & isStatic) ? -1 : 1;
                                    for (int component = 0; component < 6; component++)
                                    {
                                        double value;
                                        if (component == 0 || component == 3)
                                            value = axialSign * values[offset + component + 2];
                                        else if (component == 1 || component == 4)
                                            value = values[offset + component];
                                        else
                                            value = values[offset + component - 2];
                                        swap[component] = endSign * value;
                                    }
                                    for (int component = 0; component < 6; component++)
                                        values[offset + component] = swap[component];
                                }
                            }
                            // Links save the first end's six values of their element after
                            // reordering. The reaction and restraint branches of later fields then
                            // reuse them for this step.
                            for (int spring = 0; spring < springCount; spring++)
                            {
                                int offset = ((Element)_linkSprings.ElementAt(spring).Value).Index * 12;
                                for (int component = 0; component < 6; component++)
                                    springForces[spring, step, component] = values[offset + component];
                            }
                        }
                        else if (fieldType == AccountCandidateMessage.HiddenString(632))
                        {
                            GetAsterRestraintForces(handle, fieldName, step + 1, ref stepValue, ref values);
                            // Only `AxialRestraint` rows get the same triple swap with `sign` on
                            // components 0 and 3. There is no end sign, since restraints have one
                            // block each.
                            double sign = isStatic ? -1 : 1;
                            for (int restraint = 0; restraint < restraintCount; restraint++)
                            {
                                if (!(_solvedModel.Restraints[restraint] is AxialRestraint))
                                    continue;
                                int offset = restraint * 6;
                                for (int component = 0; component < 6; component++)
                                {
                                    double value;
                                    if (component == 0 || component == 3)
                                        value = sign * values[offset + component + 2];
                                    else if (component == 1 || component == 4)
                                        value = values[offset + component];
                                    else
                                        value = values[offset + component - 2];
                                    swap[component] = value;
                                }
                                for (int component = 0; component < 6; component++)
                                    values[offset + component] = swap[component];
                            }
                            for (int spring = 0; spring < springCount; spring++)
                            {
                                // Here the row offset is the restraint's own `Index` times 6, and
                                // the saved link forces are written with `sign` but without axis
                                // rotation.
                                int offset = ((Restraint)_linkSprings.ElementAt(spring).Key).Index * 6;
                                for (int component = 0; component < 6; component++)
                                    values[offset + component] = sign * springForces[spring, step, component];
                            }
                        }

                        if (envelope)
                        {
                            // For each element end, the first three components keep their largest
                            // absolute values one by one. The last three are replaced together
                            // only when their sum of squares exceeds the stored one.
                            if (resultantEnvelope)
                            {
                                int index = 0;
                                for (int element = 0; element < elementCount; element++)
                                {
                                    for (int end = 0; end < 2; end++)
                                    {
                                        for (int component = 0; component < 3; component++)
                                        {
                                            if (Math.Abs(values[index]) > envelopeValues[index])
                                                envelopeValues[index] = Math.Abs(values[index]);
                                            index++;
                                        }
                                        // Example: stored (3, 4, 0) gives 25 and current (0, 0, 6)
                                        // gives 36, so the stored triple becomes (0, 0, 6).
                                        double current = Math.Pow(values[index], 2d) +
                                            Math.Pow(values[index + 1], 2d) +
                                            Math.Pow(values[index + 2], 2d);
                                        double stored = Math.Pow(envelopeValues[index], 2d) +
                                            Math.Pow(envelopeValues[index + 1], 2d) +
                                            Math.Pow(envelopeValues[index + 2], 2d);
                                        if (current > stored)
                                        {
                                            for (int component = 0; component < 3; component++)
                                                envelopeValues[index + component] = Math.Abs(values[index + component]);
                                        }
                                        index += 3;
                                    }
                                }
                            }
                            else
                            {
                                for (int index = 0; index < size; index++)
                                {
                                    if (Math.Abs(values[index]) > envelopeValues[index])
                                        envelopeValues[index] = Math.Abs(values[index]);
                                }
                            }
                        }

                        // Each step is written with the step value returned by the reader for that
                        // step.
                        WriteFieldValues(_medFile, resultName, typeCode, entityCount, componentCount,
                            componentNames, blankNames, groupName, step + 1, stepValue, values);
                    }

                    if (envelope)
                    {
                        // The envelope goes out as step `stepCount + 1` with a step value of zero.
                        WriteFieldValues(_medFile, resultName, typeCode, entityCount, componentCount,
                            componentNames, blankNames, groupName, stepCount + 1, 0d, envelopeValues);
                    }
                }

                // The handle is closed before the file is deleted. Each per-run result file is
                // removed once its fields are copied.
                CloseMED(handle);
                File.Delete(string.Format(AccountCandidateMessage.HiddenString(676),
                    _workingDirectory, resultIndex));
            }
        }
    }
}
