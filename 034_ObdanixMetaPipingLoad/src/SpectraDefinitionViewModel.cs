/*
 * Edits one response spectrum in a WPF form. SetSpectrum loads the spectrum-wide fields and builds
 * one tab per level. UpdateLevel copies the chosen level's X, Y and Z curves into three observable
 * point lists that the grids edit, and SaveLevel writes the grids and text boxes back into that
 * level. m_CurrentLevel marks the level on screen, so switching levels saves the old one before
 * loading the new one. A level's Y or Z curve may be the very same RCurve object as another axis;
 * the radio buttons, SaveLevel and the chart titles all find this by reference comparison.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obdanix.MetaPiping.Core;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;
using Obdanix.Helper;
using Obdanix.MetaPiping.Load.Workers;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Sits between the SpectraDefinition view and an RSpectrum. It reads and writes the view's
    /// controls directly and keeps its own copies of the curve rows.
    /// </summary>
    public class SpectraDefinitionViewModel
    {
        /// <summary>
        /// The three point lists and the curve list start empty. m_Spectrum stays null until
        /// SetSpectrum runs, and every level method dereferences it, so SetSpectrum must be called
        /// first.
        /// </summary>
        public SpectraDefinitionViewModel(SpectraDefinition aView, Model aModel)
        {
            m_View = aView;
            m_Model = aModel;
            m_XPoints = new ObservableCollection<CurvePoint>();
            m_YPoints = new ObservableCollection<CurvePoint>();
            m_ZPoints = new ObservableCollection<CurvePoint>();
            m_Curves = new ObservableCollection<CurveItem>();
        }

        private SpectraDefinition m_View;
        private Model m_Model;
        /// <summary>
        /// The spectrum being edited. Level and curve edits change its RLevels objects in place.
        /// </summary>
        private RSpectrum m_Spectrum;
        /// <summary>
        /// Index into m_Spectrum.RLevels of the level shown in the level controls. It starts at the
        /// default 0. RemoveLevel sets it to -1 so the next UpdateLevel does not save into a
        /// removed slot.
        /// </summary>
        private int m_CurrentLevel;

        /// <summary>
        /// Rows of the X grid for the current level. They are copied from the level's XCurve by
        /// UpdateLevel and back by SaveLevel. m_YPoints and m_ZPoints do the same for Y and Z.
        /// </summary>
        private ObservableCollection<CurvePoint> m_XPoints ;
        private ObservableCollection<CurvePoint> m_YPoints;
        private ObservableCollection<CurvePoint> m_ZPoints;
        /// <summary>
        /// Entries for the curve list, rebuilt by InitChartSpectra with one entry per distinct
        /// curve object of each level.
        /// </summary>
        private ObservableCollection<CurveItem> m_Curves;





        /// <summary>
        /// One editable grid row: an abscissa and an ordinate, matched by index to RCurve.X and
        /// RCurve.Y.
        /// </summary>
        class CurvePoint
        {
            public double XValue
            {
                get;
                set;
            }
            public double YValue
            {
                get;
                set;
            }
            
        }

        /// <summary>
        /// A curve entry for listSpectra. ViewCurves casts the list's selected items to this type
        /// and plots Curve with Brush.
        /// </summary>
        class CurveItem
        {
            public string Title
            {
                get;
                set;
            }
            public Brush Brush
            {
                get;
                set;
            }
            public RCurve Curve
            {
                get;
                set;
            }

        }
        

        /// <summary>
        /// Nine stroke colours picked by a running curve index modulo 9. The tenth curve plotted in
        /// InitChartSpectra (index 9) reuses the first colour.
        /// </summary>
        SolidColorBrush[] m_Brushes = new SolidColorBrush[] { 
            new SolidColorBrush(Color.FromRgb(0, 0, 255)),
            new SolidColorBrush(Color.FromRgb(255, 0, 0)),
            new SolidColorBrush(Color.FromRgb(0, 255, 0)),
            new SolidColorBrush(Color.FromRgb(128, 128, 0)),
            new SolidColorBrush(Color.FromRgb(255, 0, 255)),
            new SolidColorBrush(Color.FromRgb(0, 128, 128)),
            new SolidColorBrush(Color.FromRgb(128, 128, 128)),
            new SolidColorBrush(Color.FromRgb(0, 0, 0)),
            new SolidColorBrush(Color.FromRgb(0, 0, 128)) };

        /// <summary>
        /// Display the spectrum
        /// </summary>
        public void SetSpectrum(RSpectrum spectrum)
        {
            // Kept for all later level, chart and save calls.
            m_Spectrum = spectrum;

            m_View.txtDamping.Text = spectrum.Damping.ToString();
            m_View.txtTitle.Text = spectrum.Title;
            m_View.txtName.Text = spectrum.Name;
            m_View.txtEventNumber.Text = spectrum.Event.ToString();
            m_View.txtShift.Text = spectrum.Shift.ToString();
            // Combo index 1 means a period spectrum and index 0 anything else; Save maps it back
            // the same way.
            m_View.cbXAxis.SelectedIndex = spectrum.IsPeriodSpectrum ? 1 : 0;
            // The interpolation combo index is the numeric value of the enum; Save casts the index
            // back.
            m_View.cbInterpolation.SelectedIndex = (int)spectrum.InterpolationMethod;
            m_View.txtDuration.Text = spectrum.Duration.ToString();

            // Tabs are rebuilt, one per level, in RLevels order, so tab index equals level index
            // everywhere else in this class.
            m_View.tabLevel.Items.Clear();

            foreach (RLevel lv in spectrum.RLevels)
            {
                TabItem tabLevel = new TabItem();
                // Header is a fixed prefix string followed by the level name.
                tabLevel.Header = StateIdentifierWorker.HiddenString(764) + lv.Name;

                m_View.tabLevel.Items.Add(tabLevel);
            }

            // A spectrum with no levels gets a default one from AddLevel, which also selects its
            // tab. The curve grids are filled by UpdateLevel, not here.
            if (spectrum.NbLevels == 0)
                this.AddLevel();
            else
                m_View.tabLevel.SelectedIndex = 0;
        }

        /// <summary>
        /// Add a row above the selection
        /// </summary>
        public void InsertRowAbove(DataGrid grid)
        {
            // The grid is matched by reference. Any grid that is neither the Y nor the X grid
            // edits the Z rows.
            if (grid == m_View.dgYCurve)
                WPFUtils.InsertDatagridRowAbove(grid, m_YPoints);
            else if (grid == m_View.dgXCurve)
                WPFUtils.InsertDatagridRowAbove(grid, m_XPoints);
            else
                WPFUtils.InsertDatagridRowAbove(grid, m_ZPoints);
        }

        /// <summary>
        /// Add a row below the selection
        /// </summary>
        public void InsertRowBelow(DataGrid grid)
        {
            // Same mapping as InsertRowAbove: X grid, Y grid, and anything else goes to the Z
            // rows.
            if (grid == m_View.dgXCurve)
                WPFUtils.InsertDatagridRowBelow(grid, m_XPoints);
            else if (grid == m_View.dgYCurve)
                WPFUtils.InsertDatagridRowBelow(grid, m_YPoints);
            else
                WPFUtils.InsertDatagridRowBelow(grid, m_ZPoints);
        }

        /// <summary>
        /// Delete a row in the given grid
        /// </summary>
        public void DeleteRow(DataGrid grid)
        {
            // Rows are removed from the bound list only; the level's RCurve changes on the next
            // SaveLevel.
            if (grid == m_View.dgXCurve)
            {
                WPFUtils.DeleteDatagridRow(grid, m_XPoints);
            }
            else if (grid == m_View.dgYCurve)
            {
                WPFUtils.DeleteDatagridRow(grid, m_YPoints);
            }
            else
            {
                WPFUtils.DeleteDatagridRow(grid, m_ZPoints);
            }
        }

        /// <summary>
        /// Add a new RLevel to spectrum
        /// </summary>
        public void AddLevel()
        {
            // Each axis gets its own RCurve holding the single point (0, 0). Because the curves
            // are separate objects, the level starts with three independent curves rather than
            // shared ones.
            RLevel lv = new RLevel();
            lv.XCurve = new RCurve();
            lv.XCurve.AddPoint(0, 0);
            lv.YCurve = new RCurve();
            lv.YCurve.AddPoint(0, 0);

            lv.ZCurve = new RCurve();
            lv.ZCurve.AddPoint(0, 0);

            // Appended at the end, so its index matches the tab added below.
            m_Spectrum.RLevels.Add(lv);

            TabItem tabLevel = new TabItem();
            // The header is the prefix alone, since the new level has not been named yet.
            tabLevel.Header = StateIdentifierWorker.HiddenString(764);

            m_View.tabLevel.Items.Add(tabLevel);
            // Selects the new tab, the last one.
            m_View.tabLevel.SelectedIndex = m_View.tabLevel.Items.Count - 1;
        }

        /// <summary>
        /// Remove the RLevel
        /// </summary>
        public void RemoveLevel()
        {
            // A spectrum always keeps at least one level.
            if (m_Spectrum.NbLevels == 1)
                return;

            // Removal goes ahead only if the user confirms.
            if (MessageBox.Show(StateIdentifierWorker.HiddenString(772), StateIdentifierWorker.HiddenString(776), MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            int index = m_CurrentLevel;
            // Setting -1 before the tab is removed stops the following level switch from calling
            // SaveLevel on an index that now holds another level or is out of range.
            m_CurrentLevel = -1;

            // Level and tab are removed at the same index, which keeps the two lists aligned.
            m_Spectrum.RLevels.RemoveAt(index);
            m_View.tabLevel.Items.RemoveAt(index);

            // After removing the last tab, selection moves back one. For example, with 3 levels,
            // removing index 2 leaves NbLevels 2, so index becomes 1.
            if (index == m_Spectrum.NbLevels)
                index--;

            m_View.tabLevel.SelectedIndex = index;
        }

        /// <summary>
        /// Save the level
        /// </summary>
        public void SaveLevel(int levelIndex)
        {
            // Writes the form into the level at levelIndex, whatever level is on screen; callers
            // pass m_CurrentLevel.
            RLevel lv = m_Spectrum.RLevels[levelIndex];

            // The name comes from a TextBox looked up by name in the tab control's name scope.
            lv.Name = ((TextBox)m_View.tabLevel.FindName(StateIdentifierWorker.HiddenString(780))).Text;

            // Displacements are typed in the model's display units and stored in MKS.
            lv.DX = m_Model.Units.ConvertToMKS(UNIT.Length, m_View.txtLevelDX.Text);
            lv.DY = m_Model.Units.ConvertToMKS(UNIT.Length, m_View.txtLevelDY.Text);
            lv.DZ = m_Model.Units.ConvertToMKS(UNIT.Length, m_View.txtLevelDZ.Text);

            // Text that does not parse leaves phase at 0.
            int.TryParse(m_View.txtLevelPhase.Text, out int phase);
            lv.Phase = phase;

            // The X curve is rebuilt from the grid rows in row order. Any other axis still sharing
            // this object sees the same new points.
            lv.XCurve.X.Clear();
            lv.XCurve.Y.Clear();
            foreach (CurvePoint pr in m_XPoints)
            {
                lv.XCurve.AddPoint(pr.XValue, pr.YValue);
            }
            // F1 and F2 that fail to parse are stored as 0.
            double.TryParse(m_View.txtF1X.Text, out double f1);
            double.TryParse(m_View.txtF2X.Text, out double f2);

            lv.XCurve.F1 = f1;
            lv.XCurve.F2 = f2;

            bool? bCheckedY = m_View.rbY_X.IsChecked;

            // The checked state must be set, because .Value on a null bool? throws.
            if (bCheckedY.Value)
            {
                // Y becomes the same object as X, so later edits of X also change Y.
                lv.YCurve = lv.XCurve;
            }
            else
            {
                // If Y was shared with X, a fresh curve is made first; clearing the shared object
                // would wipe X.
                if (lv.YCurve == lv.XCurve)
                    lv.YCurve = new RCurve();

                lv.YCurve.X.Clear();
                lv.YCurve.Y.Clear();
                foreach (CurvePoint pr in m_YPoints)
                {
                    lv.YCurve.AddPoint(pr.XValue, pr.YValue);
                }
                double.TryParse(m_View.txtF1Y.Text, out f1);
                double.TryParse(m_View.txtF2Y.Text, out double f2y);
                lv.YCurve.F1 = f1;
                lv.YCurve.F2 = f2y;

            }

            bool? bChecked = m_View.rbZ_X.IsChecked;
            // Z can share X, share Y, or have its own points.
            if (bChecked.Value)
            {
                lv.ZCurve = lv.XCurve;
            }
            else if (m_View.rbZ_Y.IsChecked.Value)
            {
                lv.ZCurve = lv.YCurve;
            }
            else
            {
                // A new curve is made when Z was shared, for the same reason as for Y: clearing
                // would empty the other axis.
                if (lv.ZCurve == lv.XCurve || lv.ZCurve == lv.YCurve)
                    lv.ZCurve = new RCurve();

                lv.ZCurve.X.Clear();
                lv.ZCurve.Y.Clear();

                foreach (CurvePoint pr in m_ZPoints)
                {
                    lv.ZCurve.AddPoint(pr.XValue, pr.YValue);
                }
                double.TryParse(m_View.txtF1Z.Text, out f1);
                double.TryParse(m_View.txtF2Z.Text, out double f2z);
                lv.ZCurve.F1 = f1;
                lv.ZCurve.F2 = f2z;

            }
        }

        /// <summary>
        /// Display the level
        /// </summary>
        public void UpdateLevel(int levelIndex, bool forceUpdate = false)
        {
            // Choosing the level already shown does nothing. forceUpdate reloads anyway and skips
            // the save, so a level changed in code is not overwritten by stale form values.
            if (levelIndex == m_CurrentLevel && !forceUpdate)
                return;

            // Saves the level being left before the form shows the new one.
            if (!forceUpdate && m_CurrentLevel != -1)
                SaveLevel(m_CurrentLevel);

            // Set before loading, so later saves target this level.
            m_CurrentLevel = levelIndex;

            RLevel lv = m_Spectrum.RLevels[levelIndex];

            m_View.txtLevelNumber.Text = lv.Name;
            m_View.txtLevelPhase.Text = lv.Phase.ToString();

            // Lengths are shown in the model's units with the given conversion settings.
            m_View.txtLevelDX.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Length, lv.DX, 20, false);
            m_View.txtLevelDY.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Length, lv.DY, 20, false);
            m_View.txtLevelDZ.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Length, lv.DZ, 20, false);

            m_XPoints.Clear();
            int count = 0;
            while (count < lv.XCurve.NbPoints)
            {
                m_XPoints.Add(new CurvePoint { XValue = lv.XCurve.X[count], YValue = lv.XCurve.Y[count] });
                count++;
            }
            m_View.txtF1X.Text = lv.XCurve.F1.ToString();
            m_View.txtF2X.Text = lv.XCurve.F2.ToString();


            // The Y grid is filled only when Y is its own object; when shared it stays empty and
            // rbY_X is checked.
            m_YPoints.Clear();
            if (lv.YCurve != lv.XCurve)
            {
                m_View.rbY.IsChecked = true;

                count = 0;
                while (count < lv.YCurve.NbPoints)
                {
                    m_YPoints.Add(new CurvePoint { XValue = lv.YCurve.X[count], YValue = lv.YCurve.Y[count] });
                    count++;
                }
                m_View.txtF1Y.Text = lv.YCurve.F1.ToString();
                m_View.txtF2Y.Text = lv.YCurve.F2.ToString();
            }
            else
            {
                m_View.rbY_X.IsChecked = true;
            }

            m_ZPoints.Clear();
            // X is tested first, so a level whose three axes share one object checks rbZ_X.
            if (lv.ZCurve == lv.XCurve)
                m_View.rbZ_X.IsChecked = true;
            else if (lv.ZCurve == lv.YCurve)
                m_View.rbZ_Y.IsChecked = true;
            else
            {
                m_View.rbZ.IsChecked = true;

                count = 0;
                while (count < lv.ZCurve.NbPoints)
                {
                    m_ZPoints.Add(new CurvePoint { XValue = lv.ZCurve.X[count], YValue = lv.ZCurve.Y[count] });
                    count++;
                }

                m_View.txtF1Z.Text = lv.ZCurve.F1.ToString();
                m_View.txtF2Z.Text = lv.ZCurve.F2.ToString();
            }
        }

        /// <summary>
        /// Display again the curves and the chart
        /// </summary>
        public void InitChartSpectra()
        {
            // Combo index 4 gives a logarithmic vertical axis. Indices 0 to 2 give a linear
            // horizontal axis and 3 or more a logarithmic one. For example, index 3 pairs a log
            // horizontal axis with a linear vertical one, and index 4 makes both log.
            if (m_View.cbInterpolation.SelectedIndex == 4)
                m_View.chartSpectra.VerticalAxis = new LogarithmicAxis();
            else
                m_View.chartSpectra.VerticalAxis = new LinearAxis();

            if (m_View.cbInterpolation.SelectedIndex <= 2)
                m_View.chartSpectra.HorizontalAxis = new LinearAxis();
            else
                m_View.chartSpectra.HorizontalAxis = new LogarithmicAxis();

            // Horizontal title follows the X-axis combo: index 0 uses one string, any other index
            // the other.
            m_View.chartSpectra.HorizontalAxis.Title = m_View.cbXAxis.SelectedIndex == 0 ? StateIdentifierWorker.HiddenString(788) : StateIdentifierWorker.HiddenString(784);
            m_View.chartSpectra.VerticalAxis.Title = StateIdentifierWorker.HiddenString(792);

            // The chart and list selection are cleared, so nothing is plotted until ViewCurves
            // runs on a new selection.
            m_View.chartSpectra.Series.Clear();
            m_View.listSpectra.SelectedIndex = -1;

            m_Curves.Clear();

            // Counts curves across all levels so each one gets the next colour.
            int index = 0;
            foreach (RLevel lv in m_Spectrum.RLevels)
            {
                // X title is the prefix, the level name and an X suffix, plus extra suffixes when
                // Y or Z shares the X curve.
                string strTitle = StateIdentifierWorker.HiddenString(764) + lv.Name + StateIdentifierWorker.HiddenString(796);
                if (lv.YCurve == lv.XCurve)
                    strTitle += StateIdentifierWorker.HiddenString(800);
                if (lv.ZCurve == lv.XCurve)
                    strTitle += StateIdentifierWorker.HiddenString(804);

                Brush br = m_Brushes[index % m_Brushes.Length];
                m_Curves.Add(new CurveItem { Title = strTitle, Brush = br, Curve = lv.XCurve });
                index++;

                // A separate Y curve gets its own entry, with a suffix added if Z shares it.
                if (lv.YCurve != lv.XCurve)
                {
                    strTitle = StateIdentifierWorker.HiddenString(764) + lv.Name + StateIdentifierWorker.HiddenString(808);
                    if (lv.ZCurve == lv.YCurve)
                        strTitle += StateIdentifierWorker.HiddenString(804);

                    br = m_Brushes[index % m_Brushes.Length];
                    m_Curves.Add(new CurveItem { Title = strTitle, Brush = br, Curve = lv.YCurve });
                    index++;
                }

                // A shared Z curve is already covered by the X or Y entry. For example, a level
                // with Y = X and its own Z yields two entries; a fully separate level yields
                // three.
                if (lv.ZCurve == lv.XCurve || lv.ZCurve == lv.YCurve)
                    continue;

                strTitle = StateIdentifierWorker.HiddenString(764) + lv.Name + StateIdentifierWorker.HiddenString(812);
                // If the first level has three separate curves, they take indices 0, 1 and 2
                // (blue, red, green), and the next level starts at index 3.
                br = m_Brushes[index % m_Brushes.Length];
                m_Curves.Add(new CurveItem { Title = strTitle, Brush = br, Curve = lv.ZCurve });
                index++;
            }
        }

        /// <summary>
        /// Display the actual curves
        /// </summary>
        public void ViewCurves()
        {

            // Rebuilds every series from the current list selection, drawing each curve's points
            // in stored order with its entry's brush.
            m_View.chartSpectra.Series.Clear();
            foreach (CurveItem pr in m_View.listSpectra.SelectedItems)
            {
                RCurve curve = pr.Curve;

                ScatterLineSeries series = new ScatterLineSeries();
                series.Stroke = pr.Brush;

                m_View.chartSpectra.Series.Add(series);

                int count = 0;
                    
                while (count < curve.NbPoints)
                {
                    series.DataPoints.Add(new ScatterDataPoint { XValue = curve.X[count], YValue = curve.Y[count] });
                    count++;
                }
            }
        }

        /// <summary>
        /// Do some action when the tab changed
        /// </summary>
        public void ChangeTabMain(int tab)
        {
            // Leaving for any tab other than index 1 saves the current level, so the chart built
            // for tab 2 reflects grid edits.
            if (tab != 1 && m_CurrentLevel != -1)
                SaveLevel(m_CurrentLevel);

            if (tab == 2)
                InitChartSpectra();
        }

        /// <summary>
        /// Save the spectrum
        /// </summary>
        public bool Save()
        {
            // The event number must parse and lie between 1 and 99.
            if (!int.TryParse(m_View.txtEventNumber.Text, out int number) || number <= 0 || number > 99)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(816));
                return false;
            }

            // Another spectrum in the model may not use the same event; keeping this spectrum's
            // own current number is allowed.
            if (number != m_Spectrum.Event && m_Model.RSpectra.Find(sp => sp.Event == number) != null)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(820));
                return false;
            }

            // Fields are written to m_Spectrum as they are read. If a later check fails and false
            // is returned, these writes stay in place.
            m_Spectrum.Event = number;

            m_Spectrum.Title = m_View.txtTitle.Text;
            m_Spectrum.Name = m_View.txtName.Text;
            m_Spectrum.IsPeriodSpectrum = m_View.cbXAxis.SelectedIndex == 1;

            // Damping, shift and duration that fail to parse are stored as 0.
            double.TryParse(m_View.txtDamping.Text, out double dTemp);
            m_Spectrum.Damping = dTemp;
            double.TryParse(m_View.txtShift.Text, out dTemp);
            m_Spectrum.Shift = dTemp;

            m_Spectrum.InterpolationMethod = (RInterpolationMethod)m_View.cbInterpolation.SelectedIndex;

            double.TryParse(m_View.txtDuration.Text, out dTemp);
            m_Spectrum.Duration = dTemp;

            // Writes the level on screen first, so the checks below see its grid edits.
            if (m_CurrentLevel != -1)
                SaveLevel(m_CurrentLevel);

            // Names are checked only when there are two or more levels; a single level may have
            // any name, including an empty one.
            if (m_Spectrum.RLevels.Count > 1)
            {
                if (m_Spectrum.RLevels.GroupBy(lv => lv.Name).Any(g => g.Count() > 1))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(824));
                    return false;
                }
                if (m_Spectrum.RLevels.Any(lv => lv.Name == ""))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(828));
                    return false;
                }
            }

            foreach (RLevel lv in m_Spectrum.RLevels)
            {
                for (int count = 0; count < 3; count++)
                {
                    RCurve curve;

                    if (count == 0)
                        curve = lv.XCurve;
                    else if (count == 1)
                        curve = lv.YCurve;
                    else
                        curve = lv.ZCurve;


                    // X values must strictly increase. For X = 0, 1, 1 the check fails at count2 =
                    // 2 because 1 <= 1. A curve shared by several axes is checked once per axis.
                    int count2 = 1;
                    while (count2 < curve.NbPoints)
                    {
                        if (curve.X[count2] <= curve.X[count2 - 1])
                        {
                            char n;
                            if (count == 0)
                                n = 'X';
                            else
                                if (count == 1)
                                n = 'Y';
                            else
                                n = 'Z';

                            // The message is formatted with the level name and the failing axis
                            // letter.
                            MessageBox.Show(string.Format(StateIdentifierWorker.HiddenString(832), lv.Name, n));
                            return false;
                        }
                        count2++;
                    }
                }
            }
            return true;
        }




        /// <summary>
        /// Fill up the Spectra curves from definition given by SpectrumDamping
        /// </summary>
        /// <param name="aSpectrumDamping">Incoming SpectrumDamping to fill up the current spectra</param>
        public void FillCurrentLevelWithSpectrumDamping(SpectrumDamping aSpectrumDamping, double aDx, double aDy, double aDz, UNITSYSTEM aLibraryUnits)
        {
            // Does nothing unless m_CurrentLevel is a valid level index.
            if (m_CurrentLevel > -1 && m_CurrentLevel < m_Spectrum.RLevels.Count)
            {
                RLevel activeLevel = m_Spectrum.RLevels[m_CurrentLevel];

                // Displacements come in the library's unit system and are converted with it, not
                // with the model's units.
                Units libraryUnits = new Units(aLibraryUnits);
                activeLevel.DX = libraryUnits.ConvertToMKS(UNIT.Length, aDx);
                activeLevel.DY = libraryUnits.ConvertToMKS(UNIT.Length, aDy);
                activeLevel.DZ = libraryUnits.ConvertToMKS(UNIT.Length, aDz);

                // Curves apply in list order, so a later curve can override an earlier one on the
                // same axis.
                foreach (SpectrumCurve curve in aSpectrumDamping.Curves)
                {
                    CurveType type = curve.Type;

                    switch (type)
                    {
                        case CurveType.X:
                            // XCurve is cleared in place, so an axis still sharing it with X keeps
                            // sharing and gets the new points.
                            activeLevel.XCurve.X.Clear();
                            activeLevel.XCurve.Y.Clear();
                            foreach (System.Windows.Point item in curve.Points)
                            {
                                activeLevel.XCurve.AddPoint(item.X, item.Y);
                            }
                            break;
                        case CurveType.Y:
                            // A new Y curve ends any sharing of Y with X.
                            activeLevel.YCurve = new RCurve();
                            activeLevel.YCurve.X.Clear();
                            activeLevel.YCurve.Y.Clear();
                            foreach (System.Windows.Point item in curve.Points)
                            {
                                activeLevel.YCurve.AddPoint(item.X, item.Y);
                            }
                            break;
                        case CurveType.Z:
                            activeLevel.ZCurve = new RCurve();
                            activeLevel.ZCurve.X.Clear();
                            activeLevel.ZCurve.Y.Clear();
                            foreach (System.Windows.Point item in curve.Points)
                            {
                                activeLevel.ZCurve.AddPoint(item.X, item.Y);
                            }
                            break;
                        case CurveType.XY:
                            activeLevel.XCurve.X.Clear();
                            activeLevel.XCurve.Y.Clear();
                            foreach (System.Windows.Point item in curve.Points)
                            {
                                activeLevel.XCurve.AddPoint(item.X, item.Y);
                            }
                            // Y is set to the X object itself, so the two are shared from here on.
                            // The XZ, YZ and XYZ cases share their axes the same way.
                            activeLevel.YCurve = activeLevel.XCurve;
                            break;
                        case CurveType.XZ:
                            activeLevel.XCurve.X.Clear();
                            activeLevel.XCurve.Y.Clear();
                            foreach (System.Windows.Point item in curve.Points)
                            {
                                activeLevel.XCurve.AddPoint(item.X, item.Y);
                            }
                            activeLevel.ZCurve = activeLevel.XCurve;
                            break;
                        case CurveType.YZ:
                            activeLevel.YCurve = new RCurve();
                            activeLevel.YCurve.X.Clear();
                            activeLevel.YCurve.Y.Clear();
                            foreach (System.Windows.Point item in curve.Points)
                            {
                                activeLevel.YCurve.AddPoint(item.X, item.Y);
                            }
                            activeLevel.ZCurve = activeLevel.YCurve;
                            break;
                        case CurveType.XYZ:
                            activeLevel.XCurve.X.Clear();
                            activeLevel.XCurve.Y.Clear();
                            foreach (System.Windows.Point item in curve.Points)
                            {
                                activeLevel.XCurve.AddPoint(item.X, item.Y);
                            }
                            activeLevel.YCurve = activeLevel.XCurve;
                            activeLevel.ZCurve = activeLevel.XCurve;
                            break;
                    }
                }

                // A forced reload shows the new data without saving the form over it.
                this.UpdateLevel(m_CurrentLevel, true);
            }
        }

        /// <summary>
        /// Paste data from clipboard
        /// </summary>
        public void PasteDataFromClipboard(DataGrid grid)
        {
            RCurve curve;

            // Nothing happens unless the clipboard holds text and a valid level is current.
            if (!Clipboard.ContainsText())
                return;

            if (m_CurrentLevel <= -1 || m_CurrentLevel >= m_Spectrum.RLevels.Count)
                return;

            // Saves grid edits first, because the forced reload at the end would otherwise throw
            // away edits on the other axes.
            SaveLevel(m_CurrentLevel);

            RLevel lv = m_Spectrum.RLevels[m_CurrentLevel];

            // X grid and Y grid by reference; any other grid pastes into the Z curve.
            if (this.m_View.dgXCurve == grid)
                curve = lv.XCurve;
            else
                if (this.m_View.dgYCurve == grid)
                curve = lv.YCurve;
            else
                curve = lv.ZCurve;

            // Old points are dropped. If this curve object is shared with another axis, that axis
            // gets the pasted points too.
            curve.X.Clear();
            curve.Y.Clear();

            // The text is split into lines on two separator strings, dropping empty entries.
            string[] lignes = Clipboard.GetText().Split(new string[] { StateIdentifierWorker.HiddenString(836), StateIdentifierWorker.HiddenString(840) }, System.StringSplitOptions.RemoveEmptyEntries);

            int count;
            for (count = 0; count < lignes.Length; count++)
            {
                // Cells are tab-separated. The first cell is the abscissa, the second the
                // ordinate, and any further cells are ignored.
                string[] cellules = lignes[count].Split(new char[] { '\t' });

                if (cellules.Length == 0)
                    continue;

                // Text that does not parse becomes 0.
                double.TryParse(cellules[0], out double x);

                // A row with a single cell adds the point with ordinate 0.
                if (cellules.Length == 1)
                {
                    curve.AddPoint(x, 0);
                    continue;
                }

                if (cellules.Length < 2)
                    continue;

                double.TryParse(cellules[1], out double y);
                curve.AddPoint(x, y);
            }

            // Forced reload so the grid shows the pasted curve rather than the rows saved just
            // before.
            this.UpdateLevel(m_CurrentLevel, true);

        }
    }
}
