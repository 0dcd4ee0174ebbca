/*
 * Edits the model's elements (beams, rigids, springs and matrices) through two table views: a
 * DataGrid bound to ItemElement rows and an ExtendedTreeviewItem grid of controls. Accepted edits
 * are mostly submitted as commands to the view model's command controller. DataGrid handlers
 * record rowIndex and colIndex and restart focusTimer2, whose tick calls RebuildGrid to put the
 * current cell back after the change. Tree handlers find a control's element through
 * elementDictionary, track the active control in currentElement and its position in
 * currentRowIndex and currentColumnIndex, and refocus it through focusTimer. The changing flag
 * keeps SelectionChanged from reacting to selections these edits cause, and showModalWindow keeps
 * the tree's mouse-leave handler from clearing them while a dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Obdanix.Treeview;
using Obdanix.Engine3D;
using Obdanix.MetaPiping.Core;
using ncHelper = Obdanix.Helper;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using Selector = System.Windows.Controls.Primitives.Selector;
using Geometry = Obdanix.Helper.Geometry;
using Matrix = Obdanix.MetaPiping.Core.Matrix;
using Obdanix.MetaPiping.Pages;
using Obdanix.Helper;

namespace Obdanix.MetaStructure.GridEditor
{
	/// <summary>
	/// Description for ElementPage.
	/// </summary>
	public partial class ElementPage
	{
		/// <summary>
		/// Refocuses currentElement 50 ms after a tree edit. FocusTimer_Tick stops it first, so
		/// each Start gives one tick, and Stop then Start pushes that tick back when edits come
		/// quickly.
		/// </summary>
		DispatcherTimer focusTimer;
		/// <summary>
		/// Uses the same 50 ms one-shot pattern for the DataGrid side. Its tick calls RebuildGrid,
		/// which reads rowIndex and colIndex when it runs, so the position set by the latest
		/// handler is the one restored.
		/// </summary>
		DispatcherTimer focusTimer2;
		/// <summary>
		/// The tree control that holds the edit. Other tree handlers send it a synthetic Enter so
		/// its pending value is committed before the focus moves, and SelectCurrentElement replaces
		/// it with the control at a given row and column.
		/// </summary>
		UIElement currentElement;
		GridViewModel gridViewModel;
		/// <summary>
		/// The command being built. Tree handlers set it back to null when done; in the text box
		/// path OnTextBoxKeyDown may leave a built but unsubmitted command here for
		/// OnTextBoxChanged to submit.
		/// </summary>
		BaseCommand currentCommand;
		/// <summary>
		/// When set, every tree handler that tests it returns at once without building commands.
		/// </summary>
		bool rendering;
		/// <summary>
		/// True only while an extremity or joint dialog opened from a tree button is up, so
		/// OnMouseLeaveTreeView does not clear the selection and coloring when the pointer moves
		/// onto the dialog.
		/// </summary>
		bool showModalWindow;
		/// <summary>
		/// Raised around tree edits. SelectionChanged returns early while it is set, so selection
		/// changes caused by the edit itself do not move the grid.
		/// </summary>
		bool changing;
		/// <summary>
		/// Set while OnTextBoxChanged commits the previously active text box with a synthetic
		/// Enter. OnTextBoxKeyDown then only builds currentCommand and leaves adding it, with the
		/// reselect and refocus, to OnTextBoxChanged.
		/// </summary>
		bool currentTextBoxChanged;
		/// <summary>
		/// Tree position of currentElement. The row is not a separate property but the control's
		/// MinWidth, which the OnInit handlers set from the tree item's Tag2.
		/// </summary>
		int currentColumnIndex;
		int currentRowIndex;
		/// <summary>
		/// DataGrid position that RebuildGrid restores: an index into dataGrid.Items and a column
		/// DisplayIndex, with -1 when there is no current column.
		/// </summary>
		int rowIndex;
		int colIndex;
		/// <summary>
		/// Host callback, which may be null. OnElementSelected calls it after a grid row is
		/// selected.
		/// </summary>
		Action ForceActive;
		/// <summary>
		/// The tree item of the text box that OnTextBoxChanged last made active.
		/// </summary>
		ExtendedTreeviewItem currentTreeviewItem;
		/// <summary>
		/// Maps every tree control made for an element row to that element. Entries are only ever
		/// added, and Dictionary.Add throws on a key already present, so a control must be
		/// initialized once; indexer lookups throw for controls never added.
		/// </summary>
		Dictionary<object, Element> elementDictionary;

		/// <summary>
		/// Wires the view model's selection event to OnElementSelected and creates both focus
		/// timers; neither timer is started here.
		/// </summary>
		public ElementPage(GridViewModel aGridViewModel, Action aForceActiveMethod)
		{
			// Builds the XAML-defined controls such as dataGrid and TreeView, which every later
			// handler uses.
			this.InitializeComponent();

			this.gridViewModel = aGridViewModel;
			gridViewModel.OnElementSelectionChanged += OnElementSelected;

			this.elementDictionary = new Dictionary<object, Element>();
			this.ForceActive = aForceActiveMethod;

			this.focusTimer = new DispatcherTimer();
			this.focusTimer.Interval = TimeSpan.FromMilliseconds(50);
			this.focusTimer.Tick += FocusTimer_Tick;

			focusTimer2 = new DispatcherTimer();
			focusTimer2.Interval = TimeSpan.FromMilliseconds(50);
			focusTimer2.Tick += FocusTimer_Tick2;
		}

		/// <summary>
		/// Has an empty body, so calling it changes nothing.
		/// </summary>
		public void TranslateAll()
		{
		}

		#region Grid
		/// <summary>
		/// Replaces a row's element by a new element of the selected type as one compound command:
		/// remove the old one, add the new one on the same nodes and direction, then move it back
		/// to the old list position. Example: with the element at index 4,
		/// ChangeElementIndexCommand puts the new element at 4 again. If selectedType matches none
		/// of the four names, the compound holds only the removal.
		/// </summary>
		void OnTypeChanged(object sender, string selectedType)
		{
			// Captured before the change so that RebuildGrid can return the focus to the same cell
			// once focusTimer2 ticks.
			rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
			colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;
			var item = (ItemElement)sender;
			var element = item.element;

			currentCommand = new BaseCommand(gridViewModel.model);
			var currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
			// Read before the removal command is built, while the element is still in the list.
			var index = gridViewModel.model.Elements.IndexOf(element);
			BaseCommand command = new RemoveElementCommand(gridViewModel.model, new List<Element> { element });
			currentCommand.AddChild(command);

			// Node2 minus Node1; e.g. Node1 at (0,0,0) and Node2 at (3,0,4) give 3, 0 and 4.
			var xdiff = element.Node2.Coor.X - element.Node1.Coor.X;
			var ydiff = element.Node2.Coor.Y - element.Node1.Coor.Y;
			var zdiff = element.Node2.Coor.Z - element.Node1.Coor.Z;

			if (selectedType == "Beam")
			{
				// The new beam keeps the old element's XDir and starts with MassModel.HalfAtBoth
				// and a 0 after it. The add command is created first so its Beam can be handed to
				// the index command.
				command = new AddBeamCommand(gridViewModel.model, element.Node1, element.Node2, xdiff, ydiff,
					zdiff, MassModel.HalfAtBoth, 0, element.XDir.X, element.XDir.Y, element.XDir.Z, currentPipingValues);
				currentCommand.AddChild(command);
				var newElement = ((AddBeamCommand)command).Beam;
				command = new ChangeElementIndexCommand(gridViewModel.model, newElement, index);
				currentCommand.AddChild(command);
			}
			else if (selectedType == "Rigid")
			{
				command = new AddRigidCommand(gridViewModel.model, element.Node1, element.Node2, xdiff, ydiff,
					zdiff, element.XDir.X, element.XDir.Y, element.XDir.Z, 0.01, 0, currentPipingValues);
				currentCommand.AddChild(command);
				var newElement = ((AddRigidCommand)command).rigid;
				command = new ChangeElementIndexCommand(gridViewModel.model, newElement, index);
				currentCommand.AddChild(command);
			}
			else if (selectedType == "Spring")
			{
				// The three translational calls take identical arguments, as do the three
				// rotational ones, so all six spring values come from two kinds of conversion of
				// the same inputs.
				var Kx = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
				var Ky = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
				var Kz = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
				var Krx = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
				var Kry = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
				var Krz = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
				command = new AddSpringCommand(gridViewModel.model, element.Node1, element.Node2, xdiff, ydiff,
					zdiff, element.XDir.X, element.XDir.Y, element.XDir.Z, Kx, Ky, Kz, Krx, Kry, Krz, currentPipingValues);
				currentCommand.AddChild(command);
				var newElement = ((AddSpringCommand)command).spring;
				command = new ChangeElementIndexCommand(gridViewModel.model, newElement, index);
				currentCommand.AddChild(command);
			}
			else if (selectedType == "Matrix")
			{
				// Local Z for the matrix is the cross product of the old XDir and the element
				// direction DL, normalized, so it is perpendicular to both.
				var Zdiff = Vector3D.CrossProduct(element.XDir, element.DL);
				Zdiff.Normalize();
				// Computes 21 values, one per entry of the upper triangle of a 6 by 6 stiffness (6
				// + 5 + 4 + 3 + 2 + 1). Each is obtained through Units.ConvertToMKS with the unit
				// kind named on its line.
				var Kxx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
				var Kxy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
				var Kxz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
				var Kxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
				var Kxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
				var Kxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
				var Kyy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Kyz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Kyrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Kyry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
				var Kyrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Kzz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Kzrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Kzry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
				var Kzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
				var Krxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Krxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Krxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
				var Kryry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
				var Kryrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
				var Krzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
				command = new AddMatrixCommand(gridViewModel.model, element.Node1, element.Node2, xdiff, ydiff,
					zdiff, element.XDir.X, element.XDir.Y, element.XDir.Z, Zdiff.X, Zdiff.Y, Zdiff.Z, Kxx, Kxy, Kxz, Kxrx, Kxry, Kxrz, Kyy, Kyz, Kyrx, Kyry, Kyrz, Kzz, Kzrx, Kzry, Kzrz, Krxrx, Krxry, Krxrz, Kryry, Kryrz, Krzrz, 0.01, 
					MassModel.HalfAtBoth, 0, currentPipingValues);
				currentCommand.AddChild(command);
				var newElement = ((AddMatrixCommand)command).matrix;
				command = new ChangeElementIndexCommand(gridViewModel.model, newElement, index);
				currentCommand.AddChild(command);
			}
			// The compound goes to the command controller as one command, so its remove, add and
			// reorder steps are submitted together.
			gridViewModel.commandController.AddCommand(currentCommand);

			// Stop then Start restarts the 50 ms interval, so several quick edits lead to one
			// RebuildGrid.
			focusTimer2.Stop();
			focusTimer2.Start();
		}

		/// <summary>
		/// Applies the material or section picked in a row's combo. The picked value's position in
		/// item.materialSections selects the entry, so that list must be in the same order as
		/// outofspecSpecification.Beams for beams and as currentMaterialLibrary.Materials for other
		/// elements, which is how Refresh builds them.
		/// </summary>
		void OnMaterialSectionChanged(object sender, string value)
		{
			rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
			colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;
			var item = (ItemElement)sender;
			var element = item.element;
			var currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
			var beam = element as Beam;
			if (beam != null)
			{
				// Both sides are built as material/section text from descriptions and names. When
				// the pair already matches the beam, nothing is submitted and no focus restore is
				// scheduled.
				var currentPair = beam.Material.Description + "/" + beam.Section.Description;
				var index = item.materialSections.IndexOf(value);
				var spec = gridViewModel.specController.outofspecSpecification.Beams[index];
				var chosenPair = spec.MaterialName + "/" + spec.SectionName;
				if (chosenPair != currentPair)
				{
					// The spec entry's material and section are put into the cloned piping values,
					// which ModifyBeamSectionCommand receives for the one beam.
					var specMaterial = gridViewModel.specController.GetMaterialWithSpecBeam(spec);
					var mKSSpecBeam = gridViewModel.specController.GetMKSSectionWithSpecBeam(spec);
					currentPipingValues.MKS_SpecBeamSection = mKSSpecBeam;
					currentPipingValues.SpecMaterial = specMaterial;
					currentCommand = new ModifyBeamSectionCommand(gridViewModel.model, new List<Beam> { beam }, currentPipingValues);
					gridViewModel.commandController.AddCommand(currentCommand);
					focusTimer2.Stop();
					focusTimer2.Start();
				}
			}
			else
			{
				// Non-beam elements carry only a material, compared by description.
				var text = element.Material.Description;
				var index2 = item.materialSections.IndexOf(value);
				var materialModel2 = gridViewModel.specController.currentMaterialLibrary.Materials[index2];
				if (materialModel2.Description != text)
				{
					// A fresh clone replaces the one made at the start of the method before the
					// material is set on it.
					currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
					currentPipingValues.SpecMaterial = materialModel2;
					// Each modify command is given the element's current direction and other
					// properties unchanged, so the material in the piping values is the only new
					// input. Elements of any other type get no command.
					if (element is Rigid rigid)
					{
						currentCommand = new ModifyRigidCommand(gridViewModel.model, rigid, rigid.XDir.X, rigid.XDir.Y, rigid.XDir.Z, rigid.Diameter, rigid.Mass, currentPipingValues);
						gridViewModel.commandController.AddCommand(currentCommand);
						focusTimer2.Stop();
						focusTimer2.Start();
						return;
					}
					if (element is Spring spring)
					{
						currentCommand = new ModifySpringCommand(gridViewModel.model, spring, spring.XDir.X, spring.XDir.Y, spring.XDir.Z, spring.Kx, spring.Ky, spring.Kz, spring.Krx, spring.Kry, spring.Krz, currentPipingValues);
						gridViewModel.commandController.AddCommand(currentCommand);
						focusTimer2.Stop();
						focusTimer2.Start();
						return;
					}
					if (element is Matrix matrix)
					{
						// Reads the lower triangle of the stored 6 by 6 stiffness row by row,
						// entries [r, c] with c not above r, 21 values in all, so the matrix is
						// resubmitted with its stiffness as it is.
						currentCommand = new ModifyMatrixCommand(gridViewModel.model, matrix, matrix.XDir.X, matrix.XDir.Y, matrix.XDir.Z, matrix.ZDir.X, matrix.ZDir.Y, matrix.ZDir.Z,
							matrix.Stiffness[0, 0], matrix.Stiffness[1, 0], matrix.Stiffness[1, 1], matrix.Stiffness[2, 0], matrix.Stiffness[2, 1], matrix.Stiffness[2, 2],
							matrix.Stiffness[3, 0], matrix.Stiffness[3, 1], matrix.Stiffness[3, 2], matrix.Stiffness[3, 3], matrix.Stiffness[4, 0], matrix.Stiffness[4, 1],
							matrix.Stiffness[4, 2], matrix.Stiffness[4, 3], matrix.Stiffness[4, 4], matrix.Stiffness[5, 0], matrix.Stiffness[5, 1], matrix.Stiffness[5, 2],
							matrix.Stiffness[5, 3], matrix.Stiffness[5, 4], matrix.Stiffness[5, 5],
							matrix.Diameter, matrix.MassModel, matrix.Mass, currentPipingValues);
						gridViewModel.commandController.AddCommand(currentCommand);
						focusTimer2.Stop();
						focusTimer2.Start();
					}
				}
			}
		}

		/// <summary>
		/// Sets a beam's model from the LTB combo. The value's position in gridViewModel.LTBModels
		/// is cast to the LTBModel enum, so that list must follow the enum order; Refresh maps the
		/// other way with LTBModels[(int)beam.LTBmodel]. The cast of item.element to Beam means
		/// only beam rows may raise this.
		/// </summary>
		void OnLTBModelChanged(object sender, string value)
		{
			rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
			colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;
			var item = (ItemElement)sender;
			var beam = (Beam)item.element;

			int index = gridViewModel.LTBModels.IndexOf(value);

			if (beam.LTBmodel != (LTBModel)index) //Update only if it's different from the existing one
			{
				// Buckling X, Y and Z are passed through unchanged so only the model changes.
				currentCommand = new ChangeBeamBucklingCommand(gridViewModel.model, beam, beam.BucklingX, beam.BucklingY, beam.BucklingZ, (LTBModel)index);
				gridViewModel.commandController.AddCommand(currentCommand);
				focusTimer2.Stop();
				focusTimer2.Start();
			}
		}

		/// <summary>
		/// Submits ChangeBeamCableCommand only when the checkbox value differs from the beam's
		/// IsCable, then schedules the focus restore.
		/// </summary>
		void OnCableChanged(object sender, bool value)
		{
			rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
			colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;
			var item = (ItemElement)sender;
			var beam = (Beam)item.element;

			if (beam.IsCable != value)
			{
				currentCommand = new ChangeBeamCableCommand(gridViewModel.model, beam, value);
				gridViewModel.commandController.AddCommand(currentCommand);
				focusTimer2.Stop();
				focusTimer2.Start();
			}
		}

		/// <summary>
		/// Commits text typed into a DataGrid row, chosen by the column's property name. Unlike the
		/// combo and checkbox handlers above, it neither records rowIndex and colIndex nor restarts
		/// focusTimer2.
		/// </summary>
		void OnTextCommitted(object sender, string property, string value)
		{
			var item = (ItemElement)sender;
			var element = item.element;

			switch (property)
			{
				case "Node1":
					{
						// An empty entry or the name already set is ignored. Otherwise the node is
						// looked up by name, and a name with no node only shows a message.
						if (element.Node1.Name != value && (value != ""))
						{
							var newNode = this.gridViewModel.model.Nodes.Find(n => n.Name == value);
							if (newNode != null)
							{
								// The direction changes with the node, so XDir is rebuilt from a
								// zero vector, which makes GetElementDirectionXDir return its
								// default orientation for the new direction. The node change and
								// the XDir change go in one compound.
								var xDiff = element.Node2.Coor - newNode.Coor;
								var xDir = GetElementDirectionXDir(new Vector3D(0, 0, 0), xDiff);
								currentCommand = new BaseCommand(gridViewModel.model);
								BaseCommand command = new ChangeNodesElementCommand(gridViewModel.model, element, newNode, element.Node2);
								currentCommand.AddChild(command);
								command = new ChangeElementXDirCommand(gridViewModel.model, element, xDir);
								currentCommand.AddChild(command);
								gridViewModel.commandController.AddCommand(currentCommand);
							}
							else
							{
								MessageBox.Show(string.Format("Node {0} doesn't exist!", value));
							}
						}
					}
					break;

				case "Node2":
					{
						if (element.Node2.Name != value && (value != ""))
						{
							var newNode = this.gridViewModel.model.Nodes.Find(n => n.Name == value);
							if (newNode != null)
							{
								var xDiff = newNode.Coor - element.Node1.Coor;
								var xDir = GetElementDirectionXDir(new Vector3D(0, 0, 0), xDiff);
								currentCommand = new BaseCommand(gridViewModel.model);
								BaseCommand command = new ChangeNodesElementCommand(gridViewModel.model, element, element.Node1, newNode);
								currentCommand.AddChild(command);
								command = new ChangeElementXDirCommand(gridViewModel.model, element, xDir);
								currentCommand.AddChild(command);
								gridViewModel.commandController.AddCommand(currentCommand);
							}
							else
							{
								MessageBox.Show(string.Format("Node {0} doesn't exist!", value));
							}
						}
					}
					break;

				case "Label":
					// A null label and an empty entry count as equal, so clearing an empty label
					// submits nothing; any other difference submits the new text.
					if ((element.Label == null && value != "")
						|| (element.Label != null && element.Label != value))
					{
						currentCommand = new ChangeElementLabelCommand(gridViewModel.model, element, value);
						gridViewModel.commandController.AddCommand(currentCommand);
					}
					break;

				case "Angle":
					// The row is taken to be a beam. Its XDir is written straight onto the beam,
					// normalized or replaced by the default when zero, before the current angle is
					// measured.
					Beam beam = (Beam)element;
					beam.XDir = GetElementXDir(beam);
					Vector3D ydiff = new Vector3D(beam.DL.X, beam.DL.Y, beam.DL.Z);
					ydiff.Normalize();
					var curAngle = ComputeBeamRotationAngle(beam);
					double newAngle;
					// A failed parse leaves newAngle at 0, so unreadable text turns the beam back
					// to 0 degrees unless it is already within 0.001 of that.
					double.TryParse(value, out newAngle);
					if (!Compare.Equal(curAngle, newAngle, 0.001))
					{
						// The new XDir is the default orientation for the beam axis rotated by the
						// entered degrees about that axis; e.g. 90 turns the default XDir a
						// quarter turn around the beam.
						var newXDir = Geometry.RotateAroundAxis(GetElementDirectionXDir(new Vector3D(0, 0, 0), ydiff), ydiff, newAngle);
						newXDir = Geometry.NormalizeValues(newXDir.X, newXDir.Y, newXDir.Z, 1E-9);
						currentCommand = new ChangeElementXDirCommand(gridViewModel.model, element, newXDir);
						gridViewModel.commandController.AddCommand(currentCommand);
					}
					break;
			}
		}

		/// <summary>
		/// Handles the DataGrid's keys. Each branch commits the cell and then the row before acting
		/// and leaves repositioning to focusTimer2 and RebuildGrid.
		/// </summary>
		void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var dataGrid = (DataGrid)sender;
			rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
			colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;

			// Down on the last row, with no combo item focused, appends a new element through
			// AddElement with index -1 instead of moving the focus.
			if (e.Key == Key.Down && rowIndex == dataGrid.Items.Count - 1 && !(Keyboard.FocusedElement is ComboBoxItem))
			{
				dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
				dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
				var currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
				AddElement(-1, currentPipingValues);
				e.Handled = true;
				return;
			}

			// Tab navigation
			if (e.Key == Key.Tab && Keyboard.FocusedElement is TextBox)
			{
				dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
				dataGrid.CommitEdit(DataGridEditingUnit.Row, true);

				e.Handled = true;
				// Tab only moves the column when colIndex is above 0 and below the last column;
				// e.g. with 16 columns, a Tab from column 0 or 15 keeps the same column.
				if(colIndex>0 && colIndex < dataGrid.Columns.Count - 1)
				{
					if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
						colIndex--;
					else
						colIndex++;

				}

				focusTimer2.Stop();
				focusTimer2.Start();
				return;
			}

			// Commit and move on arrow keys
			if (e.Key == Key.Tab || e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Left)
				if (Keyboard.FocusedElement is TextBox)
				{
					dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
					dataGrid.CommitEdit(DataGridEditingUnit.Row, true);

					e.Handled = true;
					// Moves happen only while colIndex is below the last column, which also blocks
					// Up and Down there. Left from column 0 gives -1, and RebuildGrid then finds
					// no column and leaves the focus alone. Shift counts as left for any of these
					// keys.
					if (colIndex > -1 && colIndex < dataGrid.Columns.Count - 1)
					{
						if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift || e.Key == Key.Left)
							colIndex--;
						else if (e.Key == Key.Tab || e.Key == Key.Right)
							colIndex++;
						else if (e.Key == Key.Down && rowIndex < dataGrid.Items.Count - 1)
							rowIndex++;
						else if (e.Key == Key.Up && rowIndex > 0)
							rowIndex--;

					}
					focusTimer2.Stop();
					focusTimer2.Start();
					return;
				}

			// Everything past here handles Enter only.
			if (e.Key != Key.Return)
				return;

			var focusedElement = Keyboard.FocusedElement as DependencyObject;
			// Whether an edit control already has the focus decides, at the end, between starting
			// and committing the edit.
			var isEditing = Keyboard.FocusedElement is TextBox || Keyboard.FocusedElement is ComboBox || Keyboard.FocusedElement is ComboBoxItem;

			var cell = dataGrid.CurrentCell;
			var column = cell.Column;
			var item = cell.Item;

			// The row container is null when the row is not realized. The checkbox and button are
			// then searched among the focused element's parents instead.
			var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(item);

			// ✅ Always resolve control (edit or not)
			CheckBox checkbox = null;
			Button button = null;

			if (row != null)
			{
				var presenter = FindVisualChild<DataGridCellsPresenter>(row);
				var cellObj = column.GetCellContent(row)?.Parent as DataGridCell;

				checkbox = FindVisualChild<CheckBox>(cellObj);
			}
			else
			{
				checkbox = FindParent<CheckBox>(focusedElement);
			}

			// ✅ CHECKBOX HANDLING
			if (checkbox != null)
			{
				// Enter toggles the checkbox; a null value stays null under the lifted negation.
				// UpdateSource pushes the value to the bound row at once instead of waiting for
				// the binding's own trigger.
				checkbox.IsChecked = !checkbox.IsChecked;

				// force binding update
				checkbox.GetBindingExpression(CheckBox.IsCheckedProperty)?.UpdateSource();

				e.Handled = true;
				focusTimer2.Stop();
				focusTimer2.Start();
				return;
			}

			// ✅ BUTTON HANDLING (fallback)
			if (row != null)
			{
				var presenter = FindVisualChild<DataGridCellsPresenter>(row);
				var cellObj = column.GetCellContent(row)?.Parent as DataGridCell;

				button = FindVisualChild<Button>(cellObj);
			}
			else
			{
				button = FindParent<Button>(focusedElement);
			}

			if (button != null)
			{
				// Raising ButtonBase.ClickEvent runs the button's Click handlers, such as
				// Button_Click, as a mouse click would.
				button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
				e.Handled = true;
				return;
			}

			// Handle ComboBoxItem selection with Enter
			if (Keyboard.FocusedElement is ComboBoxItem item5)
			{
				// Enter on an open combo item selects it, pushes the selection to the bound source
				// and closes the list. The code then falls through to commit the edit, since a
				// ComboBoxItem counts as editing.
				var combo = ItemsControl.ItemsControlFromItemContainer(item5) as ComboBox;
				if (combo != null)
				{
					combo.SelectedItem = item5.DataContext;
					combo.GetBindingExpression(Selector.SelectedItemProperty)?.UpdateSource();
					combo.IsDropDownOpen = false;
				}
			}
			// Check if the current cell is editable
			if (!isEditing)
			{
				// When no edit control has the focus, Enter starts editing the current cell.
				// Because the event is marked handled, it does not also move down a row.
				dataGrid.BeginEdit(e);
				e.Handled = true;
			}
			else
			{
				dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
				dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
				e.Handled = true;
				focusTimer2.Stop();
				focusTimer2.Start();
			}
		}

		/// <summary>
		/// Starts editing as soon as a cell becomes current, except for the named columns and
		/// columns whose header is empty. Headers are compared as plain strings, so renaming or
		/// translating a header changes which columns open for editing.
		/// </summary>
		void DataGrid_CurrentCellChanged(object sender, EventArgs e)
		{
			var dg = (DataGrid)sender;

			var header = dg.CurrentCell.Column?.Header?.ToString();

			if (header == "Type" ||
				header == "Material/Section" ||
				header == "Cable" ||
				header == "LTB Model" ||
				header == "End 1" ||
				header == "End 2" ||
				header == "Joint 1" ||
				header == "Joint 2" ||
				header == "Del" ||
				header == "")
			{
				return;
			}

			// BeginEdit is posted through the dispatcher so it runs after the current cell change
			// has finished.
			dg.Dispatcher.BeginInvoke(new Action(() =>
			{
				dg.BeginEdit();
			}));

		}
		/// <summary>
		/// Focuses a text box as soon as it is loaded and selects its text, so typing replaces the
		/// whole value.
		/// </summary>
		void TextBox_Loaded(object sender, RoutedEventArgs e)
		{
			var txt = (TextBox)sender;
			txt.Focus();
			txt.SelectAll(); // optional but nice
		}
		/// <summary>
		/// A visible combo opens its list when loaded, so picking needs no extra click.
		/// </summary>
		void ComboBox_Loaded(object sender, RoutedEventArgs e)
		{
			var combo = (ComboBox)sender;

			if (combo.Visibility == Visibility.Visible)
				combo.IsDropDownOpen = true;
		}
		/// <summary>
		/// Walks up the visual tree from child's parent, not child itself, and returns the first
		/// ancestor of type T, or null at the root. child must not be null.
		/// </summary>
		static T FindParent<T>(DependencyObject child) where T : DependencyObject
		{
			var parent = VisualTreeHelper.GetParent(child);

			while (parent != null)
			{
				if (parent is T t)
					return t;

				parent = VisualTreeHelper.GetParent(parent);
			}

			return null;
		}
		/// <summary>
		/// Searches the visual subtree depth first, checking each child before its own descendants,
		/// and returns the first T found or null. A null parent gives null at once.
		/// </summary>
		static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			if (parent == null) return null;

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);

				if (child is T t)
					return t;

				var result = FindVisualChild<T>(child);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// Enter on a combo writes its selection to the source, closes the list and commits the
		/// enclosing DataGrid cell and row. The DataGrid is found by walking up from the combo and
		/// may be absent.
		/// </summary>
		void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
				return;

			var combo = (ComboBox)sender;

			combo.GetBindingExpression(Selector.SelectedItemProperty)?.UpdateSource();
			combo.IsDropDownOpen = false;

			var dataGrid = FindParent<DataGrid>(combo);

			dataGrid?.CommitEdit(DataGridEditingUnit.Cell, true);
			dataGrid?.CommitEdit(DataGridEditingUnit.Row, true);

			e.Handled = true;
		}

		/// <summary>
		/// Handles buttons in DataGrid rows, choosing the action from the button's Tag. The
		/// position is recorded first so focusTimer2 can restore it after a dialog edit.
		/// </summary>
		void Button_Click(object sender, RoutedEventArgs e)
		{
			var button = (Button)sender;
			var item = (sender as FrameworkElement)?.DataContext as ItemElement;
			Beam beam = null;
			// beam stays null for non-beam rows. The End and Joint cases use it without checking,
			// so those buttons must only act on beam rows.
			if (item != null && item.element is Beam)
				beam = (Beam)item.element;
			var currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
			rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
			colIndex = dataGrid.CurrentColumn?.DisplayIndex ?? -1;
			switch (button.Tag as string)
			{
				case "End1":
					{
						var extremityWindow = new SelectExtremityWindow(gridViewModel.application, gridViewModel.model, beam, 1);
						// The extremity dialog's values are applied only when ShowModal returns
						// true. Otherwise nothing is submitted and no focus restore is scheduled.
						if (extremityWindow.ShowModal())
						{
							extremityWindow.GetUserValues(out BeamExtremity newExtremity, out int index, out double size);
							currentCommand = new ChangeBeamExtremityCommand(gridViewModel.model, beam, 1, newExtremity, index, size);
							gridViewModel.commandController.AddCommand(currentCommand);

							focusTimer2.Stop();
							focusTimer2.Start();
						}
					}
					break;
				case "End2":
					{
						var extremityWindow = new SelectExtremityWindow(gridViewModel.application, gridViewModel.model, beam, 2);
						if (extremityWindow.ShowModal())
						{
							extremityWindow.GetUserValues(out BeamExtremity newExtremity, out int index, out double size);
							currentCommand = new ChangeBeamExtremityCommand(gridViewModel.model, beam, 2, newExtremity, index, size);
							gridViewModel.commandController.AddCommand(currentCommand);

							focusTimer2.Stop();
							focusTimer2.Start();
						}
					}
					break;
				case "Joint1":
					{
						// Preloads the piping values with all of the beam's current data, so the
						// ModifyBeamCommand below rebuilds the beam unchanged apart from the
						// joint.
						FillCurrentPipingValuesWithBeam(currentPipingValues, beam);
						// Computes the list position for the current joint: none is 0 (Fixed),
						// BoltedJoint 2, WeldedJoint 3 and any other joint 1 (Detailed), matching
						// the order of the list below.
						int selectedType = beam.Joint1 == null ? 0 : (beam.Joint1 is BoltedJoint ? 2 : (beam.Joint1 is WeldedJoint ? 3 : 1));
						int newType = new ComboWindow().ShowModal("Select joint", "Type of joint", new List<string> { "Fixed", "Detailed", "Bolted", "Welded" }, selectedType);

						// Only results from 0 up go on; anything below leaves the beam unchanged.
						if (newType > -1)
						{
							// Scales for end 1 are read before the dialog opens and passed to it.
							gridViewModel.drawController.FindBeamExtremityScales(beam, 1, gridViewModel.model.ZVertical, out double xscale, out double yscale);
							bool modified = false;

							if (newType == 0) //None
							{
								// Fixed clears the joint outright, with no dialog.
								currentPipingValues.BeamJoint1 = null;
								modified = true;
							}
							else if (newType > 0 && newType < 4) //Detailed, bolted or welded
							{
								var joint = beam.Joint1;

								// newType - 1 maps the list position to BeamJointType. Example:
								// Bolted at index 2 maps to enum value 1. GetBeamJointType gives
								// Joint for a detailed joint, so this mapping assumes Joint is 0,
								// BoltedJoint 1 and WeldedJoint 2.
								if (GetBeamJointType(joint) != (BeamJointType)(newType - 1))
									joint = null;

								var jointWindow = new JointDefinitionWindow(gridViewModel.specController, gridViewModel.drawController);
								if (jointWindow.ShowModal(gridViewModel.application, gridViewModel.model, beam.Section, (BeamJointType)(newType - 1), joint, null, null, null, xscale, yscale, true))
								{
									// The dialog's joint is deep-cloned into the piping values
									// together with its plate, bolt and weld materials. A dialog
									// that returns false leaves modified false, and nothing is
									// submitted.
									currentPipingValues.BeamJoint1 = Joint.DeepClone(jointWindow.joint);
									currentPipingValues.Joint1PlateMaterial = jointWindow.plateMaterial;
									currentPipingValues.Joint1BoltMaterial = jointWindow.boltMaterial;
									currentPipingValues.Joint1WeldMaterial = jointWindow.weldMaterial;

									modified = true;
								}
							}

							if (modified) //Create a modify command if there's changes in the joint
							{
								currentCommand = new ModifyBeamCommand(gridViewModel.model, beam, beam.MassModel, beam.Mass, beam.XDir.X, beam.XDir.Y, beam.XDir.Z, currentPipingValues);
								gridViewModel.commandController.AddCommand(currentCommand);

								focusTimer2.Stop();
								focusTimer2.Start();
							}

						}
					}
					break;
				case "Joint2":
					{
						FillCurrentPipingValuesWithBeam(currentPipingValues, beam);
						// Mirrors Joint1 for end 2. It reads Joint2, uses scales for end 2, passes
						// false instead of true as the dialog's last argument and stores into the
						// Joint2 fields.
						int selectedType = beam.Joint2 == null ? 0 : (beam.Joint2 is BoltedJoint ? 2 : (beam.Joint2 is WeldedJoint ? 3 : 1));
						int newType = new ComboWindow().ShowModal("Select joint", "Type of joint", new List<string> { "Fixed", "Detailed", "Bolted", "Welded" }, selectedType);

						if (newType > -1)
						{
							gridViewModel.drawController.FindBeamExtremityScales(beam, 2, gridViewModel.model.ZVertical, out double xscale, out double yscale);
							bool modified = false;

							if (newType == 0) //None
							{
								currentPipingValues.BeamJoint2 = null;
								modified = true;
							}
							else if (newType > 0 && newType < 4) //Detailed, bolted or welded
							{
								var joint = beam.Joint2;

								if (GetBeamJointType(joint) != (BeamJointType)(newType - 1))
									joint = null;

								var jointWindow = new JointDefinitionWindow(gridViewModel.specController, gridViewModel.drawController);
								if (jointWindow.ShowModal(gridViewModel.application, gridViewModel.model, beam.Section, (BeamJointType)(newType - 1), joint, null, null, null, xscale, yscale, false))
								{
									currentPipingValues.BeamJoint2 = Joint.DeepClone(jointWindow.joint);
									currentPipingValues.Joint2PlateMaterial = jointWindow.plateMaterial;
									currentPipingValues.Joint2BoltMaterial = jointWindow.boltMaterial;
									currentPipingValues.Joint2WeldMaterial = jointWindow.weldMaterial;

									modified = true;
								}
							}

							if (modified) //Create a modify command if there's changes in the joint
							{
								currentCommand = new ModifyBeamCommand(gridViewModel.model, beam, beam.MassModel, beam.Mass, beam.XDir.X, beam.XDir.Y, beam.XDir.Z, currentPipingValues);
								gridViewModel.commandController.AddCommand(currentCommand);

								focusTimer2.Stop();
								focusTimer2.Start();
							}
						}
					}
					break;
				case "Del":
					{
						// Removes the row's element. Unlike the other cases, no focus restore is
						// scheduled.
						currentCommand = new RemoveElementCommand(this.gridViewModel.model, new List<Element> { item.element });
						gridViewModel.commandController.AddCommand(currentCommand);
					}
					break;
				case "Insert":
				case "Add":
					// Insert places the new element right after this row's element, e.g. after
					// index 2 it goes to 3. Add passes -1, which AddElement treats as append.
					var elementIndex = button.Tag as string == "Insert" ? gridViewModel.model.Elements.IndexOf(item.element) + 1 : -1;
					AddElement(elementIndex, currentPipingValues);
					break;
			}
		}

		/// <summary>
		/// Asks for a new element's type and nodes and submits the add command. It returns true
		/// only when the dialog was confirmed and the command submitted. With fewer than 2 nodes it
		/// shows a message and returns false. index is the target position, or -1 to append.
		/// </summary>
		bool AddElement(int index, CurrentPipingValues currentPipingValues)
		{
			if (gridViewModel.model.Nodes.Count > 1)
			{
				var newElementWindow = new NewElementWindow(gridViewModel.application, gridViewModel.model);
				if (newElementWindow.ShowModal())
				{
					newElementWindow.GetUserValues(out string newElement, out string newNode1, out string newNode2);
					// Nodes are found by the names the dialog returns.
					var node1 = gridViewModel.model.Nodes.Find(n => n.Name == newNode1);
					var node2 = gridViewModel.model.Nodes.Find(n => n.Name == newNode2);
					var xdiff = node2.Coor.X - node1.Coor.X;
					var ydiff = node2.Coor.Y - node1.Coor.Y;
					var zdiff = node2.Coor.Z - node1.Coor.Z;
					// Builds the default orientation from a zero XDir; e.g. a horizontal element
					// along X with Z vertical gets XDir (0,0,1).
					Vector3D XDir = GetElementDirectionXDir(new Vector3D(0, 0, 0), new Vector3D(xdiff, ydiff, zdiff));

					Vector3D DL = new Vector3D(xdiff, ydiff, zdiff);
					DL.Normalize();

					// XDir is built perpendicular to DL and both have length 1, so ZDir also has
					// length 1 without normalizing.
					Vector3D ZDir = Vector3D.CrossProduct(XDir, DL);
					currentCommand = null;
					switch (newElement)
					{
						case "Beam":
							currentCommand = new AddBeamCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, MassModel.HalfAtBoth, 0, XDir.X, XDir.Y, XDir.Z, currentPipingValues, index);
							break;
						case "Rigid":
							currentCommand = new AddRigidCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, XDir.X, XDir.Y, XDir.Z, 0.01, 0, currentPipingValues, index);
							break;
						case "Spring":
							var Kx = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
							var Ky = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
							var Kz = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
							var Krx = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
							var Kry = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
							var Krz = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
							currentCommand = new AddSpringCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, XDir.X, XDir.Y, XDir.Z, Kx, Ky, Kz, Krx, Kry, Krz, currentPipingValues, index);
							break;
						case "Matrix":
							var Kxx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kyy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kyz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kyrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kyry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Kyrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kzz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kzrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kzry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Kzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Krxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Krxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Krxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kryry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Kryrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Krzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							currentCommand = new AddMatrixCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, XDir.X, XDir.Y, XDir.Z, ZDir.X, ZDir.Y, ZDir.Z, Kxx, Kxy, Kxz, Kxrx, Kxry, Kxrz, Kyy, Kyz, Kyrx, Kyry, Kyrz, Kzz, Kzrx, Kzry, Kzrz, Krxrx, Krxry, Krxrz, Kryry, Kryrz, Krzrz,
								0.01, MassModel.HalfAtBoth, 0, currentPipingValues, index);
							break;
					}
					gridViewModel.commandController.AddCommand(currentCommand);
					// With -1 the new row is taken to be the last, read from Elements.Count after
					// AddCommand. colIndex 3 is the display column focused in the new row.
					rowIndex = (index!=-1) ? index : gridViewModel.model.Elements.Count - 1;
					colIndex = 3;
					focusTimer2.Stop();
					focusTimer2.Start();
					return true;

				}
			}
			else
			{
				MessageBox.Show(gridViewModel.application.GetTranslated("At least 2 nodes must exist!"));
			}
			return false;
		}
#endregion Grid

		#region TreeView
		/// <summary>
		/// Responds to the view model's row selection. It clears the previous selection and
		/// coloring, colors the row's element and centers the view on it, then redraws. A null item
		/// only clears. ForceActive, when set, runs before the selection type is switched to
		/// GridEditor.
		/// </summary>
		void OnElementSelected(ItemElement item)
		{
			gridViewModel.selectionController.UnselectList();
			gridViewModel.drawController.UncolorList();

			if (item != null)
			{
				var element = item.element;

				// Coloring and centering happen only if the element is not in the colored list
				// after UncolorList ran.
				if (gridViewModel.drawController.coloredList.IndexOf(element) == -1)
				{
					gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
					gridViewModel.drawController.CenterViewToSelected(new List<object> { element }, true, false);
				}

				gridViewModel.HideLeftUpFrame();
			}
			gridViewModel.drawController.InvalidateScene();

			if (ForceActive != null)
				ForceActive();

			gridViewModel.selectionController.SetSelectionType(Obdanix.MetaPiping.Selection.SelectionType.GridEditor);
		}

		/// <summary>
		/// Restores the DataGrid's selection and focus to rowIndex and colIndex in two dispatcher
		/// passes. The first, at Render priority, checks the position and scrolls the item into
		/// view. The second, at the lower Loaded priority, runs after layout so the row container
		/// exists, then sets the selected item and current cell and focuses the cell. An
		/// out-of-range row or a colIndex matching no column's DisplayIndex does nothing.
		/// </summary>
		void RebuildGrid()
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				var grid = dataGrid;

				// rowIndex and colIndex are read when this runs, not when it was queued.
				if (rowIndex < 0 || rowIndex >= grid.Items.Count)
					return;

				var item = grid.Items[rowIndex];

				var column = grid.Columns.FirstOrDefault(c => c.DisplayIndex == colIndex);
				if (column == null)
					return;

				grid.ScrollIntoView(item, column);

				// 👇 REQUIRED: wait until container exists and is realized
				grid.Dispatcher.BeginInvoke(new Action(() =>
				{
					// select the row
					grid.SelectedItem = item;

					// set the current cell
					grid.CurrentCell = new DataGridCellInfo(item, column);

					// force layout so container is visible/realized
					grid.UpdateLayout();

					// get the row container
					var row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;

					// get the cell
					var cell = GetCell(grid, row, column.DisplayIndex);

					// focus cell
					cell?.Focus();

				}), DispatcherPriority.Loaded);

			}), DispatcherPriority.Render);
		}

		/// <summary>
		/// Returns the cell at columnIndex in a realized row, applying the row template once if its
		/// cells presenter is not there yet. It returns null when row is null or no presenter or
		/// cell can be found.
		/// </summary>
		private DataGridCell GetCell(DataGrid grid, DataGridRow row, int columnIndex)
		{
			if (row == null)
				return null;

			// Force template apply if needed
			var presenter = FindVisualChild<DataGridCellsPresenter>(row);
			if (presenter == null)
			{
				row.ApplyTemplate();
				presenter = FindVisualChild<DataGridCellsPresenter>(row);
			}

			if (presenter == null)
				return null;

			// The cells presenter's generator is indexed by the number passed in, which
			// RebuildGrid gives as the column's DisplayIndex.
			var cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
			return cell;
		}

		/// <summary>
		/// Rebuilds gridViewModel.Elements from the model, one ItemElement per element, and wires
		/// each item's events to the DataGrid handlers above. The material/section list and the
		/// material list are built once and shared by all items, in spec and library order.
		/// OnMaterialSectionChanged relies on that order when turning a picked value back into an
		/// index.
		/// </summary>
		public void Refresh()
		{
			var lis = new ObservableCollection<string>();
			foreach (var beam in gridViewModel.specController.outofspecSpecification.Beams)
			{
				lis.Add(beam.MaterialName + "/" + beam.SectionName);
			}
			var mats = new ObservableCollection<string>();
			foreach (var m in gridViewModel.specController.currentMaterialLibrary.Materials)
			{
				mats.Add(m.Description);
			}

			this.DataContext = gridViewModel;

			gridViewModel.Elements.Clear();

			// Loop thru all elements
			var n = gridViewModel.model.Elements.Count;
			var st = 0;
			// create placeholder if table empty
			if (gridViewModel.model.Elements.Count == 0)
			{
				// An empty model still gets one placeholder row.
				var item0 = new ItemElement(null, null, null, false);
				item0.IsPlaceholder = true;
				gridViewModel.Elements.Add(item0);
			}
			foreach (var element in gridViewModel.model.Elements)
			{
				st++;
				// The last argument is false only for the last element; with 3 elements the items
				// get true, true and false.
				var item = new ItemElement(element, lis, mats, !(st == n));
				item.Node1 = element.Node1.Name;
				item.Node2 = element.Node2.Name;
				item.Label = element.Label;
				if (element is Beam beam)
				{
					item.Type = "Beam";
					item.MaterialSection = beam.Material.Description + "/" + beam.Section.Description;
					item.Cable = beam.IsCable;
					item.End1 = BeamExtremityToText(beam.Extremity1);
					item.End2 = BeamExtremityToText(beam.Extremity2);
					item.Joint1 = BeamJointToText(beam.Joint1);
					item.Joint2 = BeamJointToText(beam.Joint2);
					// The angle is formatted with one decimal and the buckling values with three.
					item.Angle = ComputeBeamRotationAngle(beam).ToString("F1");
					item.BucklingX = beam.BucklingX.ToString("F3");
					item.BucklingY = beam.BucklingY.ToString("F3");
					item.BucklingZ = beam.BucklingZ.ToString("F3");
					// Indexes the model list by the enum value, the reverse of OnLTBModelChanged.
					item.LTBModel = gridViewModel.LTBModels[(int)beam.LTBmodel];
				}
				else
				{
					// Any element that is neither Rigid nor Spring is shown as Matrix.
					item.Type = element is Rigid ? "Rigid" : (element is Spring ? "Spring" : "Matrix");
					item.MaterialSection = element.Material.Description;
				}
				// Items are new on every Refresh, so each gets its own subscriptions.
				item.OnTypeChanged += OnTypeChanged;
				item.OnTextCommitted += OnTextCommitted;
				item.OnMaterialChanged += OnMaterialSectionChanged;
				item.OnCableChanged += OnCableChanged;
				item.OnLTBModelChanged += OnLTBModelChanged;
				gridViewModel.Elements.Add(item);
			}
		}
		/// <summary>
		/// Writes the translated, bold column headings for the Elements header row, columns 0 to
		/// 14. The End and Joint pairs are told apart by color, white on black for end 1 and black
		/// on white for end 2.
		/// </summary>
		void OnInitTextBlock(ExtendedTreeviewItem sender, TextBlock text, String aItemName, int aColumnIndex)
		{
			if (aItemName == "Elements")
			{
				switch (aColumnIndex)
				{
					case 0:
						text.Text = gridViewModel.application.GetTranslated("Type");
						text.FontWeight = FontWeights.Bold;
						break;

					case 1:
						text.Text = gridViewModel.application.GetTranslated("Node 1");
						text.FontWeight = FontWeights.Bold;
						break;

					case 2:
						text.Text = gridViewModel.application.GetTranslated("Node 2");
						text.FontWeight = FontWeights.Bold;
						break;

					case 3:
						text.Text = gridViewModel.application.GetTranslated("Material/Section");
						text.FontWeight = FontWeights.Bold;
						break;

					case 4:
						text.Text = gridViewModel.application.GetTranslated("Label");
						text.FontWeight = FontWeights.Bold;
						break;

					case 5:
						text.Text = gridViewModel.application.GetTranslated("Angle (°)");
						text.FontWeight = FontWeights.Bold;
						break;

					case 6:
						text.Text = gridViewModel.application.GetTranslated("Cable");
						text.FontWeight = FontWeights.Bold;
						break;

					case 7:
						text.Text = gridViewModel.application.GetTranslated("End 1");
						text.FontWeight = FontWeights.Bold;
						text.Background = Brushes.Black;
						text.Foreground = Brushes.White;
						break;

					case 8:
						text.Text = gridViewModel.application.GetTranslated("End 2");
						text.FontWeight = FontWeights.Bold;
						text.Background = Brushes.White;
						text.Foreground = Brushes.Black;
						break;

					case 9:
						text.Text = gridViewModel.application.GetTranslated("Joint 1");
						text.FontWeight = FontWeights.Bold;
						text.Background = Brushes.Black;
						text.Foreground = Brushes.White;
						break;

					case 10:
						text.Text = gridViewModel.application.GetTranslated("Joint 2");
						text.FontWeight = FontWeights.Bold;
						text.Background = Brushes.White;
						text.Foreground = Brushes.Black;
						break;

					case 11:
						text.Text = gridViewModel.application.GetTranslated("Buckling X");
						text.FontWeight = FontWeights.Bold;
						break;

					case 12:
						text.Text = gridViewModel.application.GetTranslated("Buckling Y");
						text.FontWeight = FontWeights.Bold;
						break;

					case 13:
						text.Text = gridViewModel.application.GetTranslated("Buckling Z");
						text.FontWeight = FontWeights.Bold;
						break;

					case 14:
						text.Text = gridViewModel.application.GetTranslated("LTB model");
						text.FontWeight = FontWeights.Bold;
						break;
				}
			}
		}

		/// <summary>
		/// Fills a text box in an element row with the element's node names, label, angle or
		/// buckling values by column. The key handler is removed before it is added, so a control
		/// initialized again gets it only once.
		/// </summary>
		void OnInitTextBox(ExtendedTreeviewItem sender, TextBox text, String aItemName, int aColumnIndex)
		{
			text.PreviewKeyDown -= OnTextBoxKeyDown;
			text.PreviewKeyDown += OnTextBoxKeyDown;
			text.Visibility = Visibility.Visible;
			if (aItemName == "Element")
			{
				var element = (Element)((FrameworkElement)sender).Tag;
				var beam = element is Beam ? (Beam)element : null;

				// The row number is carried in MinWidth. If it and the column match the stored
				// position, this box becomes currentElement again so focusTimer can refocus it.
				text.MinWidth = (int)sender.Tag2;
				if (aColumnIndex == currentColumnIndex && (int)text.MinWidth == currentRowIndex)
					currentElement = text;
				elementDictionary.Add(text, element);

				switch (aColumnIndex)
				{
					case 1:
						text.Text = element.Node1.Name;
						break;

					case 2:
						text.Text = element.Node2.Name;
						break;

					case 4:
						text.Text = element.Label;
						break;

					// Angle and buckling columns apply only to beams; other rows get an empty,
					// hidden box.
					case 5:
						if (beam != null)
						{
							var angle = ComputeBeamRotationAngle(beam);
							text.Text = angle.ToString("F1");
						}
						else
						{
							text.Text = "";
							text.Visibility = Visibility.Hidden;
						}
						break;

					case 11:
						if (beam != null)
							text.Text = beam.BucklingX.ToString("F3");
						else
						{
							text.Text = "";
							text.Visibility = Visibility.Hidden;
						}
						break;

					case 12:
						if (beam != null)
							text.Text = beam.BucklingY.ToString("F3");
						else
						{
							text.Text = "";
							text.Visibility = Visibility.Hidden;
						}
						break;

					case 13:
						if (beam != null)
							text.Text = beam.BucklingZ.ToString("F3");
						else
						{
							text.Text = "";
							text.Visibility = Visibility.Hidden;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Fills a combo in an element row: the four types in column 0, material/section choices in
		/// column 3 and the LTB models in column 14. Items are cleared first so a reused combo does
		/// not keep old choices.
		/// </summary>
		void OnInitComboBox(ExtendedTreeviewItem sender, ComboBox combo, String aItemName, int aColumnIndex)
		{
			combo.PreviewKeyDown -= OnComboBoxKeyDown;
			combo.PreviewKeyDown += OnComboBoxKeyDown;
			combo.Items.Clear();
			combo.Visibility = Visibility.Visible;
			if (aItemName == "Element")
			{
				var element = (Element)((FrameworkElement)sender).Tag;
				var beam = element is Beam ? (Beam)element : null;

				combo.MinWidth = (int)sender.Tag2;
				if (aColumnIndex == currentColumnIndex && (int)combo.MinWidth == currentRowIndex)
					currentElement = combo;
				elementDictionary.Add(combo, element);

				switch (aColumnIndex)
				{
					case 0:
						combo.Items.Add("Beam");
						combo.Items.Add("Rigid");
						combo.Items.Add("Spring");
						combo.Items.Add("Matrix");
						// The element's class name must equal one of the four labels; otherwise
						// IndexOf gives -1 and nothing is selected.
						combo.SelectedIndex = combo.Items.IndexOf(element.GetType().Name);
						break;

					case 3:
						if (beam != null)
						{
							// Beams choose among spec material/section pairs, other elements among
							// library materials. A current value not in the list leaves the combo
							// with no selection.
							foreach (var beamSpec in gridViewModel.specController.outofspecSpecification.Beams)
							{
								combo.Items.Add(beamSpec.MaterialName + "/" + beamSpec.SectionName);
							}
							var text = beam.Material.Description + "/" + beam.Section.Description;
							var index = combo.Items.IndexOf(text);
							combo.SelectedIndex = index;
						}
						else
						{
							foreach (var materialModel in gridViewModel.specController.currentMaterialLibrary.Materials)
							{
								combo.Items.Add(materialModel.Description);
							}
							var index = combo.Items.IndexOf(element.Material.Description);
							combo.SelectedIndex = index;
						}
						break;

					case 14:
						if (beam != null)
						{
							// Adds eight entries in enum order, so SelectedIndex can be set
							// straight from (int)beam.LTBmodel and read back the same way in
							// OnComboBoxChanged.
							combo.Items.Add(gridViewModel.application.GetTranslated("None"));
							combo.Items.Add(gridViewModel.application.GetTranslated("Both Hinged Uniform"));
							combo.Items.Add(gridViewModel.application.GetTranslated("Both Hinged Nodal"));
							combo.Items.Add(gridViewModel.application.GetTranslated("Both Fixed Uniform"));
							combo.Items.Add(gridViewModel.application.GetTranslated("Bot hFixed Nodal"));
							combo.Items.Add(gridViewModel.application.GetTranslated("Moments"));
							combo.Items.Add(gridViewModel.application.GetTranslated("Cantilever Uniform"));
							combo.Items.Add(gridViewModel.application.GetTranslated("Cantilever Nodal"));
							combo.SelectedIndex = (int)beam.LTBmodel;
						}
						else
						{
							combo.Visibility = Visibility.Hidden;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Enter on a closed combo opens its list, selecting the first item if none is selected.
		/// Enter on an open list applies the focused item, closes the list and returns the focus to
		/// the combo. Other keys pass through.
		/// </summary>
		void OnComboBoxKeyDown(object sender, KeyEventArgs e)
		{
			changing = true;

			if (sender is ComboBox combo)
			{
				if (e.Key == Key.Return)
				{
					if (combo.IsDropDownOpen)
					{
						// Ensure selection is applied
						if (Keyboard.FocusedElement is ComboBoxItem item && combo.SelectedItem != item.Content)
						{
							// The focused ComboBoxItem's content is looked up in combo.Items to
							// find the index to select.
							combo.SelectedIndex = combo.Items.IndexOf(item.Content);
						}

						combo.IsDropDownOpen = false;
						combo.Focus();
					}
					else
					{
						combo.IsDropDownOpen = true;

						// Optional: highlight first item if none selected
						if (combo.Items.Count > 0 && combo.SelectedIndex < 0)
							combo.SelectedIndex = 0;
					}

					e.Handled = true;
				}
			}

			changing = false;
		}

		/// <summary>
		/// Sets up a tree button. The header row's button shows an add icon. Element rows show
		/// extremity or joint text in columns 7 to 10, hidden for non-beams, and a delete icon in
		/// column 15. Unlike the text box, combo and checkbox setup, this does not make the button
		/// currentElement.
		/// </summary>
		void OnInitButton(ExtendedTreeviewItem sender, Button aButton, String aItemName, int aColumnIndex)
		{
			aButton.GotFocus -= OnButtonGotFocus;
			aButton.GotFocus += OnButtonGotFocus;
			aButton.Visibility = Visibility.Visible;
			if (aItemName == "Elements")
			{
				// The icon is loaded from the assembly's resources through a relative pack URI.
				var uri = new Uri("/Obdanix.MetaStructure.GridEditor;component/Resources/add16x16.png", UriKind.Relative);
				var bi = new BitmapImage();
				bi.BeginInit();
				bi.UriSource = uri;
				bi.EndInit();
				var image = new Image();
				image.Width = 16;
				image.Height = 16;
				image.Source = bi;
				aButton.Content = image;
			}
			else if (aItemName == "Element")
			{
				var element = (Element)((FrameworkElement)sender).Tag;
				var beam = element is Beam ? (Beam)element : null;

				// Only element-row buttons go into elementDictionary; the header button is not
				// added.
				elementDictionary.Add(aButton, element);

				switch (aColumnIndex)
				{
					case 7:
						if (beam != null)
							aButton.Content = BeamExtremityToText(beam.Extremity1);
						else
							aButton.Visibility = Visibility.Hidden;
						break;

					case 8:
						if (beam != null)
							aButton.Content = BeamExtremityToText(beam.Extremity2);
						else
							aButton.Visibility = Visibility.Hidden;
						break;

					case 9:
						if (beam != null)
							aButton.Content = BeamJointToText(beam.Joint1);
						else
							aButton.Visibility = Visibility.Hidden;
						break;

					case 10:
						if (beam != null)
							aButton.Content = BeamJointToText(beam.Joint2);
						else
							aButton.Visibility = Visibility.Hidden;
						break;

					case 15:
						var uri = new Uri("/Obdanix.MetaStructure.GridEditor;component/Resources/del16x16.png", UriKind.Relative);
						var bi = new BitmapImage();
						bi.BeginInit();
						bi.UriSource = uri;
						bi.EndInit();
						var image = new Image();
						image.Width = 16;
						image.Height = 16;
						image.Source = bi;
						aButton.Content = image;
						break;
				}
			}
		}

		/// <summary>
		/// Sets up the cable checkbox: checked and visible for beams, unchecked and hidden
		/// otherwise, with the row number in MinWidth as for text boxes.
		/// </summary>
		void OnInitCheckBox(ExtendedTreeviewItem sender, CheckBox aCheckBox, String aItemName, int aColumnIndex)
		{
			aCheckBox.GotFocus -= OnCheckBoxGotFocus;
			aCheckBox.GotFocus += OnCheckBoxGotFocus;

			aCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
			aCheckBox.VerticalAlignment = VerticalAlignment.Center;

			if (aItemName == "Element")
			{
				var element = (Element)((FrameworkElement)sender).Tag;

				aCheckBox.MinWidth = (int)sender.Tag2;
				if (aColumnIndex == currentColumnIndex && (int)aCheckBox.MinWidth == currentRowIndex)
					currentElement = aCheckBox;
				elementDictionary.Add(aCheckBox, element);

				if (element is Beam beam)
				{
					aCheckBox.IsChecked = beam.IsCable;
					aCheckBox.Visibility = Visibility.Visible;
				}
				else
				{
					aCheckBox.IsChecked = false;
					aCheckBox.Visibility = Visibility.Hidden;
				}
			}
		}

		/// <summary>
		/// When a checkbox takes the focus, its element is colored. If another control that is not
		/// a checkbox was being edited, a synthetic Enter commits it before the position moves to
		/// this checkbox and focusTimer refocuses there.
		/// </summary>
		void OnCheckBoxGotFocus(object sender, RoutedEventArgs e)
		{
			if (rendering)
				return;

			changing = true;
			var box = (CheckBox)sender;
			var element = elementDictionary[box];
			if (gridViewModel.drawController.coloredList.IndexOf(element) == -1)
			{
				gridViewModel.drawController.UncolorList();
				gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
				gridViewModel.drawController.InvalidateScene();
			}

			// Only a different, non-checkbox control receives the synthetic Enter. When there is
			// none, the stored position stays where it was.
			if (currentElement != null && currentElement != box && !(currentElement is CheckBox))
			{
				var keyboardDevice = Keyboard.PrimaryDevice;
				var presentationSource = PresentationSource.FromVisual(currentElement);

				// The KeyEventArgs is routed as PreviewKeyDown, so the control's OnTextBoxKeyDown
				// or OnComboBoxKeyDown runs synchronously and commits before the lines after
				// RaiseEvent.
				if (keyboardDevice != null && presentationSource != null)
				{
					// Create a KeyEventArgs for the "Enter" key press
					var keyEventArgs = new KeyEventArgs(keyboardDevice, presentationSource, 0, Key.Return)
					{
						RoutedEvent = Keyboard.PreviewKeyDownEvent
					};

					// Raise the PreviewKeyDown event for the cell
					currentElement.RaiseEvent(keyEventArgs);
					changing = true;
					currentRowIndex = (int)box.MinWidth;
					// The column comes from the checkbox's Tag, which must therefore hold an int.
					currentColumnIndex = (int)box.Tag;
					SelectCurrentElement(currentRowIndex, currentColumnIndex);

					focusTimer.Stop();
					focusTimer.Start();
				}
			}
			changing = false;
		}

		/// <summary>
		/// Colors the button's element in the view if it is not colored yet. No other control is
		/// committed here.
		/// </summary>
		void OnButtonGotFocus(object sender, RoutedEventArgs e)
		{
			if (rendering)
				return;

			var button = (Button)sender;
			var element = elementDictionary[button];
			if (gridViewModel.drawController.coloredList.IndexOf(element) == -1)
			{
				gridViewModel.drawController.UncolorList();
				gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
				gridViewModel.drawController.InvalidateScene();
			}
		}

		/// <summary>
		/// Submits ChangeBeamCableCommand when a checkbox's state differs from the beam's IsCable,
		/// then recolors the element at the checkbox's row and column and schedules the refocus.
		/// The row's Tag must be a Beam.
		/// </summary>
		void OnCheckBoxCheck(ExtendedTreeviewItem sender, CheckBox aCheckbox, String aItemName, int aColumnIndex)
		{
			if (rendering)
				return;

			changing = true;
			if (aItemName == "Element")
			{
				var beam = (Beam)((FrameworkElement)sender).Tag;

				if (beam.IsCable != aCheckbox.IsChecked.Value)
				{
					currentCommand = new ChangeBeamCableCommand(gridViewModel.model, beam, aCheckbox.IsChecked.Value);
					gridViewModel.commandController.AddCommand(currentCommand);
					SelectCurrentElement((int)aCheckbox.MinWidth, aColumnIndex);
					// The element is read back through the control that SelectCurrentElement just
					// stored, not from the row's Tag.
					var element = elementDictionary[currentElement];

					gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
					gridViewModel.drawController.InvalidateScene();
					focusTimer.Stop();
					focusTimer.Start();
				}
			}
			changing = false;
		}

		/// <summary>
		/// Makes aEdit the active tree text box. It first commits the previously active text box,
		/// then takes this box as the new position. The order matters: OnTextBoxKeyDown picks its
		/// action from currentColumnIndex, which must still hold the old column while the synthetic
		/// Enter is handled.
		/// </summary>
		void OnTextBoxChanged(ExtendedTreeviewItem sender, TextBox aEdit, String aItemName, int aColumnIndex)
		{
			if (rendering)
				return;

			changing = true;
			currentTextBoxChanged = false;
			// Checkbox and combo controls are skipped; only another text box is committed.
			if (currentElement != null && currentElement != aEdit && !(currentElement is CheckBox) && !(currentElement is ComboBox))
			{
				// With this flag set, OnTextBoxKeyDown builds the old box's command but leaves it
				// in currentCommand for the block further down.
				currentTextBoxChanged = true;
				currentCommand = null;
				var keyboardDevice = Keyboard.PrimaryDevice;
				var presentationSource = PresentationSource.FromVisual(currentElement);

				if (keyboardDevice != null && presentationSource != null)
				{
					// Create a KeyEventArgs for the "Enter" key press
					var keyEventArgs = new KeyEventArgs(keyboardDevice, presentationSource, 0, Key.Return)
					{
						RoutedEvent = Keyboard.PreviewKeyDownEvent
					};

					// Raise the PreviewKeyDown event for the cell
					currentElement.RaiseEvent(keyEventArgs);
				}
			}
			else
			{
				this.currentCommand = null;
			}
			// From here the position is this box, and currentTreeviewItem records its tree item.
			changing = true;
			currentTextBoxChanged = false;
			currentRowIndex = (int)aEdit.MinWidth;
			currentColumnIndex = aColumnIndex;
			currentElement = aEdit;
			currentTreeviewItem = sender;

			var element = (Element)((FrameworkElement)sender).Tag;
			if (gridViewModel.drawController.coloredList.IndexOf(element) == -1)
			{
				gridViewModel.drawController.UncolorList();
				gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
				gridViewModel.drawController.InvalidateScene();
			}
			gridViewModel.HideLeftUpFrame();
			// A command left by the synthetic Enter is submitted now, so the position used for
			// reselection is already the new box's.
			if (currentCommand != null)
			{
				gridViewModel.commandController.AddCommand(currentCommand);
				currentCommand = null;
				SelectCurrentElement(currentRowIndex, currentColumnIndex);

				element = elementDictionary[currentElement];
				gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
				gridViewModel.drawController.InvalidateScene();
				focusTimer.Stop();
				focusTimer.Start();
			}
			changing = false;
		}

		/// <summary>
		/// Commits a tree text box on Enter, picking what to change from currentColumnIndex rather
		/// than from the box itself. Each case submits only when the value differs. While
		/// currentTextBoxChanged is set, it only builds the command.
		/// </summary>
		void OnTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			changing = true;
			var textBox = (TextBox)sender;
			var element = elementDictionary[sender];
			if (element == null)
				return;
			currentCommand = null;
			if (e.Key == Key.Return)
				switch (currentColumnIndex)
				{
					case 1: // Node 1
						// As in the DataGrid path, empty or unchanged names are ignored. An
						// unknown name shows a message and puts the old name back in the box.
						if (element.Node1.Name != textBox.Text && (textBox.Text != ""))
						{
							var newNode = this.gridViewModel.model.Nodes.Find(n => n.Name == textBox.Text);
							if (newNode != null)
							{
								// The direction is Node2 minus the new Node1, with XDir rebuilt
								// from zero so it takes the default orientation for that
								// direction.
								var xDiff = element.Node2.Coor - newNode.Coor;
								var xDir = GetElementDirectionXDir(new Vector3D(0, 0, 0), xDiff);
								currentCommand = new BaseCommand(gridViewModel.model);
								BaseCommand command = new ChangeNodesElementCommand(gridViewModel.model, element, newNode, element.Node2);
								currentCommand.AddChild(command);
								command = new ChangeElementXDirCommand(gridViewModel.model, element, xDir);
								currentCommand.AddChild(command);
								if (!currentTextBoxChanged)
								{
									gridViewModel.commandController.AddCommand(currentCommand);
									SelectCurrentElement(currentRowIndex, currentColumnIndex);

									element = elementDictionary[currentElement];
									gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
									gridViewModel.drawController.InvalidateScene();
									focusTimer.Stop();
									focusTimer.Start();
								}
							}
							else
							{
								MessageBox.Show(string.Format("Node {0} doesn't exist!", textBox.Text));
								textBox.Text = element.Node1.Name;
							}
						}
						break;
					case 2: // Node 2
						if (element.Node2.Name != textBox.Text && (textBox.Text != ""))
						{
							var newNode = this.gridViewModel.model.Nodes.Find(n => n.Name == textBox.Text);
							if (newNode != null)
							{
								// The direction is the new Node2 minus Node1.
								var xDiff = newNode.Coor - element.Node1.Coor;
								var xDir = GetElementDirectionXDir(new Vector3D(0, 0, 0), xDiff);
								currentCommand = new BaseCommand(gridViewModel.model);
								BaseCommand command = new ChangeNodesElementCommand(gridViewModel.model, element, element.Node1, newNode);
								currentCommand.AddChild(command);
								command = new ChangeElementXDirCommand(gridViewModel.model, element, xDir);
								currentCommand.AddChild(command);
								if (!currentTextBoxChanged)
								{
									gridViewModel.commandController.AddCommand(currentCommand);
									SelectCurrentElement(currentRowIndex, currentColumnIndex);

									element = elementDictionary[currentElement];
									gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
									gridViewModel.drawController.InvalidateScene();
									focusTimer.Stop();
									focusTimer.Start();
								}
							}
							else
							{
								MessageBox.Show(string.Format("Node {0} doesn't exist!", textBox.Text));
								textBox.Text = element.Node2.Name;
							}
						}
						break;

					case 4: // Label
						// A null label and empty text count as equal.
						if ((element.Label == null && textBox.Text != "")
							|| (element.Label != null && element.Label != textBox.Text))
						{
							currentCommand = new ChangeElementLabelCommand(gridViewModel.model, element, textBox.Text);
							if (!currentTextBoxChanged)
							{
								gridViewModel.commandController.AddCommand(currentCommand);
								SelectCurrentElement(currentRowIndex, currentColumnIndex);

								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();
								focusTimer.Stop();
								focusTimer.Start();
							}
						}
						break;
					case 5: // Angle
						var beam = (Beam)element;
						// XDir is written straight to the beam, as in OnTextCommitted, before the
						// angle is measured.
						beam.XDir = GetElementXDir(beam);
						Vector3D ydiff = new Vector3D(beam.DL.X, beam.DL.Y, beam.DL.Z);
						ydiff.Normalize();
						var curAngle = ComputeBeamRotationAngle(beam);
						double newAngle;
						double.TryParse(textBox.Text, out newAngle);
						if (!Compare.Equal(curAngle, newAngle, 0.001))
						{
							Vector3D newXDir = Geometry.RotateAroundAxis(GetElementDirectionXDir(new Vector3D(0, 0, 0), ydiff), ydiff, newAngle);
							// The result is normalized in place here, where OnTextCommitted uses
							// Geometry.NormalizeValues.
							newXDir.Normalize();
							currentCommand = new ChangeElementXDirCommand(gridViewModel.model, element, newXDir);
							if (!currentTextBoxChanged)
							{
								gridViewModel.commandController.AddCommand(currentCommand);
								SelectCurrentElement(currentRowIndex, currentColumnIndex);

								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();
								focusTimer.Stop();
								focusTimer.Start();
							}
						}
						break;

					case 11:
						beam = (Beam)element;
						double curValue;
						// Zero or unreadable text becomes 1; e.g. "abc" or "0" submits 1 unless
						// the factor is already 1 within 1e-9.
						double.TryParse(textBox.Text, out curValue);
						if (curValue == 0)
							curValue = 1;
						if (!Compare.Equal(beam.BucklingX, curValue, 0.000000001))
						{
							// Only the X factor is replaced; Y, Z and the LTB model are passed
							// through.
							currentCommand = new ChangeBeamBucklingCommand(gridViewModel.model, beam, curValue, beam.BucklingY, beam.BucklingZ, beam.LTBmodel);
							if (!currentTextBoxChanged)
							{
								gridViewModel.commandController.AddCommand(currentCommand);
								SelectCurrentElement(currentRowIndex, currentColumnIndex);

								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();
								focusTimer.Stop();
								focusTimer.Start();
							}
						}
						break;

					case 12:
						beam = (Beam)element;
						double.TryParse(textBox.Text, out curValue);
						if (curValue == 0)
							curValue = 1;
						if (!Compare.Equal(beam.BucklingY, curValue, 0.000000001))
						{
							// Applies the same rule to the Y factor.
							currentCommand = new ChangeBeamBucklingCommand(gridViewModel.model, beam, beam.BucklingX, curValue, beam.BucklingZ, beam.LTBmodel);
							if (!currentTextBoxChanged)
							{
								gridViewModel.commandController.AddCommand(currentCommand);
								SelectCurrentElement(currentRowIndex, currentColumnIndex);

								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();
								focusTimer.Stop();
								focusTimer.Start();
							}
						}
						break;

					case 13:
						beam = (Beam)element;
						double.TryParse(textBox.Text, out curValue);
						if (curValue == 0)
							curValue = 1;
						if (!Compare.Equal(beam.BucklingZ, curValue, 0.000000001))
						{
							// Applies the same rule to the Z factor.
							currentCommand = new ChangeBeamBucklingCommand(gridViewModel.model, beam, beam.BucklingX, beam.BucklingY, curValue, beam.LTBmodel);
							if (!currentTextBoxChanged)
							{
								gridViewModel.commandController.AddCommand(currentCommand);
								SelectCurrentElement(currentRowIndex, currentColumnIndex);

								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();
								focusTimer.Stop();
								focusTimer.Start();
							}
						}
						break;

				}

			changing = false;
		}

		/// <summary>
		/// Handles a selection change in a tree combo. It colors the element, commits any other
		/// control being edited with a synthetic Enter and moves the position to this combo. It
		/// then submits a command for the column: a type change, a material or section change, or
		/// an LTB model change.
		/// </summary>
		void OnComboBoxChanged(ExtendedTreeviewItem sender, ComboBox aCombo, String aItemName, int aColumnIndex)
		{
			if (rendering)
				return;

			changing = true;

            var element = elementDictionary[aCombo];
            if (gridViewModel.drawController.coloredList.IndexOf(element) == -1)
            {
                gridViewModel.drawController.UncolorList();
                gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
                gridViewModel.drawController.InvalidateScene();
            }


            // Unlike OnTextBoxChanged, a checkbox or another combo as currentElement also receives
            // the synthetic Enter.
            if (currentElement != null && currentElement != aCombo)
			{
				var keyboardDevice = Keyboard.PrimaryDevice;
				var presentationSource = PresentationSource.FromVisual(currentElement);

				if (keyboardDevice != null && presentationSource != null)
				{
					// Create a KeyEventArgs for the "Enter" key press
					var keyEventArgs = new KeyEventArgs(keyboardDevice, presentationSource, 0, Key.Return)
					{
						RoutedEvent = Keyboard.PreviewKeyDownEvent
					};

					// Raise the PreviewKeyDown event for the cell
					currentElement.RaiseEvent(keyEventArgs);
					changing = true;

					currentRowIndex = (int)aCombo.MinWidth;
					currentColumnIndex = aColumnIndex;
					SelectCurrentElement(currentRowIndex, currentColumnIndex);

					focusTimer.Stop();
					focusTimer.Start();

				}
			}
			changing = true;

			var currentpipingValues = gridViewModel.specController.currentPipingValues.Clone();
			currentRowIndex = (int)aCombo.MinWidth;
			currentColumnIndex = aColumnIndex;
			currentCommand = null;
			if (aItemName == "Element")
			{
				var curElement = (Element)((FrameworkElement)sender).Tag;
				var beam = curElement is Beam ? (Beam)curElement : null;

				switch (aColumnIndex)
				{
					// The runtime class name is compared with the chosen text. When they differ,
					// the element is replaced by remove, add and reorder in one compound, as in
					// OnTypeChanged.
					case 0: // type
						var selType = curElement.GetType().Name;
						var type = (string)aCombo.SelectedItem;
						if (selType != type)
						{
							currentCommand = new BaseCommand(gridViewModel.model);
							var index1 = gridViewModel.model.Elements.IndexOf(curElement);
							BaseCommand command5 = new RemoveElementCommand(gridViewModel.model, new List<Element> { curElement });
							currentCommand.AddChild(command5);
							var xdiff = curElement.Node2.Coor.X - curElement.Node1.Coor.X;
							var ydiff = curElement.Node2.Coor.Y - curElement.Node1.Coor.Y;
							var zdiff = curElement.Node2.Coor.Z - curElement.Node1.Coor.Z;
							if (type == "Beam")
							{
								command5 = new AddBeamCommand(gridViewModel.model, curElement.Node1, curElement.Node2, xdiff, ydiff,
									zdiff, MassModel.HalfAtBoth, 0, curElement.XDir.X, curElement.XDir.Y, curElement.XDir.Z, currentpipingValues);
								currentCommand.AddChild(command5);
								var newElement = ((AddBeamCommand)command5).Beam;
								command5 = new ChangeElementIndexCommand(gridViewModel.model, newElement, index1);
								currentCommand.AddChild(command5);
							}
							else if (type == "Rigid")
							{
								command5 = new AddRigidCommand(gridViewModel.model, curElement.Node1, curElement.Node2, xdiff, ydiff,
									zdiff, curElement.XDir.X, curElement.XDir.Y, curElement.XDir.Z, 0.01, 0, currentpipingValues);
								currentCommand.AddChild(command5);
								var newElement = ((AddRigidCommand)command5).rigid;
								command5 = new ChangeElementIndexCommand(gridViewModel.model, newElement, index1);
								currentCommand.AddChild(command5);
							}
							else if (type == "Spring")
							{
								var Kx = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
								var Ky = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
								var Kz = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
								var Krx = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
								var Kry = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
								var Krz = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
								command5 = new AddSpringCommand(gridViewModel.model, curElement.Node1, curElement.Node2, xdiff, ydiff,
									zdiff, curElement.XDir.X, curElement.XDir.Y, curElement.XDir.Z, Kx, Ky, Kz, Krx, Kry, Krz, currentpipingValues);
								currentCommand.AddChild(command5);
								var newElement = ((AddSpringCommand)command5).spring;
								command5 = new ChangeElementIndexCommand(gridViewModel.model, newElement, index1);
								currentCommand.AddChild(command5);
							}
							else if (type == "Matrix")
							{
								var Kxx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
								var Kxy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
								var Kxz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
								var Kxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
								var Kxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
								var Kxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
								var Kyy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Kyz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Kyrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Kyry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
								var Kyrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Kzz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Kzrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Kzry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
								var Kzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
								var Krxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Krxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Krxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
								var Kryry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
								var Kryrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
								var Krzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
								// The old element's XDir is kept, and ZDir is built from it and
								// the element direction.
								var matrixXDir = GetElementXDir(curElement);
								// GetElementXDir gives the default orientation when the old XDir
								// is zero, so the cross product is not taken with a zero vector.
								var matrixZDir = Vector3D.CrossProduct(matrixXDir, curElement.DL);
								matrixZDir.Normalize();
								command5 = new AddMatrixCommand(gridViewModel.model, curElement.Node1, curElement.Node2, xdiff, ydiff,
									zdiff, matrixXDir.X, matrixXDir.Y, matrixXDir.Z, matrixZDir.X, matrixZDir.Y, matrixZDir.Z, Kxx, Kxy, Kxz, Kxrx, Kxry, Kxrz, Kyy, Kyz, Kyrx, Kyry, Kyrz, Kzz, Kzrx, Kzry, Kzrz, Krxrx, Krxry, Krxrz, Kryry, Kryrz, Krzrz,
									0.01, MassModel.HalfAtBoth, 0, currentpipingValues);
								currentCommand.AddChild(command5);
								var newElement = ((AddMatrixCommand)command5).matrix;
								command5 = new ChangeElementIndexCommand(gridViewModel.model, newElement, index1);
								currentCommand.AddChild(command5);
							}
							// The reselect, recolor and refocus that follow run only when a
							// command was submitted.
							gridViewModel.commandController.AddCommand(currentCommand);

							SelectCurrentElement(currentRowIndex, currentColumnIndex);

							curElement = elementDictionary[currentElement];
							gridViewModel.drawController.AddElementToColorList(curElement, System.Drawing.Color.Fuchsia);
							gridViewModel.drawController.InvalidateScene();
							focusTimer.Stop();
							focusTimer.Start();

						}
						break;
					case 3: // materialsection
						if (beam != null)
						{
							var text = beam.Material.Description + "/" + beam.Section.Description;
							// The combo's SelectedIndex indexes the spec beams directly, relying
							// on OnInitComboBox having filled the list in that order.
							var index = aCombo.SelectedIndex;
							var spec = gridViewModel.specController.outofspecSpecification.Beams[index];
							var text2 = spec.MaterialName + "/" + spec.SectionName;
							if (text2 != text)
							{
								var specMaterial = gridViewModel.specController.GetMaterialWithSpecBeam(spec);
								var mKSSpecBeam = gridViewModel.specController.GetMKSSectionWithSpecBeam(spec);
								currentpipingValues.MKS_SpecBeamSection = mKSSpecBeam;
								currentpipingValues.SpecMaterial = specMaterial;
								currentCommand = new ModifyBeamSectionCommand(gridViewModel.model, new List<Beam> { beam }, currentpipingValues);
								gridViewModel.commandController.AddCommand(currentCommand);
								SelectCurrentElement(currentRowIndex, currentColumnIndex);
								curElement = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(curElement, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();
								focusTimer.Stop();
								focusTimer.Start();
							}
						}
						else
						{
							var text = curElement.Material.Description;
							var index = aCombo.SelectedIndex;
							// For other elements the index goes into the material library in the
							// same way.
							var materialModel2 = gridViewModel.specController.currentMaterialLibrary.Materials[index];
							if (materialModel2.Description != text)
							{
								currentpipingValues = gridViewModel.specController.currentPipingValues.Clone();
								currentpipingValues.SpecMaterial = materialModel2;
								if (curElement is Rigid rigid)
								{
									currentCommand = new ModifyRigidCommand(gridViewModel.model, rigid, rigid.XDir.X, rigid.XDir.Y, rigid.XDir.Z, rigid.Diameter, rigid.Mass, currentpipingValues);
									gridViewModel.commandController.AddCommand(currentCommand);
									SelectCurrentElement(currentRowIndex, currentColumnIndex);
									curElement = elementDictionary[currentElement];
									gridViewModel.drawController.AddElementToColorList(curElement, System.Drawing.Color.Fuchsia);
									gridViewModel.drawController.InvalidateScene();
									focusTimer.Stop();
									focusTimer.Start();
								}
								else if (curElement is Spring spring)
								{
									currentCommand = new ModifySpringCommand(gridViewModel.model, spring, spring.XDir.X, spring.XDir.Y, spring.XDir.Z, spring.Kx, spring.Ky, spring.Kz, spring.Krx, spring.Kry, spring.Krz, currentpipingValues);
									gridViewModel.commandController.AddCommand(currentCommand);
									SelectCurrentElement(currentRowIndex, currentColumnIndex);
									curElement = elementDictionary[currentElement];
									gridViewModel.drawController.AddElementToColorList(curElement, System.Drawing.Color.Fuchsia);
									gridViewModel.drawController.InvalidateScene();
									focusTimer.Stop();
									focusTimer.Start();
								}
								else if (curElement is Matrix matrix)
								{
									currentCommand = new ModifyMatrixCommand(gridViewModel.model, matrix, matrix.XDir.X, matrix.XDir.Y, matrix.XDir.Z, matrix.ZDir.X, matrix.ZDir.Y, matrix.ZDir.Z,
										matrix.Stiffness[0, 0], matrix.Stiffness[1, 0], matrix.Stiffness[1, 1], matrix.Stiffness[2, 0], matrix.Stiffness[2, 1], matrix.Stiffness[2, 2],
										matrix.Stiffness[3, 0], matrix.Stiffness[3, 1], matrix.Stiffness[3, 2], matrix.Stiffness[3, 3], matrix.Stiffness[4, 0], matrix.Stiffness[4, 1],
										matrix.Stiffness[4, 2], matrix.Stiffness[4, 3], matrix.Stiffness[4, 4], matrix.Stiffness[5, 0], matrix.Stiffness[5, 1], matrix.Stiffness[5, 2],
										matrix.Stiffness[5, 3], matrix.Stiffness[5, 4], matrix.Stiffness[5, 5],
										matrix.Diameter, matrix.MassModel, matrix.Mass, currentpipingValues);
									gridViewModel.commandController.AddCommand(currentCommand);
									SelectCurrentElement(currentRowIndex, currentColumnIndex);
									curElement = elementDictionary[currentElement];
									gridViewModel.drawController.AddElementToColorList(curElement, System.Drawing.Color.Fuchsia);
									gridViewModel.drawController.InvalidateScene();
									focusTimer.Stop();
									focusTimer.Start();
								}

							}
						}
						break;
					case 14:
						// beam is used without a check, since OnInitComboBox hides column 14's
						// combo for non-beam rows.
						if (beam.LTBmodel != (LTBModel)aCombo.SelectedIndex)
						{
							currentCommand = new ChangeBeamBucklingCommand(gridViewModel.model, beam, beam.BucklingX, beam.BucklingY, beam.BucklingZ, (LTBModel)aCombo.SelectedIndex);
							gridViewModel.commandController.AddCommand(currentCommand);
							SelectCurrentElement(currentRowIndex, currentColumnIndex);
							curElement = elementDictionary[currentElement];
							gridViewModel.drawController.AddElementToColorList(curElement, System.Drawing.Color.Fuchsia);
							gridViewModel.drawController.InvalidateScene();
							focusTimer.Stop();
							focusTimer.Start();
						}
						break;
				}
			}


			// Cleared whether or not anything was submitted, so nothing is left for a later
			// handler.
			currentCommand = null;
			changing = false;
		}

		/// <summary>
		/// Handles tree button clicks. The header row's add button creates a new element at the
		/// end. Element-row buttons edit extremities and joints through dialogs, or delete the
		/// element.
		/// </summary>
		void OnButtonClick(ExtendedTreeviewItem sender, Button aButton, String aItemName, int aColumnIndex)
		{
			if (rendering)
				return;

			changing = true;
			var currentPipingValues = gridViewModel.specController.currentPipingValues.Clone();
			currentCommand = null;
			switch (aItemName)
			{
				case "Elements":
					if (gridViewModel.model.Nodes.Count > 1)
					{
						var newElementWindow = new NewElementWindow(gridViewModel.application, gridViewModel.model);
						if (newElementWindow.ShowModal())
						{
							newElementWindow.GetUserValues(out string newElement, out string newNode1, out string newNode2);
							var node1 = gridViewModel.model.Nodes.Find(n => n.Name == newNode1);
							var node2 = gridViewModel.model.Nodes.Find(n => n.Name == newNode2);
							var xdiff = node2.Coor.X - node1.Coor.X;
							var ydiff = node2.Coor.Y - node1.Coor.Y;
							var zdiff = node2.Coor.Z - node1.Coor.Z;
							// The new element gets a zero XDir, and a new matrix a ZDir of
							// (0,0,1).
							Vector3D XDir = new Vector3D(0, 0, 0);

							switch (newElement)
							{
								case "Beam":
									currentCommand = new AddBeamCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
										zdiff, MassModel.HalfAtBoth, 0, XDir.X, XDir.Y, XDir.Z, currentPipingValues);
									break;
								case "Rigid":
									currentCommand = new AddRigidCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
										zdiff, XDir.X, XDir.Y, XDir.Z, 0.01, 0, currentPipingValues);
									break;
								case "Spring":
									var Kx = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
									var Ky = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
									var Kz = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
									var Krx = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
									var Kry = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
									var Krz = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
									currentCommand = new AddSpringCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
										zdiff, XDir.X, XDir.Y, XDir.Z, Kx, Ky, Kz, Krx, Kry, Krz, currentPipingValues);
									break;
								case "Matrix":
									var Kxx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
									var Kxy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
									var Kxz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
									var Kxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
									var Kxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
									var Kxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
									var Kyy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Kyz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Kyrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Kyry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
									var Kyrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Kzz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Kzrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Kzry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
									var Kzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
									var Krxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Krxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Krxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
									var Kryry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
									var Kryrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
									var Krzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
									currentCommand = new AddMatrixCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
										zdiff, XDir.X, XDir.Y, XDir.Z, 0, 0, 1, Kxx, Kxy, Kxz, Kxrx, Kxry, Kxrz, Kyy, Kyz, Kyrx, Kyry, Kyrz, Kzz, Kzrx, Kzry, Kzrz, Krxrx, Krxry, Krxrz, Kryry, Kryrz, Krzrz,
										0.01, MassModel.HalfAtBoth, 0, currentPipingValues);
									
									break;
							}
							gridViewModel.commandController.AddCommand(currentCommand);
							// Reselection uses the stored position, so the control and element
							// colored are whatever sit at currentRowIndex and currentColumnIndex.
							SelectCurrentElement(currentRowIndex, currentColumnIndex);
							var addedElement = elementDictionary[currentElement];
							gridViewModel.drawController.AddElementToColorList(addedElement, System.Drawing.Color.Fuchsia);
							gridViewModel.drawController.InvalidateScene();
						}
					}
					else
					{
						MessageBox.Show(gridViewModel.application.GetTranslated("At least 2 nodes must exist!"));
					}
					break;
				case "Element":
					var element = (Element)((FrameworkElement)sender).Tag;
					var beam = element is Beam ? (Beam)element : null;

					switch (aColumnIndex)
					{
						case 7:
							{
								// Before the dialog, selection and coloring are cleared and
								// plugins notified. showModalWindow then stops
								// OnMouseLeaveTreeView from clearing again while the dialog is
								// open.
								gridViewModel.selectionController.UnselectList();
								gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
								gridViewModel.drawController.UncolorList();
								gridViewModel.HideLeftUpFrame();
								showModalWindow = true;

								var extremityWindow = new SelectExtremityWindow(gridViewModel.application, gridViewModel.model, beam, 1);
								if (extremityWindow.ShowModal())
								{
									extremityWindow.GetUserValues(out BeamExtremity newExtremity, out int index, out double size);
									currentCommand = new ChangeBeamExtremityCommand(gridViewModel.model, beam, 1, newExtremity, index, size);
									gridViewModel.commandController.AddCommand(currentCommand);
								}
								showModalWindow = false;

								// The stored position is reselected and its element colored
								// whether or not the dialog was confirmed.
								SelectCurrentElement(currentRowIndex, currentColumnIndex);
								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();

							}
							break;
						case 8:
							{
								gridViewModel.selectionController.UnselectList();
								gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
								gridViewModel.drawController.UncolorList();
								gridViewModel.HideLeftUpFrame();
								showModalWindow = true;

								var extremityWindow = new SelectExtremityWindow(gridViewModel.application, gridViewModel.model, beam, 2);
								if (extremityWindow.ShowModal())
								{
									extremityWindow.GetUserValues(out BeamExtremity newExtremity, out int index, out double size);
									currentCommand = new ChangeBeamExtremityCommand(gridViewModel.model, beam, 2, newExtremity, index, size);
									gridViewModel.commandController.AddCommand(currentCommand);
								}
								showModalWindow = false;

								SelectCurrentElement(currentRowIndex, currentColumnIndex);
								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();

							}
							break;
						case 9:
							{
								gridViewModel.selectionController.UnselectList();
								gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
								gridViewModel.drawController.UncolorList();
								gridViewModel.HideLeftUpFrame();
								showModalWindow = true;

								// Follows the same joint flow as Button_Click's Joint1 case, with
								// the selection cleared first and reselected after.
								FillCurrentPipingValuesWithBeam(currentPipingValues, beam);
								int selectedType = beam.Joint1 == null ? 0 : (beam.Joint1 is BoltedJoint ? 2 : (beam.Joint1 is WeldedJoint ? 3 : 1));
								int newType = new ComboWindow().ShowModal("Select joint", "Type of joint", new List<string> { "Fixed", "Detailed", "Bolted", "Welded" }, selectedType);

								if (newType > -1)
								{
									gridViewModel.drawController.FindBeamExtremityScales(beam, 1, gridViewModel.model.ZVertical, out double xscale, out double yscale);
									bool modified = false;
									if (newType == 0) //None
									{
										currentPipingValues.BeamJoint1 = null;
										modified = true;
									}
									else if (newType > 0 && newType < 4) //Detailed, bolted or welded
									{
										var joint = beam.Joint1;
										if (GetBeamJointType(joint) != (BeamJointType)(newType - 1))
											joint = null;

										var jointWindow = new JointDefinitionWindow(gridViewModel.specController, gridViewModel.drawController);
										if (jointWindow.ShowModal(gridViewModel.application, gridViewModel.model, beam.Section, (BeamJointType)(newType - 1), joint, null, null, null, xscale, yscale, true))
										{
											currentPipingValues.BeamJoint1 = Joint.DeepClone(jointWindow.joint);
											currentPipingValues.Joint1PlateMaterial = jointWindow.plateMaterial;
											currentPipingValues.Joint1BoltMaterial = jointWindow.boltMaterial;
											currentPipingValues.Joint1WeldMaterial = jointWindow.weldMaterial;
											modified = true;
										}
									}
									if (modified) //Create a modify command if there's changes in the joint
									{
										currentCommand = new ModifyBeamCommand(gridViewModel.model, beam, beam.MassModel, beam.Mass, beam.XDir.X, beam.XDir.Y, beam.XDir.Z, currentPipingValues);
										gridViewModel.commandController.AddCommand(currentCommand);
									}
								}

								showModalWindow = false;

								SelectCurrentElement(currentRowIndex, currentColumnIndex);
								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();

							}
							break;
						case 10:
							{
								gridViewModel.selectionController.UnselectList();
								gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
								gridViewModel.drawController.UncolorList();
								gridViewModel.HideLeftUpFrame();
								showModalWindow = true;

								// Follows the same flow for end 2.
								FillCurrentPipingValuesWithBeam(currentPipingValues, beam);
								int selectedType = beam.Joint2 == null ? 0 : (beam.Joint2 is BoltedJoint ? 2 : (beam.Joint2 is WeldedJoint ? 3 : 1));
								int newType = new ComboWindow().ShowModal("Select joint", "Type of joint", new List<string> { "Fixed", "Detailed", "Bolted", "Welded" }, selectedType);

								if (newType > -1)
								{
									gridViewModel.drawController.FindBeamExtremityScales(beam, 2, gridViewModel.model.ZVertical, out double xscale, out double yscale);
									bool modified = false;
									if (newType == 0) //None
									{
										currentPipingValues.BeamJoint2 = null;
										modified = true;
									}
									else if (newType > 0 && newType < 4) //Detailed, bolted or welded
									{
										var joint = beam.Joint2;
										if (GetBeamJointType(joint) != (BeamJointType)(newType - 1))
											joint = null;
										var jointWindow = new JointDefinitionWindow(gridViewModel.specController, gridViewModel.drawController);
										if (jointWindow.ShowModal(gridViewModel.application, gridViewModel.model, beam.Section, (BeamJointType)(newType - 1), joint, null, null, null, xscale, yscale, false))
										{
											currentPipingValues.BeamJoint2 = Joint.DeepClone(jointWindow.joint);
											currentPipingValues.Joint2PlateMaterial = jointWindow.plateMaterial;
											currentPipingValues.Joint2BoltMaterial = jointWindow.boltMaterial;
											currentPipingValues.Joint2WeldMaterial = jointWindow.weldMaterial;
											modified = true;
										}
									}
									if (modified) //Create a modify command if there's changes in the joint
									{
										currentCommand = new ModifyBeamCommand(gridViewModel.model, beam, beam.MassModel, beam.Mass, beam.XDir.X, beam.XDir.Y, beam.XDir.Z, currentPipingValues);
										gridViewModel.commandController.AddCommand(currentCommand);
									}
								}

								showModalWindow = false;

								SelectCurrentElement(currentRowIndex, currentColumnIndex);
								element = elementDictionary[currentElement];
								gridViewModel.drawController.AddElementToColorList(element, System.Drawing.Color.Fuchsia);
								gridViewModel.drawController.InvalidateScene();

							}
							break;
						case 15:
							// Deletes the element and clears the selection. No reselection
							// follows.
							currentCommand = new RemoveElementCommand(this.gridViewModel.model, new List<Element> { element });
							gridViewModel.commandController.AddCommand(currentCommand);
							gridViewModel.selectionController.UnselectList();
							gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
							break;
					}
					break;
			}
			currentCommand = null;
			changing = false;
		}

		/// <summary>
		/// Inserts a new element right after the clicked row's element; e.g. clicking the row at
		/// index 2 inserts at 3. The new element starts with a zero XDir, and a matrix with ZDir
		/// (0,0,1).
		/// </summary>
		void OnInsertButtonClick(ExtendedTreeviewItem sender, Button aButton, String aItemName)
		{
			if (rendering)
				return;

			changing = true;
			if (aItemName == "Element")
			{
				var element = (Element)((FrameworkElement)sender).Tag;
				var index0 = gridViewModel.model.Elements.IndexOf(element) + 1;
				var newElementWindow = new NewElementWindow(gridViewModel.application, gridViewModel.model);
				if (newElementWindow.ShowModal())
				{
					newElementWindow.GetUserValues(out string newElement, out string newNode1, out string newNode2);
					var currentpipingValues = gridViewModel.specController.currentPipingValues.Clone();
					var node1 = gridViewModel.model.Nodes.Find(n => n.Name == newNode1);
					var node2 = gridViewModel.model.Nodes.Find(n => n.Name == newNode2);
					var xdiff = node2.Coor.X - node1.Coor.X;
					var ydiff = node2.Coor.Y - node1.Coor.Y;
					var zdiff = node2.Coor.Z - node1.Coor.Z;
					Vector3D XDir = new Vector3D(0, 0, 0);
					currentCommand = null;

					switch (newElement)
					{
						case "Beam":
							currentCommand = new AddBeamCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, MassModel.HalfAtBoth, 0, XDir.X, XDir.Y, XDir.Z, currentpipingValues, index0);
							break;
						case "Rigid":
							currentCommand = new AddRigidCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, XDir.X, XDir.Y, XDir.Z, 0.01, 0, currentpipingValues, index0);
							break;
						case "Spring":
							var Kx = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
							var Ky = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
							var Kz = gridViewModel.selectionController.model.ConvertTrStiffnessToMKS("Sprs", "");
							var Krx = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
							var Kry = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
							var Krz = gridViewModel.selectionController.model.ConvertRoStiffnessToMKS("Sprs", "");
							currentCommand = new AddSpringCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, XDir.X, XDir.Y, XDir.Z, Kx, Ky, Kz, Krx, Kry, Krz, currentpipingValues, index0);
							break;
						case "Matrix":
							var Kxx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranslationStiffness, "");
							var Kyy = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kyz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kyrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kyry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Kyrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kzz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kzrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kzry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Kzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Krxrx = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Krxry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Krxrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.TranRotStiffness, "");
							var Kryry = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Kryrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							var Krzrz = gridViewModel.selectionController.model.Units.ConvertToMKS(UNIT.RotationStiffness, "");
							currentCommand = new AddMatrixCommand(gridViewModel.model, node1, node2, xdiff, ydiff,
								zdiff, XDir.X, XDir.Y, XDir.Z, 0, 0, 1, Kxx, Kxy, Kxz, Kxrx, Kxry, Kxrz, Kyy, Kyz, Kyrx, Kyry, Kyrz, Kzz, Kzrx, Kzry, Kzrz, Krxrx, Krxry, Krxrz, Kryry, Kryrz, Krzrz,
								0.01, MassModel.HalfAtBoth, 0, currentpipingValues, index0);
							break;
					}
					// After the add, the selection is cleared and plugins notified. No position is
					// restored.
					gridViewModel.commandController.AddCommand(currentCommand);
					gridViewModel.selectionController.UnselectList();
					gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
				}
			}

			currentCommand = null;
			changing = false;
		}

		/// <summary>
		/// Clears coloring and selection when the pointer leaves the tree, unless a dialog from a
		/// tree button is open.
		/// </summary>
		void OnMouseLeaveTreeView(object sender, MouseEventArgs e)
		{
			if (showModalWindow)
				return;

			gridViewModel.drawController.UncolorList();
			gridViewModel.drawController.InvalidateScene();
			gridViewModel.selectionController.UnselectList();
			gridViewModel.selectionController.NotifyAllPluginsFromSelectionChanged();
		}

		/// <summary>
		/// Returns the element's XDir normalized, or its default orientation when the stored XDir
		/// is zero.
		/// </summary>
		Vector3D GetElementXDir(Element aElement)
		{
			return GetElementDirectionXDir(aElement.XDir, aElement.DL);
		}

		/// <summary>
		/// Returns aXDir normalized or, when it is the zero vector, builds a default orientation
		/// perpendicular to aElementDirection. The helper axis is the global Z when ZVertical (X
		/// for an element with no X or Y part) and Y otherwise (Z for an element with no X or Z
		/// part). Example with Z vertical and direction (1,0,0): dir is (0,0,1), the first cross
		/// product gives (0,-1,0) and the second gives (0,0,1), so the default points up.
		/// </summary>
		Vector3D GetElementDirectionXDir(Vector3D aXDir, Vector3D aElementDirection)
		{
			var x = aXDir.X;
			var y = aXDir.Y;
			var z = aXDir.Z;
			var verticalVector = new Vector3D(0, 0, 1);
			if (x == 0 && y == 0 && z == 0)
			{
				if (gridViewModel.model.ZVertical)
				{
					// A vertical element would be parallel to Z, so X is used; e.g. direction
					// (0,0,2) gives xdir (0,1,0) and a result of (1,0,0).
					if (aElementDirection.X == 0 && aElementDirection.Y == 0)
						x = 1;
					else
						z = 1;
				}
				else
				{
					verticalVector = new Vector3D(0, 1, 0);
					if (aElementDirection.X == 0 && aElementDirection.Z == 0)
						z = 1;
					else
						y = 1;
				}

				var dir = new Vector3D(x, y, z);
				var xdir = Vector3D.CrossProduct(aElementDirection, dir);
				xdir.Normalize();
				// Normalizing a zero vector gives NaN, so both a zero length and NaN mean the
				// first cross product failed, and the vertical axis is used instead.
				if ((xdir.Length == 0 || double.IsNaN(xdir.Length)))
				{
					dir = Vector3D.CrossProduct(verticalVector, aElementDirection);
					xdir = Vector3D.CrossProduct(aElementDirection, dir);
				}

				var ydir = Vector3D.CrossProduct(xdir, aElementDirection);
				ydir.Normalize();
				x = ydir.X;
				y = ydir.Y;
				z = ydir.Z;
			}
			// A non-zero input skips the block above and is only normalized here; the element
			// direction then plays no part.
			var v = new Vector3D(x, y, z);
			v.Normalize();
			return v;
		}

		/// <summary>
		/// Measures the beam's rotation in degrees, as the angle from a reference direction to its
		/// XDir around the beam axis; this is the value the Angle column shows and compares. The
		/// reference is the vertical axis made perpendicular to the beam, or the other axis when
		/// the beam lies along the vertical. It returns 0 when XDir is NaN.
		/// </summary>
		double ComputeBeamRotationAngle(Beam aBeam)
		{
			Vector3D ydir = new Vector3D(aBeam.DL.X, aBeam.DL.Y, aBeam.DL.Z);
			ydir.Normalize();

			var refZ = gridViewModel.drawController.GetModel().ZVertical ? gridViewModel.drawController.AxisZ : gridViewModel.drawController.AxisY;

			// An exact match with plus or minus the vertical switches the reference, so the cross
			// product below is not zero.
			var refZ2 = (Vector3D.Equals(ydir, refZ) || Vector3D.Equals(ydir, -refZ)) ?
				(gridViewModel.drawController.GetModel().ZVertical ?
				gridViewModel.drawController.AxisX : gridViewModel.drawController.AxisZ) : refZ;

			var zdir = Vector3D.CrossProduct(ydir, refZ2);
			zdir.Normalize();
			// Two cross products leave refZ2 as the part of the reference perpendicular to the
			// beam, normalized.
			refZ2 = Vector3D.CrossProduct(zdir, ydir);
			refZ2.Normalize();

			var xdir = GetElementXDir(aBeam);

			if (double.IsNaN(xdir.X))
				return 0;

			double angle = Geometry.RadianToDegree(Geometry.GetVectorsAngle(refZ2.X, refZ2.Y, refZ2.Z, xdir.X, xdir.Y, xdir.Z));
			// The sign is decided here. The reference is rotated by +angle about the beam; if it
			// lands on XDir within 0.001 the angle is kept, otherwise it is negated.
			Vector3D refZ3 = Geometry.RotateAroundAxis(refZ2, ydir, angle);
			refZ3.Normalize();
			return (Geometry.Equal(refZ3, xdir, 0.001) ? 1 : -1) * angle;
		}

		/// <summary>
		/// Unlisted extremity values, the default included, show as the translated None.
		/// </summary>
		string BeamExtremityToText(BeamExtremity aBeamExtremity)
		{
			var result = gridViewModel.application.GetTranslated("None");
			switch (aBeamExtremity)
			{
				case BeamExtremity.Front:
					result = gridViewModel.application.GetTranslated("Front");
					break;
				case BeamExtremity.Back:
					result = gridViewModel.application.GetTranslated("Back");
					break;
				case BeamExtremity.Miter:
					result = gridViewModel.application.GetTranslated("Miter");
					break;
				case BeamExtremity.Plate:
					result = gridViewModel.application.GetTranslated("Plate");
					break;
			}
			return result;
		}

		/// <summary>
		/// A null joint reads as Fixed. BoltedJoint and WeldedJoint get their own labels, and any
		/// other joint shows as Detailed.
		/// </summary>
		string BeamJointToText(Joint aJoint)
		{
			if (aJoint != null)
				if (aJoint is BoltedJoint)
					return gridViewModel.application.GetTranslated("Bolted");
				else if (aJoint is WeldedJoint)
					return gridViewModel.application.GetTranslated("Welded");
				else
					return gridViewModel.application.GetTranslated("Detailed");
			else
				return gridViewModel.application.GetTranslated("Fixed");
		}

		/// <summary>
		/// Detailed joints, neither bolted nor welded, come back as Joint, which matches the
		/// Detailed choice at newType - 1 = 0.
		/// </summary>
		BeamJointType GetBeamJointType(Joint aJoint)
		{
			// A null joint also comes back as Joint. Example: an existing BoltedJoint with Welded
			// chosen gives a mismatch, so the dialog opens with no joint to edit.
			if (aJoint is BoltedJoint)
				return BeamJointType.BoltedJoint;
			if (aJoint is WeldedJoint)
				return BeamJointType.WeldedJoint;
			return BeamJointType.Joint;
		}

		/// <summary>
		/// Copies all the beam's current data into the piping values, so a command built from them
		/// recreates the beam as it is; the caller then overwrites only what changes. The section
		/// and joints are taken through DeepClone and the material through a fresh MaterialModel,
		/// rather than being shared with the beam.
		/// </summary>
		void FillCurrentPipingValuesWithBeam(CurrentPipingValues aCurrentPipingValues, Beam aBeam)
		{
			var mKSSpecBeam = aBeam.Section.DeepClone();
			var specMaterial = new MaterialModel("");
			specMaterial.Clone(gridViewModel.model, aBeam.Material);

			aCurrentPipingValues.Layer = aBeam.Layer;
			aCurrentPipingValues.Label = aBeam.Label;
			aCurrentPipingValues.MKS_SpecBeamSection = mKSSpecBeam;
			aCurrentPipingValues.SpecMaterial = specMaterial;
			aCurrentPipingValues.BeamExtremity1 = aBeam.Extremity1;
			aCurrentPipingValues.BeamExtremity2 = aBeam.Extremity2;
			aCurrentPipingValues.BeamIndexExtremity1 = aBeam.GetAdjacentBeamIndex(aBeam.Node1, aBeam.Extremity1Beam);
			aCurrentPipingValues.BeamIndexExtremity2 = aBeam.GetAdjacentBeamIndex(aBeam.Node2, aBeam.Extremity2Beam);
			aCurrentPipingValues.BeamOffset1 = aBeam.Offset1;
			aCurrentPipingValues.BeamOffset2 = aBeam.Offset2;
			aCurrentPipingValues.BeamJoint1 = aBeam.Joint1 != null ? Joint.DeepClone(aBeam.Joint1) : null;
			aCurrentPipingValues.BeamJoint2 = aBeam.Joint2 != null ? Joint.DeepClone(aBeam.Joint2) : null;
			// Joint materials start null; callers fill them only when a joint dialog is confirmed.
			aCurrentPipingValues.Joint1PlateMaterial = null;
			aCurrentPipingValues.Joint1BoltMaterial = null;
			aCurrentPipingValues.Joint1WeldMaterial = null;
			aCurrentPipingValues.Joint2PlateMaterial = null;
			aCurrentPipingValues.Joint2BoltMaterial = null;
			aCurrentPipingValues.Joint2WeldMaterial = null;
			aCurrentPipingValues.BeamBucklingX = aBeam.BucklingX;
			aCurrentPipingValues.BeamBucklingY = aBeam.BucklingY;
			aCurrentPipingValues.BeamBucklingZ = aBeam.BucklingZ;
			aCurrentPipingValues.BeamLTBModel = aBeam.LTBmodel;
			aCurrentPipingValues.BeamIsCable = aBeam.IsCable;
		}

		/// <summary>
		/// Stops first, so each Start gives exactly one focus attempt.
		/// </summary>
		void FocusTimer_Tick(object sender, EventArgs e)
		{
			focusTimer.Stop();
			if (currentElement != null)
				currentElement.Focus();
		}

		/// <summary>
		/// Likewise gives one RebuildGrid per Start.
		/// </summary>
		void FocusTimer_Tick2(object sender, EventArgs e)
		{
			focusTimer2.Stop();
			RebuildGrid();
		}

		/// <summary>
		/// Mirrors an outside selection into the DataGrid. It is ignored while a tree edit is
		/// running. A single selected element that has a row becomes the selected row, and column 0
		/// gets the focus. Any other selection clears SelectedElement, except an element with no
		/// row, which leaves it as is.
		/// </summary>
		public void SelectionChanged()
		{
			if (changing)
				return;
			if (gridViewModel.selectionController.selectedList.Count == 1)
			{
				var obj = gridViewModel.selectionController.selectedList[0];
				if (obj is Element element)
				{
					var item = gridViewModel.Elements.FirstOrDefault(x => x.element == element);
					if (item != null)
					{
						// Null is set first, so setting the same item again is still a change.
						gridViewModel.SelectedElement = null;
						gridViewModel.SelectedElement = item;
						rowIndex = gridViewModel.Elements.IndexOf(item);
						colIndex = 0;
						focusTimer2.Stop();
						focusTimer2.Start();
						return;
					}
					return;
				}
			}
			gridViewModel.SelectedElement = null;
		}

		/// <summary>
		/// Makes the control in column aColumn of tree row aRow the currentElement. Both indexes
		/// must be in range, and the column index doubles as the child index in the row's grid.
		/// </summary>
		void SelectCurrentElement(int aRow, int aColumn)
		{
			var tItem = (ExtendedTreeviewItem)TreeView.Items[aRow];
			var grid = (ExtendedGrid)tItem.Header;
			currentElement = grid.Children[aColumn];
		}

		/// <summary>
		/// Has an empty body, so calling it changes nothing.
		/// </summary>
		public void RefreshHeader()
		{
		}
	}
		#endregion TreeView
}
