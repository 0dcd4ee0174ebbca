/*
 * Ties the loading page's grid, ribbon load-type buttons and 3D view to the loadcase the user
 * picks. SelectLoadcase resets the buttons, grid, colours and selection. It then shows only the
 * buttons whose load data exists in the chosen case of currentCategory. After a button sets
 * currentLoadComponent, LoadingPageRowSelection turns a clicked row into highlighted elements,
 * nodes or restraints, and LoadingPageColumnHeaderClick recolours the operating-condition grid by
 * another column. The shared fields currentCase, currentCategory and currentLoadComponent link
 * these calls, so SelectLoadcase has to run before a row or header click means anything.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls;

using Obdanix.SDK.Interface;
using Obdanix.SDK.Commanding;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Project;

using Obdanix.MetaPiping.Load.Workers;

namespace Obdanix.MetaPiping.Load
{
    // ****************************************************************************
    // ****************************************************************************
    // ****************************************************************************

    public partial class LoadingViewModel
    {
        // ****************************************************************************
        // ****************************************************************************
        // ****************************************************************************

        #region Public Functions

        public void LoadingPageRowSelection(Object rowObject)
        {
            // The old highlight is cleared before the switch, so each row click replaces the
            // selection rather than adding to it.
            _SelectionController.UnselectList();

            // A null row, for example when the grid selection is cleared, leaves the selection
            // empty but still reaches the notification below.
            if (rowObject != null)
            {
                // currentLoadComponent holds the index of the checked load-type button. Each case casts
                // the row to the LoadRow type of the grid that button shows. A row from
                // another grid would make the cast throw, so currentLoadComponent and the grid's contents
                // must change together.
                switch (currentLoadComponent)
                {
                    case 0:
                        // A row can hold several objects sharing the same load values; every one
                        // of them in m_Objects is highlighted, not just the first.
                        foreach (Element element in ((LoadRow<Element, OperatingCondition>)rowObject).m_Objects)
                            _SelectionController.AddElementToSelection(element);
                        break;

                    // Load types 1 and 9 both hold LoadRow<Node, NodeLoad> rows, so they
                    // share one branch that highlights nodes.
                    case 1:
                    case 9:
                        foreach (Node node in ((LoadRow<Node, NodeLoad>)rowObject).m_Objects)
                            _SelectionController.AddNodeToSelection(node);
                        break;

                    case 2:
                        foreach (Element element in ((LoadRow<Element, ContentDensity>)rowObject).m_Objects)
                            _SelectionController.AddElementToSelection(element);
                        break;

                    case 3:
                        // Load type 3 is the only branch that highlights restraints rather than
                        // elements or nodes.
                        foreach (Restraint restraint in ((LoadRow<Restraint, RestraintMovement>)rowObject).m_Objects)
                            _SelectionController.AddRestraintToSelection(restraint);
                        break;

                    case 4:
                        foreach (Element element in ((LoadRow<Element, DistributedLoad>)rowObject).m_Objects)
                            _SelectionController.AddElementToSelection(element);
                        break;

                    case 5:
                        foreach (Element element in ((LoadRow<Element, Stratification>)rowObject).m_Objects)
                            _SelectionController.AddElementToSelection(element);
                        break;

                    case 6:
                        foreach (Element element in ((LoadRow<Element, ColdSpring>)rowObject).m_Objects)
                            _SelectionController.AddElementToSelection(element);
                        break;

                    case 7:
                        foreach (Element element in ((LoadRow<Element, StaticAcceleration>)rowObject).m_Objects)
                            _SelectionController.AddElementToSelection(element);
                        break;

                    case 8:
                        foreach (Element element in ((LoadRow<Element, Transient>)rowObject).m_Objects)
                            _SelectionController.AddElementToSelection(element);
                        break;

                    case 10:
                        // Load types 10 and 11 use their own row types, DynamicNodeLoad and
                        // GrossDisc, but highlight nodes just like types 1 and 9.
                        foreach (Node node in ((LoadRow<Node, DynamicNodeLoad>)rowObject).m_Objects)
                            _SelectionController.AddNodeToSelection(node);
                        break;

                    case 11:
                        foreach (Node node in ((LoadRow<Node, GrossDisc>)rowObject).m_Objects)
                            _SelectionController.AddNodeToSelection(node);
                        break;
                }
            }

            // Listeners are told on every call, including when the row is null or currentLoadComponent
            // matches no case and nothing was added.
            _SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        public void LoadingPageColumnHeaderClick(Int32 column)
        {
            // Header clicks only act on the operating-condition grid of load type 0; they are
            // ignored while any other load type is shown.
            if (currentLoadComponent != 0) return;

            // Columns 0 and 1 never switch the parameter. A click on the column already shown
            // (m_ColorColumn) returns early, so the grid is not cleared and refilled for no
            // change.
            if (column < 2 || column == m_ColorColumn) return;

            // ****************************************************

            _LoadingPage.dataGrid.Items.Clear();

            // The old element colours are removed before FillOperGrid fills the grid and colours
            // for the new column. The scene is redrawn only after that, so it never shows the
            // colouring of two columns together.
            _DrawController.UncolorList();

            // FillOperGrid gets the clicked column index and refills the grid that was just
            // cleared.
            FillOperGrid(column);

            // The redraw comes last so that the new element colours appear in one refresh.
            _DrawController.InvalidateScene(false);
        }

        public void SelectLoadcase(Int32 index)
        {
            // currentLoadComponent is set to -1 because no load-type button is checked after a case
            // change. A row selection made before a button is chosen then matches no case and only
            // clears the highlight.
            currentCase = index;
            currentLoadComponent = -1;

            // ****************************************************

            RibbonToggleButton[] ribbonArray = _LoadTypeButtons;

            // Each button is unchecked and collapsed, so no button from the previous case stays
            // visible or active when the new case has no such load.
            for (Int32 i = 0; i < ribbonArray.Length; ++i)
            {
                RibbonToggleButton ribbonItem = ribbonArray[i];

                ribbonItem.IsChecked = false;
                ribbonItem.Visibility = Visibility.Collapsed;
            }

            // ****************************************************

            _LoadingPage.ClearDataGrid();
            // The clearing steps up to the tree refresh run before the category and index checks.
            // The view is therefore reset even when the method then returns early.
            _DrawController.UncolorList();

            UnselectList();

            SetSelectionType(SelectionType.None);
            m_LoadingTreePage.Refresh(true);

            // Only categories 0, 7, 9 and 10 have load-type buttons. For any other category the
            // method returns with all buttons collapsed and skips the page visibility and redraw
            // at the end.
            if (!(currentCategory == 0 ||
                currentCategory == 7 || (currentCategory == 9 || currentCategory == 10)))
            {
                return;
            }

            // An index of -1 means no case is chosen. Returning here keeps -1 from being used to
            // index StaticCases, ThermalCases or THFEvents below.
            if (index == -1)
            {
                return;
            }

            // ****************************************************

            switch (currentCategory)
            {
                // A button is shown for each static-case collection that is not null, so each
                // visible button matches data that exists. For example, a case where only
                // NodeLoads and ColdSprings are set shows buttons 1 and 6 only.
                case 0:
                    StaticCase loadcase = model.StaticCases[currentCase];
                    if (loadcase.OperatingConditions != null)
                    {
                        _LoadTypeButtons[0].Visibility = Visibility.Visible;
                    }

                    if (loadcase.NodeLoads != null)
                    {
                        _LoadTypeButtons[1].Visibility = Visibility.Visible;
                    }

                    if (loadcase.ContentDensities != null)
                    {
                        _LoadTypeButtons[2].Visibility = Visibility.Visible;
                    }

                    if (loadcase.RestraintMovements != null)
                    {
                        _LoadTypeButtons[3].Visibility = Visibility.Visible;
                    }

                    if (loadcase.DistributedLoads != null)
                    {
                        _LoadTypeButtons[4].Visibility = Visibility.Visible;

                        // The distributed-load type sets button 4's label and which of the
                        // distributed page's P and D grids appear. WIND shows both grids, SNOW
                        // shows only gridP and FDIS shows only gridD. Any type not listed keeps
                        // the label and grid visibility from an earlier call.
                        switch (loadcase.DistributedLoadType)
                        {
                            case DistributedLoadType.WIND:
                                _LoadTypeButtons[4].Label = Identifier.Temperature;

                                distributedPage.gridP.Visibility = Visibility.Visible;
                                distributedPage.gridD.Visibility = Visibility.Visible;

                                // WIND clears the X, Y and Z tooltips, so no unit label from an
                                // earlier FDIS case stays on them.
                                distributedPage.X.ToolTip = null;
                                distributedPage.Y.ToolTip = null;
                                distributedPage.Z.ToolTip = null;
                                break;

                            case DistributedLoadType.SNOW:
                                _LoadTypeButtons[4].Label = Identifier.Unidirectional;

                                distributedPage.gridP.Visibility = Visibility.Visible;
                                distributedPage.gridD.Visibility = Visibility.Collapsed;
                                break;

                            case DistributedLoadType.FDIS:
                                _LoadTypeButtons[4].Label = Identifier.Varying;

                                distributedPage.gridP.Visibility = Visibility.Collapsed;
                                distributedPage.gridD.Visibility = Visibility.Visible;

                                // All three axis tooltips get the linear-force unit label from the
                                // model's units, so every axis shows the same unit.
                                distributedPage.X.ToolTip = model.Units.GetUnitLabel(UNIT.LinearForce);
                                distributedPage.Y.ToolTip = distributedPage.X.ToolTip;
                                distributedPage.Z.ToolTip = distributedPage.X.ToolTip;
                                break;
                        }
                    }

                    if (loadcase.Stratifications != null)
                    {
                        _LoadTypeButtons[5].Visibility = Visibility.Visible;
                    }

                    if (loadcase.ColdSprings != null)
                    {
                        _LoadTypeButtons[6].Visibility = Visibility.Visible;
                    }

                    if (loadcase.StaticAccelerations != null)
                    {
                        _LoadTypeButtons[7].Visibility = Visibility.Visible;
                    }
                    break;

                case 7:
                    // currentCase indexes ThermalCases here and StaticCases in case 0, so the same
                    // index means a different list depending on the category.
                    ThermalCase loadcase7 = model.ThermalCases[currentCase];

                    // Button 8 is shown for every thermal case without a null check, while button
                    // 11 depends on GrossDiscs being present.
                    _LoadTypeButtons[8].Visibility = Visibility.Visible;

                    if (loadcase7.GrossDiscs != null)
                    {
                        _LoadTypeButtons[11].Visibility = Visibility.Visible;
                    }
                    break;

                case 9:
                    // Category 9 reads no case data; it only shows button 9, which uses the same
                    // node-load rows as button 1.
                    _LoadTypeButtons[9].Visibility = Visibility.Visible;
                    break;

                case 10:
                    // THFEvents is indexed with currentCase, which was set from index at the top
                    // of the method.
                    THFEvent event1 = model.THFEvents[currentCase];

                    // The THF event is passed to _DynForcePage before button 10 appears, so its
                    // grid has the event before it can be used.
                    _DynForcePage.SetTHFEvent(event1);

                    _LoadTypeButtons[10].Visibility = Visibility.Visible;
                    break;
            }

            // ****************************************************

            _LoadingPage.Visibility = Visibility.Visible;

            // The scene is redrawn after the colour clearing done earlier, so the view no longer
            // shows colours from the previous case.
            _DrawController.InvalidateScene(false);
        }

        #endregion
    }

    // ****************************************************************************
    // ****************************************************************************
    // ****************************************************************************
}
