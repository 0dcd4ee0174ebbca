/*
 * Lets the user create, edit and delete load cases of the currently selected category by routing
 * each request through a modal definition dialog and then through the command controller. Every
 * method switches on currentCategory, where each value from 0 to 10 picks one case list of the
 * model, its case type and its dialog; any other value makes the call do nothing. EditLoadcase and
 * DeleteLoadcase act on the entry at index currentCase of that list, and -1 there means nothing is
 * selected. The methods here never write to the case lists themselves: every change is wrapped in
 * an EditLoadcaseCommand, NewLoadcaseCommand or DeleteLoadcaseCommand and handed to
 * commandController.AddCommand.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Load.Properties;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Layers;
using Obdanix.Home.Script;
using Telerik.Windows.Controls;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.Treeview;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Edits a copy rather than the stored case. The dialog changes the clone, so a cancelled
        /// dialog leaves the stored case untouched. On success the command receives the original,
        /// the edited copy and the list that holds them. Spectra, combinations, stress cases and
        /// THF events are copied with DeepClone, and the other categories with ShallowClone.
        /// </summary>
        public void EditLoadcase()
        {
            // Returning before the switch keeps every branch from indexing a list with -1. A
            // non-negative currentCase must still be a valid index in the list of the current
            // category.
            if (currentCase == -1) { return; }
            switch (currentCategory)
            {
                case 0: //Static Load Case
                    // Example: with currentCategory 0 and currentCase 2, the third entry of
                    // StaticCases is the one copied and shown in the dialog.
                    StaticCase loadcase0 = this.model.StaticCases[this.currentCase];
                    StaticCase editcase0 = (StaticCase)loadcase0.ShallowClone();

                    StaticCaseDefinition dialog0 = new StaticCaseDefinition(this.m_Application, this.model, editcase0, _CurrentModule);
                    dialog0.ShowDialog();
                    // Only an explicit false result abandons the edit, and any other DialogResult
                    // lets the command below be queued. The same test guards every branch in this
                    // method and in NewLoadcase.
                    if (dialog0.DialogResult == false) { return; }

                    // The original object and the edited copy are passed separately, so applying
                    // the edit to the stored case is left to the command rather than done here.
                    this.commandController.AddCommand(new EditLoadcaseCommand<StaticCase>(this.model, loadcase0, editcase0, this.model.StaticCases));
                    break;
                case 1:    // Spectrum
                    RSpectrum loadcase1 = this.model.RSpectra[this.currentCase];
                    RSpectrum editcase1 = (RSpectrum)loadcase1.DeepClone();

                    SpectraDefinition dialog1 = new SpectraDefinition(this.m_Application, this.model, editcase1, _SpecController, _CurrentModule);
                    dialog1.ShowDialog();
                    if (dialog1.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<RSpectrum>(this.model, loadcase1, editcase1, this.model.RSpectra));
                    break;
                case 2:    // R.Primary Loads
                    RPrimCase loadcase2 = this.model.RPrimCases[this.currentCase];
                    RPrimCase editcase2 = (RPrimCase)loadcase2.ShallowClone();

                    RPrimaryDefinition dialog2 = new RPrimaryDefinition(this.m_Application, this.model, editcase2, _CurrentModule);
                    dialog2.ShowDialog();
                    if (dialog2.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<RPrimCase>(this.model, loadcase2, editcase2, this.model.RPrimCases));
                    break;
                case 3:    // R.Secondary Loads
                    RSecCase loadcase3 = this.model.RSecCases[this.currentCase];
                    RSecCase editcase3 = (RSecCase)loadcase3.ShallowClone();

                    RSecondaryDefinition dialog3 = new RSecondaryDefinition(this.m_Application, this.model, editcase3, _CurrentModule);
                    dialog3.ShowDialog();
                    if (dialog3.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<RSecCase>(this.model, loadcase3, editcase3, this.model.RSecCases));
                    break;
                case 4:    // TH. Force Loads.
                    THFCase loadcase4 = this.model.THFCases[this.currentCase];
                    THFCase editcase4 = (THFCase)loadcase4.ShallowClone();

                    THForceDefinition dialog4 = new THForceDefinition(this.m_Application, this.model, editcase4, _CurrentModule);
                    dialog4.ShowDialog();
                    if (dialog4.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<THFCase>(this.model, loadcase4, editcase4, this.model.THFCases));

                    break;
                case 5:    // Combinations.
                    CombiCase loadcase5 = this.model.CombiCases[this.currentCase];
                    CombiCase editcase5 = (CombiCase)loadcase5.DeepClone();

                    // For combinations the dialog receives the index of the case being edited,
                    // whereas the stress branch below and both dialog calls in NewLoadcase pass
                    // CombiCases.Count instead.
                    CombinationDefinition dialog5 = new CombinationDefinition(this.m_Application, this.model, editcase5, this.currentCase, _CurrentModule);
                    dialog5.ShowDialog();
                    if (dialog5.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<CombiCase>(this.model, loadcase5, editcase5, this.model.CombiCases));
                    break;
                case 6:    // Stresses.
                    StressCase loadcase6 = this.model.StressCases[this.currentCase];
                    StressCase editcase6 = (StressCase)loadcase6.DeepClone();

                    // Stress cases reuse the combination dialog. The fourth argument is the count
                    // of combination cases, not currentCase, so it does not depend on which stress
                    // case is selected.
                    CombinationDefinition dialog6 = new CombinationDefinition(this.m_Application, this.model, editcase6, this.model.CombiCases.Count, _CurrentModule);
                    dialog6.ShowDialog();
                    if (dialog6.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<StressCase>(this.model, loadcase6, editcase6, this.model.StressCases));
                    break;
                case 7:    // Thermals
                    ThermalCase loadcase7 = this.model.ThermalCases[this.currentCase];
                    ThermalCase editcase7 = (ThermalCase)loadcase7.ShallowClone();

                    // The thermal, load set and external case dialogs take no module argument,
                    // unlike the other categories.
                    ThermalCaseDefinition dialog7 = new ThermalCaseDefinition(this.m_Application, this.model, editcase7);
                    dialog7.ShowDialog();
                    if (dialog7.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<ThermalCase>(this.model, loadcase7, editcase7, this.model.ThermalCases));
                    break;
                case 8:    // LoadSet
                    LoadSet loadcase8 = this.model.LoadSets[this.currentCase];
                    LoadSet editcase8 = (LoadSet)loadcase8.ShallowClone();

                    LoadSetDefinition dialog8 = new LoadSetDefinition(this.m_Application, this.model, editcase8);
                    dialog8.ShowDialog();
                    if (dialog8.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<LoadSet>(this.model, loadcase8, editcase8, this.model.LoadSets));
                    break;
                case 9:    // External Loads
                    ExternalCase loadcase9 = this.model.ExternalCases[this.currentCase];
                    ExternalCase editcase9 = (ExternalCase)loadcase9.ShallowClone();

                    ExternalCaseDefinition dialog9 = new ExternalCaseDefinition(this.m_Application, this.model, editcase9);
                    dialog9.ShowDialog();
                    if (dialog9.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<ExternalCase>(this.model, loadcase9, editcase9, this.model.ExternalCases));
                    break;
                case 10:    // THF Events.
                    THFEvent loadcase10 = this.model.THFEvents[this.currentCase];
                    THFEvent editcase10 = (THFEvent)loadcase10.DeepClone();

                    THFEventDefinition dialog10 = new THFEventDefinition(this.m_Application, this.model, editcase10, _CurrentModule);
                    dialog10.ShowDialog();
                    if (dialog10.DialogResult == false) { return; }

                    this.commandController.AddCommand(new EditLoadcaseCommand<THFEvent>(this.model, loadcase10, editcase10, this.model.THFEvents));
                    break;
            }
        }

        /// <summary>
        /// Builds a fresh case with starting values, lets the user fill it in through the dialog,
        /// and queues a NewLoadcaseCommand that carries aPosition unchanged. The default of -1 is
        /// passed through as is, and its meaning is up to the command. No selection is needed. The
        /// dialog works on the new object directly because it is not yet in any list, and a cancel
        /// simply drops the object.
        /// </summary>
        public void NewLoadcase(int aPosition = -1)
        {
            switch (currentCategory)
            {
                case 0:    // Static Load Case
                    // The numbered case types created in this method all receive -1 as their first
                    // constructor argument. Category, Weight and Equation are then set from the
                    // module, so a new static case starts with one of two default profiles.
                    StaticCase staticCase = new StaticCase(-1, 0, "", ' ');
                    // Example: under InterPT_LTM the new case starts as LTMLive with Operating
                    // weight and equation '2'. In any other module it starts as UserDefined with
                    // no weight and equation '1'.
                    if (_CurrentModule == ObdanixModule.InterPT_LTM)
                        staticCase.Category = LoadCategory.LTMLive;
                    else
                        staticCase.Category = LoadCategory.UserDefined;

                    // This repeats the module test above. Both tests must be kept in step if
                    // another module gets its own static defaults.
                    if (_CurrentModule == ObdanixModule.InterPT_LTM)
                    {
                        staticCase.Weight = WeightOption.Operating;
                        staticCase.Equation = '2';
                    }
                    else
                    {
                        staticCase.Weight = WeightOption.None;
                        staticCase.Equation = '1';
                    }

                    StaticCaseDefinition dialog0 = new StaticCaseDefinition(this.m_Application, this.model, staticCase, _CurrentModule);
                    dialog0.ShowDialog();
                    if (dialog0.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<StaticCase>(this.model, staticCase, this.model.StaticCases, aPosition));
                    break;
                case 1:    // Spectrum
                    RSpectrum spectraCase = new RSpectrum(-1);
                    SpectraDefinition dialog1 = new SpectraDefinition(this.m_Application, this.model, spectraCase, _SpecController, _CurrentModule);
                    dialog1.ShowDialog();
                    if (dialog1.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<RSpectrum>(this.model, spectraCase, this.model.RSpectra, aPosition));
                    break;
                case 2:    // R.Primary Loads.
                    // New primary response cases start with SRSS modal combination, absolute level
                    // combination without phase and absolute spatial combination, applied in
                    // level-spatial-modal order. They have no rigid correction and FX, FY and FZ
                    // of 1.0. The dialog can change all of these before anything is queued.
                    RPrimCase readResponseCase = new RPrimCase(-1, 0, "", '1'){
                        ModalCombination = ModalCombination.SRSS,
                        LevelCombination = LevelCombination.AbsoluteWithoutPhase,
                        SpatialCombination = SpatialCombination.Absolute,
                        CombinationOrder = CombinationOrder.LevelSpatialModal,
                        RigidCorrection = RigidCorrection.None,
                    FX = 1.0, FY = 1.0, FZ = 1.0};

                    RPrimaryDefinition dialog2 = new RPrimaryDefinition(this.m_Application, this.model, readResponseCase, _CurrentModule);
                    dialog2.ShowDialog();
                    if (dialog2.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<RPrimCase>(this.model, readResponseCase, this.model.RPrimCases, aPosition));
                    break;
                case 3:    // R.Secondary Loads.
                    // New secondary response cases start with absolute secondary combination,
                    // IsSecondary set to true, and FX, FY and FZ of 1.0.
                    RSecCase readResponseCase3 = new RSecCase(-1, 0, "", '1'){
                        SecondaryCombination = SecondaryCombination.Absolute,
                    IsSecondary = true, FX = 1.0, FY = 1.0, FZ = 1.0};

                    RSecondaryDefinition dialog3 = new RSecondaryDefinition(this.m_Application, this.model, readResponseCase3, _CurrentModule);
                    dialog3.ShowDialog();
                    if (dialog3.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<RSecCase>(this.model, readResponseCase3, this.model.RSecCases, aPosition));
                    break;
                case 4:    // TH Force Loads.
                    // New time-history force cases start with RigidCorrection enabled, while the
                    // other constructor values match the response cases above.
                    THFCase thfCase4 = new THFCase(-1, 0, "", '1'){ RigidCorrection = true};

                    THForceDefinition dialog4 = new THForceDefinition(this.m_Application, this.model, thfCase4, _CurrentModule);
                    dialog4.ShowDialog();
                    if (dialog4.DialogResult == false) { return; }
                    this.commandController.AddCommand(new NewLoadcaseCommand<THFCase>(this.model, thfCase4, this.model.THFCases, aPosition));
                    break;
                case 5:    // Combinations.
                    CombiCase CombiCase = new CombiCase(-1, 0, "", '1');

                    // CombiCases.Count is read before the new combination is queued, so it equals
                    // the number of existing combinations. For example, with three combinations
                    // the dialog receives 3.
                    CombinationDefinition dialog5 = new CombinationDefinition(this.m_Application, this.model, CombiCase, this.model.CombiCases.Count, _CurrentModule);
                    dialog5.ShowDialog();
                    if (dialog5.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<CombiCase>(this.model, CombiCase, this.model.CombiCases, aPosition));
                    // Only combinations trigger UpdatemaxCombiCase, and only after the command has
                    // been handed to the controller. A cancelled dialog returns before reaching
                    // this call.
                    UpdatemaxCombiCase();
                    break;
                case 6:    // Stresses.
                    StressCase stressCase6 = new StressCase(-1, 0, "", '1');

                    // New stress cases reuse the combination dialog and pass the same combination
                    // count that new combinations pass.
                    CombinationDefinition dialog6 = new CombinationDefinition(this.m_Application, this.model, stressCase6, this.model.CombiCases.Count, _CurrentModule);
                    dialog6.ShowDialog();
                    if (dialog6.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<StressCase>(this.model, stressCase6, this.model.StressCases, aPosition));
                    break;
                case 7:
                    ThermalCase thermalCase = new ThermalCase(-1, 0, "");

                    ThermalCaseDefinition dialog7 = new ThermalCaseDefinition(this.m_Application, this.model, thermalCase);
                    dialog7.ShowDialog();
                    if (dialog7.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<ThermalCase>(this.model, thermalCase, this.model.ThermalCases, aPosition));
                    break;
                case 8:    // LDX
                    // Load sets, external cases and THF events use parameterless constructors, so
                    // their starting values come entirely from those types.
                    LoadSet loadset = new LoadSet();

                    LoadSetDefinition dialog8 = new LoadSetDefinition(this.m_Application, this.model, loadset);
                    dialog8.ShowDialog();
                    if (dialog8.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<LoadSet>(this.model, loadset, this.model.LoadSets, aPosition));
                    break;
                case 9:    // External Loads.
                    ExternalCase externalCase = new ExternalCase();
                    ExternalCaseDefinition dialog9 = new ExternalCaseDefinition(this.m_Application, this.model, externalCase);
                    dialog9.ShowDialog();
                    if (dialog9.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<ExternalCase>(this.model, externalCase, this.model.ExternalCases, aPosition));
                    break;
                case 10:    //THF EVENT
                    THFEvent thfEvent = new THFEvent();

                    THFEventDefinition dialog10 = new THFEventDefinition(this.m_Application, this.model, thfEvent, _CurrentModule);

                    dialog10.ShowDialog();
                    if (dialog10.DialogResult == false) { return; }

                    this.commandController.AddCommand(new NewLoadcaseCommand<THFEvent>(this.model, thfEvent, this.model.THFEvents, aPosition));
                    break;
            }
            
        }

        /// <summary>
        /// Queues a DeleteLoadcaseCommand for the selected case of the current category without
        /// showing a dialog or asking for confirmation. The command receives the case object
        /// together with the list that holds it.
        /// </summary>
        public void DeleteLoadcase()
        {
            switch (currentCategory)
            {
                case 0: //Static Case
                    // Each branch checks the selection itself, so a currentCategory outside 0 to
                    // 10 ends the call without reading currentCase.
                    if (currentCase == -1) { return; }
                    // The case is looked up at this point, so the command holds a reference to the
                    // object selected now rather than an index that could shift later.
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<StaticCase>(this.model, this.model.StaticCases[this.currentCase], this.model.StaticCases));
                    break;
                case 1:     //R.Spectra
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<RSpectrum>(this.model, this.model.RSpectra[this.currentCase], this.model.RSpectra));
                    break;
                case 2: // R. Primary 
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<RPrimCase>(this.model, this.model.RPrimCases[this.currentCase], this.model.RPrimCases));
                    break;
                case 3:
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<RSecCase>(this.model, this.model.RSecCases[this.currentCase], this.model.RSecCases));
                    break;
                case 4: //TH Force
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<THFCase>(this.model, this.model.THFCases[this.currentCase], this.model.THFCases));
                    break;
                case 5: //Combination
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<CombiCase>(this.model, this.model.CombiCases[this.currentCase], this.model.CombiCases));
                    break;
                case 6: //Stress
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<StressCase>(this.model, this.model.StressCases[this.currentCase], this.model.StressCases));
                    break;
                case 7: //Thermal
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<ThermalCase>(this.model, this.model.ThermalCases[this.currentCase], this.model.ThermalCases));
                    break;
                case 8: //LDX
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<LoadSet>(this.model, this.model.LoadSets[this.currentCase], this.model.LoadSets));
                    break;
                case 9: //External
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<ExternalCase>(this.model, this.model.ExternalCases[this.currentCase], this.model.ExternalCases));
                    break;
                case 10: //THF EVENT.
                    if (currentCase == -1) { return; }
                    this.commandController.AddCommand(new DeleteLoadcaseCommand<THFEvent>(this.model, this.model.THFEvents[this.currentCase], this.model.THFEvents));
                    break;
            }
        }
    }
}
