/*
 * Node table editor page: it lists the model's nodes with coordinates, lumped mass and support
 * label, turns user edits into commands for the command controller, and keeps the drawing's
 * highlight and selection in step with the focused row. Edits arrive in three ways: committed
 * DataGrid cells (OnTextCommitted), Enter in tree-view text boxes (OnTextBoxKeyDown), and button
 * clicks. Every structural change records a target cell in rowIndex and colIndex, then restarts
 * focusTimer, so RebuildGrid puts selection and focus back once the grid has redrawn. The changing
 * flag is raised around the page's own selection work so that SelectionChanged ignores the echo.
 * currentTextBox and currentCommand carry a pending edit from one text box to the next.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaStructure.GridEditor.Windows;
using Obdanix.Treeview;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Draw;
using Color = System.Drawing.Color;

namespace Obdanix.MetaStructure.GridEditor
{
    /// <summary>
    /// Interaction logic for NodePage.xaml
    /// </summary>
    public partial class NodePage : Page
    {
        private GridViewModel gridViewModel;
        /// <summary>
        /// Checked at the top of the focus, text-change and button handlers, which return at once
        /// while it is true.
        /// </summary>
        private bool rendering = false;
        /// <summary>
        /// Raised while this page changes the selection itself, so that SelectionChanged does not
        /// react to notifications the page caused.
        /// </summary>
        private bool changing = false;
        /// <summary>
        /// Maps each initialised tree-view TextBox or Button to the node of its row. Entries are
        /// added with Add, so a control initialised twice with the same key throws; lookups go
        /// through ContainsKey first.
        /// </summary>
        private Dictionary<object, Node> nodeDictionary;
        /// <summary>
        /// The text box that last received a change; when another text box starts changing, this
        /// one gets a synthetic Enter so its pending edit is turned into a command first.
        /// </summary>
        private TextBox currentTextBox;
        /// <summary>
        /// Column and row of currentTextBox, used in OnInitTextBox to find the same cell again when
        /// its text box is recreated; the row comes from the box's MinWidth.
        /// </summary>
        private int currentColumnIndex;
        private int currentRowIndex;
        /// <summary>
        /// Target cell for the next RebuildGrid: row position in the grid's items and column
        /// DisplayIndex, where -1 means no current column.
        /// </summary>
        private int rowIndex;
        private int colIndex;

        /// <summary>
        /// Command built by the last edit; OnTextBoxKeyDown may leave it here unsent, and
        /// OnTextBoxChanged then hands it to the command controller.
        /// </summary>
        private BaseCommand currentCommand;
        /// <summary>
        /// True only while OnTextBoxChanged replays Enter on the previous text box; it tells
        /// OnTextBoxKeyDown to build the command without adding it.
        /// </summary>
        private bool currentTextBoxChanged;

        /// <summary>
        /// One-shot delay before refocusing: each caller stops and restarts it, so several quick
        /// edits lead to a single RebuildGrid 50 ms after the last one.
        /// </summary>
        private DispatcherTimer focusTimer;
        /// <summary>
        /// Optional callback run after a node is picked from the grid; null is allowed and skipped.
        /// </summary>
        private Action ForceActive;

        /// <summary>
        /// Needs a view model that already has its controllers set, because handlers read them on
        /// the first event; the subscription made here is never removed by this page.
        /// </summary>
        public NodePage(GridViewModel aGridViewModel, Action aForceActiveMethod)
        {
            InitializeComponent();
            gridViewModel = aGridViewModel;
            gridViewModel.OnNodeSelectionChanged += OnNodeSelected;

            nodeDictionary = new Dictionary<object, Node>();
            ForceActive = aForceActiveMethod;

            focusTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(50)
            };
            // The tick stops the timer before rebuilding, so each start yields exactly one
            // RebuildGrid.
            focusTimer.Tick += FocusTimer_Tick;
        }

        public void TranslateAll()
        {
            return;
        }

        /// <summary>
        /// Handles the DataGrid row buttons and picks the action from the button's Tag. It expects
        /// the button's DataContext to be an ItemNode. The current cell is saved first so that
        /// branches that do not set a new target refocus where the user was.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            var item = (sender as FrameworkElement)?.DataContext as ItemNode;
            // Cloned so the new node keeps the piping values as they were at click time, even if
            // the spec controller's current values change later.
            CurrentPipingValues currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
            rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
            colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;

            switch (button.Tag)
            {
                case "Del":
                    // A node can only be removed when no element uses it; otherwise the user gets
                    // a translated message and the model stays unchanged.
                    if (item.node.Elements.Count == 0)
                    {

                        currentCommand = new RemoveEmptyNodeCommand(gridViewModel.model, new List<Node>() { item.node });
                        gridViewModel.commandController.AddCommand(currentCommand);
                        return;
                    }
                    else
                    {
                        MessageBox.Show(gridViewModel.application.GetTranslated("This node is used by an element and cannot be removed!"));
                        return;
                    }
                case "Add":
                case "Insert":
                    // Add and Insert share the modal dialog, which is pre-filled with a name from
                    // ModelHelper.CreateNodeName; the coordinates the user enters are passed to
                    // AddNodeCommand unconverted.
                    NewNodeWindow w = new NewNodeWindow(gridViewModel.application, gridViewModel.model, ModelHelper.CreateNodeName());
                    if (w.ShowModal())
                    {
                        w.GetUserValues(out string name, out double x, out double y, out double z);
                        // Insert puts the new node right after the clicked one; for example,
                        // clicking on the node at list position 2 gives index 3. Add passes -1.
                        int index = (string)button.Tag == "Insert" ? gridViewModel.model.Nodes.IndexOf(item.node) + 1 : -1;
                        currentCommand = new AddNodeCommand(gridViewModel.model, x, y, z, name, true, currentPipingValues, index);
                        gridViewModel.commandController.AddCommand(currentCommand);
                        // With -1 the focus goes to the last row, since the node list has already
                        // grown when the command was added; otherwise it goes to the inserted
                        // position.
                        rowIndex = index != -1 ? index : gridViewModel.model.Nodes.Count - 1;
                        colIndex = 4;
                        // Stop then Start restarts the 50 ms wait, so focus moves only after the
                        // grid has taken up the new node.
                        focusTimer.Stop();
                        focusTimer.Start();
                    }
                    else
                    {
                        // On cancel no command is added; only the model's node index is
                        // recalculated.
                        ModelHelper.CalculateNodeIndex(gridViewModel.model);
                    }
                    break;
                case "Restraint":
                    // Selects the node's support in the drawing. changing stays true for the whole
                    // block so SelectionChanged ignores the two notifications sent here.
                    changing = true;
                    gridViewModel.selectionController.UnselectList();
                    gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                    gridViewModel.drawController.currentTool = Obdanix.MetaPiping.Draw.DrawTool.Select;
                    // Only the first restraint on the node is used; with none, the node itself is
                    // selected instead.
                    Restraint restraint = ModelHelper.FindFirstRestraintOnNode(gridViewModel.model, item.node);
                    if (restraint != null)
                    {
                        gridViewModel.selectionController.SetSelectionType(SelectionType.Restraint);
                        gridViewModel.selectionController.AddRestraintToSelection(restraint);
                    }
                    else
                    {
                        gridViewModel.selectionController.SetSelectionType(SelectionType.Node);
                        gridViewModel.selectionController.AddNodeToSelection(item.node);
                    }
                    gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                    changing = false;
                    break;
            }
        }

        /// <summary>
        /// Raised by an ItemNode when a grid cell is committed; the property name picks which model
        /// value to change, and the text is in display units.
        /// </summary>
        private void OnTextCommitted(object sender, string property, string value)
        {
            Node node = ((ItemNode)sender).node;
            double dval;

            switch(property)
            {
                case "Name":
                    // Empty text and an unchanged name are ignored.
                    if (node.Name != value && value != "")
                    {
                        if (!ModelHelper.NodeNameExists(gridViewModel.model, value))
                        {
                            currentCommand = new ModifyNodeNameCommand(gridViewModel.model, node, value);
                            gridViewModel.commandController.AddCommand(currentCommand);
                        }
                        else
                        {
                            MessageBox.Show(gridViewModel.application.GetTranslated("A node with an identical name already exists. Please choose another name."));
                            // Refresh rebuilds the rows from the model, which puts the old name
                            // back in the cell.
                            Refresh();
                        }
                    }
                    break;
                case "X":
                    // The text is converted from display units to MKS before the comparison with
                    // the stored coordinate.
                    dval = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, value);
                    if (node.Coor.X != dval)
                    {
                        // Only the X delta is non-zero; for example, a stored X of 1.0 m and an
                        // entry that converts to 1.5 m moves the node by 0.5, 0, 0.
                        currentCommand = new MoveNodesCommand(gridViewModel.model, new List<Node>() { node }, dval - node.Coor.X, 0, 0, true);
                        gridViewModel.commandController.AddCommand(currentCommand);
                    }
                    break;
                case "Y":
                    dval = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, value);
                    if (node.Coor.Y != dval)
                    {
                        currentCommand = new MoveNodesCommand(gridViewModel.model, new List<Node>() { node }, 0, dval - node.Coor.Y, 0, true);
                        gridViewModel.commandController.AddCommand(currentCommand);
                    }
                    break;
                case "Z":
                    dval = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, value);
                    if (node.Coor.Z != dval)
                    {
                        currentCommand = new MoveNodesCommand(gridViewModel.model, new List<Node>() { node }, 0, 0, dval - node.Coor.Z, true);
                        gridViewModel.commandController.AddCommand(currentCommand);
                    }
                    break;
                case "Mass":
                    dval = gridViewModel.model.Units.ConvertToMKS(UNIT.Mass, value);
                    LumpedMass lumpedMass = ModelHelper.FindLumpMassWithNode(gridViewModel.model, node);
                    // A non-zero mass updates the existing lumped mass or creates one; zero
                    // removes an existing mass; zero with no mass does nothing.
                    if (dval != 0)
                    {
                        if (lumpedMass != null)
                        {
                            // The comparison is on the formatted display string, so a mass that
                            // shows the same text as before counts as unchanged and adds no
                            // command.
                            if (gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Mass, lumpedMass.Mass) != value)
                            {
                                currentCommand = new ModifyLumpedMassCommand(gridViewModel.model, lumpedMass, dval);
                                gridViewModel.commandController.AddCommand(currentCommand);
                            }
                        }
                        else
                        {
                            currentCommand = new AddLumpedMassCommand(gridViewModel.model, node, dval);
                            gridViewModel.commandController.AddCommand(currentCommand);
                        }
                    }
                    else if (lumpedMass != null)
                    {
                        // Reached only when the entered mass converts to zero and the node has a
                        // lumped mass.
                        currentCommand = new RemoveLumpedMassCommand(gridViewModel.model, lumpedMass);
                        gridViewModel.commandController.AddCommand(currentCommand);
                    }
                    break;
            }
        }

        /// <summary>
        /// Keyboard handling for the DataGrid. Down on the last row offers a new node; Tab and the
        /// arrow keys move between cells while a text box is being edited; Enter clicks a button
        /// cell, starts an edit, or commits one. The current cell is read first and the handlers
        /// then change rowIndex and colIndex.
        /// </summary>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
            colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;

            if (e.Key == Key.Down)
            {
                // Both commits run before the dialog opens, so an edit in progress is applied to
                // the old row before the new node is added.
                if (rowIndex == dataGrid.Items.Count - 1)
                {
                    dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    NewNodeWindow win = new NewNodeWindow(gridViewModel.application, gridViewModel.model, ModelHelper.CreateNodeName());
                    if (win.ShowModal())
                    {
                        win.GetUserValues(out string name, out double x, out double y, out double z);
                        CurrentPipingValues currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
                        currentCommand = new AddNodeCommand(gridViewModel.model, x, y, z, name, true, currentPipingValues, -1);
                        gridViewModel.commandController.AddCommand(currentCommand);
                        // The new node is appended, so the row after the old last row is the new
                        // one; column 4 is then focused.
                        rowIndex++;
                        colIndex = 4;
                    }
                    else
                    {
                        ModelHelper.CalculateNodeIndex(gridViewModel.model);
                    }
                    e.Handled = true;
                    // The timer restarts even when the dialog is cancelled, which puts focus back
                    // on the cell the user left.
                    focusTimer.Stop();
                    focusTimer.Start();
                    return;
                }
            }

            // These keys are taken over only while a TextBox has focus, so navigation outside edit
            // mode is left to the DataGrid.
            if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
            {
                if (Keyboard.FocusedElement is TextBox)
                {
                    dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    e.Handled = true;

                    // The column only moves while colIndex is between 0 and Columns.Count - 2. For
                    // example, with 7 columns, Right from 5 goes to 6, while at 6 nothing moves.
                    // Left from 0 gives -1, and RebuildGrid then finds no column and does nothing.
                    if (colIndex > -1 && colIndex < dataGrid.Columns.Count - 1)
                    {
                        // Any Shift-modified key moves left, so Shift+Tab steps back; Up and Down
                        // are kept within the first and last row.
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift || e.Key == Key.Left)
                            colIndex--;
                        else if (e.Key == Key.Tab || e.Key == Key.Right)
                            colIndex++;
                        else if (e.Key == Key.Down)
                        {
                            if (rowIndex < dataGrid.Items.Count - 1)
                                rowIndex++;
                        }
                        else if (e.Key == Key.Up)
                        {
                            if (rowIndex > 0)
                                rowIndex--;
                        }
                    }
                    focusTimer.Stop();
                    focusTimer.Start();
                    return;
                }
            }

            // From here on only Enter is handled; every other key goes on to the DataGrid.
            if (e.Key != Key.Return)
                return;

            DependencyObject focusedElement = Keyboard.FocusedElement as DependencyObject;
            var dataGridCellInfo = dataGrid.CurrentCell;
            var column = dataGridCellInfo.Column;
            var item = dataGridCellInfo.Item;
            var row = dataGrid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
            bool isTextboxFocused = Keyboard.FocusedElement is TextBox;

            Button button = null;

            // When the row container exists, the button is looked for inside the current cell;
            // otherwise the search walks up from the focused element.
            if (row != null)
            {
                var presenter = FindVisualChild<DataGridCellsPresenter>(row);
                var cell = column.GetCellContent(row)?.Parent as DataGridCell;
                button = FindVisualChild<Button>(cell);
            }
            else
                button = FindParent<Button>(focusedElement);

            // Raising ClickEvent runs the button's Click handlers just as a mouse click would.
            if (button != null)
            {
                // Simuleer de klik op de knop
                button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }
            else if (!isTextboxFocused)
            {
                // Als de cel geen knop bevat, laat DataGrid normaal bewerken
                dataGrid.BeginEdit(e);
                e.Handled = true;
            }
            else
            {
                // Enter inside a text box commits the edit and then refocuses the same cell
                // through the timer, because rowIndex and colIndex were not changed.
                dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                e.Handled = true;
                focusTimer.Stop();
                focusTimer.Start();
            }
        }

        /// <summary>
        /// Puts each newly current cell into edit mode, except the button columns.
        /// </summary>
        private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            var dg = (DataGrid)sender;

            // voorkom edit-mode in kolommen die je niet wilt
            var colHeader = dg.CurrentCell.Column?.Header?.ToString();
            // The match is on the exact header text, so renaming one of these headers would make
            // its column editable.
            if (colHeader == "Restraint" || colHeader == "Del" || colHeader == "Insert ➡")
                return;

            // Queued at Background priority so that BeginEdit runs after the current-cell change
            // has finished.
            dg.Dispatcher.BeginInvoke(new Action(() => dg.BeginEdit()),
                                      System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T, not the child
        /// itself, or null at the root.
        /// </summary>
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is T typedParent)
                    return typedParent;
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant of type T; a null parent
        /// or no match gives null.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T t) return t;
                var grandChild = FindVisualChild<T>(child);
                if (grandChild != null) return grandChild;
            }
            return null;
        }

        /// <summary>
        /// Focusing and selecting all text as soon as an editing box loads means typing replaces
        /// the old value.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            textBox.Focus();
            textBox.SelectAll();
        }

        /// <summary>
        /// Runs when the view model reports a new grid node. It clears the drawing's selection and
        /// highlight; for a non-null item it highlights the node in fuchsia, centres the view on
        /// it, and hides the left-up frame. It always ends with a redraw and Node selection mode.
        /// </summary>
        private void OnNodeSelected(ItemNode item)
        {
            gridViewModel.selectionController.UnselectList();
            gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
            gridViewModel.drawController.UncolorList();

            if (item != null)
            {
                Node node = item.node;
                // The highlight and centring are skipped when the node is already in the colored
                // list.
                if (gridViewModel.drawController.coloredNodes.Any(cn => cn.node == node) == false)
                {
                    gridViewModel.drawController.AddNodeToColorList(node, Color.Fuchsia, 10);
                    gridViewModel.drawController.CenterViewToSelected(new List<object>() { node }, true);
                }
                gridViewModel.HideLeftUpFrame();
            }

            gridViewModel.drawController.InvalidateScene(false);

            // Run after the scene is invalidated, so the host is activated with the new highlight
            // already queued.
            if (ForceActive != null)
                ForceActive();

            // Set last, after the selection list was emptied, so later picks in the drawing target
            // nodes.
            gridViewModel.selectionController.SetSelectionType(SelectionType.Node);
        }

        /// <summary>
        /// Despite the timer being restarted, this runs once per burst of edits.
        /// </summary>
        private void FocusTimer_Tick(object sender, EventArgs e)
        {
            focusTimer.Stop();
            RebuildGrid();
        }

        /// <summary>
        /// Restores selection, current cell and keyboard focus at rowIndex and colIndex in two
        /// dispatcher passes. The first, at Render priority, scrolls the row into view. The second,
        /// at the lower Loaded priority, runs after the layout that scroll triggers, when the row
        /// containers exist.
        /// </summary>
        private void RebuildGrid()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var grid = dataGrid;
                // An out-of-range row, such as -1 when nothing was current, ends the restore
                // silently.
                if (rowIndex < 0 || rowIndex >= grid.Items.Count)
                    return;

                var item = grid.Items[rowIndex];
                // Columns are matched by DisplayIndex, the same value the key handlers store, so a
                // missing column also ends the restore.
                var column = grid.Columns.FirstOrDefault(c => c.DisplayIndex == colIndex);
                if (column is null)
                    return;

                // Zorg eerst dat de rij ZICHTBAAR is (scroll)
                grid.ScrollIntoView(item, column);

                // Doe het STATE-werk met lagere prioriteit (na Loaded)
                grid.Dispatcher.BeginInvoke(new Action(() =>
                {
                    grid.SelectedItem = item;
                    grid.CurrentCell = new DataGridCellInfo(item, column);
                    grid.UpdateLayout(); // forceert visual tree build op deze tick

                    // Eventueel focus op de cel zetten (optioneel)
                    if (grid.ItemContainerGenerator.ContainerFromItem(item) is DataGridRow row)
                        GetCell(grid, row, column.DisplayIndex)?.Focus();

                }), DispatcherPriority.Loaded);
            }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Returns the DataGridCell at columnIndex in a realised row, or null. If the row has no
        /// cells presenter yet, its template is applied once and the search is retried.
        /// </summary>
        private DataGridCell GetCell(DataGrid grid, DataGridRow row, int columnIndex)
        {
            if (row == null) return null;

            var presenter = FindVisualChild<DataGridCellsPresenter>(row);
            if (presenter == null)
            {
                // forceer algemene visual bouw als nodig
                row.ApplyTemplate();
                presenter = FindVisualChild<DataGridCellsPresenter>(row);
            }
            if (presenter == null) return null;

            return presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
        }

        #region NodeTreeView
        /// <summary>
        /// Rebuilds the bound Nodes collection from the model and formats every value in the
        /// current display units. Each new ItemNode gets OnTextCommitted, so grid edits reach the
        /// model.
        /// </summary>
        public void Refresh()
        {
            this.DataContext = gridViewModel;
            gridViewModel.Nodes.Clear();

            int count = gridViewModel.model.Nodes.Count;
            int index = 0;
            // An empty model still shows one placeholder row with no node, so the grid always has
            // a row to edit or add from.
            if (gridViewModel.model.Nodes.Count == 0)
            {
                ItemNode placeHolder = new ItemNode(null, false);
                placeHolder.IsPlaceholder = true;
                gridViewModel.Nodes.Add(placeHolder);
            }
            else
            {
                foreach (Node node in gridViewModel.model.Nodes)
                {
                    index++;
                    // The second argument is true for every node except the last; for example,
                    // with 3 nodes the values are true, true, false.
                    ItemNode item = new ItemNode(node, index != count);
                    item.Name = node.Name;
                    item.X = gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Length, node.Coor.X);
                    item.Y = gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Length, node.Coor.Y);
                    item.Z = gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Length, node.Coor.Z);
                    LumpedMass lumpedMass = ModelHelper.FindLumpMassWithNode(gridViewModel.model, node);
                    // A node without a lumped mass shows an empty mass cell, which OnTextCommitted
                    // reads as zero.
                    item.Mass = lumpedMass != null ? gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Mass, lumpedMass.Mass) : "";
                    Restraint restraint = ModelHelper.FindFirstRestraintOnNode(gridViewModel.model, node);
                    // The label comes from the first restraint only: an AnchorPlate gives "Anchor
                    // plate", any other restraint gives "Anchor", and none gives an empty string.
                    item.Restraint = restraint != null ? restraint is AnchorPlate ? gridViewModel.application.GetTranslated("Anchor plate") : gridViewModel.application.GetTranslated("Anchor") : "";
                    item.OnTextCommitted += OnTextCommitted;
                    gridViewModel.Nodes.Add(item);
                }
            }
        }

        /// <summary>
        /// Fills the header texts of the tree view's "Nodes" row for columns 0 to 5; any other item
        /// or column is left untouched.
        /// </summary>
        private void OnInitTextBlock(ExtendedTreeviewItem sender, TextBlock text, string aItemName, int aColumnIndex)
        {
            if (aItemName == "Nodes")
            {
                switch (aColumnIndex)
                {
                    case 0:
                        text.Text = gridViewModel.application.GetTranslated("Name");
                        text.FontWeight = FontWeights.Bold;
                        break;
                    case 1:
                        // The length headers are fixed text, while the mass header takes its unit
                        // label from the model's current units.
                        text.Text = "X (m)";
                        text.FontWeight = FontWeights.Bold;
                        break;
                    case 2:
                        text.Text = "Y (m)";
                        text.FontWeight = FontWeights.Bold;
                        break;
                    case 3:
                        text.Text = "Z (m)";
                        text.FontWeight = FontWeights.Bold;
                        break;
                    case 4:
                        text.Text = gridViewModel.application.GetTranslated("Mass (") + gridViewModel.model.Units.GetUnitLabel(UNIT.Mass) + ")";
                        text.FontWeight = FontWeights.Bold;
                        break;
                    case 5:
                        text.Text = gridViewModel.application.GetTranslated("Support (click to edit)");
                        text.FontWeight = FontWeights.Bold;
                        break;
                }
            }
        }

        /// <summary>
        /// Initialises a tree-view text box for a "Node" row. The row's node is read from the
        /// item's Tag and the row number from Tag2.
        /// </summary>
        private void OnInitTextBox(ExtendedTreeviewItem sender, TextBox text, string aItemName, int aColumnIndex)
        {
            // Detach then attach, so a text box initialised more than once still has a single key
            // handler.
            text.PreviewKeyDown -= OnTextBoxKeyDown;
            text.PreviewKeyDown += OnTextBoxKeyDown;

            if (aItemName == "Node")
            {
                Node node = (Node)((FrameworkElement)sender).Tag;
                // MinWidth also carries the row number, which OnTextBoxChanged and the check below
                // read back.
                text.MinWidth = (int)sender.Tag2;
                // When the text box being edited is recreated, currentTextBox is pointed at the
                // new control so the pending edit stays attached to the right cell.
                if (aColumnIndex == currentColumnIndex && (int)text.MinWidth == currentRowIndex)
                    currentTextBox = text;
                // The handlers use this mapping to find the node from the text box alone.
                nodeDictionary.Add(text, node);
                switch (aColumnIndex)
                {
                    case 0:
                        text.Text = node.Name;
                        break;
                    case 1:
                        // Coordinates show three decimals in display units; for example, 1.23456
                        // shows as "1.235".
                        text.Text = gridViewModel.model.Units.ConvertFromMKS(UNIT.Length, node.Coor.X).ToString("F3");
                        break;
                    case 2:
                        text.Text = gridViewModel.model.Units.ConvertFromMKS(UNIT.Length, node.Coor.Y).ToString("F3");
                        break;
                    case 3:
                        text.Text = gridViewModel.model.Units.ConvertFromMKS(UNIT.Length, node.Coor.Z).ToString("F3");
                        break;
                    case 4:
                        LumpedMass lumpedMass = ModelHelper.FindLumpMassWithNode(gridViewModel.model, node);
                        text.Text = lumpedMass != null ? gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Mass, lumpedMass.Mass) : "";
                        break;
                }
            }
        }

        /// <summary>
        /// Gives the tree-view buttons their content: an add icon on the "Nodes" header, and for
        /// "Node" rows the support label in column 5 and a delete icon in column 6.
        /// </summary>
        private void OnInitButton(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex)
        {
            // Same detach-then-attach pattern as the text boxes, which keeps one focus handler per
            // button.
            aButton.GotFocus -= OnButtonGotFocus;
            aButton.GotFocus += OnButtonGotFocus;

            switch(aItemName)
            {
                case "Nodes":
                    BitmapImage logo_1 = new BitmapImage();
                    logo_1.BeginInit();
                    logo_1.UriSource = new Uri("/Obdanix.MetaStructure.GridEditor;component/Resources/add16x16.png", UriKind.Relative);
                    logo_1.EndInit();
                    Image image_1 = new Image();
                    image_1.Width = 16;
                    image_1.Height = 16;
                    image_1.Source = logo_1;
                    aButton.Content = image_1;
                    return;
                case "Node":
                    Node node = (Node)((FrameworkElement)sender).Tag;
                    // Only "Node" buttons are mapped, so OnButtonGotFocus ignores the header
                    // button.
                    nodeDictionary.Add(aButton, node);
                    switch (aColumnIndex)
                    {
                        case 5:
                            Restraint restraint = ModelHelper.FindFirstRestraintOnNode(gridViewModel.model, node);
                            aButton.Content = restraint != null ? restraint is AnchorPlate ? gridViewModel.application.GetTranslated("Anchor plate") : gridViewModel.application.GetTranslated("Anchor") : "";
                            aButton.BorderBrush = Brushes.Silver;
                            break;
                        case 6:
                            BitmapImage logo = new BitmapImage();
                            logo.BeginInit();
                            logo.UriSource = new Uri("/Obdanix.MetaStructure.GridEditor;component/Resources/del16x16.png", UriKind.Relative);
                            logo.EndInit();
                            Image image = new Image();
                            image.Width = 16;
                            image.Height = 16;
                            image.Source = logo;
                            aButton.Content = image;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Highlights and centres on the row's node when one of its buttons gets focus, unless that
        /// node is already highlighted.
        /// </summary>
        private void OnButtonGotFocus(object sender, RoutedEventArgs e)
        {
            if (rendering)
                return;

            Button button = (Button)sender;

            if (nodeDictionary.ContainsKey(button))
            {
                Node node = nodeDictionary[button];
                if (gridViewModel.drawController.coloredNodes.Any(cn => cn.node == node) == false)
                {
                    gridViewModel.drawController.UncolorList();
                    gridViewModel.drawController.AddNodeToColorList(node, Color.Fuchsia, 10);
                    gridViewModel.drawController.CenterViewToSelected(new List<object>() { node }, true);
                    gridViewModel.drawController.InvalidateScene(false);
                }
            }
        }

        /// <summary>
        /// Runs when a tree-view text box starts changing. If another box was being edited, Enter
        /// is replayed on it with currentTextBoxChanged set, so OnTextBoxKeyDown builds that edit's
        /// command without adding it. The command is added further down, after this box becomes
        /// current.
        /// </summary>
        private void OnTextBoxChanged(ExtendedTreeviewItem sender, TextBox aEdit, string aItemName, int aColumnIndex)
        {
            if (rendering)
                return;

            gridViewModel.HideLeftUpFrame();

            changing = true;
            currentTextBoxChanged = false;
            currentCommand = null;
            if (currentTextBox != null)
            {
                if (currentTextBox != aEdit)
                {
                    // Set before the replay because OnTextBoxKeyDown reads it; the old
                    // currentColumnIndex is still in place, so the replayed Enter is read against
                    // the previous cell's column.
                    currentTextBoxChanged = true;
                    KeyboardDevice targetDevice = Keyboard.PrimaryDevice;
                    if (targetDevice != null)
                    {
                        var source = PresentationSource.FromVisual(currentTextBox);
                        if (source != null)
                        {
                            // A PreviewKeyDown event raised straight on the previous box; it goes
                            // through OnTextBoxKeyDown, which the box was given in OnInitTextBox.
                            var eventArgs = new KeyEventArgs(targetDevice, source, 0, Key.Return)
                            {
                                RoutedEvent = Keyboard.PreviewKeyDownEvent
                            };
                            currentTextBox.RaiseEvent(eventArgs);
                        }
                    }
                }
            }

            // The replay is finished, so the new box becomes current with its own column and row.
            changing = true;
            currentTextBoxChanged = false;
            currentTextBox = aEdit;
            currentColumnIndex = aColumnIndex;
            currentRowIndex = (int)(aEdit.MinWidth);

            Node node = (Node)((FrameworkElement)sender).Tag;
            if (gridViewModel.drawController.coloredNodes.Any(cn => cn.node == node) == false)
            {
                gridViewModel.selectionController.UnselectList();
                gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                gridViewModel.drawController.UncolorList();
                gridViewModel.drawController.AddNodeToColorList(node, Color.Fuchsia, 10);
                gridViewModel.drawController.CenterViewToSelected(new List<object>() { node }, true);
                gridViewModel.drawController.InvalidateScene(false);
            }

            // Set only when the replay produced an edit; adding it here applies the previous
            // cell's change before focus is restored.
            if (currentCommand != null)
            {
                gridViewModel.commandController.AddCommand(currentCommand);
                currentCommand = null;
                focusTimer.Stop();
                focusTimer.Start();
            }

            changing = false;
        }

        /// <summary>
        /// Applies a tree-view text box edit on Enter, using currentColumnIndex to pick the field.
        /// Name, coordinates and mass each become a command; while currentTextBoxChanged is true
        /// the command stays in currentCommand for OnTextBoxChanged to add.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            changing = true;
            TextBox textBox = (TextBox)sender;

            // Only boxes initialised by OnInitTextBox are in the map; any other box is ignored.
            if (!nodeDictionary.ContainsKey(sender))
                return;

            Node node = nodeDictionary[sender];
            currentCommand = null;

            if (e.Key == Key.Return)
            {
                // The column comes from the page state and not from the box, so it must match the
                // box that raised the key.
                switch (currentColumnIndex)
                {
                    case 0:
                        if (node.Name != textBox.Text)
                        {
                            if (!ModelHelper.NodeNameExists(gridViewModel.model, textBox.Text))
                            {
                                currentCommand = new ModifyNodeNameCommand(gridViewModel.model, node, textBox.Text);
                                // During a replay the command is left for OnTextBoxChanged, so it
                                // is not added twice.
                                if (!currentTextBoxChanged)
                                {
                                    gridViewModel.commandController.AddCommand(currentCommand);
                                    focusTimer.Stop();
                                    focusTimer.Start();
                                }
                            }
                            else
                            {
                                MessageBox.Show(gridViewModel.application.GetTranslated("A node with an identical name already exists. Please choose another name."));
                                textBox.Text = node.Name;
                            }
                        }
                        break;
                    case 1:
                        double value = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, textBox.Text);
                        if (node.Coor.X != value)
                        {
                            currentCommand = new MoveNodesCommand(gridViewModel.model, new List<Node> { node }, value - node.Coor.X, 0, 0, true);
                            if (!currentTextBoxChanged)
                            {
                                gridViewModel.commandController.AddCommand(currentCommand);
                                // After the command the text is rewritten in the three-decimal
                                // display format, so the box shows the value as stored.
                                textBox.Text = gridViewModel.model.Units.ConvertFromMKS(UNIT.Length, value).ToString("F3");
                                focusTimer.Stop();
                                focusTimer.Start();
                            }
                        }
                        break;
                    case 2:
                        value = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, textBox.Text);
                        if (node.Coor.Y != value)
                        {
                            value = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, textBox.Text);
                            currentCommand = new MoveNodesCommand(gridViewModel.model, new List<Node> { node }, 0, value - node.Coor.Y, 0, true);
                            if (!currentTextBoxChanged)
                            {
                                gridViewModel.commandController.AddCommand(currentCommand);
                                textBox.Text = gridViewModel.model.Units.ConvertFromMKS(UNIT.Length, value).ToString("F3");
                                focusTimer.Stop();
                                focusTimer.Start();
                            }
                        }
                        break;
                    case 3:
                        value = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, textBox.Text);
                        if (node.Coor.Z != value)
                        {
                            value = gridViewModel.model.Units.ConvertToMKS(UNIT.Length, textBox.Text);
                            currentCommand = new MoveNodesCommand(gridViewModel.model, new List<Node> { node }, 0, 0, value - node.Coor.Z, true);
                            if (!currentTextBoxChanged)
                            {
                                gridViewModel.commandController.AddCommand(currentCommand);
                                textBox.Text = gridViewModel.model.Units.ConvertFromMKS(UNIT.Length, value).ToString("F3");
                                focusTimer.Stop();
                                focusTimer.Start();
                            }
                        }
                        break;
                    case 4:
                        value = gridViewModel.model.Units.ConvertToMKS(UNIT.Mass, textBox.Text);
                        LumpedMass lumpedMass = ModelHelper.FindLumpMassWithNode(gridViewModel.model, node);
                        // Same rule as OnTextCommitted: a non-zero value adds or modifies, and
                        // zero removes an existing mass.
                        if (value != 0)
                        {
                            if (lumpedMass != null)
                            {
                                // An unchanged display string builds no command, and the null
                                // check below then skips adding.
                                if (gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Mass, lumpedMass.Mass) != textBox.Text)
                                    currentCommand = new ModifyLumpedMassCommand(gridViewModel.model, lumpedMass, value);
                                if (currentCommand != null && !currentTextBoxChanged)
                                {
                                    gridViewModel.commandController.AddCommand(currentCommand);
                                    focusTimer.Stop();
                                    focusTimer.Start();
                                }
                            }
                            else
                            {
                                currentCommand = new AddLumpedMassCommand(gridViewModel.model, node, value);
                                if (!currentTextBoxChanged)
                                {
                                    gridViewModel.commandController.AddCommand(currentCommand);
                                    focusTimer.Stop();
                                    focusTimer.Start();
                                }
                            }
                        }
                        else if (lumpedMass != null)
                        {
                            currentCommand = new RemoveLumpedMassCommand(gridViewModel.model, lumpedMass);
                            if (!currentTextBoxChanged)
                            {
                                gridViewModel.commandController.AddCommand(currentCommand);
                                focusTimer.Stop();
                                focusTimer.Start();
                            }
                        }
                        // The mass text is normalised on every Enter path: empty for zero,
                        // otherwise the formatted display value.
                        textBox.Text = value == 0 ? "" : gridViewModel.model.Units.ConvertFromMKSToString(UNIT.Mass, value);
                        break;
                }
            }
            changing = false;
        }

        /// <summary>
        /// Handles tree-view button clicks: the "Nodes" header adds a node, and on a "Node" row
        /// column 5 selects its support while column 6 deletes it.
        /// </summary>
        private void OnButtonClick(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex)
        {
            if (rendering)
                return;

            changing = true;

            switch (aItemName)
            {
                case "Nodes":
                    CurrentPipingValues currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
                    // A header click appends a node at the origin with an empty name; the
                    // selection is then cleared.
                    BaseCommand command = new AddNodeCommand(gridViewModel.model, 0, 0, 0, "", true, currentPipingValues, -1);
                    gridViewModel.commandController.AddCommand(command);
                    gridViewModel.selectionController.UnselectList();
                    gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                    break;
                case "Node":
                    Node node = (Node)((FrameworkElement)sender).Tag;
                    switch(aColumnIndex)
                    {
                        case 5:
                            gridViewModel.selectionController.UnselectList();
                            gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                            gridViewModel.drawController.currentTool = Obdanix.MetaPiping.Draw.DrawTool.Select;
                            Restraint restraint = ModelHelper.FindFirstRestraintOnNode(gridViewModel.model, node);
                            if (restraint != null)
                            {
                                gridViewModel.selectionController.SetSelectionType(SelectionType.Restraint);
                                gridViewModel.selectionController.AddRestraintToSelection(restraint);
                            }
                            else
                            {
                                gridViewModel.selectionController.SetSelectionType(SelectionType.Node);
                                gridViewModel.selectionController.AddNodeToSelection(node);
                            }
                            gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                            break;
                        case 6:
                            // As in Button_Click, only a node with no elements can be removed.
                            if (node.Elements.Count == 0)
                            {
                                command = new RemoveEmptyNodeCommand(gridViewModel.model, new List<Node>() { node });
                                gridViewModel.commandController.AddCommand(command);
                                gridViewModel.selectionController.UnselectList();
                                gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
                            }
                            else
                            {
                                MessageBox.Show(gridViewModel.application.GetTranslated("This node is used by an element and cannot be removed!"));
                            }
                            break;
                    }
                    break;
            }
            changing = false;
        }

        /// <summary>
        /// Inserts a new node at the origin directly after the clicked row's node, using the
        /// current piping values.
        /// </summary>
        private void OnInsertButtonClick(ExtendedTreeviewItem sender, Button aButton, string aItemName)
        {
            if (rendering)
                return;

            changing = true;

            if (aItemName == "Node")
            {
                Node node = (Node)((FrameworkElement)sender).Tag;
                // One past the clicked node's position; for example, a node at position 0 puts the
                // new node at 1.
                int index = gridViewModel.model.Nodes.IndexOf(node) + 1;
                CurrentPipingValues currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
                AddNodeCommand command = new AddNodeCommand(gridViewModel.model, 0, 0, 0, "", true, currentPipingValues, index);
                gridViewModel.commandController.AddCommand(command);
                gridViewModel.selectionController.UnselectList();
                gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
            }
            changing = false;
        }

        /// <summary>
        /// Leaving the tree view removes the hover highlight from the drawing.
        /// </summary>
        private void OnMouseLeaveTreeView(object sender, MouseEventArgs e)
        {
            gridViewModel.drawController.UncolorList();
            gridViewModel.drawController.InvalidateScene(false);
        }
        #endregion

        /// <summary>
        /// Called when the drawing's selection changes; when exactly one node is selected, the page
        /// moves the grid to that node's row, column 0.
        /// </summary>
        public void SelectionChanged()
        {
            // Ignored while the page is changing the selection itself or a mouse button is still
            // held, so a selection still being made does not move the grid.
            if (changing || gridViewModel.selectionController.mouseButtonState == MouseButtonState.Pressed)
                return;

            if (gridViewModel.selectionController.selectedList.Count == 1)
            {
                object node = gridViewModel.selectionController.selectedList[0];
                if (node is Node foundNode)
                {

                    // The row is found by reference to the model node; a node with no row leaves
                    // the grid selection as it is.
                    ItemNode item = gridViewModel.Nodes.FirstOrDefault(x => x.node == foundNode);
                    if (item != null)
                    {
                        gridViewModel.SelectedNode = item;
                        rowIndex = gridViewModel.Nodes.IndexOf(item);
                        colIndex = 0;
                        focusTimer.Stop();
                        focusTimer.Start();
                        return;
                    }
                    return;
                }
            }
            // No selection, several items, or a single non-node item clears the grid's selected
            // node.
            gridViewModel.SelectedNode = null;
        }

        public void RefreshHeader()
        {
        }
    }
}
