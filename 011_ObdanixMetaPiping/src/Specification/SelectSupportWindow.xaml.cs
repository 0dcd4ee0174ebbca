/*
 * A modal WPF window that lets the user browse support library files, lists the supports of one
 * chosen type from the opened file in a multi-column tree, and hands back the support whose row
 * was clicked. The constructor shows a FileHierarchyPage for a folder under the application's data
 * directory and gives it OnEvent as its callback. OnEvent filters files by whether they contain
 * the requested type, rejects directories, and loads a file into _SupportLibraryModel when it is
 * opened. RebuildTree then lays out rows tagged with model objects, and InitTextBlock fills each
 * cell from the row's key and column lane as the tree creates it. SetEvent stores the clicked
 * row's model in _Result, and ShowModal returns it only if the dialog ends with a true result.
 */
using Obdanix.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SelectSupportWindow.xaml
    /// </summary>
    public partial class SelectSupportWindow : Window
    {
        /// <summary>
        /// The support type is fixed for the window's lifetime. It decides both which library files
        /// OnEvent accepts and which branch of RebuildTree builds rows.
        /// </summary>
        public SelectSupportWindow(IObdanixApplication aApplication, SupportType aSupportType)
        {
            // InitializeComponent must run first, because it creates the named elements
            // HierarchyFrame, TreeView and OKButton that later lines and handlers use.
            InitializeComponent();
            _ObdanixApplication = aApplication;
            _SupportType = aSupportType;
            // The shown code uses this Model only for its Units, to get unit labels for header
            // tooltips in InitTextBlock.
            _Model = new Model();
            // Both brushes are created once and shared by every cell. The black brush is the
            // foreground of header rows, and the light gray brush is the background of the min and
            // max cells in series summary rows.
            _activeValue = new SolidColorBrush(Colors.Black);
            _inactiveValue = new SolidColorBrush(Colors.LightGray);
            // The browse folder is the data directory combined with two further path parts. The
            // second part is also passed to the page on the next lines.
            string directory = Path.Combine(Path.Combine(aApplication.GetDatasDirectory(), Obdanix.Lists.MethodDispatcher.HiddenString(0)), Obdanix.Lists.MethodDispatcher.HiddenString(548));
            _FileHierarchyPage = new FileHierarchyPage();
            // Passing OnEvent routes the page's file checks and open notifications to this window,
            // so OnEvent can run before the user has picked anything.
            _FileHierarchyPage.SetApplication(aApplication, directory, Obdanix.Lists.MethodDispatcher.HiddenString(548), OnEvent);
            // The frame shows the page at once, so the file list is available as soon as the
            // window appears.
            HierarchyFrame.NavigationService.Navigate(_FileHierarchyPage);
        }

        private IObdanixApplication _ObdanixApplication;
        /// <summary>
        /// Set once by the constructor and never changed, so the tree always shows a single support
        /// category.
        /// </summary>
        private SupportType _SupportType;
        private FileHierarchyPage _FileHierarchyPage;
        private ExtendedTreeviewItem _Parent;
        /// <summary>
        /// Created in the constructor and never replaced. Only its Units are read.
        /// </summary>
        private Model _Model;
        private SolidColorBrush _activeValue;
        private SolidColorBrush _inactiveValue;
        /// <summary>
        /// Null until a file is opened. It is reset on every Opened event. While it is null,
        /// RebuildTree leaves the tree empty and GetLibraryUnitSystem reports NONE.
        /// </summary>
        private SupportLibraryModel _SupportLibraryModel;
        /// <summary>
        /// The support selected by the last click, or null. SetEvent writes it and ShowModal
        /// returns it.
        /// </summary>
        private SupportBaseModel _Result;

        /// <summary>
        /// Answers the hierarchy page's callbacks, and the returned bool means something different
        /// for each event type. For isFileAuthorized it is true when an existing file contains the
        /// requested support type. For Directory it is false for a directory and true for a file.
        /// For Opened and any other event type it stays true.
        /// </summary>
        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            // Starting at true means any event type not handled below, and any path that fails the
            // existence test, is answered with true.
            bool bRetVal = true;
            switch (aEventType)
            {
                case HierarchyEventType.isFileAuthorized:
                    {
                        string sPath = aPath;
                        // A path that is not an existing file skips the check, so bRetVal keeps
                        // its default of true.
                        if (File.Exists(sPath))
                        {
                            // A throwaway model is used so that filtering the file list never
                            // replaces the library being shown. Each authorization check loads and
                            // parses the whole file.
                            SupportLibraryModel sltmp = new SupportLibraryModel();
                            sltmp.LoadFromFile(sPath);
                            bRetVal = sltmp.Contains(_SupportType);
                        }
                    }
                    break;
                case HierarchyEventType.Opened:
                    {
                        string sPath = aPath;
                        // Clearing first means an Opened path that no longer exists shows an empty
                        // tree rather than the previously loaded library.
                        _SupportLibraryModel = null;
                        if (File.Exists(sPath))
                        {
                            _SupportLibraryModel = new SupportLibraryModel();
                            _SupportLibraryModel.LoadFromFile(sPath);
                        }
                        // RebuildTree is called even when the model is null, so the rows of the
                        // old library are always removed.
                        RebuildTree();
                    }
                    break;
                case HierarchyEventType.Directory:
                    {
                        string sPath = aPath;
                        // This case expects an existing path, because File.GetAttributes throws
                        // for a missing one. For example, a folder carries the Directory flag, so
                        // the masked test is true and the method returns false. A plain file has
                        // no such flag and gets true.
                        bRetVal = !((File.GetAttributes(sPath) & FileAttributes.Directory) == FileAttributes.Directory);
                    }
                    break;
            }
            return bRetVal;
        }
        /// <summary>
        /// Rebuilds the whole tree from _SupportLibraryModel. It adds a root row, one section row
        /// for the window's support type, and then header, summary and data rows, all added flat
        /// under that section row. Rows of each layout are created after currentColumns is set to
        /// the column set that layout uses, so keep that order when adding rows.
        /// </summary>
        private void RebuildTree()
        {
            TreeView.Clear();
            _Parent = null;

            // With no library loaded, the method returns before touching column widths or
            // handlers, which leaves the tree empty.
            if (_SupportLibraryModel == null)
                return;

            // Column sets line up with row layouts. Set 1 has two columns (200, 300) for the root
            // row's two lanes. Set 2 has one column for the section row. Set 3 has three columns
            // (200, 100, 100) for series header and summary rows. Set 4 has the six columns
            // described below.
            TreeView.Columns1[0].Width = 200;
            TreeView.Columns1.Add(new TreeviewColumn("56", 300));
            TreeView.Columns2[0].Width = 200;
            TreeView.Columns3[0].Width = 200;
            TreeView.Columns3.Add(new TreeviewColumn("56", 100));
            TreeView.Columns3.Add(new TreeviewColumn("56", 100));
            TreeView.Columns4[0].Width = 200;
            // Column set 4 gets five extra columns, giving six in all. These match the header and
            // item rows that set control types 0 to 5. Adding a lane means adding a column here
            // and a case in InitTextBlock.
            TreeView.Columns4.Add(new TreeviewColumn("56", 100));
            TreeView.Columns4.Add(new TreeviewColumn("56", 100));
            TreeView.Columns4.Add(new TreeviewColumn("56", 100));
            TreeView.Columns4.Add(new TreeviewColumn("56", 100));
            TreeView.Columns4.Add(new TreeviewColumn("56", 300));
            // Removing the handler before adding it keeps exactly one subscription.
            // RebuildTree runs on every Opened event, and a second subscription would fill
            // each cell twice.
            TreeView.OnInitTextBlock -= new ExtendedTreeview.InitTextBlockHandler(InitTextBlock);
            TreeView.OnInitTextBlock += new ExtendedTreeview.InitTextBlockHandler(InitTextBlock);

            // The root row uses column set 1 and the key "60". InitTextBlock shows a translated
            // label in lane 0 and the library name in lane 1.
            TreeView.currentColumns = ColumnsIndex.Column1;
            ExtendedTreeviewItem rootTVIItem = new ExtendedTreeviewItem(TreeView, "60", 0);
            rootTVIItem.SetControlType(0, ControlType.Text);
            rootTVIItem.SetControlType(1, ControlType.Text);
            TreeView.Items.Add(rootTVIItem);

            // Section rows use the single-column set 2.
            TreeView.currentColumns = ColumnsIndex.Column2;

            // Only the branch matching _SupportType runs. Any other value reaches default and
            // leaves only the root row.
            switch (_SupportType)
            {
                case SupportType.RotationalRestraint:
                    {
                        // Section row for rotational restraints. Its header and data rows go into
                        // its Items, not directly into the tree.
                        ExtendedTreeviewItem ParentFolderItem = new ExtendedTreeviewItem(TreeView, "2532", 0);
                        ParentFolderItem.SetControlType(0, ControlType.Text);
                        TreeView.Items.Add(ParentFolderItem);

                        // Switch to the six-column set before creating the header and data rows.
                        TreeView.currentColumns = ColumnsIndex.Column4;
                        // The header row is added only when at least one restraint exists, so an
                        // empty list shows just the section row with no column captions.
                        if (_SupportLibraryModel.RotationalRestraints.Count > 0)
                        {
                            ExtendedTreeviewItem HeaderFolderItem = new ExtendedTreeviewItem(TreeView, "2536", 1);
                            HeaderFolderItem.SetControlType(0, ControlType.Text);
                            HeaderFolderItem.SetControlType(1, ControlType.Text);
                            HeaderFolderItem.SetControlType(2, ControlType.Text);
                            HeaderFolderItem.SetControlType(3, ControlType.Text);
                            HeaderFolderItem.SetControlType(4, ControlType.Text);
                            HeaderFolderItem.SetControlType(5, ControlType.Text);

                            ParentFolderItem.Items.Add(HeaderFolderItem);
                        }

                        // One row per restraint, in library order. Lanes 1 to 5 show stiffness,
                        // maximum moment, size, mass and description through the "2540" case.
                        foreach (RotationalRestraintModel rRestraint in _SupportLibraryModel.RotationalRestraints)
                        {
                            ExtendedTreeviewItem RotationalFolderItem = new ExtendedTreeviewItem(TreeView, "2540", 1);
                            // The Tag serves two readers. InitTextBlock casts it to
                            // RotationalRestraintModel, and SetEvent returns it as the selection
                            // if it is a SupportBaseModel.
                            RotationalFolderItem.Tag = rRestraint;

                            RotationalFolderItem.SetControlType(0, ControlType.Text);
                            RotationalFolderItem.SetControlType(1, ControlType.Text);
                            RotationalFolderItem.SetControlType(2, ControlType.Text);
                            RotationalFolderItem.SetControlType(3, ControlType.Text);
                            RotationalFolderItem.SetControlType(4, ControlType.Text);
                            RotationalFolderItem.SetControlType(5, ControlType.Text);

                            ParentFolderItem.Items.Add(RotationalFolderItem);
                        }
                    }
                    break;
                case SupportType.TranslationalRestraint:
                    {
                        // Same structure as the rotational branch, with different keys. The data
                        // rows show MaxForce instead of MaxMoment in lane 2.
                        ExtendedTreeviewItem ParentFolderItem = new ExtendedTreeviewItem(TreeView, "2544", 0);
                        ParentFolderItem.SetControlType(0, ControlType.Text);
                        TreeView.Items.Add(ParentFolderItem);

                        TreeView.currentColumns = ColumnsIndex.Column4;
                        // As above, the caption row appears only when the list is non-empty.
                        if (_SupportLibraryModel.TranslationalRestraints.Count > 0)
                        {
                            ExtendedTreeviewItem HeaderFolderItem = new ExtendedTreeviewItem(TreeView, "2548", 1);
                            HeaderFolderItem.SetControlType(0, ControlType.Text);
                            HeaderFolderItem.SetControlType(1, ControlType.Text);
                            HeaderFolderItem.SetControlType(2, ControlType.Text);
                            HeaderFolderItem.SetControlType(3, ControlType.Text);
                            HeaderFolderItem.SetControlType(4, ControlType.Text);
                            HeaderFolderItem.SetControlType(5, ControlType.Text);

                            ParentFolderItem.Items.Add(HeaderFolderItem);
                        }

                        foreach (TranslationalRestraintModel Translational in _SupportLibraryModel.TranslationalRestraints)
                        {
                            ExtendedTreeviewItem TranslationalFolderItem = new ExtendedTreeviewItem(TreeView, "2552", 1);
                            // Tag must be a TranslationalRestraintModel, because "2552" in
                            // InitTextBlock casts to that type.
                            TranslationalFolderItem.Tag = Translational;
                            TranslationalFolderItem.SetControlType(0, ControlType.Text);
                            TranslationalFolderItem.SetControlType(1, ControlType.Text);
                            TranslationalFolderItem.SetControlType(2, ControlType.Text);
                            TranslationalFolderItem.SetControlType(3, ControlType.Text);
                            TranslationalFolderItem.SetControlType(4, ControlType.Text);
                            TranslationalFolderItem.SetControlType(5, ControlType.Text);

                            ParentFolderItem.Items.Add(TranslationalFolderItem);
                        }
                    }
                    break;
                case SupportType.Snubbers:
                    {
                        // Snubbers follow the translational layout. Their header row "2560" shows
                        // the same captions as "2548".
                        ExtendedTreeviewItem ParentFolderItem4 = new ExtendedTreeviewItem(TreeView, "2556", 0);
                        ParentFolderItem4.SetControlType(0, ControlType.Text);
                        TreeView.Items.Add(ParentFolderItem4);

                        TreeView.currentColumns = ColumnsIndex.Column4;
                        if (_SupportLibraryModel.Snubbers.Count > 0)
                        {
                            ExtendedTreeviewItem HeaderFolderItem = new ExtendedTreeviewItem(TreeView, "2560", 1);
                            HeaderFolderItem.SetControlType(0, ControlType.Text);
                            HeaderFolderItem.SetControlType(1, ControlType.Text);
                            HeaderFolderItem.SetControlType(2, ControlType.Text);
                            HeaderFolderItem.SetControlType(3, ControlType.Text);
                            HeaderFolderItem.SetControlType(4, ControlType.Text);
                            HeaderFolderItem.SetControlType(5, ControlType.Text);

                            ParentFolderItem4.Items.Add(HeaderFolderItem);
                        }

                        foreach (SnubberModel Snubber_ in _SupportLibraryModel.Snubbers)
                        {
                            ExtendedTreeviewItem SnubberFolderItem = new ExtendedTreeviewItem(TreeView, "2564", 1);
                            // Tag must be a SnubberModel to match the cast in the "2564" case.
                            SnubberFolderItem.Tag = Snubber_;
                            SnubberFolderItem.SetControlType(0, ControlType.Text);
                            SnubberFolderItem.SetControlType(1, ControlType.Text);
                            SnubberFolderItem.SetControlType(2, ControlType.Text);
                            SnubberFolderItem.SetControlType(3, ControlType.Text);
                            SnubberFolderItem.SetControlType(4, ControlType.Text);
                            SnubberFolderItem.SetControlType(5, ControlType.Text);

                            ParentFolderItem4.Items.Add(SnubberFolderItem);
                        }
                    }
                    break;
                case SupportType.VariableSpring:
                    {
                        // Section row for variable spring hangers. Unlike the restraint branches,
                        // each series adds several rows, all as siblings directly under this row.
                        ExtendedTreeviewItem ParentFolderItem3 = new ExtendedTreeviewItem(TreeView, "2568", 0);
                        ParentFolderItem3.SetControlType(0, ControlType.Text);
                        ParentFolderItem3.SetControlType(1, ControlType.Image);
                        TreeView.Items.Add(ParentFolderItem3);

                        TreeView.currentColumns = ColumnsIndex.Column3;
                        // Each series adds three fixed rows plus one row per hanger. For example,
                        // two series with 3 and 0 hangers give (3 + 3) + (3 + 0) = 9 rows under
                        // the section row.
                        foreach (VariableSpringHangerSerieModel VariableSerie in _SupportLibraryModel.VariableSpringHangerSeries)
                        {
                            // This reset is needed on every pass, because the previous iteration
                            // left currentColumns at set 4. Without it, the second series' header
                            // rows would be built with six columns.
                            TreeView.currentColumns = ColumnsIndex.Column3;
                            // The series caption row has no Tag, so clicking it gives no
                            // selection.
                            ExtendedTreeviewItem VariableSerieFolderItem = new ExtendedTreeviewItem(TreeView, "2572", 1);
                            VariableSerieFolderItem.SetControlType(0, ControlType.Text);
                            VariableSerieFolderItem.SetControlType(1, ControlType.Text);
                            VariableSerieFolderItem.SetControlType(2, ControlType.Text);

                            ParentFolderItem3.Items.Add(VariableSerieFolderItem);

                            // Series summary row. Its Tag is the series itself, and
                            // InitTextBlock reads the series' MinForce and MaxForce from it.
                            ExtendedTreeviewItem VariableSerieFolderItemColumn = new ExtendedTreeviewItem(TreeView, "2576", 1);
                            VariableSerieFolderItemColumn.Tag = VariableSerie;
                            VariableSerieFolderItemColumn.SetControlType(0, ControlType.Text);
                            VariableSerieFolderItemColumn.SetControlType(1, ControlType.Text);
                            VariableSerieFolderItemColumn.SetControlType(2, ControlType.Text);

                            ParentFolderItem3.Items.Add(VariableSerieFolderItemColumn);

                            // The per-hanger caption row and the hanger rows use the six-column
                            // set.
                            TreeView.currentColumns = ColumnsIndex.Column4;
                            ExtendedTreeviewItem VariableSerieFolderItemLine = new ExtendedTreeviewItem(TreeView, "2580", 1);
                            // The Tag is set to the series here, but the "2580" case in
                            // InitTextBlock does not read it.
                            VariableSerieFolderItemLine.Tag = VariableSerie;
                            VariableSerieFolderItemLine.SetControlType(0, ControlType.Text);
                            VariableSerieFolderItemLine.SetControlType(1, ControlType.Text);
                            VariableSerieFolderItemLine.SetControlType(2, ControlType.Text);
                            VariableSerieFolderItemLine.SetControlType(3, ControlType.Text);
                            VariableSerieFolderItemLine.SetControlType(4, ControlType.Text);
                            VariableSerieFolderItemLine.SetControlType(5, ControlType.Text);

                            ParentFolderItem3.Items.Add(VariableSerieFolderItemLine);

                            // One row per hanger in the series, keyed "1656".
                            foreach (VariableSpringHangerModel Variable in VariableSerie.Items)
                            {
                                ExtendedTreeviewItem VariableSerieItemLine = new ExtendedTreeviewItem(TreeView, "1656", 1);
                                // Tag2 keeps the owning series next to the hanger. InitTextBlock
                                // reads only Tag, and SetEvent returns Tag.
                                VariableSerieItemLine.Tag2 = VariableSerie;
                                VariableSerieItemLine.Tag = Variable;
                                VariableSerieItemLine.SetControlType(0, ControlType.Text);
                                VariableSerieItemLine.SetControlType(1, ControlType.Text);
                                VariableSerieItemLine.SetControlType(2, ControlType.Text);
                                VariableSerieItemLine.SetControlType(3, ControlType.Text);
                                VariableSerieItemLine.SetControlType(4, ControlType.Text);
                                VariableSerieItemLine.SetControlType(5, ControlType.Text);

                                ParentFolderItem3.Items.Add(VariableSerieItemLine);
                            }
                        }
                    }
                    break;
                case SupportType.ConstantSpring:
                    {
                        // Section row for constant spring hangers. It mirrors the variable branch
                        // with its own keys.
                        ExtendedTreeviewItem ParentFolderItem5 = new ExtendedTreeviewItem(TreeView, "2584", 0);
                        ParentFolderItem5.SetControlType(0, ControlType.Text);
                        TreeView.Items.Add(ParentFolderItem5);

                        TreeView.currentColumns = ColumnsIndex.Column3;
                        foreach (ConstantSpringHangerSerieModel Constant in _SupportLibraryModel.ConstantSpringHangerSeries)
                        {
                            // As in the variable branch, this reset undoes the switch to set 4
                            // made at the end of the previous series.
                            TreeView.currentColumns = ColumnsIndex.Column3;
                            // Series caption row. It has no Tag, so it cannot be selected.
                            ExtendedTreeviewItem ConstantSpringHangerFolderItem = new ExtendedTreeviewItem(TreeView, "2588", 1);
                            ConstantSpringHangerFolderItem.SetControlType(0, ControlType.Text);
                            ConstantSpringHangerFolderItem.SetControlType(1, ControlType.Text);
                            ConstantSpringHangerFolderItem.SetControlType(2, ControlType.Text);

                            ParentFolderItem5.Items.Add(ConstantSpringHangerFolderItem);

                            ExtendedTreeviewItem ConstantSpringHangerFolderItem2 = new ExtendedTreeviewItem(TreeView, "2592", 1);
                            // Tag must be a ConstantSpringHangerSerieModel, because "2592" casts
                            // to that type to read MinForce and MaxForce.
                            ConstantSpringHangerFolderItem2.Tag = Constant;
                            ConstantSpringHangerFolderItem2.SetControlType(0, ControlType.Text);
                            ConstantSpringHangerFolderItem2.SetControlType(1, ControlType.Text);
                            ConstantSpringHangerFolderItem2.SetControlType(2, ControlType.Text);

                            ParentFolderItem5.Items.Add(ConstantSpringHangerFolderItem2);

                            TreeView.currentColumns = ColumnsIndex.Column4;
                            ExtendedTreeviewItem ConstantSpringHangerFolderItem3 = new ExtendedTreeviewItem(TreeView, "2596", 1);
                            // The Tag is set to the series, but "2596" does not read it.
                            ConstantSpringHangerFolderItem3.Tag = Constant;
                            ConstantSpringHangerFolderItem3.SetControlType(0, ControlType.Text);
                            ConstantSpringHangerFolderItem3.SetControlType(1, ControlType.Text);
                            ConstantSpringHangerFolderItem3.SetControlType(2, ControlType.Text);
                            ConstantSpringHangerFolderItem3.SetControlType(3, ControlType.Text);
                            ConstantSpringHangerFolderItem3.SetControlType(4, ControlType.Text);
                            ConstantSpringHangerFolderItem3.SetControlType(5, ControlType.Text);

                            ParentFolderItem5.Items.Add(ConstantSpringHangerFolderItem3);

                            // One row per hanger. Tag must be a ConstantSpringHangerModel for the
                            // "1652" cast.
                            foreach (ConstantSpringHangerModel Item in Constant.Items)
                            {
                                ExtendedTreeviewItem LineItems = new ExtendedTreeviewItem(TreeView, "1652", 1);
                                // Tag2 records the owning series, while Tag holds the hanger that
                                // SetEvent can return.
                                LineItems.Tag2 = Constant;
                                LineItems.Tag = Item;
                                LineItems.SetControlType(0, ControlType.Text);
                                LineItems.SetControlType(1, ControlType.Text);
                                LineItems.SetControlType(2, ControlType.Text);
                                LineItems.SetControlType(3, ControlType.Text);
                                LineItems.SetControlType(4, ControlType.Text);
                                LineItems.SetControlType(5, ControlType.Text);

                                ParentFolderItem5.Items.Add(LineItems);
                            }
                        }
                    }
                    break;
                // Any other support type adds nothing beyond the root row.
                default:
                    break;
            }
        }
        /// <summary>
        /// Fills one cell when the tree creates it. Property is the key the row was built with, and
        /// Lane is the column index. Each key must match a key used in RebuildTree, or the
        /// cell stays blank. Data rows cast Item.Tag to the model type built for that key, so a key
        /// must never be reused for another Tag type.
        /// </summary>
        private void InitTextBlock(ExtendedTreeviewItem Item, TextBlock Control, string Property, int Lane)
        {
            switch (Property)
            {
                case "60":
                    // Lane 0 of the root row shows a translated label, and lane 1 shows the
                    // library name. This needs _SupportLibraryModel to be non-null, which
                    // RebuildTree guarantees before it creates this row.
                    Control.Text = Lane == 0 ? _ObdanixApplication.GetTranslated("60") : _SupportLibraryModel.Name;
                    Control.FontWeight = FontWeights.Bold;
                    break;
                // Section rows get the same translated label in every lane they are asked for,
                // because Lane is not checked. The translation key here differs from the row key.
                case "2532":
                    Control.Text = _ObdanixApplication.GetTranslated("2600");
                    Control.FontWeight = FontWeights.Bold;
                    break;
                // Caption row for rotational restraints. Lane 0 has no case, so the first column
                // is left as the tree created it. Lanes 1 to 5 line up with the values written by
                // "2540". Unit labels come from _Model's Units, not from the library's own unit
                // system that GetLibraryUnitSystem reports.
                case "2536":
                    Control.Foreground = _activeValue;
                    switch (Lane)
                    {
                        case 1:
                            Control.Text = _ObdanixApplication.GetTranslated("648");
                            // Lane 1's tooltip is the bare unit label, while lanes 2 to 4 add a
                            // translated prefix before the unit.
                            Control.ToolTip = _Model.Units.GetUnitLabel(UNIT.RotationStiffness);
                            break;
                        case 2:
                            Control.Text = _ObdanixApplication.GetTranslated("2604");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Moment);
                            break;
                        case 3:
                            Control.Text = _ObdanixApplication.GetTranslated("400");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 4:
                            Control.Text = _ObdanixApplication.GetTranslated("1532");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 5:
                            // The last lane has no unit, so its tooltip is only the translated
                            // prefix.
                            Control.Text = _ObdanixApplication.GetTranslated("1308");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670");
                            break;
                        default:
                            break;
                    }
                    break;
                // Data row for one rotational restraint. The cast fails at run time if the row was
                // built with a different Tag type. Numbers are shown with their default ToString,
                // so a stiffness of 1500 appears as "1500" in lane 1. Lane 0 is left untouched.
                case "2540":
                    {
                        RotationalRestraintModel Restraint = (RotationalRestraintModel)Item.Tag;
                        switch (Lane)
                        {
                            case 1:
                                Control.Text = Restraint.Stiffness.ToString();
                                break;
                            case 2:
                                Control.Text = Restraint.MaxMoment.ToString();
                                break;
                            case 3:
                                Control.Text = Restraint.Size.ToString();
                                break;
                            case 4:
                                Control.Text = Restraint.Mass.ToString();
                                break;
                            case 5:
                                Control.Text = Restraint.Description;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // Section label for translational restraints.
                case "2544":
                    Control.Text = _ObdanixApplication.GetTranslated("2608");
                    Control.FontWeight = FontWeights.Bold;
                    break;
                // Captions for translational rows. They match "2540"'s layout, except that lane 1
                // uses a translation stiffness unit and lane 2 a force unit.
                case "2548":
                    Control.Foreground = _activeValue;
                    switch (Lane)
                    {
                        case 1:
                            Control.Text = _ObdanixApplication.GetTranslated("648");
                            Control.ToolTip = _Model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                            break;
                        case 2:
                            Control.Text = _ObdanixApplication.GetTranslated("2612");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Force);
                            break;
                        case 3:
                            Control.Text = _ObdanixApplication.GetTranslated("400");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 4:
                            Control.Text = _ObdanixApplication.GetTranslated("1532");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 5:
                            Control.Text = _ObdanixApplication.GetTranslated("1308");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670");
                            break;
                        default:
                            break;
                    }
                    break;
                // Values for a translational restraint: Stiffness, MaxForce, Size, Mass and
                // Description in lanes 1 to 5.
                case "2552":
                    {
                        TranslationalRestraintModel Translational = (TranslationalRestraintModel)Item.Tag;
                        switch (Lane)
                        {
                            case 1:
                                Control.Text = Translational.Stiffness.ToString();
                                break;
                            case 2:
                                Control.Text = Translational.MaxForce.ToString();
                                break;
                            case 3:
                                Control.Text = Translational.Size.ToString();
                                break;
                            case 4:
                                Control.Text = Translational.Mass.ToString();
                                break;
                            case 5:
                                Control.Text = Translational.Description;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // This section row looks up a translation under its own key, unlike the other
                // section rows.
                case "2556":
                    Control.Text = _ObdanixApplication.GetTranslated("2556");
                    Control.FontWeight = FontWeights.Bold;
                    break;
                // Snubber captions. They are identical to the "2548" translational captions,
                // because the snubber rows show the same five fields.
                case "2560":
                    Control.Foreground = _activeValue;
                    switch (Lane)
                    {
                        case 1:
                            Control.Text = _ObdanixApplication.GetTranslated("648");
                            Control.ToolTip = _Model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                            break;
                        case 2:
                            Control.Text = _ObdanixApplication.GetTranslated("2612");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Force);
                            break;
                        case 3:
                            Control.Text = _ObdanixApplication.GetTranslated("400");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 4:
                            Control.Text = _ObdanixApplication.GetTranslated("1532");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 5:
                            Control.Text = _ObdanixApplication.GetTranslated("1308");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670");
                            break;
                        default:
                            break;
                    }
                    break;
                // Values for a snubber, in the same lane order as "2552".
                case "2564":
                    {
                        SnubberModel Snubber = (SnubberModel)Item.Tag;
                        switch (Lane)
                        {
                            case 1:
                                Control.Text = Snubber.Stiffness.ToString();
                                break;
                            case 2:
                                Control.Text = Snubber.MaxForce.ToString();
                                break;
                            case 3:
                                Control.Text = Snubber.Size.ToString();
                                break;
                            case 4:
                                Control.Text = Snubber.Mass.ToString();
                                break;
                            case 5:
                                Control.Text = Snubber.Description;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // Section label for variable spring hangers.
                case "2568":
                    Control.Text = _ObdanixApplication.GetTranslated("2616");
                    Control.FontWeight = FontWeights.Bold;
                    break;
                // Series caption row. Only lanes 1 and 2 get text, and they head the minimum and
                // maximum force cells of the summary row below.
                case "2572":
                    Control.Foreground = _activeValue;
                    if (Lane == 1)
                    {
                        Control.Text = _ObdanixApplication.GetTranslated("2620");
                        Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Force);
                    }
                    else if (Lane == 2)
                    {
                        Control.Text = _ObdanixApplication.GetTranslated("2612");
                        Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Force);
                    }
                    break;
                // Series summary row. Lane 0 shows a fixed, untranslated text in 18-point type.
                // Lanes 1 and 2 show the series' force range on the gray background.
                case "2576":
                    {
                        VariableSpringHangerSerieModel VariableSerieData = (VariableSpringHangerSerieModel)Item.Tag;
                        switch (Lane)
                        {
                            case 0:
                                Control.Text = "SPRING HANGER";
                                Control.FontSize = 18;
                                break;
                            case 1:
                                Control.Background = _inactiveValue;
                                Control.Text = VariableSerieData.MinForce.ToString();
                                break;
                            case 2:
                                Control.Background = _inactiveValue;
                                Control.Text = VariableSerieData.MaxForce.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // Caption row for variable hangers. Lane 1 has a stiffness unit, lanes 2 and 3
                // length units, and lane 4 mass, matching the "1656" values.
                case "2580":
                    Control.Foreground = _activeValue;
                    switch (Lane)
                    {
                        case 1:
                            Control.Text = _ObdanixApplication.GetTranslated("648");
                            Control.ToolTip = _Model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                            break;
                        case 2:
                            Control.Text = _ObdanixApplication.GetTranslated("2628");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 3:
                            Control.Text = _ObdanixApplication.GetTranslated("2632");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 4:
                            Control.Text = _ObdanixApplication.GetTranslated("1532");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 5:
                            Control.Text = _ObdanixApplication.GetTranslated("1308");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670");
                            break;
                        default:
                            break;
                    }
                    break;
                // Section label for constant spring hangers.
                case "2584":
                    Control.Text = _ObdanixApplication.GetTranslated("2636");
                    Control.FontWeight = FontWeights.Bold;
                    break;
                // Same captions and tooltips as "2572", placed above the constant series summary
                // row.
                case "2588":
                    Control.Foreground = _activeValue;
                    if (Lane == 1)
                    {
                        Control.Text = _ObdanixApplication.GetTranslated("2620");
                        Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Force);
                    }
                    else if (Lane == 2)
                    {
                        Control.Text = _ObdanixApplication.GetTranslated("2612");
                        Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Force);
                    }
                    break;
                // Constant series summary. Its layout is identical to "2576", but it casts Tag to
                // ConstantSpringHangerSerieModel.
                case "2592":
                    {
                        ConstantSpringHangerSerieModel ConstantSpring = (ConstantSpringHangerSerieModel)Item.Tag;
                        switch (Lane)
                        {
                            case 0:
                                Control.Text = "SPRING HANGER";
                                Control.FontSize = 18;
                                break;
                            case 1:
                                Control.Background = _inactiveValue;
                                Control.Text = ConstantSpring.MinForce.ToString();
                                break;
                            case 2:
                                Control.Background = _inactiveValue;
                                Control.Text = ConstantSpring.MaxForce.ToString();
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // Caption row for constant hangers. Unlike "2580", lane 1 carries a length unit,
                // because "1652" shows MaxDisplacement there rather than a stiffness.
                case "2596":
                    Control.Foreground = _activeValue;
                    switch (Lane)
                    {
                        case 1:
                            Control.Text = _ObdanixApplication.GetTranslated("2640");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 2:
                            Control.Text = _ObdanixApplication.GetTranslated("2628");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 3:
                            Control.Text = _ObdanixApplication.GetTranslated("2632");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 4:
                            Control.Text = _ObdanixApplication.GetTranslated("1532");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670") + "(" + _Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 5:
                            Control.Text = _ObdanixApplication.GetTranslated("1308");
                            Control.ToolTip = _ObdanixApplication.GetTranslated("670");
                            break;
                        default:
                            break;
                    }
                    break;
                // Values for one constant hanger: MaxDisplacement, HangerSize, CanSize, Mass and
                // Description in lanes 1 to 5.
                case "1652":
                    {
                        ConstantSpringHangerModel ConstantSpring = (ConstantSpringHangerModel)Item.Tag;
                        switch (Lane)
                        {
                            case 1:
                                Control.Text = ConstantSpring.MaxDisplacement.ToString();
                                break;
                            case 2:
                                Control.Text = ConstantSpring.HangerSize.ToString();
                                break;
                            case 3:
                                Control.Text = ConstantSpring.CanSize.ToString();
                                break;
                            case 4:
                                Control.Text = ConstantSpring.Mass.ToString();
                                break;
                            case 5:
                                Control.Text = ConstantSpring.Description;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // Values for one variable hanger. This has the same lane order as "1652", except
                // that lane 1 is Stiffness.
                case "1656":
                    {
                        VariableSpringHangerModel VariableSpring = (VariableSpringHangerModel)Item.Tag;
                        switch (Lane)
                        {
                            case 1:
                                Control.Text = VariableSpring.Stiffness.ToString();
                                break;
                            case 2:
                                Control.Text = VariableSpring.HangerSize.ToString();
                                break;
                            case 3:
                                Control.Text = VariableSpring.CanSize.ToString();
                                break;
                            case 4:
                                Control.Text = VariableSpring.Mass.ToString();
                                break;
                            case 5:
                                Control.Text = VariableSpring.Description;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                // An unknown key leaves the cell as the tree created it.
                default:
                    break;
            }
        }
        /// <summary>
        /// Shows the window modally and blocks until it closes. It returns _Result only when
        /// DialogResult is true, and null otherwise, including when the window is closed without a
        /// result. _Result can still be null after a true result if no support row was clicked.
        /// </summary>
        public SupportBaseModel ShowModal()
        {
            if(this.ShowDialog().Value)
            { 
                return _Result;
            }
            return null;
        }
        /// <summary>
        /// Reports the unit system of the library loaded by the most recent Opened event. It gives
        /// NONE if nothing was opened or the last opened path was not an existing file.
        /// </summary>
        public UNITSYSTEM GetLibraryUnitSystem()
        {
            if (_SupportLibraryModel != null)
                return _SupportLibraryModel.Units;
            return UNITSYSTEM.NONE;
        }
        /// <summary>
        /// Ends the dialog with a true result, so ShowModal returns the current _Result.
        /// </summary>
        private void PopEvent(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Ends the dialog with a false result, so ShowModal returns null whatever was selected.
        /// </summary>
        private void PatchEvent(object sender, RoutedEventArgs e)
        {            
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Updates the selection from a mouse click in the tree. It first clears the result and
        /// hides OK, so a click on a caption, a section row or empty space removes the previous
        /// selection.
        /// </summary>
        private void SetEvent(object sender, MouseButtonEventArgs e)
        {
            _Result = null;
            OKButton.Visibility = Visibility.Hidden;
            // Only clicks that land on a TextBlock cell can select a row. Clicks on other elements
            // stop here with nothing selected.
            if (!(e.Source is TextBlock))
            { 
                return;
            }                        
            // Walks up from the cell to its row. It expects the TextBlock's parent to be an
            // ExtendedGrid whose parent is the ExtendedTreeviewItem, and the casts throw if that
            // layout differs.
            object tmp = ((ExtendedTreeviewItem)((ExtendedGrid)((TextBlock)e.Source).Parent).Parent).Tag;

            // Rows without a Tag, or whose Tag is not a SupportBaseModel, leave the result null
            // and OK hidden. Data rows built in RebuildTree carry their model object here.
            if (tmp is SupportBaseModel)
            {
                _Result = (SupportBaseModel)tmp;
                OKButton.Visibility = Visibility.Visible;
            }
        }
    }
}
