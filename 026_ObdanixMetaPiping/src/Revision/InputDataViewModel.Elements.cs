/*
 * Fills the review grid with one row per model element and sets its columns and selection mode to
 * suit the current module. FillElements may first call PrepareGrid, then clears the custom legend,
 * records the Elements review type and adds seven common columns plus module-specific ones. It
 * then walks m_Model.Elements: piping becomes PipingElement rows, while beams, rigids, springs and
 * matrices become BeamElement rows. Other element types add no row. Last, the selection controller
 * is switched by module.
 */
using Obdanix.MetaPiping.Core;

using Obdanix.MetaPiping.Revision.Listeners;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Revision
{
	public partial class InputDataViewModel
	{
		/// <summary>
		/// m_CurrentModule is read twice, once for columns and once for selection. A module other
		/// than STRESS or FLEXIBILITY gets only the seven common columns, and its selection mode is
		/// left as it was.
		/// </summary>
		public void FillElements()
		{
			if (ProccesorPolicyListener.GetTest(76))
			{
				// When the check at 76 is on and PrepareGrid rejects the grid, nothing is added and
				// the selection mode is left unchanged.
				if (!PrepareGrid(dataGrid))
					return;
			}

			// These two assignments run for every module, once the optional PrepareGrid check has
			// passed.
			drawController.customLegend = null;
			m_ReviewDataType = ReviewDataType.Elements;

			AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(492), ProccesorPolicyListener.HiddenString(496), 100);
			AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(500), ProccesorPolicyListener.HiddenString(504), 50);
			AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(508), ProccesorPolicyListener.HiddenString(512), 50);
			// The header is HiddenString(516), then the model's current length unit label, then
			// HiddenString(384). The next three columns and the STRESS diameter columns build
			// their headers the same way, so the headers follow the active unit system.
			AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(516) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(520), 50);
			AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(524) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(528), 50);
			AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(532) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(536), 50);
			AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(540) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(544), 50);

			ObdanixModule module = m_CurrentModule;
			if (module == ObdanixModule.STRESS)
			{
				// STRESS adds six columns with widths 60, 60, 80, 80, 60 and 100. The first two
				// take the diameter unit label rather than the length unit label.
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(548) + m_Model.Units.GetUnitLabel(UNIT.Diameter) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(552), 60);
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(556) + m_Model.Units.GetUnitLabel(UNIT.Diameter) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(560), 60);
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(564), ProccesorPolicyListener.HiddenString(568), 80);
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(572), ProccesorPolicyListener.HiddenString(576), 80);
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(580) + m_Model.Units.GetUnitLabel(UNIT.Length) + ProccesorPolicyListener.HiddenString(384), ProccesorPolicyListener.HiddenString(584), 60);
				// HiddenString(588) is passed as both arguments here, and FLEXIBILITY adds the
				// same column last.
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(588), ProccesorPolicyListener.HiddenString(588), 100);
			}
			else if (module == ObdanixModule.FLEXIBILITY)
			{
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(592), ProccesorPolicyListener.HiddenString(592), 100);
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(596), ProccesorPolicyListener.HiddenString(600), 100);
				AddTextColumn(dataGrid, ProccesorPolicyListener.HiddenString(588), ProccesorPolicyListener.HiddenString(588), 100);
			}

			foreach (Element element in m_Model.Elements)
			{
				Piping piping = element as Piping;
				if (piping != null)
				{
					// Piping with no section is skipped and gets no row.
					if (piping.Section == null)
						continue;

					PipeSection pipeSection = piping.Section;
					Reducer reducer = piping as Reducer;
					// For a reducer, diameter, thickness and both densities come from Section2,
					// not from piping.Section.
					if (reducer != null)
						pipeSection = reducer.Section2;

					double diameter = pipeSection.Diameter;
					double thickness = pipeSection.Thickness;

					string operatingDensity;

					// -1 marks a density with no value and shows as an empty cell. Any other
					// density is shown with plain ToString, so it is neither unit-converted nor
					// rounded.
					if (pipeSection.OperatingDensity == -1)
						operatingDensity = "";
					else
						operatingDensity = pipeSection.OperatingDensity.ToString();

					string testDensity;

					if (pipeSection.TestDensity == -1)
						testDensity = "";
					else
						testDensity = pipeSection.TestDensity.ToString();
					double length;
					Bend bend = element as Bend;
					// A bend's length is Angle times Radius rather than its straight DL length.
					// For example, Angle 1.5 and Radius 0.4 give 0.6 before unit conversion.
					if (bend != null)
						length = bend.Angle * bend.Radius;
					else
						length = element.DL.Length;

					// Offsets and length are converted from MKS and rounded to m_Counter
					// decimals, so the grid holds display values rather than model values.
					PipingElement item = new PipingElement
					{
						element = element,
						Type = GetElementTypeName(element),
						Node1 = element.Node1.Name,
						Node2 = element.Node2.Name,
						DX = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.X), m_Counter),
						DY = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Y), m_Counter),
						DZ = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Z), m_Counter),
						L = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, length), m_Counter),
						Diameter = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Diameter, diameter), m_Counter),
						Thickness = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Diameter, thickness), m_Counter),
						OperatingDensity = operatingDensity,
						TestDensity = testDensity,
						Label = element.Label
					};
					// BendRadius is a formatted string, converted from MKS as a length. Non-bend
					// piping gets an empty string here.
					bend = element as Bend;
					((PipingElement)item).BendRadius = (bend != null
						? Helper.StrUtils.Format(m_Model.Units.ConvertFromMKS(UNIT.Length, bend.Radius), 1, m_Counter)
						: "");
					dataGrid.Items.Add(item);
					// continue ensures each element adds at most one row.
					continue;
				}

				Beam beam = element as Beam;
				if (beam != null)
				{
					// A beam row takes its Section text from the beam's section description and
					// its material from beam.Material.
					BeamElement item = new BeamElement
					{
						element = element,
						Type = GetElementTypeName(element),
						Node1 = element.Node1.Name,
						Node2 = element.Node2.Name,
						DX = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.X), m_Counter),
						DY = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Y), m_Counter),
						DZ = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Z), m_Counter),
						L = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Length), m_Counter),
						Section = beam.Section.Description,
						MaterialName = beam.Material.Name,
						Label = element.Label
					};
					dataGrid.Items.Add(item);
					continue;
				}

				// Rigid, spring and matrix elements reuse the BeamElement row with an empty
				// Section. Their material comes from element.Material, and L is the straight DL
				// length.
				if (element is Rigid || element is Spring || element is Matrix)
				{
					BeamElement item = new BeamElement
					{
						element = element,
						Type = GetElementTypeName(element),
						Node1 = element.Node1.Name,
						Node2 = element.Node2.Name,
						DX = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.X), m_Counter),
						DY = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Y), m_Counter),
						DZ = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Z), m_Counter),
						L = System.Math.Round(m_Model.Units.ConvertFromMKS(UNIT.Length, element.DL.Length), m_Counter),
						Section = "",
						MaterialName = element.Material.Name,
						Label = element.Label
					};
					dataGrid.Items.Add(item);
				}
			}

			// Selection follows the module: STRESS uses Selectable and FLEXIBILITY uses Node.
			module = m_CurrentModule;
			if (module == ObdanixModule.STRESS)
				m_SelectionController.SetSelectionType(SelectionType.Selectable);
			else if (module == ObdanixModule.FLEXIBILITY)
				m_SelectionController.SetSelectionType(SelectionType.Node);
		}
	}
}
