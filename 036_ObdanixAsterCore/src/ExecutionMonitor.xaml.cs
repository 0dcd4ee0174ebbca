/*
 * Modal progress window that polls a folder once per second and counts files matching a pattern as
 * finished results. A Loaded handler starts the timer, and each tick updates the bar and checks
 * the watched processes. The window blocks its own closing until m_Parameter is set, which happens
 * only when every process has exited or when NewToken kills the running ones. The two paths give
 * DialogResult true or false.
 */
using System;
using System.IO;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

using Obdanix.Helper;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    /// <summary>
    /// Interaction logic for ExecutionMonitor.xaml
    /// </summary>
    public partial class ExecutionMonitor : Window
    {
        #region IUL Members

        /// <summary>
        /// Gate read by the Closing handler; while false, the user cannot close the window.
        /// </summary>
        private bool m_Parameter = false;
        private DispatcherTimer map;
        private Process[] _Reader;
        private string _Visitor;
        private int _Tag;

        #endregion

        /// <summary>
        /// Watches the solver processes: progress counts the result files in the folder up to the
        /// expected count.
        /// </summary>
        public ExecutionMonitor(Process[] processes, string folder, int expectedCount)
        {
            InitializeComponent();
            _Reader = processes;
            _Visitor = folder;
            _Tag = expectedCount;
            Loaded += InterruptToken;
            Closing += SearchToken;
        }

        #region Private Events

        void InterruptToken(object a, RoutedEventArgs b)
        {
            // The bar's range is the expected file count. WPF coerces Value into this range, so
            // surplus files leave the bar full.
            PbExecution.Maximum = (double)_Tag;

            map = new DispatcherTimer(DispatcherPriority.Normal);

            map.Interval = TimeSpan.FromSeconds(1);
            map.Tick += DestroyToken;
            map.Start();
        }

        void SearchToken(object a, System.ComponentModel.CancelEventArgs b)
        {
            if(m_Parameter)
            {
                b.Cancel = false;
            }
            else
            {
                MessageBox.Show(AccountCandidateMessage.HiddenString(3452));

                b.Cancel = true;
            }
        }

        void DestroyToken(object a, EventArgs b)
        {
            // The bar is updated before the exit check, so it also moves on the final tick.
            string[] _File = Directory.GetFiles(this._Visitor, AccountCandidateMessage.HiddenString(2944));

            PbExecution.Value = (double)_File.Length;

            // Any process still running ends this tick early. An empty process array lets the
            // first tick close the window with success.
            for (int i = 0; i < this._Reader.Length; i++)
            {
                if (_Reader[i].HasExited == false)
                {
                    return;
                }
            }

            // The timer is stopped and the gate is set before Close, so the Closing handler lets
            // the window go and no further tick runs.
            map.Stop();
            m_Parameter = true;

            DialogResult = true;
            Close();
        }

        void NewToken(object a, RoutedEventArgs b)
        {
            // Stopping the timer first keeps a tick from closing the window with a true result
            // during the kill loop.
            map.Stop();

            for(int i=0; i<this._Reader.Length; i++)
            {
                if (!_Reader[i].HasExited)
                {
                    _Reader[i].Kill();
                    // Child processes matching a looked-up name are also ended, using the parent's
                    // process id.
                    ProcessUtils.KillChildProcessByName(_Reader[i].Id, AccountCandidateMessage.HiddenString(3456));
                }
            }

            m_Parameter = true;

            DialogResult = false;
            Close();
        }

        #endregion

        /// <summary>
        /// Always returns true and reads no state.
        /// </summary>
        internal static bool RestartConnection()
        {
            return true;
        }

        /// <summary>
        /// Always returns false and reads no state.
        /// </summary>
        internal static bool StartConnection()
        {
            return false;
        }
    }
}
