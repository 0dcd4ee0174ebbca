/*
 * Shows the progress of an external solver process and keeps the window open until that process
 * ends. When the window loads, it deletes the files in the process's working folder that match one
 * pattern, then starts a half-second timer. On each tick the timer counts the matching files again
 * and shows that count, and it closes the window once the process has exited. The window must be
 * built with the process constructor, because the load and tick handlers read the process's
 * working directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using Obdanix.Wrappers;
namespace Obdanix.FEA
{
    /// <summary>
    /// Interaction logic for ExecutionMonitor.xaml
    /// </summary>
    public partial class ExecutionMonitor : Window
    {
        DispatcherTimer m_Timer = null;
        System.Diagnostics.Process m_Process;
        /// <summary>
        /// This is set only when the process has exited or the stop button is pressed, and
        /// Window_Closing lets the window close only while it is true.
        /// </summary>
        bool m_Finished = false;
        public ExecutionMonitor()
        {
            InitializeComponent();
        }

        /// <summary>Watches one solver run; its working folder holds the files it writes.</summary>
        public ExecutionMonitor(System.Diagnostics.Process aProcess) : this()
        {
            m_Process = aProcess;
        }
    [MethodImpl(MethodImplOptions.NoInlining)]

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            string[] lFiles;
            int X;
            // Matching files are deleted first so that the count shown by Timer_Tick starts at
            // zero for this run.
            lFiles = System.IO.Directory.GetFiles(m_Process.StartInfo.WorkingDirectory, StrategyVisitorWrapper.HiddenString(3080));

            for (X = 0; X < lFiles.Length; X++)
                System.IO.File.Delete(lFiles[X]);

            m_Timer = new DispatcherTimer(DispatcherPriority.Normal);
            m_Timer.Interval = TimeSpan.FromSeconds(0.5);
            m_Timer.Tick += Timer_Tick;
            m_Timer.Start();
        }
[MethodImpl(MethodImplOptions.NoInlining)]

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any attempt to close the window while the process runs, including the title-bar
            // close button, gets a message and is cancelled.
            if (m_Finished == true)
            {
                e.Cancel = false;
                return;
            }

            MessageBox.Show(StrategyVisitorWrapper.HiddenString(3084));
            e.Cancel = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Timer_Tick(object sender, EventArgs e)
        {
            int lFileCount = (int)0;

            // The flag is set before Close so that Window_Closing lets this close go through.
            if (m_Process.HasExited)
            {
                m_Timer.Stop();
                m_Finished = true;
                this.Close();
            }

            lFileCount = System.IO.Directory.GetFiles(m_Process.StartInfo.WorkingDirectory, StrategyVisitorWrapper.HiddenString(3080)).Length;

            // With no matching files a fixed text is shown; otherwise the count goes into a
            // format, so three files shows that format with 3.
            if (lFileCount == 0)
            { this.TxtExecution.Text = StrategyVisitorWrapper.HiddenString(3088);
                return; } 

            this.TxtExecution.Text = string.Format(StrategyVisitorWrapper.HiddenString(3092), lFileCount);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            m_Timer.Stop();

            // Kill is called only on a process that is still running, and then the child processes
            // of that process id with the given name are killed as well.
            if (!m_Process.HasExited)
            {
                m_Process.Kill();
                Obdanix.Helper.ProcessUtils.KillChildProcessByName(m_Process.Id, StrategyVisitorWrapper.HiddenString(3096));
            }

            this.m_Finished = true;
            this.Close();
        }
    }
}
