/*
 * Shows a modal picker for one catalogue entry (a valve, flange, bellow or socket type) taken from
 * a component library file. A FileHierarchyPage hosted in HierarchyFrame reports file events
 * through OnEvent. OPEN_FILES filters the files against the pipe library and DN given to the
 * constructor, and REFRESH loads the chosen file into m_Library and calls RebuildTree. RebuildTree
 * fills the tree with rows that carry a type-name string and a Tag object, and the tree calls
 * InitTextBlock for each cell to get its text from that name and Tag. A mouse-button handler
 * records the clicked type row and shows the OK button, and ShowModal returns that row's object
 * only when the dialog closes with a true result.
 */
#pragma warning disable CS1591

namespace Obdanix.MetaPiping.Specification
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Obdanix.Controls;
    using Obdanix.MetaPiping.Core;
    using Obdanix.Treeview;
    using Obdanix.SDK;
    
    /// <summary>
    /// SelectDatabaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDatabaseWindow
    {
        /// <summary>
        /// aComponentType selects which part of the library is listed and which selection field
        /// ShowModal returns. An empty aPipingLibrary or aPipeDN turns off the matching file filter
        /// in OnEvent.
        /// </summary>
        public SelectDatabaseWindow(IObdanixApplication aApplication, ComponentType aComponentType, string aPipingLibrary, string aPipeDN)
        {
            // Runs first so that the named controls used below and in RebuildTree (HierarchyFrame,
            // TreeView, OKButton) exist before any of them is touched.
            InitializeComponent();
            m_Application = aApplication;
            m_ComponentType = aComponentType;
            m_PipingLibrary = aPipingLibrary;
            m_PipeDN = aPipeDN;
            // This Model is used only for its Units, which supply the unit labels shown as
            // tooltips on header cells in InitTextBlock.
            m_Model = new Model();
            // One brush is shared by every header row to colour its cells.
            m_HeaderBrush = new SolidColorBrush(Colors.Blue);
            // The browsed folder is a subfolder of the application's data directory, two levels
            // down. The second level uses the same HiddenString entry that is passed to the page
            // on the next call.
            string directory = Path.Combine(Path.Combine(aApplication.GetDatasDirectory(), Obdanix.Lists.MethodDispatcher.HiddenString(0)), Obdanix.Lists.MethodDispatcher.HiddenString(544));
            m_HierarchyPage = new FileHierarchyPage();
            // OnEvent is handed to the page as its callback, so the page's file events (refresh,
            // remove, open) are routed back into this window.
            m_HierarchyPage.SetApplication(aApplication, directory, Obdanix.Lists.MethodDispatcher.HiddenString(544), OnEvent);
            // The page is only shown once the callbacks are registered, so no event can arrive
            // before the window's state is set.
            HierarchyFrame.NavigationService.Navigate(m_HierarchyPage);
        }

        private IObdanixApplication m_Application;
        private ComponentType m_ComponentType;
        /// <summary>
        /// An empty string means "any DN" in OnEvent and, for flanges only, in RebuildTree. The
        /// valve, bellow and socket lists match it exactly.
        /// </summary>
        private string m_PipeDN;
        /// <summary>
        /// Compared with the loaded library's PipeLibrary in OnEvent. An empty string accepts every
        /// library.
        /// </summary>
        private string m_PipingLibrary;
        private FileHierarchyPage m_HierarchyPage;
        /// <summary>
        /// Reset to null on every rebuild. No other code shown here reads or writes it.
        /// </summary>
        private ExtendedTreeviewItem _FieldState;
        private Model m_Model;
        private SolidColorBrush m_HeaderBrush;
        /// <summary>
        /// The library loaded by the last REFRESH. It is null before any refresh, and also when the
        /// refreshed path is not an existing file.
        /// </summary>
        private ComponentLibraryModel m_Library;
        /// <summary>
        /// Of these four fields, at most one is non-null at a time, because EnableDispatcher clears
        /// all four before it sets the one that matches m_ComponentType.
        /// </summary>
        private ValveTypeItem m_SelectedValve;
        private FlangeTypeItem m_SelectedFlange;
        private BellowTypeItem m_SelectedBellow;
        private SocketTypeItem m_SelectedSocket;
        
        /// <summary>
        /// Callback for FileHierarchyPage. The returned bool is the answer to the event: whether a
        /// path may be removed, or whether a file passes the filter. Events not handled below keep
        /// the default of true.
        /// </summary>
        public bool OnEvent(string aPath, HierarchyEventType aEventType)
        {
            bool result = true;
            
            string path = default;
            
            ComponentLibraryModel lib = default;
            
            switch (aEventType)
            {
                // Loads the selected file and rebuilds the tree. If the path is not an existing
                // file (for example, a folder), m_Library stays null and RebuildTree leaves the
                // tree empty.
                case HierarchyEventType.REFRESH:
                    path = aPath;
                    // Cleared first so a failed File.Exists check does not leave the previous
                    // library on screen or in GetLibraryUnitSystem.
                    this.m_Library = null;
                    if (File.Exists(path))
                    {
                        this.m_Library = new ComponentLibraryModel();
                        this.m_Library.LoadFromFile(path);
                    }
                    RebuildTree();
                    break;
                case HierarchyEventType.REMOVE:
                    // Returns false when the path has the Directory attribute and true for a plain
                    // file, so only files are approved for removal.
                    result = !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
                    break;
                // Filters which files are offered. A path that is not an existing file keeps
                // result true. An existing file is loaded only to test it against the filters.
                case HierarchyEventType.OPEN_FILES:
                    path = aPath;
                    if (File.Exists(path))
                    {
                        lib = new ComponentLibraryModel();
                        lib.LoadFromFile(path);
                        // Example: with m_PipingLibrary "A", a file whose PipeLibrary is "B" is
                        // rejected. It is accepted if PipeLibrary is "A", or if m_PipingLibrary is
                        // empty.
                        if (lib.PipeLibrary == this.m_PipingLibrary ||
                            this.m_PipingLibrary == "")
                        {
                            // Once the library matches, the file must also hold at least one entry
                            // of this component type for m_PipeDN. An empty m_PipeDN passes every
                            // file.
                            result = (this.m_PipeDN == "") ||
                                    lib.ContainsDN(this.m_ComponentType, this.m_PipeDN);
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    break;
            }
            
            return result;
        }
        
        /// <summary>
        /// Rebuilds the whole tree from m_Library for the current component type. Each row gets a
        /// type-name string that InitTextBlock switches on, and type rows get the library object as
        /// Tag, which EnableDispatcher reads back.
        /// </summary>
        private void RebuildTree()
        {
            // The tree is emptied even when no library is loaded, so a failed refresh shows
            // nothing rather than stale rows.
            this.TreeView.Clear();
            this._FieldState = null;
            
            if (this.m_Library != null)
            {
                // Columns1 has one cell, used by the root and by the flange DN rows.
                this.TreeView.Columns1[0].Width = 150;
                // Columns2 has two cells, used by the PN rows: the translated "PN" label in cell 0
                // and the PN value in cell 1.
                this.TreeView.Columns2[0].Width = 150;
                this.TreeView.Columns2.Add(new TreeviewColumn("", 160));
                
                // Columns3 has eight cells (0 to 7), which matches the eight cells set on valve
                // header and valve type rows and the header columns 1 to 7 in InitTextBlock.
                this.TreeView.Columns3[0].Width = 150;
                this.TreeView.Columns3.Add(new TreeviewColumn("", 125));
                this.TreeView.Columns3.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns3.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns3.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns3.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns3.Add(new TreeviewColumn("", 150));
                this.TreeView.Columns3.Add(new TreeviewColumn("", 300));
                
                // Columns4 also has eight cells (0 to 7), used by flange header and flange type
                // rows.
                this.TreeView.Columns4[0].Width = 150;
                this.TreeView.Columns4.Add(new TreeviewColumn("", 125));
                this.TreeView.Columns4.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns4.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns4.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns4.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns4.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns4.Add(new TreeviewColumn("", 300));
                
                // Columns5 has ten cells (0 to 9), used by bellow header and bellow type rows,
                // which set cells 0 to 9.
                this.TreeView.Columns5[0].Width = 150;
                this.TreeView.Columns5.Add(new TreeviewColumn("", 125));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns5.Add(new TreeviewColumn("", 150));
                
                // Columns6 has five cells (0 to 4), used by socket header and socket type rows.
                this.TreeView.Columns6[0].Width = 150;
                this.TreeView.Columns6.Add(new TreeviewColumn("", 125));
                this.TreeView.Columns6.Add(new TreeviewColumn("", 75));
                this.TreeView.Columns6.Add(new TreeviewColumn("", 100));
                this.TreeView.Columns6.Add(new TreeviewColumn("", 300));
                
                // The handler is removed before it is added, so repeated refreshes leave exactly
                // one subscription. Without the removal, each REFRESH would add another call to
                // InitTextBlock for every cell.
                this.TreeView.OnInitTextBlock -= this.InitTextBlock;
                this.TreeView.OnInitTextBlock += this.InitTextBlock;
                
                ExtendedTreeviewItem item1;
                
                // Every branch adds one bold root row and hangs the PN groups below it. Component
                // types not listed here leave the tree with no rows after the column setup.
                switch (this.m_ComponentType)
                {
                    case ComponentType.VALVE:
                        #region Creating fields for valves
                        
                        // currentColumns is set before each new ExtendedTreeviewItem is built, so
                        // each row is built against the column set chosen just before it.
                        this.TreeView.currentColumns = ColumnsIndex.I1;
                        item1 = new ExtendedTreeviewItem(this.TreeView, "RootItem", 0);
                        item1.SetControlType(0, ControlType.CheckBox);
                        this.TreeView.Items.Add(item1);
                        
                        foreach (ValveModel vm in this.m_Library.Valves)
                        {
                            // Valves are listed only for the exact DN. Unlike flanges, an empty
                            // m_PipeDN matches only models whose DN is also empty.
                            if (vm.DN == this.m_PipeDN)
                            {
                                foreach (ValvePressionItem pvalve in vm.Items)
                                {
                                    // Each PN group row carries its ValvePressionItem as Tag.
                                    // InitTextBlock casts it back to show the PN value.
                                    this.TreeView.currentColumns = ColumnsIndex.I2;
                                    ExtendedTreeviewItem vfluid = new ExtendedTreeviewItem(this.TreeView, "PressionItem", 1);
                                    vfluid.Tag = pvalve;
                                    vfluid.SetControlType(0, ControlType.CheckBox);
                                    vfluid.SetControlType(1, ControlType.CheckBox);
                                    item1.Items.Add(vfluid);
                                    
                                    // The header row is added to the PN row before any type rows,
                                    // so it sits above them. Its cells hold column titles, not
                                    // data.
                                    this.TreeView.currentColumns = ColumnsIndex.I3;
                                    ExtendedTreeviewItem pressionItem = new ExtendedTreeviewItem(this.TreeView, "ValveHeaderItem", 2);
                                    pressionItem.SetControlType(0, ControlType.CheckBox);
                                    pressionItem.SetControlType(1, ControlType.CheckBox);
                                    pressionItem.SetControlType(2, ControlType.CheckBox);
                                    pressionItem.SetControlType(3, ControlType.CheckBox);
                                    pressionItem.SetControlType(4, ControlType.CheckBox);
                                    pressionItem.SetControlType(5, ControlType.CheckBox);
                                    pressionItem.SetControlType(6, ControlType.CheckBox);
                                    pressionItem.SetControlType(7, ControlType.CheckBox);
                                    vfluid.Items.Add(pressionItem);
                                    
                                    // No currentColumns change is made inside this loop, so the
                                    // type rows reuse I3 from the header just above and line up
                                    // with its titles. Setting another column set before the loop
                                    // would misalign them.
                                    foreach (ValveTypeItem titem in pvalve.Items)
                                    {
                                        // The Tag holds the ValveTypeItem itself. EnableDispatcher
                                        // detects a selectable row by this Tag's type, so header
                                        // and PN rows, whose Tags differ, cannot be picked.
                                        ExtendedTreeviewItem tItem = new ExtendedTreeviewItem(this.TreeView, "ValveTypeItem", 2);
                                        tItem.Tag = titem;
                                        
                                        tItem.SetControlType(0, ControlType.CheckBox);
                                        tItem.SetControlType(1, ControlType.CheckBox);
                                        tItem.SetControlType(2, ControlType.CheckBox);
                                        tItem.SetControlType(3, ControlType.CheckBox);
                                        tItem.SetControlType(4, ControlType.CheckBox);
                                        tItem.SetControlType(5, ControlType.CheckBox);
                                        tItem.SetControlType(6, ControlType.CheckBox);
                                        tItem.SetControlType(7, ControlType.CheckBox);
                                        
                                        vfluid.Items.Add(tItem);
                                    }
                                }
                            }
                        }
                        #endregion
                        break;
                    case ComponentType.FLANGE:
                        // Flanges add one more level than the other types: root, then one row per
                        // flange DN, then PN groups, then the header and type rows.
                        this.TreeView.currentColumns = ColumnsIndex.I1;
                        item1 = new ExtendedTreeviewItem(this.TreeView, "RootItem", 0);
                        item1.SetControlType(0, ControlType.CheckBox);
                        this.TreeView.Items.Add(item1);
                        
                        foreach (PipeFlange flange in this.m_Library.Flanges)
                        {
                            // Here an empty m_PipeDN lists every flange, so the user can pick
                            // among all DNs. Otherwise only the matching DN appears.
                            if ((flange.DN == this.m_PipeDN) ||
                                (this.m_PipeDN == ""))
                            {
                                this.TreeView.currentColumns = ColumnsIndex.I1;
                                ExtendedTreeviewItem flangeItem = new ExtendedTreeviewItem(this.TreeView, "FlangeItem", 1);
                                flangeItem.Tag = flange;
                                flangeItem.SetControlType(0, ControlType.CheckBox);
                                item1.Items.Add(flangeItem);
                                
                                foreach (FlangePressionItem fpItem in flange.Items)
                                {
                                    this.TreeView.currentColumns = ColumnsIndex.I2;
                                    ExtendedTreeviewItem fitem = new ExtendedTreeviewItem(this.TreeView, "PressionItem", 2);
                                    fitem.Tag = fpItem;
                                    // The flange DN is stored next to the PN item, because the
                                    // FlangePressionItem Tag on its own does not carry the DN of
                                    // its parent row.
                                    fitem.Tag2 = flange.DN;
                                    fitem.SetControlType(0, ControlType.CheckBox);
                                    fitem.SetControlType(1, ControlType.CheckBox);
                                    flangeItem.Items.Add(fitem);
                                    // PN groups start collapsed. With every DN listed, the tree
                                    // shows DN and PN rows first and type tables only when a group
                                    // is opened.
                                    fitem.IsExpanded = false;
                                    
                                    // I4 stays current for the type rows in the loop below, so
                                    // they share this header's eight-column layout.
                                    this.TreeView.currentColumns = ColumnsIndex.I4;
                                    ExtendedTreeviewItem fitem7 = new ExtendedTreeviewItem(this.TreeView, "FlangeHeaderItem", 3);
                                    fitem7.SetControlType(0, ControlType.CheckBox);
                                    fitem7.SetControlType(1, ControlType.CheckBox);
                                    fitem7.SetControlType(2, ControlType.CheckBox);
                                    fitem7.SetControlType(3, ControlType.CheckBox);
                                    fitem7.SetControlType(4, ControlType.CheckBox);
                                    fitem7.SetControlType(5, ControlType.CheckBox);
                                    fitem7.SetControlType(6, ControlType.CheckBox);
                                    fitem7.SetControlType(7, ControlType.CheckBox);
                                    fitem.Items.Add(fitem7);
                                    
                                    foreach (FlangeTypeItem ftItem in fpItem.Types)
                                    {
                                        ExtendedTreeviewItem fitem2 = new ExtendedTreeviewItem(this.TreeView, "FlangeTypeItem", 3);
                                        fitem2.Tag = ftItem;
                                        fitem2.SetControlType(0, ControlType.CheckBox);
                                        fitem2.SetControlType(1, ControlType.CheckBox);
                                        fitem2.SetControlType(2, ControlType.CheckBox);
                                        fitem2.SetControlType(3, ControlType.CheckBox);
                                        fitem2.SetControlType(4, ControlType.CheckBox);
                                        fitem2.SetControlType(5, ControlType.CheckBox);
                                        fitem2.SetControlType(6, ControlType.CheckBox);
                                        fitem2.SetControlType(7, ControlType.CheckBox);
                                        
                                        fitem.Items.Add(fitem2);
                                    }
                                }
                            }
                        }
                        break;
                    case ComponentType.BELLOW:
                        this.TreeView.currentColumns = ColumnsIndex.I1;
                        item1 = new ExtendedTreeviewItem(this.TreeView, "RootItem", 0);
                        item1.SetControlType(0, ControlType.CheckBox);
                        this.TreeView.Items.Add(item1);
                        
                        foreach (BellowModel bmodel in this.m_Library.Bellows)
                        {
                            // Like valves, bellows need an exact DN match, so an empty m_PipeDN
                            // lists only models with an empty DN.
                            if (bmodel.DN == this.m_PipeDN)
                            {
                                foreach (BellowPressionItem bpItem in bmodel.Items)
                                {
                                    this.TreeView.currentColumns = ColumnsIndex.I2;
                                    ExtendedTreeviewItem fitem = new ExtendedTreeviewItem(this.TreeView, "PressionItem", 1);
                                    fitem.Tag = bpItem;
                                    fitem.SetControlType(0, ControlType.CheckBox);
                                    fitem.SetControlType(1, ControlType.CheckBox);
                                    item1.Items.Add(fitem);
                                    // I5 provides the ten-cell layout (type, length, mass,
                                    // pressure area, four stiffnesses, description). It stays
                                    // current for the bellow type rows below.
                                    this.TreeView.currentColumns = ColumnsIndex.I5;
                                    ExtendedTreeviewItem fitem7 = new ExtendedTreeviewItem(this.TreeView, "BellowHeaderItem", 2);
                                    fitem7.SetControlType(0, ControlType.CheckBox);
                                    fitem7.SetControlType(1, ControlType.CheckBox);
                                    fitem7.SetControlType(2, ControlType.CheckBox);
                                    fitem7.SetControlType(3, ControlType.CheckBox);
                                    fitem7.SetControlType(4, ControlType.CheckBox);
                                    fitem7.SetControlType(5, ControlType.CheckBox);
                                    fitem7.SetControlType(6, ControlType.CheckBox);
                                    fitem7.SetControlType(7, ControlType.CheckBox);
                                    fitem7.SetControlType(8, ControlType.CheckBox);
                                    fitem7.SetControlType(9, ControlType.CheckBox);
                                    fitem.Items.Add(fitem7);
                                    
                                    // These rows are added to the same PN row as the header, after
                                    // it, so the header stays first among the children.
                                    foreach (BellowTypeItem btItem in bpItem.Items)
                                    {
                                        ExtendedTreeviewItem fitem2 = new ExtendedTreeviewItem(this.TreeView, "BellowTypeItem", 2);
                                        fitem2.Tag = btItem;
                                        fitem2.SetControlType(0, ControlType.CheckBox);
                                        fitem2.SetControlType(1, ControlType.CheckBox);
                                        fitem2.SetControlType(2, ControlType.CheckBox);
                                        fitem2.SetControlType(3, ControlType.CheckBox);
                                        fitem2.SetControlType(4, ControlType.CheckBox);
                                        fitem2.SetControlType(5, ControlType.CheckBox);
                                        fitem2.SetControlType(6, ControlType.CheckBox);
                                        fitem2.SetControlType(7, ControlType.CheckBox);
                                        fitem2.SetControlType(8, ControlType.CheckBox);
                                        fitem2.SetControlType(9, ControlType.CheckBox);
                                        
                                        fitem.Items.Add(fitem2);
                                    }
                                }
                            }
                        }
                        break;
                    case ComponentType.SOCKET:
                        this.TreeView.currentColumns = ColumnsIndex.I1;
                        item1 = new ExtendedTreeviewItem(this.TreeView, "RootItem", 0);
                        item1.SetControlType(0, ControlType.CheckBox);
                        this.TreeView.Items.Add(item1);

                        foreach (SocketModel smodel in this.m_Library.Sockets)
                        {
                            // Same exact-DN rule as valves and bellows.
                            if (smodel.DN == this.m_PipeDN)
                            {
                                foreach (SocketPressionItem spItem in smodel.Items)
                                {
                                    this.TreeView.currentColumns = ColumnsIndex.I2;
                                    ExtendedTreeviewItem fitem = new ExtendedTreeviewItem(this.TreeView, "PressionItem", 1);
                                    fitem.Tag = spItem;
                                    fitem.SetControlType(0, ControlType.CheckBox);
                                    fitem.SetControlType(1, ControlType.CheckBox);
                                    item1.Items.Add(fitem);
                                    // I6 provides five cells: the "*" marker, then length, mass,
                                    // thickness factor and description. There is no type column,
                                    // unlike the other component kinds.
                                    this.TreeView.currentColumns = ColumnsIndex.I6;
                                    ExtendedTreeviewItem fitem3 = new ExtendedTreeviewItem(this.TreeView, "SocketHeaderItem", 2);
                                    fitem3.SetControlType(0, ControlType.CheckBox);
                                    fitem3.SetControlType(1, ControlType.CheckBox);
                                    fitem3.SetControlType(2, ControlType.CheckBox);
                                    fitem3.SetControlType(3, ControlType.CheckBox);
                                    fitem3.SetControlType(4, ControlType.CheckBox);
                                    fitem.Items.Add(fitem3);

                                    // The socket type rows inherit I6 from the header just above.
                                    foreach (SocketTypeItem spfItem in spItem.Items)
                                    {
                                        ExtendedTreeviewItem fitem5 = new ExtendedTreeviewItem(this.TreeView, "SocketTypeItem", 2);
                                        fitem5.Tag = spfItem;
                                        fitem5.SetControlType(0, ControlType.CheckBox);
                                        fitem5.SetControlType(1, ControlType.CheckBox);
                                        fitem5.SetControlType(2, ControlType.CheckBox);
                                        fitem5.SetControlType(3, ControlType.CheckBox);
                                        fitem5.SetControlType(4, ControlType.CheckBox);
                                        
                                        fitem.Items.Add(fitem5);
                                    }
                                }
                            }
                        } 
                        break;
                }
            }
        }
        
        /// <summary>
        /// Fills one cell as the tree draws it. typeName is the name given when the row was
        /// created, and columnIndex is the cell within that row's column set. Casts of caller.Tag
        /// assume the row was built by RebuildTree with the matching object.
        /// </summary>
        private void InitTextBlock(ExtendedTreeviewItem caller, TextBlock block, string typeName, int columnIndex)
        {
            // The cell's content depends on the row name given in RebuildTree and on the cell
            // index. Any combination not matched below leaves the TextBlock as the tree created
            // it.
            switch (typeName)
            {
                // The root label depends on the component type, and the label is bold for every
                // type. The valve root uses the "Field" key, not a "Valves" key.
                case "RootItem":
                    switch (this.m_ComponentType)
                    {
                        case ComponentType.VALVE:
                            block.Text = this.m_Application.GetTranslated("Widget.ValveTemplateWidget.Field");
                            break;
                        case ComponentType.FLANGE:
                            block.Text = this.m_Application.GetTranslated("Widget.ValveTemplateWidget.Flanges");
                            break;
                        case ComponentType.BELLOW:
                            block.Text = this.m_Application.GetTranslated("Widget.ValveTemplateWidget.Bellows");
                            break;
                        case ComponentType.SOCKET:
                            block.Text = this.m_Application.GetTranslated("Widget.ValveTemplateWidget.Sockets");
                            break;
                    }
                    block.FontWeight = FontWeights.Bold;
                    break;
                    
                // Flange DN rows have one cell, which shows the DN of the PipeFlange stored in
                // Tag.
                case "FlangeItem":
                    {
                        PipeFlange flange = (PipeFlange)caller.Tag;
                        block.Text = flange.DN;
                    }
                    break;
                    
                case "PressionItem":
                    // Cell 0 is the same translated "PN" label for every component type. The break
                    // leaves the outer switch, so the Tag is not read for this cell.
                    if (columnIndex == 0)
                    {
                        block.Text = this.m_Application.GetTranslated("Standard.TextBox.PN");
                        break;
                    }
                    
                    // The Tag's class depends on which branch of RebuildTree built the row, so the
                    // cast is chosen by m_ComponentType rather than by the row name, which every
                    // component type shares.
                    switch (this.m_ComponentType)
                    {
                        case ComponentType.VALVE:
                            ValvePressionItem valvePression = (ValvePressionItem)caller.Tag;
                            block.Text = valvePression.PN;
                            break;
                        case ComponentType.FLANGE:
                            FlangePressionItem flangePression = (FlangePressionItem)caller.Tag;
                            block.Text = flangePression.PN;
                            break;
                        case ComponentType.BELLOW:
                            BellowPressionItem bellowPression = (BellowPressionItem)caller.Tag;
                            block.Text = bellowPression.PN;
                            break;
                        case ComponentType.SOCKET:
                            SocketPressionItem socketPression = (SocketPressionItem)caller.Tag;
                            block.Text = socketPression.PN;
                            break;
                    }
                    break;
                    
                case "ValveHeaderItem":
                    // Header cell 0 has no case, so it keeps its default text. Only the title
                    // cells 1 to 7 are filled.
                    block.Foreground = this.m_HeaderBrush;
                    switch (columnIndex)
                    {
                        case 1:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Type");
                            break;
                        case 2:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Length");
                            // The tooltip shows the unit label from the window's Model, not from
                            // the loaded library. GetLibraryUnitSystem exposes the library's own
                            // system separately.
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 3:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Mass");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 4:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.ThicknessFactor");
                            break;
                        case 5:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.FilledStem");
                            break;
                        case 6:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.Connection");
                            block.ToolTip = this.m_Application.GetTranslated("MetaPiping.Special.Description");
                            break;
                        case 7:
                            block.Text = this.m_Application.GetTranslated("Standard.TextBox.Description");
                            block.ToolTip = this.m_Application.GetTranslated("MetaPiping.Special.Description");
                            break;
                    }
                    break;
                    
                case "ValveTypeItem":
                    {
                        ValveTypeItem valve = (ValveTypeItem)caller.Tag;
                        switch (columnIndex)
                        {
                            // Cell 0 of every type row shows a large "*" as the row marker, where
                            // the header row leaves that cell blank.
                            case 0:
                                block.Text = "*";
                                block.FontSize = 18;
                                break;
                            case 1:
                                // Only type codes 0, 1 and 2 have a translation key. Any other
                                // code leaves the cell's text unchanged.
                                switch (valve.Type)
                                {
                                    case 0:
                                        block.Text = this.m_Application.GetTranslated("MetaPiping.Special.ValveType0");
                                        break;
                                    case 1:
                                        block.Text = this.m_Application.GetTranslated("MetaPiping.Special.ValveType1");
                                        break;
                                    case 2:
                                        block.Text = this.m_Application.GetTranslated("MetaPiping.Special.ValveType2");
                                        break;
                                }
                                break;
                            case 2:
                                block.Text = valve.Length.ToString();
                                break;
                            case 3:
                                block.Text = valve.Mass.ToString();
                                break;
                            case 4:
                                // A zero thickness factor is shown as an empty cell rather than
                                // "0". The same rule is used for flange and socket rows.
                                block.Text = valve.ThicknessFactor != 0 ? valve.ThicknessFactor.ToString() : "";
                                break;
                            case 5:
                                // Only a true FilledStem is shown, as the translated "Yes". False
                                // leaves the cell empty.
                                block.Text = valve.FilledStem ? this.m_Application.GetTranslated("Standard.String.Yes") : "";
                                break;
                            case 6:
                                // The connection code is turned into display text by
                                // ConnectionHelper, using the application for translation.
                                block.Text = ConnectionHelper.GetConnectionTypeString(this.m_Application, valve.Connection);
                                break;
                            case 7:
                                block.Text = valve.Description;
                                break;
                        }
                    }
                    break;
                    
                // Columns 5 and 6 (outside diameter and thickness) both use the Diameter unit
                // label as tooltip.
                case "FlangeHeaderItem":
                    block.Foreground = this.m_HeaderBrush;
                    switch (columnIndex)
                    {
                        case 1:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Type");
                            break;
                        case 2:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Length");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 3:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Mass");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 4:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.ThicknessFactor");
                            break;
                        case 5:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.OutsideDiameter");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Diameter);
                            break;
                        case 6:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.Thickness");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Diameter);
                            break;
                        case 7:
                            block.Text = this.m_Application.GetTranslated("Standard.TextBox.Description");
                            block.ToolTip = this.m_Application.GetTranslated("MetaPiping.Special.Description");
                            break;
                    }
                    break;
                    
                case "FlangeTypeItem":
                    {
                        FlangeTypeItem flangeType = (FlangeTypeItem)caller.Tag;
                        switch (columnIndex)
                        {
                            case 0:
                                block.Text = "*";
                                block.FontSize = 18;
                                break;
                            case 1:
                                // The flange type code is first mapped to a translation key by
                                // PipeFlange, then translated.
                                block.Text = this.m_Application.GetTranslated(PipeFlange.GetFlangeTypeString(flangeType.Type));
                                break;
                            case 2:
                                block.Text = flangeType.Length.ToString();
                                break;
                            case 3:
                                block.Text = flangeType.Mass.ToString();
                                break;
                            case 4:
                                block.Text = flangeType.ThicknessFactor != 0 ? flangeType.ThicknessFactor.ToString() : "";
                                break;
                            case 5:
                                block.Text = flangeType.OutsideDiameter.ToString();
                                break;
                            case 6:
                                block.Text = flangeType.Thickness.ToString();
                                break;
                            case 7:
                                block.Text = flangeType.Description;
                                break;
                        }
                    }
                    break;
                    
                // Column 4 uses the Area unit. Columns 5 and 6 use the translation-stiffness unit,
                // and columns 7 and 8 use the rotation-stiffness unit, matching the data columns
                // of bellow type rows.
                case "BellowHeaderItem":
                    block.Foreground = this.m_HeaderBrush;
                    switch (columnIndex)
                    {
                        case 1:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Type");
                            break;
                        case 2:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Length");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 3:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Mass");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 4:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.PressureArea");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Area);
                            break;
                        case 5:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.AxialStiffness");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                            break;
                        case 6:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.LateralStiffness");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.TranslationStiffness);
                            break;
                        case 7:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.AngularStiffness");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.RotationStiffness);
                            break;
                        case 8:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.TorsionalStiffness");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.RotationStiffness);
                            break;
                        case 9:
                            block.Text = this.m_Application.GetTranslated("Standard.TextBox.Description");
                            block.ToolTip = this.m_Application.GetTranslated("MetaPiping.Special.Description");
                            break;
                    }
                    break;
                    
                case "BellowTypeItem":
                    {
                        BellowTypeItem bellow = (BellowTypeItem)caller.Tag;
                        switch (columnIndex)
                        {
                            case 0:
                                block.Text = "*";
                                block.FontSize = 18;
                                break;
                            case 1:
                                // Like flanges, the bellow type code is mapped to a key by
                                // BellowModel before translation.
                                block.Text = this.m_Application.GetTranslated(BellowModel.GetBellowTypeString(bellow.Type));
                                break;
                            case 2:
                                block.Text = bellow.Length.ToString();
                                break;
                            case 3:
                                // The Mass column of bellows shows DistributedMass, whereas valve,
                                // flange and socket rows show Mass.
                                block.Text = bellow.DistributedMass.ToString();
                                break;
                            case 4:
                                block.Text = bellow.PressureArea.ToString();
                                break;
                            case 5:
                                block.Text = bellow.AxialStiffness.ToString();
                                break;
                            case 6:
                                block.Text = bellow.LateralStiffness.ToString();
                                break;
                            case 7:
                                block.Text = bellow.AngularStiffness.ToString();
                                break;
                            case 8:
                                block.Text = bellow.TorsionalStiffness.ToString();
                                break;
                            case 9:
                                block.Text = bellow.Description;
                                break;
                        }
                    }
                    break;
                    
                // Socket headers have no Type column, so Length starts at column 1. This matches
                // SocketTypeItem cells, where column 1 is Length.
                case "SocketHeaderItem":
                    block.Foreground = this.m_HeaderBrush;
                    switch (columnIndex)
                    {
                        case 1:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Length");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
                            break;
                        case 2:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Simple.Mass");
                            block.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Mass);
                            break;
                        case 3:
                            block.Text = this.m_Application.GetTranslated("MetaPiping.Special.ThicknessFactor");
                            break;
                        case 4:
                            block.Text = this.m_Application.GetTranslated("Standard.TextBox.Description");
                            block.ToolTip = this.m_Application.GetTranslated("MetaPiping.Special.Description");
                            break;
                    }
                    break;
                    
                case "SocketTypeItem":
                    {
                        SocketTypeItem socket = (SocketTypeItem)caller.Tag;
                        switch (columnIndex)
                        {
                            case 0:
                                block.Text = "*";
                                block.FontSize = 18;
                                break;
                            case 1:
                                block.Text = socket.Length.ToString();
                                break;
                            case 2:
                                block.Text = socket.Mass.ToString();
                                break;
                            case 3:
                                block.Text = socket.ThicknessFactor != 0 ? socket.ThicknessFactor.ToString() : "";
                                break;
                            case 4:
                                block.Text = socket.Description;
                                break;
                        }
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Blocks until the window closes. The result is typed object, and its class follows
        /// m_ComponentType: ValveTypeItem, FlangeTypeItem, BellowTypeItem or SocketTypeItem.
        /// </summary>
        public object ShowModal()
        {
            // ShowDialog returns true only after CheckDispatcher sets DialogResult to true.
            // ManageDispatcher, or closing the window another way, leads to the null below.
            if (this.ShowDialog() == true)
            {
                switch (this.m_ComponentType)
                {
                    case ComponentType.VALVE:
                        return this.m_SelectedValve;
                    case ComponentType.FLANGE:
                        return this.m_SelectedFlange;
                    case ComponentType.BELLOW:
                        return this.m_SelectedBellow;
                    case ComponentType.SOCKET:
                        return this.m_SelectedSocket;
                }
            }
            
            // Also reached for a component type with no case in the switch above.
            return null;
        }
        
        /// <summary>
        /// Lets the caller read the unit system of the library the picked entry came from, so its
        /// values can be read in those units. Returns NONE when no library is loaded.
        /// </summary>
        public UNITSYSTEM GetLibraryUnitSystem()
        {
            if (this.m_Library != null)
                return this.m_Library.Units;
            return UNITSYSTEM.NONE;
        }
        
        /// <summary>
        /// Sets a true dialog result, which is what makes ShowModal return the selection.
        /// </summary>
        private void CheckDispatcher(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
        
        /// <summary>
        /// Sets a false dialog result, so ShowModal returns null whatever row was clicked.
        /// </summary>
        private void ManageDispatcher(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        
        /// <summary>
        /// Runs on a mouse-button event in the tree and turns the clicked row into the current
        /// selection. A click on anything other than a type row clears the selection and hides OK.
        /// </summary>
        private void EnableDispatcher(object sender, MouseButtonEventArgs e)
        {
            object tag = null;
            
            // All selections are cleared and OK is hidden before the checks, so a click on a
            // header, PN row or empty space cancels any earlier pick.
            this.m_SelectedValve = null;
            this.m_SelectedFlange = null;
            this.m_SelectedBellow = null;
            this.m_SelectedSocket = null;
            this.OKButton.Visibility = Visibility.Hidden;
            
            // Only clicks whose source is a cell's TextBlock are considered. Clicks on the check
            // boxes or other parts of the tree stop here with nothing selected.
            if (!(e.Source is TextBlock))
                return;
            
            TextBlock block = (TextBlock)e.Source;
            // A cell's TextBlock sits in an ExtendedGrid whose parent is the row, so two Parent
            // steps reach the ExtendedTreeviewItem whose Tag RebuildTree set.
            tag = ((ExtendedTreeviewItem)((ExtendedGrid)block.Parent).Parent).Tag;
            
            // The `as` test accepts only the type-row class of the current component. Header rows
            // have no Tag, and PN and flange DN rows carry other classes, so they leave OK hidden.
            switch (this.m_ComponentType)
            {
                case ComponentType.VALVE:
                    // Example: in VALVE mode, a click on a ValveTypeItem row's Length cell finds
                    // that item as Tag, stores it, and shows OK. A click on its PN row finds a
                    // ValvePressionItem, so the test fails.
                    ValveTypeItem item = tag as ValveTypeItem;

                    if (item != null)
                    {
                        this.m_SelectedValve = (ValveTypeItem)tag;
                        this.OKButton.Visibility = Visibility.Visible;
                    }
                    break;
                case ComponentType.FLANGE:
                    FlangeTypeItem item1 = tag as FlangeTypeItem;

                    if (item1 != null)
                    {
                        this.m_SelectedFlange = (FlangeTypeItem)tag;
                        this.OKButton.Visibility = Visibility.Visible;
                    }
                    break;
                case ComponentType.SOCKET:
                    SocketTypeItem item2 = tag as SocketTypeItem;

                    if (item2 != null)
                    {
                        this.m_SelectedSocket = (SocketTypeItem)tag;
                        this.OKButton.Visibility = Visibility.Visible;
                    }
                    break;
                case ComponentType.BELLOW:
                    BellowTypeItem item3 = tag as BellowTypeItem;

                    if (item3 != null)
                    {
                        this.m_SelectedBellow = (BellowTypeItem)tag;
                        this.OKButton.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }
    }
}
