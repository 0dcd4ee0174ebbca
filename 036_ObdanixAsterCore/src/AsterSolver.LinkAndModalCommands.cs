using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows;
using System.IO;
using System.Linq;

using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Helper;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Writes the base model section. It emits the header group, one group per active degree of
        /// freedom on linked nodes, the element command covering those groups, the material
        /// definition and the final list that names every group. The same header block opens
        /// WriteModalSet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteExternalCases
          (StreamWriter writer)
        {
            AsterCommand cmd;
            List<string> groupNames;

            int linkIndex;
            int index;
            NodeLink link = null;
            int nodeIndex;
            int dof;
            string groupName;

            // Both setup calls run before any command is written, so their output comes first in
            // writer. WriteExternalCases passes a null case, while WriteModalSet passes its StaticCase.
            WriteElementGroups(null, true, writer);
            WriteSectionCharacteristics(null, true, writer);

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1268), Messages.AccountCandidateMessage.HiddenString(856), "");
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1272));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1276), Messages.AccountCandidateMessage.HiddenString(1280));
            cmd.Add_FfieldField(
                "", Messages.AccountCandidateMessage.HiddenString(1284));
            cmd.Output(writer);

            // groupNames records every group name in creation order. The element command and the
            // later list command both walk it, so all three stay aligned only if names are added
            // exactly once, here.
            groupNames = new List<string>();
            for (linkIndex = 0; linkIndex < _solvedModel.Links.Count; linkIndex++)
            {
                // Entries that are not NodeLink are skipped, but linkIndex still advances over them.
                // Names therefore keep the link's position in the full list, not its position
                // among NodeLink entries.
                link = _solvedModel.Links[linkIndex] as NodeLink;
                if (link == null)
                    continue;

                // Each linked node contributes up to six degrees of freedom, numbered 0 to 5, and
                // only those for which IsActiveDof returns true produce a group. A link with no
                // active degrees of freedom writes nothing here and adds nothing to groupNames.
                for (nodeIndex = 0; nodeIndex < link.NodeList.Count; nodeIndex++)
                {
                    for (dof = 0; dof < 6; dof++)
                    {
                        if (!link.IsActiveDof(nodeIndex, dof))
                            continue;

                        // The group name is built from the link position in _solvedModel.Links, the
                        // node position within the link and the dof index. Link 2, node 1, dof 4
                        // gives the arguments (2, 1, 4), so each triple yields a distinct name as
                        // long as the format uses all three.
                        groupName = string.Format(Messages.AccountCandidateMessage.HiddenString(1288), linkIndex, nodeIndex, dof);
                        groupNames.Add(groupName);

                        cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1268), groupName, "");
                        cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
                        cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1292));
                        cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1276), string.Format(Messages.AccountCandidateMessage.HiddenString(1296), link.NodeList[nodeIndex].Index));

                        // Indices 0-2 select a translational direction along link.LocalAxes[dof];
                        // indices 3-5 reuse the same three axes through dof - 3, so a rotation
                        // about axis k uses the vector of translation k. LocalAxes therefore needs
                        // at least three entries.
                        if (dof < 3)
                        {
                            cmd.Add_FfieldField(
                                "",
                              string.Format(Messages.AccountCandidateMessage.HiddenString(1300),
                                link.LocalAxes[dof].X,
                                link.LocalAxes[dof].Y,
                                link.LocalAxes[dof].Z));
                        }
                        else
                        {
                            cmd.Add_FfieldField(
                                "",
                                string.Format(Messages.AccountCandidateMessage.HiddenString(1304),
                                link.LocalAxes[dof - 3].X,
                                link.LocalAxes[dof - 3].Y,
                                link.LocalAxes[dof - 3].Z));
                        }

                        cmd.Output(writer);
                    }
                }
            }

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1308), Messages.AccountCandidateMessage.HiddenString(604), "");
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1036), Messages.AccountCandidateMessage.HiddenString(868));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1040), Messages.AccountCandidateMessage.HiddenString(860));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1312), Messages.AccountCandidateMessage.HiddenString(856));
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1316));
            // Each group written above gets its own field set, and its name is used twice: once
            // wrapped in the same delimiter on both sides, and once bare.
            foreach (string name in groupNames)
            {
                cmd.Add_FfieldFieldSet();
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1320), Messages.AccountCandidateMessage.HiddenString(1324) + name + Messages.AccountCandidateMessage.HiddenString(1324));
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1328), name);
            }
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1176));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1180), Messages.AccountCandidateMessage.HiddenString(1172));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1184), Messages.AccountCandidateMessage.HiddenString(1188));
            cmd.Output(writer);

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1204), Messages.AccountCandidateMessage.HiddenString(604), "");
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1208), Messages.AccountCandidateMessage.HiddenString(604));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1212), Messages.AccountCandidateMessage.HiddenString(604));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1216), Messages.AccountCandidateMessage.HiddenString(1220));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1224), Messages.AccountCandidateMessage.HiddenString(1228));
            cmd.Output(writer);
            DefineFactory(Messages.AccountCandidateMessage.HiddenString(604), 0, writer);

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(844), "", "");
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(848));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(852), Messages.AccountCandidateMessage.HiddenString(604));
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(852), Messages.AccountCandidateMessage.HiddenString(856));
            foreach (string name in groupNames)
            {
                cmd.Add_FfieldFieldSet();
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(852), name);
            }
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(852), Messages.AccountCandidateMessage.HiddenString(860));
            // Math.Max(_beamCount, 1) makes sure at least one numbered entry is emitted, even when
            // _beamCount is zero or negative. With _beamCount = 3 the entries are numbered 0, 1 and 2.
            for (index = 0; index < Math.Max(_beamCount, 1); index++)
            {
                cmd.Add_FfieldFieldSet();
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(852), string.Format(Messages.AccountCandidateMessage.HiddenString(864), index));
            }
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(852), Messages.AccountCandidateMessage.HiddenString(868));
            cmd.Output(writer);
        }

        /// <summary>
        /// Writes the analysis section for one modal set. It emits the header group, the material
        /// or mass command, the load command, the material assignment, the definition and then the
        /// run. The cut-off frequency takes precedence: maxModes is used only when cutOffFrequency is exactly zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteModalSet
          (int setIndex, double cutOffFrequency, int maxModes, StaticCase refCase, StreamWriter writer)
        {
            AsterCommand cmd;
            string file;

            WriteElementGroups(refCase, true, writer);
            WriteSectionCharacteristics(refCase, true, writer);

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1268), Messages.AccountCandidateMessage.HiddenString(856), "");
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1272));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1276), Messages.AccountCandidateMessage.HiddenString(1280));
            cmd.Add_FfieldField(
                "", Messages.AccountCandidateMessage.HiddenString(1284));
            cmd.Output(writer);

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1332), "", "");
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1028), Messages.AccountCandidateMessage.HiddenString(1032));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1036), Messages.AccountCandidateMessage.HiddenString(868));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1040), Messages.AccountCandidateMessage.HiddenString(860));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1048), Messages.AccountCandidateMessage.HiddenString(856));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1336), Messages.AccountCandidateMessage.HiddenString(1340));
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1344));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1160), Messages.AccountCandidateMessage.HiddenString(1348));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1352), Messages.AccountCandidateMessage.HiddenString(1356));
            cmd.Add_FfieldFieldSet();
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1160), Messages.AccountCandidateMessage.HiddenString(1360));
            // The consistent or lumped choice for masses comes from _solvedModel.ConsistentMasses,
            // so the same switch governs every case written.
            if (_solvedModel.ConsistentMasses)
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1352), Messages.AccountCandidateMessage.HiddenString(1364));
            else
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1352), Messages.AccountCandidateMessage.HiddenString(1368));
            cmd.Output(writer);

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1372), Messages.AccountCandidateMessage.HiddenString(684), "");
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1376));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1184), Messages.AccountCandidateMessage.HiddenString(1380));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1384), Messages.AccountCandidateMessage.HiddenString(1388));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1392), Messages.AccountCandidateMessage.HiddenString(1396));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1400), Messages.AccountCandidateMessage.HiddenString(1404));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1036), Messages.AccountCandidateMessage.HiddenString(868));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1040), Messages.AccountCandidateMessage.HiddenString(860));
            // The same cutOffFrequency test is repeated below and must stay in step with this one. A nonzero
            // value selects the frequency keyword here and the formatted frequency there. Zero
            // selects the alternative keyword here and the integer maxModes there.
            if (cutOffFrequency != 0d)
                cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1352), Messages.AccountCandidateMessage.HiddenString(1412));
            else
                cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1352), Messages.AccountCandidateMessage.HiddenString(1408));
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1416));
            // Only an exact zero counts as no cut-off frequency, so a tiny nonzero cutOffFrequency still selects the
            // frequency band.
            if (cutOffFrequency != 0d)
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1424), string.Format(Messages.AccountCandidateMessage.HiddenString(1428), cutOffFrequency));
            else
                cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1420), maxModes.ToString());
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1432));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1436), Messages.AccountCandidateMessage.HiddenString(1172));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1440), Messages.AccountCandidateMessage.HiddenString(1144));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1444), Messages.AccountCandidateMessage.HiddenString(1144));
            cmd.Add_Ffield(Messages.AccountCandidateMessage.HiddenString(1176));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1184), Messages.AccountCandidateMessage.HiddenString(1448));
            cmd.Add_FfieldField(Messages.AccountCandidateMessage.HiddenString(1192), Messages.AccountCandidateMessage.HiddenString(972));
            cmd.Output(writer);

            cmd = new AsterCommand(Messages.AccountCandidateMessage.HiddenString(1204), Messages.AccountCandidateMessage.HiddenString(684), "");
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1208), Messages.AccountCandidateMessage.HiddenString(684));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1212), Messages.AccountCandidateMessage.HiddenString(684));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1216), Messages.AccountCandidateMessage.HiddenString(1220));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1224), Messages.AccountCandidateMessage.HiddenString(1228));
            cmd.AddField(Messages.AccountCandidateMessage.HiddenString(1040), Messages.AccountCandidateMessage.HiddenString(860));
            cmd.Output(writer);

            // DefineFactory receives setIndex here, while WriteExternalCases passes 0, which keeps the base
            // definition separate from the per-case one.
            DefineFactory(Messages.AccountCandidateMessage.HiddenString(684), setIndex, writer);

            // The output name ends in the negated setIndex. For example, setIndex = 2 appends "-2", and setIndex
            // = -1 appends "1".
            file = _solverStudyPath + Messages.AccountCandidateMessage.HiddenString(1264) + (-setIndex).ToString();
            // The run is written last, after every command it depends on has already gone to writer.
            WriteFileTrailer(file, writer);
        }
    }
}
