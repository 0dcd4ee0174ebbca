/*
 * Builds the modeling and link groups of ribbon buttons on a ribbon tab and drives one side frame
 * that shows one of seven editing pages. Each button handler sets the draw controller's current
 * tool and the selection type, shows the frame, navigates it to the matching page, and initializes
 * that page only if the ribbon page controller accepts the button and page pair. The pages are
 * created in SetCommandController. The other setters store their controller and pass it to any
 * pages that already exist, while SetCommandController passes on controllers stored earlier, so a
 * setter and SetCommandController reach the pages whichever runs first. SelectionChanged picks a
 * page from the current tool or from the type of the single selected object. DrawOverlay,
 * SpecificationChanged, SetCurrentStudy and MouseDownWithSelection call the pages without null
 * checks, so they rely on SetCommandController having run.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using Obdanix.Helper;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using Obdanix.MetaStructure.Core.States;

namespace Obdanix.MetaStructure.Core
{
    /// <summary>
    /// Holds the controllers, ribbon controls and pages as fields. The setters fill them one at a
    /// time, so any member that uses a field without a null check depends on the matching setter
    /// having run first.
    /// </summary>
    public class CreationViewModel
    {
        /// <summary>
        /// Stored by SetApplication and used by TranslateAll without a null check, so TranslateAll
        /// needs SetApplication to have stored it first.
        /// </summary>
        private IObdanixApplication m_Application;
        /// <summary>
        /// Read by the button handlers, SelectionChanged and CollectNode for its model, selected
        /// list and selection type.
        /// </summary>
        private SelectionController m_Selection;
        /// <summary>
        /// Handed to every page constructor in SetCommandController. Replacing it means creating
        /// all the pages again.
        /// </summary>
        private CommandController m_Command;
        /// <summary>
        /// Owns the current tool that the handlers write and that SelectionChanged reads to choose
        /// a page.
        /// </summary>
        private DrawController m_Draw;
        private SpecController m_Specification;
        /// <summary>
        /// Forwarded only to the beam, restraint definition, rigid and spring pages, both here and
        /// in SetCommandController.
        /// </summary>
        private LayerController m_LayerImporter;
        /// <summary>
        /// Decides through SelectButton whether a page gets initialized, and finalizes the current
        /// page when the selection empties. It is set without a guard and is used without a null
        /// check.
        /// </summary>
        private RibbonPageController m_RibbonPageController;

        /// <summary>
        /// Created in AddControlsToRibbonTab. TranslateAll writes to these controls directly, so it
        /// must run after that method.
        /// </summary>
        private RibbonGroup m_ModelingGroup;
        private RibbonGroup m_LinkGroup;
        private RibbonButton m_BeamButton;
        private RibbonButton m_NodeButton;
        private RibbonButton m_RigideButton;
        private RibbonButton m_RestraintStifnessButton;
        private RibbonButton m_RestraintButton;
        private RibbonButton m_PipeLinkButton;
        private RibbonButton m_StructureNodeButton;
        /// <summary>
        /// Set only through SetLeftUpFrame. The handlers use its NavigationService without a null
        /// check.
        /// </summary>
        private Frame m_LeftUpFrame;

        /// <summary>
        /// Each page is null until SetCommandController creates it, and the same instance is reused
        /// on every navigation, so its state carries over between visits.
        /// </summary>
        private NodePage m_LeftUpFramePage_NodeForm;
        private BeamPage m_LeftUpFramePage_Beam;
        private RestraintDefinitionPage m_LeftUpFramePage_RestraintDefinition;
        private RigidPage m_LeftUpFramePage_Rigid;
        private SpringPage m_LeftUpFramePage_Spring;
        private PipeLinkPage m_LeftUpFramePage_PipeLink;
        private StructureNodePage m_LeftUpFramePage_StructureNode;

        /// <summary>
        /// Returns whatever SetLeftUpFrame stored, which is null before that call.
        /// </summary>
        public Frame LeftUpFrame
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_LeftUpFrame; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication aApplication)
        {
          // When this guard returns true, nothing is stored and no page is updated.
          if (IdentifierValueState.LogoutInvocation(132))
            return;
          // Pages are null before SetCommandController. In that case the application reaches them
          // later, when SetCommandController forwards the stored value and translates them.
          m_Application = aApplication;
          if (m_LeftUpFramePage_NodeForm != null)
            m_LeftUpFramePage_NodeForm.SetApplication(m_Application);
          if (m_LeftUpFramePage_Beam != null)
            m_LeftUpFramePage_Beam.SetApplication(m_Application);
          if (m_LeftUpFramePage_RestraintDefinition != null)
            m_LeftUpFramePage_RestraintDefinition.SetApplication(m_Application);
          if (m_LeftUpFramePage_Rigid != null)
            m_LeftUpFramePage_Rigid.SetApplication(m_Application);
          if (m_LeftUpFramePage_Spring != null)
            m_LeftUpFramePage_Spring.SetApplication(m_Application);
          if (m_LeftUpFramePage_PipeLink != null)
            m_LeftUpFramePage_PipeLink.SetApplication(m_Application);
          if (m_LeftUpFramePage_StructureNode != null)
            m_LeftUpFramePage_StructureNode.SetApplication(m_Application);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
          if (!IdentifierValueState.LogoutInvocation(136))
            return;

          // Uses m_Application and the ribbon controls with no null check, so it needs both
          // SetApplication and AddControlsToRibbonTab to have run.
          m_ModelingGroup.Header = m_Application.GetTranslated(IdentifierValueState.HiddenString(508));
          m_LinkGroup.Header = m_Application.GetTranslated(IdentifierValueState.HiddenString(512));
          m_BeamButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(516));
          m_NodeButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(520));
          m_RestraintButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(524));
          m_RigideButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(528));
          m_RestraintStifnessButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(532));
          m_PipeLinkButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(536));
          m_StructureNodeButton.Label = m_Application.GetTranslated(IdentifierValueState.HiddenString(540));

          // Pages are translated only once they exist. Pages created later are translated by
          // SetCommandController when an application is already stored.
          if (m_LeftUpFramePage_NodeForm != null)
            m_LeftUpFramePage_NodeForm.TranslateAll();
          if (m_LeftUpFramePage_Beam != null)
            m_LeftUpFramePage_Beam.TranslateAll();
          if (m_LeftUpFramePage_RestraintDefinition != null)
            m_LeftUpFramePage_RestraintDefinition.TranslateAll();
          if (m_LeftUpFramePage_Rigid != null)
            m_LeftUpFramePage_Rigid.TranslateAll();
          if (m_LeftUpFramePage_Spring != null)
            m_LeftUpFramePage_Spring.TranslateAll();
          if (m_LeftUpFramePage_PipeLink != null)
            m_LeftUpFramePage_PipeLink.TranslateAll();
          if (m_LeftUpFramePage_StructureNode != null)
            m_LeftUpFramePage_StructureNode.TranslateAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            // When the guard returns false, no groups or buttons are created, and TranslateAll and
            // the click handlers would then meet null controls.
            if (!IdentifierValueState.LogoutInvocation(140))
            {
                return;
            }
            // Create Ribbon Groups
            m_ModelingGroup = new RibbonGroup();
            // The headers and labels start as the raw values from HiddenString. TranslateAll
            // later replaces them using the same indices, so each index must stay paired with its
            // control in both methods.
            m_ModelingGroup.Header = IdentifierValueState.HiddenString(508);
            // The modeling group is added to the tab before the link group, so it shows first.
            aTab.Items.Add(m_ModelingGroup);
            m_LinkGroup = new RibbonGroup();
            m_LinkGroup.Header = IdentifierValueState.HiddenString(512);
            aTab.Items.Add(m_LinkGroup);
            // Create Beam Button
            m_BeamButton = new RibbonButton();
            m_BeamButton.Label = IdentifierValueState.HiddenString(516);
            // The icon is built by WPFUtils.CreateBitmapImage from HiddenString(544). Each button
            // below uses its own index in the same way.
            m_BeamButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(544));
            // The beam button's handler can open the node page instead of the beam page while the
            // model has no nodes.
            m_BeamButton.Click += OnClickDrawStructureButton;
            m_ModelingGroup.Items.Add(m_BeamButton);
            // Create Node Button
            m_NodeButton = new RibbonButton();
            m_NodeButton.Label = IdentifierValueState.HiddenString(520);
            m_NodeButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(548));
            m_NodeButton.Click += OnClickNodeButton;
            m_ModelingGroup.Items.Add(m_NodeButton);
            // Create Rigid Button
            m_RigideButton = new RibbonButton();
            // The rigid button sits third in the modeling group, after the beam and node buttons.
            m_RigideButton.Label = IdentifierValueState.HiddenString(528);
            m_RigideButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(552));
            m_RigideButton.Click += OnClickRigidButton;
            m_ModelingGroup.Items.Add(m_RigideButton);
            // Create RestraintStifness Button
            m_RestraintStifnessButton = new RibbonButton();
            m_RestraintStifnessButton.Label = IdentifierValueState.HiddenString(532);
            m_RestraintStifnessButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(556));
            // The stiffness button is wired to OnClickSpringButton, so it opens the spring page
            // with the AssignSpring tool.
            m_RestraintStifnessButton.Click += OnClickSpringButton;
            m_ModelingGroup.Items.Add(m_RestraintStifnessButton);
            // Create Restraint Button
            m_RestraintButton = new RibbonButton();
            m_RestraintButton.Label = IdentifierValueState.HiddenString(524);
            m_RestraintButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(560));
            m_RestraintButton.Click += OnClickRestraintButton;
            // The restraint button is the last item in the modeling group.
            m_ModelingGroup.Items.Add(m_RestraintButton);
            // Create Structure Node Button
            m_StructureNodeButton = new RibbonButton();
            m_StructureNodeButton.Label = IdentifierValueState.HiddenString(540);
            m_StructureNodeButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(564));
            m_StructureNodeButton.Click += OnClickStructureNodeButton;
            // The structure node button goes into the link group ahead of the pipe link button.
            m_LinkGroup.Items.Add(m_StructureNodeButton);
            // Create Pipe Link Button
            m_PipeLinkButton = new RibbonButton();
            m_PipeLinkButton.Label = IdentifierValueState.HiddenString(536);
            m_PipeLinkButton.LargeImageSource = WPFUtils.CreateBitmapImage(IdentifierValueState.HiddenString(568));
            // The pipe link button is the last control created, and the only one on its own page
            // without a specification or layer controller.
            m_PipeLinkButton.Click += OnClickPipeLinkButton;
            m_LinkGroup.Items.Add(m_PipeLinkButton);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnClickDrawStructureButton(object sender, RoutedEventArgs e)
        {
            // This is the only click handler with a guard. The others run unconditionally.
            if (!IdentifierValueState.LogoutInvocation(144))
                return;
            // With an empty model this opens the node page under the node button, using
            // DrawNodeByClick and SelectNone. For example, zero nodes leads to the node form,
            // while one or more nodes leads to the beam page with node selection.
            if (m_Selection.model.Nodes.Count == 0)
            {
                m_Draw.currentTool = DrawTool.DrawNodeByClick;
                // Unlike OnClickNodeButton, which uses SelectNode, node drawing from this button
                // starts with selection turned off.
                m_Selection.SetSelectionType(SelectionType.SelectNone);
                m_LeftUpFrame.Visibility = Visibility.Visible;
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_NodeForm);
                // If SelectButton returns false, the frame has already navigated but the page is
                // not initialized.
                if (!m_RibbonPageController.SelectButton(m_NodeButton, m_LeftUpFramePage_NodeForm))
                    return;
                // Select mode is set to false before InitializePage, the same pairing used for
                // DrawNodeByClick in SelectionChanged.
                m_LeftUpFramePage_NodeForm.InitializeSelectMode(false);
                m_LeftUpFramePage_NodeForm.InitializePage();
                return;
            }
            // Beam drawing uses node selection, so picking nodes in the scene drives the beam page
            // through SelectionChanged.
            m_Draw.currentTool = DrawTool.DrawBeamByClick;
            m_Selection.SetSelectionType(SelectionType.SelectNode);
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Beam);
            if (!m_RibbonPageController.SelectButton(m_BeamButton, m_LeftUpFramePage_Beam))
                return;
            m_LeftUpFramePage_Beam.InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickNodeButton(object b, RoutedEventArgs e)
        {
          // Each handler follows the same order: set the tool, set the selection type, show the
          // frame and navigate. The page is initialized last, and only when SelectButton accepts
          // the pair.
          m_Draw.currentTool = DrawTool.DrawNodeByClick;
          m_Selection.SetSelectionType(SelectionType.SelectNode);
          m_LeftUpFrame.Visibility = Visibility.Visible;
          m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_NodeForm);
          if (!m_RibbonPageController.SelectButton(m_NodeButton, m_LeftUpFramePage_NodeForm))
            return;
          // The node form is put in non-select mode. SelectionChanged passes true instead when the
          // tool is SelectNode.
          m_LeftUpFramePage_NodeForm.InitializeSelectMode(false);
          m_LeftUpFramePage_NodeForm.InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickRigidButton(object b, RoutedEventArgs e)
        {
          // The LinkRigid tool is chosen here. A single node selected while it is active keeps the
          // rigid page in SelectionChanged.
          m_Draw.currentTool = DrawTool.LinkRigid;
          m_Selection.SetSelectionType(SelectionType.SelectNode);
          m_LeftUpFrame.Visibility = Visibility.Visible;
          m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Rigid);
          if (!m_RibbonPageController.SelectButton(m_RigideButton, m_LeftUpFramePage_Rigid))
            return;
          m_LeftUpFramePage_Rigid.InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickSpringButton(object b, RoutedEventArgs e)
        {
          // Pairs the AssignSpring tool with the spring page and the stiffness button.
          m_Draw.currentTool = DrawTool.AssignSpring;
          m_Selection.SetSelectionType(SelectionType.SelectNode);
          m_LeftUpFrame.Visibility = Visibility.Visible;
          m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Spring);
          if (!m_RibbonPageController.SelectButton(m_RestraintStifnessButton, m_LeftUpFramePage_Spring))
            return;
          m_LeftUpFramePage_Spring.InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickRestraintButton(object b, RoutedEventArgs e)
        {
          // With AssignRestraint active, a single selected node routes to the restraint definition
          // page in SelectionChanged.
          m_Draw.currentTool = DrawTool.AssignRestraint;
          m_Selection.SetSelectionType(SelectionType.SelectNode);
          m_LeftUpFrame.Visibility = Visibility.Visible;
          m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_RestraintDefinition);
          if (!m_RibbonPageController.SelectButton(m_RestraintButton, m_LeftUpFramePage_RestraintDefinition))
            return;
          m_LeftUpFramePage_RestraintDefinition.InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickStructureNodeButton(object b, RoutedEventArgs e)
        {
          // Pairs the structure node tool with its page and the link group button.
          m_Draw.currentTool = DrawTool.AssignStructureNode;
          m_Selection.SetSelectionType(SelectionType.SelectNode);
          m_LeftUpFrame.Visibility = Visibility.Visible;
          m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_StructureNode);
          if (!m_RibbonPageController.SelectButton(m_StructureNodeButton, m_LeftUpFramePage_StructureNode))
            return;
          m_LeftUpFramePage_StructureNode.InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickPipeLinkButton(object b, RoutedEventArgs e)
        {
            // Pairs the pipe link tool with its page and the pipe link button in the link group.
            m_Draw.currentTool = DrawTool.AssignPipeLink;
            m_Selection.SetSelectionType(SelectionType.SelectNode);
            m_LeftUpFrame.Visibility = Visibility.Visible;
            m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_PipeLink);
            if (!m_RibbonPageController.SelectButton(m_PipeLinkButton, m_LeftUpFramePage_PipeLink))
                return;
            m_LeftUpFramePage_PipeLink.InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
          // When the guard returns true, the controller is not stored and the pages keep their
          // previous one.
          if (IdentifierValueState.LogoutInvocation(148))
            return;
          m_Selection = aSelectionController;
          // Only existing pages are updated. SetCommandController hands the stored controller to
          // pages it creates afterwards.
          if (m_LeftUpFramePage_NodeForm != null)
            m_LeftUpFramePage_NodeForm.SetSelectionController(m_Selection);
          if (m_LeftUpFramePage_Beam != null)
            m_LeftUpFramePage_Beam.SetSelectionController(m_Selection);
          if (m_LeftUpFramePage_RestraintDefinition != null)
            m_LeftUpFramePage_RestraintDefinition.SetSelectionController(m_Selection);
          if (m_LeftUpFramePage_Rigid != null)
            m_LeftUpFramePage_Rigid.SetSelectionController(m_Selection);
          if (m_LeftUpFramePage_Spring != null)
            m_LeftUpFramePage_Spring.SetSelectionController(m_Selection);
          if (m_LeftUpFramePage_PipeLink != null)
            m_LeftUpFramePage_PipeLink.SetSelectionController(m_Selection);
          if (m_LeftUpFramePage_StructureNode != null)
            m_LeftUpFramePage_StructureNode.SetSelectionController(m_Selection);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
          if (!IdentifierValueState.LogoutInvocation(152))
            return;
          // This compares the enum's underlying values, so only tools declared at or before
          // SelectNode in DrawTool continue. Reordering DrawTool changes which tools reach the
          // page switching below.
          if (m_Draw.currentTool > DrawTool.SelectNode)
            return;
          // An empty selection hides the frame and finalizes whatever page the ribbon page
          // controller holds.
          if (m_Selection.selectedList.Count == 0)
          {
            m_LeftUpFrame.Visibility = Visibility.Hidden;
            m_RibbonPageController.FinalizeCurrentPage();
            return;
          }
          // The frame is hidden first and shown again only for exactly one selected object. For
          // example, with two objects selected it stays hidden and no page is finalized or
          // changed.
          m_LeftUpFrame.Visibility = Visibility.Hidden;
          if (m_Selection.selectedList.Count != 1)
            return;
          m_LeftUpFrame.Visibility = Visibility.Visible;
          object selected = m_Selection.selectedList[0];
          // For a node, the current tool decides the page and the tool itself is left unchanged. A
          // tool missing from the switch leaves the frame visible on its previous page.
          if (selected is Node)
          {
            switch (m_Draw.currentTool)
            {
              case DrawTool.DrawNodeByClick:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_NodeForm);
                if (!m_RibbonPageController.SelectButton(m_NodeButton, m_LeftUpFramePage_NodeForm))
                  return;
                m_LeftUpFramePage_NodeForm.InitializeSelectMode(false);
                m_LeftUpFramePage_NodeForm.InitializePage();
                break;
              case DrawTool.AssignRestraint:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_RestraintDefinition);
                if (!m_RibbonPageController.SelectButton(m_RestraintButton, m_LeftUpFramePage_RestraintDefinition))
                  return;
                m_LeftUpFramePage_RestraintDefinition.InitializePage();
                break;
              case DrawTool.LinkRigid:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Rigid);
                if (!m_RibbonPageController.SelectButton(m_RigideButton, m_LeftUpFramePage_Rigid))
                  return;
                m_LeftUpFramePage_Rigid.InitializePage();
                break;
              case DrawTool.AssignSpring:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Spring);
                if (!m_RibbonPageController.SelectButton(m_RestraintStifnessButton, m_LeftUpFramePage_Spring))
                  return;
                m_LeftUpFramePage_Spring.InitializePage();
                break;
              case DrawTool.DrawBeamByClick:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Beam);
                if (!m_RibbonPageController.SelectButton(m_BeamButton, m_LeftUpFramePage_Beam))
                  return;
                m_LeftUpFramePage_Beam.InitializePage();
                break;
              case DrawTool.AssignPipeLink:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_PipeLink);
                if (!m_RibbonPageController.SelectButton(m_PipeLinkButton, m_LeftUpFramePage_PipeLink))
                  return;
                m_LeftUpFramePage_PipeLink.InitializePage();
                break;
              case DrawTool.AssignStructureNode:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_StructureNode);
                if (!m_RibbonPageController.SelectButton(m_StructureNodeButton, m_LeftUpFramePage_StructureNode))
                  return;
                m_LeftUpFramePage_StructureNode.InitializePage();
                break;
              // SelectNode reuses the node form but puts it in select mode, where the drawing
              // tools use false.
              case DrawTool.SelectNode:
                m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_NodeForm);
                if (!m_RibbonPageController.SelectButton(m_NodeButton, m_LeftUpFramePage_NodeForm))
                  return;
                m_LeftUpFramePage_NodeForm.InitializeSelectMode(true);
                m_LeftUpFramePage_NodeForm.InitializePage();
                break;
            }
          }
          else if (ModelHelper.getLinkedModelWithSelection(selected) != null)
          {
            // This test runs before the Beam, Rigid, Spring and Restraint checks. Any object for
            // which getLinkedModelWithSelection returns non-null hides the frame and finalizes the
            // page, even if it is one of those types.
            m_LeftUpFrame.Visibility = Visibility.Hidden;
            m_RibbonPageController.FinalizeCurrentPage();
          }
          else if (selected is Beam)
          {
            // Selecting a beam also switches the tool. For example, selecting a beam and then a
            // single node sends the node to the beam page through the DrawBeamByClick case.
            m_Draw.currentTool = DrawTool.DrawBeamByClick;
            m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Beam);
            if (!m_RibbonPageController.SelectButton(m_BeamButton, m_LeftUpFramePage_Beam))
              return;
            m_LeftUpFramePage_Beam.InitializePage();
          }
          else if (selected is Rigid)
          {
            // A selected rigid makes LinkRigid current, so later single-node selections stay on
            // the rigid page.
            m_Draw.currentTool = DrawTool.LinkRigid;
            m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Rigid);
            if (!m_RibbonPageController.SelectButton(m_RigideButton, m_LeftUpFramePage_Rigid))
              return;
            m_LeftUpFramePage_Rigid.InitializePage();
          }
          else if (selected is Spring)
          {
            // A selected spring sets AssignSpring and opens the spring page under the stiffness
            // button.
            m_Draw.currentTool = DrawTool.AssignSpring;
            m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Spring);
            if (!m_RibbonPageController.SelectButton(m_RestraintStifnessButton, m_LeftUpFramePage_Spring))
              return;
            m_LeftUpFramePage_Spring.InitializePage();
          }
          else if (selected is Restraint)
          {
            // A selected restraint sets AssignRestraint. An object matching none of these types
            // leaves the frame visible with no navigation.
            m_Draw.currentTool = DrawTool.AssignRestraint;
            m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_RestraintDefinition);
            if (!m_RibbonPageController.SelectButton(m_RestraintButton, m_LeftUpFramePage_RestraintDefinition))
              return;
            m_LeftUpFramePage_RestraintDefinition.InitializePage();
          }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
            // The ribbon button is unselected before the tool is remapped. Selection types not
            // listed in the switch keep the current tool.
            m_RibbonPageController.UnselectButton();
            switch (aSelectionType)
            {
                case SelectionType.SelectNode:
                    m_Draw.currentTool = DrawTool.SelectNode;
                    break;
                case SelectionType.SelectRestraint:
                    m_Draw.currentTool = DrawTool.AssignRestraint;
                    break;
                case SelectionType.SelectElement:
                    // Element selection sets the tool to Unknown, which SelectionChanged then
                    // treats by the enum comparison at its start.
                    m_Draw.currentTool = DrawTool.Unknown;
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDrawController(DrawController aDrawController)
        {
            // When the guard returns true, the draw controller is not stored, and the handlers
            // keep using the previous one.
            if (IdentifierValueState.LogoutInvocation(156))
                return;
            m_Draw = aDrawController;
            if (m_LeftUpFramePage_NodeForm != null)
                m_LeftUpFramePage_NodeForm.SetDrawController(m_Draw);
            if (m_LeftUpFramePage_Beam != null)
                m_LeftUpFramePage_Beam.SetDrawController(m_Draw);
            if (m_LeftUpFramePage_RestraintDefinition != null)
                m_LeftUpFramePage_RestraintDefinition.SetDrawController(m_Draw);
            if (m_LeftUpFramePage_Rigid != null)
                m_LeftUpFramePage_Rigid.SetDrawController(m_Draw);
            if (m_LeftUpFramePage_Spring != null)
                m_LeftUpFramePage_Spring.SetDrawController(m_Draw);
            if (m_LeftUpFramePage_PipeLink != null)
                m_LeftUpFramePage_PipeLink.SetDrawController(m_Draw);
            if (m_LeftUpFramePage_StructureNode != null)
                m_LeftUpFramePage_StructureNode.SetDrawController(m_Draw);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCommandController(CommandController aCommandController)
        {
          // When the guard returns true, no pages are created and every page field stays as it
          // was.
          if (IdentifierValueState.LogoutInvocation(160))
            return;
          m_Command = aCommandController;
          // The node form receives CollectNode as a callback, which is how a collected node point
          // switches the view to beam drawing.
          this.m_LeftUpFramePage_NodeForm = new NodePage(this.m_Command, new Action<double, double, double, string>(this.CollectNode), ObdanixModule.Structure);
          // Each page is finalized right after construction, so it starts in its closed state
          // until a handler initializes it.
          this.m_LeftUpFramePage_NodeForm.FinalizePage();
          this.m_LeftUpFramePage_Beam = new BeamPage(this.m_Command, ObdanixModule.Structure);
          this.m_LeftUpFramePage_Beam.FinalizePage();
          this.m_LeftUpFramePage_RestraintDefinition = new RestraintDefinitionPage(this.m_Command, ObdanixModule.Structure);
          this.m_LeftUpFramePage_RestraintDefinition.FinalizePage();
          this.m_LeftUpFramePage_Rigid = new RigidPage(this.m_Command, ObdanixModule.Structure);
          this.m_LeftUpFramePage_Rigid.FinalizePage();
          this.m_LeftUpFramePage_Spring = new SpringPage(this.m_Command, ObdanixModule.Structure);
          this.m_LeftUpFramePage_Spring.FinalizePage();
          // The pipe link and structure node pages are built without the module argument the other
          // five receive.
          this.m_LeftUpFramePage_PipeLink = new PipeLinkPage(this.m_Command);
          this.m_LeftUpFramePage_PipeLink.FinalizePage();
          this.m_LeftUpFramePage_StructureNode = new StructureNodePage(this.m_Command);
          this.m_LeftUpFramePage_StructureNode.FinalizePage();
          // Controllers stored before this call are forwarded now, with pages translated once the
          // application is set. Calling this method again replaces every page with a new instance,
          // including the one the frame shows.
          if (this.m_Application != null)
          {
            this.m_LeftUpFramePage_NodeForm.SetApplication(this.m_Application);
            this.m_LeftUpFramePage_Beam.SetApplication(this.m_Application);
            this.m_LeftUpFramePage_RestraintDefinition.SetApplication(this.m_Application);
            this.m_LeftUpFramePage_Rigid.SetApplication(this.m_Application);
            this.m_LeftUpFramePage_Spring.SetApplication(this.m_Application);
            this.m_LeftUpFramePage_PipeLink.SetApplication(this.m_Application);
            this.m_LeftUpFramePage_StructureNode.SetApplication(this.m_Application);
            this.m_LeftUpFramePage_NodeForm.TranslateAll();
            this.m_LeftUpFramePage_Beam.TranslateAll();
            this.m_LeftUpFramePage_RestraintDefinition.TranslateAll();
            this.m_LeftUpFramePage_Rigid.TranslateAll();
            this.m_LeftUpFramePage_Spring.TranslateAll();
            this.m_LeftUpFramePage_PipeLink.TranslateAll();
            this.m_LeftUpFramePage_StructureNode.TranslateAll();
          }
          if (this.m_Selection != null)
          {
            this.m_LeftUpFramePage_NodeForm.SetSelectionController(this.m_Selection);
            this.m_LeftUpFramePage_Beam.SetSelectionController(this.m_Selection);
            this.m_LeftUpFramePage_RestraintDefinition.SetSelectionController(this.m_Selection);
            this.m_LeftUpFramePage_Rigid.SetSelectionController(this.m_Selection);
            this.m_LeftUpFramePage_Spring.SetSelectionController(this.m_Selection);
            this.m_LeftUpFramePage_PipeLink.SetSelectionController(this.m_Selection);
            this.m_LeftUpFramePage_StructureNode.SetSelectionController(this.m_Selection);
          }
          if (this.m_Draw != null)
          {
            this.m_LeftUpFramePage_NodeForm.SetDrawController(this.m_Draw);
            this.m_LeftUpFramePage_Beam.SetDrawController(this.m_Draw);
            this.m_LeftUpFramePage_RestraintDefinition.SetDrawController(this.m_Draw);
            this.m_LeftUpFramePage_Rigid.SetDrawController(this.m_Draw);
            this.m_LeftUpFramePage_Spring.SetDrawController(this.m_Draw);
            this.m_LeftUpFramePage_PipeLink.SetDrawController(this.m_Draw);
            this.m_LeftUpFramePage_StructureNode.SetDrawController(this.m_Draw);
          }
          // The pipe link page gets no specification controller, matching
          // SetSpecificationController.
          if (this.m_Specification != null)
          {
            this.m_LeftUpFramePage_NodeForm.SetSpecificationController(this.m_Specification);
            this.m_LeftUpFramePage_Beam.SetSpecificationController(this.m_Specification);
            this.m_LeftUpFramePage_RestraintDefinition.SetSpecificationController(this.m_Specification);
            this.m_LeftUpFramePage_Rigid.SetSpecificationController(this.m_Specification);
            this.m_LeftUpFramePage_Spring.SetSpecificationController(this.m_Specification);
            this.m_LeftUpFramePage_StructureNode.SetSpecificationController(this.m_Specification);
          }
          // Only the beam, restraint definition, rigid and spring pages take a layer controller.
          if (this.m_LayerImporter == null)
            return;
          this.m_LeftUpFramePage_Beam.SetLayerController(this.m_LayerImporter);
          this.m_LeftUpFramePage_RestraintDefinition.SetLayerController(this.m_LayerImporter);
          this.m_LeftUpFramePage_Rigid.SetLayerController(this.m_LayerImporter);
          this.m_LeftUpFramePage_Spring.SetLayerController(this.m_LayerImporter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRibbonPageController(RibbonPageController aRibbonPageController)
        {
            // This setter has no guard. The handlers and SelectionChanged need it before they run.
            m_RibbonPageController = aRibbonPageController;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            // Replacing the frame does not carry over the current page. The next handler navigates
            // the new frame.
            m_LeftUpFrame = aLeftUpFrame;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            // Every page draws into the scene, not just the one in the frame. All seven must
            // exist, or this throws NullReferenceException.
            m_LeftUpFramePage_NodeForm.DrawOverlay(aScene);
            m_LeftUpFramePage_Beam.DrawOverlay(aScene);
            m_LeftUpFramePage_RestraintDefinition.DrawOverlay(aScene);
            m_LeftUpFramePage_Rigid.DrawOverlay(aScene);
            m_LeftUpFramePage_Spring.DrawOverlay(aScene);
            m_LeftUpFramePage_PipeLink.DrawOverlay(aScene);
            m_LeftUpFramePage_StructureNode.DrawOverlay(aScene);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSpecificationController(SpecController aSpecificationController)
        {
          // When the guard returns true, the specification controller is not stored or forwarded.
          if (IdentifierValueState.LogoutInvocation(164))
            return;
          m_Specification = aSpecificationController;
          if (m_LeftUpFramePage_NodeForm != null)
            m_LeftUpFramePage_NodeForm.SetSpecificationController(m_Specification);
          if (m_LeftUpFramePage_Beam != null)
            m_LeftUpFramePage_Beam.SetSpecificationController(m_Specification);
          if (m_LeftUpFramePage_RestraintDefinition != null)
            m_LeftUpFramePage_RestraintDefinition.SetSpecificationController(m_Specification);
          if (m_LeftUpFramePage_Rigid != null)
            m_LeftUpFramePage_Rigid.SetSpecificationController(m_Specification);
          if (m_LeftUpFramePage_Spring != null)
            m_LeftUpFramePage_Spring.SetSpecificationController(m_Specification);
          // The pipe link page is left out here too, so six pages receive the specification
          // controller.
          if (m_LeftUpFramePage_StructureNode == null)
            return;
          m_LeftUpFramePage_StructureNode.SetSpecificationController(m_Specification);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpecificationChanged()
        {
          // Five pages are notified. The restraint definition and pipe link pages are not.
          this.m_LeftUpFramePage_NodeForm.SpecificationChanged();
          this.m_LeftUpFramePage_Beam.SpecificationChanged();
          this.m_LeftUpFramePage_Rigid.SpecificationChanged();
          this.m_LeftUpFramePage_Spring.SpecificationChanged();
          this.m_LeftUpFramePage_StructureNode.SpecificationChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLayerController(LayerController aLayerController)
        {
          // This setter has no guard. Pages created later get the stored value through
          // SetCommandController.
          m_LayerImporter = aLayerController;
          if (m_LeftUpFramePage_Beam != null)
            m_LeftUpFramePage_Beam.SetLayerController(m_LayerImporter);
          if (m_LeftUpFramePage_RestraintDefinition != null)
            m_LeftUpFramePage_RestraintDefinition.SetLayerController(m_LayerImporter);
          if (m_LeftUpFramePage_Rigid != null)
            m_LeftUpFramePage_Rigid.SetLayerController(m_LayerImporter);
          if (m_LeftUpFramePage_Spring == null)
            return;
          m_LeftUpFramePage_Spring.SetLayerController(m_LayerImporter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectNode(double x, double y, double z, string config)
        {
          // Runs when the node form reports a point. When the guard returns false, the view stays
          // on the node form.
          if (!IdentifierValueState.LogoutInvocation(168))
            return;
          // After a node is collected, the view moves straight to beam drawing so the next clicks
          // draw a beam from this point.
          m_Draw.currentTool = DrawTool.DrawBeamByClick;
          m_Selection.SetSelectionType(SelectionType.SelectNode);
          m_LeftUpFrame.Visibility = Visibility.Visible;
          m_LeftUpFrame.NavigationService.Navigate(m_LeftUpFramePage_Beam);
          // Unlike the click handlers, the steps below still run when SelectButton refuses the
          // pair. Only InitializePage is skipped.
          if (m_RibbonPageController.SelectButton(m_BeamButton, m_LeftUpFramePage_Beam))
            m_LeftUpFramePage_Beam.InitializePage();
          // The selection is cleared before the start point is set, so the found node ends up as
          // the only selected object.
          m_Selection.UnselectList();
          m_Draw.SetStartPoint(x, y, z);
          // The point is matched to an existing node using a tolerance of 0.001. If none is found,
          // the start point is still set and the selection stays empty.
          Node node = m_Selection.model.FindNodeByCoordinates(x, y, z, 0.001);
          if (node == null)
            return;
          // Adding the node and notifying plugins lets the selection change flow back into
          // SelectionChanged handlers, including this class's when it is notified.
          m_Selection.AddNodeToSelection(node);
          m_Selection.NotifyAllPluginsFromSelectionChanged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentStudy(string aWorkingDirectory, StudyModel aStudyModel)
        {
            // Only the beam and restraint definition pages receive the study and working
            // directory.
            m_LeftUpFramePage_Beam.SetCurrentStudy(aWorkingDirectory, aStudyModel);
            m_LeftUpFramePage_RestraintDefinition.SetCurrentStudy(aWorkingDirectory, aStudyModel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MouseDownWithSelection(object aSelectedObject)
        {
            // Mouse-down selections go only to the beam page, whichever page the frame is showing.
            m_LeftUpFramePage_Beam.MouseDownWithSelection(aSelectedObject);
        }
   }
}
