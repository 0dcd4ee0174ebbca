/*
 * Handlers that edit the libraries this window holds: they insert blank rows into material
 * property lists or fatigue curves, import a pipe and its fittings, a material or a beam section
 * picked in a modal dialog, and group specification pipes by the whole-number part of their ID.
 * Each editing handler sets m_IsModified and calls RefreshAllTrees(0) so the trees reflect the
 * change. Some handlers do nothing while m_HandlersEnabled is false. FindPipeGroup reads
 * m_PipeGroups, so it only reflects pipes as of the last BuildPipeGroups call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using Obdanix;
using Obdanix.Controls;
using Obdanix.Helper;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Treeview;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Interaction logic for SpecDatabaseWindow.xaml
    /// </summary>
    public partial class SpecDatabaseWindow : Window
    {
        private void InsertButtonClick(ExtendedTreeviewItem item, Button button, string action, int aColumnIndex)
        {
            // Returns before m_IsModified is set, so a click while handlers are disabled leaves
            // the window unmodified.
            if (!m_HandlersEnabled) return;

            m_IsModified = true;

            // In this branch Tag is the clicked property row and Tag2 its owning material. The
            // blank row goes just after the clicked row; if IndexOf finds nothing it returns -1
            // and the row goes at position 0.
            if (action == MethodDispatcher.HiddenString(2152))
            {
                MaterialProperties properties = (MaterialProperties)item.Tag;
                MaterialModel material = (MaterialModel)item.Tag2;
                material.Properties.Insert(material.Properties.IndexOf(properties) + 1, new MaterialProperties());
                RefreshAllTrees(0);
            }
            else if (action == MethodDispatcher.HiddenString(3004))
            {
                MaterialModel material = (MaterialModel)item.Tag;
                // Tag2 holds the clicked curve point's index, and a (0, 0) point is inserted right
                // after it.
                int index = (int)item.Tag2;
                material.FatigueCurve.Insert(index + 1, new KeyValuePair<double, double>(0.0, 0.0));
                RefreshAllTrees(0);
            }
        }

        private void AwakeEvent(object sender, RoutedEventArgs e)
        {
            SelectPipeWindow window = new SelectPipeWindow();
            window.ShowModal(m_Application, m_SpecController);

            // DialogResult is a nullable bool, so a closed or cancelled dialog (null or false)
            // both stop here.
            if (window.DialogResult != true || window.pipe == null)
            {
                return;
            }

            bool groupExists = false;
            // The target group is matched by the selected group's DN and created when absent;
            // groupExists records which case applied.
            PipeGroupModel group = m_PipingLibrary.GetPipeGroupByName(window.group.DN);

            if (group != null)
            {
                groupExists = true;
            }
            else
            {
                group = m_PipingLibrary.AddPipeGroup(window.group.DN);
            }

            // A pipe whose PN already exists in the group is not added again, but the trees are
            // still refreshed and the window still marked modified.
            if (!group.PipeModelExists(window.pipe.PN))
            {
                PipeModel pipe = group.AddPipe();
                pipe.Clone(window.pipe);
                pipe.Convert(m_Model, m_PipingLibrary.Units);

                // Bend, reducer and tee with the same DN name are copied from the source library
                // only when the group was just created, so importing into an existing group adds
                // no extra fittings.
                if (!groupExists)
                {
                    PipeBend bend = window.library.GetPipeBendByName(window.group.DN);
                    if (bend != null)
                    {
                        PipeBend newBend = m_PipingLibrary.AddPipeBend("");
                        newBend.Clone(bend);
                        newBend.Convert(m_Model, m_PipingLibrary.Units);
                    }

                    PipeReducer reducer = window.library.GetReducerByName(window.group.DN);
                    if (reducer != null)
                    {
                        PipeReducer newReducer = m_PipingLibrary.AddPipeReducer("");
                        newReducer.Clone(reducer);
                        newReducer.Convert(m_Model, m_PipingLibrary.Units);
                    }

                    WeldingTee tee = window.library.GetWeldingTeeByName(window.group.DN);
                    if (tee != null)
                    {
                        WeldingTee newTee = m_PipingLibrary.AddWeldingTee("");
                        newTee.Clone(tee);
                        newTee.Convert(m_Model, m_PipingLibrary.Units);
                    }
                }
            }

            RefreshAllTrees(0);
            m_IsModified = true;
        }

        private void PickMaterialFromLibrary(MaterialModel material)
        {
            // The MetaPiping module picks from the pipe material library; any other module uses
            // the flange library.
            MaterialLibraryType libraryType = m_Module == ObdanixModule.MetaPiping ? MaterialLibraryType.Pipe : MaterialLibraryType.Flange;

            SelectMaterialWindow window = new SelectMaterialWindow(libraryType);
            window.ShowModal(m_Application, m_SpecController);
            bool? result = window.DialogResult;

            if (result != true || window.material == null)
            {
                return;
            }

            MaterialModel selected = window.material;

            // Replacing keeps the existing denomination. Descriptions in all pipe specifications
            // are rewritten before Clone, while material.Description still holds the old text to
            // search for.
            if (material != null)
            {
                string denomination = material.Denomination;
                m_SpecController.ReplaceMaterialDescriptionInAllPipeSpecifications(material.Description, selected.Description);
                material.Clone(selected);
                material.Denomination = denomination;
            }
            else
            {
                // With no material passed in, a new library entry is created and given a freshly
                // generated name instead of the picked one.
                material = m_MaterialLibrary.AddMaterial();
                material.Clone(selected);
                material.Denomination = m_MaterialLibrary.CreateNewMaterialName();
            }

            // Conversion uses the units of the library the dialog picked from, in both the replace
            // and add paths.
            material.Convert(m_Model, window.library.Units);
            RefreshAllTrees(0);
            m_IsModified = true;
        }

        private void QueryEvent(object sender, RoutedEventArgs e)
        {
            // Passing null makes PickMaterialFromLibrary add a new material rather than replace
            // one.
            PickMaterialFromLibrary(null);
        }

        private void TestEvent(object sender, SelectionChangedEventArgs e)
        {
            if (!m_HandlersEnabled) return;
            RefreshAllTrees(0);
        }

        private void ForgotEvent(object sender, RoutedEventArgs e)
        {

        }

        private void WriteEvent(object sender, RoutedEventArgs e)
        {
            SpecDatabaseWindow.SectionPickState sectionPick = new SpecDatabaseWindow.SectionPickState();
            SelectBeamSectionWindow window = new SelectBeamSectionWindow(m_Application);
            // The section comes from ShowModal's return value, while acceptance is checked
            // separately through DialogResult.
            sectionPick.section = window.ShowModal();

            bool? result = window.DialogResult;

            if (result != true || sectionPick.section == null)
            {
                return;
            }

            // Looks for a model section that matches the one chosen, using IsSameSection.
            BeamSection existing = m_SectionLibrary.Sections.Find(new Predicate<BeamSection>(sectionPick.IsSameSection));

            // A matching section is overwritten with the picked section's properties, then its own
            // name and description are restored, so only the property values change.
            if (existing != null)
            {
                string name = existing.Name;
                string description = existing.Description;
                Dictionary<string, object> properties = sectionPick.section.GetProperties(m_Model);
                existing.SetProperties(properties, m_Model, 0);
                existing.Name = name;
                existing.Description = description;
            }
            else
            {
                // A new section keeps its library name as description and receives a generated
                // name.
                sectionPick.section.Description = sectionPick.section.Name;
                sectionPick.section.Name = m_SectionLibrary.CreateNewSectionName();
                m_SectionLibrary.Sections.Add(sectionPick.section);
            }

            RefreshAllTrees(0);
            m_IsModified = true;
        }

        /// <summary>
        /// Groups pipes whose IDs, parsed as invariant floats, floor to the same integer; for
        /// example "3.1" and "3.7" both give 3. An ID that fails to parse leaves value at 0, so it
        /// groups with IDs in [0, 1). Only groups of two or more pipes are stored.
        /// </summary>
        private void BuildPipeGroups()
        {
            m_PipeGroups.Clear();

            List<SpecificationPipe> store = new List<SpecificationPipe>();

            for (int cnt = 0; cnt < m_SpecificationLibrary.Pipes.Count; cnt++)
            {
                SpecificationPipe pipe = m_SpecificationLibrary.Pipes[cnt];

                // Pipes already placed in a group by an earlier pass are skipped so no pipe lands
                // in two groups.
                if (store.Contains(pipe))
                {
                    continue;
                }

                float value;
                float.TryParse(pipe.ID, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                int id = (int)Math.Floor(value);

                store.Add(pipe);

                List<SpecificationPipe> list = null;

                // Only later pipes are compared, since earlier ones were either grouped already or
                // had no match.
                for (int i = cnt + 1; i < m_SpecificationLibrary.Pipes.Count; i++)
                {
                    SpecificationPipe other = m_SpecificationLibrary.Pipes[i];

                    float otherValue;
                    float.TryParse(other.ID, NumberStyles.Float, CultureInfo.InvariantCulture, out otherValue);
                    int otherId = (int)Math.Floor(otherValue);

                    if (id != otherId)
                    {
                        continue;
                    }

                    // The list is created on the first match and seeded with the outer pipe, so a
                    // pipe with no partner gets no list.
                    if (list == null)
                    {
                        list = new List<SpecificationPipe>();
                        m_PipeGroups.Add(list);
                        list.Add(pipe);
                    }

                    list.Add(other);
                    store.Add(other);
                }
            }
        }

        /// <summary>
        /// Returns the first group containing the pipe, or null for a pipe that was not grouped.
        /// </summary>
        private List<SpecificationPipe> FindPipeGroup(SpecificationPipe pipe)
        {
            foreach (List<SpecificationPipe> list in m_PipeGroups)
            {
                if (list.Contains(pipe))
                {
                    return list;
                }
            }

            return null;
        }
    }
}
