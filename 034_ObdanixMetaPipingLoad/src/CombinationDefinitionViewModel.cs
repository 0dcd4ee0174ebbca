/*
 * A view model that fills a CombinationDefinition dialog from one load case and writes the edited
 * values back to it after validating them. SetCombination copies a StressCase or CombiCase into
 * the dialog's controls and into the components grid collection. SetFilter rebuilds the list of
 * selectable cases from the model. Save parses every control, rejects bad input with a message box
 * and updates the same case object that SetCombination stored. Save calls SetFilter(0) itself,
 * because it checks component case numbers against the full case list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;

namespace Obdanix.MetaPiping.Load
{
    public class CombinationDefinitionViewModel
    {
        /// <summary>
        /// combiCaseCount limits how many entries of model.CombiCases SetFilter lists as selectable
        /// combinations.
        /// </summary>
        public CombinationDefinitionViewModel(CombinationDefinition aView, Model aModel, int aCombiCaseCount)
        {
            view = aView;
            model = aModel;
            combiCaseCount = aCombiCaseCount;
            equations = new List<string>();
            options = new List<string>();
            refCases = new List<StaticCase>();
            components = new ObservableCollection<CombiComponent>();
            cases = new ObservableCollection<CaseItem>();
        }

        private CombinationDefinition view;
        private Model model;
        private int combiCaseCount;
        /// <summary>
        /// This is the case SetCombination loaded; Save writes back into this same object. Save
        /// must not run before SetCombination has set it.
        /// </summary>
        private LoadCase currentCase;
        /// <summary>
        /// Each equation entry is matched only by its first character, both when loading and when
        /// saving.
        /// </summary>
        private List<string> equations;
        private List<string> options;
        /// <summary>
        /// Each reference case sits at cbRefCases position index + 1, because position 0 stands for
        /// no reference case.
        /// </summary>
        private List<StaticCase> refCases;
        /// <summary>
        /// Rows of the component grid, all kept as strings. An empty CaseNumber means the row is
        /// ignored, and an empty Multiplier means 1.0.
        /// </summary>
        private ObservableCollection<CombiComponent> components;
        /// <summary>
        /// The cases the user may pick from. Save also uses it to check that each entered case
        /// number exists.
        /// </summary>
        private ObservableCollection<CaseItem> cases;

        /// <summary>
        /// One editable grid row. Its text fields are parsed only in Save.
        /// </summary>
        private class CombiComponent
        {
            public string Index { get; set; }
            public string CaseNumber { get; set; }
            public string Multiplier { get; set; }
        }

        private class CaseItem
        {
            public int CaseNumber { get; set; }
            public string Type { get; set; }
            public string Title { get; set; }
        }

        /// <summary>
        /// Copies one case into the dialog. A StressCase gets exactly three fixed component slots
        /// and a hidden cycles, analysis and dynamic section. A CombiCase gets one row per
        /// component and, under Spec3D, those extra fields. Rows are appended to components, which
        /// this method does not clear. Nothing happens if DefineInterpreter returns false or combi
        /// is null.
        /// </summary>
        public void SetCombination(LoadCase combi)
        {
            if (!StateIdentifierWorker.DefineInterpreter(12)) return;
            if (combi == null) return;
            currentCase = combi;
            view.txtCaseNumber.Text = combi.Number.ToString();
            view.txtTitle.Text = combi.Title;
            // IndexOf gives -1 when the reference case is not in refCases, so the +1 selects
            // position 0 ("none"). Save reverses this by subtracting 1.
            view.cbRefCases.SelectedIndex = refCases.IndexOf(combi.RefCase) + 1;
            view.cbLevel.Text = combi.Level.ToString();
            // Finds the equation entry whose first character equals the stored equation character.
            // When none matches, the raw character is shown as the combo text instead.
            int equationIndex = equations.FindIndex(eq => eq[0] == combi.Equation);
            if (equationIndex != -1)
            {
                view.cbEquations.SelectedIndex = equationIndex;
            }
            else
            {
                view.cbEquations.Text = combi.Equation.ToString();
            }
            view.cbEquations.SelectedIndex = equations.FindIndex(eq => eq[0] == combi.Equation);
            // The Method enum value is used directly as the combo index, and Save casts the index
            // back the same way.
            view.cbMethod.SelectedIndex = (combi is CombiCase) ? (int)((CombiCase)combi).Method : (int)((StressCase)combi).Method;

            if (combi is StressCase stressCase)
            {
                // A stress case always has exactly three slots, so the grid may not add rows. Save
                // reads components[0] to [2] on that assumption.
                view.dgCombiComponent.CanUserAddRows = false;
                view.txtAllowMult.Text = (stressCase.FS == 0.0) ? "" : stressCase.FS.ToString();
                // Slot labels come from HiddenString. An empty slot shows a blank case number and
                // multiplier. A multiplier of 1.0 is also shown blank, and Save reads a blank back
                // as 1.0.
                for (int i = 0; i < 3; i++)
                {
                    components.Add(new CombiComponent
                    {
                        Index = StateIdentifierWorker.HiddenString((i == 0) ? 20 : ((i == 1) ? 16 : 12)),
                        CaseNumber = (stressCase.Cases[i] == null) ? "" : stressCase.Cases[i].Number.ToString(),
                        Multiplier = (stressCase.Cases[i] == null || stressCase.Multipliers[i] == 1.0) ? "" : stressCase.Multipliers[i].ToString()
                    });
                }
                view.CyclesNumber.Visibility = Visibility.Hidden;
                view.AnalysisType.Visibility = Visibility.Hidden;
                view.DynamicFlag.Visibility = Visibility.Hidden;
                view.CyclesText.Visibility = Visibility.Hidden;
                view.AnalysisText.Visibility = Visibility.Hidden;
                view.DynamicText.Visibility = Visibility.Hidden;
                view.DurationTextBox.Text = stressCase.Duration.ToString();
            }
            else
            {
                // combi is treated as a CombiCase here, so the case must be one of the two types
                // handled.
                CombiCase combiCase = combi as CombiCase;
                view.lbAllowMult.Visibility = Visibility.Collapsed;
                view.txtAllowMult.Visibility = Visibility.Collapsed;
                // Components are numbered from 1 in list order, for example the third component
                // gets Index "3".
                for (int i = 0; i < combiCase.Cases.Count; i++)
                {
                    components.Add(new CombiComponent
                    {
                        Index = (i + 1).ToString(),
                        CaseNumber = combiCase.Cases[i].Number.ToString(),
                        Multiplier = (combiCase.Multipliers[i] == 1.0) ? "" : combiCase.Multipliers[i].ToString()
                    });
                }
                // The cycles, analysis type, dynamic flag and duration fields are shown and filled
                // only for Spec3D. A flag of 0 is shown blank, and Save reads a blank back as 0.
                if (view.currentModule == ObdanixModule.Spec3D)
                {
                    view.CyclesNumber.Visibility = Visibility.Visible;
                    view.AnalysisType.Visibility = Visibility.Visible;
                    view.DynamicFlag.Visibility = Visibility.Visible;
                    view.DurationTextBox.Visibility = Visibility.Visible;
                    view.CyclesText.Visibility = Visibility.Visible;
                    view.AnalysisText.Visibility = Visibility.Visible;
                    view.DynamicText.Visibility = Visibility.Visible;
                    view.DurationText.Visibility = Visibility.Visible;
                    view.CyclesNumber.Text = combiCase.NbCycles.ToString();
                    view.AnalysisType.Text = combiCase.TY.ToString();
                    view.DynamicFlag.Text = (combiCase.Flag == 0) ? "" : combiCase.Flag.ToString();
                    view.DurationTextBox.Text = combiCase.Duration.ToString();
                }
                view.chkFastener.IsChecked = combiCase.CheckFasteners;
            }
            view.cbFilter.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds cases from the model for one filter value. 0 lists every category, 1 static
        /// cases, 2 RPrim, RSec and THF cases, 3 combinations and 4 external cases. Any other value
        /// above 4 leaves the list empty. Nothing changes if DefineInterpreter returns false.
        /// </summary>
        public void SetFilter(int filter)
        {
            if (!StateIdentifierWorker.DefineInterpreter(16)) return;
            cases.Clear();
            // This branch also takes negative filter values, because it tests filter <= 1 rather
            // than equality.
            if (filter <= 1)
            {
                // Static cases in the Fastener category are never offered.
                foreach (StaticCase staticCase in model.StaticCases.Where(sc => sc.Category != LoadCategory.Fastener))
                {
                    cases.Add(new CaseItem
                    {
                        CaseNumber = staticCase.Number,
                        Type = StateIdentifierWorker.HiddenString(24),
                        Title = staticCase.Title
                    });
                }
            }
            if (filter == 0 || filter == 2)
            {
                foreach (RPrimCase rPrimCase in model.RPrimCases)
                {
                    cases.Add(new CaseItem
                    {
                        CaseNumber = rPrimCase.Number,
                        Type = StateIdentifierWorker.HiddenString(28),
                        Title = rPrimCase.Title
                    });
                }
                foreach (RSecCase rSecCase in model.RSecCases)
                {
                    cases.Add(new CaseItem
                    {
                        CaseNumber = rSecCase.Number,
                        Type = StateIdentifierWorker.HiddenString(32),
                        Title = rSecCase.Title
                    });
                }
                foreach (THFCase thfCase in model.THFCases)
                {
                    cases.Add(new CaseItem
                    {
                        CaseNumber = thfCase.Number,
                        Type = StateIdentifierWorker.HiddenString(36),
                        Title = thfCase.Title
                    });
                }
            }
            if (filter == 0 || filter == 3)
            {
                // Only the first combiCaseCount combinations are listed. With a count of 2, only
                // CombiCases[0] and [1] appear, whatever the model holds.
                for (int i = 0; i < combiCaseCount; i++)
                {
                    CombiCase combiCase = model.CombiCases[i];
                    cases.Add(new CaseItem
                    {
                        CaseNumber = combiCase.Number,
                        Type = StateIdentifierWorker.HiddenString(40),
                        Title = combiCase.Title
                    });
                }
            }
            if (filter == 0 || filter == 4)
            {
                foreach (ExternalCase externalCase in model.ExternalCases)
                {
                    cases.Add(new CaseItem
                    {
                        CaseNumber = externalCase.Number,
                        Type = StateIdentifierWorker.HiddenString(44),
                        Title = externalCase.Title
                    });
                }
            }
        }

        /// <summary>
        /// Supplies the row the grid adds when the user starts a new line. Its Index continues the
        /// numbering, so with 3 rows it gets "4". Its blank case number makes Save skip it unless
        /// it is filled in.
        /// </summary>
        public void AddNewItem(AddingNewItemEventArgs e)
        {
            e.NewItem = new CombiComponent
            {
                Index = (components.Count + 1).ToString(),
                CaseNumber = "",
                Multiplier = ""
            };
        }

        /// <summary>
        /// Validates and writes the dialog into currentCase, showing a message and returning false
        /// on the first error. Fields written before the failing check, such as number, title,
        /// reference case and equation, stay changed. For a CombiCase the component lists may
        /// already be cleared or partly rebuilt.
        /// </summary>
        public bool Save()
        {
            int number = 0;
            // The number must parse and be positive. It may equal the case's own number, but no
            // other case may already use it.
            if (!int.TryParse(view.txtCaseNumber.Text, out number) || number <= 0
                || (number != currentCase.Number && model.IsCaseNumberUsed(number)))
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(48));
                return false;
            }
            currentCase.Number = number;
            currentCase.Title = view.txtTitle.Text;
            // Position 0 means no reference case, and position k maps to refCases[k - 1].
            currentCase.RefCase = (view.cbRefCases.SelectedIndex > 0) ? refCases[view.cbRefCases.SelectedIndex - 1] : null;
            // Only the first character of the chosen level is kept. With no selection the level
            // becomes a space.
            currentCase.Level = (view.cbLevel.SelectedIndex != -1) ? view.cbLevel.Text[0] : ' ';
            // Only the first character of the equation text is stored, matching the eq[0] lookup
            // in SetCombination; an unlisted equation keeps its text, and an empty combo falls
            // back to '1'.
            currentCase.Equation = (view.cbEquations.SelectedIndex != -1 || !string.IsNullOrEmpty(view.cbEquations.Text)) ? view.cbEquations.Text[0] : '1';
            // With no method selected, the method defaults to 0.
            int method = view.cbMethod.SelectedIndex;
            if (method == -1)
            {
                method = 0;
            }
            // This only warns and does not stop saving. It covers Spec3D cases with an equation
            // other than '1' and no reference case.
            if (view.currentModule == ObdanixModule.Spec3D && currentCase.Equation != '1' && currentCase.RefCase == null)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(52));
            }
            // Rebuilds cases with every category, so the existence checks below do not depend on
            // the filter the user had chosen.
            SetFilter(0);

            if (currentCase is StressCase stressCase)
            {
                stressCase.Method = (CombinationMethod)method;
                double allowMult = 0.0;
                // A blank allowable multiplier stores 0.0, and Load shows 0.0 as blank. Negative
                // or unparsable text is rejected.
                if (!string.IsNullOrEmpty(view.txtAllowMult.Text)
                    && (!double.TryParse(view.txtAllowMult.Text, out allowMult) || allowMult < 0.0))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(56));
                    return false;
                }
                stressCase.FS = allowMult;

                // Each of the three fixed slots is written in place. A blank case number clears
                // its slot to null.
                for (int i = 0; i < 3; i++)
                {
                    if (components[i].CaseNumber == "")
                    {
                        stressCase.Cases[i] = null;
                        continue;
                    }
                    // Text that does not parse leaves number at 0. It then fails the lookup below
                    // unless some listed case has number 0.
                    int.TryParse(components[i].CaseNumber, out number);
                    if (number == stressCase.Number)
                    {
                        MessageBox.Show(StateIdentifierWorker.HiddenString(60));
                        return false;
                    }
                    // A case referring to itself is rejected above. Here, a number not in the full
                    // case list is rejected and reported in the formatted message.
                    if (cases.FirstOrDefault(c => c.CaseNumber == number) == null)
                    {
                        MessageBox.Show(string.Format(StateIdentifierWorker.HiddenString(64), number));
                        return false;
                    }
                    stressCase.Cases[i] = model.FindLoadCase(number);
                    // A blank multiplier means 1.0. Zero or unparsable text is rejected, but
                    // negative values are accepted.
                    double multiplier = 1.0;
                    if (!string.IsNullOrEmpty(components[i].Multiplier)
                        && (!double.TryParse(components[i].Multiplier, out multiplier) || multiplier == 0.0))
                    {
                        MessageBox.Show(StateIdentifierWorker.HiddenString(68) + components[i].CaseNumber);
                        return false;
                    }
                    stressCase.Multipliers[i] = multiplier;
                }

                // A blank duration stores 0.0, and negative values are rejected.
                double duration = 0.0;
                if (!string.IsNullOrEmpty(view.DurationTextBox.Text)
                    && (!double.TryParse(view.DurationTextBox.Text, out duration) || duration < 0.0))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(72));
                    return false;
                }
                stressCase.Duration = duration;
                return true;
            }
            else
            {
                CombiCase combiCase = currentCase as CombiCase;
                combiCase.Method = (CombinationMethod)method;
                // The component lists are rebuilt from the grid in row order, skipping blank rows.
                // For example, rows for cases 5, blank and 7 give Cases [5, 7].
                combiCase.Cases.Clear();
                combiCase.Multipliers.Clear();
                foreach (CombiComponent component in components)
                {
                    if (component.CaseNumber == "") continue;
                    int.TryParse(component.CaseNumber, out number);
                    if (number == combiCase.Number)
                    {
                        MessageBox.Show(StateIdentifierWorker.HiddenString(60));
                        return false;
                    }
                    if (cases.FirstOrDefault(c => c.CaseNumber == number) == null)
                    {
                        MessageBox.Show(string.Format(StateIdentifierWorker.HiddenString(64), number));
                        return false;
                    }
                    LoadCase loadCase = model.FindLoadCase(number);
                    // External cases may be combined only when the method is 0.
                    if (loadCase is ExternalCase && combiCase.Method != 0)
                    {
                        MessageBox.Show(string.Format(StateIdentifierWorker.HiddenString(76), number));
                        return false;
                    }
                    double multiplier = 1.0;
                    if (!string.IsNullOrEmpty(component.Multiplier)
                        && (!double.TryParse(component.Multiplier, out multiplier) || multiplier == 0.0))
                    {
                        MessageBox.Show(StateIdentifierWorker.HiddenString(68) + component.CaseNumber);
                        return false;
                    }
                    combiCase.Cases.Add(loadCase);
                    combiCase.Multipliers.Add(multiplier);
                }

                // A blank cycles field stores 0, and negative values are rejected.
                number = 0;
                if (!string.IsNullOrEmpty(view.CyclesNumber.Text)
                    && (!int.TryParse(view.CyclesNumber.Text, out number) || number < 0))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(80));
                    return false;
                }
                combiCase.NbCycles = number;

                number = 0;
                // The analysis type and dynamic flag must each be a single digit from 0 to 9, and
                // a blank stores 0.
                if (!string.IsNullOrEmpty(view.AnalysisType.Text)
                    && (!int.TryParse(view.AnalysisType.Text, out number) || number < 0 || number > 9))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(84));
                    return false;
                }
                combiCase.TY = number;

                number = 0;
                if (!string.IsNullOrEmpty(view.DynamicFlag.Text)
                    && (!int.TryParse(view.DynamicFlag.Text, out number) || number < 0 || number > 9))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(88));
                    return false;
                }
                combiCase.Flag = number;
                // IsChecked is read through Value, so the checkbox must not be in the
                // indeterminate (null) state.
                combiCase.CheckFasteners = view.chkFastener.IsChecked.Value;

                // The duration follows the same rule as for stress cases: blank means 0.0, and
                // negative is rejected.
                double duration = 0.0;
                if (!string.IsNullOrEmpty(view.DurationTextBox.Text)
                    && (!double.TryParse(view.DurationTextBox.Text, out duration) || duration < 0.0))
                {
                    MessageBox.Show(StateIdentifierWorker.HiddenString(72));
                    return false;
                }
                combiCase.Duration = duration;
                return true;
            }
        }
    }
}
