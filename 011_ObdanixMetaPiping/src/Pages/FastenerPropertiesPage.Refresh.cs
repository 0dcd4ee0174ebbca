/*
 * Refresh rebuilds the fastener property grid from scratch. It records which items are expanded
 * and clears the TreeView, then defines seven column layouts and wires the page's cell handlers.
 * After that it adds top-level sections with nested rows whose cells are labels, text boxes, combo
 * boxes or checkboxes. Refresh itself fixes only the shape of the grid: cell contents arrive
 * through the Init handlers attached here, and user input returns through the Changed and Clicked
 * handlers. The shape needs m_FastenerModel and its fastener to be non-null, and one row also
 * depends on whether five paired fastener values differ.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obdanix.Controls;
using Obdanix.Lists;
using Obdanix.SDK;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Pages
{
    public partial class FastenerPropertiesPage : Page
    {
        
        #region Code
        /// <summary>
        /// The JIT is told never to inline Refresh, so every caller reaches it as a separate method
        /// call. Refresh can run repeatedly: each call clears the tree's items and, when a model is
        /// present, builds them all again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Refresh()
        {
            // When MethodDispatcher.DeleteEvent(124) returns true, Refresh leaves at once. Nothing
            // is memorized, cleared or rebuilt, and _IsRefreshing keeps whatever value it already
            // had.
            if (MethodDispatcher.DeleteEvent(124))
                return;

            // _IsRefreshing stays true from here until the last line. That window covers the
            // clear, the column setup, the handler wiring, every row construction and
            // RestoreExpands, so any code reading the flag during that time sees a rebuild in
            // progress.
            _IsRefreshing = true;

            //Keep expanded/collapsed items
            TreeView.MemorizeExpands();
            // Clear must come after MemorizeExpands. The memorize step has to see the existing
            // items before they are removed, or there would be no expansion state left to restore
            // at the end.
            TreeView.Clear();

            // Both the model and its fastener must be non-null for anything to be built. If either
            // is null, this block is skipped and no columns or handlers are touched, so the tree
            // stays empty after Clear. RestoreExpands still runs below and the flag is still
            // reset.
            if (m_FastenerModel != null && m_FastenerModel.fastener != null)
            {
                //Columns
                TreeView.Columns1[0].Width = 150d;
                // Column set 1 holds two columns: index 0 at 150 and the added one at 240, 390
                // units in all. Rows built under Columns1 set control types on indices 0 and 1
                // only. Setting Width through [0] requires each column set to already contain a
                // first column. Every added column takes its header from the same call,
                // MethodDispatcher.HiddenString(56).
                TreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 240d));

                // Column set 2 gets column 0 at 150, five added at 120 and a last one at 240. That
                // makes seven columns, indices 0 to 6, and 150 + 5 × 120 + 240 = 990 units. All
                // the seven-cell rows below are built while this set is current.
                TreeView.Columns2[0].Width = 150d;
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                // This sixth added column is twice as wide as the others. In every row built under
                // Columns2, index 6 holds a label or a checkbox, never an editable cell.
                TreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 240d));

                // Column set 3 gets no extra columns, so it holds only the 150-wide first column.
                // It is current for the single-cell rows that set control type 0 and nothing else.
                TreeView.Columns3[0].Width = 150d;

                TreeView.Columns4[0].Width = 150d;
                // Column set 4 has 150 + 2 × 120 = 390 units, with indices 0 to 2.
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));

                TreeView.Columns5[0].Width = 150d;
                // Column set 5 has 150 + 3 × 120 = 510 units, with indices 0 to 3.
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));

                TreeView.Columns6[0].Width = 150d;
                // Column set 6 has 150 + 4 × 120 = 630 units, with indices 0 to 4.
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));

                TreeView.Columns7[0].Width = 150d;
                // Column set 7 is the widest: 150 + 8 × 120 = 1110 units over nine columns,
                // indices 0 to 8. It is used only by the nine-cell rows of cmpSection12 and
                // cmpSection20.
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));
                TreeView.Columns7.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 120d));

                //Events
                TreeView.OnInitTextBlock -= InitTextBlock;
                // Each handler is removed before it is added. Because removing a delegate that is
                // not attached leaves a standard event unchanged, the first call is unaffected,
                // and later calls do not stack a second copy of each handler.
                TreeView.OnInitTextBox -= InitTextBox;
                TreeView.OnInitComboBox -= InitComboBox;
                TreeView.OnInitCheckBox -= InitCheckBox;
                TreeView.OnTextBoxChanged -= TextBoxChanged;
                TreeView.OnComboBoxChanged -= ComboBoxChanged;
                TreeView.OnCheckBoxCheck -= CheckBoxClicked;

                // After the removals above, these additions leave one subscription per handler.
                // They run before any ExtendedTreeviewItem is constructed, so the handlers are
                // already in place when the first row exists.
                TreeView.OnInitTextBlock += InitTextBlock;
                TreeView.OnInitTextBox += InitTextBox;
                TreeView.OnInitComboBox += InitComboBox;
                TreeView.OnInitCheckBox += InitCheckBox;
                TreeView.OnTextBoxChanged += TextBoxChanged;
                TreeView.OnComboBoxChanged += ComboBoxChanged;
                TreeView.OnCheckBoxCheck += CheckBoxClicked;

                // currentColumns acts as a cursor. Every row constructed after an assignment is
                // built while that column set is current, and the set stays current until the next
                // assignment. The first five rows all use the two-column Columns1 layout.
                TreeView.currentColumns = ColumnsIndex.Columns1;

                // Top-level sections pass 0 as the third constructor argument and go into
                // TreeView.Items, while nested rows pass 1 and go into a section's Items. Each row
                // gets its own HiddenString index, and every row in the method sets control type 0
                // to Label.
                ExtendedTreeviewItem cmpSection1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(60), 0);
                cmpSection1.SetControlType(0, ControlType.Label);
                // Editable cells raise OnInitTextBox and OnTextBoxChanged, which are handled by
                // InitTextBox and TextBoxChanged.
                cmpSection1.SetControlType(1, ControlType.Editable);
                TreeView.Items.Add(cmpSection1);

                // cmpSection2 has the same two-cell shape as the first row: a label and an
                // editable cell.
                ExtendedTreeviewItem cmpSection2 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(644), 0);
                cmpSection2.SetControlType(0, ControlType.Label);
                cmpSection2.SetControlType(1, ControlType.Editable);
                TreeView.Items.Add(cmpSection2);

                ExtendedTreeviewItem cmpSection3 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(64), 0);
                cmpSection3.SetControlType(0, ControlType.Label);
                // ComboBox cells go through OnInitComboBox and OnComboBoxChanged, which are
                // handled by InitComboBox and ComboBoxChanged.
                cmpSection3.SetControlType(1, ControlType.ComboBox);
                TreeView.Items.Add(cmpSection3);

                // cmpSection4 repeats the combo-box shape of cmpSection3, so column 1 of both rows
                // uses the combo box handlers rather than the text box ones.
                ExtendedTreeviewItem cmpSection4 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(68), 0);
                cmpSection4.SetControlType(0, ControlType.Label);
                cmpSection4.SetControlType(1, ControlType.ComboBox);
                TreeView.Items.Add(cmpSection4);

                // cmpSection5 returns to an editable cell and is the last row built under
                // Columns1.
                ExtendedTreeviewItem cmpSection5 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(648), 0);
                cmpSection5.SetControlType(0, ControlType.Label);
                cmpSection5.SetControlType(1, ControlType.Editable);
                TreeView.Items.Add(cmpSection5);

                // Switching to Columns2 here gives cmpSection6 and most of its children seven
                // cells each. The children alternate between all-label rows and rows with editable
                // cells at indices 1 to 5.
                TreeView.currentColumns = ColumnsIndex.Columns2;

                // The section head fills all seven cells with labels, indices 0 to 6, matching the
                // seven columns of Columns2.
                ExtendedTreeviewItem cmpSection6 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(112), 0);
                cmpSection6.SetControlType(0, ControlType.Label);
                cmpSection6.SetControlType(1, ControlType.Label);
                cmpSection6.SetControlType(2, ControlType.Label);
                cmpSection6.SetControlType(3, ControlType.Label);
                cmpSection6.SetControlType(4, ControlType.Label);
                cmpSection6.SetControlType(5, ControlType.Label);
                cmpSection6.SetControlType(6, ControlType.Label);
                TreeView.Items.Add(cmpSection6);

                // The first child has a label, editable cells 1 to 5, and a label in the wide
                // column 6.
                ExtendedTreeviewItem cmpSection6Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(652), 1);
                cmpSection6Row1.SetControlType(0, ControlType.Label);
                cmpSection6Row1.SetControlType(1, ControlType.Editable);
                cmpSection6Row1.SetControlType(2, ControlType.Editable);
                cmpSection6Row1.SetControlType(3, ControlType.Editable);
                cmpSection6Row1.SetControlType(4, ControlType.Editable);
                cmpSection6Row1.SetControlType(5, ControlType.Editable);
                cmpSection6Row1.SetControlType(6, ControlType.Label);
                ((ItemsControl)cmpSection6).Items.Add(cmpSection6Row1);

                // This single-cell child is constructed while Columns3 is current. The cursor
                // switches back to Columns2 right after, so the next children get seven cells
                // again.
                TreeView.currentColumns = ColumnsIndex.Columns3;

                ExtendedTreeviewItem cmpSection6Row2 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(656), 1);
                cmpSection6Row2.SetControlType(0, ControlType.Label);
                ((ItemsControl)cmpSection6).Items.Add(cmpSection6Row2);

                TreeView.currentColumns = ColumnsIndex.Columns2;

                // This is an all-label seven-cell child, built under Columns2 again.
                ExtendedTreeviewItem cmpSection6Row3 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(660), 1);
                cmpSection6Row3.SetControlType(0, ControlType.Label);
                cmpSection6Row3.SetControlType(1, ControlType.Label);
                cmpSection6Row3.SetControlType(2, ControlType.Label);
                cmpSection6Row3.SetControlType(3, ControlType.Label);
                cmpSection6Row3.SetControlType(4, ControlType.Label);
                cmpSection6Row3.SetControlType(5, ControlType.Label);
                cmpSection6Row3.SetControlType(6, ControlType.Label);
                ((ItemsControl)cmpSection6).Items.Add(cmpSection6Row3);

                // This row has the same editable cells 1 to 5 as cmpSection6Row1, but column 6 is
                // a checkbox instead of a label.
                ExtendedTreeviewItem cmpSection6Row4 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(664), 1);
                cmpSection6Row4.SetControlType(0, ControlType.Label);
                cmpSection6Row4.SetControlType(1, ControlType.Editable);
                cmpSection6Row4.SetControlType(2, ControlType.Editable);
                cmpSection6Row4.SetControlType(3, ControlType.Editable);
                cmpSection6Row4.SetControlType(4, ControlType.Editable);
                cmpSection6Row4.SetControlType(5, ControlType.Editable);
                // The checkbox in column 6 raises OnCheckBoxCheck, which is handled by CheckBoxClicked.
                // Its initial state comes through OnInitCheckBox, which is handled by InitCheckBox.
                cmpSection6Row4.SetControlType(6, ControlType.CheckBox);
                ((ItemsControl)cmpSection6).Items.Add(cmpSection6Row4);

                // The fifth child of cmpSection6 exists only when at least one of five pairs
                // differs: HminUcr/HminCr, SminUcr/SminCr, CUcr/CCr, CminUcr/CminCr or SUcr/SCr.
                // For example, with every pair equal the section ends with four children, but if
                // SUcr is 80 while SCr is 100 the row is added as a fifth. The test runs only
                // inside Refresh, so later changes to these values show or hide the row only on
                // the next call.
                if (m_FastenerModel.fastener.HminUcr != m_FastenerModel.fastener.HminCr
                    || m_FastenerModel.fastener.SminUcr != m_FastenerModel.fastener.SminCr
                    || m_FastenerModel.fastener.CUcr != m_FastenerModel.fastener.CCr
                    || m_FastenerModel.fastener.CminUcr != m_FastenerModel.fastener.CminCr
                    || m_FastenerModel.fastener.SUcr != m_FastenerModel.fastener.SCr)
                {
                    // The optional row has the same shape as cmpSection6Row1: a label, five
                    // editable cells and a label in column 6.
                    ExtendedTreeviewItem cmpSection6Row5 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(668), 1);
                    cmpSection6Row5.SetControlType(0, ControlType.Label);
                    cmpSection6Row5.SetControlType(1, ControlType.Editable);
                    cmpSection6Row5.SetControlType(2, ControlType.Editable);
                    cmpSection6Row5.SetControlType(3, ControlType.Editable);
                    cmpSection6Row5.SetControlType(4, ControlType.Editable);
                    cmpSection6Row5.SetControlType(5, ControlType.Editable);
                    cmpSection6Row5.SetControlType(6, ControlType.Label);
                    ((ItemsControl)cmpSection6).Items.Add(cmpSection6Row5);
                }

                // The cursor goes back to the single-column layout for the next section head,
                // cmpSection7, which has one label and no children.
                TreeView.currentColumns = ColumnsIndex.Columns3;

                ExtendedTreeviewItem cmpSection7 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(672), 0);
                cmpSection7.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection7);

                // cmpSection8's head uses the three cells of Columns4, all labels. Its first child
                // keeps that shape but has editable cells at indices 1 and 2.
                TreeView.currentColumns = ColumnsIndex.Columns4;

                ExtendedTreeviewItem cmpSection8 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(676), 0);
                cmpSection8.SetControlType(0, ControlType.Label);
                cmpSection8.SetControlType(1, ControlType.Label);
                cmpSection8.SetControlType(2, ControlType.Label);
                TreeView.Items.Add(cmpSection8);

                ExtendedTreeviewItem cmpSection8Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(680), 1);
                cmpSection8Row1.SetControlType(0, ControlType.Label);
                cmpSection8Row1.SetControlType(1, ControlType.Editable);
                cmpSection8Row1.SetControlType(2, ControlType.Editable);
                ((ItemsControl)cmpSection8).Items.Add(cmpSection8Row1);

                // Children 2 to 5 of cmpSection8 use the four-cell Columns5 layout. They alternate
                // an all-label row, indices 0 to 3, with a row whose indices 1 to 3 are editable.
                TreeView.currentColumns = ColumnsIndex.Columns5;

                ExtendedTreeviewItem cmpSection8Row2 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(684), 1);
                cmpSection8Row2.SetControlType(0, ControlType.Label);
                cmpSection8Row2.SetControlType(1, ControlType.Label);
                cmpSection8Row2.SetControlType(2, ControlType.Label);
                cmpSection8Row2.SetControlType(3, ControlType.Label);
                ((ItemsControl)cmpSection8).Items.Add(cmpSection8Row2);

                // This child has three editable cells under the four-label row just above it.
                ExtendedTreeviewItem cmpSection8Row3 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(688), 1);
                cmpSection8Row3.SetControlType(0, ControlType.Label);
                cmpSection8Row3.SetControlType(1, ControlType.Editable);
                cmpSection8Row3.SetControlType(2, ControlType.Editable);
                cmpSection8Row3.SetControlType(3, ControlType.Editable);
                ((ItemsControl)cmpSection8).Items.Add(cmpSection8Row3);

                ExtendedTreeviewItem cmpSection8Row4 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(692), 1);
                cmpSection8Row4.SetControlType(0, ControlType.Label);
                cmpSection8Row4.SetControlType(1, ControlType.Label);
                cmpSection8Row4.SetControlType(2, ControlType.Label);
                cmpSection8Row4.SetControlType(3, ControlType.Label);
                ((ItemsControl)cmpSection8).Items.Add(cmpSection8Row4);

                // This is the second editable four-cell child, the same shape as cmpSection8Row3.
                ExtendedTreeviewItem cmpSection8Row5 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(696), 1);
                cmpSection8Row5.SetControlType(0, ControlType.Label);
                cmpSection8Row5.SetControlType(1, ControlType.Editable);
                cmpSection8Row5.SetControlType(2, ControlType.Editable);
                cmpSection8Row5.SetControlType(3, ControlType.Editable);
                ((ItemsControl)cmpSection8).Items.Add(cmpSection8Row5);

                // The last two children return to three cells. Because the cursor is set before
                // each row is constructed, this one section holds rows of three, four and then
                // three cells again.
                TreeView.currentColumns = ColumnsIndex.Columns4;

                ExtendedTreeviewItem cmpSection8Row6 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(700), 1);
                cmpSection8Row6.SetControlType(0, ControlType.Label);
                cmpSection8Row6.SetControlType(1, ControlType.Label);
                cmpSection8Row6.SetControlType(2, ControlType.Label);
                ((ItemsControl)cmpSection8).Items.Add(cmpSection8Row6);

                // The closing child has editable cells at 1 and 2, like cmpSection8Row1.
                ExtendedTreeviewItem cmpSection8Row7 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(704), 1);
                cmpSection8Row7.SetControlType(0, ControlType.Label);
                cmpSection8Row7.SetControlType(1, ControlType.Editable);
                cmpSection8Row7.SetControlType(2, ControlType.Editable);
                ((ItemsControl)cmpSection8).Items.Add(cmpSection8Row7);

                TreeView.currentColumns = ColumnsIndex.Columns3;

                // cmpSection9 and cmpSection10 are both single-label section heads, and
                // cmpSection9 gets no children.
                ExtendedTreeviewItem cmpSection9 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(708), 0);
                cmpSection9.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection9);

                ExtendedTreeviewItem cmpSection10 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(712), 0);
                cmpSection10.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection10);

                // cmpSection10's children use the seven-cell Columns2 layout, even though the head
                // itself was built under Columns3.
                TreeView.currentColumns = ColumnsIndex.Columns2;

                ExtendedTreeviewItem cmpSection10Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(716), 1);
                cmpSection10Row1.SetControlType(0, ControlType.Label);
                cmpSection10Row1.SetControlType(1, ControlType.Label);
                cmpSection10Row1.SetControlType(2, ControlType.Label);
                cmpSection10Row1.SetControlType(3, ControlType.Label);
                cmpSection10Row1.SetControlType(4, ControlType.Label);
                cmpSection10Row1.SetControlType(5, ControlType.Label);
                cmpSection10Row1.SetControlType(6, ControlType.Label);
                ((ItemsControl)cmpSection10).Items.Add(cmpSection10Row1);

                // This child has a label, five editable cells and a label in column 6.
                ExtendedTreeviewItem cmpSection10Row2 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(720), 1);
                cmpSection10Row2.SetControlType(0, ControlType.Label);
                cmpSection10Row2.SetControlType(1, ControlType.Editable);
                cmpSection10Row2.SetControlType(2, ControlType.Editable);
                cmpSection10Row2.SetControlType(3, ControlType.Editable);
                cmpSection10Row2.SetControlType(4, ControlType.Editable);
                cmpSection10Row2.SetControlType(5, ControlType.Editable);
                cmpSection10Row2.SetControlType(6, ControlType.Label);
                ((ItemsControl)cmpSection10).Items.Add(cmpSection10Row2);

                TreeView.currentColumns = ColumnsIndex.Columns3;

                // cmpSection11 and cmpSection12 are single-cell heads, and cmpSection11 gets no
                // children.
                ExtendedTreeviewItem cmpSection11 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(724), 0);
                cmpSection11.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection11);

                ExtendedTreeviewItem cmpSection12 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(728), 0);
                cmpSection12.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection12);

                // cmpSection12 has nine children across four layouts. In order they are two
                // five-cell Columns6 rows, a single-cell row, three nine-cell Columns7 rows,
                // another single-cell row and two four-cell Columns5 rows. Each layout switch
                // happens just before the first row that needs it.
                TreeView.currentColumns = ColumnsIndex.Columns6;

                ExtendedTreeviewItem cmpSection12Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(732), 1);
                cmpSection12Row1.SetControlType(0, ControlType.Label);
                cmpSection12Row1.SetControlType(1, ControlType.Label);
                cmpSection12Row1.SetControlType(2, ControlType.Label);
                cmpSection12Row1.SetControlType(3, ControlType.Label);
                cmpSection12Row1.SetControlType(4, ControlType.Label);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row1);

                // Editable cells at indices 1 to 4 fill every value column of Columns6.
                ExtendedTreeviewItem cmpSection12Row2 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(736), 1);
                cmpSection12Row2.SetControlType(0, ControlType.Label);
                cmpSection12Row2.SetControlType(1, ControlType.Editable);
                cmpSection12Row2.SetControlType(2, ControlType.Editable);
                cmpSection12Row2.SetControlType(3, ControlType.Editable);
                cmpSection12Row2.SetControlType(4, ControlType.Editable);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row2);

                // This single-cell child sits between the five-cell and nine-cell groups.
                TreeView.currentColumns = ColumnsIndex.Columns3;

                ExtendedTreeviewItem cmpSection12Row3 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(740), 1);
                cmpSection12Row3.SetControlType(0, ControlType.Label);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row3);

                // Columns7 gives the next three rows nine cells each: one label row, then two rows
                // whose indices 1 to 8 are all editable, 16 editable cells in total.
                TreeView.currentColumns = ColumnsIndex.Columns7;

                ExtendedTreeviewItem cmpSection12Row4 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(744), 1);
                cmpSection12Row4.SetControlType(0, ControlType.Label);
                cmpSection12Row4.SetControlType(1, ControlType.Label);
                cmpSection12Row4.SetControlType(2, ControlType.Label);
                cmpSection12Row4.SetControlType(3, ControlType.Label);
                cmpSection12Row4.SetControlType(4, ControlType.Label);
                cmpSection12Row4.SetControlType(5, ControlType.Label);
                cmpSection12Row4.SetControlType(6, ControlType.Label);
                cmpSection12Row4.SetControlType(7, ControlType.Label);
                cmpSection12Row4.SetControlType(8, ControlType.Label);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row4);

                ExtendedTreeviewItem cmpSection12Row5 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(748), 1);
                cmpSection12Row5.SetControlType(0, ControlType.Label);
                cmpSection12Row5.SetControlType(1, ControlType.Editable);
                cmpSection12Row5.SetControlType(2, ControlType.Editable);
                cmpSection12Row5.SetControlType(3, ControlType.Editable);
                cmpSection12Row5.SetControlType(4, ControlType.Editable);
                cmpSection12Row5.SetControlType(5, ControlType.Editable);
                cmpSection12Row5.SetControlType(6, ControlType.Editable);
                cmpSection12Row5.SetControlType(7, ControlType.Editable);
                cmpSection12Row5.SetControlType(8, ControlType.Editable);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row5);

                // This is the second nine-cell editable row, the same shape as cmpSection12Row5.
                ExtendedTreeviewItem cmpSection12Row6 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(752), 1);
                cmpSection12Row6.SetControlType(0, ControlType.Label);
                cmpSection12Row6.SetControlType(1, ControlType.Editable);
                cmpSection12Row6.SetControlType(2, ControlType.Editable);
                cmpSection12Row6.SetControlType(3, ControlType.Editable);
                cmpSection12Row6.SetControlType(4, ControlType.Editable);
                cmpSection12Row6.SetControlType(5, ControlType.Editable);
                cmpSection12Row6.SetControlType(6, ControlType.Editable);
                cmpSection12Row6.SetControlType(7, ControlType.Editable);
                cmpSection12Row6.SetControlType(8, ControlType.Editable);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row6);

                // This is another single-cell child, built under Columns3.
                TreeView.currentColumns = ColumnsIndex.Columns3;

                ExtendedTreeviewItem cmpSection12Row7 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(756), 1);
                cmpSection12Row7.SetControlType(0, ControlType.Label);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row7);

                // The closing pair of cmpSection12 uses four cells: labels at 0 to 3, then a row
                // with three editable cells.
                TreeView.currentColumns = ColumnsIndex.Columns5;

                ExtendedTreeviewItem cmpSection12Row8 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(760), 1);
                cmpSection12Row8.SetControlType(0, ControlType.Label);
                cmpSection12Row8.SetControlType(1, ControlType.Label);
                cmpSection12Row8.SetControlType(2, ControlType.Label);
                cmpSection12Row8.SetControlType(3, ControlType.Label);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row8);

                ExtendedTreeviewItem cmpSection12Row9 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(764), 1);
                cmpSection12Row9.SetControlType(0, ControlType.Label);
                cmpSection12Row9.SetControlType(1, ControlType.Editable);
                cmpSection12Row9.SetControlType(2, ControlType.Editable);
                cmpSection12Row9.SetControlType(3, ControlType.Editable);
                ((ItemsControl)cmpSection12).Items.Add(cmpSection12Row9);

                TreeView.currentColumns = ColumnsIndex.Columns3;

                // cmpSection13 is a single-label head with no children.
                ExtendedTreeviewItem cmpSection13 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(768), 0);
                cmpSection13.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection13);

                // cmpSection14's head is built under Columns5 with four label cells. Its first
                // child repeats the four-cell shape with editable cells at indices 1 to 3.
                TreeView.currentColumns = ColumnsIndex.Columns5;

                ExtendedTreeviewItem cmpSection14 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(772), 0);
                cmpSection14.SetControlType(0, ControlType.Label);
                cmpSection14.SetControlType(1, ControlType.Label);
                cmpSection14.SetControlType(2, ControlType.Label);
                cmpSection14.SetControlType(3, ControlType.Label);
                TreeView.Items.Add(cmpSection14);

                ExtendedTreeviewItem cmpSection14Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(776), 1);
                cmpSection14Row1.SetControlType(0, ControlType.Label);
                cmpSection14Row1.SetControlType(1, ControlType.Editable);
                cmpSection14Row1.SetControlType(2, ControlType.Editable);
                cmpSection14Row1.SetControlType(3, ControlType.Editable);
                ((ItemsControl)cmpSection14).Items.Add(cmpSection14Row1);

                TreeView.currentColumns = ColumnsIndex.Columns3;

                // This single-cell child comes before the section switches to Columns2 for its
                // last two children.
                ExtendedTreeviewItem cmpSection14Row2 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(780), 1);
                cmpSection14Row2.SetControlType(0, ControlType.Label);
                ((ItemsControl)cmpSection14).Items.Add(cmpSection14Row2);

                TreeView.currentColumns = ColumnsIndex.Columns2;

                // This label row ends in a checkbox at index 6, so unlike the other all-label rows
                // it carries one input, which goes through the checkbox handlers.
                ExtendedTreeviewItem cmpSection14Row3 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(784), 1);
                cmpSection14Row3.SetControlType(0, ControlType.Label);
                cmpSection14Row3.SetControlType(1, ControlType.Label);
                cmpSection14Row3.SetControlType(2, ControlType.Label);
                cmpSection14Row3.SetControlType(3, ControlType.Label);
                cmpSection14Row3.SetControlType(4, ControlType.Label);
                cmpSection14Row3.SetControlType(5, ControlType.Label);
                cmpSection14Row3.SetControlType(6, ControlType.CheckBox);
                ((ItemsControl)cmpSection14).Items.Add(cmpSection14Row3);

                // This row has a label, five editable cells and a label in column 6, like the
                // editable rows under cmpSection6.
                ExtendedTreeviewItem cmpSection14Row4 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(788), 1);
                cmpSection14Row4.SetControlType(0, ControlType.Label);
                cmpSection14Row4.SetControlType(1, ControlType.Editable);
                cmpSection14Row4.SetControlType(2, ControlType.Editable);
                cmpSection14Row4.SetControlType(3, ControlType.Editable);
                cmpSection14Row4.SetControlType(4, ControlType.Editable);
                cmpSection14Row4.SetControlType(5, ControlType.Editable);
                cmpSection14Row4.SetControlType(6, ControlType.Label);
                ((ItemsControl)cmpSection14).Items.Add(cmpSection14Row4);

                TreeView.currentColumns = ColumnsIndex.Columns3;

                // cmpSection15 is a single-label head with no children.
                ExtendedTreeviewItem cmpSection15 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(792), 0);
                cmpSection15.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection15);

                // cmpSection16 uses the five cells of Columns6 for its head, which is all labels.
                TreeView.currentColumns = ColumnsIndex.Columns6;

                ExtendedTreeviewItem cmpSection16 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(796), 0);
                cmpSection16.SetControlType(0, ControlType.Label);
                cmpSection16.SetControlType(1, ControlType.Label);
                cmpSection16.SetControlType(2, ControlType.Label);
                cmpSection16.SetControlType(3, ControlType.Label);
                cmpSection16.SetControlType(4, ControlType.Label);
                TreeView.Items.Add(cmpSection16);

                // The only child mixes types: cells 1 and 4 are editable and cells 2 and 3 are
                // labels, so only indices 1 and 4 of this row go through the text box handlers.
                ExtendedTreeviewItem cmpSection16Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(800), 1);
                cmpSection16Row1.SetControlType(0, ControlType.Label);
                cmpSection16Row1.SetControlType(1, ControlType.Editable);
                cmpSection16Row1.SetControlType(2, ControlType.Label);
                cmpSection16Row1.SetControlType(3, ControlType.Label);
                cmpSection16Row1.SetControlType(4, ControlType.Editable);
                ((ItemsControl)cmpSection16).Items.Add(cmpSection16Row1);

                TreeView.currentColumns = ColumnsIndex.Columns3;

                // cmpSection17 has no children. cmpSection18 is another single-label head, and its
                // four children use Columns6.
                ExtendedTreeviewItem cmpSection17 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(804), 0);
                cmpSection17.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection17);

                ExtendedTreeviewItem cmpSection18 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(808), 0);
                cmpSection18.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection18);

                TreeView.currentColumns = ColumnsIndex.Columns6;

                // cmpSection18's children alternate a five-label row with a row of four editable
                // cells, twice.
                ExtendedTreeviewItem cmpSection18Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(812), 1);
                cmpSection18Row1.SetControlType(0, ControlType.Label);
                cmpSection18Row1.SetControlType(1, ControlType.Label);
                cmpSection18Row1.SetControlType(2, ControlType.Label);
                cmpSection18Row1.SetControlType(3, ControlType.Label);
                cmpSection18Row1.SetControlType(4, ControlType.Label);
                ((ItemsControl)cmpSection18).Items.Add(cmpSection18Row1);

                ExtendedTreeviewItem cmpSection18Row2 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(816), 1);
                cmpSection18Row2.SetControlType(0, ControlType.Label);
                cmpSection18Row2.SetControlType(1, ControlType.Editable);
                cmpSection18Row2.SetControlType(2, ControlType.Editable);
                cmpSection18Row2.SetControlType(3, ControlType.Editable);
                cmpSection18Row2.SetControlType(4, ControlType.Editable);
                ((ItemsControl)cmpSection18).Items.Add(cmpSection18Row2);

                // This second all-label row starts the second pair in cmpSection18.
                ExtendedTreeviewItem cmpSection18Row3 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(820), 1);
                cmpSection18Row3.SetControlType(0, ControlType.Label);
                cmpSection18Row3.SetControlType(1, ControlType.Label);
                cmpSection18Row3.SetControlType(2, ControlType.Label);
                cmpSection18Row3.SetControlType(3, ControlType.Label);
                cmpSection18Row3.SetControlType(4, ControlType.Label);
                ((ItemsControl)cmpSection18).Items.Add(cmpSection18Row3);

                ExtendedTreeviewItem cmpSection18Row4 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(824), 1);
                cmpSection18Row4.SetControlType(0, ControlType.Label);
                cmpSection18Row4.SetControlType(1, ControlType.Editable);
                cmpSection18Row4.SetControlType(2, ControlType.Editable);
                cmpSection18Row4.SetControlType(3, ControlType.Editable);
                cmpSection18Row4.SetControlType(4, ControlType.Editable);
                ((ItemsControl)cmpSection18).Items.Add(cmpSection18Row4);

                TreeView.currentColumns = ColumnsIndex.Columns3;

                // cmpSection19 is a single-label head with no children.
                ExtendedTreeviewItem cmpSection19 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(828), 0);
                cmpSection19.SetControlType(0, ControlType.Label);
                TreeView.Items.Add(cmpSection19);

                // The final section uses the nine-cell Columns7 layout: a head of nine labels and
                // one child whose indices 1 to 8 are all editable.
                TreeView.currentColumns = ColumnsIndex.Columns7;

                ExtendedTreeviewItem cmpSection20 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(832), 0);
                cmpSection20.SetControlType(0, ControlType.Label);
                cmpSection20.SetControlType(1, ControlType.Label);
                cmpSection20.SetControlType(2, ControlType.Label);
                cmpSection20.SetControlType(3, ControlType.Label);
                cmpSection20.SetControlType(4, ControlType.Label);
                cmpSection20.SetControlType(5, ControlType.Label);
                cmpSection20.SetControlType(6, ControlType.Label);
                cmpSection20.SetControlType(7, ControlType.Label);
                cmpSection20.SetControlType(8, ControlType.Label);
                TreeView.Items.Add(cmpSection20);

                ExtendedTreeviewItem cmpSection20Row1 = new ExtendedTreeviewItem(TreeView, MethodDispatcher.HiddenString(836), 1);
                cmpSection20Row1.SetControlType(0, ControlType.Label);
                cmpSection20Row1.SetControlType(1, ControlType.Editable);
                cmpSection20Row1.SetControlType(2, ControlType.Editable);
                cmpSection20Row1.SetControlType(3, ControlType.Editable);
                cmpSection20Row1.SetControlType(4, ControlType.Editable);
                cmpSection20Row1.SetControlType(5, ControlType.Editable);
                cmpSection20Row1.SetControlType(6, ControlType.Editable);
                cmpSection20Row1.SetControlType(7, ControlType.Editable);
                cmpSection20Row1.SetControlType(8, ControlType.Editable);
                ((ItemsControl)cmpSection20).Items.Add(cmpSection20Row1);
            }

            // RestoreExpands runs on both paths: after the full rebuild, or straight after Clear
            // when the model or fastener is null. It must come after every row is added, so the
            // memorized state has rows to apply to.
            TreeView.RestoreExpands();

            // The flag is cleared only after RestoreExpands, so it still reads true while
            // expansion state is being reapplied.
            _IsRefreshing = false;
        }
        #endregion
    }
}
