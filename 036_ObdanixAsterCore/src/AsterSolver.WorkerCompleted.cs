/*
 * Builds an end-of-run summary once a background worker completes and hands it to the UI thread.
 * FillPrototype runs as a RunWorkerCompleted handler, reads the worst-ratio results held on this
 * connector (stress, joint, anchor, clamp, fatigue and creep), and puts that summary at the front
 * of the shared bc.Warnings list. All UI work goes through monDispatcher.BeginInvoke, so the
 * handler does not block on the UI.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using Obdanix.Helper;
using Obdanix.Aster.Core.Properties;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {

        #region Delegates

        /// <summary>
        /// Delegate shapes for queued UI calls: no argument, one progress string, or a list of
        /// warning lines.
        /// </summary>
        private delegate void ServerCandidateProperty();
        private delegate void Struct(string step);
        private delegate void ModelCandidateMessage(List<string> warnings);

        #endregion

        #region WriterMapperConnector ( Class )
        private sealed partial class WriterMapperConnector
        {
            #region [X] Methods

            internal void FillPrototype(Object o, RunWorkerCompletedEventArgs ea)
            {
                // Stops here when this message-table check fails, so nothing is added to the
                // warnings and the UI is not touched.
                if (!Messages.AccountCandidateMessage.WritePrototype(264))
                {
                    return;
                }

                List<string> summary = new List<string>();
                summary.Add(Messages.AccountCandidateMessage.HiddenString(3504));

                // Each result line appears only when its case or element was recorded, and it
                // takes its names from the element or node stored alongside that case.
                if (maxStressCase != null)
                {
                    summary.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(3508), maxStressRatio, maxStressElem.Node1.Name, maxStressElem.Node2.Name, maxStressCase.Number, maxStressCase.Title));
                }

                if (maxJointCase != null)
                {
                    summary.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(3512), maxJointRatio, maxJointElem.Node1.Name, maxJointElem.Node2.Name, maxJointCase.Number, maxJointCase.Title));
                }

                if (maxAnchorCase != null)
                {
                    summary.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(3516), maxAnchorRatio, maxAnchorNode.Name, maxAnchorCase.Number, maxAnchorCase.Title));
                }

                if (maxClampCase != null)
                {
                    summary.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(3520), maxClampRatio, maxClampNode.Name, maxClampCase.Number, maxClampCase.Title));
                }

                // Fatigue and creep lines carry no load case, only the ratio and the two node
                // names of the element.
                if (maxFatigueElem != null)
                {
                    summary.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(3524), maxFatigueRatio, maxFatigueElem.Node1.Name, maxFatigueElem.Node2.Name));
                }

                if (maxCreepElem != null)
                {
                    summary.Add(string.Format(Messages.AccountCandidateMessage.HiddenString(3528), maxCreepRatio, maxCreepElem.Node1.Name, maxCreepElem.Node2.Name));
                }

                // The blank line separates the result block from the warning text that follows.
                summary.Add("");

                // The closing line of the summary depends on whether any warnings were already
                // collected before the summary is added.
                if (bc.Warnings.Count == 0)
                {
                    summary.Add(Messages.AccountCandidateMessage.HiddenString(3536));
                }
                else
                {
                    summary.Add(Messages.AccountCandidateMessage.HiddenString(3532));
                }

                // Walking backwards and inserting each line at index 0 keeps the summary in its
                // original order; with three lines a, b, c, inserting c, then b, then a yields a,
                // b, c ahead of the old warnings.
                for (int i = summary.Count - 1; 0 <= i; i--)
                {
                    bc.Warnings.Insert(0, summary[i]);
                }

                // When warnings are ignored, only the close call is queued and the list is never
                // shown.
                if (bc.IgnoreWarnings)
                {
                    monDispatcher.BeginInvoke(closeWarnings);
                    return;
                }

                // Both calls are queued on the same dispatcher, so the progress text is posted
                // before the warning list.
                monDispatcher.BeginInvoke(updateProgress, new object[] { Messages.AccountCandidateMessage.HiddenString(3540) });
                monDispatcher.BeginInvoke(showWarnings, new object[] { bc.Warnings });
            }

            /// <summary>
            /// Always returns true and reads no state.
            /// </summary>
            internal static bool MapConnection()
            {
                return true;
            }

            /// <summary>
            /// Always returns false and reads no state.
            /// </summary>
            internal static bool UpdateConnection()
            {
                return false;
            }

            #endregion
        }
        #endregion
    }
}
