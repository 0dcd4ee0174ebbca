/*
 * Shows a model's calculation options in a dialog, lets the user edit them, and writes them back
 * to the model and its study model when OK is pressed. LoadOptions fills the controls from the
 * model and picks piping or structure fields from the study's module type. It lists only the codes
 * and editions that the solver reports and that a definition table names. Selecting a code refills
 * its edition list, so each code combo must be set before its edition combo. Modal sets are edited
 * through four parallel lists indexed like the tabs, with one shared editor whose fields are
 * stored back on each tab change and again on save.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace Obdanix.MetaPiping.Conception
{
    public partial class ModelOptions : Window
    {

        private IObdanixApplication m_Application;
        private Model m_Model;
        private StudyModel m_StudyModel;
        private IObdanixSolver m_Solver;
        /// <summary>
        /// Codes in the same order as cbCode items, so a combo index picks its code; filled once in
        /// LoadOptions, and only with codes that have a definition.
        /// </summary>
        private List<char> m_Codes;
        /// <summary>
        /// Anchor codes index-aligned with cbAnchorCode items; filled only for structure studies.
        /// </summary>
        private List<char> m_AnchorCodes;
        /// <summary>
        /// Editions of the selected code, index-aligned with cbEdition items and rebuilt whenever
        /// cbCode's selection changes.
        /// </summary>
        private List<int> m_Editions;
        /// <summary>
        /// Editions of the selected anchor code, aligned with cbAnchorEdition items and rebuilt on
        /// each anchor-code change.
        /// </summary>
        private List<int> m_AnchorEditions;
        /// <summary>
        /// Static cases that have operating conditions; reference-case combo index i stands for
        /// entry i-1, and index 0 is the blank entry meaning none.
        /// </summary>
        private List<StaticCase> m_StaticCases;
        /// <summary>
        /// Per-set name, cutoff, maximum modes and reference-case combo index, kept as parallel
        /// lists whose index matches the tab index in tabModal.
        /// </summary>
        private List<string> m_ModalNames;
        private List<double> m_ModalCutoffs;
        private List<int> m_ModalMaxModes;
        private List<int> m_ModalRefCases;
        /// <summary>
        /// Index of the modal set whose values the shared editor fields hold, or -1 when no set is
        /// loaded and nothing should be stored back.
        /// </summary>
        private int m_CurrentModal;

        /// <summary>
        /// The options of the model being edited (a copy the caller keeps for undo), for the
        /// study's code and the solver that offers the codes. The caller hands no application, so
        /// no help topic is set from here.
        /// </summary>
        public ModelOptions(Model aModel, StudyModel aStudyModel, IObdanixSolver aSolver)
        {
            InitializeComponent();
            m_Model = aModel;
            m_StudyModel = aStudyModel;
            m_Solver = aSolver;
            m_Codes = new List<char>();
            m_AnchorCodes = new List<char>();
            m_Editions = new List<int>();
            m_AnchorEditions = new List<int>();
            // Runs last, after the solver and lists are set, because setting combo selections
            // inside it raises handlers that read them.
            LoadOptions();
        }

        private void LoadOptions()
        {
            // The model's own calculation code wins; without one, the study's code and edition are
            // shown.
            char code = m_Model.CalculationCode != null ? ((BaseCode)m_Model.CalculationCode).Code : m_StudyModel.Code;
            int edition = m_Model.CalculationCode != null ? ((BaseCode)m_Model.CalculationCode).Edition : m_StudyModel.Edition;
            cbCode.Items.Clear();

            ObdanixModule type = m_StudyModel.Type;
            if (type == ObdanixModule.Piping)
            {
                m_Application?.SetHelpTopic(HelpTopic.PipingModelOptions);
                AnchorCodeText.Visibility = Visibility.Hidden;
                cbAnchorCode.Visibility = Visibility.Hidden;
                AnchorEditionText.Visibility = Visibility.Hidden;
                cbAnchorEdition.Visibility = Visibility.Hidden;
                StructureAnalysisTab.Visibility = Visibility.Collapsed;

                // Without a solver no codes are listed, cbCode stays unselected, and SaveOptions
                // will refuse to save.
                if (m_Solver != null)
                {
                    foreach (char pipingCode in (m_Solver as IObdanixPipingCodeObserver).GetSupportedPipingCodes())
                    {
                        // A supported code with no definition is skipped, which keeps m_Codes
                        // aligned with cbCode items and guarantees a definition for each listed
                        // code in cbCode_SelectionChanged.
                        CodeEditionsDef def = PipingCode.Defs.Find(x => x.Code == pipingCode);
                        if (def == null)
                        {
                            continue;
                        }
                        m_Codes.Add(pipingCode);
                        cbCode.Items.Add(def.Name);
                    }
                }
                // Setting the index raises cbCode_SelectionChanged, which fills m_Editions; only
                // then can the edition be looked up. A code missing from the list gives -1 and
                // leaves both combos empty.
                cbCode.SelectedIndex = m_Codes.IndexOf(code);
                if (cbCode.SelectedIndex != -1)
                {
                    cbEdition.SelectedIndex = m_Editions.IndexOf(edition);
                }

                // Temperatures and pressure are shown in the model's input units; SaveOptions
                // converts them back with the same Units before it can replace that object.
                txtRoomT.Text = m_Model.Units.ConvertTemperatureFromMKSToString(m_Model.DefaultRoomTemperature, 20);
                txtRoomT.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                txtOperDensity.Text = m_Model.DefaultOperatingDensity.ToString();
                txtTestDensity.Text = m_Model.DefaultTestDensity.ToString();
                txtDesignT.Text = m_Model.Units.ConvertTemperatureFromMKSToString(m_Model.DefaultDesignCondition.Temperature, 20);
                txtDesignT.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                txtDesignP.Text = m_Model.Units.ConvertFromMKSToString(UNIT.Pressure, m_Model.DefaultDesignCondition.Pressure, 20, false);
                txtDesignP.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Pressure);
                txtBendMeshAngle.Text = m_Model.BendMeshAngle.ToString();
                txtBendMeshAngle.ToolTip = "Bend mesh angle";
                txtCutoff.ToolTip = "Cutoff Freq";
                txtAutoMesh.ToolTip = "Cutoff Freq";
                txtCutoff2.ToolTip = "Cutoff Freq";
                // Maps the stored value to a combo index: 0 to 0, 3 to 1, 7 to 2, anything else to
                // 3. SaveOptions maps index 3 back to 8, so a stored 5 comes back as 8.
                cbMassModeling.SelectedIndex = m_Model.MassModeling == 0 ? 0 : (m_Model.MassModeling == 3 ? 1 : (m_Model.MassModeling == 7 ? 2 : 3));
                // The combo items follow the enum's numeric order, and SaveOptions reverses the
                // cast; the residual and reducer combos work the same way.
                cbTeeModeling.SelectedIndex = (int)m_Model.BranchModeling;
                // The box shows hot modulus, the inverse of ColdModulus.
                chkHotModulus.IsChecked = !m_Model.ColdModulus;
                chkHotAllowable.IsChecked = m_Model.HotAllowable;
                chkPresStiffening.IsChecked = m_Model.PressureStiffening;
                chkPresElongation.IsChecked = m_Model.PressureElongation;
                chkSimplePresStress.IsChecked = m_Model.SimplePressureStress;
                chk3S.IsChecked = m_Model.Average3Sm;
                chkKE.IsChecked = m_Model.AlternativeKe;
                cbResidual.SelectedIndex = (int)m_Model.ResidualRunMoment;
                chkBranch.IsChecked = m_Model.BranchForcesAtSurface;
                chkThermalCycles.IsChecked = m_Model.ThermalCyclesPerElement;
                chkTrueTransient.IsChecked = m_Model.TrueTransientRange;
                chkOutputAllFatigue.IsChecked = m_Model.OutputFatigueAtAllPoints;
                chkOutputEq12_13.IsChecked = m_Model.OutputEq12And13Always;
                chkExtrapolateFatigue.IsChecked = m_Model.ExtrapolateFatigueCurves;
                chkExtrapolateCreep.IsChecked = m_Model.ExtrapolateCreepCurves;
                chkRB3661_15.IsChecked = m_Model.RB3661_15;
                cbReducerModulus.SelectedIndex = (int)m_Model.ReducerModulus;
                chkRB3662_24.IsChecked = m_Model.RB3662_24;
                chkRB3662_relax.IsChecked = m_Model.RB3662_Relaxation;
            }
            else if (type == ObdanixModule.Structure)
            {
                m_Application?.SetHelpTopic(HelpTopic.StructureModelOptions);
                PipingAnalysisTab.Visibility = Visibility.Collapsed;
                Class1Tab.Visibility = Visibility.Collapsed;

                // No solver, or one without the structure interface, leaves both code combos
                // empty.
                IObdanixStructureCodeObserver structureObserver = m_Solver as IObdanixStructureCodeObserver;
                if (structureObserver != null)
                {
                    foreach (char structureCode in structureObserver.GetSupportedStructureCodes())
                    {
                        CodeEditionsDef def = StructureCode.Defs.Find(x => x.Code == structureCode);
                        if (def == null)
                        {
                            continue;
                        }
                        m_Codes.Add(structureCode);
                        cbCode.Items.Add(def.Name);
                    }
                    // Anchor codes get the same filtering and alignment as the calculation codes.
                    foreach (char supportedAnchor in structureObserver.GetSupportedAnchorCodes())
                    {
                        CodeEditionsDef def = AnchorCode.Defs.Find(x => x.Code == supportedAnchor);
                        if (def == null)
                        {
                            continue;
                        }
                        m_AnchorCodes.Add(supportedAnchor);
                        cbAnchorCode.Items.Add(def.Name);
                    }
                }
                // As for piping, selecting the code fills m_Editions before the edition is picked.
                cbCode.SelectedIndex = m_Codes.IndexOf(code);
                if (cbCode.SelectedIndex != -1)
                {
                    cbEdition.SelectedIndex = m_Editions.IndexOf(edition);
                }

                // The study's anchor is the default; an anchor carried by the model's structure
                // code takes precedence.
                char anchorCode = m_StudyModel.AnchorCode;
                int anchorEdition = m_StudyModel.AnchorEdition;
                if (m_Model.CalculationCode != null && ((StructureCode)m_Model.CalculationCode).AnchorCode != null)
                {
                    AnchorCode calculationAnchor = ((StructureCode)m_Model.CalculationCode).AnchorCode;
                    anchorCode = calculationAnchor.Code;
                    anchorEdition = calculationAnchor.Edition;
                }
                // Raises cbAnchorCode_SelectionChanged, which fills m_AnchorEditions before the
                // anchor edition is looked up.
                cbAnchorCode.SelectedIndex = m_AnchorCodes.IndexOf(anchorCode);
                if (cbAnchorCode.SelectedIndex != -1)
                {
                    cbAnchorEdition.SelectedIndex = m_AnchorEditions.IndexOf(anchorEdition);
                }

                RoomTText.Text = m_Model.Units.ConvertTemperatureFromMKSToString(m_Model.DefaultRoomTemperature, 20);
                RoomTText.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Temperature);
                SteelConcreteRatioText.Text = m_Model.SteelToConcreteRatio.ToString();
                SteelConcreteRatioText.ToolTip = m_Model.Units.GetUnitLabel(UNIT.Dimensionless);
            }

            if (m_Model.ZVertical)
            {
                rbZ.IsChecked = true;
            }
            else
            {
                rbY.IsChecked = true;
            }

            // A unit system other than SI or English falls to the third option in both groups,
            // which SaveOptions reads back as MKS.
            if (m_Model.Units.UnitSystem == UNITSYSTEM.SI)
            {
                rbIU0.IsChecked = true;
            }
            else if (m_Model.Units.UnitSystem == UNITSYSTEM.ENGLISH)
            {
                rbIU1.IsChecked = true;
            }
            else
            {
                rbIU2.IsChecked = true;
            }

            if (m_Model.OutUnits.UnitSystem == UNITSYSTEM.SI)
            {
                rbOU0.IsChecked = true;
            }
            else if (m_Model.OutUnits.UnitSystem == UNITSYSTEM.ENGLISH)
            {
                rbOU1.IsChecked = true;
            }
            else
            {
                rbOU2.IsChecked = true;
            }

            // An empty plant or engineer on the model falls back to the study's value, so saving
            // copies that value onto the model.
            txtPlant.Text = m_Model.Plant != "" ? m_Model.Plant : m_StudyModel.Plant;
            txtEngineer.Text = m_Model.Engineer != "" ? m_Model.Engineer : m_StudyModel.Engineer;
            chkModal.IsChecked = m_Model.ModalAnalysis;
            txtCutoff.Text = m_Model.CutOffFrequency.ToString();
            txtMaxModes.Text = m_Model.NbMaxModes.ToString();
            txtAutoMesh.Text = m_Model.MassGenerationFrequency.ToString();

            // Only cases with operating conditions can serve as modal reference cases.
            m_StaticCases = m_Model.StaticCases.Where(x => x.OperatingConditions != null).ToList();
            cbRefCase.Items.Clear();
            // Entry 0 of each reference combo is blank and means no reference case.
            cbRefCase.Items.Add("");
            cbRefCase2.Items.Add("");
            foreach (StaticCase staticCase in m_StaticCases)
            {
                cbRefCase.Items.Add($"{staticCase.Number.ToString()}. {staticCase.Title}");
                cbRefCase2.Items.Add($"{staticCase.Number.ToString()}. {staticCase.Title}");
            }
            if (m_Model.ModalRefCase != null)
            {
                // The +1 skips the blank entry; a case absent from the filtered list gives IndexOf
                // -1 and so selects the blank. Example: the third filtered case, index 2, shows at
                // combo index 3.
                cbRefCase.SelectedIndex = m_StaticCases.IndexOf(m_Model.ModalRefCase) + 1;
            }
            chkConsistentMasses.IsChecked = m_Model.ConsistentMasses;

            // The modal lists are rebuilt on each load, and m_CurrentModal is -1 so no editor text
            // is stored before a tab is selected.
            m_ModalNames = new List<string>();
            m_ModalCutoffs = new List<double>();
            m_ModalMaxModes = new List<int>();
            m_ModalRefCases = new List<int>();
            m_CurrentModal = -1;
            bdModal.Visibility = Visibility.Hidden;
            // With no sets the shared editor stays hidden.
            if (m_Model.ModalSets.Count == 0)
            {
                return;
            }
            foreach (ModalSet modalSet in m_Model.ModalSets)
            {
                tabModal.Items.Add(new TabItem { Header = modalSet.Name });
                m_ModalNames.Add(modalSet.Name);
                m_ModalCutoffs.Add(modalSet.CutOffFrequency);
                m_ModalMaxModes.Add(modalSet.NbMaxModes);
                // Stores the combo index, not the case: 0 for none, otherwise the position in
                // m_StaticCases plus one.
                m_ModalRefCases.Add(modalSet.RefCase != null ? m_StaticCases.IndexOf(modalSet.RefCase) + 1 : 0);
            }
            bdModal.Visibility = Visibility.Visible;
            // Selecting the first tab raises tabModal_SelectionChanged, which loads set 0 into the
            // editor fields.
            tabModal.SelectedIndex = 0;
        }

        /// <summary>
        /// Validates the fields and writes them to the model and study model, returning false after
        /// a message when a check fails. Checks run between writes, so values written before a
        /// failing check stay written.
        /// </summary>
        private bool SaveOptions()
        {
            if (cbCode.SelectedIndex == -1 || cbEdition.SelectedIndex == -1)
            {
                MessageBox.Show("Please select a code and an edition.");
                return false;
            }
            // Code and edition reach the study model before any module-specific field is read.
            char code = m_Codes[cbCode.SelectedIndex];
            int edition = m_Editions[cbEdition.SelectedIndex];
            m_StudyModel.Code = code;
            m_StudyModel.Edition = edition;

            ObdanixModule type = m_StudyModel.Type;
            if (type == ObdanixModule.Piping)
            {
                // Converted with the model's current Units, the ones used to display the text,
                // before the unit-system choice below can replace them.
                m_Model.DefaultRoomTemperature = m_Model.Units.ConvertTemperatureToMKS(txtRoomT.Text);
                double value;
                // TryParse leaves 0 on failure and its result is not checked, so unparseable
                // density text is stored as 0.
                double.TryParse(txtOperDensity.Text, out value);
                m_Model.DefaultOperatingDensity = value;
                double.TryParse(txtTestDensity.Text, out value);
                m_Model.DefaultTestDensity = value;
                m_Model.DefaultDesignCondition.Temperature = m_Model.Units.ConvertTemperatureToMKS(txtDesignT.Text);
                m_Model.DefaultDesignCondition.Pressure = m_Model.Units.ConvertToMKS(UNIT.Pressure, txtDesignP.Text);
                double.TryParse(txtBendMeshAngle.Text, out value);
                m_Model.BendMeshAngle = value;
                // Inverse of the load mapping: indices 0, 1, 2, 3 become 0, 3, 7, 8.
                m_Model.MassModeling = cbMassModeling.SelectedIndex == 0 ? 0 : (cbMassModeling.SelectedIndex == 1 ? 3 : (cbMassModeling.SelectedIndex == 2 ? 7 : 8));
                m_Model.BranchModeling = (TeeModeling)cbTeeModeling.SelectedIndex;
                m_Model.HotAllowable = chkHotAllowable.IsChecked.Value;
                m_Model.PressureElongation = chkPresElongation.IsChecked.Value;
                m_Model.SimplePressureStress = chkSimplePresStress.IsChecked.Value;
                m_Model.ColdModulus = !chkHotModulus.IsChecked.Value;
                // BranchModeling and PressureStiffening must be set before the lookup below, which
                // passes them to GetPipingCode.
                m_Model.PressureStiffening = chkPresStiffening.IsChecked.Value;

                PipingCode pipingCode = (PipingCode)m_Model.CalculationCode;
                // The current code object is kept when code and edition are unchanged. Otherwise a
                // matching one from the model's PipingCodes list is reused, and only if none
                // matches is a new one built.
                if (pipingCode == null || pipingCode.Code != code || pipingCode.Edition != edition)
                {
                    pipingCode = m_Model.PipingCodes.Find(x => x.Code == code && x.Edition == edition);
                    if (pipingCode == null)
                    {
                        pipingCode = PipingCode.GetPipingCode(code, edition, m_Model.PressureStiffening, m_Model.BranchModeling);
                    }
                }
                // A code that always uses the hot modulus overrides the box after a notice, and
                // the save goes on.
                if (pipingCode.HotModulusAlways && m_Model.ColdModulus)
                {
                    MessageBox.Show("This code always uses the hot modulus.");
                    m_Model.ColdModulus = false;
                }
                m_Model.CalculationCode = pipingCode;

                m_Model.Average3Sm = chk3S.IsChecked.Value;
                m_Model.AlternativeKe = chkKE.IsChecked.Value;
                m_Model.ResidualRunMoment = (ResidualRunMoment)cbResidual.SelectedIndex;
                m_Model.BranchForcesAtSurface = chkBranch.IsChecked.Value;
                m_Model.ThermalCyclesPerElement = chkThermalCycles.IsChecked.Value;
                m_Model.TrueTransientRange = chkTrueTransient.IsChecked.Value;
                m_Model.OutputFatigueAtAllPoints = chkOutputAllFatigue.IsChecked.Value;
                m_Model.OutputEq12And13Always = chkOutputEq12_13.IsChecked.Value;
                m_Model.ExtrapolateFatigueCurves = chkExtrapolateFatigue.IsChecked.Value;
                m_Model.ExtrapolateCreepCurves = chkExtrapolateCreep.IsChecked.Value;
                m_Model.RB3661_15 = chkRB3661_15.IsChecked.Value;
                m_Model.ReducerModulus = (ReducerModulus)cbReducerModulus.SelectedIndex;
                m_Model.RB3662_24 = chkRB3662_24.IsChecked.Value;
                m_Model.RB3662_Relaxation = chkRB3662_relax.IsChecked.Value;
            }
            else if (type == ObdanixModule.Structure)
            {
                // Anchor code and edition are required only for structure studies.
                if (cbAnchorCode.SelectedIndex == -1 || cbAnchorEdition.SelectedIndex == -1)
                {
                    MessageBox.Show("Please select an anchor code and an edition.");
                    return false;
                }
                m_StudyModel.AnchorCode = m_AnchorCodes[cbAnchorCode.SelectedIndex];
                m_StudyModel.AnchorEdition = m_AnchorEditions[cbAnchorEdition.SelectedIndex];
                m_Model.DefaultRoomTemperature = m_Model.Units.ConvertTemperatureToMKS(RoomTText.Text);
                // Parses straight into the model's ratio; unparseable text leaves 0.
                double.TryParse(SteelConcreteRatioText.Text, out m_Model.SteelToConcreteRatio);
                // Structure studies always use the hot modulus.
                m_Model.ColdModulus = false;

                StructureCode structureCode = (StructureCode)m_Model.CalculationCode;
                // A changed code or edition gets a new structure code; an unchanged one is reused
                // and may have its anchor replaced in place.
                if (structureCode == null || structureCode.Code != code || structureCode.Edition != edition)
                {
                    structureCode = StructureCode.GetStructureCode(code, edition);
                }
                // The anchor is rebuilt when missing or when it differs from the study's anchor
                // just saved.
                if (structureCode.AnchorCode == null
                    || structureCode.AnchorCode.Code != m_StudyModel.AnchorCode
                    || structureCode.AnchorCode.Edition != m_StudyModel.AnchorEdition)
                {
                    structureCode.AnchorCode = AnchorCode.GetAnchorCode(m_StudyModel.AnchorCode, m_StudyModel.AnchorEdition);
                }
                m_Model.CalculationCode = structureCode;
            }

            m_Model.ZVertical = rbZ.IsChecked.Value;
            // Gravity is 1 for Z vertical and 0 for Y.
            m_StudyModel.Gravity = m_Model.ZVertical ? 1 : 0;
            m_StudyModel.Plant = txtPlant.Text;
            m_StudyModel.Engineer = txtEngineer.Text;

            // The third radio button in each group means MKS.
            UNITSYSTEM inputSystem = rbIU0.IsChecked.Value ? UNITSYSTEM.SI : (rbIU1.IsChecked.Value ? UNITSYSTEM.ENGLISH : UNITSYSTEM.MKS);
            UNITSYSTEM outputSystem = rbOU0.IsChecked.Value ? UNITSYSTEM.SI : (rbOU1.IsChecked.Value ? UNITSYSTEM.ENGLISH : UNITSYSTEM.MKS);
            // The Units object is replaced only when the system changes, so an unchanged choice
            // keeps the existing instance.
            if (m_Model.Units.UnitSystem != inputSystem)
            {
                m_Model.Units = new Units(inputSystem);
            }
            if (m_Model.OutUnits.UnitSystem != outputSystem)
            {
                m_Model.OutUnits = new Units(outputSystem);
            }
            m_Model.Plant = txtPlant.Text;
            m_Model.Engineer = txtEngineer.Text;
            m_Model.ModalAnalysis = chkModal.IsChecked.Value;

            double number;
            // An unparseable cutoff or mode count becomes 0.
            double.TryParse(txtCutoff.Text, out number);
            m_Model.CutOffFrequency = number;
            int maxModes;
            int.TryParse(txtMaxModes.Text, out maxModes);
            m_Model.NbMaxModes = maxModes;
            // Modal analysis needs a nonzero cutoff or mode count; both at zero, including from
            // bad text, block the save, with the values above already on the model.
            if (m_Model.ModalAnalysis && m_Model.CutOffFrequency == 0d && m_Model.NbMaxModes == 0)
            {
                MessageBox.Show("Please enter a cutoff frequency or a maximum number of modes.");
                return false;
            }
            double.TryParse(txtAutoMesh.Text, out number);
            m_Model.MassGenerationFrequency = number;
            // Combo index 0 means no reference case; index k picks m_StaticCases[k-1].
            m_Model.ModalRefCase = cbRefCase.SelectedIndex > 0 ? m_StaticCases[cbRefCase.SelectedIndex - 1] : null;
            // Only a warning: with the hot modulus in use and no reference case, the save still
            // completes.
            if (m_Model.ModalAnalysis && !m_Model.ColdModulus && m_Model.ModalRefCase == null)
            {
                MessageBox.Show("No reference case is selected for the modal analysis.");
            }
            m_Model.ConsistentMasses = chkConsistentMasses.IsChecked.Value;

            // The shown set's editor fields are stored only on tab changes, so they are flushed
            // here before validation.
            if (m_CurrentModal >= 0)
            {
                StoreModalSet(m_CurrentModal);
            }
            // Each name must be non-empty and unique; the pairwise comparison is exact and
            // case-sensitive, so Set and set both pass.
            for (int i = 0; i < m_ModalNames.Count; i++)
            {
                string name = m_ModalNames[i];
                if (name == "")
                {
                    MessageBox.Show("Every modal set needs a name.");
                    return false;
                }
                for (int j = i + 1; j < m_ModalNames.Count; j++)
                {
                    if (m_ModalNames[j] == name)
                    {
                        MessageBox.Show("Duplicate modal set name: " + name);
                        return false;
                    }
                }
            }

            // The model's sets are replaced by new objects built from the lists, only after every
            // name passes.
            m_Model.ModalSets.Clear();
            for (int i = 0; i < m_ModalNames.Count; i++)
            {
                ModalSet modalSet = new ModalSet();
                modalSet.Name = m_ModalNames[i];
                modalSet.CutOffFrequency = m_ModalCutoffs[i];
                modalSet.NbMaxModes = m_ModalMaxModes[i];
                // Same index mapping as the model's reference case.
                modalSet.RefCase = m_ModalRefCases[i] > 0 ? m_StaticCases[m_ModalRefCases[i] - 1] : null;
                m_Model.ModalSets.Add(modalSet);
            }
            return true;
        }

        /// <summary>
        /// Closes with a true result only after a successful save; a failed save keeps the dialog
        /// open for correction.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (!SaveOptions())
            {
                return;
            }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Appends a blank set to all four lists and a tab, keeping indices aligned. Selecting the
        /// new tab stores the previous set and loads the blank values; its empty name must be
        /// filled in before saving succeeds.
        /// </summary>
        private void AddModalSet_Click(object sender, RoutedEventArgs e)
        {
            m_ModalNames.Add("");
            m_ModalCutoffs.Add(0d);
            m_ModalMaxModes.Add(0);
            m_ModalRefCases.Add(0);
            tabModal.Items.Add(new TabItem { Header = "" });
            tabModal.SelectedIndex = tabModal.Items.Count - 1;
            bdModal.Visibility = Visibility.Visible;
            txtName2.Focus();
        }

        private void RemoveModalSet_Click(object sender, RoutedEventArgs e)
        {
            if (m_ModalNames.Count == 0)
            {
                return;
            }
            int index = tabModal.SelectedIndex;
            m_ModalNames.RemoveAt(index);
            m_ModalCutoffs.RemoveAt(index);
            m_ModalMaxModes.RemoveAt(index);
            m_ModalRefCases.RemoveAt(index);
            // Reset before the tab is removed so the selection change that follows does not store
            // editor text into a shifted or removed index. Example: removing tab 2 of 3 then
            // selects tab 1 and loads it fresh.
            m_CurrentModal = -1;
            tabModal.Items.RemoveAt(index);
            if (m_ModalNames.Count != 0)
            {
                // The previous tab is selected, or the new first tab when the first was removed.
                tabModal.SelectedIndex = index > 0 ? index - 1 : 0;
            }
            else
            {
                // With no sets left the editor is hidden; the empty tab control reports -1 and the
                // handler stores nothing.
                bdModal.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Saves the editor fields into the set that was shown, then loads the newly selected set;
        /// m_CurrentModal records which index the fields belong to.
        /// </summary>
        private void tabModal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_CurrentModal >= 0)
            {
                StoreModalSet(m_CurrentModal);
            }
            m_CurrentModal = tabModal.SelectedIndex;
            // No selection, as after the last tab is removed, leaves the fields unchanged.
            if (m_CurrentModal == -1)
            {
                return;
            }
            txtName2.Text = m_ModalNames[m_CurrentModal];
            txtCutoff2.Text = m_ModalCutoffs[m_CurrentModal].ToString();
            txtMaxModes2.Text = m_ModalMaxModes[m_CurrentModal].ToString();
            // The reference combo index is stored and restored as-is, with the same blank-first
            // layout as cbRefCase.
            cbRefCase2.SelectedIndex = m_ModalRefCases[m_CurrentModal];
        }

        /// <summary>
        /// Writes the shared editor fields into entry index of the parallel lists; unparseable
        /// numbers become 0.
        /// </summary>
        private void StoreModalSet(int index)
        {
            m_ModalNames[index] = txtName2.Text;
            double cutoff;
            double.TryParse(txtCutoff2.Text, out cutoff);
            m_ModalCutoffs[index] = cutoff;
            int maxModes;
            int.TryParse(txtMaxModes2.Text, out maxModes);
            m_ModalMaxModes[index] = maxModes;
            m_ModalRefCases[index] = cbRefCase2.SelectedIndex;
        }

        /// <summary>
        /// Keeps the selected tab's header in step with the typed name; the list entry itself is
        /// updated only by StoreModalSet.
        /// </summary>
        private void txtName2_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TabItem)tabModal.SelectedItem).Header = txtName2.Text;
        }

        /// <summary>
        /// Rebuilds the edition list for the chosen code; clearing it drops any edition selection,
        /// so an edition must be picked again after each code change.
        /// </summary>
        private void cbCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_Editions.Clear();
            cbEdition.Items.Clear();
            if (cbCode.SelectedIndex == -1)
            {
                return;
            }
            char code = m_Codes[cbCode.SelectedIndex];
            ObdanixModule type = m_StudyModel.Type;
            if (type == ObdanixModule.Piping)
            {
                // def is never null here, as m_Codes holds only codes that have a definition.
                CodeEditionsDef def = PipingCode.Defs.Find(x => x.Code == code);
                foreach (int edition in (m_Solver as IObdanixPipingCodeObserver).GetSupportedPipingCodeEditions(code))
                {
                    string editionName;
                    // Editions the solver supports but the definition does not name are skipped,
                    // keeping m_Editions aligned with cbEdition items.
                    if (!def.Editions.TryGetValue(edition, out editionName))
                    {
                        continue;
                    }
                    m_Editions.Add(edition);
                    cbEdition.Items.Add(editionName);
                }
            }
            else if (type == ObdanixModule.Structure)
            {
                CodeEditionsDef def = StructureCode.Defs.Find(x => x.Code == code);
                foreach (int edition in (m_Solver as IObdanixStructureCodeObserver).GetSupportedStructureCodeEditions(code))
                {
                    string editionName;
                    if (!def.Editions.TryGetValue(edition, out editionName))
                    {
                        continue;
                    }
                    m_Editions.Add(edition);
                    cbEdition.Items.Add(editionName);
                }
            }
        }

        /// <summary>
        /// Same rebuild for anchor editions, aligned with cbAnchorEdition items and filtered by the
        /// solver's structure interface and the anchor definitions.
        /// </summary>
        private void cbAnchorCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_AnchorEditions.Clear();
            cbAnchorEdition.Items.Clear();
            if (cbAnchorCode.SelectedIndex == -1)
            {
                return;
            }
            char anchorCode = m_AnchorCodes[cbAnchorCode.SelectedIndex];
            CodeEditionsDef def = AnchorCode.Defs.Find(x => x.Code == anchorCode);
            foreach (int edition in (m_Solver as IObdanixStructureCodeObserver).GetSupportedAnchorCodeEditions(anchorCode))
            {
                string editionName;
                if (!def.Editions.TryGetValue(edition, out editionName))
                {
                    continue;
                }
                m_AnchorEditions.Add(edition);
                cbAnchorEdition.Items.Add(editionName);
            }
        }
    }
}
