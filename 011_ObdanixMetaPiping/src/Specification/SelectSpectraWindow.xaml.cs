/*
 * A modal WPF dialog that lets the user browse a folder tree for a spectrum library file, shows
 * that library's name, offsets, type and dampings in a multi-column tree, and returns the damping
 * the user picks. The constructor hosts a FileHierarchyPage in a frame and gives it OnEvent as its
 * callback. A Selected event loads the file into the library field and rebuilds the rows through
 * FillTreeView. Rows carry only a key string, and TreeView_OnInitTextBlock fills each cell by
 * matching that key and the column index against the loaded library. Clicking a damping row stores
 * it and shows OK, and ShowModal then returns it with the library's DX, DY and DZ.
 */
namespace Obdanix.MetaPiping.Specification
{
    using Obdanix.Controls;
    using Obdanix.SDK;
    using Obdanix.Treeview;
    using Obdanix.MetaPiping.Core;
    using Obdanix.Lists;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class SelectSpectraWindow : Window
    {
        public SelectSpectraWindow(IObdanixApplication aApplication)
        {
            InitializeComponent();
            application = aApplication;
            model = new Model();
            highlightBrush = new SolidColorBrush(Colors.Blue);
            secondaryBrush = new SolidColorBrush(Colors.Gray);
            // The root folder is the application's data directory plus two subfolder segments, and
            // the last segment is passed to the page again.
            string directory = Path.Combine(Path.Combine(aApplication.GetDatasDirectory(), Obdanix.Lists.MethodDispatcher.HiddenString(0)), Obdanix.Lists.MethodDispatcher.HiddenString(536));
            hierarchyPage = new FileHierarchyPage();
            // OnEvent is handed to the page, so every library load and tree rebuild is started by
            // events from the hierarchy page.
            hierarchyPage.SetApplication(aApplication, directory, Obdanix.Lists.MethodDispatcher.HiddenString(536), OnEvent);
            HierarchyFrame.NavigationService.Navigate(hierarchyPage);
        }

        private IObdanixApplication application;
        private FileHierarchyPage hierarchyPage;
        private ExtendedTreeviewItem selectedItem;
        private Model model;
        private SolidColorBrush highlightBrush;
        private SolidColorBrush secondaryBrush;
        /// <summary>
        /// Holds the library loaded from the last selected path, or null when that path is not an
        /// existing file; the cell callback, ShowModal and GetLibraryUnitSystem read it.
        /// </summary>
        private SpectrumLibraryModel library;
        /// <summary>
        /// Only TreeView_PreviewMouseDown sets this, and it clears it on every press in the tree,
        /// so ShowModal returns whatever the last press hit.
        /// </summary>
        private SpectrumDamping selectedDamping;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            // The result stays true unless a Folder event sees a directory.
            bool flag = true;
            string str;
            switch (aEventType)
            {
                case HierarchyEventType.Selected:
                    str = aPath;
                    // Cleared before the existence check, so selecting a path that is not a file
                    // empties the tree instead of leaving the previous library shown.
                    this.library = null;
                    if (File.Exists(str))
                    {
                        this.library = new SpectrumLibraryModel();
                        this.library.LoadFromFile(str);
                    }
                    // Runs even when library is null, because FillTreeView clears the tree before
                    // it checks for a library.
                    this.FillTreeView();
                    break;
                case HierarchyEventType.Folder:
                    // Gives false when aPath has the Directory attribute, and true for anything
                    // else.
                    flag = (File.GetAttributes(aPath) & FileAttributes.Directory) != FileAttributes.Directory;
                    break;
                case HierarchyEventType.FileName:
                    str = aPath;
                    if (File.Exists(str))
                    {
                        new SpectrumLibraryModel().LoadFromFile(str);
                    }
                    break;
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillTreeView()
        {
            // The rebuild goes ahead only when DeleteEvent(596) returns true; otherwise the tree
            // keeps its current rows.
            if (!MethodDispatcher.DeleteEvent(596))
            {
                return;
            }
            // Resets the tree and the tracked item before anything is added, so a null library
            // leaves an empty view.
            this.TreeView.Clear();
            this.selectedItem = null;
            if (this.library == null)
            {
                return;
            }

            // The four column sets are the layouts a row can use. Columns1 has a label plus one
            // 240-wide value, Columns2 only the label, Columns3 a label plus three 80-wide values,
            // and Columns4 a label plus 80- and 160-wide values.
            this.TreeView.Columns1[0].Width = 150.0;
            this.TreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 240.0));
            this.TreeView.Columns2[0].Width = 150.0;
            this.TreeView.Columns3[0].Width = 150.0;
            this.TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80.0));
            this.TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80.0));
            this.TreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80.0));
            this.TreeView.Columns4[0].Width = 150.0;
            this.TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80.0));
            this.TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 160.0));

            // Removing the handler before adding it keeps exactly one subscription when the tree
            // is rebuilt for each new selection.
            this.TreeView.OnInitTextBlock -= TreeView_OnInitTextBlock;
            this.TreeView.OnInitTextBlock += TreeView_OnInitTextBlock;

            // currentColumns is set before each item is built, and the number of SetControlType
            // calls matches that layout: two for Columns1, four for Columns3, three for Columns4.
            this.TreeView.currentColumns = ColumnsIndex.Columns1;
            // The key string given to each item is what TreeView_OnInitTextBlock compares against,
            // so the HiddenString ids used here (60, 2428, 2432, 2436, 2440, 2444) must match the
            // ones checked there.
            ExtendedTreeviewItem nameItem = new ExtendedTreeviewItem(this.TreeView, MethodDispatcher.HiddenString(60), 0);
            nameItem.SetControlType(0, ControlType.Label);
            nameItem.SetControlType(1, ControlType.Label);
            this.TreeView.Items.Add(nameItem);

            this.TreeView.currentColumns = ColumnsIndex.Columns3;
            ExtendedTreeviewItem offsetHeaderItem = new ExtendedTreeviewItem(this.TreeView, MethodDispatcher.HiddenString(2428), 0);
            offsetHeaderItem.SetControlType(0, ControlType.Label);
            offsetHeaderItem.SetControlType(1, ControlType.Label);
            offsetHeaderItem.SetControlType(2, ControlType.Label);
            offsetHeaderItem.SetControlType(3, ControlType.Label);
            this.TreeView.Items.Add(offsetHeaderItem);

            // This row's three value cells are later filled with the library's DX, DY and DZ.
            ExtendedTreeviewItem offsetItem = new ExtendedTreeviewItem(this.TreeView, MethodDispatcher.HiddenString(2432), 0);
            offsetItem.SetControlType(0, ControlType.Label);
            offsetItem.SetControlType(1, ControlType.Label);
            offsetItem.SetControlType(2, ControlType.Label);
            offsetItem.SetControlType(3, ControlType.Label);
            this.TreeView.Items.Add(offsetItem);

            this.TreeView.currentColumns = ColumnsIndex.Columns1;
            ExtendedTreeviewItem typeItem = new ExtendedTreeviewItem(this.TreeView, MethodDispatcher.HiddenString(2436), 0);
            typeItem.SetControlType(0, ControlType.Label);
            typeItem.SetControlType(1, ControlType.Label);
            this.TreeView.Items.Add(typeItem);

            this.TreeView.currentColumns = ColumnsIndex.Columns2;
            ExtendedTreeviewItem dampingsItem = new ExtendedTreeviewItem(this.TreeView, MethodDispatcher.HiddenString(2440), 0);
            dampingsItem.SetControlType(0, ControlType.Label);
            this.TreeView.Items.Add(dampingsItem);

            // Each damping becomes a child of the dampings row under the same key, and its Tag
            // carries the damping object. The cell callback and the mouse handler both read that
            // Tag to recover it.
            foreach (SpectrumDamping current in this.library.Dampings)
            {
                this.TreeView.currentColumns = ColumnsIndex.Columns4;
                ExtendedTreeviewItem dampingItem = new ExtendedTreeviewItem(this.TreeView, MethodDispatcher.HiddenString(2444), 1);
                dampingItem.Tag = current;
                dampingItem.SetControlType(0, ControlType.Label);
                dampingItem.SetControlType(1, ControlType.Label);
                dampingItem.SetControlType(2, ControlType.Label);
                dampingsItem.Items.Add(dampingItem);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TreeView_OnInitTextBlock(ExtendedTreeviewItem i, TextBlock m, string s, int w)
        {
            // When DeleteEvent(600) returns true, the cell is left exactly as the tree created it.
            if (MethodDispatcher.DeleteEvent(600))
            {
                return;
            }

            // In most rows column 0 (w == 0) gets a translated caption in bold, and the later
            // columns get values from the library.
            if (s == MethodDispatcher.HiddenString(60))
            {
                if (w != 0)
                {
                    m.Text = this.library.Name;
                    return;
                }
                m.Text       = this.application.GetTranslated(MethodDispatcher.HiddenString(60));
                m.FontWeight = FontWeights.Bold;
                return;
            }

            if (s == MethodDispatcher.HiddenString(2428))
            {
                // Columns 1 to 3 of the offset header get blue captions. Their tooltip joins a
                // translated text, a separator and the model's diameter unit label. Any other
                // column index leaves the block untouched.
                switch (w)
                {
                    case 0:
                        m.Text       = this.application.GetTranslated(MethodDispatcher.HiddenString(2464));
                        m.FontWeight = FontWeights.Bold;
                        return;
                    case 1:
                        m.Foreground = this.highlightBrush;
                        m.Text       = this.application.GetTranslated(MethodDispatcher.HiddenString(2468));
                        m.ToolTip =
                            this.application.GetTranslated(MethodDispatcher.HiddenString(2040)) +
                            MethodDispatcher.HiddenString(1688)                                 +
                            this.model.Units.GetUnitLabel(UNIT.Diameter);
                        return;
                    case 2:
                        m.Foreground = this.highlightBrush;
                        m.Text       = this.application.GetTranslated(MethodDispatcher.HiddenString(2472));
                        m.ToolTip =
                            this.application.GetTranslated(MethodDispatcher.HiddenString(2040)) +
                            MethodDispatcher.HiddenString(1688)                                 +
                            this.model.Units.GetUnitLabel(UNIT.Diameter);
                        return;
                    case 3:
                        m.Foreground = this.highlightBrush;
                        m.Text       = this.application.GetTranslated(MethodDispatcher.HiddenString(2476));
                        m.ToolTip =
                            this.application.GetTranslated(MethodDispatcher.HiddenString(2040)) +
                            MethodDispatcher.HiddenString(1688)                                 +
                            this.model.Units.GetUnitLabel(UNIT.Diameter);
                        return;
                }
                return;
            }

            // dX is only a temporary that holds whichever offset or damping value is being
            // formatted.
            double dX;
            if (s == MethodDispatcher.HiddenString(2432))
            {
                // This switch has no case 0, so the first cell of the offset row gets no text from
                // here.
                switch (w)
                {
                    case 1:
                        dX     = this.library.DX;
                        m.Text = dX.ToString();
                        return;
                    case 2:
                        dX     = this.library.DY;
                        m.Text = dX.ToString();
                        return;
                    case 3:
                        dX     = this.library.DZ;
                        m.Text = dX.ToString();
                        return;
                }
                return;
            }

            if (s == MethodDispatcher.HiddenString(2436))
            {
                if (w != 0)
                {
                    // The library converts its own Type into display text.
                    m.Text = this.library.SpectrumTypeToString(this.library.Type);
                    return;
                }
                m.Text       = this.application.GetTranslated(MethodDispatcher.HiddenString(64));
                m.FontWeight = FontWeights.Bold;
                return;
            }

            if (s == MethodDispatcher.HiddenString(2440))
            {
                m.Text       = this.application.GetTranslated(MethodDispatcher.HiddenString(2480));
                m.FontWeight = FontWeights.Bold;
                return;
            }

            if (s == MethodDispatcher.HiddenString(2444))
            {
                // The cast relies on FillTreeView giving this key only to damping rows whose Tag
                // is a SpectrumDamping.
                SpectrumDamping damping = (SpectrumDamping)i.Tag;
                switch (w)
                {
                    case 0:
                        m.Text = this.application.GetTranslated(MethodDispatcher.HiddenString(2916));
                        return;
                    case 1:
                        dX     = damping.Value;
                        // The numeric value is shown with a fixed suffix appended, for example 5
                        // becomes "5" followed by that suffix.
                        m.Text = dX.ToString() + MethodDispatcher.HiddenString(2920);
                        return;
                    case 2:
                        m.Text = damping.Label;
                        return;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpectrumDamping ShowModal(out double aDx, out double aDy, out double aDz)
        {
            // Both buttons set DialogResult explicitly before closing, and closing the window
            // without a button makes ShowDialog return false, so the nullable always has a value
            // here.
            bool? flag2 = base.ShowDialog();
            if (flag2.Value)
            {
                aDx = this.library.DX;
                aDy = this.library.DY;
                aDz = this.library.DZ;
                return this.selectedDamping;
            }
            // On cancel the offsets come back as zero and the damping as null.
            aDx = 0.0;
            aDy = 0.0;
            aDz = 0.0;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UNITSYSTEM GetLibraryUnitSystem()
        {
            // When no library is loaded this falls back to SI, so callers can ask for the unit
            // system of the returned offsets even after a cancel.
            if (this.library != null)
            {
                return this.library.Units;
            }
            return UNITSYSTEM.UNITSYSTEM_SI;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OKButton_Click(object i, RoutedEventArgs m)
        {
            base.DialogResult = true;
            base.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object i, RoutedEventArgs m)
        {
            base.DialogResult = false;
            base.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TreeView_PreviewMouseDown(object i, MouseButtonEventArgs m)
        {
            // Every press first clears the choice and hides OK, so OK is visible only while the
            // last press landed on a damping cell.
            this.selectedDamping = null;
            this.OKButton.Visibility = Visibility.Hidden;
            // Presses outside a cell's TextBlock, such as on an expander or empty space, leave
            // nothing selected.
            if (!(m.Source is TextBlock))
            {
                return;
            }
            // Walks from the clicked TextBlock to its ExtendedGrid parent and then to the owning
            // ExtendedTreeviewItem, so it depends on cells being nested exactly that way.
            object obj2 = ((ExtendedTreeviewItem)((ExtendedGrid)((TextBlock)m.Source).Parent).Parent).Tag;
            // Header and library rows carry no SpectrumDamping tag, so clicking them leaves OK
            // hidden.
            if (!(obj2 is SpectrumDamping))
            {
                return;
            }
            this.selectedDamping = (SpectrumDamping)obj2;
            this.OKButton.Visibility = Visibility.Visible;
        }
    }
}
