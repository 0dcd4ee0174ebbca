/*
 * Lets the user pick a coordinate system for the first selected node or restraint and, for the
 * local system, which of the node's attached elements to use. InitializePage activates the page,
 * fills LO from the selection controller's first selected item and numbers the node's elements in
 * BeamCombobox, while FinalizePage deactivates it. Each change in either combo box is passed to
 * the constructor's callback as the chosen system and a zero-based element index. While the page
 * is active, DrawOverlay marks each element's midpoint with the same 1-based number the combo box
 * shows. The setters and TranslateAll need to run before InitializePage, because it reads the
 * selection controller and the translated labels.
 */
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for LocalCoordinatePage.xaml
    /// </summary>
    public partial class LocalCoordinatePage : Page
    {
        private IObdanixApplication m_Application;

        private SelectionController m_SelectionController;

        private DrawController m_DrawController;

        /// <summary>
        /// Gates SelectionChanged and DrawOverlay, so neither does anything between FinalizePage
        /// and the next InitializePage.
        /// </summary>
        private bool m_IsActive;

        /// <summary>
        /// Label texts filled by TranslateAll and read by FillCoordinateSystems, so items built
        /// before translation have null content.
        /// </summary>
        private string m_GlobalText;

        private string m_LocalText;

        private string m_AdditionalText1;

        private string m_AdditionalText2;

        private string m_DLCSText;

        /// <summary>
        /// Receives the selected coordinate system and a zero-based element index, which is never
        /// below 0.
        /// </summary>
        private Action<CoordinateSystem, int> m_OnLocalCoordinateChange;

        /// <summary>
        /// Node whose elements BeamCombobox numbers and DrawOverlay labels; it is reset by each
        /// InitializePage.
        /// </summary>
        private Node m_Node;

        public LocalCoordinatePage(Action<CoordinateSystem, int> aOnLocalCoordinateChange)
        {
            InitializeComponent();
            m_IsActive = false;
            m_OnLocalCoordinateChange = aOnLocalCoordinateChange;
        }

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
        }

        public void TranslateAll()
        {
            LOText.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1136));
            m_GlobalText = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1140));
            m_LocalText = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1144));
            m_AdditionalText1 = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1148));
            m_AdditionalText2 = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1152));
            m_DLCSText = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1156));
        }

        public void InitializePage(bool aAnchorPage)
        {
            Element element = null;
            Restraint restraint = null;
            // The page has to be active before SelectionChanged runs, because that method returns
            // early on an inactive page.
            m_IsActive = true;
            m_Node = null;
            SelectionChanged();
            BeamText.Visibility = Visibility.Hidden;
            BeamCombobox.Visibility = Visibility.Hidden;
            BeamCombobox.Items.Clear();

            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            if (selectedList.Count > 0)
            {
                if (selectedList[0] is Node)
                {
                    m_Node = (Node)selectedList[0];
                    if (m_Node.Elements.Count > 0)
                    {
                        element = m_Node.Elements[0];
                    }
                }
                else
                {
                    restraint = selectedList[0] as Restraint;
                    if (restraint != null)
                    {
                        m_Node = restraint.Node;
                        element = restraint.AttachedElement;
                    }
                }

                if (m_Node != null)
                {
                    // Each attached element gets a 1-based label, so a node with three elements
                    // shows "1", "2" and "3".
                    for (int i = 0; i < m_Node.Elements.Count; i++)
                    {
                        BeamCombobox.Items.Add((i + 1).ToString());
                    }
                }
            }

            // Choosing among elements only makes sense with at least two of them, so a single
            // element keeps the beam controls hidden.
            if (BeamCombobox.Items.Count >= 2)
            {
                // Preselects the restraint's attached element, or the node's first element, by its
                // position in m_Node.Elements.
                BeamCombobox.SelectedIndex = (m_Node != null && element != null) ? m_Node.Elements.IndexOf(element) : 0;
                if (GetSelectedCoordinateSystem() == CoordinateSystem.Local)
                {
                    BeamText.Visibility = Visibility.Visible;
                    BeamCombobox.Visibility = Visibility.Visible;
                }
            }
            else
            {
                BeamCombobox.SelectedIndex = 0;
                BeamText.Visibility = Visibility.Hidden;
                BeamCombobox.Visibility = Visibility.Hidden;
            }
        }

        public void FinalizePage()
        {
            m_IsActive = false;
        }

        public void SelectionChanged()
        {
            if (m_SelectionController == null || !m_IsActive)
            {
                return;
            }

            List<object> selectedList = (List<object>)m_SelectionController.selectedList;
            // With nothing selected, LO is emptied, so no coordinate system can be chosen.
            if (selectedList.Count <= 0)
            {
                LO.Items.Clear();
                return;
            }

            Node node = selectedList[0] as Node;
            if (node != null)
            {
                FillCoordinateSystems(node);
                // A plain node always starts on the first entry, the global system.
                LO.SelectedIndex = 0;
                return;
            }

            Restraint restraint = selectedList[0] as Restraint;
            if (restraint != null)
            {
                FillCoordinateSystems(restraint.Node);
                LO.SelectedIndex = GetCoordinateSystemIndex(restraint);
            }
        }

        /// <summary>
        /// Always adds the global and local entries, plus a third entry tagged Local when
        /// ModelHelper finds a DLCS containing the node.
        /// </summary>
        private void FillCoordinateSystems(Node aNode)
        {
            LO.Items.Clear();
            DLCS dlcs = ModelHelper.FindDLCSWithNode(m_SelectionController.model, aNode);
            ComboBoxItem newItem = new ComboBoxItem
            {
                Content = m_GlobalText,
                Tag = CoordinateSystem.Global
            };
            LO.Items.Add(newItem);
            newItem = new ComboBoxItem
            {
                Content = m_LocalText,
                Tag = CoordinateSystem.Local
            };
            LO.Items.Add(newItem);
            if (dlcs != null)
            {
                newItem = new ComboBoxItem
                {
                    Content = m_DLCSText,
                    Tag = CoordinateSystem.Local
                };
                LO.Items.Add(newItem);
            }
        }

        private void LO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing LO raises this handler with no selection, and GetSelectedCoordinateSystem
            // needs a selected item.
            if (LO.Items.Count <= 0 || LO.SelectedIndex == -1)
            {
                return;
            }

            CoordinateSystem coordinateSystem = GetSelectedCoordinateSystem();
            // The beam choice is shown only for the local system and only when the node has more
            // than one element.
            bool showBeam = coordinateSystem == CoordinateSystem.Local && BeamCombobox.Items.Count > 1;
            BeamText.Visibility = (showBeam ? Visibility.Visible : Visibility.Hidden);
            BeamCombobox.Visibility = (showBeam ? Visibility.Visible : Visibility.Hidden);
            // BeamCombobox reports -1 when nothing is selected, which is passed on as index 0.
            m_OnLocalCoordinateChange?.Invoke(coordinateSystem, Math.Max(0, BeamCombobox.SelectedIndex));
        }

        private void BeamCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LO.SelectedIndex == -1)
            {
                return;
            }

            CoordinateSystem coordinateSystem = GetSelectedCoordinateSystem();
            m_OnLocalCoordinateChange?.Invoke(coordinateSystem, Math.Max(0, BeamCombobox.SelectedIndex));
        }

        /// <summary>
        /// Returns the first item whose tag equals the restraint's LCS. Because the DLCS entry
        /// shares the Local tag, a Local restraint maps to index 1. If no tag matches, the loop
        /// finishes on the last index, for example 2 with three items.
        /// </summary>
        private int GetCoordinateSystemIndex(Restraint restraint)
        {
            int index = -1;
            foreach (ComboBoxItem item in LO.Items)
            {
                index++;
                if ((CoordinateSystem)item.Tag == restraint.LCS)
                {
                    return index;
                }
            }

            return index;
        }

        /// <summary>
        /// Expects LO to hold a selected ComboBoxItem, since its Tag is cast directly.
        /// </summary>
        public CoordinateSystem GetSelectedCoordinateSystem()
        {
            return (CoordinateSystem)((ComboBoxItem)LO.SelectedItem).Tag;
        }

        /// <summary>
        /// Selects the first item with a matching tag, so the DLCS entry is never picked this way.
        /// If nothing matches, the current selection stays as it is.
        /// </summary>
        public void SetSelectedCoordinateSystem(CoordinateSystem aCoordinateSystem)
        {
            int index = -1;
            foreach (ComboBoxItem item in LO.Items)
            {
                index++;
                if ((CoordinateSystem)item.Tag == aCoordinateSystem)
                {
                    LO.SelectedIndex = index;
                    return;
                }
            }
        }

        /// <summary>
        /// Uses BeamCombobox's index for the given node and returns null when that node has too few
        /// elements for it.
        /// </summary>
        public Element GetSelectedAttachedElement(Node aNode)
        {
            if (BeamCombobox.SelectedIndex < 0 || BeamCombobox.SelectedIndex >= aNode.Elements.Count)
            {
                return null;
            }

            return aNode.Elements[BeamCombobox.SelectedIndex];
        }

        /// <summary>
        /// Applies the same element index to every node, so the result matches the input in length
        /// and order and may contain nulls.
        /// </summary>
        public List<Element> GetSelectedAttachedElements(List<Node> aNodeList)
        {
            List<Element> elements = new List<Element>();
            foreach (Node node in aNodeList)
            {
                elements.Add(GetSelectedAttachedElement(node));
            }

            return elements;
        }

        public void DrawOverlay(object aScene)
        {
            if (m_DrawController == null || !m_IsActive)
            {
                return;
            }

            // Labels are drawn only while the element choice is visible, which means the local
            // system is selected and the node has at least two elements.
            if (m_Node == null || BeamCombobox.Visibility != Visibility.Visible)
            {
                return;
            }

            for (int i = 0; i < m_Node.Elements.Count; i++)
            {
                Element element = m_Node.Elements[i];
                Point3D start = element.Node1.Coor;
                Point3D end = element.Node2.Coor;
                // Midpoint of the element, so ends at (0,0,0) and (2,4,6) put the label at
                // (1,2,3).
                double x = (start.X + end.X) / 2.0;
                double y = (start.Y + end.Y) / 2.0;
                double z = (start.Z + end.Z) / 2.0;
                m_DrawController.DrawSquareOverlay(x, y, z, 20.0, System.Drawing.Color.White, 1f);
                // The number is 1-based to match the entries in BeamCombobox.
                m_DrawController.DrawTextOverlay(x, y, z, (i + 1).ToString(), 14f, System.Drawing.Color.Black, 0f, 0f);
            }
        }
    }
}
