/*
 * Fills one text box in the specification database window from the object stored on a tree item,
 * using a key string and a column number to choose the value. InitTextBox casts treeItem.Tag to
 * the type the matched key implies and formats one field into the box. Some branches also set the
 * tool tip, the enabled or read-only state, or the height. It reads shared window fields: m_Model
 * for units, m_IsImperial for length formatting, m_MaterialLibrary for material lookup and
 * m_AdornerManager for the deferred mass adorner. A TextBoxState is built on every call and is
 * kept afterwards only through the adorner callback registered for the total-mass column.
 */
using Obdanix.Controls;
using Obdanix.MetaPiping.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdanix.Treeview;
using Obdanix.Lists;
using Obdanix.Helper;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SpecDatabaseWindow.xaml
    /// </summary>
    public partial class SpecDatabaseWindow : Window
    {
        /// <summary>
        /// Writes the selected value into textBox. A matched key with an unlisted column also
        /// leaves the text unchanged. The tree item's Tag must be of the type the matched key
        /// implies, or the cast throws InvalidCastException. The long-weld mismatch branch writes
        /// back to the pipe, so calling this is not always a pure read of the model.
        /// </summary>
        private void InitTextBox(ExtendedTreeviewItem treeItem, TextBox textBox, String key, int column)
        {
            // The state is filled before the null check, so it always holds this text box and
            // window. Only the column-7 path passes it to other code.
            TextBoxState state = new TextBoxState();
            state.text = textBox;
            state.window = this;

            // A null key returns here, before key.Length could throw NullReferenceException, and
            // the text box keeps whatever it held.
            if (key == null)
            {
                return;
            }

            // Imperial formatting applies only when m_IsImperial is set and the unit system is
            // not METRIC. In every other case lengths are written with plain ToString().
            bool imperial = m_IsImperial && m_Model.Units.UnitSystem != UNITSYSTEM.METRIC;

            // Keys are routed first by length and then by one character, and only then compared in
            // full against MethodDispatcher.HiddenString. A new key must go under the case for its
            // exact length and its distinguishing character, or it is never reached. A key that
            // matches no case leaves the text box as it was.
            switch (key.Length)
            {
                case 2:
                    // Indexing key[0] is in range because the outer switch has already fixed the
                    // length at 2.
                    switch (key[0])
                    {
                        case 'E':
                            if (key == MethodDispatcher.HiddenString(2156))
                            {
                                MaterialModel localModel = (MaterialModel)treeItem.Tag;
                                // Material values in this group are written with plain ToString().
                                // The tool tip carries the unit label from the model's unit
                                // system, and the value itself is not converted here.
                                state.text.Text = localModel.HDPE_EX.ToString();
                                state.text.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Stress);
                            }
                            break;
                        case 'R':
                            if (key == MethodDispatcher.HiddenString(1720))
                            {
                                MaterialModel localModel = (MaterialModel)treeItem.Tag;
                                state.text.Text = localModel.RO.ToString();
                                state.text.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Density);
                            }
                            break;
                        case 'S':
                            if (key == MethodDispatcher.HiddenString(1724))
                            {
                                MaterialModel localModel = (MaterialModel)treeItem.Tag;
                                // Unlike the two cases above, this value gets no tool tip.
                                state.text.Text = localModel.SG.ToString();
                            }
                            break;
                    }
                    break;
                case 4:
                    switch (key[0])
                    {
                        case 'B':
                            if (key == MethodDispatcher.HiddenString(1364))
                            {
                                PipeBend bendModel = (PipeBend)treeItem.Tag;
                                // Columns 1 to 3 choose the field, and any other column leaves the
                                // text unchanged. None of these bend values use imperial
                                // formatting, even when imperial is true.
                                switch (column)
                                {
                                    case 1:
                                        state.text.Text = bendModel.LR.ToString();
                                        break;
                                    case 2:
                                        state.text.Text = bendModel.SR.ToString();
                                        break;
                                    case 3:
                                        state.text.Text = bendModel.Mass.ToString();
                                        break;
                                }
                            }
                            break;
                        case 'N':
                            if (key == MethodDispatcher.HiddenString(60))
                            {
                                MaterialModel localModel = (MaterialModel)treeItem.Tag;
                                state.text.Text = localModel.Denomination;
                                // The denomination is shown but the box is disabled, so this field
                                // can't be edited from here.
                                state.text.IsEnabled = false;
                            }
                            break;
                        case 'P':
                            if (key == MethodDispatcher.HiddenString(1352))
                            {
                                PipeModel pipeModel = (PipeModel)treeItem.Tag;
                                switch (column)
                                {
                                    case 1:
                                        // PN is a string and is assigned as it stands. The three
                                        // numeric columns are written with ToString() and never go
                                        // through imperial formatting.
                                        state.text.Text = pipeModel.PN;
                                        break;
                                    case 2:
                                        state.text.Text = pipeModel.OutsideDiameter.ToString();
                                        break;
                                    case 3:
                                        state.text.Text = pipeModel.Thickness.ToString();
                                        break;
                                    case 4:
                                        state.text.Text = pipeModel.LinearMass.ToString();
                                        break;
                                }
                            }
                            break;
                        case 'S':
                            if (key == MethodDispatcher.HiddenString(3040))
                            {
                                // The soil label sits under a 4-character key. The 11-character
                                // keys further down fill the soil's numeric columns.
                                Soil localSoil = (Soil)treeItem.Tag;
                                state.text.Text = localSoil.Label;
                            }
                            break;
                    }
                    break;
                // Lengths 5, 6, 12, 16 and 18 each have a single candidate key, so they skip the
                // character test and compare the whole key at once.
                case 5:
                    if (key == MethodDispatcher.HiddenString(2988))
                    {
                        // The pipe is stored on the state object rather than in a local, so that
                        // the CreateMassAdorner callback registered for column 7 can reach it later.
                        state.spipe = (SpecificationPipe)treeItem.Tag;
                        MaterialFamily materialFamily;
                        // The column cases are not in numeric order, and each one maps to a single
                        // pipe field. Columns with no case, such as 0 to 3, 5 and 11, leave the
                        // text as it was.
                        switch (column)
                        {
                            case 17:
                                // A stored -1 is shown as an empty box and any other value as
                                // ToString(). For example, -1 gives "" and 1025 gives "1025".
                                // Column 18 follows the same rule.
                                state.text.Text = state.spipe.OperatingDensity != -1 ? state.spipe.OperatingDensity.ToString() : "";
                                break;
                            case 18:
                                state.text.Text = state.spipe.TestDensity != -1 ? state.spipe.TestDensity.ToString() : "";
                                break;
                            case 19:
                                state.text.Text = state.spipe.Description;
                                break;
                            case 14:
                                materialFamily = GetMaterialFamily(state.spipe.Material);
                                // The three layer thicknesses (columns 13, 14 and 15) are editable
                                // only when the material's family is GRP, but the value is filled
                                // in for every family.
                                state.text.IsEnabled = materialFamily == MaterialFamily.GRP;
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.TopCoatThickness, 1, 20) : state.spipe.TopCoatThickness.ToString();
                                break;
                            case 15:
                                materialFamily = GetMaterialFamily(state.spipe.Material);
                                state.text.IsEnabled = materialFamily == MaterialFamily.GRP;
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.SpecialThickness, 1, 20) : state.spipe.SpecialThickness.ToString();
                                break;
                            case 13:
                                materialFamily = GetMaterialFamily(state.spipe.Material);
                                state.text.IsEnabled = materialFamily == MaterialFamily.GRP;
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.LinerThickness, 1, 20) : state.spipe.LinerThickness.ToString();
                                break;
                            case 4:
                                materialFamily = GetMaterialFamily(state.spipe.Material);
                                // Column 4 is enabled when the connection and material family
                                // allow either a mismatch or a fillet. The family is derived again
                                // from the material description on each call.
                                state.text.IsEnabled = ConnectionHelper.IsMismatchEnabled(state.spipe.Connection, materialFamily) || ConnectionHelper.IsFilletEnabled(state.spipe.Connection, materialFamily);
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.Mismatch, 1, 20) : state.spipe.Mismatch.ToString();
                                break;
                            case 8:
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.InsulationThickness, 1, 20) : state.spipe.InsulationThickness.ToString();
                                break;
                            case 9:
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.Corrosion, 1, 20) : state.spipe.Corrosion.ToString();
                                break;
                            case 10:
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.Erosion, 1, 20) : state.spipe.Erosion.ToString();
                                break;
                            case 16:
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.BendThickness, 1, 20) : state.spipe.BendThickness.ToString();
                                break;
                            case 12:
                                // The out-of-roundness ratio is written with plain ToString(),
                                // whatever the imperial setting.
                                state.text.Text = state.spipe.OutOfRoundnessRatio.ToString();
                                break;
                            case 7:
                                state.text.Text = state.spipe.TotalMass.ToString();
                                // Only the total-mass column gets an adorner, with state.CreateMassAdorner
                                // as its callback. That delegate keeps this state object, and with
                                // it the text box and spipe, alive after the method returns.
                                m_AdornerManager.AddAdornerDeferred(state.text, state.CreateMassAdorner);
                                break;
                            case 6:
                                // Column 6 looks the material up in m_MaterialLibrary by its
                                // description. If none is found, the method returns with the text
                                // untouched and the pipe unchanged.
                                MaterialModel selectedMaterial = m_MaterialLibrary.GetMaterialByDescription(state.spipe.Material);
                                if (selectedMaterial == null)
                                {
                                    return;
                                }
                                MaterialFamily selectedFamily = selectedMaterial.GetFamily();
                                // For GRP and HDPE materials, the long-weld mismatch stored on the
                                // pipe itself is reset to 0. Showing this box therefore changes
                                // the model.
                                if (selectedFamily == MaterialFamily.GRP || selectedFamily == MaterialFamily.HDPE)
                                {
                                    state.spipe.LongWeldMismatch = 0;
                                }
                                // The box is enabled unless the weld type is NONE or DRIVEN_PILED.
                                // A disabled box also forces the stored mismatch to 0, so it shows
                                // 0 or its imperial form. Family decides the first reset and weld
                                // type decides the second, independently of each other.
                                state.text.IsEnabled = state.spipe.LongWeldType != LongWeldType.NONE && state.spipe.LongWeldType != LongWeldType.DRIVEN_PILED;
                                if (!state.text.IsEnabled)
                                {
                                    state.spipe.LongWeldMismatch = 0;
                                }
                                state.text.Text = imperial ? StrUtils.WriteImperialLength(state.spipe.LongWeldMismatch, 1, 20) : state.spipe.LongWeldMismatch.ToString();
                                break;
                        }
                    }
                    break;
                case 6:
                    if (key == MethodDispatcher.HiddenString(2324))
                    {
                        // A branch's length (column 1) follows the imperial rule, while its mass
                        // (column 2) always uses plain ToString().
                        PipeBranchItem branchItem = (PipeBranchItem)treeItem.Tag;
                        if (column == 1)
                        {
                            state.text.Text = imperial ? StrUtils.WriteImperialLength(branchItem.Length, 1, 20) : branchItem.Length.ToString();
                        }
                        else if (column == 2)
                        {
                            state.text.Text = branchItem.Mass.ToString();
                        }
                    }
                    break;
                case 7:
                    switch (key[0])
                    {
                        case 'M':
                            if (key == MethodDispatcher.HiddenString(1320))
                            {
                                MaterialModel localModel = (MaterialModel)treeItem.Tag;
                                state.text.Text = localModel.MaxTemperature.ToString();
                                state.text.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                            }
                            break;
                        case 'R':
                            if (key == MethodDispatcher.HiddenString(2140))
                            {
                                MaterialModel localModel = (MaterialModel)treeItem.Tag;
                                state.text.Text = localModel.RefTemp.ToString();
                                state.text.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                            }
                            break;
                    }
                    break;
                case 8:
                    switch (key[0])
                    {
                        case 'S':
                            if (key == MethodDispatcher.HiddenString(3016))
                            {
                                BeamSpecificationModel beamSpecification = (BeamSpecificationModel)treeItem.Tag;
                                state.text.Text = beamSpecification.Description;
                            }
                            break;
                        case 'P':
                            if (key == MethodDispatcher.HiddenString(2152))
                            {
                                MaterialProperties materialProperties = (MaterialProperties)treeItem.Tag;
                                switch (column)
                                {
                                    case 0:
                                        // A zero property is shown as an empty box and any other
                                        // value as ToString(). For example, TE 0 gives "" and TE
                                        // 7.8 gives "7.8". All twelve columns, 0 to 11, follow
                                        // this rule.
                                        state.text.Text = materialProperties.TE != 0 ? materialProperties.TE.ToString() : "";
                                        break;
                                    case 1:
                                        state.text.Text = materialProperties.EH != 0 ? materialProperties.EH.ToString() : "";
                                        break;
                                    case 2:
                                        state.text.Text = materialProperties.EX != 0 ? materialProperties.EX.ToString() : "";
                                        break;
                                    case 3:
                                        state.text.Text = materialProperties.SH != 0 ? materialProperties.SH.ToString() : "";
                                        break;
                                    case 4:
                                        state.text.Text = materialProperties.SY != 0 ? materialProperties.SY.ToString() : "";
                                        break;
                                    case 5:
                                        state.text.Text = materialProperties.SU != 0 ? materialProperties.SU.ToString() : "";
                                        break;
                                    case 6:
                                        state.text.Text = materialProperties.SM != 0 ? materialProperties.SM.ToString() : "";
                                        break;
                                    case 7:
                                        state.text.Text = materialProperties.CR != 0 ? materialProperties.CR.ToString() : "";
                                        break;
                                    case 8:
                                        state.text.Text = materialProperties.GH != 0 ? materialProperties.GH.ToString() : "";
                                        break;
                                    case 9:
                                        state.text.Text = materialProperties.E2 != 0 ? materialProperties.E2.ToString() : "";
                                        break;
                                    case 10:
                                        state.text.Text = materialProperties.CO != 0 ? materialProperties.CO.ToString() : "";
                                        break;
                                    case 11:
                                        state.text.Text = materialProperties.DI != 0 ? materialProperties.DI.ToString() : "";
                                        break;
                                }
                            }
                            break;
                    }
                    break;
                case 11:
                    // For 11-character keys, the last character, key[10], picks the case. The four
                    // soil groups are told apart by a final digit from 1 to 4.
                    switch (key[10])
                    {
                        case '1':
                            if (key == MethodDispatcher.HiddenString(3048))
                            {
                                Soil soil = (Soil)treeItem.Tag;
                                switch (column)
                                {
                                    case 1:
                                        // Soil values go through ConvertFromMKSToString, which
                                        // converts from the stored MKS value into the model's unit
                                        // system. Neither m_IsImperial nor the imperial local is
                                        // consulted here.
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Length, soil.Lk, 20, false);
                                        break;
                                    case 2:
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Length, soil.Lf, 20, false);
                                        break;
                                    case 3:
                                        state.text.Text = soil.Nk.ToString();
                                        break;
                                    case 4:
                                        state.text.Text = soil.Nf.ToString();
                                        break;
                                }
                            }
                            break;
                        case '2':
                            if (key == MethodDispatcher.HiddenString(3056))
                            {
                                Soil soil = (Soil)treeItem.Tag;
                                switch (column)
                                {
                                    case 1:
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.SurficialForce, soil.Kh, 20, false);
                                        break;
                                    case 2:
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.SurficialForce, soil.Ku, 20, false);
                                        break;
                                    case 3:
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.SurficialForce, soil.Kd, 20, false);
                                        break;
                                    case 4:
                                        // Column 4 uses the linear friction force unit, while
                                        // columns 1 to 3 use the surficial force unit.
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.LinearFrictionForce, soil.Ff, 20, false);
                                        break;
                                }
                            }
                            break;
                        case '3':
                            if (key == MethodDispatcher.HiddenString(3064))
                            {
                                Soil soil = (Soil)treeItem.Tag;
                                switch (column)
                                {
                                    case 1:
                                        // All four columns in this group are converted as
                                        // pressures.
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Pressure, soil.Gh, 20, false);
                                        break;
                                    case 2:
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Pressure, soil.Gu, 20, false);
                                        break;
                                    case 3:
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Pressure, soil.Gd, 20, false);
                                        break;
                                    case 4:
                                        state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Pressure, soil.Gf, 20, false);
                                        break;
                                }
                            }
                            break;
                        case '4':
                            if (key == MethodDispatcher.HiddenString(3072))
                            {
                                Soil soil = (Soil)treeItem.Tag;
                                if (column == 1)
                                {
                                    // Only columns 1 and 2 exist in this group. Both are lengths
                                    // converted from MKS.
                                    state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Length, soil.Dm, 20, false);
                                }
                                else if (column == 2)
                                {
                                    state.text.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Length, soil.Db, 20, false);
                                }
                            }
                            break;
                        case 'm':
                            if (key == MethodDispatcher.HiddenString(1380))
                            {
                                PipeReducerItem reducerItem = (PipeReducerItem)treeItem.Tag;
                                if (column == 1)
                                {
                                    // Reducer length and mass both use plain ToString(), with no
                                    // imperial formatting.
                                    state.text.Text = reducerItem.Length.ToString();
                                }
                                else if (column == 2)
                                {
                                    state.text.Text = reducerItem.Mass.ToString();
                                }
                            }
                            break;
                        case 'n':
                            if (key == MethodDispatcher.HiddenString(1308))
                            {
                                MaterialModel localModel = (MaterialModel)treeItem.Tag;
                                state.text.Text = localModel.Description;
                            }
                            break;
                    }
                    break;
                case 12:
                    if (key == MethodDispatcher.HiddenString(3032))
                    {
                        BeamSection beamSection = (BeamSection)treeItem.Tag;
                        // The section properties text is made read-only and given a fixed height
                        // of 256 device-independent units, unlike every other branch, which keeps
                        // the box's own height.
                        state.text.Text = GetSectionProperties(beamSection);
                        state.text.IsReadOnly = true;
                        state.text.Height = 256;
                    }
                    break;
                case 16:
                    if (key == MethodDispatcher.HiddenString(2316))
                    {
                        WeldingTee weldingTee = (WeldingTee)treeItem.Tag;
                        // The tee length follows the same imperial rule as the pipe lengths above.
                        state.text.Text = imperial ? StrUtils.WriteImperialLength(weldingTee.Length, 1, 20) : weldingTee.Length.ToString();
                    }
                    break;
                case 18:
                    if (key == MethodDispatcher.HiddenString(3004))
                    {
                        MaterialModel localModel = (MaterialModel)treeItem.Tag;
                        // Tag2 holds the row's zero-based position in FatigueCurve and must be a
                        // boxed int, or the unboxing cast throws. ElementAt takes the pair at that
                        // position and throws ArgumentOutOfRangeException past the end. For
                        // example, index 2 selects the third pair.
                        int index = (int)treeItem.Tag2;
                        KeyValuePair<double, double> item = localModel.FatigueCurve.ElementAt(index);
                        if (column == 0)
                        {
                            state.text.Text = item.Key.ToString();
                        }
                        else if (column == 1)
                        {
                            // The curve value is formatted with StrUtils.SmartFormat, while the
                            // key in column 0 uses plain ToString(). Any other column leaves the
                            // text unchanged.
                            state.text.Text = StrUtils.SmartFormat(item.Value, 20);
                        }
                    }
                    break;
            }
        }
    }
}
