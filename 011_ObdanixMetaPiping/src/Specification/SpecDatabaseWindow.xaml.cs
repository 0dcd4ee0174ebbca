/*
 * Runs a modal dialog that edits the out-of-spec specification, piping, material and beam section
 * libraries held by a SpecController, together with private copies of the model's soils. The
 * constructor takes snapshots of the model, and ShowModal must be called next: it reloads the four
 * libraries, groups the model's beams by matching beam specification in the Beam module, and
 * blocks in ShowDialog. ResolveEvent checks beam specification keys and fatigue curves. When
 * m_IsModified is true, it saves the libraries, replays added and removed specification names onto
 * the study, and swaps the edited soils into the model. It then notifies the specification
 * observers. CallEvent reloads the libraries and restores the original specification names.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Specification
{
	/// <summary>
	/// Interaction logic for SpecDatabaseWindow.xaml
	/// </summary>
	public partial class SpecDatabaseWindow : Window
    {
        /// <summary>
        /// Assigned only in ShowModal, so the validation messages and observer lookup in
        /// ResolveEvent need ShowModal to have run first.
        /// </summary>
        IObdanixApplication m_Application;

        //Iteration
        SpecController m_SpecController;

        //Context
        SpecificationLibraryModel m_SpecificationLibrary;
        MaterialLibraryModel m_MaterialLibrary;
        PipingLibraryModel m_PipingLibrary;
        BeamSectionLibraryModel m_SectionLibrary;

        //Model
        Model m_Model;
        SolidColorBrush m_BlueBrush;
        SolidColorBrush m_GrayBrush;

        bool m_HandlersEnabled;
        bool m_IsModified;
        bool m_IsImperial;

        List<List<SpecificationPipe>> m_PipeGroups;
        /// <summary>
        /// Names the model had when the dialog was built; ResolveEvent diffs against it and
        /// CallEvent restores it.
        /// </summary>
        List<string> m_OriginalSpecifications;
        List<Soil> m_Soils;
        /// <summary>
        /// Maps each original soil in the model to its clone in m_Soils, so piping can be
        /// re-pointed from original to clone after OK.
        /// </summary>
        Dictionary<Soil, Soil> m_SoilCopies;

        //Options
        ObdanixModule m_Module;
        /// <summary>
        /// Holds one list per beam specification, in the order of outofspecSpecification.Beams, so
        /// entry i holds the beams matching the i-th specification; it is filled only in the Beam
        /// module.
        /// </summary>
        List<List<Beam>> m_BeamsBySpecification;

        //Decoration
        AdornerManager m_AdornerManager;

        bool m_IteratorDispatcher;

        public SpecDatabaseWindow(Model aModel, ObdanixModule aModule)
        {
            InitializeComponent();
            m_Model = aModel;
            m_Module = aModule;
            m_BlueBrush = new SolidColorBrush(Colors.Blue);
            m_GrayBrush = new SolidColorBrush(Colors.Gray);
            m_PipeGroups = new List<List<SpecificationPipe>>();
            m_BeamsBySpecification = new List<List<Beam>>();
            // A new list is built so that changes to the model's own list leave the snapshot
            // intact.
            m_OriginalSpecifications = new List<string>(aModel.Specifications);
            // The dialog edits copies of the model's soils; each copy is mapped back to its original.
            m_Soils = new List<Soil>();
            m_SoilCopies = new Dictionary<Soil, Soil>();
            // Deep clones keep dialog edits away from the model's soils until OK replaces them.
            foreach (Soil soil in aModel.Soils)
            {
                Soil copy = (Soil)soil.DeepClone();
                m_Soils.Add(copy);
                m_SoilCopies.Add(soil, copy);
            }
            m_AdornerManager = new AdornerManager();
        }

        public void ShowModal(IObdanixApplication aApplication, SpecController aSpecController, string title,
            string oktext)
        {
            m_Application = aApplication;
            m_SpecController = aSpecController;
            m_Application.SetHelpTopic(HelpTopic.Specification_dialog);

            // Reloading before the properties are read below means the dialog works on freshly
            // loaded libraries.
            m_SpecController.ReloadOutOfSpecSpecification();
            m_SpecController.ReloadOutOfSpecPipingLibrary();
            m_SpecController.ReloadOutOfSpecMaterialLibrary();
            m_SpecController.ReloadOutOfSpecBeamSectionLibrary();

            m_SpecificationLibrary = m_SpecController.outofspecSpecification;
            m_MaterialLibrary = aSpecController.outofspecMaterialLibrary;
            m_PipingLibrary = aSpecController.outofspecPipingLibrary;
            m_SectionLibrary = aSpecController.outofspecBeamSectionLibrary;

            if (m_Module == ObdanixModule.Beam)
            {
                m_Application.SetHelpTopic(HelpTopic.BeamSpecification_dialog);

                foreach (BeamSpecificationModel beamSpecification in m_SpecController.outofspecSpecification.Beams)
                {
                    List<Beam> beams = new List<Beam>();

                    m_BeamsBySpecification.Add(beams);

                    foreach (Element element in m_SpecController.model.Elements)
                    {
                        Beam beam = element as Beam;

                        if (beam == null)
                            continue;
                        // Beams lacking a section or material description are never grouped under
                        // any specification.
                        if (beam.Section.Description == null || beam.Material.Description == null)
                            continue;

                        // Example: a specification with SectionName "S1" and MaterialName "M1"
                        // collects every beam whose section and material descriptions equal those
                        // exact strings.
                        if ((beam.Section.Description == beamSpecification.SectionName) && 
                            (beam.Material.Description == beamSpecification.MaterialName))
                        {
                            beams.Add(beam);
                        }
                    }
                }
            }

            BuildPipeGroups();
            Title = title;
            OKButton.Content = oktext;

            // The setting counts as on only when it converts to the integer 1.
            m_IsImperial = Convert.ToInt32(m_Application.GetSettingsController().GetSettingValue("Specification", 
                "Separate_SpecDataBase")) == 1;
            RefreshAllTrees(0);

            // With no materials defined, the dialog opens on the third tab (index 2).
            if (m_MaterialLibrary.Materials.Count == 0)
            {
                Tabs.SelectedIndex = 2;
            }
            // Whatever the initial tree refresh did, the dialog starts unmodified, so only later
            // edits cause a save on OK.
            m_IsModified = false;

            bool? result = ShowDialog();
            // ShowDialog returns true only when ResolveEvent has set DialogResult; in that case
            // the first specification becomes current.
            if (result.Value == true)
            {
                if (m_SpecController.model.Specifications.Count > 0)
                {
                    m_SpecController.currentSpecificationName = m_SpecController.model.Specifications[0];
                }
                m_SpecController.InitializeSpecificationCombobox();
            }
        }

        /// <summary>
        /// The key joins section and material names. For example, two specifications both giving
        /// "S1" and "M1" produce the same key, show the translated message and return false, which
        /// keeps the dialog open. Outside the Beam module the result is always true.
        /// </summary>
        bool CheckBeamSpecificationsUnique()
        {
            if (m_Module == ObdanixModule.Beam)
            {
                List<string> keys = new List<string>();

                foreach (BeamSpecificationModel beamSpecification in m_SpecController.outofspecSpecification.Beams)
                {
                    string key = beamSpecification.SectionName + beamSpecification.MaterialName;

                    if (!keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(m_Application.GetTranslated("#2960"));
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Within each non-null fatigue curve, keys must rise strictly in enumeration order.
        /// previousKey starts at -1, so keys 10, 100, 100 fail at the third point, and any key of
        /// -1 or below fails at once.
        /// </summary>
        bool CheckFatigueCurves()
        {
            foreach (MaterialModel model in m_MaterialLibrary.Materials)
            {
                if (model.FatigueCurve != null)
                {
                    double previousKey = -1;

                    foreach (KeyValuePair<double, double> point in model.FatigueCurve)
                    {
                        if (point.Key <= previousKey)
                        {
                            System.Windows.MessageBox.Show(m_Application.GetTranslated("#2964"));
                            return false;
                        }
                        previousKey = point.Key;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Each denomination is recomputed against m_Model. For RCCMRx materials, Clone is called
        /// with a temporary material carrying only the spec. Denomination and Description are saved
        /// before that call and written back after it, so those two keep their values.
        /// </summary>
        void UpdateMaterialDenominations()
        {
            foreach (MaterialModel materialModel in m_MaterialLibrary.Materials)
            {
                materialModel.Denomination = materialModel.GetMaterialID(m_Model);

                if (materialModel.MaterialType == MaterialType.RCCMRx)
                {
                    string denomination = materialModel.Denomination;
                    string description = materialModel.Description;

                    RCCMRxMaterial material = new RCCMRxMaterial(-1);
                    material.Spec = materialModel.RCCMRx_Spec;
                    materialModel.Clone(m_Model, material);

                    materialModel.Denomination = denomination;
                    materialModel.Description = description;
                }
            }
        }

        /// <summary>
        /// A failed check returns before anything is saved, leaving the dialog open for correction.
        /// </summary>
        void ResolveEvent(object sender, RoutedEventArgs e)
        {
            if (!CheckBeamSpecificationsUnique())
            {
                return;
            }

            if (!CheckFatigueCurves())
            {
                return;
            }

            if (m_IsModified)
            {
                // Denominations are refreshed before the material library is saved, so the saved
                // file holds the new values.
                UpdateMaterialDenominations();
                m_SpecController.SaveOutOfSpecSpecification();
                m_SpecController.SaveOutOfSpecPipingLibrary();
                m_SpecController.SaveOutOfSpecMaterialLibrary();
                m_SpecController.SaveOutOfSpecBeamSectionLibrary();
                // After saving, the libraries are re-initialized before sections and materials are
                // pushed to elements. Beams use the groups built in ShowModal, not a fresh match.
                m_SpecController.InitializeSpecificationLibraries();
                m_SpecController.UpdateSectionsAndMaterialsFromSpecification();
                m_SpecController.UpdateBeamSectionsAndMaterialsFromSpecification(m_BeamsBySpecification);

                List<string> removed = new List<string>();
                List<string> added = new List<string>();

                // Removed and added names are worked out by comparing the model's list against
                // m_OriginalSpecifications before the model's list is replaced.
                foreach (string name in m_OriginalSpecifications)
                {
                    if (!m_Model.Specifications.Contains(name))
                    {
                        removed.Add(name);
                    }
                }

                foreach (string name in m_Model.Specifications)
                {
                    if (!m_OriginalSpecifications.Contains(name))
                    {
                        added.Add(name);
                    }
                }

                // The model's list is reset to m_OriginalSpecifications, and then each change is
                // applied to the study one name at a time.
                m_Model.Specifications = new List<string>(m_OriginalSpecifications);

                // Example: original [A, B, C] and edited [A, C, D] give removed [B] and added [D].
                // The list is reset to [A, B, C], then B is removed giving [A, C], then D is added
                // giving [A, C, D]. Renaming runs while the name is still in the list.
                foreach (string name in removed)
                {
                    m_SpecController.RenameSectionsAndMaterialsofNextSpecs(m_Model, name);
                    m_Model.Specifications.Remove(name);
                    m_SpecController.RemoveSpecificationFromCurrentStudy(name);
                }

                foreach (string name in added)
                {
                    m_Model.Specifications.Add(name);
                    m_SpecController.CopySpecificationToCurrentStudy(name);
                }

                m_SpecController.SpecificationChanged();

                // The model's soil list now holds the dialog's clones, including any edits,
                // additions or deletions made in it.
                m_Model.Soils.Clear();
                foreach (Soil soil in m_Soils)
                {
                    m_Model.Soils.Add(soil);
                }

                // Piping whose soil was an original is switched to that soil's clone, while any
                // other soil reference is left as it is.
                if (m_Model.Soils.Count > 0)
                {
                    foreach (Element element in m_Model.Elements)
                    {
                        Piping piping = element as Piping;

                        if (piping == null)
                            continue;

                        if (piping.Soil != null && m_SoilCopies.ContainsKey(piping.Soil))
                        {
                            piping.Soil = m_SoilCopies[piping.Soil];
                        }
                    }
                }
            }

            // This cast assumes the application also implements IObdanixPluginRegistry; if it
            // does not, the result is null and the call throws.
            var objectsToCall = (m_Application as IObdanixPluginRegistry)
                .EnumPluginSupportingInterface<IObdanixSpecificationObserver>();
            // Observers are told about a change on every successful OK, even when m_IsModified was
            // false and nothing was saved.
            foreach (IObdanixSpecificationObserver observer in objectsToCall)
            {
                observer.SpecificationChanged();
            }
            DialogResult = true;
            Close();
        }

        void CallEvent(object sender, RoutedEventArgs e)
        {
            // On cancel, all four out-of-spec libraries are reloaded so that edits made in the
            // dialog are thrown away, and the model's list is reset to m_OriginalSpecifications.
            m_SpecController.ReloadOutOfSpecSpecification();
            m_SpecController.ReloadOutOfSpecPipingLibrary();
            m_SpecController.ReloadOutOfSpecMaterialLibrary();
            m_SpecController.ReloadOutOfSpecBeamSectionLibrary();
            
            // Any names added to or removed from the model's list during the session are dropped
            // by rebuilding it from the snapshot.
            m_Model.Specifications = new List<string>(m_OriginalSpecifications);
            
            DialogResult = false;
            Close();
        }
    }
}
