/*
 * Rebuilds the specification tree view from scratch. It first records which nodes are expanded,
 * clears adorners and items, and makes sure five column layouts exist. It then rewires the tree's
 * control-initialization and change events to this window's handlers and adds two top-level
 * groups. The first group lists each specification name from m_Model with its loaded library
 * model; the second lists the pipes of m_SpecificationLibrary below two column-header rows. Each
 * item takes its layout from whichever columns set is current on the tree when it is built, so
 * every currentColumns assignment must come before the items it applies to.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
namespace Obdanix.MetaPiping.Specification;
public partial class SpecDatabaseWindow : Window, IComponentConnector
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RefreshSpecificationTreeView(int i = 0)
	{
		// When DeleteEvent(648) returns false the method leaves at once, so nothing is cleared and
		// the tree shown stays exactly as it was.
		if (!MethodDispatcher.DeleteEvent(648))
		{
			return;
		}
		m_AdornerManager.ClearAll();
		// The expansion state is captured before Items.Clear, because the items that hold it are
		// discarded; RestoreExpands at the end reapplies it to the rebuilt items.
		SpecificationTreeView.MemorizeExpands();
		((ItemsControl)SpecificationTreeView).Items.Clear();

		// The first column's width is reset on every call, but extra columns are added only while
		// a set still holds just its first column, so repeated refreshes never append duplicates.
		// For example, on the first call Columns1 has 1 column and grows to 3; on later calls
		// Count is 3 and the block is skipped.
		SpecificationTreeView.Columns1[0].Width = 150.0;
		if (SpecificationTreeView.Columns1.Count == 1)
		{
			SpecificationTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 500.0));
			SpecificationTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
		}

		SpecificationTreeView.Columns2[0].Width = 150.0;
		if (SpecificationTreeView.Columns2.Count == 1)
		{
			SpecificationTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			SpecificationTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 480.0));
		}

		SpecificationTreeView.Columns3[0].Width = 150.0;
		if (SpecificationTreeView.Columns3.Count == 1)
		{
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			// IsClass1 is read only while Columns3 is first being filled and is not consulted on
			// later refreshes. Columns 11 and 12 get widths 110 and 70 when it is true and width 0
			// otherwise, so the column count is 22 either way and the indexes used by the pipe
			// rows never shift.
			if (m_SpecController.IsClass1())
			{
				SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
				SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			}
			else
			{
				SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 0.0));
				SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 0.0));
			}
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 70.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 200.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			SpecificationTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
		}

		SpecificationTreeView.Columns4[0].Width = 150.0;
		if (SpecificationTreeView.Columns4.Count == 1)
		{
			SpecificationTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
		}

		SpecificationTreeView.Columns5[0].Width = 150.0;
		if (SpecificationTreeView.Columns5.Count == 1)
		{
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 150.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 150.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 150.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 110.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 150.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 150.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			SpecificationTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
		}

		// Each handler is removed before it is added, so repeated refreshes leave one subscription
		// per event instead of stacking copies that would run a handler several times per event.
		SpecificationTreeView.OnInitTextBlock -= InitTextBlock;
		SpecificationTreeView.OnInitTextBox -= InitTextBox;
		SpecificationTreeView.OnInitComboBox -= InitComboBox;
		SpecificationTreeView.OnInitButton -= InitButton;
		SpecificationTreeView.OnTextBoxChanged -= TextBoxChanged;
		SpecificationTreeView.OnComboBoxChanged -= ComboBoxChanged;
		SpecificationTreeView.OnButtonClick -= ButtonClick;
		SpecificationTreeView.OnInitTextBlock += InitTextBlock;
		SpecificationTreeView.OnInitTextBox += InitTextBox;
		SpecificationTreeView.OnInitComboBox += InitComboBox;
		SpecificationTreeView.OnInitButton += InitButton;
		SpecificationTreeView.OnTextBoxChanged += TextBoxChanged;
		SpecificationTreeView.OnComboBoxChanged += ComboBoxChanged;
		SpecificationTreeView.OnButtonClick += ButtonClick;

		// Columns4 holds two columns, a 150-wide text column and a 20-wide column, which is why
		// the header gets a text block at 0 and a button at 1.
		SpecificationTreeView.currentColumns = ColumnsIndex.Columns4;
		ExtendedTreeviewItem libraryHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(2968), 0);
		libraryHeaderItem.SetControlType(0, ControlType.TextBlock);
		libraryHeaderItem.SetControlType(1, ControlType.Button);
		((ItemsControl)SpecificationTreeView).Items.Add(libraryHeaderItem);

		// Columns5 holds ten columns (indexes 0 to 9), and the loop makes every one of them a text
		// block for the library title row.
		SpecificationTreeView.currentColumns = ColumnsIndex.Columns5;
		ExtendedTreeviewItem libraryTitleItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(2972), 1);
		for (int column = 0; column <= 9; column++)
		{
			libraryTitleItem.SetControlType(column, ControlType.TextBlock);
		}
		((ItemsControl)libraryHeaderItem).Items.Add(libraryTitleItem);

		// One row is added per name in m_Model.Specifications, in that order; an empty list leaves
		// the library group with only its title row.
		foreach (string specificationName in m_Model.Specifications)
		{
			SpecificationTreeView.currentColumns = ColumnsIndex.Columns5;
			ExtendedTreeviewItem libraryItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(2976), 1);
			((FrameworkElement)libraryItem).Tag = specificationName;
			// Tag keeps the name and Tag2 the model loaded here, so handlers working on this row
			// can reach both; the model is loaded again on every refresh.
			SpecificationLibraryModel specificationLibraryModel = m_SpecController.LoadSpecificationLibraryByName(specificationName);
			libraryItem.Tag2 = specificationLibraryModel;
			for (int column = 0; column <= 7; column++)
			{
				libraryItem.SetControlType(column, ControlType.TextBlock);
			}
			// Indexes 8 and 9 are the two 20-wide columns of Columns5, so each library row ends in
			// two buttons.
			libraryItem.SetControlType(8, ControlType.Button);
			libraryItem.SetControlType(9, ControlType.Button);
			((ItemsControl)libraryHeaderItem).Items.Add(libraryItem);
		}

		// The pipes group uses the same two-column Columns4 layout as the library header.
		SpecificationTreeView.currentColumns = ColumnsIndex.Columns4;
		ExtendedTreeviewItem pipesHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(2980), 0);
		pipesHeaderItem.SetControlType(0, ControlType.TextBlock);
		pipesHeaderItem.SetControlType(1, ControlType.Button);
		((ItemsControl)SpecificationTreeView).Items.Add(pipesHeaderItem);

		// Columns2 holds three columns of widths 150, 20 and 480, so the title row places its
		// button in the narrow middle column.
		SpecificationTreeView.currentColumns = ColumnsIndex.Columns2;
		ExtendedTreeviewItem pipesTitleItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(2984), 1);
		pipesTitleItem.SetControlType(0, ControlType.TextBlock);
		pipesTitleItem.SetControlType(1, ControlType.Button);
		pipesTitleItem.SetControlType(2, ControlType.TextBlock);
		((ItemsControl)pipesHeaderItem).Items.Add(pipesTitleItem);

		// Columns3 has 22 columns (indexes 0 to 21). The two header rows fill indexes 0 to 19 with
		// text blocks and leave the two 20-wide columns at 20 and 21 empty, where pipe rows place
		// their buttons.
		SpecificationTreeView.currentColumns = ColumnsIndex.Columns3;
		ExtendedTreeviewItem firstColumnHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1344), 2);
		for (int column = 0; column <= 19; column++)
		{
			firstColumnHeaderItem.SetControlType(column, ControlType.TextBlock);
		}
		((ItemsControl)pipesTitleItem).Items.Add(firstColumnHeaderItem);

		ExtendedTreeviewItem secondColumnHeaderItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(1348), 2);
		for (int column = 0; column <= 19; column++)
		{
			secondColumnHeaderItem.SetControlType(column, ControlType.TextBlock);
		}
		((ItemsControl)pipesTitleItem).Items.Add(secondColumnHeaderItem);

		// One editable row is added per pipe in m_SpecificationLibrary.Pipes, with the pipe itself
		// in Tag. These pipes come from m_SpecificationLibrary, not from the library models loaded
		// in the loop above.
		foreach (SpecificationPipe pipe in m_SpecificationLibrary.Pipes)
		{
			ExtendedTreeviewItem pipeItem = new ExtendedTreeviewItem(SpecificationTreeView, MethodDispatcher.HiddenString(2988), 2);
			((FrameworkElement)pipeItem).Tag = pipe;
			pipeItem.SetControlType(0, ControlType.TextBlock);
			pipeItem.SetControlType(1, ControlType.ComboBox);
			pipeItem.SetControlType(2, ControlType.ComboBox);
			pipeItem.SetControlType(3, ControlType.ComboBox);
			pipeItem.SetControlType(4, ControlType.TextBox);
			pipeItem.SetControlType(5, ControlType.ComboBox);
			pipeItem.SetControlType(6, ControlType.TextBox);
			pipeItem.SetControlType(7, ControlType.TextBox);
			pipeItem.SetControlType(8, ControlType.TextBox);
			pipeItem.SetControlType(9, ControlType.TextBox);
			pipeItem.SetControlType(10, ControlType.TextBox);
			pipeItem.SetControlType(11, ControlType.ComboBox);
			// Indexes 12 to 19 are text boxes, so column 11 is the last combo box and 20 and 21
			// are buttons.
			for (int column = 12; column <= 19; column++)
			{
				pipeItem.SetControlType(column, ControlType.TextBox);
			}
			pipeItem.SetControlType(20, ControlType.Button);
			pipeItem.SetControlType(21, ControlType.Button);
			((ItemsControl)pipesTitleItem).Items.Add(pipeItem);
		}

		// Expansion is restored only after every item exists so the memorized state can be matched
		// to the new rows, and UpdateLayout then runs a layout pass on the rebuilt tree.
		SpecificationTreeView.RestoreExpands();
		((UIElement)SpecificationTreeView).UpdateLayout();
	}
}
