/*
 * Helpers for the solver that give level display names, set up node link parameters, turn paths
 * into platform-specific strings and show collected warnings. The Warnings list is shared:
 * InitializeLink adds link error descriptions to it, and ShowWarnings binds it to a dialog list.
 */
using Obdanix.MetaPiping.Core;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, System.IDisposable, IAnchorSolution, IJointSolution
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLevelName(RLevel level)
        {
            // An empty level name is replaced by a stored message string.
            return level.Name != "" ? level.Name : Messages.AccountCandidateMessage.HiddenString(1808);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitializeLink(NodeLink link, Model model = null)
        {
            // The model is looked up by the link's StudyID only when RateConnection returns false
            // and no model was passed in.
            if (!RateConnection() && model == null)
                model = ModelHelper.getLinkedModelByStudyID(link.StudyID);
            int result = link.InitializeLinkParameters(model);
            // Zero means success, and any other value is an error code.
            if (result == 0)
                return true;
            if (RateConnection())
            {
                RateConnection();
            }
            else
            {
                // When RegisterConnection fails, the method returns false without recording a
                // warning.
                if (!RegisterConnection())
                    return false;
                Warnings.Add(link.GetErrorDescription(result));
            }
            // Positive codes count as success, and negative codes count as failure.
            return result >= 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CallFactory(string path)
        {
            if (_isPosixSolver)
            {
                // On POSIX, "C:\data" becomes "C:/data", and then "c" plus "/data" gives "c/data"
                // inside the prefix and suffix.
                string str = path.Replace('\\', '/');
                return Messages.AccountCandidateMessage.HiddenString(3096) + str.Substring(0, 1).ToLower() + str.Substring(2) + Messages.AccountCandidateMessage.HiddenString(3100);
            }
            else
            {
                return path + Messages.AccountCandidateMessage.HiddenString(124);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWarnings(string title, string text)
        {
            // ShowDialog blocks until the monitor window is closed.
            new PostProcessingMonitor()
            {
                Title = title,
                txtExecution = 
                {
                    Text = text
                },
                btnFinish = 
                {
                    Visibility = System.Windows.Visibility.Visible
                },
                listWarnings = 
                {
                    Visibility = System.Windows.Visibility.Visible,
                    ItemsSource = (IEnumerable) Warnings
                }
            }.ShowDialog();
        }
    }
}
