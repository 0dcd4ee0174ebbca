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
        IObdanixApplication messageDispatcher;

        //Iteration
        SpecController _ObjectDispatcher;

        //Context
        SpecificationLibraryModel specificationDispatcher;
        MaterialLibraryModel _AuthenticationDispatcher;
        PipingLibraryModel m_RegistryDispatcher;
        BeamSectionLibraryModel configDispatcher;

        //Model
        Model _CustomerDispatcher;
        SolidColorBrush _QueueDispatcher;
        SolidColorBrush m_ListenerDispatcher;

        bool _WorkerDispatcher;
        bool m_ProcessDispatcher;
        bool m_DicDispatcher;

        List<List<SpecificationPipe>> clientDispatcher;
        List<string> m_ConfigurationDispatcher;
        List<Soil> adapterDispatcher;
        Dictionary<Soil, Soil> m_SchemaDispatcher;

        //Options
        ObdanixModule m_DefinitionDispatcher;
        List<List<Beam>> m_SystemDispatcher;

        //Decoration
        AdornerManager mockDispatcher;

        bool m_IteratorDispatcher;

        public SpecDatabaseWindow(Model aModel, ObdanixModule aModule)
        {
            InitializeComponent();
            _CustomerDispatcher = aModel;
            m_DefinitionDispatcher = aModule;
            _QueueDispatcher = new SolidColorBrush(Colors.Blue);
            m_ListenerDispatcher = new SolidColorBrush(Colors.Gray);
            clientDispatcher = new List<List<SpecificationPipe>>();
            m_SystemDispatcher = new List<List<Beam>>();
            m_ConfigurationDispatcher = new List<string>(aModel.Specifications);
            // The dialog edits copies of the model's soils; each copy is mapped back to its original.
            adapterDispatcher = new List<Soil>();
            m_SchemaDispatcher = new Dictionary<Soil, Soil>();
            foreach (Soil soil in aModel.Soils)
            {
                Soil copy = (Soil)soil.DeepClone();
                adapterDispatcher.Add(copy);
                m_SchemaDispatcher.Add(soil, copy);
            }
            mockDispatcher = new AdornerManager();
        }

        public void ShowModal(IObdanixApplication aApplication, SpecController aSpecController, string title,
            string oktext)
        {
            messageDispatcher = aApplication;
            _ObjectDispatcher = aSpecController;
            messageDispatcher.SetHelpTopic(HelpTopic.Specification_dialog);

            _ObjectDispatcher.ReloadOutOfSpecSpecification();
            _ObjectDispatcher.ReloadOutOfSpecPipingLibrary();
            _ObjectDispatcher.ReloadOutOfSpecMaterialLibrary();
            _ObjectDispatcher.ReloadOutOfSpecBeamSectionLibrary();

            specificationDispatcher = _ObjectDispatcher.outofspecSpecification;
            _AuthenticationDispatcher = aSpecController.outofspecMaterialLibrary;
            m_RegistryDispatcher = aSpecController.outofspecPipingLibrary;
            configDispatcher = aSpecController.outofspecBeamSectionLibrary;

            if (m_DefinitionDispatcher == ObdanixModule.Beam)
            {
                messageDispatcher.SetHelpTopic(HelpTopic.BeamSpecification_dialog);

                // The beam lists are added in the same order as outofspecSpecification.Beams, one
                // list per specification. This includes an empty list when no beam matches, so
                // list i always belongs to specification i.
                foreach (BeamSpecificationModel m in _ObjectDispatcher.outofspecSpecification.Beams)
                {
                    List<Beam> s = new List<Beam>();

                    m_SystemDispatcher.Add(s);

                    foreach (Element o in _ObjectDispatcher.model.Elements)
                    {
                        Beam x = o as Beam;

                        if (x == null)
                            continue;
                        // Beams whose section or material has no description are skipped, so they
                        // never join any specification group.
                        if (x.Section.Description == null || x.Material.Description == null)
                            continue;

                        if ((x.Section.Description == m.SectionName) && 
                            (x.Material.Description == m.MaterialName))
                        {
                            s.Add(x);
                        }
                    }
                }
            }

            CancelEvent();
            Title = title;
            OKButton.Content = oktext;

            // Only the exact setting value 1 turns this flag on; any other number leaves it false,
            // and text that is not a number makes Convert.ToInt32 throw.
            m_DicDispatcher = Convert.ToInt32(messageDispatcher.GetSettingsController().GetSettingValue("Specification", 
                "Separate_SpecDataBase")) == 1;
            CollectEvent(0);

            if (_AuthenticationDispatcher.Materials.Count == 0)
            {
                Tabs.SelectedIndex = 2;
            }
            m_ProcessDispatcher = false;

            bool? y = ShowDialog();
            // ShowDialog returns true only after ResolveEvent sets DialogResult. Closing the
            // window in any other way gives false.
            if (y.Value == true)
            {
                if (_ObjectDispatcher.model.Specifications.Count > 0)
                {
                    // After the dialog is accepted, the first specification of the model becomes
                    // current, if there is one. Otherwise the current name is left as it was.
                    _ObjectDispatcher.currentSpecificationName = _ObjectDispatcher.model.Specifications[0];
                }
                _ObjectDispatcher.InitializeSpecificationCombobox();
            }
        }

        bool DestroyEvent()
        {
            if (m_DefinitionDispatcher == ObdanixModule.Beam)
            {
                List<string> s = new List<string>();

                foreach (BeamSpecificationModel m in _ObjectDispatcher.outofspecSpecification.Beams)
                {
                    // Section and material names are joined with no separator to make the
                    // duplicate key. For example, "AB" + "C" and "A" + "BC" both give "ABC" and
                    // count as the same pair.
                    string x = m.SectionName + m.MaterialName;

                    if (!s.Contains(x))
                    {
                        s.Add(x);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(messageDispatcher.GetTranslated("#2960"));
                        return false;
                    }
                }
            }

            return true;
        }

        bool DisableEvent()
        {
            foreach (MaterialModel model in _AuthenticationDispatcher.Materials)
            {
                if (model.FatigueCurve != null)
                {
                    // The -1 start lets a first key of 0 or more pass. A key of exactly -1 or
                    // lower is rejected as out of order.
                    double progDispatcher = -1;

                    // The fatigue curve is read in stored order, and each key must be strictly
                    // greater than the one before. The first key only has to be above -1, so a
                    // curve may begin at 0.
                    foreach (KeyValuePair<double, double> x in model.FatigueCurve)
                    {
                        if (x.Key <= progDispatcher)
                        {
                            System.Windows.MessageBox.Show(messageDispatcher.GetTranslated("#2964"));
                            return false;
                        }
                        progDispatcher = x.Key;
                    }
                }
            }

            return true;
        }

        void RestartEvent()
        {
            foreach (MaterialModel m in _AuthenticationDispatcher.Materials)
            {
                m.Denomination = m.GetMaterialID(_CustomerDispatcher);

                if (m.MaterialType == MaterialType.RCCMRx)
                {
                    string denomination = m.Denomination;
                    string description = m.Description;

                    RCCMRxMaterial material = new RCCMRxMaterial(-1);
                    material.Spec = m.RCCMRx_Spec;
                    // Clone overwrites Denomination and Description, so both are kept in locals
                    // beforehand and put back afterwards.
                    m.Clone(_CustomerDispatcher, material);

                    m.Denomination = denomination;
                    m.Description = description;
                }
            }
        }

        void ResolveEvent(object i, RoutedEventArgs m)
        {
            // Both checks run before anything is saved, so a failed check leaves the libraries and
            // the study untouched and the dialog stays open.
            if (!DestroyEvent())
            {
                return;
            }

            if (!DisableEvent())
            {
                return;
            }

            // The libraries are saved and the study is changed only when this flag is set.
            // Otherwise the dialog still tells the observers and closes with true.
            if (m_ProcessDispatcher)
            {
                // The material denominations are rebuilt before the material library is saved, so
                // the saved file holds the refreshed IDs.
                RestartEvent();
                _ObjectDispatcher.SaveOutOfSpecSpecification();
                _ObjectDispatcher.SaveOutOfSpecPipingLibrary();
                _ObjectDispatcher.SaveOutOfSpecMaterialLibrary();
                _ObjectDispatcher.SaveOutOfSpecBeamSectionLibrary();
                _ObjectDispatcher.InitializeSpecificationLibraries();
                _ObjectDispatcher.UpdateSectionsAndMaterialsFromSpecification();
                _ObjectDispatcher.UpdateBeamSectionsAndMaterialsFromSpecification(m_SystemDispatcher);

                List<string> removed = new List<string>();
                List<string> added = new List<string>();

                // Removed and added names are worked out by comparing the model's list against
                // m_ConfigurationDispatcher before the model's list is replaced.
                foreach (string name in m_ConfigurationDispatcher)
                {
                    if (!_CustomerDispatcher.Specifications.Contains(name))
                    {
                        removed.Add(name);
                    }
                }

                foreach (string name in _CustomerDispatcher.Specifications)
                {
                    if (!m_ConfigurationDispatcher.Contains(name))
                    {
                        added.Add(name);
                    }
                }

                // The model's list is reset to m_ConfigurationDispatcher, and then each change is
                // applied to the study one name at a time.
                _CustomerDispatcher.Specifications = new List<string>(m_ConfigurationDispatcher);

                foreach (string name in removed)
                {
                    // The sections and materials of the later specifications are renamed while the
                    // removed name is still in the list. Only after that is the name dropped.
                    _ObjectDispatcher.RenameSectionsAndMaterialsofNextSpecs(_CustomerDispatcher, name);
                    _CustomerDispatcher.Specifications.Remove(name);
                    _ObjectDispatcher.RemoveSpecificationFromCurrentStudy(name);
                }

                foreach (string name in added)
                {
                    _CustomerDispatcher.Specifications.Add(name);
                    _ObjectDispatcher.CopySpecificationToCurrentStudy(name);
                }

                _ObjectDispatcher.SpecificationChanged();

                // The model's soils are replaced as a whole by the edited list.
                _CustomerDispatcher.Soils.Clear();
                foreach (Soil soil in adapterDispatcher)
                {
                    _CustomerDispatcher.Soils.Add(soil);
                }

                // Pipes are remapped only when at least one soil remains. A pipe whose soil has no
                // entry in the map keeps its old soil reference.
                if (_CustomerDispatcher.Soils.Count > 0)
                {
                    foreach (Element element in _CustomerDispatcher.Elements)
                    {
                        Piping a = element as Piping;

                        if (a == null)
                            continue;

                        if (a.Soil != null && m_SchemaDispatcher.ContainsKey(a.Soil))
                        {
                            a.Soil = m_SchemaDispatcher[a.Soil];
                        }
                    }
                }
            }

            // This cast assumes the application also implements IObdanixPluginRegistry; if it
            // does not, the result is null and the call throws.
            var objectsToCall = (messageDispatcher as IObdanixPluginRegistry)
                .EnumPluginSupportingInterface<IObdanixSpecificationObserver>();
            foreach (IObdanixSpecificationObserver overlayPluginDispatcher in objectsToCall)
            {
                overlayPluginDispatcher.SpecificationChanged();
            }
            DialogResult = true;
            Close();
        }

        void CallEvent(object i, RoutedEventArgs m)
        {
            // On cancel, all four out-of-spec libraries are reloaded so that edits made in the
            // dialog are thrown away, and the model's list is reset to m_ConfigurationDispatcher.
            _ObjectDispatcher.ReloadOutOfSpecSpecification();
            _ObjectDispatcher.ReloadOutOfSpecPipingLibrary();
            _ObjectDispatcher.ReloadOutOfSpecMaterialLibrary();
            _ObjectDispatcher.ReloadOutOfSpecBeamSectionLibrary();
            
            _CustomerDispatcher.Specifications = new List<string>(m_ConfigurationDispatcher);
            
            DialogResult = false;
            Close();
        }
    }
}
