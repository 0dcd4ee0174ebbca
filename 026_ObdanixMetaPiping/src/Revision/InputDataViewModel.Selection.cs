/*
 * Keeps the review data grid in step with the 3D selection and drives a measure page shown in a
 * side frame. SelectionChanged reads the selection controller's list and, depending on the current
 * review mode, selects and scrolls to the grid row linked to each selected node, element,
 * restraint or section. In some modes it also recolors the model through drawController. m_Flag
 * stays set for the length of that sync so ClearSelection ignores calls made in the meantime.
 * MeasureDistance switches into measure mode and shows the page, HideLeftFrame hides it again, and
 * the other methods forward to the selection controller or build the grid.
 */
#region Using Directives

using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Revision.Listeners;
using Obdanix.MetaPiping.Selection;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Color = System.Drawing.Color;

#endregion

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        /// <summary>
        /// Maps the selection controller's list onto grid rows for the current m_ReviewDataType.
        /// Each selected object selects at most the first matching row. Each case's foreach casts
        /// every item in dataGrid.Items to that mode's row type, so the grid must hold only that
        /// type or an InvalidCastException is thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            // When the policy test fails, the method returns before touching m_Flag or the grid,
            // so the grid keeps its previous selection.
            if (!ProccesorPolicyListener.GetTest(128))
                return;
            if (m_SelectionController == null)
                return;
            // In these five modes the grid is synced only when the mouse button state is not
            // Released. The other modes sync on every call.
            if ((m_ReviewDataType == ReviewDataType.NodesCoordinates
                 || m_ReviewDataType == ReviewDataType.EndConditions
                 || m_ReviewDataType == ReviewDataType.LumpedMasses
                 || m_ReviewDataType == ReviewDataType.LocalCoordinates
                 || m_ReviewDataType == ReviewDataType.Sif)
                && m_SelectionController.mouseButtonState == MouseButtonState.Released)
                return;

            // While this is true, ClearSelection returns at once, so a ClearSelection call made
            // while the grid is being rebuilt leaves the controller's list intact.
            m_Flag = true;
            // The grid selection is rebuilt from scratch, so rows for objects no longer selected
            // are dropped. An empty selection list leaves nothing selected.
            dataGrid.SelectedItems.Clear();
            switch (m_ReviewDataType)
            {
                case ReviewDataType.NodesCoordinates:
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Node node = selected as Node;
                        if (node == null)
                            continue;
                        // A row matches only when its node is the same instance as the selected
                        // one. The break stops at the first match, and ScrollIntoView leaves the
                        // last matched row in view.
                        foreach (NodeCoordinates row in dataGrid.Items)
                        {
                            if (row.node != node)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.LumpedMasses:
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Node node = selected as Node;
                        if (node == null)
                            continue;
                        foreach (NodeLumpedMass row in dataGrid.Items)
                        {
                            if (row.node != node)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.Elements:
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Element element = selected as Element;
                        if (element == null)
                            continue;
                        foreach (ElementBased row in dataGrid.Items)
                        {
                            if (row.element != element)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.Sections:
                    // In this mode ColorElementsBySection runs on every sync, before any rows are
                    // matched.
                    ColorElementsBySection();
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        // Piping and beams are matched to section rows by name, not by reference,
                        // so several elements that share a section name all map to the same row.
                        Piping piping = selected as Piping;
                        if (piping != null)
                        {
                            foreach (BaseSectionBased row in dataGrid.Items)
                            {
                                Reducer reducer = piping as Reducer;
                                // A Reducer is matched by the name of Section2 rather than
                                // Section. This check has to come before the general piping test,
                                // because a reducer also passes the Piping cast above.
                                if (reducer != null)
                                {
                                    if (!(row.Name == ((Section)reducer.Section2).Name))
                                        continue;
                                }
                                else if (!(row.Name == ((Section)piping.Section).Name))
                                {
                                    continue;
                                }
                                dataGrid.SelectedItems.Add(row);
                                dataGrid.ScrollIntoView(row);
                                break;
                            }
                            continue;
                        }
                        Beam beam = selected as Beam;
                        if (beam != null)
                        {
                            foreach (BaseSectionBased row in dataGrid.Items)
                            {
                                if (!(row.Name == ((Section)beam.Section).Name))
                                    continue;
                                dataGrid.SelectedItems.Add(row);
                                dataGrid.ScrollIntoView(row);
                                break;
                            }
                        }
                    }
                    break;
                case ReviewDataType.Materials:
                    ColorElementsByMaterial();
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Element element = selected as Element;
                        if (element == null)
                            continue;
                        foreach (MaterialBased row in dataGrid.Items)
                        {
                            // Rows are matched by material name, so every element of one material
                            // selects the same row.
                            if (!(row.Name == element.Material.Name))
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.LocalCoordinates:
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Node node = selected as Node;
                        if (node == null)
                            continue;
                        foreach (NodeLocalCoordinates row in dataGrid.Items)
                        {
                            if (row.node != node)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.EndConditions:
                    // Iterates over a snapshot of the list, so changes made to the controller's
                    // list while rows are being added don't affect this loop.
                    List<object> selectedCopy = new List<object>(m_SelectionController.selectedList);
                    foreach (object selected in selectedCopy)
                    {
                        Node node = selected as Node;
                        if (node == null)
                            continue;
                        foreach (NodeEndConditions row in dataGrid.Items)
                        {
                            if (row.node != node)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.Tees:
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Node node = selected as Node;
                        if (node == null)
                            continue;
                        foreach (NodeTees row in dataGrid.Items)
                        {
                            if (row.node != node)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.Restraints:
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Restraint restraint = selected as Restraint;
                        if (restraint == null)
                            continue;
                        foreach (RestraintBased row in dataGrid.Items)
                        {
                            if (row.restraint != restraint)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.Sif:
                    drawController.UncolorList();
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Node node = selected as Node;
                        if (node == null)
                            continue;
                        foreach (SifBased row in dataGrid.Items)
                        {
                            // A row matches when the node is either its NodeAt or its NodeAf. Only
                            // the first such row is selected, even if the node appears in several.
                            if (row.Sif.NodeAt != node && row.Sif.NodeAf != node)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    break;
                case ReviewDataType.StressOnOff:
                    foreach (object selected in m_SelectionController.selectedList)
                    {
                        Element element = selected as Element;
                        if (element == null)
                            continue;
                        foreach (StressOnOffBased row in dataGrid.Items)
                        {
                            if (row.element != element)
                                continue;
                            dataGrid.SelectedItems.Add(row);
                            dataGrid.ScrollIntoView(row);
                            break;
                        }
                    }
                    // After the rows are matched, every Piping element, selected or not, is queued
                    // for coloring: red (255, 0, 0) when StressOff is true and green (0, 255, 0)
                    // otherwise. Other element types are skipped.
                    foreach (Element element in m_Model.Elements)
                    {
                        if (!(element is Piping))
                            continue;
                        Color color = ((Piping)element).StressOff
                            ? Color.FromArgb(255, 255, 0, 0)
                            : Color.FromArgb(255, 0, 255, 0);
                        drawController.AddElementToColorList(element, color);
                    }
                    break;
                case ReviewDataType.Measure:
                    // Measure mode hands the selection to the measure page and makes the frame
                    // visible again, for instance after HideLeftFrame hid it.
                    m_MeasurePage.SelectionChanged();
                    m_Frame.Visibility = Visibility.Visible;
                    break;
            }
            // Reached by every path past the early returns, including modes that no case handles,
            // because no case returns.
            m_Flag = false;
        }

        /// <summary>
        /// Switches into measure mode in this order: clears the current selection, limits selection
        /// to elements, empties the grid, then navigates the frame to the measure page, shows it
        /// and initializes the page. m_Frame must be set by SetLeftUpFrame first. Later
        /// SelectionChanged calls go to the measure page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MeasureDistance()
        {
            m_ReviewDataType = ReviewDataType.Measure;
            m_SelectionController.UnselectList();
            m_SelectionController.SetSelectionType(SelectionType.Element);
            ClearDataGrid();
            m_Frame.NavigationService.Navigate(m_MeasurePage);
            m_Frame.Visibility = Visibility.Visible;
            m_MeasurePage.InitializePage();
        }

        /// <summary>
        /// Reverses the display side of MeasureDistance: hides the frame, finalizes the page and
        /// redraws the scene if a draw controller exists. m_ReviewDataType is left unchanged, so
        /// SelectionChanged keeps routing to the measure page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HideLeftFrame()
        {
            m_Frame.Visibility = Visibility.Hidden;
            m_MeasurePage.FinalizePage();
            if (drawController != null)
                drawController.InvalidateScene(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            m_MeasurePage.TranslateAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyAllPluginsFromSelectionChanged()
        {
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Empties the controller's selection and redraws the scene. While SelectionChanged is
        /// rebuilding the grid (m_Flag true), the call is ignored so the list being read is not
        /// wiped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearSelection()
        {
            if (m_Flag)
                return;
            m_SelectionController.UnselectList();
            drawController.InvalidateScene(false);
        }

        /// <summary>
        /// Appends straight to the controller's list with no duplicate check, no redraw and no
        /// plugin notification. Those need separate calls such as
        /// NotifyAllPluginsFromSelectionChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToSelection(object aObject)
        {
            m_SelectionController.selectedList.Add(aObject);
        }

        /// <summary>
        /// Stores the frame used by MeasureDistance, HideLeftFrame and the Measure case of
        /// SelectionChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            m_Frame = aLeftUpFrame;
        }

        /// <summary>
        /// Removes both columns and rows, so the grid needs new columns from AddColumn before it
        /// can show another mode. Does nothing when there is no grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearDataGrid()
        {
            if (dataGrid == null)
                return;
            dataGrid.Columns.Clear();
            dataGrid.Items.Clear();
        }

        /// <summary>
        /// Delegates to WPFUtils.AddDatagridColumn with regular font weight and an empty string as
        /// the final argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddColumn(string columnName, string bindingName, int width)
        {
            WPFUtils.AddDatagridColumn(dataGrid, columnName, bindingName, width, FontWeights.Regular, "");
        }
    }
}
