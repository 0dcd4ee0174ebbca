/*
 * Binds one THF event's time histories to the data grid and chart of its definition window, and
 * writes the edits back into that event. The constructor stores the window, model and event, and
 * then LoadEvent fills the name and title boxes. It also builds a time column plus one column per
 * function, and copies each time step into a row whose Values list holds the time at index 0 and
 * the function values after it. The static TimeStepRow.ColumnCount records that width, and the
 * column edits, charting, pasting and Save all read it, so it must keep matching the grid's column
 * count. Save checks the times and the name before it copies rows into TimeHistories, and
 * EvalCutoff and both imports reuse Save or LoadEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using Microsoft.Win32;
using Telerik.Windows.Controls.ChartView;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Works on the window's controls directly by name instead of exposing properties for data
    /// binding.
    /// </summary>
    public class THFEventDefinitionViewModel
    {
        /// <summary>
        /// LoadEvent reads definitionWindow and assigns rows and functions, so the three fields
        /// must be set before it is called.
        /// </summary>
        public THFEventDefinitionViewModel(THFEventDefinition aWindow, Core.Model aModel, Core.THFEvent aEvent)
        {
            definitionWindow = aWindow;
            model = aModel;
            thfEvent = aEvent;
            LoadEvent(aEvent);
        }

        private THFEventDefinition definitionWindow;
        private Core.Model model;

        /// <summary>
        /// The event is edited in place, so Save's changes are what EvalCutoff and the imports see.
        /// </summary>
        private Core.THFEvent thfEvent;
        /// <summary>
        /// Item source of the grid, one entry per time step, kept in the order TimesAreValid
        /// checks.
        /// </summary>
        private ObservableCollection<TimeStepRow> rows;
        /// <summary>
        /// Item source of the function list; InitChartFunctions refills it and ViewCurves reads its
        /// selected items.
        /// </summary>
        private ObservableCollection<FunctionItem> functions;

        private class TimeStepRow
        {
            /// <summary>
            /// Static, so one count is shared by every row and every instance of this view model;
            /// it counts the time column plus each function column, for example 4 for three
            /// functions.
            /// </summary>
            public static int ColumnCount = 0;
            private List<double> values;
            /// <summary>
            /// Index 0 is the time and index n is function n, the same number as the grid column
            /// that shows it.
            /// </summary>
            public List<double> Values
            {
                get => values;
                set => values = value;
            }
        }
        /// <summary>
        /// One entry in the function list; FunctionIndex is both the grid column index and the
        /// Values index, so the first function has 1.
        /// </summary>
        private class FunctionItem
        {
            private string name;
            private Brush brush;
            private int functionIndex;
            public string Name
            {
                get => name;
                set => name = value;
            }
            public Brush Brush
            {
                get => brush;
                set => brush = value;
            }
            public int FunctionIndex
            {
                get => functionIndex;
                set => functionIndex = value;
            }
        }
        #region privatemethods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadEvent(THFEvent source)
        {
            // Returns before any control is touched when the check fails.
            if (!StateIdentifierWorker.DefineInterpreter(372))
            {
                return;
            }

            definitionWindow.txtName.Text = source.Name; definitionWindow.txtTitle.Text = source.Title;

            rows = new ObservableCollection<TimeStepRow>();
            definitionWindow.dgFunctions.ItemsSource = rows;
            // Columns are cleared first so a reload does not duplicate them; the column added here
            // sits at display index 0, which RemoveFunction and RenameFunction refuse to act on.
            definitionWindow.dgFunctions.Columns.Clear(); WPFUtils.AddDatagridColumn(definitionWindow.dgFunctions, StateIdentifierWorker.HiddenString(496), StateIdentifierWorker.HiddenString(500), 50, FontWeights.Regular, StateIdentifierWorker.HiddenString(900));

            // With no functions, one placeholder function column is added so ColumnCount is 2, and
            // no rows are loaded.
            if (source.NbFunctions == 0)
            {
                TimeStepRow.ColumnCount = 2;
                WPFUtils.AddDatagridColumn(definitionWindow.dgFunctions, StateIdentifierWorker.HiddenString(904), StateIdentifierWorker.HiddenString(508), 50, FontWeights.Regular, StateIdentifierWorker.HiddenString(900));
            }
            else
            {
                TimeStepRow.ColumnCount = source.NbFunctions + 1;
                for (int i = 0; i < source.NbFunctions; i++)
                {
                    // The function's ID becomes the header, and the binding is formatted with i +
                    // 1, the column index, which matches the Values index.
                    WPFUtils.AddDatagridColumn(definitionWindow.dgFunctions, source.FunctionIDs[i], string.Format(StateIdentifierWorker.HiddenString(908), i + 1), 50, FontWeights.Regular, StateIdentifierWorker.HiddenString(900));
                }

                for (int i = 0; i < source.NbTimeSteps; i++)
                {
                    var f = new TimeStepRow();
                    // Inclusive bound, because TimeHistories column 0 is the time, so each row
                    // copies NbFunctions + 1 values.
                    for (int j = 0; j <= source.NbFunctions; j++)
                    {
                        f.Values[j] = source.TimeHistories[i, j];
                    }
                    rows.Add(f);
                }
            }

            functions = new ObservableCollection<FunctionItem>();
            definitionWindow.listFunctions.ItemsSource = functions;
        } 
        #endregion

        #region polymorph

        /// <summary>
        /// Inserts into rows only, so ColumnCount does not change; the same holds for
        /// InsertRowBelow and DeleteRow.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InsertRowAbove()
        {
            WPFUtils.InsertDatagridRowAbove<TimeStepRow>(definitionWindow.dgFunctions, rows);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InsertRowBelow()
        {
            WPFUtils.InsertDatagridRowBelow<TimeStepRow>(definitionWindow.dgFunctions, rows);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteRow()
        {
            WPFUtils.DeleteDatagridRow<TimeStepRow>(definitionWindow.dgFunctions, rows);
        }

        /// <summary>
        /// Asks for a new function name and appends a column for it, padding every existing row
        /// with a zero.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddFunction()
        {
            //addfunction
            if (StateIdentifierWorker.DefineInterpreter(376))
            {
                return;
            }

            string name = "";
            // An empty result is treated as a cancel by the check below.
            name = new Obdanix.Helper.EditWindow().ShowModal(StateIdentifierWorker.HiddenString(912), StateIdentifierWorker.HiddenString(916), "", StateIdentifierWorker.HiddenString(920), StateIdentifierWorker.HiddenString(924));
            if (name == "")
            {
                return;
            }

            if (name.IndexOf(' ') != -1)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(928));
                return;
            }
            // Starts at 1 so the time column's header is skipped, and compares exactly, case
            // included, unlike the event-name check in Save.
            for (int i = 1; i < definitionWindow.dgFunctions.Columns.Count; i++)
            {
                if (name == (string)definitionWindow.dgFunctions.Columns[i].Header)
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(932));
                    return;
                }
            }

            // Incremented first so ColumnCount - 1 is the new column's index: with two functions
            // the count goes from 3 to 4 and the new column binds index 3.
            TimeStepRow.ColumnCount++;

            foreach (var i in rows)
            {
                // Keeps each row's Values the same length as the column count.
                i.Values.Add(0);
            }

            WPFUtils.AddDatagridColumn(
                definitionWindow.dgFunctions,
                name,
                string.Format(StateIdentifierWorker.HiddenString(908), TimeStepRow.ColumnCount - 1),
                50,
                FontWeights.Regular,
                "");
        }

        /// <summary>
        /// Removes the function column holding the first selected cell, along with that entry from
        /// every row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveFunction()
        {
            //remove
            if (StateIdentifierWorker.DefineInterpreter(380))
            {
                return;
            }

            IList<DataGridCellInfo> lread = definitionWindow.dgFunctions.SelectedCells;
            if (lread.Count == 0)
            {
                return;
            }

            DataGridCellInfo dataGridCellInfo = lread[0];
            // DisplayIndex serves as both the Columns index and the Values index, so the two stay
            // aligned only while display order equals column order.
            int index = dataGridCellInfo.Column.DisplayIndex;

            if (index == 0)
            {
                return;
            }

            definitionWindow.dgFunctions.Columns.RemoveAt(index);

            // Columns after the removed one shift left, so each is rebound to its new index.
            // Removing column 2 of 4 rebinds the former column 3 to 2, which holds its data once
            // Values.RemoveAt(2) runs below.
            for (int i = index; i < definitionWindow.dgFunctions.Columns.Count; i++)
            {
                (definitionWindow.dgFunctions.Columns[i] as DataGridTextColumn).Binding = new System.Windows.Data.Binding(string.Format(StateIdentifierWorker.HiddenString(908), i));
            }

            TimeStepRow.ColumnCount--;

            foreach (var i in rows)
            {
                i.Values.RemoveAt(index);
            }
        }

        /// <summary>
        /// Changes only the header of the selected function column, applying the same name rules as
        /// AddFunction.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RenameFunction()
        {
            //rename
            string newName = "";
            if (StateIdentifierWorker.DefineInterpreter(384))
            {
                return;
            }

            IList<DataGridCellInfo> lread = definitionWindow.dgFunctions.SelectedCells;
            if (lread.Count == 0)
            {
                return;
            }

            DataGridCellInfo dataGridCellInfo = lread[0];
            int index = dataGridCellInfo.Column.DisplayIndex;

            if (index == 0)
            {
                return;
            }

            // The prompt starts with the current header.
            newName = new Obdanix.Helper.EditWindow().ShowModal(StateIdentifierWorker.HiddenString(912), StateIdentifierWorker.HiddenString(936), (string)definitionWindow.dgFunctions.Columns[index].Header, StateIdentifierWorker.HiddenString(920), StateIdentifierWorker.HiddenString(924));
            if (newName == "")
            {
                return;
            }

            if (newName.IndexOf(' ') != -1)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(928));
                return;
            }

            // Every function column is compared, the one being renamed included.
            for (int i = 1; i < definitionWindow.dgFunctions.Columns.Count; i++)
            {
                if (newName == (string)definitionWindow.dgFunctions.Columns[i].Header)
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(932));
                    return;
                }
            }

            // Only the header changes, so the binding and the row values stay as they were.
            definitionWindow.dgFunctions.Columns[index].Header = newName;
        }

        /// <summary>
        /// Resets the chart and refills the function list with one item per function column, each
        /// given its own color.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitChartFunctions()
        {
            if (!StateIdentifierWorker.DefineInterpreter(388))
            {
                return;
            }

            // New linear axes are created on every call, and the horizontal axis carries the time
            // values that ViewCurves plots.
            definitionWindow.chartFunctions.HorizontalAxis = new LinearAxis();
            definitionWindow.chartFunctions.VerticalAxis = new LinearAxis();
            definitionWindow.chartFunctions.HorizontalAxis.Title = StateIdentifierWorker.HiddenString(408);
            definitionWindow.chartFunctions.VerticalAxis.Title = "";

            definitionWindow.chartFunctions.Series.Clear();
            // The list selection is reset before its items are cleared.
            definitionWindow.listFunctions.SelectedIndex = -1;
            functions.Clear();

            for (int i = 1; i < TimeStepRow.ColumnCount; i++)
            {
                var s = (string)definitionWindow.dgFunctions.Columns[i].Header;
                // The color fraction is (i - 1) / (ColumnCount - 1). With three functions it is 0,
                // 1/3 and 2/3, so it never reaches 1.
                var b = new SolidColorBrush(WPFUtils._GetMapColor((double)(i - 1) / (TimeStepRow.ColumnCount - 1)));
                functions.Add(new FunctionItem { Name = s, Brush = b, FunctionIndex = i });
            }
        }

        /// <summary>
        /// Plots one line per selected function, with Values[0] as X and Values[FunctionIndex] as
        /// Y, taking points in row order. Series are cleared first so repeated calls do not stack.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ViewCurves()
        {
            if (StateIdentifierWorker.DefineInterpreter(392))
            {
                return;
            }

            definitionWindow.chartFunctions.Series.Clear();
            foreach (FunctionItem i in definitionWindow.listFunctions.SelectedItems)
            {
                var lineSeries = new ScatterLineSeries();
                lineSeries.Stroke = i.Brush;
                for (int j = 0; j < rows.Count; j++)
                {
                    lineSeries.DataPoints.Add(new Telerik.Charting.ScatterDataPoint { XValue = rows[j].Values[0], YValue = rows[j].Values[i.FunctionIndex] });
                }

                definitionWindow.chartFunctions.Series.Add(lineSeries);
            }
        }

        /// <summary>
        /// Returns false when any check rejects the input. In the zero-function case, Name, Title
        /// and NbFunctions have already been written when it returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Save()
        {
            //save
            if (!TimesAreValid())
            {
                return false;
            }

            if (!StateIdentifierWorker.DefineInterpreter(396))
            {
                // Carries the typed name into the predicate that the Find call below uses.
                var nameMatcher = new NameMatcher();

                nameMatcher.name = definitionWindow.txtName.Text;
                if (string.IsNullOrEmpty(nameMatcher.name))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(940));
                    return false;
                }

                // Names containing characters not allowed in file names get the same message as an
                // empty name.
                if (nameMatcher.name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(940));
                    return false;
                }

                // Keeping the event's own name in any letter case skips the lookup, so renaming
                // "A" to "a" passes. Any other event whose name matches ignoring case blocks the
                // save.
                if (!nameMatcher.name.Equals(thfEvent.Name, StringComparison.OrdinalIgnoreCase) && model.THFEvents.Find(nameMatcher.Matches) != null)
                {
                    //name already exists
                    MessageBox.Show(StateIdentifierWorker.HiddenString(944));
                    return false;
                }

                thfEvent.Name = nameMatcher.name;
                thfEvent.Title = definitionWindow.txtTitle.Text;

                // One less than the column count, because of the time column.
                thfEvent.NbFunctions = TimeStepRow.ColumnCount - 1;

                if (thfEvent.NbFunctions == 0)
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(948));
                    return false;
                }   
                thfEvent.FunctionIDs = new string[thfEvent.NbFunctions];
                for (int i = 0; i < thfEvent.NbFunctions; i++)
                {
                    // Function IDs are read from the headers in column order, skipping the time
                    // column.
                    thfEvent.FunctionIDs[i] = (string)definitionWindow.dgFunctions.Columns[i + 1].Header;
                }
            }

            // With no rows, NbTimeSteps becomes 0 and the existing TimeHistories array is left as
            // it was.
            thfEvent.NbTimeSteps = rows.Count;
            if (thfEvent.NbTimeSteps > 0)
            {
                thfEvent.TimeHistories = new double[thfEvent.NbTimeSteps, thfEvent.NbFunctions + 1];
                // The times were checked by TimesAreValid before anything was assigned.
                for (int i = 0; i < thfEvent.NbTimeSteps; i++)
                {
                    for (int j = 0; j <= thfEvent.NbFunctions; j++)
                    {
                        thfEvent.TimeHistories[i, j] = rows[i].Values[j];
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks only the time column; an empty grid passes.
        /// </summary>
        private bool TimesAreValid()
        {
            if (rows.Count == 0)
            {
                return true;
            }

            // The first time value is the reference for the ordering check below. It must be
            // exactly zero.
            double x = rows[0].Values[0];
            if (x != 0)
            {
                //X must be zero
                MessageBox.Show(StateIdentifierWorker.HiddenString(952));
                return false;
            }

            // Times may repeat but may never decrease. Rows 0, 0.1, 0.1, 0.2 pass, while 0,
            // 0.2, 0.1 stops at row 3, reported 1-based.
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Values[0] < x)
                {
                    MessageBox.Show(string.Format(StateIdentifierWorker.HiddenString(956), i + 1));
                    return false;
                }

                // Each row becomes the reference for the next.
                x = rows[i].Values[0];
            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EvalCutoff()
        {
            // The cutoff window opens only after a successful save, and gets the same event object
            // holding the grid's current values.
            var saved = Save();
            if (saved)
            {
                var winOut = new CutoffCalculation(thfEvent);
                winOut.ShowDialog();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImportTxt()
        {
            //import txt
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The filter text is built from two lookup strings.
            openFileDialog.Filter = string.Format(StateIdentifierWorker.HiddenString(960), StateIdentifierWorker.HiddenString(964));
            var r = openFileDialog.ShowDialog();

            if (r == true)
            {
                // The grid is rebuilt from the event only when the load reports success.
                if (thfEvent.LoadFromFile(openFileDialog.FileName, model))
                {
                    LoadEvent(thfEvent);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImportThf()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = string.Format(StateIdentifierWorker.HiddenString(960), StateIdentifierWorker.HiddenString(968));
            var r = openFileDialog.ShowDialog();

            if (r == true)
            {
                // Same pattern as ImportTxt, using the THF reader.
                if (thfEvent.ReadThfFile(openFileDialog.FileName, model))
                {
                    LoadEvent(thfEvent);
                }
            }
        }

        /// <summary>
        /// Replaces every row with the clipboard text, split into lines on two separators with
        /// empty entries removed and then into fields on tabs. A field that fails to parse stores
        /// 0, because TryParse sets its out value to 0. Fields past ColumnCount are dropped, so
        /// "0\t1.5\t2\tx" with a count of 3 gives 0, 1.5 and 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PasteDataFromClipboard(DataGrid grid)
        {
            //paste
            if (StateIdentifierWorker.DefineInterpreter(400))
            {
                return;
            }

            if (Clipboard.ContainsText())
            {
                // Rows are cleared before parsing starts, so text that yields no lines leaves the
                // grid empty.
                rows.Clear();
                var lines = Clipboard.GetText().Split(new string[] { StateIdentifierWorker.HiddenString(836), StateIdentifierWorker.HiddenString(840) }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    var sr = lines[i];

                    var s = new TimeStepRow();
                    var k = sr.Split('\t');
                    for (int j = 0; j < k.Length; j++)
                    {
                        double.TryParse(k[j], out var r);
                        if (j < TimeStepRow.ColumnCount)
                        {
                            s.Values[j] = r;
                        }
                    }
                    rows.Add(s);
                }
            }
        }
        #endregion

        /// <summary>
        /// Predicate holder: name is set before the Find call in Save.
        /// </summary>
        private sealed class NameMatcher
        {
            #region variables
            public string name;
            #endregion

            #region methods

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal bool Matches(THFEvent th)
            {
                // Ordinal comparison ignoring case, consistent with the own-name test in Save.
                return name.Equals(th.Name, StringComparison.OrdinalIgnoreCase);
            }
            #endregion
        }
    }
}
