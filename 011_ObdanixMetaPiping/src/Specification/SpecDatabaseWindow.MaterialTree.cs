/*
 * Rebuilds the material library tree shown in the specification database window from
 * m_MaterialLibrary, rebuilding it fully on each call. RefreshMaterialTreeView first makes sure
 * the six column sets exist, then attaches the tree's cell and insert event handlers to this
 * window, then adds one root row with one subtree per material. Each row is given a column set
 * through MaterialTreeView.currentColumns just before it is built, and a control type per cell
 * through SetControlType. Which rows a material gets depends on its MaterialType, on
 * m_SpecController.IsClass1() and on whether it has a FatigueCurve.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Specification
{
	public partial class SpecDatabaseWindow : Window, IComponentConnector
	{
		/// <summary>
		/// Clears and refills MaterialTreeView, keeping the user's expanded nodes; passing i == 4
		/// also scrolls the tree to its end once it is rebuilt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshMaterialTreeView(int i = 0)
		{
			// Nothing is changed when this check fails, so the tree keeps its old rows.
			if (!MethodDispatcher.DeleteEvent(652))
			{
				return;
			}
			// Expansion state is saved before Clear discards the rows, so that RestoreExpands at
			// the end can reopen the matching nodes in the new tree.
			MaterialTreeView.MemorizeExpands();
			MaterialTreeView.Clear();
			// Only the first column's width is reset on each call; the Count == 1 checks add the
			// extra columns only once, so repeated refreshes do not stack duplicate columns.
			MaterialTreeView.Columns1[0].Width = 200.0;
			if (MaterialTreeView.Columns1.Count == 1)
			{
				MaterialTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 400.0));
				MaterialTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
				MaterialTreeView.Columns1.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			}
			MaterialTreeView.Columns2[0].Width = 200.0;
			if (MaterialTreeView.Columns2.Count == 1)
			{
				MaterialTreeView.Columns2.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			}
			MaterialTreeView.Columns3[0].Width = 200.0;
			if (MaterialTreeView.Columns3.Count == 1)
			{
				// Columns3 ends with 13 columns (1 + 11 + 1), matching the cell indices 0 to 12
				// that the property header and property rows set below.
				for (int column = 0; column < 11; column++)
				{
					MaterialTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80.0));
				}
				MaterialTreeView.Columns3.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			}
			MaterialTreeView.Columns4[0].Width = 200.0;
			if (MaterialTreeView.Columns4.Count == 1)
			{
				MaterialTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 400.0));
				MaterialTreeView.Columns4.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80.0));
			}
			MaterialTreeView.Columns5[0].Width = 200.0;
			if (MaterialTreeView.Columns5.Count == 1)
			{
				MaterialTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 80.0));
				MaterialTreeView.Columns5.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			}
			MaterialTreeView.Columns6[0].Width = 200.0;
			if (MaterialTreeView.Columns6.Count == 1)
			{
				MaterialTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 400.0));
				MaterialTreeView.Columns6.Add(new TreeviewColumn(MethodDispatcher.HiddenString(56), 20.0));
			}
			// Each handler is removed before it is added, so every refresh leaves exactly one
			// subscription per event instead of one more per call.
			MaterialTreeView.OnInitTextBlock -= InitTextBlock;
			MaterialTreeView.OnInitTextBox -= InitTextBox;
			MaterialTreeView.OnInitButton -= InitButton;
			MaterialTreeView.OnTextBoxChanged -= TextBoxChanged;
			MaterialTreeView.OnButtonClick -= ButtonClick;
			MaterialTreeView.OnInitComboBox -= InitComboBox;
			MaterialTreeView.OnComboBoxChanged -= ComboBoxChanged;
			MaterialTreeView.OnInsertButtonClick -= InsertButtonClick;
			MaterialTreeView.OnInitTextBlock += InitTextBlock;
			MaterialTreeView.OnInitTextBox += InitTextBox;
			MaterialTreeView.OnInitButton += InitButton;
			MaterialTreeView.OnTextBoxChanged += TextBoxChanged;
			MaterialTreeView.OnButtonClick += ButtonClick;
			MaterialTreeView.OnInitComboBox += InitComboBox;
			MaterialTreeView.OnComboBoxChanged += ComboBoxChanged;
			MaterialTreeView.OnInsertButtonClick += InsertButtonClick;
			// currentColumns stays set until the next assignment, so every row built after it, up
			// to the next change, uses this column set.
			MaterialTreeView.currentColumns = ColumnsIndex._2;
			// The third constructor argument matches the row's nesting depth throughout: 0 for the
			// root, 1 for a material, 2 for its sections and 3 for rows under a section.
			ExtendedTreeviewItem rootItem = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(532), 0);
			rootItem.SetControlType(0, ControlType._0);
			rootItem.SetControlType(1, ControlType._4);
			MaterialTreeView.Items.Add(rootItem);
			// Each material gets a level-1 row with four cells (Columns1), and every row in its
			// subtree carries the material in Tag.
			foreach (MaterialModel item in m_MaterialLibrary.Materials)
			{
				MaterialTreeView.currentColumns = ColumnsIndex._1;
				ExtendedTreeviewItem extendedTreeviewItem = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(60), 1);
				extendedTreeviewItem.Tag = item;
				extendedTreeviewItem.SetControlType(0, ControlType._0);
				extendedTreeviewItem.SetControlType(1, ControlType._1);
				extendedTreeviewItem.SetControlType(2, ControlType._4);
				extendedTreeviewItem.SetControlType(3, ControlType._4);
				rootItem.Items.Add(extendedTreeviewItem);
				MaterialTreeView.currentColumns = ColumnsIndex._4;
				ExtendedTreeviewItem extendedTreeviewItem2 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(1308), 2);
				extendedTreeviewItem2.Tag = item;
				extendedTreeviewItem2.SetControlType(0, ControlType._0);
				extendedTreeviewItem2.SetControlType(1, ControlType._1);
				extendedTreeviewItem.Items.Add(extendedTreeviewItem2);
				MaterialTreeView.currentColumns = ColumnsIndex._4;
				ExtendedTreeviewItem extendedTreeviewItem3 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(1772), 2);
				extendedTreeviewItem3.Tag = item;
				extendedTreeviewItem3.SetControlType(0, ControlType._0);
				extendedTreeviewItem3.SetControlType(1, ControlType._2);
				extendedTreeviewItem.Items.Add(extendedTreeviewItem3);
				// MaterialType._100 materials get only one extra row, which uses Columns6; all
				// other types get four more rows and then either the properties section or, for
				// _11, two further rows.
				if (item.MaterialType == MaterialType._100)
				{
					MaterialTreeView.currentColumns = ColumnsIndex._6;
					ExtendedTreeviewItem extendedTreeviewItem4 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(2992), 2);
					extendedTreeviewItem4.Tag = item;
					extendedTreeviewItem4.SetControlType(0, ControlType._0);
					extendedTreeviewItem4.SetControlType(1, ControlType._2);
					extendedTreeviewItem4.SetControlType(2, ControlType._4);
					extendedTreeviewItem.Items.Add(extendedTreeviewItem4);
				}
				else
				{
					// No column set is assigned in this branch before these four rows, so they are
					// built with ColumnsIndex._4, which is still current from the row above.
					ExtendedTreeviewItem extendedTreeviewItem5 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(2140), 2);
					extendedTreeviewItem5.Tag = item;
					extendedTreeviewItem5.SetControlType(0, ControlType._0);
					extendedTreeviewItem5.SetControlType(1, ControlType._1);
					extendedTreeviewItem.Items.Add(extendedTreeviewItem5);
					ExtendedTreeviewItem extendedTreeviewItem6 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(1320), 2);
					extendedTreeviewItem6.Tag = item;
					extendedTreeviewItem6.SetControlType(0, ControlType._0);
					extendedTreeviewItem6.SetControlType(1, ControlType._1);
					extendedTreeviewItem.Items.Add(extendedTreeviewItem6);
					ExtendedTreeviewItem extendedTreeviewItem7 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(1720), 2);
					extendedTreeviewItem7.Tag = item;
					extendedTreeviewItem7.SetControlType(0, ControlType._0);
					extendedTreeviewItem7.SetControlType(1, ControlType._1);
					extendedTreeviewItem.Items.Add(extendedTreeviewItem7);
					ExtendedTreeviewItem extendedTreeviewItem8 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(1724), 2);
					extendedTreeviewItem8.Tag = item;
					extendedTreeviewItem8.SetControlType(0, ControlType._0);
					extendedTreeviewItem8.SetControlType(1, ControlType._1);
					extendedTreeviewItem.Items.Add(extendedTreeviewItem8);
					// Materials of any type other than _11 get a properties section: a section
					// row, a header row, and one row per entry in item.Properties.
					if (item.MaterialType != MaterialType._11)
					{
						MaterialTreeView.currentColumns = ColumnsIndex._2;
						ExtendedTreeviewItem extendedTreeviewItem9 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(296), 2);
						extendedTreeviewItem9.Tag = item;
						extendedTreeviewItem9.SetControlType(0, ControlType._0);
						extendedTreeviewItem9.SetControlType(1, ControlType._4);
						extendedTreeviewItem.Items.Add(extendedTreeviewItem9);
						MaterialTreeView.currentColumns = ColumnsIndex._3;
						// The header row sets all twelve cells 0 to 11 to ControlType._0, while
						// the property rows below set the same cells to _1 and add a thirteenth
						// cell, index 12, set to _4.
						ExtendedTreeviewItem extendedTreeviewItem10 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(2148), 3);
						extendedTreeviewItem10.Tag = item;
						extendedTreeviewItem10.SetControlType(0, ControlType._0);
						extendedTreeviewItem10.SetControlType(1, ControlType._0);
						extendedTreeviewItem10.SetControlType(2, ControlType._0);
						extendedTreeviewItem10.SetControlType(3, ControlType._0);
						extendedTreeviewItem10.SetControlType(4, ControlType._0);
						extendedTreeviewItem10.SetControlType(5, ControlType._0);
						extendedTreeviewItem10.SetControlType(6, ControlType._0);
						extendedTreeviewItem10.SetControlType(7, ControlType._0);
						extendedTreeviewItem10.SetControlType(8, ControlType._0);
						extendedTreeviewItem10.SetControlType(9, ControlType._0);
						extendedTreeviewItem10.SetControlType(10, ControlType._0);
						extendedTreeviewItem10.SetControlType(11, ControlType._0);
						extendedTreeviewItem9.Items.Add(extendedTreeviewItem10);
						// Each property row holds the property in Tag and its owning material in
						// Tag2, and Insertable is set on it; an empty Properties list leaves only
						// the header row.
						foreach (MaterialProperties property in item.Properties)
						{
							ExtendedTreeviewItem extendedTreeviewItem11 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(2152), 3);
							extendedTreeviewItem11.Insertable = true;
							extendedTreeviewItem11.Tag = property;
							extendedTreeviewItem11.Tag2 = item;
							extendedTreeviewItem11.SetControlType(0, ControlType._1);
							extendedTreeviewItem11.SetControlType(1, ControlType._1);
							extendedTreeviewItem11.SetControlType(2, ControlType._1);
							extendedTreeviewItem11.SetControlType(3, ControlType._1);
							extendedTreeviewItem11.SetControlType(4, ControlType._1);
							extendedTreeviewItem11.SetControlType(5, ControlType._1);
							extendedTreeviewItem11.SetControlType(6, ControlType._1);
							extendedTreeviewItem11.SetControlType(7, ControlType._1);
							extendedTreeviewItem11.SetControlType(8, ControlType._1);
							extendedTreeviewItem11.SetControlType(9, ControlType._1);
							extendedTreeviewItem11.SetControlType(10, ControlType._1);
							extendedTreeviewItem11.SetControlType(11, ControlType._1);
							extendedTreeviewItem11.SetControlType(12, ControlType._4);
							extendedTreeviewItem9.Items.Add(extendedTreeviewItem11);
						}
						// The fatigue section is added only when IsClass1() is true, and its
						// section row is added even when the material has no FatigueCurve.
						if (m_SpecController.IsClass1())
						{
							MaterialTreeView.currentColumns = ColumnsIndex._2;
							ExtendedTreeviewItem extendedTreeviewItem12 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(2996), 2);
							extendedTreeviewItem12.Tag = item;
							extendedTreeviewItem12.SetControlType(0, ControlType._0);
							extendedTreeviewItem12.SetControlType(1, ControlType._4);
							extendedTreeviewItem.Items.Add(extendedTreeviewItem12);
							// When FatigueCurve is null, no header or point rows are added, so the
							// fatigue section has no children.
							if (item.FatigueCurve != null)
							{
								MaterialTreeView.currentColumns = ColumnsIndex._5;
								ExtendedTreeviewItem extendedTreeviewItem13 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(3000), 3);
								extendedTreeviewItem13.Tag = item;
								extendedTreeviewItem13.SetControlType(0, ControlType._0);
								extendedTreeviewItem13.SetControlType(1, ControlType._0);
								extendedTreeviewItem12.Items.Add(extendedTreeviewItem13);
								// Each point row stores its position j in Tag2 and not the point
								// itself; for a curve of three points the rows carry 0, 1 and 2,
								// after one header row.
								for (int j = 0; j < item.FatigueCurve.Count; j++)
								{
									ExtendedTreeviewItem extendedTreeviewItem14 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(3004), 3);
									extendedTreeviewItem14.Insertable = true;
									extendedTreeviewItem14.Tag = item;
									extendedTreeviewItem14.Tag2 = j;
									extendedTreeviewItem14.SetControlType(0, ControlType._1);
									extendedTreeviewItem14.SetControlType(1, ControlType._1);
									extendedTreeviewItem14.SetControlType(2, ControlType._4);
									extendedTreeviewItem12.Items.Add(extendedTreeviewItem14);
								}
							}
						}
					}
					else
					{
						// For _11 this row is still built with Columns4, and the next row switches
						// to Columns6, whose three columns match the cell indices 0 to 2 set on
						// it.
						ExtendedTreeviewItem extendedTreeviewItem15 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(2156), 2);
						extendedTreeviewItem15.Tag = item;
						extendedTreeviewItem15.SetControlType(0, ControlType._0);
						extendedTreeviewItem15.SetControlType(1, ControlType._1);
						extendedTreeviewItem.Items.Add(extendedTreeviewItem15);
						MaterialTreeView.currentColumns = ColumnsIndex._6;
						ExtendedTreeviewItem extendedTreeviewItem16 = new ExtendedTreeviewItem(MaterialTreeView, MethodDispatcher.HiddenString(2160), 2);
						extendedTreeviewItem16.Tag = item;
						extendedTreeviewItem16.SetControlType(0, ControlType._0);
						extendedTreeviewItem16.SetControlType(1, ControlType._2);
						extendedTreeviewItem16.SetControlType(2, ControlType._4);
						extendedTreeviewItem.Items.Add(extendedTreeviewItem16);
					}
				}
			}
			// This runs only after every row has been added, so nodes under the new rows can be
			// reopened.
			MaterialTreeView.RestoreExpands();
			// The default i = 0 and any value other than 4 leave the scroll position as
			// RestoreExpands set it.
			if (i == 4)
			{
				MaterialTreeView.ScrollToEnd();
			}
		}
	}
}
