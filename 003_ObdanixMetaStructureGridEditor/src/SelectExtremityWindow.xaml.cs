using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;

namespace Obdanix.MetaStructure.GridEditor
{
	/// <summary>
	/// Interaction logic for SelectExtremityWindow.xaml
	/// </summary>
	public partial class SelectExtremityWindow : Window
	{
		/// <summary>
		/// Application.
		/// </summary>
		private IObdanixApplication application;

		/// <summary>
		/// Model.
		/// </summary>
		private Model model;

		/// <summary>
		/// Beam.
		/// </summary>
		private Beam beam;

		/// <summary>
		/// Beam extremity (1/2).
		/// </summary>
		private int end;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="aApplication">Obdanix application</param>
		/// <param name="aModel">Model</param>
		/// <param name="aBeam">Beam</param>
		/// <param name="aEnd">End number</param>
		public SelectExtremityWindow(IObdanixApplication aApplication, Model aModel, Beam aBeam, int aEnd)
		{
			InitializeComponent();
			this.ContentRendered += OnContentRendered;
			this.application = aApplication;
			this.model = aModel;
			this.beam = aBeam;
			this.end = aEnd;
		}

		/// <summary>
		/// Shows the window modally.
		/// </summary>
		public bool ShowModal()
		{
			// Any end value other than 1 is treated as end 2.
			if (end == 1)
			{
				// FillCombos has to run before GetExtremityComboIndex, which searches the items it
				// adds. A stored extremity that is not offered for this node falls back to index
				// 0, which is NONE.
				FillCombos(beam.Node1, beam.Extremity1Beam);

				this.Extremity1Combo.SelectedIndex = GetExtremityComboIndex(beam.Extremity1);
				// Converts from MKS for display; GetUserValues converts the text back, so the
				// edited value is in MKS.
				this.Offset1Textbox.Text = model.Units.ConvertFromMKSToString(UNIT.Length, beam.Offset1, 20, false);
				this.Offset1Textbox.ToolTip = model.Units.GetUnitLabel(UNIT.Length);
			}
			else
			{
				FillCombos(beam.Node2, beam.Extremity2Beam);

				this.Extremity1Combo.SelectedIndex = GetExtremityComboIndex(beam.Extremity2);
				this.Offset1Textbox.Text = model.Units.ConvertFromMKSToString(UNIT.Length, beam.Offset2, 20, false);
				this.Offset1Textbox.ToolTip = model.Units.GetUnitLabel(UNIT.Length);
			}

			return this.ShowDialog().Value;
		}

		/// <summary>
		/// Gets the user values.
		/// </summary>
		/// <param name="aBeamExtremity">Beam extremity</param>
		/// <param name="aBeamIndexExtremity">Beam index for extremity</param>
		/// <param name="aBeamOffset">Beam offset</param>
		public void GetUserValues(out BeamExtremity aBeamExtremity, out int aBeamIndexExtremity, out double aBeamOffset)
		{
			ComboBoxItem item = Extremity1Combo.SelectedItem as ComboBoxItem;
			// Throws if Extremity1Combo has no selection. FillCombos always adds NONE, and
			// ShowModal always selects an index, so a selection is expected.
			aBeamExtremity = (BeamExtremity)item.Tag;

			item = Beam1Combo.SelectedItem as ComboBoxItem;
			// The returned value is the one-based position shown in the combo, not a model index;
			// 0 means no adjacent beam was selected.
			aBeamIndexExtremity = (Beam1Combo.SelectedItem == null ? 0 : (int)item.Content);

			aBeamOffset = model.Units.ConvertToMKS(UNIT.Length, Offset1Textbox.Text);
		}

		/// <summary>
		/// Fills the combos.
		/// </summary>
		/// <param name="aNode">Node</param>
		/// <param name="aExtremityBeam">Extremity beam</param>
		private void FillCombos(Node aNode, Beam aExtremityBeam)
		{
			// Numbering starts at 1 so that 0 can mean no beam in GetUserValues.
			int index = 1;
			Beam1Combo.Items.Clear();

			List<Beam> beams = beam.GetAdjacentBeams(aNode);
			foreach (Beam b in beams)
			{
				ComboBoxItem item = new ComboBoxItem() { Content = index, Tag = b };
				Beam1Combo.Items.Add(item);
				index++;
			}

			// Extremity1Combo is not cleared, unlike Beam1Combo, so FillCombos runs once per
			// window.
			Extremity1Combo.Items.Add(new ComboBoxItem() { Content = application.GetTranslated("None"), Tag = BeamExtremity.None });
			// Front, Back and Miter need an adjacent beam to connect to, so they are only offered
			// when there is one.
			if (beams.Count > 0)
			{
				Extremity1Combo.Items.Add(new ComboBoxItem() { Content = application.GetTranslated("Front"), Tag = BeamExtremity.Front });
				Extremity1Combo.Items.Add(new ComboBoxItem() { Content = application.GetTranslated("Back"), Tag = BeamExtremity.Back });
				Extremity1Combo.Items.Add(new ComboBoxItem() { Content = application.GetTranslated("Miter"), Tag = BeamExtremity.Miter });
			}
			// The plate search uses a 0.001 tolerance, in the model's MKS unit.
			if (ModelHelper.FindFirstAnchorPlateOnNode(model, aNode, 0.001) != null)
			{
				Extremity1Combo.Items.Add(new ComboBoxItem() { Content = application.GetTranslated("Plate"), Tag = BeamExtremity.Plate });
			}

			if (aExtremityBeam != null)
			{
				foreach (ComboBoxItem item in Beam1Combo.Items)
				{
					// Reference comparison of the Tag; if the stored beam is no longer adjacent,
					// nothing is selected.
					if (item.Tag == aExtremityBeam)
					{
						Beam1Combo.SelectedItem = item;
						break;
					}
				}
			}
			else if (Beam1Combo.Items.Count > 0)
			{
				Beam1Combo.SelectedIndex = 0;
			}

			// When no adjacent beam is selected, the extremity is set to NONE. ShowModal then
			// overwrites it from the stored value.
			if (Beam1Combo.SelectedIndex == -1)
			{
				Extremity1Combo.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Gets the index of the extremity in the combo.
		/// </summary>
		/// <param name="aBeamExtremity">Beam extremity</param>
		private int GetExtremityComboIndex(BeamExtremity aBeamExtremity)
		{
			for (int i = 0; i < Extremity1Combo.Items.Count; i++)
			{
				ComboBoxItem item = Extremity1Combo.Items[i] as ComboBoxItem;
				if ((BeamExtremity)item.Tag == aBeamExtremity)
				{
					return i;
				}
			}

			// Also used when the value is not in the list, so the dialog falls back to NONE.
			return 0;
		}

		/// <summary>
		/// Called when user clicks on OK button.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private void OKClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// Called when user clicks on Cancel button.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private void CancelClick(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		/// <summary>
		/// Called when user interface is ready.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">The event data.</param>
		private void OnContentRendered(object sender, System.EventArgs e)
		{
			this.Extremity1Combo.Focus();
		}
	}
}
