/*
 * Keeps the specification state for a piping model and ties it to a ribbon page with a
 * specification combo and a pipe combo. SetModel loads the libraries once and, on the first model
 * only, picks the starting specification and fills the specification combo. Choosing a pipe in the
 * ribbon copies its material, joint, weld and, when a piping library is current, its pipe, bend
 * and reducer data into currentPipingValues, converting lengths to MKS, and then notifies the
 * observer plugins. Callers can also fill and read their own combo boxes through the selection
 * libraries, and can select the spec pipe that matches a piping element.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Windows.Controls;

using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecController
    {
        #region Private variables

        /// <summary>
        /// Host application whose plugin registry is asked for specification observers, so it must
        /// be set before a pipe selection reaches the observer loop.
        /// </summary>
        private IObdanixApplication m_Application;

        /// <summary>
        /// Model whose unit system converts lengths to MKS; the pipe combo handler does nothing
        /// while it is null.
        /// </summary>
        public Model model;

        public SpecificationLibraryModel outofspecSpecification;

        public PipingLibraryModel outofspecPipingLibrary;

        public MaterialLibraryModel outofspecMaterialLibrary;

        public BeamSectionLibraryModel outofspecBeamSectionLibrary;

        /// <summary>
        /// Name of the specification in use; SetModel sets it once, to the model's first
        /// specification or to the default name when the model lists none.
        /// </summary>
        public string currentSpecificationName;

        /// <summary>
        /// The current libraries feed the ribbon's pipe combo handler and the
        /// InitializeComboboxWithCurrentPiping overload that matches by dimensions.
        /// </summary>
        public SpecificationLibraryModel currentSpecification;

        public PipingLibraryModel currentPipingLibrary;

        public MaterialLibraryModel currentMaterialLibrary;

        /// <summary>
        /// The selection libraries serve Combobox_SelectionChanged and the overload that matches a
        /// piping element to its spec pipe, and they are kept apart from the current ones.
        /// </summary>
        public string selectionSpecificationName;

        public SpecificationLibraryModel selectionSpecification;

        public PipingLibraryModel selectionPipingLibrary;

        public MaterialLibraryModel selectionMaterialLibrary;

        /// <summary>
        /// SetModel calls InitializeSpecificationLibraries only while this list is empty, so later
        /// models reuse what was loaded.
        /// </summary>
        private List<SpecificationLibraries> m_SpecificationLibrary;

        /// <summary>
        /// Filled by the pipe combo handler; SpecPipe, SectionName and MKS_BendRadius are written
        /// only when their lookups succeed, so they can keep values from an earlier pipe.
        /// </summary>
        public CurrentPipingValues currentPipingValues = new CurrentPipingValues();

        public CommandController commandController;

        public string currentWorkingDirectory;

        private SpecificationRibbonPage m_RibbonPage;

        private const int m_SpecificationItemIdBase = 9000;

        private const int m_SpecificationItemIdsPerSpecification = 100;

        /// <summary>
        /// Stays true until the first SetModel finishes, so the starting specification and the spec
        /// combo are set up only once.
        /// </summary>
        private bool m_FirstModelLoad = true;

        /// <summary>
        /// Name used when the model lists no specifications.
        /// </summary>
        private string m_DefaultSpecificationName;

        private SpecificationPreferences m_Preferences;

        #endregion

        #region Constructor

        public SpecController()
        {
            m_SpecificationLibrary = new List<SpecificationLibraries>();
            m_DefaultSpecificationName = "Out of specification";
            // The preferences get a reference back to this controller.
            m_Preferences = new SpecificationPreferences(this);
        }

        /// <summary>
        /// The ribbon page of the current specification and pipe, made on first use (on the UI thread).
        /// </summary>
        private SpecificationRibbonPage RibbonPage
        {
            get
            {
                if (m_RibbonPage == null)
                {
                    m_RibbonPage = new SpecificationRibbonPage();
                    // Handlers are attached only when the page is made, so reading the property
                    // again does not subscribe twice.
                    m_RibbonPage.CurrentSpecCombo.SelectionChanged += CurrentSpecCombo_SelectionChanged;
                    m_RibbonPage.CurrentPipeCombo.SelectionChanged += CurrentPipeCombo_SelectionChanged;
                }
                return m_RibbonPage;
            }
        }

        #endregion

        #region SetApplication

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        #endregion

        #region SetModel

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetModel(Model aModel)
        {
            // The model is replaced on every call, but only the first call picks the specification
            // and fills the spec combo.
            model = aModel;

            if (m_SpecificationLibrary.Count == 0)
                InitializeSpecificationLibraries();

            if (!m_FirstModelLoad)
                return;

            // Example: a model listing two specifications starts on the first; an empty list falls
            // back to the default name.
            if (model.Specifications.Count > 0)
                currentSpecificationName = model.Specifications[0];
            else
                currentSpecificationName = m_DefaultSpecificationName;

            InitializeSpecificationCombobox();

            m_FirstModelLoad = false;
        }

        #endregion

        #region UpdateSelectionValues

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PipeSectionCombobox_InitializeCombobox(ComboBox aSectionComboBox, SpecificationLibraryModel aSpecification)
        {
            // Items are rebuilt from scratch, and a null specification leaves the box empty.
            aSectionComboBox.Items.Clear();

            if (aSpecification != null)
            {
                foreach (var pipe in aSpecification.Pipes)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    // The label is ID and description, or, when the description is empty, ID with
                    // DN and PN joined by " X ", e.g. ID P1, DN 100, PN 40 shows "P1 - 100 X 40".
                    item.Content = ((pipe.Description != "") ? pipe.ID + " - " + pipe.Description : pipe.ID + " - " + pipe.DN + " X " + pipe.PN);
                    // The tag carries the spec pipe so handlers can read it back from the selected
                    // item.
                    item.Tag = pipe;
                    aSectionComboBox.Items.Add(item);
                }

            }

            // The first pipe is selected only when nothing is selected, which raises the box's
            // SelectionChanged.
            if (aSectionComboBox.Items.Count > 0 && aSectionComboBox.SelectedItem == null)
            {
                aSectionComboBox.SelectedIndex = 0;
            }
        }

        private void CurrentPipeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
                {
                    // Clearing the items also raises this event with no selection, so the handler
                    // stops there.
                    if (RibbonPage.CurrentPipeCombo.SelectedItem == null)
                        return;

                    if (model == null)
                        return;

                    SpecificationPipe aSelectedPipe = (SpecificationPipe)((ComboBoxItem)RibbonPage.CurrentPipeCombo.SelectedItem).Tag;

                    // A null material leaves MaterialName empty and blanks the ribbon's material
                    // text further down.
                    currentPipingValues.SpecMaterial = GetMaterialWithSpecPipe(aSelectedPipe, false);
                    if (currentPipingValues.SpecMaterial != null)
                        currentPipingValues.MaterialName = currentPipingValues.SpecMaterial.Denomination;
                    else
                        currentPipingValues.MaterialName = "";

                    currentPipingValues.NodeJointType = GetJointTypeWithSpecPipe(aSelectedPipe);

                    // Lengths taken from the spec pipe are converted to MKS before they are
                    // stored, and TMax is always set from zero.
                    currentPipingValues.MKS_NodeMismatch = model.Units.ConvertToMKS(UNIT.Length, GetNodeMismatchWithSpecPipe(aSelectedPipe));
                    currentPipingValues.MKS_NodeFilletLength = model.Units.ConvertToMKS(UNIT.Length, GetNodeFilletLengthWithSpecPipe(aSelectedPipe));
                    currentPipingValues.MKS_NodeTMax = model.Units.ConvertToMKS(UNIT.Length, 0);

                    currentPipingValues.LongWeldType = aSelectedPipe.LongWeldType;
                    currentPipingValues.MKS_LongWeldMismatch = model.Units.ConvertToMKS(UNIT.Length, aSelectedPipe.LongWeldMismatch);

                    if (currentPipingValues.SpecMaterial != null)
                        RibbonPage.MaterialName.Text = currentPipingValues.SpecMaterial.Denomination + " - " + currentPipingValues.SpecMaterial.Description;
                    else
                        RibbonPage.MaterialName.Text = "";

                    currentPipingValues.SpecSection = aSelectedPipe;

                    // The pipe, bend and reducer lookups run only when a current piping library
                    // exists.
                    if (currentPipingLibrary != null)
                    {
                        // The pipe group is found by the spec pipe's DN, and the pipe model inside
                        // it by its PN.
                        PipeGroupModel aPipeGroup = GetPipeGroupByName(aSelectedPipe.DN, false);
                        if (aPipeGroup != null)
                        {
                            PipeModel aPipeModel = aPipeGroup.GetPipeModelByName(aSelectedPipe.PN);
                            if (aPipeModel != null)
                            {
                                currentPipingValues.SpecPipe = aPipeModel;
                                model.Units.ConvertToMKS(UNIT.Length, aPipeModel.OutsideDiameter);
                                model.Units.ConvertToMKS(UNIT.Length, aPipeModel.Thickness);
                                model.Units.ConvertToMKS(UNIT.LinearMass, aPipeModel.LinearMass);

                                // SectionName takes the spec pipe's ID only when a matching pipe
                                // model exists.
                                currentPipingValues.SectionName = currentPipingValues.SpecSection.ID;
                            }
                        }

                        // Bend and reducer are matched on DN, PN and material; the bend radius is
                        // the bend's LR converted to MKS.
                        currentPipingValues.SpecBend = GetPipeBendByName(aSelectedPipe.DN, aSelectedPipe.PN, aSelectedPipe.Material, false);
                        if (currentPipingValues.SpecBend != null)
                        {
                            currentPipingValues.MKS_BendRadius = model.Units.ConvertToMKS(UNIT.Length, currentPipingValues.SpecBend.LR);
                        }

                        currentPipingValues.SpecReducer = GetReducerByName(aSelectedPipe.DN, aSelectedPipe.PN, aSelectedPipe.Material, false);
                    }

                    // Observers are told after all values are stored. The application must
                    // implement IObdanixPluginRegistry, or the cast gives null and the loop
                    // throws.
                    foreach (IObdanixSpecificationObserver observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSpecificationObserver>())
                    {
                        observer.SpecificationChanged();
                    }
                }

        private void OnSpecificationChanged(object sender, EventArgs e)
        {
            // Notifies each plugin that the registry lists for the observer interface, using the
            // same registry cast as the pipe handler.
            foreach (IObdanixSpecificationObserver observer in (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSpecificationObserver>())
            {
                observer.SpecificationChanged();
            }
        }

        /// <summary>
        /// Returns four entries in a fixed order: spec pipe, material, pipe group and pipe model.
        /// Every path adds exactly four, with null for anything missing, so callers can read them
        /// by position. Example: a pipe whose DN is not in the selection piping library gives pipe,
        /// material, null, null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<object> Combobox_SelectionChanged(ComboBox aComboBox)
        {
            //Return List
            List<object> aModelObjects = new List<object>();

            //Data Initializing
            if ((selectionMaterialLibrary != null) && (selectionPipingLibrary != null))
            {
                //Acquire Specification Information
                if ((aComboBox.SelectedItem != null)&&(((ComboBoxItem)aComboBox.SelectedItem).Tag != null))
                {
                    //Specification
                    SpecificationPipe aSpecPipe = (SpecificationPipe)((ComboBoxItem)aComboBox.SelectedItem).Tag;
                    aModelObjects.Add(aSpecPipe);

                    //Material
                    MaterialModel aMaterial = selectionMaterialLibrary.GetMaterialByDescription(aSpecPipe.Material);
                    // The material is looked up by description in the selection material library.
                    aModelObjects.Add(aMaterial);

                    //Pipe Group
                    PipeGroupModel aPipeGroup = selectionPipingLibrary.GetPipeGroupByName(aSpecPipe.DN);
                    aModelObjects.Add(aPipeGroup);
                    if (aPipeGroup != null)
                    {
                        PipeModel aPipeModel = aPipeGroup.GetPipeModelByName(aSpecPipe.PN);
                        aModelObjects.Add(aPipeModel);
                    }
                    else
                    {
                        aModelObjects.Add(null);
                    }

                }
                else
                {
                    // No selection, or a selected item without a tag, yields four nulls.
                    aModelObjects.Add(null);
                    aModelObjects.Add(null);
                    aModelObjects.Add(null);
                    aModelObjects.Add(null);
                }

            }
            else
            {
                aModelObjects.Add(null);
                aModelObjects.Add(null);
                aModelObjects.Add(null);
                aModelObjects.Add(null);
            }

            return aModelObjects;
        }

        #endregion

        #region InitializeComboboxWithCurrentPiping

        /// <summary>
        /// Finds the spec pipe for aPiping in selectionSpecification, which must be set, and
        /// selects the combo item that holds that same object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComboboxWithCurrentPiping(ComboBox aComboBox, Piping aPiping, int aSectionIndex = 0)
        {
            //Initialize Pipe
            SpecificationPipe aPipe;
            Reducer aReducer = aPiping as Reducer;
            if (aReducer != null)
            {
                // For a reducer, a nonzero aSectionIndex matches on its Section2 and material, and
                // index zero looks up its Section's name as a pipe ID.
                if (aSectionIndex != 0)
                    aPipe = selectionSpecification.GetPipeBySectionAndMaterial(aReducer.Section2, aReducer.Material);
                else
                    aPipe = selectionSpecification.GetPipeByID(aPiping.Section.Name);
            }
            else
            {
                aPipe = selectionSpecification.GetPipeBySectionAndMaterial(aPiping.Section, aPiping.Material);
            }

            if (aPipe != null)
            {
                foreach (var pipemodel in aComboBox.Items)
                {
                    ComboBoxItem item = (ComboBoxItem)pipemodel;
                    SpecificationPipe aItemPipe = (SpecificationPipe)item.Tag;
                    // Items are compared by reference, so the combo must have been filled from the
                    // same selection specification object.
                    if (aItemPipe == aPipe)
                    {
                        aComboBox.SelectedItem = item;
                        return;
                    }
                }
            }
            else
            {
                // When no spec pipe is found the selection is cleared; a found pipe that is not
                // among the items leaves the selection unchanged.
                aComboBox.SelectedItem = null;
            }
        }

        /// <summary>
        /// Uses the current libraries: the material is found by denomination, the pipe group by
        /// diameter and thickness, and the pipe model by those plus linear mass. The first item
        /// whose material, DN and PN all match is then selected. If any lookup fails or no item
        /// matches, the selection stays as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComboboxWithCurrentPiping(ComboBox aComboBox, PipeSection aSection, Material aMaterial)
        {
            MaterialModel aMaterialModel;
            aMaterialModel = currentMaterialLibrary.GetMaterialByDenomination(aMaterial.Name);

            PipeGroupModel aPipeGroup;
            PipeModel aPipeModel;

            aPipeGroup = currentPipingLibrary.GetPipeGroupByDimensions(aSection.Diameter, aSection.Thickness, model);
            aPipeModel = currentPipingLibrary.GetPipeModelByDimensions(aSection.Diameter, aSection.Thickness, aSection.LinearMass, model);

            if ((aMaterialModel != null) && (aPipeGroup != null) && (aPipeModel != null))
            {
                foreach (var obj in aComboBox.Items)
                {
                    ComboBoxItem item = (ComboBoxItem)obj;
                    SpecificationPipe aPipe;

                    // Every item tag must be a SpecificationPipe, or this cast throws.
                    aPipe = (SpecificationPipe)item.Tag;

                    if (aPipe.Material != aMaterialModel.Denomination)
                        continue;

                    if (aPipe.DN != aPipeGroup.DN)
                        continue;

                    if (aPipe.PN != aPipeModel.PN)
                        continue;

                    aComboBox.SelectedItem = item;
                    return;

                }
            }
        }
        #endregion

        #region AddSpecRibbonPage

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Page AddSpecRibbonPage(Frame aFrame)
        {
            // The same lazily made page is shown in the frame and returned, so repeated calls
            // reuse one page and its handlers.
            aFrame.Content = RibbonPage;
            return RibbonPage;
        }

        #endregion
    }
}
