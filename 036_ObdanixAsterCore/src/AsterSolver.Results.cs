/*
 * Turns solver output into report text and result arrays. The first method writes a link's local
 * forces and node forces to a report and, for clamped links in cases whose Equation is '2', checks
 * the clamp and returns its ratio. OpenResults opens the results file into _medFile, fills _times
 * and keeps the model load cases whose numbers occur in the field names. The getters then build
 * field names from a case number and a per-result suffix and read through _medFile, so they must
 * run between OpenResults and CloseResults. CloseResults uses _isResultsOpen to close the file at
 * most once.
 */
using System;
using System.Collections.Generic; // Lists
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Obdanix.MetaPiping.Core;
using System.Windows.Media.Media3D;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region Private Data Members

        /// <summary>
        /// Upper length of field names read from the results file.
        /// </summary>
        const int MedStringMaxLength = 64;
        /// <summary>
        /// Capacity of the StringBuilder that ReadFieldName fills, one character more than
        /// MedStringMaxLength.
        /// </summary>
        const int MedStringMaxLength1 = MedStringMaxLength + 1;

        #endregion

        /// <summary>
        ///  Build Case results
        /// </summary>
        /// <param name="linkOutput"></param>
        /// <param name="ccase"></param>
        /// <param name="nl"></param>
        /// <param name="localForces"></param>
        /// <param name="linkNodeForces"></param>
        /// <param name="maxClampRatio"></param>
        /// <param name="maxClampNode"></param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteLinkCaseLoadsetResults(TextReport linkOutput, CombiCase ccase, NodeLink nl, double[] localForces, double[,] linkNodeForces,
                                                            out double maxClampRatio, out Node maxClampNode)
        {
            // These defaults are what the caller gets when there is no clamp or the case is
            // skipped further down: a ratio of 0 and no node.
            maxClampRatio = 0.0;
            maxClampNode = null;

            string stressType = ModelHelper.getLinkedStudyNameByStudyID(nl.StudyID);
            linkOutput.WriteLine();
            // Seven lines follow this check: five header lines after the blank line, plus the one
            // row of six force and moment cells.
            linkOutput.CheckLeftLines(7);
            linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(552) + nl.ExternalNode.Name + Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(464) + stressType);
            linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(556));
            linkOutput.WriteLine();
            linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(560));
            linkOutput.WriteLine();
            linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(564));

            // localForces holds six values: indices 0 to 2 are formatted as forces and 3 to 5 as
            // moments.
            for (int i = 0; i < 3; i++)
            {
                linkOutput.AddCell(localForces[i], UNIT.Force, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(356));
            }
            for (int i = 3; i < 6; i++)
            {
                linkOutput.AddCell(localForces[i], UNIT.Moment, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(356));
            }
            linkOutput.WriteCells();
            linkOutput.WriteLine();

            // Three heading lines plus one row per link node, so the node table is checked as one
            // block.
            linkOutput.CheckLeftLines(3 + nl.NodeList.Count);
            linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(568));
            linkOutput.WriteLine();
            linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(572));

            // Row H of linkNodeForces belongs to nl.NodeList[H], with the same six columns as
            // localForces: three forces, then three moments.
            for (int H = 0; H < nl.NodeList.Count; H++)
            {
                linkOutput.AddCell(nl.NodeList[H].Name, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(496));
                for (int mis = 0; mis < 3; mis++)
                {
                    linkOutput.AddCell(linkNodeForces[H, mis], UNIT.Force, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(356));
                }
                for (int mis = 3; mis < 6; mis++)
                {
                    linkOutput.AddCell(linkNodeForces[H, mis], UNIT.Moment, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(356));
                }
                linkOutput.WriteCells();
            }

            // The clamp check runs only for links that have a clamp and for cases whose Equation
            // is '2'. Other calls return after the tables with the defaults set above.
            if (nl.Clamp == null || ccase.Equation != '2')
                return;

            // dl1 is the unit direction from the first link node to the external node.
            Vector3D dl1 = nl.ExternalNode.Coor - nl.NodeList[0].Coor;
            dl1.Normalize();

            Vector3D dl3;
            // The direction of the pipe at the external node comes from its first element. For a
            // bend it is the end direction of whichever bend node the external node is, and for
            // other elements it is the element's DL.
            Bend bend = nl.ExternalNode.Elements[0] as Bend;
            if (bend != null)
            {
                if (ReferenceEquals(nl.ExternalNode, bend.Node1))
                    dl3 = bend.DL1;
                else
                    dl3 = bend.DL2;
            }
            else
            {
                dl3 = nl.ExternalNode.Elements[0].DL;
            }

            // dl2 is perpendicular to both the link direction and the pipe direction. Because dl2
            // is a unit vector perpendicular to the unit vector dl1, dl4 = dl2 x dl1 is already of
            // unit length and completes a right-handed frame (dl1, dl2, dl4).
            Vector3D dl2 = Vector3D.CrossProduct(dl1, dl3);
            dl2.Normalize();
            Vector3D dl4 = Vector3D.CrossProduct(dl2, dl1);

            // Only the first link node's three force components are used. Each component acts
            // along the matching nl.LocalAxes vector and is projected onto the frame. For example,
            // forces (10, 0, 0) with LocalAxes[0] equal to dl1 give lx = 10, ly = 0, lz = 0.
            double lx = linkNodeForces[0, 0] * Vector3D.DotProduct(nl.LocalAxes[0], dl1) + linkNodeForces[0, 1] * Vector3D.DotProduct(nl.LocalAxes[1], dl1) + linkNodeForces[0, 2] * Vector3D.DotProduct(nl.LocalAxes[2], dl1);
            double ly = linkNodeForces[0, 0] * Vector3D.DotProduct(nl.LocalAxes[0], dl2) + linkNodeForces[0, 1] * Vector3D.DotProduct(nl.LocalAxes[1], dl2) + linkNodeForces[0, 2] * Vector3D.DotProduct(nl.LocalAxes[2], dl2);
            double lz = linkNodeForces[0, 0] * Vector3D.DotProduct(nl.LocalAxes[0], dl4) + linkNodeForces[0, 1] * Vector3D.DotProduct(nl.LocalAxes[1], dl4) + linkNodeForces[0, 2] * Vector3D.DotProduct(nl.LocalAxes[2], dl4);

            linkOutput.WriteLine();
            // Seven lines follow: the clamp-type line, two blanks, the three components and the
            // ratio.
            linkOutput.CheckLeftLines(7);

            double clampRatio;
            // A fixed clamp is checked with all three components and the link's static friction. A
            // guided clamp is checked with lx, ly and the case level, so lz is printed but not
            // used in that check.
            if (nl.Clamp.IsFixedClamp())
            {
                clampRatio = nl.Clamp.CheckFixedClamp(lx, ly, lz, nl.StaticFriction);
                linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(576));
            }
            else
            {
                clampRatio = nl.Clamp.CheckGuidedClamp(lx, ly, ccase.Level);
                linkOutput.WriteLine(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(580));
            }

            linkOutput.WriteLine();
            linkOutput.WriteLine(string.Format(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(584), lx));
            linkOutput.WriteLine(string.Format(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(588), ly));
            linkOutput.WriteLine(string.Format(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(592), lz));
            linkOutput.WriteLine();
            linkOutput.WriteLine(string.Format(Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(596), clampRatio));

            // maxClampRatio starts at 0, so only a positive ratio is reported, together with the
            // first link node.
            if (clampRatio > maxClampRatio)
            {
                maxClampRatio = clampRatio;
                maxClampNode = nl.NodeList[0];
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OpenResults(string medfile)
        {
            // The flag is set before the file is opened so that CloseResults will close the handle
            // later.
            _isResultsOpen = true;
            OpenMED(medfile, ref _medFile);

            // Both lists are replaced on every call, so results from a file opened earlier are
            // discarded.
            _loadCases = new List<LoadCase>();
            _times = new List<double>();
            HashSet<int> presentAttendance = new HashSet<int>();

            // Get dictionnary of fields/steps
            int numberOfFields = ReadNumberOfFields(_medFile);
            StringBuilder name = new StringBuilder(MedStringMaxLength1);

            // Field indices in the file start at 1, so the loop counter is offset by one.
            for (int fieldCount = 0; fieldCount < numberOfFields; fieldCount++)
            {
                ReadFieldName(_medFile, fieldCount + 1, name);
                string fieldName = name.ToString();

                // One field holds no case results. Only the time of each of its steps is
                // collected, in step order, into _times.
                if (fieldName == Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(600))
                {
                    int steps = 0;
                    ReadFieldNumberOfSteps(_medFile, fieldName, ref steps);
                    double time = 0.0;
                    for (int step = 0; step < steps; step++)
                    {
                        ReadFieldStepTime(_medFile, fieldName, step + 1, ref time);
                        _times.Add(time);
                    }
                    continue;
                }

                // Fields that start with this four-character prefix carry no case number and are
                // skipped.
                if (fieldName.Substring(0, 4) == Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(604))
                    continue;

                // Characters 4 to 7 hold the case number, padded on the right with '_'. For
                // example "12__" is trimmed to "12" and parsed as 12. A name shorter than eight
                // characters, or a number part that is not an integer, makes this line throw.
                int filterCase = Int32.Parse(fieldName.Substring(4, 4).TrimEnd(new char[1] { '_' }));
                // Each case is counted once even if it has several fields, because a HashSet
                // ignores duplicates.
                presentAttendance.Add(filterCase);
            }

            // Now that we have all the used cases, we can keep their load cases
            foreach (LoadCase loadCase in _solvedModel.GetAllLoadCases())
            {
                if (presentAttendance.Contains(loadCase.Number))
                    _loadCases.Add(loadCase);
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OpenResults()
        {
            // The results file is the study file with its extension changed. This overload always
            // reports success, and any failure shows up as an exception from the call.
            OpenResults(Path.ChangeExtension(_studyFile, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(608)));
            return true;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CloseResults()
        {
            // Because of the flag, calling this twice, or before any file was opened, does
            // nothing.
            if (_isResultsOpen)
            {
                CloseMED(_medFile);
                _isResultsOpen = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetNumberOfLoadsets(int caseNumber, ResultType type)
        {
            string fieldNameSuffix = caseNumber.ToString();

            // Case numbers are padded with '_' to four characters, the same layout that
            // OpenResults parses back. For example case 7 gives "7___". A number with more than
            // four digits gives a negative padding length, and the string constructor then throws.
            string fieldName = Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(612) + fieldNameSuffix + new string('_', 4 - fieldNameSuffix.Length);

            int loadsets = 0;

            // Each result type maps to its own field-name suffix. A type with no field returns 0
            // without touching the file.
            switch (type)
            {
                case ResultType.Displacements:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(616);
                    break;
                case ResultType.Accelerations:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(620);
                    break;
                case ResultType.Reactions:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(624);
                    break;
                case ResultType.Forces:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(628);
                    break;
                case ResultType.RestraintForces:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(632);
                    break;
                case ResultType.Sif:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(636);
                    break;
                case ResultType.Plastic:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(640);
                    break;
                case ResultType.TemperatureChange:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(644);
                    break;
                default:
                    return 0;
            }

            // A negative status means the field could not be read, and the method returns 0
            // instead of a count.
            if (ReadFieldNumberOfSteps(_medFile, fieldName, ref loadsets) >= 0)
                return loadsets;

            return 0;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<double> GetTimeSteps(int caseNumber, ResultType type)
        {
            string fieldNameSuffix = caseNumber.ToString();

            string fieldName = Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(612) + fieldNameSuffix + new string('_', 4 - fieldNameSuffix.Length);

            int steps = 0;
            double time = 0;

            // The same case-to-suffix mapping as GetNumberOfLoadsets. Here an unlisted type leaves
            // the name without a suffix instead of returning early.
            switch (type)
            {
                case ResultType.Plastic:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(640);
                    break;
                case ResultType.TemperatureChange:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(644);
                    break;
                case ResultType.Displacements:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(616);
                    break;
                case ResultType.Accelerations:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(620);
                    break;
                case ResultType.Reactions:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(624);
                    break;
                case ResultType.Forces:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(628);
                    break;
                case ResultType.RestraintForces:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(632);
                    break;
                case ResultType.Sif:
                    fieldName += Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(636);
                    break;
            }

            List<double> timeSteps = new List<double>();
            // If the field cannot be read, the list stays empty. Otherwise one time per step index
            // read is added, in order.
            if (ReadFieldNumberOfSteps(_medFile, fieldName, ref steps) >= 0)
            {
                for (int counter = 1; counter < steps; counter++)
                {
                    ReadFieldStepTime(_medFile, fieldName, counter, ref time);
                    timeSteps.Add(time);
                }
            }
            return timeSteps;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetDisplacements(int caseNumber, int loadset, ref double[] displacements)
        {
            // Each getter passes its field suffix, an integer selector and an optional extra name
            // to ReadField. It also passes the number of entities the array covers: nodes here,
            // restrained nodes for reactions, elements for forces and restraints for restraint
            // forces.
            ReadField(caseNumber, loadset, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(616), 0, "", _solvedModel.Nodes.Count, ref displacements);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetAccelerations(int caseNumber, int loadset, ref double[] accelerations)
        {
            ReadField(caseNumber, loadset, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(620), 0, "", _solvedModel.Nodes.Count, ref accelerations);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetReactions(int caseNumber, int loadset, ref double[] reactions)
        {
            ReadField(caseNumber, loadset, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(624), 0, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(648), _solvedModel.RestrainedNodes.Count, ref reactions);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetForces(int caseNumber, int loadset, ref double[] forces)
        {
            ReadField(caseNumber, loadset, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(628), 2, "", _solvedModel.Elements.Count, ref forces);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetRestraintForces(int caseNumber, int loadset, ref double[] forces)
        {
            ReadField(caseNumber, loadset, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(632), 1, "", _solvedModel.Restraints.Count, ref forces);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetModeShape(int mode, ref double[] modeShape)
        {
            // Mode shapes come from the same field whose step times OpenResults collects into
            // _times.
            String name = Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(600);
            int nodeCount = 0;
            double modeNumber = 0;

            // The shape is read only if the field is present. Otherwise modeShape is left as the
            // caller passed it.
            if (HasField(name, nodeCount, _solvedModel.Nodes.Count))
            {
                // Modes are counted from 0 by the caller and from 1 in the file. modeNumber
                // receives a value from the call that is then discarded.
                WriteToken(_medFile, name, nodeCount, "", mode + 1, ref modeNumber, modeShape);
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> GetStressIDList(int caseNumber)
        {
            // The component names of the field with this suffix serve as the stress identifiers
            // for the case.
            return ReadComponentNames(caseNumber, Obdanix.Aster.Core.Messages.AccountCandidateMessage.HiddenString(636));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<UNIT> GetStressUnitList(int caseNumber)
        {
            InterpreterTokenMap ruleMap = new InterpreterTokenMap();
            ruleMap.caseNumber = caseNumber;
            // For a positive case number, the matching load case must have been kept by
            // OpenResults. If not, Find returns null and reading Equation throws. Case 0 uses '*'
            // and negative numbers use '#'.
            char equation = ruleMap.caseNumber > 0 ? _loadCases.Find(new Predicate<LoadCase>(ruleMap.RestartToken)).Equation : ruleMap.caseNumber == 0 ? '*' : '#';

            // The calculation code of the solved model decides the units from the equation
            // character alone.
            return _solvedModel.CalculationCode.GetStressUnitList(equation);
        }
    }
}
