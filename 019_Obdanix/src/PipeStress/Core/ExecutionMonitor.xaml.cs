/*
 * Runs a WPF window that follows a child process until it ends. Its standard output lines are
 * appended to a scrolling text box, and a half-second timer checks the process's working directory
 * for eight stage files, highlighting each stage's label once its file appears. Closing is refused
 * while the process runs. The timer closes the window after the process exits, and the stop button
 * kills the process and then closes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace Obdanix.PipeStress.Core
{
    public partial class ExecutionMonitor : Window, IComponentConnector
    {
        private DispatcherTimer _pollTimer;

        private Process _process;

        private string _baseName;

        /// <summary>
        /// One flag per stage, indexed like _stageLabels. A flag is set once that stage's file is
        /// found and is never cleared.
        /// </summary>
        private bool[] _stageDone;

        private TextBlock[] _stageLabels;

        /// <summary>Follows the run of the process whose outputs are named after baseName.</summary>
        public ExecutionMonitor(Process process, string baseName)
        {
            InitializeComponent();
            _process = process;
            _baseName = baseName;
            _process.OutputDataReceived += OnOutputDataReceived;
            _process.BeginOutputReadLine();
        }

        void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Output events arrive on a worker thread, so the text box is changed through the
            // window's dispatcher.
            Dispatcher.Invoke(() =>
            {
                var output = Output;
                output.Text += Environment.NewLine + e.Data;
                ScrollOutput.ScrollToEnd();
            });
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            _pollTimer = new DispatcherTimer(DispatcherPriority.Normal);

            _pollTimer.Interval = TimeSpan.FromSeconds(.5d);

            _pollTimer.Start();

            _stageDone = new bool[8];

            _pollTimer.Tick += OnTimerTick;

            // The array order fixes each stage's index, and each label's text doubles as the
            // extension of the file that marks the stage done.
            _stageLabels = new TextBlock[8]
                                     {
                                         TxtPrd, TxtPri, TxtPrl, TxtPrr, TxtPrx, TxtPrc, TxtPrf, TxtPre
                                     };
        }

        void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var running = !_process.HasExited;

            // Cancelling here keeps the window open until the process has exited or been killed.
            if (running)
            {
                MessageBox.Show("Code danbed by Obdanix");

                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        void OnTimerTick(object sender, EventArgs e)
        {
            // Scans from the last stage down and stops at the first stage already done. For
            // example, once stage 5 is marked, only stages 7 and 6 are checked on later ticks.
            for (int stage = 7; stage >= 0; stage--)
            {
                if (_stageDone[stage])
                {
                    break;
                }

                // The path is the working directory, a backslash, the base name, a dot and the
                // label text.
                if (File.Exists(_process.StartInfo.WorkingDirectory + "\\" + _baseName + "." + _stageLabels[stage].Text))
                {
                    _stageDone[stage] = true;

                    _stageLabels[stage].Foreground = Brushes.White;

                    _stageLabels[stage].Background = Brushes.Blue;
                }
            }

            if (_process.HasExited)
            {
                _pollTimer.Stop();

                Close();
            }
        }

        void OnStopClick(object sender, RoutedEventArgs e)
        {
            _process.Kill();

            Close();
        }
    }
}
