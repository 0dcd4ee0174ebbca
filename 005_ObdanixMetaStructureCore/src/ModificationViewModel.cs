/*
 * Provides the structure-modification tools: a ribbon group of buttons, a set of tool pages shown
 * in a shared frame, and the glue between them and the application's controllers. The Set* methods
 * store the controllers and pass each one to whichever pages already exist. SetCommandController
 * builds the pages and hands them the controllers that are already stored, so most controllers may
 * arrive before or after it. AddControlsToRibbonTab must run before SetSelectionController and
 * TranslateAll, because both use the ribbon group it creates. A button click sets the current draw
 * tool and selection type and shows the matching page. SelectionChanged later refreshes that page,
 * while Remove and Merge queue commands on the command controller.
 */
using Eyeshot = devDept.Eyeshot;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaStructure.Core.States;
using Obdanix.SDK;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace Obdanix.MetaStructure.Core
{
    /// <summary>
    /// Both property pages receive this instance as their controller, so they can call back into
    /// FillProperties, ShowPropertyTab, InitCurrentPage and the two getters below.
    /// </summary>
    public class ModificationViewModel : IPropertyPageController
    {
        /// <summary>
        /// Collaborators injected through the Set* methods. Each stays null until its setter runs,
        /// and the setters null-check the pages before forwarding to them.
        /// </summary>
        private IObdanixApplication m_Application;
        private SelectionController m_SelectionController;
        private CommandController m_CommandController;
        private DrawController m_DrawController;
        private SpecController m_SpecController;
        private RibbonPageController m_RibbonPageController;

        /// <summary>
        /// Ribbon controls created in AddControlsToRibbonTab. TranslateAll and
        /// SetSelectionController use them without null checks.
        /// </summary>
        private RibbonGroup m_RibbonGroup;
        private RibbonButton m_ActionRibbonButton;
        private RibbonButton m_ListRibbonButton;
        private RibbonButton RemoveButton;
        private RibbonButton m_MapRibbonButton;
        /// <summary>
        /// Created by the selection controller rather than here; SetSelectionController moves it to
        /// the front of the group.
        /// </summary>
        private RibbonButton m_SelectionRibbonButton;
        private RibbonButton m_Element3DRibbonButton;
        private RibbonButton m_ControlRibbonButton;
        private RibbonButton m_FindRibbonButton;
        /// <summary>
        /// Each menu item carries a PropertyType in its Tag, which PropertyMenuItem_Click casts
        /// back to choose what the property page edits.
        /// </summary>
        private RibbonMenuButton m_ModificationPropertyRibbonMenuButton;

        /// <summary>
        /// Hosts whichever tool page is active. The click handlers and SelectionChanged navigate it
        /// and switch its visibility.
        /// </summary>
        private Frame m_LeftUpFrame;

        /// <summary>
        /// Tool pages created in SetCommandController. They are null until then, and every page
        /// except the measure page is bound to the command controller passed there.
        /// </summary>
        private MeasurePage m_MeasureFormulaPage;
        private CutPage m_CutBeamPage;
        private MoveNodesPage m_MoveNodesPage;
        private ChangeLengthPage m_ChangeLengthPage;
        private CopyPage m_SearchByNamePage;

        /// <summary>
        /// The property page is the page for DrawTool.Structure. The tab page is shown inside
        /// controlTabItem, which FillItem takes from the hosting frame's parent.
        /// </summary>
        public PropertyPage propertyPage;
        public PropertyTabPage propertyTabPage;
        public TabItem controlTabItem;
        
        /// <summary>
        /// Stores the application and rebinds and retranslates only the pages that already exist.
        /// Cut, move-nodes, change-length and copy pages built later get m_Application inside
        /// SetCommandController instead.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            if (IdentifierValueState.LogoutInvocation(172)) return;
            m_Application = aApplication;
            if (m_MeasureFormulaPage != null)
            {
                m_MeasureFormulaPage.SetApplication(m_Application);
                m_MeasureFormulaPage.TranslateAll();
            }
            if (m_CutBeamPage != null)
            {
                m_CutBeamPage.SetApplication(m_Application);
                m_CutBeamPage.TranslateAll();
            }
            if (m_MoveNodesPage != null)
            {
                m_MoveNodesPage.SetApplication(m_Application);
                m_MoveNodesPage.TranslateAll();
            }
            if (m_ChangeLengthPage != null)
            {
                m_ChangeLengthPage.SetApplication(m_Application);
                m_ChangeLengthPage.TranslateAll();
            }
            if (m_SearchByNamePage != null)
            {
                m_SearchByNamePage.SetApplication(m_Application);
                m_SearchByNamePage.TranslateAll();
            }
            // The tab page gets the application but is not retranslated here.
            if (propertyTabPage != null) propertyTabPage.SetApplication(m_Application);
            if (propertyPage != null)
            {
                propertyPage.SetApplication(m_Application);
                propertyPage.TranslateAll();
            }
        }

        /// <summary>
        /// Swaps each label for its translation, looked up by the same key string used when the
        /// control was created in AddControlsToRibbonTab. The controls and the listed pages are
        /// dereferenced directly, so AddControlsToRibbonTab and SetCommandController must have run
        /// first.
        /// </summary>
        public void TranslateAll()
        {
            if (!IdentifierValueState.LogoutInvocation(176)) return;
            m_RibbonGroup.Header = m_Application.GetTranslated(IdentifierValueState.HiddenString(572));
            m_ActionRibbonButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(576));
            RemoveButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(448));
            m_Element3DRibbonButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(580));
            m_MapRibbonButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(584));
            m_ListRibbonButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(588));
            m_ControlRibbonButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(592));
            m_FindRibbonButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(596));
            m_MoveNodesPage.TranslateAll();
            m_ChangeLengthPage.TranslateAll();
            m_SearchByNamePage.TranslateAll();
            propertyPage.TranslateAll();
            m_MeasureFormulaPage.TranslateAll();
        }

        /// <summary>
        /// Creates the group and its buttons with untranslated key strings as labels; TranslateAll
        /// replaces them later. The selection button is added afterwards by SetSelectionController
        /// and placed first.
        /// </summary>
        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            if (!IdentifierValueState.LogoutInvocation(180)) return;
            m_RibbonGroup = new RibbonGroup();
            m_RibbonGroup.Header = IdentifierValueState.HiddenString(572);
            aTab.Items.Add(m_RibbonGroup);

            m_ActionRibbonButton = new RibbonButton();
            m_ActionRibbonButton.Label = IdentifierValueState.HiddenString(576);
            m_ActionRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(600));
            m_RibbonGroup.Items.Add(m_ActionRibbonButton);

            RemoveButton = new RibbonButton();
            RemoveButton.Label = IdentifierValueState.HiddenString(604);
            RemoveButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(608));
            m_RibbonGroup.Items.Add(RemoveButton);

            m_Element3DRibbonButton = new RibbonButton();
            m_Element3DRibbonButton.Label = IdentifierValueState.HiddenString(580);
            m_Element3DRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(612));
            m_RibbonGroup.Items.Add(m_Element3DRibbonButton);

            m_MapRibbonButton = new RibbonButton();
            m_MapRibbonButton.Label = IdentifierValueState.HiddenString(584);
            m_MapRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(616));
            m_RibbonGroup.Items.Add(m_MapRibbonButton);

            m_ListRibbonButton = new RibbonButton();
            m_ListRibbonButton.Label = IdentifierValueState.HiddenString(588);
            m_ListRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(620));
            m_RibbonGroup.Items.Add(m_ListRibbonButton);

            m_ControlRibbonButton = new RibbonButton();
            m_ControlRibbonButton.Label = IdentifierValueState.HiddenString(592);
            m_ControlRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(624));
            m_RibbonGroup.Items.Add(m_ControlRibbonButton);

            m_FindRibbonButton = new RibbonButton();
            m_FindRibbonButton.Label = IdentifierValueState.HiddenString(592);
            m_FindRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(628));
            m_RibbonGroup.Items.Add(m_FindRibbonButton);

            m_ModificationPropertyRibbonMenuButton = new RibbonMenuButton();
            m_ModificationPropertyRibbonMenuButton.Label = IdentifierValueState.HiddenString(632);
            m_ModificationPropertyRibbonMenuButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(636));
            // Unlike the button labels, this header is translated right away, which dereferences
            // m_Application, so SetApplication has to come first.
            RibbonMenuItem lRibbonMenuItem = new RibbonMenuItem { Header = m_Application.GetTranslated(IdentifierValueState.HiddenString(640)), Tag = PropertyType.InertiaData };
            m_ModificationPropertyRibbonMenuButton.Items.Add(lRibbonMenuItem);

            // Subscribes every item currently in the menu, so any item added above gets the shared
            // handler.
            foreach (RibbonMenuItem item in m_ModificationPropertyRibbonMenuButton.Items)
            {
                item.Click += PropertyMenuItem_Click;
            }
            m_RibbonGroup.Items.Add(m_ModificationPropertyRibbonMenuButton);


            // The field names do not match the tools. Action opens Measure, Element3D opens Cut,
            // Map runs Merge, Control opens ChangeLength, List opens MoveNodes, and Find opens
            // Copy.
            m_ActionRibbonButton.Click += MeasureButton_Click;
            m_Element3DRibbonButton.Click += CutButton_Click;
            m_MapRibbonButton.Click += MergeButton_Click;
            m_ControlRibbonButton.Click += ChangeLengthButton_Click;
            m_ListRibbonButton.Click += MoveNodesButton_Click;
            m_FindRibbonButton.Click += CopyButton_Click;
            RemoveButton.Click += RemoveButton_Click;
        }

        /// <summary>
        /// Passes the controller to existing pages, then asks it to create its selection button
        /// inside m_RibbonGroup. That group must already exist from AddControlsToRibbonTab.
        /// </summary>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            if (IdentifierValueState.LogoutInvocation(184)) return;
            m_SelectionController = aSelectionController;
            if (m_MeasureFormulaPage != null) m_MeasureFormulaPage.SetSelectionController(m_SelectionController);
            if (m_CutBeamPage != null) m_CutBeamPage.SetSelectionController(m_SelectionController);
            if (m_MoveNodesPage != null) m_MoveNodesPage.SetSelectionController(m_SelectionController);
            if (m_ChangeLengthPage != null) m_ChangeLengthPage.SetSelectionController(m_SelectionController);
            if (m_SearchByNamePage != null) m_SearchByNamePage.SetSelectionController(m_SelectionController);
            if (propertyPage != null) propertyPage.SetSelectionController(m_SelectionController);
            m_SelectionRibbonButton = m_SelectionController.AddSelectionRibbonButton(m_RibbonGroup, ObdanixModule.Structure);
            // Removing the button before inserting it at index 0 moves it to the front of the
            // group instead of listing it twice.
            m_RibbonGroup.Items.Remove(m_SelectionRibbonButton);
            m_RibbonGroup.Items.Insert(0, m_SelectionRibbonButton);
        }

        /// <summary>
        /// Pages created later receive the stored spec controller in SetCommandController.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
            if (propertyTabPage != null) propertyTabPage.SetSpecificationController(aSpecController);
            if (propertyPage != null) propertyPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Shows the page of the active tool when the new selection fits it. For example, with tool
        /// Cut and selection type Pipe the cut page is shown. With tool ChangeLength and selection
        /// type Node no branch matches, so the frame keeps its current page and visibility.
        /// </summary>
        public void SelectionChanged()
        {
            if (!IdentifierValueState.LogoutInvocation(188)) return;
            // Relies on the DrawTool ordering: tools that compare at or below Selection get no
            // page refresh at all.
            if (m_DrawController.currentTool <= DrawTool.Selection) return;
            // If any selected item has a linked model, every tool except Measure hides the frame
            // and stops. An empty selection skips this check.
            if (m_SelectionController.selectedList.Count > 0)
            {
                bool b1 = false;
                foreach (object item in m_SelectionController.selectedList)
                {
                    if (ModelHelper.getLinkedModelWithSelection(item) != null)
                    {
                        b1 = true;
                        break;
                    }
                }
                if (b1 && m_DrawController.currentTool != DrawTool.Measure)
                {
                    m_LeftUpFrame.Visibility = Visibility.Hidden;
                    return;
                }
            }
            // The property tab is collapsed first, so only the Structure branch with a Beam
            // selection shows it again.
            controlTabItem.Visibility = Visibility.Collapsed;
            switch (m_DrawController.currentTool)
            {
                case DrawTool.Measure:
                    if (m_SelectionController.GetSelectionType() == SelectionType.Node)
                    {
                        m_LeftUpFrame.NavigationService.Navigate(m_MeasureFormulaPage);
                        m_MeasureFormulaPage.SelectionChanged();
                        m_LeftUpFrame.Visibility = Visibility.Visible;
                    }
                    break;
                case DrawTool.Structure:
                    if (m_SelectionController.GetSelectionType() == SelectionType.Beam)
                    {
                        m_LeftUpFrame.NavigationService.Navigate(propertyPage);
                        propertyPage.SelectionChanged();
                        m_LeftUpFrame.Visibility = Visibility.Visible;
                        controlTabItem.Visibility = Visibility.Visible;
                    }
                    break;
                case DrawTool.MoveNodes:
                    if (m_SelectionController.GetSelectionType() == SelectionType.Node)
                    {
                        m_LeftUpFrame.NavigationService.Navigate(m_MoveNodesPage);
                        m_MoveNodesPage.SelectionChanged();
                        m_LeftUpFrame.Visibility = Visibility.Visible;
                    }
                    break;
                case DrawTool.ChangeLength:
                    if (m_SelectionController.GetSelectionType() == SelectionType.Beam)
                    {
                        m_LeftUpFrame.NavigationService.Navigate(m_ChangeLengthPage);
                        m_ChangeLengthPage.SelectionChanged();
                        m_LeftUpFrame.Visibility = Visibility.Visible;
                    }
                    break;
                case DrawTool.Cut:
                    // Cut is the only tool here that accepts either a pipe or a beam selection.
                    if (m_SelectionController.GetSelectionType() == SelectionType.Pipe || m_SelectionController.GetSelectionType() == SelectionType.Beam)
                    {
                        m_LeftUpFrame.NavigationService.Navigate(m_CutBeamPage);
                        m_CutBeamPage.SelectionChanged();
                        m_LeftUpFrame.Visibility = Visibility.Visible;
                    }
                    break;
                case DrawTool.Copy:
                    if (m_SelectionController.GetSelectionType() == SelectionType.Beam)
                    {
                        m_LeftUpFrame.NavigationService.Navigate(m_SearchByNamePage);
                        m_SearchByNamePage.SelectionChanged();
                        m_LeftUpFrame.Visibility = Visibility.Visible;
                    }
                    break;
            }
        }
        /// <summary>
        /// Any change of selection type clears the selected tool button through the ribbon page
        /// controller.
        /// </summary>
        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
            m_RibbonPageController.UnselectButton();
        }
        /// <summary>
        /// Builds all tool pages, replacing any from an earlier call. For each page it binds
        /// whichever of the application, selection, draw and spec controllers are already stored,
        /// then calls FinalizePage last. The measure page receives none of these here.
        /// </summary>
        public void SetCommandController(CommandController aCommandController)
        {
            if (IdentifierValueState.LogoutInvocation(192)) return;
            m_CommandController = aCommandController;
            m_MeasureFormulaPage = new MeasurePage();
            m_MeasureFormulaPage.FinalizePage();

            m_CutBeamPage = new CutPage(aCommandController);
            m_CutBeamPage.SetApplication(m_Application);
            m_CutBeamPage.TranslateAll();
            if (m_SelectionController != null) m_CutBeamPage.SetSelectionController(m_SelectionController);
            if (m_DrawController != null) m_CutBeamPage.SetDrawController(m_DrawController);
            m_CutBeamPage.FinalizePage();

            m_MoveNodesPage = new MoveNodesPage(aCommandController);
            m_MoveNodesPage.SetApplication(m_Application);
            m_MoveNodesPage.TranslateAll();
            if (m_SelectionController != null) m_MoveNodesPage.SetSelectionController(m_SelectionController);
            m_MoveNodesPage.FinalizePage();

            m_ChangeLengthPage = new ChangeLengthPage(aCommandController);
            m_ChangeLengthPage.SetApplication(m_Application);
            m_ChangeLengthPage.TranslateAll();
            if (m_SelectionController != null) m_ChangeLengthPage.SetSelectionController(m_SelectionController);
            if (m_DrawController != null) m_ChangeLengthPage.SetDrawController(m_DrawController);
            m_ChangeLengthPage.FinalizePage();

            m_SearchByNamePage = new CopyPage(aCommandController);
            m_SearchByNamePage.SetApplication(m_Application);
            m_SearchByNamePage.TranslateAll();
            if (m_SelectionController != null) m_SearchByNamePage.SetSelectionController(m_SelectionController);
            if (m_DrawController != null) m_SearchByNamePage.SetDrawController(m_DrawController);
            m_SearchByNamePage.FinalizePage();

            // The tab page and the property page both take this instance so they can call back
            // through IPropertyPageController.
            propertyTabPage = new PropertyTabPage(this);
            if (m_SpecController != null)
            {
                propertyTabPage.SetSpecificationController(m_SpecController);
            }

            propertyPage = new PropertyPage(aCommandController, this);
            if (m_SelectionController != null)
            {
                propertyPage.SetSelectionController(m_SelectionController);
            }
            if (m_DrawController != null)
            {
                propertyPage.SetDrawController(m_DrawController);
            }
            if (m_SpecController != null)
            {
                propertyPage.SetSpecificationController(m_SpecController);
            }
            propertyPage.FinalizePage();
        }
        
        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            m_LeftUpFrame = aLeftUpFrame;
        }

        /// <summary>
        /// The measure page gets the draw controller per call and is skipped while it is null. The
        /// cut, change-length and copy pages are used directly, so SetCommandController must have
        /// run. The move-nodes and property pages draw no overlay here.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (m_DrawController != null)
                m_MeasureFormulaPage.DrawOverlay(aScene, m_DrawController);
            m_CutBeamPage.DrawOverlay(aScene);
            m_ChangeLengthPage.DrawOverlay(aScene);
            m_SearchByNamePage.DrawOverlay(aScene);
        }

        /// <summary>
        /// Forwards to the cut, change-length, copy and property pages only. The measure page
        /// receives the draw controller in DrawOverlay instead.
        /// </summary>
        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            if (m_CutBeamPage != null) m_CutBeamPage.SetDrawController(aDrawController);
            if (m_ChangeLengthPage != null) m_ChangeLengthPage.SetDrawController(aDrawController);
            if (m_SearchByNamePage != null) m_SearchByNamePage.SetDrawController(aDrawController);
            if (propertyPage != null) propertyPage.SetDrawController(m_DrawController);
        }

        public void SetRibbonPageController(RibbonPageController aRibbonPageController)
        {
            m_RibbonPageController = aRibbonPageController;
        }
        
        #region Actions
        /// <summary>
        /// Of the tool buttons, only Measure clears the current selection before switching the
        /// selection type to Node. InitializePage runs only when SelectButton returns true.
        /// </summary>
        private void MeasureButton_Click(object b, RoutedEventArgs e)
        {
            m_DrawController.currentTool = DrawTool.Measure;
            m_SelectionController.UnselectList();
            m_SelectionController.SetSelectionType(SelectionType.Node);
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_LeftUpFrame.NavigationService.Navigate(m_MeasureFormulaPage);
            if (m_RibbonPageController.SelectButton(m_ActionRibbonButton, m_MeasureFormulaPage))
            {
                m_MeasureFormulaPage.InitializePage();
            }
        }
        
        /// <summary>
        /// Removes the selection through an undoable command chosen by selection type. An empty
        /// selection only shows a message, and selection types without a case do nothing.
        /// </summary>
        private void RemoveButton_Click(object b, RoutedEventArgs e)
        {
            if (!IdentifierValueState.LogoutInvocation(196)) return;
            if (m_SelectionController.selectedList.Count == 0)
            {
                MessageBox.Show(m_Application.GetTranslated(IdentifierValueState.HiddenString(644)));
                return;
            }
            switch (m_SelectionController.GetSelectionType())
            {
                case SelectionType.Node:
                    // Cast throws if any selected item is not a Node, so the selection list must
                    // hold only the type that GetSelectionType reports. The same holds for the
                    // Element and Restraint casts below.
                    List<Node> nodesToRemove = m_SelectionController.selectedList.Cast<Node>().ToList();
                    foreach (var node in nodesToRemove)
                    {
                        // A single node with status below 4 cancels the whole removal. For
                        // example, with three nodes where the second has status 2, a message
                        // appears and no command is added, even for the first node.
                        if (ModelHelper.GetNodeStatus(m_SelectionController.model, node) < 4)
                        {
                            MessageBox.Show(m_Application.GetTranslated(IdentifierValueState.HiddenString(648)));
                            return;
                        }
                    }
                    RemoveEmptyNodeCommand command1 = new RemoveEmptyNodeCommand(m_SelectionController.model, nodesToRemove);
                    m_CommandController.AddCommand(command1);
                    // After any of the remove commands the selection is cleared and plugins are
                    // notified, so pages do not keep objects that were removed.
                    m_SelectionController.UnselectList();
                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                    break;
                case SelectionType.Pipe:
                case SelectionType.Beam:
                    List<Element> elementsToRemove = m_SelectionController.selectedList.Cast<Element>().ToList();
                    RemoveElementCommand command2 = new RemoveElementCommand(m_SelectionController.model, elementsToRemove, true);
                    m_CommandController.AddCommand(command2);
                    m_SelectionController.UnselectList();
                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                    break;
                case SelectionType.Restraint:
                    List<Restraint> restraintsToRemove = m_SelectionController.selectedList.Cast<Restraint>().ToList();
                    RemoveRestraintCommand command3 = new RemoveRestraintCommand(m_SelectionController.model, restraintsToRemove);
                    m_CommandController.AddCommand(command3);
                    m_SelectionController.UnselectList();
                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                    break;
            }
        }

        /// <summary>
        /// Unlike Measure, the current selection is kept. The selection type is set to Beam, though
        /// SelectionChanged would also accept pipes for Cut.
        /// </summary>
        private void CutButton_Click(object b, RoutedEventArgs e)
        {
            m_DrawController.currentTool = DrawTool.Cut;
            m_SelectionController.SetSelectionType(SelectionType.Beam);
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_LeftUpFrame.NavigationService.Navigate(m_CutBeamPage);
            if (m_RibbonPageController.SelectButton(m_Element3DRibbonButton, m_CutBeamPage))
            {
                m_CutBeamPage.InitializePage();
            }
        }

        /// <summary>
        /// Merge is not a persistent tool; it acts at once. All of the following must hold: exactly
        /// one selected item, current tool Selection, the item is a Node between two colinear
        /// beams, and CompareElementProperties accepts those beams. If any check fails, the same
        /// single error message is shown.
        /// </summary>
        private void MergeButton_Click(object b, RoutedEventArgs e)
        {
            if (IdentifierValueState.LogoutInvocation(200)) return;
            bool showError = true;
            Node node;
            if (m_SelectionController.selectedList.Count == 1 && m_DrawController.currentTool == DrawTool.Selection)
            {
                node = m_SelectionController.selectedList[0] as Node;
                if (node != null && ModelHelper.NodeIsBetween2ColinearBeams(node))
                {
                    // The node's first two elements are cast to Beam, relying on the colinear-beam
                    // check above.
                    var beam1 = (Beam)node.Elements[0];
                    var beam2 = (Beam)node.Elements[1];
                    if (ModelHelper.CompareElementProperties(beam1, beam2))
                    {
                        MergeCommand command = new MergeCommand(m_SelectionController.model, node);
                        m_CommandController.AddCommand(command);
                        m_SelectionController.UnselectList();
                        m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                        showError = false;
                    }
                }
            }
            if (showError)
            {
                MessageBox.Show(m_Application.GetTranslated(IdentifierValueState.HiddenString(652)));
            }
        }

        /// <summary>
        /// The selection type is set only after the page is shown and initialized, and the current
        /// selection is kept.
        /// </summary>
        private void MoveNodesButton_Click(object b, RoutedEventArgs e)
        {
            m_DrawController.currentTool = DrawTool.MoveNodes;
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_LeftUpFrame.NavigationService.Navigate(m_MoveNodesPage);
            if (m_RibbonPageController.SelectButton(m_ListRibbonButton, m_MoveNodesPage))
            {
                m_MoveNodesPage.InitializePage();
            }
            m_SelectionController.SetSelectionType(SelectionType.Node);
        }

        /// <summary>
        /// Same sequence as MoveNodes, but the page accepts beams.
        /// </summary>
        private void ChangeLengthButton_Click(object b, RoutedEventArgs e)
        {
            m_DrawController.currentTool = DrawTool.ChangeLength;
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_LeftUpFrame.NavigationService.Navigate(m_ChangeLengthPage);
            if (m_RibbonPageController.SelectButton(m_ControlRibbonButton, m_ChangeLengthPage))
            {
                m_ChangeLengthPage.InitializePage();
            }
            m_SelectionController.SetSelectionType(SelectionType.Beam);
        }

        /// <summary>
        /// Same sequence again, for the copy page with beam selection.
        /// </summary>
        private void CopyButton_Click(object b, RoutedEventArgs e)
        {
            m_DrawController.currentTool = DrawTool.Copy;
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_LeftUpFrame.NavigationService.Navigate(m_SearchByNamePage);
            if (m_RibbonPageController.SelectButton(m_FindRibbonButton, m_SearchByNamePage))
            {
                m_SearchByNamePage.InitializePage();
            }
            m_SelectionController.SetSelectionType(SelectionType.Beam);
        }

        /// <summary>
        /// The sender is the menu item itself, and its Tag holds the PropertyType to edit. The
        /// property type is reinitialized and the tab refilled only when SelectButton returns true.
        /// Navigation, Beam selection type and the scene redraw happen on every click.
        /// </summary>
        private void PropertyMenuItem_Click(object b, RoutedEventArgs e)
        {
            RibbonMenuItem item = (RibbonMenuItem)b;
            m_DrawController.currentTool = DrawTool.Structure;
            if (m_RibbonPageController.SelectButton(item, propertyPage))
            {
                propertyPage.InitializePropertyType((PropertyType)item.Tag);
                propertyPage.InitializePage();
                propertyTabPage.FillProperties((PropertyType)item.Tag);
            }
            m_LeftUpFrame.NavigationService.Navigate(propertyPage);
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_SelectionController.SetSelectionType(SelectionType.Beam);
            ((Eyeshot.Workspace)m_SelectionController.GetMainScene()).Invalidate();
        }
        
        #endregion

        /// <summary>
        /// Runs after a command only while the Structure tool is active. It rebuilds the property
        /// page for its current propertyType and refills the tab, so the displayed values match the
        /// changed model. The selection type becomes Pipe in the Piping module and Beam otherwise.
        /// </summary>
        public void UpdateViewAfterCommand(BaseCommand aCommand)
        {
            if (!IdentifierValueState.LogoutInvocation(204)) return;
            if (m_DrawController.currentTool != DrawTool.Structure) return;
            propertyPage.FinalizePage();
            propertyPage.InitializePropertyType(propertyPage.propertyType);
            propertyPage.InitializePage();
            propertyTabPage.FillProperties(propertyPage.propertyType);
            m_LeftUpFrame.NavigationService.Navigate(propertyPage);
            m_LeftUpFrame.Visibility = Visibility.Visible;
            if (m_DrawController.currentModule == ObdanixModule.Piping)
            {
                m_SelectionController.SetSelectionType(SelectionType.Pipe);
            }
            else
            {
                m_SelectionController.SetSelectionType(SelectionType.Beam);
            }
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// The frame's parent must be a TabItem or the cast throws. propertyTabPage must already
        /// exist from SetCommandController. The tab starts collapsed until ShowPropertyTab or
        /// SelectionChanged shows it.
        /// </summary>
        public void FillItem(Image TabItemImage, Frame TabContent)
        {
            TabItemImage.Source = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(656));
            controlTabItem = (TabItem)TabContent.Parent;
            TabContent.NavigationService.Navigate(propertyTabPage);
            controlTabItem.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Does nothing before FillItem and SetDrawController have run, or outside the Structure
        /// module. Otherwise it clears the colouring and the grid before changing the tab's
        /// visibility.
        /// </summary>
        public void ShowPropertyTab(bool aValue)
        {
            if (controlTabItem == null)
                return;
            if (m_DrawController == null)
                return;
            if (m_DrawController.currentModule == ObdanixModule.Structure)
            {
                m_DrawController.UncolorList();
                propertyTabPage.ClearGrid();
                controlTabItem.Visibility = aValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Lets the property page refill the tab page through this controller.
        /// </summary>
        public void FillProperties(PropertyType aPropertyType)
        {
            propertyTabPage.FillProperties(aPropertyType);
        }

        /// <summary>
        /// Lets a page ask the ribbon page controller to reinitialize whichever page is current.
        /// </summary>
        public void InitCurrentPage()
        {
            m_RibbonPageController.InitializeCurrentPage();
        }

        /// <summary>
        /// Gives the property pages the selection controller held here; it is null until
        /// SetSelectionController runs.
        /// </summary>
        public SelectionController GetSelectionController()
        {
            return m_SelectionController;
        }

        /// <summary>
        /// Gives the property pages the draw controller held here; it is null until
        /// SetDrawController runs.
        /// </summary>
        public DrawController GetDrawController()
        {
            return m_DrawController;
        }
    }
}
