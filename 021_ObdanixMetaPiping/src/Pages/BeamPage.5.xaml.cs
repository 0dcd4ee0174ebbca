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
		/// Adds one beam from the single selected node, offset by (p_X, p_Y, p_Z). The section
		/// comes from the specification in SPECIFICATION_BROWSER and from entered dimensions in
		/// CONCEPTION; any other module adds nothing.
		/// </summary>
		private void InterruptSingleton(double p_X, double p_Y, double p_Z, Node p_Node)
		{
			Node t_Node;
			AddBeamCommand t_AddBeamCommand;
			Node oldNode;


			double A,
						   v,
						   x,
						   y;
			int sectionType;
			double flangeThickness;
			bool isUShape,
				isZShape;
			double webThickness,
					webHeight,
					flangeWidth,
					bottomFlangeWidth,
					dimA,
					dimB,
					dimC,
					alpha1,
					alpha2;
			MassModel ID;
			double mass;
			ObdanixModule module;
			MaterialModel material;
			string beamProfile;
			bool isValid;

			// The gate here returns when the check is false, while SearchSingleton returns when
			// its own check is true; the two conditions are opposite in sense.
			if (!ParamsDatabaseConfig.InvokeReponse(240)) return;
			// Exactly one selected item is required; an empty or multiple selection does nothing
			// and shows no message.
			if (m_FieldPrototype.selectedList.Count != 1) return;

			t_Node = m_FieldPrototype.selectedList[0] as Node;
			if (t_Node != null)
			{
				if (_PrototypePrototype.currentPipingValues.SpecMaterial != null)
				{
					// When the section cannot be defined, the user gets message 324 and nothing is
					// changed.
					if (DefineSingleton(p_X, p_Y, p_Z, out x, out y, out v, out sectionType, out A, out isUShape, out isZShape, out flangeThickness, out webThickness,
						out webHeight, out flangeWidth, out bottomFlangeWidth, out dimA, out dimB, out dimC, out alpha1, out alpha2, out ID, out mass))
					{
						module = m_ClientPrototype;
						switch (module)
						{
							case ObdanixModule.SPECIFICATION_BROWSER:
								if (_PrototypePrototype.currentPipingValues.SpecMaterial == null
									|| _PrototypePrototype.currentPipingValues.MKS_SpecBeamSection == null)
								{
									System.Windows.MessageBox.Show(_BroadcasterSingleton.GetTranslated(ParamsDatabaseConfig.DeleteReponse(336)));
									return;
								}

								_PrototypePrototype.currentPipingValues.Layer = m_SingletonPrototype.CurrentLayer;
								_PrototypePrototype.currentPipingValues.Label = m_ValuePrototype.GetLabel();

								if (Extremity1Combo.SelectedItem != null)
									_PrototypePrototype.currentPipingValues.BeamExtremity1 = (BeamExtremity)((ComboBoxItem)Extremity1Combo.SelectedItem).Tag;
								else
									_PrototypePrototype.currentPipingValues.BeamExtremity1 = BeamExtremity.None;
								if (Extremity2Combo.SelectedItem != null)
									_PrototypePrototype.currentPipingValues.BeamExtremity2 = (BeamExtremity)((ComboBoxItem)Extremity2Combo.SelectedItem).Tag;
								else
									_PrototypePrototype.currentPipingValues.BeamExtremity2 = BeamExtremity.None;
								// The Content of the combo item is unboxed straight to int, so
								// every item placed in Beam1Combo and Beam2Combo must hold a boxed
								// int, or this throws.
								if (Beam1Combo.SelectedItem != null)
									_PrototypePrototype.currentPipingValues.BeamIndexExtremity1 = (int)((ComboBoxItem)Beam1Combo.SelectedItem).Content;
								else
									_PrototypePrototype.currentPipingValues.BeamIndexExtremity1 = 0;
								if (Beam2Combo.SelectedItem != null)
									_PrototypePrototype.currentPipingValues.BeamIndexExtremity2 = (int)((ComboBoxItem)Beam2Combo.SelectedItem).Content;
								else
									_PrototypePrototype.currentPipingValues.BeamIndexExtremity2 = 0;

								// Offsets are entered in small-length display units and stored in
								// MKS.
								_PrototypePrototype.currentPipingValues.BeamOffset1 = m_FieldPrototype.model.Units.ConvertToMKS(UNIT.Diameter, Offset1Textbox.Text);
								_PrototypePrototype.currentPipingValues.BeamOffset2 = m_FieldPrototype.model.Units.ConvertToMKS(UNIT.Diameter, Offset2Textbox.Text);

								_PrototypePrototype.currentPipingValues.BeamJoint1 = _ConsumerPrototype;
								_PrototypePrototype.currentPipingValues.BeamJoint2 = merchantPrototype;
								_PrototypePrototype.currentPipingValues.Joint1PlateMaterial = _UtilsPrototype;
								_PrototypePrototype.currentPipingValues.Joint1BoltMaterial = m_IssuerPrototype;
								_PrototypePrototype.currentPipingValues.Joint1WeldMaterial = m_IteratorPrototype;
								_PrototypePrototype.currentPipingValues.Joint2PlateMaterial = connectionPrototype;
								_PrototypePrototype.currentPipingValues.Joint2BoltMaterial = _ImporterPrototype;
								_PrototypePrototype.currentPipingValues.Joint2WeldMaterial = _RefPrototype;

								// A buckling factor that does not parse falls back to 1, so the
								// beam is still added.
								if (!double.TryParse(BucklingXTextbox.Text, out _PrototypePrototype.currentPipingValues.BeamBucklingX))
									_PrototypePrototype.currentPipingValues.BeamBucklingX = 1;
								if (!double.TryParse(BucklingYTextbox.Text, out _PrototypePrototype.currentPipingValues.BeamBucklingY))
									_PrototypePrototype.currentPipingValues.BeamBucklingY = 1;
								if (!double.TryParse(BucklingZTextbox.Text, out _PrototypePrototype.currentPipingValues.BeamBucklingZ))
									_PrototypePrototype.currentPipingValues.BeamBucklingZ = 1;

								// The combobox order must match the LTBModel values, because the
								// selected index is cast directly to the enum.
								_PrototypePrototype.currentPipingValues.BeamLTBModel = (LTBModel)LTBCombobox.SelectedIndex;
								_PrototypePrototype.currentPipingValues.BeamIsCable = chkCable.IsChecked.Value;

								// An end with no connection or tied to ground has no beam to refer
								// to, so any index picked in the combo is reset to 0.
								if (_PrototypePrototype.currentPipingValues.BeamExtremity1 == BeamExtremity.None
									|| _PrototypePrototype.currentPipingValues.BeamExtremity1 == BeamExtremity.GROUND)
								{
									_PrototypePrototype.currentPipingValues.BeamIndexExtremity1 = 0;
								}
								if (_PrototypePrototype.currentPipingValues.BeamExtremity2 == BeamExtremity.None
									|| _PrototypePrototype.currentPipingValues.BeamExtremity2 == BeamExtremity.GROUND)
								{
									_PrototypePrototype.currentPipingValues.BeamIndexExtremity2 = 0;
								}

								// When the properties are rejected, the method leaves before any
								// command is built, and the selection type is left unchanged.
								if (!_StubPrototype.SetPropertiesToCurrentPipingValues(m_FieldPrototype.model, _PrototypePrototype.currentPipingValues))
									return;

								// Selection is switched off while the command runs and is then set
								// back to nodes.
								m_FieldPrototype.SetSelectionType(SelectionType.NONE);
								t_AddBeamCommand = new AddBeamCommand(m_FieldPrototype.model, t_Node, p_Node, p_X, p_Y, p_Z, MassModel.SPECIFICATION, mass, x, y, v,
													_PrototypePrototype.currentPipingValues, -1);
								_ParamSingleton.AddCommand(t_AddBeamCommand);
								m_FieldPrototype.SetSelectionType(SelectionType.NODE);
								break;
							case ObdanixModule.CONCEPTION:
								if (_PrototypePrototype.currentPipingValues.SpecMaterial == null)
								{
									System.Windows.MessageBox.Show(_BroadcasterSingleton.GetTranslated(ParamsDatabaseConfig.DeleteReponse(328)));
									return;
								}

								// Section type 0 is checked by its bottom flange, A/B/C dimensions
								// and angles; every other type is checked by flange and web sizes.
								// Any zero value rejects the beam with message 332.
								if (sectionType == 0)
								{
									isValid = bottomFlangeWidth != 0
										&& dimA != 0
										&& dimB != 0
										&& dimC != 0
										&& alpha1 != 0
										&& alpha2 != 0;
								}
								else
								{
									isValid = flangeThickness != 0
										&& webThickness != 0
										&& webHeight != 0
										&& flangeWidth != 0;
								}
								if (!isValid)
								{
									System.Windows.MessageBox.Show(_BroadcasterSingleton.GetTranslated(ParamsDatabaseConfig.DeleteReponse(332)));
									return;
								}

								// The material picked on the page replaces the specification
								// material only when one is picked; otherwise the current one is
								// kept.
								material = m_DecoratorPrototype.GetSelectedMaterial();
								if (material != null)
								{
									_PrototypePrototype.currentPipingValues.SpecMaterial = material;
								}

								_PrototypePrototype.currentPipingValues.Layer = m_SingletonPrototype.CurrentLayer;
								_PrototypePrototype.currentPipingValues.Label = m_ValuePrototype.GetLabel();
								// Dimension-based beams are always created with both ends free.
								_PrototypePrototype.currentPipingValues.BeamExtremity1 = BeamExtremity.None;
								_PrototypePrototype.currentPipingValues.BeamExtremity2 = BeamExtremity.None;
								_PrototypePrototype.currentPipingValues.BeamIsCable = chkCable.IsChecked.Value;
								beamProfile = "";

								if (!_StubPrototype.SetPropertiesToCurrentPipingValues(m_FieldPrototype.model, _PrototypePrototype.currentPipingValues))
									return;

								t_AddBeamCommand = new AddBeamCommand(m_FieldPrototype.model, t_Node, p_Node, p_X, p_Y, p_Z, A, isUShape, isZShape, ID, mass, x, y, v,
													(BeamSectionType)sectionType, beamProfile,
													flangeThickness, webThickness, webHeight, flangeWidth, bottomFlangeWidth, dimA, dimB, dimC, alpha1, alpha2,
													_PrototypePrototype.currentPipingValues, -1);
								_ParamSingleton.AddCommand(t_AddBeamCommand);
								break;
							default:
								return;
						}

						m_FieldPrototype.UnselectList();
						// This selects the node at the new beam's far end, found within a 0.001
						// tolerance of the start coordinates plus the offset. For example, a start
						// at (1, 2, 0) with an offset of (0, 0, 3) searches at (1, 2, 3).
						oldNode = m_FieldPrototype.model.FindNodeByCoordinates(t_Node.Coor.X + p_X, t_Node.Coor.Y + p_Y, t_Node.Coor.Z + p_Z, 0.001);
						if (oldNode != null)
						{
							m_FieldPrototype.AddNodeToSelection(oldNode);
						}
						m_FieldPrototype.NotifyAllPluginsFromSelectionChanged();
						// Piping values are reset once the command is queued, so the next beam
						// starts from initial values.
						_StubPrototype.InitializeCurrentPipingValues(_PrototypePrototype.currentPipingValues);
					}
					else
					{
						System.Windows.MessageBox.Show(_BroadcasterSingleton.GetTranslated(ParamsDatabaseConfig.DeleteReponse(324)));
						return;
					}
				}
			}

		}
		/// <summary>
		/// Inserts a beam of the entered length at the single selected node using p_InsertMode.
		/// This is available only in CONCEPTION, with a section built from entered dimensions.
		/// </summary>
		private void SearchSingleton(InsertMode p_InsertMode)
		{

			Node node;

			if (ParamsDatabaseConfig.InvokeReponse(244)) return;

			if (m_FieldPrototype.selectedList.Count == 1)
			{
				if (m_FieldPrototype.selectedList[0] is Node)
				{
					if (_PrototypePrototype.currentPipingValues.SpecMaterial == null) return;

					node = (Node)m_FieldPrototype.selectedList[0];

					var length = m_FieldPrototype.model.Units.ConvertToMKS(UNIT.Length, Length.Text);

					// Written as a negation so that NaN from an unparsable length is also rejected
					// along with zero and negative values. This message is shown untranslated,
					// unlike the others.
					if (!(length > 0))
					{
						System.Windows.MessageBox.Show(ParamsDatabaseConfig.DeleteReponse(332));
						return;
					}

					double endX,
						   endY,
						   endZ,
						   endA;

					int sectionType;
					double flangeThickness;
					bool isUShape,
						isZShape;
					double webThickness,
							webHeight,
							flangeWidth,
							bottomFlangeWidth,
							dimA,
							dimB,
							dimC,
							alpha1,
							alpha2;
					MassModel ID;
					double mass;
					ObdanixModule module;
					MaterialModel material;
					string beamProfile;
					bool isValid;

					// The definition uses the stored errorPrototype coordinates, not coordinates
					// passed in, and its outputs go into the end and area values.
					if (DefineSingleton(errorPrototype.X, errorPrototype.Y, errorPrototype.Z, out endX, out endY, out endZ, out sectionType,
						out endA, out isUShape, out isZShape, out flangeThickness, out webThickness,
						out webHeight, out flangeWidth, out bottomFlangeWidth, out dimA, out dimB, out dimC, out alpha1, out alpha2, out ID, out mass))
					{
						module = m_ClientPrototype;
						if (module != ObdanixModule.CONCEPTION) return;

						if (sectionType == 0)
						{
							isValid = bottomFlangeWidth != 0
								&& dimA != 0
								&& dimB != 0
								&& dimC != 0
								&& alpha1 != 0
								&& alpha2 != 0;
						}
						else
						{
							isValid = flangeThickness != 0
								&& webThickness != 0
								&& webHeight != 0
								&& flangeWidth != 0;
						}
						if (!isValid)
						{
							System.Windows.MessageBox.Show(_BroadcasterSingleton.GetTranslated(ParamsDatabaseConfig.DeleteReponse(332)));
							return;
						}

						material = m_DecoratorPrototype.GetSelectedMaterial();
						if (material != null)
						{
							_PrototypePrototype.currentPipingValues.SpecMaterial = material;
						}
						_PrototypePrototype.currentPipingValues.Layer = m_SingletonPrototype.CurrentLayer;
						_PrototypePrototype.currentPipingValues.Label = m_ValuePrototype.GetLabel();
						_PrototypePrototype.currentPipingValues.BeamIsCable = chkCable.IsChecked.Value;
						beamProfile = "";

						if (_StubPrototype.SetPropertiesToCurrentPipingValues(m_FieldPrototype.model, _PrototypePrototype.currentPipingValues))
						{
							var command = new InsertBeamCommand(m_FieldPrototype.model, node, length, p_InsertMode, endA, isUShape, isZShape,
																ID, mass,
																endX, endY, endZ, (BeamSectionType)sectionType, beamProfile,
																flangeThickness, webThickness, webHeight, flangeWidth, bottomFlangeWidth, dimA, dimB, dimC, alpha1, alpha2,
																_PrototypePrototype.currentPipingValues);
							_ParamSingleton.AddCommand(command);

							// Unlike adding, inserting leaves nothing selected afterwards.
							m_FieldPrototype.UnselectList();
							m_FieldPrototype.NotifyAllPluginsFromSelectionChanged();
							_StubPrototype.InitializeCurrentPipingValues(_PrototypePrototype.currentPipingValues);
						}
					}
					else
					{
						MessageBox.Show(_BroadcasterSingleton.GetTranslated(ParamsDatabaseConfig.DeleteReponse(324)));
						return;
					}
				}
			}
		}
	}
}
