/*
 * Two private handlers of the beam page turn a single selected node and the page's inputs into a
 * beam command that is handed to m_CommandController. AddBeamFromNode reads the section, axis and
 * mass inputs through ReadBeamInputs. It then fills the shared specController.currentPipingValues
 * according to the active module, adds an AddBeamCommand, and moves the selection to the node at
 * the beam's far end. InsertBeamAtNode runs only in the conception module, requires a positive
 * length and adds an InsertBeamCommand instead. Both build their command only after
 * nextNodePage.SetPropertiesToCurrentPipingValues accepts the values, and both re-initialise that
 * page from the same values afterwards.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
	/// <summary>
	/// Logique d'interaction pour BeamPage.xaml
	/// </summary>
	public partial class BeamPage : Page, IObdanixLeftPage
	{
		/// <summary>
		/// p_X, p_Y and p_Z are an offset from the selected node, as the end-node lookup below adds
		/// them to its coordinates. p_Node is passed unchanged to the command.
		/// </summary>
		private void AddBeamFromNode(double p_X, double p_Y, double p_Z, Node p_Node)
		{
			Node t_Node;
			AddBeamCommand t_AddBeamCommand;
			Node endNode;


			double modulus,
						   xAxisZ,
						   xAxisX,
						   xAxisY;
			int sectionType;
			double ht;
			bool isR1Checked,
				isR2Checked;
			double bf,
					tw,
					tf,
					area,
					xs,
					ys,
					ix,
					iy,
					it;
			MassModel massModel;
			double mass;
			ObdanixModule module;
			MaterialModel material;
			string beamProfile;
			bool isValid;

			// The gate here returns when the check is false, while InsertBeamAtNode returns when
			// its own check is true; the two conditions are opposite in sense.
			if (!ParamsDatabaseConfig.InvokeReponse(240)) return;
			// With no selection or several selected items the method ends without any message.
			if (selectionController.selectedList.Count != 1) return;

			// The as cast gives null when the single selected item is not a Node, and the method
			// then ends silently.
			t_Node = selectionController.selectedList[0] as Node;
			if (t_Node != null)
			{
				if (specController.currentPipingValues.SpecMaterial != null)
				{
					// ReadBeamInputs fills every out value from the page; when it returns false
					// the else branch shows message 324 and nothing is added.
					if (ReadBeamInputs(p_X, p_Y, p_Z, out xAxisX, out xAxisY, out xAxisZ, out sectionType, out modulus, out isR1Checked, out isR2Checked, out ht, out bf,
						out tw, out tf, out area, out xs, out ys, out ix, out iy, out it, out massModel, out mass))
					{
						module = m_Module;
						switch (module)
						{
							case ObdanixModule.SPECIFICATION_BROWSER:
								// The specification browser path also needs a beam section from
								// the spec; without one a message is shown and no command is
								// built.
								if (specController.currentPipingValues.SpecMaterial == null
									|| specController.currentPipingValues.MKS_SpecBeamSection == null)
								{
									System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(336)));
									return;
								}

								specController.currentPipingValues.Layer = layerController.CurrentLayer;
								specController.currentPipingValues.Label = labelPage.GetLabel();

								// Each extremity combo item carries a BeamExtremity in its Tag;
								// with no selected item the extremity is None.
								if (Extremity1Combo.SelectedItem != null)
									specController.currentPipingValues.BeamExtremity1 = (BeamExtremity)((ComboBoxItem)Extremity1Combo.SelectedItem).Tag;
								else
									specController.currentPipingValues.BeamExtremity1 = BeamExtremity.None;
								if (Extremity2Combo.SelectedItem != null)
									specController.currentPipingValues.BeamExtremity2 = (BeamExtremity)((ComboBoxItem)Extremity2Combo.SelectedItem).Tag;
								else
									specController.currentPipingValues.BeamExtremity2 = BeamExtremity.None;
								// The beam index combos store a boxed int as item Content, so the
								// cast throws if the Content is any other type.
								if (Beam1Combo.SelectedItem != null)
									specController.currentPipingValues.BeamIndexExtremity1 = (int)((ComboBoxItem)Beam1Combo.SelectedItem).Content;
								else
									specController.currentPipingValues.BeamIndexExtremity1 = 0;
								if (Beam2Combo.SelectedItem != null)
									specController.currentPipingValues.BeamIndexExtremity2 = (int)((ComboBoxItem)Beam2Combo.SelectedItem).Content;
								else
									specController.currentPipingValues.BeamIndexExtremity2 = 0;

								// The offsets are typed in display units and converted to MKS with
								// the Diameter unit before being stored.
								specController.currentPipingValues.BeamOffset1 = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, Offset1Textbox.Text);
								specController.currentPipingValues.BeamOffset2 = selectionController.model.Units.ConvertToMKS(UNIT.Diameter, Offset2Textbox.Text);

								specController.currentPipingValues.BeamJoint1 = beamJoint1;
								specController.currentPipingValues.BeamJoint2 = beamJoint2;
								specController.currentPipingValues.Joint1PlateMaterial = joint1PlateMaterial;
								specController.currentPipingValues.Joint1BoltMaterial = joint1BoltMaterial;
								specController.currentPipingValues.Joint1WeldMaterial = joint1WeldMaterial;
								specController.currentPipingValues.Joint2PlateMaterial = joint2PlateMaterial;
								specController.currentPipingValues.Joint2BoltMaterial = joint2BoltMaterial;
								specController.currentPipingValues.Joint2WeldMaterial = joint2WeldMaterial;

								// Text that does not parse falls back to a buckling factor of 1,
								// so an empty box gives 1. Parsing follows the current culture.
								if (!double.TryParse(BucklingXTextbox.Text, out specController.currentPipingValues.BeamBucklingX))
									specController.currentPipingValues.BeamBucklingX = 1;
								if (!double.TryParse(BucklingYTextbox.Text, out specController.currentPipingValues.BeamBucklingY))
									specController.currentPipingValues.BeamBucklingY = 1;
								if (!double.TryParse(BucklingZTextbox.Text, out specController.currentPipingValues.BeamBucklingZ))
									specController.currentPipingValues.BeamBucklingZ = 1;

								// The LTB model comes from the combo's position, so the item order
								// must match the LTBModel values. No selection gives an index of
								// -1.
								specController.currentPipingValues.BeamLTBModel = (LTBModel)LTBCombobox.SelectedIndex;
								// IsChecked.Value throws if the checkbox is in its indeterminate
								// (null) state.
								specController.currentPipingValues.BeamIsCable = chkCable.IsChecked.Value;

								// A free or ground extremity has no beam to attach to, so its
								// index is forced to 0 whatever the combo shows.
								if (specController.currentPipingValues.BeamExtremity1 == BeamExtremity.None
									|| specController.currentPipingValues.BeamExtremity1 == BeamExtremity.GROUND)
								{
									specController.currentPipingValues.BeamIndexExtremity1 = 0;
								}
								if (specController.currentPipingValues.BeamExtremity2 == BeamExtremity.None
									|| specController.currentPipingValues.BeamExtremity2 == BeamExtremity.GROUND)
								{
									specController.currentPipingValues.BeamIndexExtremity2 = 0;
								}

								// A refusal returns here after the spec values above have already
								// been overwritten.
								if (!nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, specController.currentPipingValues))
									return;

								// The selection type is NONE while the command is added and is set
								// back to NODE afterwards.
								selectionController.SetSelectionType(SelectionType.NONE);
								// This path always passes MassModel.MaterialDensity, not the
								// massModel read from the inputs, but it still uses the mass that
								// was read.
								t_AddBeamCommand = new AddBeamCommand(selectionController.model, t_Node, p_Node, p_X, p_Y, p_Z, MassModel.MaterialDensity, mass, xAxisX, xAxisY, xAxisZ,
													specController.currentPipingValues, -1);
								m_CommandController.AddCommand(t_AddBeamCommand);
								selectionController.SetSelectionType(SelectionType.NODE);
								break;
							case ObdanixModule.CONCEPTION:
								if (specController.currentPipingValues.SpecMaterial == null)
								{
									System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(328)));
									return;
								}

								// Section type 0 is checked by its area, XS, YS and inertias; every
								// other type is checked by its HT, BF, TW and TF sizes.
								// Any zero value rejects the beam with message 332.
								if (sectionType == 0)
								{
									isValid = area != 0
										&& xs != 0
										&& ys != 0
										&& ix != 0
										&& iy != 0
										&& it != 0;
								}
								else
								{
									isValid = ht != 0
										&& bf != 0
										&& tw != 0
										&& tf != 0;
								}
								if (!isValid)
								{
									System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(332)));
									return;
								}

								// The material page's choice replaces the spec material only when
								// a material is selected there.
								material = materialPage.GetSelectedMaterial();
								if (material != null)
								{
									specController.currentPipingValues.SpecMaterial = material;
								}

								specController.currentPipingValues.Layer = layerController.CurrentLayer;
								specController.currentPipingValues.Label = labelPage.GetLabel();
								// Conception beams are built with no extremity attachments.
								specController.currentPipingValues.BeamExtremity1 = BeamExtremity.None;
								specController.currentPipingValues.BeamExtremity2 = BeamExtremity.None;
								specController.currentPipingValues.BeamIsCable = chkCable.IsChecked.Value;
								beamProfile = "";

								if (!nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, specController.currentPipingValues))
									return;

								// Unlike the browser path, this one passes the mass model read
								// from the inputs.
								t_AddBeamCommand = new AddBeamCommand(selectionController.model, t_Node, p_Node, p_X, p_Y, p_Z, massModel, mass, xAxisX, xAxisY, xAxisZ, specController.currentPipingValues, -1);
								m_CommandController.AddCommand(t_AddBeamCommand);
								break;
							// Any other module ends without adding a beam.
							default:
								return;
						}

						selectionController.UnselectList();
						// Looks for a node at the start plus the offset, within 0.001 on each
						// axis. For example, start (1, 2, 0) and offset (0, 0, 3) give a lookup at
						// (1, 2, 3).
						endNode = selectionController.model.FindNodeByCoordinates(t_Node.Coor.X + p_X, t_Node.Coor.Y + p_Y, t_Node.Coor.Z + p_Z, 0.001);
						if (endNode != null)
						{
							selectionController.AddNodeToSelection(endNode);
						}
						// Plugins are notified even when no end node was found, and the selection
						// is then empty.
						selectionController.NotifyAllPluginsFromSelectionChanged();
						// The next-node page is reset from the values just used, ready for the
						// next beam.
						nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
					}
					else
					{
						System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(324)));
						return;
					}
				}
			}

		}
		/// <summary>
		/// p_InsertMode is passed straight to InsertBeamCommand. The beam's direction comes from
		/// the nodeDirection field, not from parameters.
		/// </summary>
		private void InsertBeamAtNode(InsertMode p_InsertMode)
		{

			Node node;

			if (ParamsDatabaseConfig.InvokeReponse(244)) return;

			if (selectionController.selectedList.Count == 1)
			{
				if (selectionController.selectedList[0] is Node)
				{
					// Without a spec material the method ends silently, before any input is read.
					if (specController.currentPipingValues.SpecMaterial == null) return;

					node = (Node)selectionController.selectedList[0];

					// The Length box is converted from display units to MKS. The negated test also
					// rejects NaN, so a value of 0, a negative length or a NaN shows message 332.
					var length = selectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);

					if (!(length > 0))
					{
						System.Windows.MessageBox.Show(ParamsDatabaseConfig.HiddenString(332));
						return;
					}

					double xAxisX,
						   xAxisY,
						   xAxisZ,
						   modulus;

					int sectionType;
					double ht;
					bool isR1Checked,
						isR2Checked;
					double bf,
							tw,
							tf,
							area,
							xs,
							ys,
							ix,
							iy,
							it;
					MassModel massModel;
					double mass;
					ObdanixModule module;
					MaterialModel material;
					string beamProfile;
					bool isValid;

					// The definition uses the stored nodeDirection coordinates, not coordinates
					// passed in.
					if (ReadBeamInputs(nodeDirection.X, nodeDirection.Y, nodeDirection.Z, out xAxisX, out xAxisY, out xAxisZ, out sectionType,
						out modulus, out isR1Checked, out isR2Checked, out ht, out bf,
						out tw, out tf, out area, out xs, out ys, out ix, out iy, out it, out massModel, out mass))
					{
						module = m_Module;
						// In any module other than conception the inputs are read but nothing is
						// added.
						if (module != ObdanixModule.CONCEPTION) return;

						if (sectionType == 0)
						{
							isValid = area != 0
								&& xs != 0
								&& ys != 0
								&& ix != 0
								&& iy != 0
								&& it != 0;
						}
						else
						{
							isValid = ht != 0
								&& bf != 0
								&& tw != 0
								&& tf != 0;
						}
						if (!isValid)
						{
							System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(332)));
							return;
						}

						material = materialPage.GetSelectedMaterial();
						if (material != null)
						{
							specController.currentPipingValues.SpecMaterial = material;
						}
						specController.currentPipingValues.Layer = layerController.CurrentLayer;
						specController.currentPipingValues.Label = labelPage.GetLabel();
						specController.currentPipingValues.BeamIsCable = chkCable.IsChecked.Value;
						beamProfile = "";

						// If the next-node page refuses the values, nothing is added and no
						// message is shown.
						if (nextNodePage.SetPropertiesToCurrentPipingValues(selectionController.model, specController.currentPipingValues))
						{
							// Instead of an end offset, this command is given the length and the
							// insert mode. No extremities or joints are set on this path.
							var command = new InsertBeamCommand(selectionController.model, node, length, p_InsertMode, massModel, mass, xAxisX, xAxisY, xAxisZ, specController.currentPipingValues);
							m_CommandController.AddCommand(command);

							// The selection is cleared and, unlike AddBeamFromNode, no new node is
							// selected afterwards.
							selectionController.UnselectList();
							selectionController.NotifyAllPluginsFromSelectionChanged();
							nextNodePage.InitializeCurrentPipingValues(specController.currentPipingValues);
						}
					}
					else
					{
						MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(324)));
						return;
					}
				}
			}
		}
	}
}
