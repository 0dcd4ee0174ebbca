/*
 * Writes an edit made in a text box of the specification database tree back into the object held
 * in the edited tree item's Tag. The key string picks the kind of object and the column picks the
 * property. Numbers come from double.TryParse, or from StrUtils.ReadImperialLength when the window
 * and the model are imperial, or are converted to MKS for soil entries. For most pipe columns, the
 * new value is copied to every pipe that FindPipeGroup returns, and RefreshSpecificationControls
 * is then called once.
 */
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Specification
{
	/// <summary>
	/// Interaction logic for SpecDatabaseWindow.xaml
	/// </summary>
	public partial class SpecDatabaseWindow : Window
	{
		/// <summary>
		/// Takes the edited tree item, its text box, the key of the edited table and the column
		/// index. An unknown key or an unlisted column writes nothing. Text that fails to parse
		/// gives zero, because double.TryParse sets its out value to zero on failure.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		void TextBoxChanged(ExtendedTreeviewItem item, TextBox textBox, string key, int column)
		{
			// Starts at zero because the imperial reads pass value by ref, and C# requires a ref
			// argument to be definitely assigned.
			double value = 0;
			// A false result from MethodDispatcher.DeleteEvent ends the call before any other
			// check, so m_IsModified is left as it was.
			if (!MethodDispatcher.DeleteEvent(692))
				return;
			// While handlers are disabled, the method returns before m_IsModified is set, so the
			// edit is neither written nor recorded.
			if (!m_HandlersEnabled)
				return;
			// The flag is set before the null check on key, so it is set even when no entry is
			// updated.
			m_IsModified = true;
			if (key == null)
				return;
			// Each branch casts item.Tag to the type that goes with its key. A Tag of any other
			// type throws InvalidCastException.
			if (key == MethodDispatcher.HiddenString(1320))
			{
				double.TryParse(textBox.Text, out value);
				MaterialModel mm = (MaterialModel)item.Tag;
				mm.MaxTemperature = value;
			}
			else if (key == MethodDispatcher.HiddenString(2140))
			{
				double.TryParse(textBox.Text, out value);
				MaterialModel mm = (MaterialModel)item.Tag;
				mm.RefTemp = value;
			}
			else if (key == MethodDispatcher.HiddenString(2988))
			{
				// The plain parse runs once for every pipe column. Imperial columns may then
				// replace the value with the imperial read.
				SpecificationPipe pipe = (SpecificationPipe)item.Tag;
				double.TryParse(textBox.Text, out value);
				List<SpecificationPipe> lsp;
				switch (column)
				{
					// Mismatch and LongWeldMismatch set only this pipe, with no text check and no
					// group copy. In imperial mode a failed imperial read stores zero.
					case 4:     //Mismatch
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						pipe.Mismatch = value;
						break;
					case 6:     //LongWeldMismatch
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						pipe.LongWeldMismatch = value;
						break;
					case 7:
						// The value is stored only when the text matches exactly how the parsed
						// number prints. For example, "2.50" parses to 2.5, which prints as "2.5",
						// so the method returns and the field keeps its old value, while "2.5"
						// passes. Both TryParse and ToString use the current culture, so the
						// comparison is made in one culture.
						if (textBox.Text != value.ToString())
							return;
						// A null list means the pipe has no linked specifications, so only this
						// pipe is set and RefreshSpecificationControls is skipped. Otherwise every pipe in the list
						// gets the value, and RefreshSpecificationControls runs once afterwards.
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.TotalMass = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.TotalMass = value;
						}
						RefreshSpecificationControls();
						break;
					case 8:
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						// The comparison is skipped after an imperial read, since the converted
						// value cannot match the number typed.
						if (!(m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC) && textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.InsulationThickness = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.InsulationThickness = value;
						}
						RefreshSpecificationControls();
						break;
					case 9:     //Corrosion
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						if (!(m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC) && textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.Corrosion = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.Corrosion = value;
						}
						RefreshSpecificationControls();
						break;
					case 10: // ErosionThickness
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						if (!(m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC) && textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.Erosion = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.Erosion = value;
						}
						RefreshSpecificationControls();
						break;
					// Like column 7, this column has no imperial read: the plain parse is used,
					// and the text must print back unchanged before any pipe is updated.
					case 12:
						if (textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.OutOfRoundnessRatio = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.OutOfRoundnessRatio = value;
						}
						RefreshSpecificationControls();
						break;
					case 13:
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						if (!(m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC) && textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.LinerThickness = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.LinerThickness = value;
						}
						RefreshSpecificationControls();
						break;
					case 14:     //TopCoatThickness
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						if (!(m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC) && textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.TopCoatThickness = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.TopCoatThickness = value;
						}
						RefreshSpecificationControls();
						break;
					case 15:
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						if (!(m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC) && textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.SpecialThickness = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.SpecialThickness = value;
						}
						RefreshSpecificationControls();
						break;
					case 16:     //Bend Thickness
						if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
							value = 0;
						if (!(m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC) && textBox.Text != value.ToString())
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.BendThickness = value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.BendThickness = value;
						}
						RefreshSpecificationControls();
						break;
					// An empty cell passes the text check and is stored as -1 in place of a
					// number. TryParse gives 0 for "", but -1 is what gets written. Any other text
					// must print back exactly, as in column 7.
					case 17:
						if (textBox.Text != value.ToString() && textBox.Text != "")
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.OperatingDensity = textBox.Text == "" ? -1 : value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.OperatingDensity = textBox.Text == "" ? -1 : value;
						}
						RefreshSpecificationControls();
						break;
					// Test density follows the same rule as column 17: empty text is stored as -1
					// on this pipe or on each pipe of its group.
					case 18:       //Test density
						if (textBox.Text != value.ToString() && textBox.Text != "")
							return;
						lsp = FindPipeGroup(pipe);
						if (lsp == null)
						{
							pipe.TestDensity = textBox.Text == "" ? -1 : value;
							return;
						}
						foreach (SpecificationPipe sp in lsp)
						{
							sp.TestDensity = textBox.Text == "" ? -1 : value;
						}
						RefreshSpecificationControls();
						break;
					// The description is stored as typed, on this pipe only, with no group copy
					// and no refresh.
					case 19:
						pipe.Description = textBox.Text;
						break;
					default:
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(2152))
			{
				// Columns 0 to 11 each map to one property of the material properties row. Every
				// other column is ignored.
				MaterialProperties mp = (MaterialProperties)item.Tag;
				double.TryParse(textBox.Text, out value);
				switch (column)
				{
					case 0:
						mp.TE = value;
						break;
					case 1:
						mp.EH = value;
						break;
					case 2:
						mp.EX = value;
						break;
					case 3:
						mp.SH = value;
						break;
					case 4:
						mp.SY = value;
						break;
					case 5:
						mp.SU = value;
						break;
					case 6:
						mp.SM = value;
						break;
					case 7:
						mp.CR = value;
						break;
					case 8:
						mp.GH = value;
						break;
					case 9:
						mp.E2 = value;
						break;
					case 10:
						mp.CO = value;
						break;
					case 11:
						mp.DI = value;
						break;
					default:
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(3016))
			{
				BeamSpecificationModel bsm = (BeamSpecificationModel)item.Tag;
				bsm.Description = textBox.Text;
			}
			else if (key == MethodDispatcher.HiddenString(2316))
			{
				WeldingTee wt = (WeldingTee)item.Tag;
				// Only one parse runs here: the imperial read in imperial mode, otherwise the
				// plain parse. A failed imperial read stores zero.
				if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC)
				{
					if (!StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
						value = 0;
				}
				else
				{
					double.TryParse(textBox.Text, out value);
				}
				wt.Length = value;
			}
			else if (key == MethodDispatcher.HiddenString(2324))
			{
				PipeBranchItem pb = (PipeBranchItem)item.Tag;
				// The plain parse is done first. For column == 1 it may be replaced by the imperial
				// read, and mass always uses the plain parse.
				double.TryParse(textBox.Text, out value);
				if (column == 1)
				{
					if (m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC && !StrUtils.ReadImperialLength(textBox.Text, ref value, 1))
						value = 0;
					pb.Length = value;
				}
				else if (column == 2)
				{
					pb.Mass = value;
				}
			}
			else if (key == MethodDispatcher.HiddenString(3056))
			{
				Soil soil = (Soil)item.Tag;
				double.TryParse(textBox.Text, out value);
				switch (column)
				{
					case 1:
						// The parsed number goes through m_Model.Units.ConvertToMKS before it is
						// stored. Columns 1 to 3 convert as UNIT.SurficialForce and column 4 as
						// UNIT.LinearFrictionForce.
						soil.Kh = m_Model.Units.ConvertToMKS(UNIT.SurficialForce, value);
						break;
					case 2:
						soil.Ku = m_Model.Units.ConvertToMKS(UNIT.SurficialForce, value);
						break;
					case 3:
						soil.Kd = m_Model.Units.ConvertToMKS(UNIT.SurficialForce, value);
						break;
					case 4:
						soil.Ff = m_Model.Units.ConvertToMKS(UNIT.LinearFrictionForce, value);
						break;
					default:
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(3064))
			{
				Soil soil = (Soil)item.Tag;
				double.TryParse(textBox.Text, out value);
				switch (column)
				{
					case 1:
						// Every column of this soil table converts as UNIT.Pressure.
						soil.Gh = m_Model.Units.ConvertToMKS(UNIT.Pressure, value);
						break;
					case 2:
						soil.Gu = m_Model.Units.ConvertToMKS(UNIT.Pressure, value);
						break;
					case 3:
						soil.Gd = m_Model.Units.ConvertToMKS(UNIT.Pressure, value);
						break;
					case 4:
						soil.Gf = m_Model.Units.ConvertToMKS(UNIT.Pressure, value);
						break;
					default:
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(3048))
			{
				Soil soil = (Soil)item.Tag;
				double length;
				// The text is parsed both as a double and as an int, and the column decides which
				// result is used. Columns 1 and 2 take the length converted as UNIT.Length, and
				// columns 3 and 4 take the integer. Text such as "2.5" fails int.TryParse, so a
				// count column gets 0, while "3" gives 3.
				double.TryParse(textBox.Text, out length);
				int count;
				int.TryParse(textBox.Text, out count);
				switch (column)
				{
					case 1:
						soil.Lk = m_Model.Units.ConvertToMKS(UNIT.Length, length);
						break;
					case 2:
						soil.Lf = m_Model.Units.ConvertToMKS(UNIT.Length, length);
						break;
					case 3:
						soil.Nk = count;
						break;
					case 4:
						soil.Nf = count;
						break;
					default:
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(3072))
			{
				Soil soil = (Soil)item.Tag;
				double.TryParse(textBox.Text, out value);
				// Columns 1 and 2 convert as UNIT.Length. Other columns change nothing.
				if (column == 1)
					soil.Dm = m_Model.Units.ConvertToMKS(UNIT.Length, value);
				else if (column == 2)
					soil.Db = m_Model.Units.ConvertToMKS(UNIT.Length, value);
			}
			else if (key == MethodDispatcher.HiddenString(1380))
			{
				// Reducer length and mass are stored as parsed, with no imperial read and no unit
				// conversion.
				PipeReducerItem pr = (PipeReducerItem)item.Tag;
				double.TryParse(textBox.Text, out value);
				switch (column)
				{
					case 1:
						pr.Length = value;
						break;
					case 2:
						pr.Mass = value;
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(1308))
			{
				MaterialModel mm = (MaterialModel)item.Tag;
				// An empty cell falls back to the Denomination, so clearing the cell restores that
				// name as the description.
				string name = textBox.Text != "" ? textBox.Text : mm.Denomination;
				// Pipes are matched on the old description, so this loop must run before
				// mm.Description is overwritten. Renaming "M1" to "M2" moves every library pipe
				// whose Material is "M1" over to "M2".
				foreach (SpecificationPipe sp in m_SpecificationLibrary.Pipes)
				{
					if (sp.Material == mm.Description)
						sp.Material = name;
				}
				mm.Description = name;
			}
			else if (key == MethodDispatcher.HiddenString(3004))
			{
				MaterialModel mm = (MaterialModel)item.Tag;
				// Tag2 holds the row's position in FatigueCurve. It must be a boxed int within the
				// curve's range.
				int index = (int)item.Tag2;
				double.TryParse(textBox.Text, out value);
				// The copy keeps the old pair readable. The point is then removed and a new pair
				// is inserted at the same index, so its position in the curve is unchanged.
				List<KeyValuePair<double, double>> points = new List<KeyValuePair<double, double>>(mm.FatigueCurve);
				double oldKey = points[index].Key;
				double oldValue = points[index].Value;
				mm.FatigueCurve.RemoveAt(index);
				// Column 0 replaces the key and keeps the value, and column 1 does the reverse.
				// With point (1000, 200) and text "2000", column 0 gives (2000, 200) and column 1
				// gives (1000, 2000).
				switch (column)
				{
					case 0:
						mm.FatigueCurve.Insert(index, new KeyValuePair<double, double>(value, oldValue));
						break;
					case 1:
						mm.FatigueCurve.Insert(index, new KeyValuePair<double, double>(oldKey, value));
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(1364))
			{
				PipeBend pl = (PipeBend)item.Tag;
				double.TryParse(textBox.Text, out value);
				switch (column)
				{
					case 1:
						pl.LR = value;
						break;
					case 2:
						pl.SR = value;
						break;
					case 3:
						pl.Mass = value;
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(60))
			{
				// Changing the Denomination does not touch the Material names of pipes. Only the
				// description edit above renames them.
				MaterialModel mm = (MaterialModel)item.Tag;
				mm.Denomination = textBox.Text;
			}
			else if (key == MethodDispatcher.HiddenString(1352))
			{
				PipeModel pm = (PipeModel)item.Tag;
				switch (column)
				{
					case 1:
						// Column 1 is stored as raw text. Columns 2 to 4 are parsed, with no
						// imperial read and no unit conversion.
						pm.PN = textBox.Text;
						break;
					case 2:
						double.TryParse(textBox.Text, out value);
						pm.OutsideDiameter = value;
						break;
					case 3:
						double.TryParse(textBox.Text, out value);
						pm.Thickness = value;
						break;
					case 4:
						double.TryParse(textBox.Text, out value);
						pm.LinearMass = value;
						break;
				}
			}
			else if (key == MethodDispatcher.HiddenString(3040))
			{
				Soil soil = (Soil)item.Tag;
				soil.Label = textBox.Text;
			}
			else if (key == MethodDispatcher.HiddenString(2156))
			{
				// Each of the last three keys sets one material field from a plain parse, whatever
				// the column.
				double.TryParse(textBox.Text, out value);
				MaterialModel mm = (MaterialModel)item.Tag;
				mm.HDPE_EX = value;
			}
			else if (key == MethodDispatcher.HiddenString(1720))
			{
				double.TryParse(textBox.Text, out value);
				MaterialModel mm = (MaterialModel)item.Tag;
				mm.RO = value;
			}
			else if (key == MethodDispatcher.HiddenString(1724))
			{
				double.TryParse(textBox.Text, out value);
				MaterialModel mm = (MaterialModel)item.Tag;
				mm.SG = value;
			}
		}
	}
}
