using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using MessageBox = System.Windows.MessageBox;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Conception
{
    #region RibbonTab
    /// <summary>
    /// The modification view model.
    /// </summary>
    public class ModificationViewModel : IPropertyPageController
    {
        /// <summary>
        /// Host application set by SetApplication. It is used for translations, help topics and
        /// solver plugin lookup, so AddControlsToRibbonTab and TranslateAll need it to be set
        /// first.
        /// </summary>
        private IObdanixApplication m_oApplication;
        /// <summary>
        /// Draw controller given to the constructor. In this class it is read only for its Active
        /// flag in SelectionChanged, while tool state is read from drawController.
        /// </summary>
        private DrawController m_oDrawController;
        /// <summary>
        /// Draw controller given by SetDrawController. Its currentTool and currentModule decide how
        /// SelectionChanged, UpdateViewAfterCommand and ShowPropertyTab behave.
        /// </summary>
        public Obdanix.MetaPiping.Draw.DrawController drawController;
        /// <summary>
        /// Set by SetSelectionController. It supplies the selected list, the model the commands act
        /// on, and the selection type that the tools switch between.
        /// </summary>
        public SelectionController selectionController;
        /// <summary>
        /// Receives the remove and merge commands; the constructor also passes it to each page that
        /// edits the model.
        /// </summary>
        private CommandController m_oCommandController;
        /// <summary>
        /// Set by SetRibbonPageController. Its SelectButton result decides whether a page is
        /// initialized, so it must be set before any tool button is clicked.
        /// </summary>
        private RibbonPageController m_oRibbonPageController;
        /// <summary>
        /// Frame that hosts whichever tool page is current; every handler navigates it and makes it
        /// visible.
        /// </summary>
        private Frame m_oFrame;
        private MeasurePage m_oMeasurePage;
        private CutPage m_oCutPage;
        private SifPage m_oSifPage;
        /// <summary>
        /// Page shared by all seven property menu items; its propertyType is read back by
        /// UpdateViewAfterCommand to rebuild the same view.
        /// </summary>
        public PropertyPage propertyPage;
        private MoveNodesPage m_oMoveNodesPage;
        private ChangeLengthPage m_oChangeLengthPage;
        private CopyPage m_oCopyPage;
        /// <summary>
        /// Group created by AddControlsToRibbonTab; SetSelectionController adds the selection
        /// button to it.
        /// </summary>
        private RibbonGroup m_oModificationRibbonGroup;
        private RibbonButton m_oSelectionButton;
        private RibbonButton m_oMeasureButton;
        private RibbonButton RemoveButton;
        private RibbonButton m_oCutButton;
        private RibbonButton m_oMergeButton;
        private RibbonButton m_oSifButton;
        private RibbonButton m_oSecondSifButton;
        private RibbonButton m_oMoveNodesButton;
        private RibbonButton m_oChangeLengthButton;
        private RibbonButton CopyButton;
        /// <summary>
        /// Menu button whose items each carry a PropertyType in Tag, read back by
        /// PropertyMenuItem_Click.
        /// </summary>
        private RibbonMenuButton m_oPropertiesButton;
        private string m_sMessage1;
        private string m_sMessage2;
        /// <summary>
        /// Filled by TranslateAll and shown by MergeButton_Click whenever no merge command is
        /// issued.
        /// </summary>
        private string m_sMergeErrorMessage;
        private string m_sMessage4;
        private string m_sMessage5;
        /// <summary>
        /// Tab page listing properties of one PropertyType; the property menu,
        /// UpdateViewAfterCommand and FillProperties refill it.
        /// </summary>
        public PropertyTabPage propertyTabPage;
        /// <summary>
        /// TabItem around propertyTabPage, taken from the frame's parent in FillItem; it stays null
        /// until then, which ShowPropertyTab checks.
        /// </summary>
        public TabItem controlTabItem;

        /// <summary>
        /// Creates the modification pages of the left frame and the property tab; the workplane
        /// aid tells whether a selection is taken while drawing.
        /// </summary>
        public ModificationViewModel(Frame aFrame, CommandController aCommandController, DrawController aConceptionDrawController)
        {
            m_oFrame = aFrame;
            m_oCommandController = aCommandController;
            m_oDrawController = aConceptionDrawController;
            // Each page is created once here and reused on every click of its tool, so a page
            // keeps its own state between activations.
            m_oMeasurePage = new MeasurePage();
            m_oCutPage = new CutPage(aCommandController);
            m_oSifPage = new SifPage(aCommandController);
            m_oMoveNodesPage = new MoveNodesPage(aCommandController);
            m_oChangeLengthPage = new ChangeLengthPage(aCommandController);
            m_oCopyPage = new CopyPage(aCommandController);
            // Both property pages receive this view model so they can call back into it.
            propertyTabPage = new PropertyTabPage(this);
            propertyPage = new PropertyPage(aCommandController, this);
        }

        /// <summary>
        /// Passes the host to all eight pages built in the constructor. It must run before
        /// AddControlsToRibbonTab, whose menu items call m_oApplication.GetTranslated.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            this.m_oApplication = application;
            this.m_oMeasurePage.SetApplication(application);
            this.m_oCutPage.SetApplication(application);
            this.m_oSifPage.SetApplication(application);
            this.propertyTabPage.SetApplication(application);
            this.propertyPage.SetApplication(application);
            this.m_oMoveNodesPage.SetApplication(application);
            this.m_oChangeLengthPage.SetApplication(application);
            this.m_oCopyPage.SetApplication(application);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            // When InvokeReponse(1556) returns true, nothing is stored, selectionController stays
            // null, and SelectionChanged then returns early.
            if (ParamsDatabaseConfig.InvokeReponse(1556))
            {
                return;
            }

            this.selectionController = aSelectionController;
            // AddSelectionRibbonButton receives m_oModificationRibbonGroup, so
            // AddControlsToRibbonTab must already have created the group.
            this.m_oSelectionButton = this.selectionController.AddSelectionRibbonButton(this.m_oModificationRibbonGroup, ObdanixModule.MetaPiping);
            // Removing the button and inserting it at index 0 places the selection tool first,
            // ahead of Measure, whatever position AddSelectionRibbonButton gave it.
            this.m_oModificationRibbonGroup.Items.Remove(this.m_oSelectionButton);
            this.m_oModificationRibbonGroup.Items.Insert(0, this.m_oSelectionButton);
            // Every page except propertyTabPage gets the selection controller.
            this.m_oMeasurePage.SetSelectionController(this.selectionController);
            this.m_oCutPage.SetSelectionController(this.selectionController);
            this.m_oSifPage.SetSelectionController(this.selectionController);
            this.propertyPage.SetSelectionController(this.selectionController);
            this.m_oMoveNodesPage.SetSelectionController(this.selectionController);
            this.m_oChangeLengthPage.SetSelectionController(this.selectionController);
            this.m_oCopyPage.SetSelectionController(this.selectionController);
        }

        /// <summary>
        /// Only the two property pages use specifications; the tool pages get no spec controller.
        /// </summary>
        public void SetSpecificationController(SpecController aSpecController)
        {
            propertyTabPage.SetSpecificationController(aSpecController);
            propertyPage.SetSpecificationController(aSpecController);
        }

        /// <summary>
        /// Stored only; the tool handlers, SelectionTypeChanged and InitCurrentPage dereference it.
        /// </summary>
        public void SetRibbonPageController(RibbonPageController aRibbonPageController)
        {
            m_oRibbonPageController = aRibbonPageController;
        }

        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            // When InvokeReponse(1560) returns true, no group or button is created and all button
            // fields remain null.
            if (ParamsDatabaseConfig.InvokeReponse(1560))
            {
                return;
            }

            // Buttons are appended in this order: Measure, Remove, Cut, Merge, SIF, second SIF,
            // Move nodes, Change length, Copy, Properties. Button labels use untranslated
            // HiddenString text here, and TranslateAll replaces them later.
            m_oModificationRibbonGroup = new RibbonGroup();
            m_oModificationRibbonGroup.Header = ParamsDatabaseConfig.HiddenString(2124);
            aTab.Items.Add(m_oModificationRibbonGroup);

            m_oMeasureButton = new RibbonButton();
            m_oMeasureButton.Label = ParamsDatabaseConfig.HiddenString(2128);
            m_oMeasureButton.Click += MeasureButton_Click;
            m_oMeasureButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2132));
            // Each Tag holds the HelpTopic linked to that button.
            m_oMeasureButton.Tag = HelpTopic.MeasureButton;
            m_oModificationRibbonGroup.Items.Add(m_oMeasureButton);

            RemoveButton = new RibbonButton();
            RemoveButton.Label = ParamsDatabaseConfig.HiddenString(2136);
            RemoveButton.Click += RemoveButton_Click;
            RemoveButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2140));
            m_oModificationRibbonGroup.Items.Add(RemoveButton);

            m_oCutButton = new RibbonButton();
            m_oCutButton.Label = ParamsDatabaseConfig.HiddenString(2144);
            m_oCutButton.Click += CutButton_Click;
            m_oCutButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2148));
            m_oCutButton.Tag = HelpTopic.CutButton;
            m_oModificationRibbonGroup.Items.Add(m_oCutButton);

            m_oMergeButton = new RibbonButton();
            m_oMergeButton.Label = ParamsDatabaseConfig.HiddenString(2152);
            m_oMergeButton.Click += MergeButton_Click;
            m_oMergeButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2156));
            m_oMergeButton.Tag = HelpTopic.MergeButton;
            m_oModificationRibbonGroup.Items.Add(m_oMergeButton);

            m_oSifButton = new RibbonButton();
            m_oSifButton.Label = ParamsDatabaseConfig.HiddenString(2160);
            m_oSifButton.Click += SifButton_Click;
            m_oSifButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2164));
            m_oSifButton.Tag = HelpTopic.SifButton;
            m_oModificationRibbonGroup.Items.Add(m_oSifButton);

            m_oSecondSifButton = new RibbonButton();
            m_oSecondSifButton.Label = ParamsDatabaseConfig.HiddenString(2168);
            m_oSecondSifButton.Click += SecondSifButton_Click;
            m_oSecondSifButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2172));
            m_oSecondSifButton.Tag = HelpTopic.SecondSifButton;
            m_oModificationRibbonGroup.Items.Add(m_oSecondSifButton);

            m_oMoveNodesButton = new RibbonButton();
            m_oMoveNodesButton.Label = ParamsDatabaseConfig.HiddenString(900);
            m_oMoveNodesButton.Click += MoveNodesButton_Click;
            m_oMoveNodesButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2176));
            m_oMoveNodesButton.Tag = HelpTopic.MoveNodesButton;
            m_oModificationRibbonGroup.Items.Add(m_oMoveNodesButton);

            m_oChangeLengthButton = new RibbonButton();
            m_oChangeLengthButton.Label = ParamsDatabaseConfig.HiddenString(740);
            m_oChangeLengthButton.Click += ChangeLengthButton_Click;
            m_oChangeLengthButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2180));
            m_oChangeLengthButton.Tag = HelpTopic.ChangeLengthButton;
            m_oModificationRibbonGroup.Items.Add(m_oChangeLengthButton);

            CopyButton = new RibbonButton();
            CopyButton.Label = ParamsDatabaseConfig.HiddenString(796);
            CopyButton.Click += CopyButton_Click;
            CopyButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2184));
            CopyButton.Tag = HelpTopic.CopyButton;
            m_oModificationRibbonGroup.Items.Add(CopyButton);

            m_oPropertiesButton = new RibbonMenuButton();
            m_oPropertiesButton.Label = ParamsDatabaseConfig.HiddenString(2188);
            m_oPropertiesButton.LargeImageSource = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2192));
            // Unlike the button labels, menu headers are translated at creation through
            // m_oApplication. Each Tag holds the PropertyType that PropertyMenuItem_Click casts
            // back to pick the page content, help topic and selection type.
            m_oPropertiesButton.Items.Add(new RibbonMenuItem
            {
                Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2196)),
                Tag = PropertyType.RoomTemperature
            });
            m_oPropertiesButton.Items.Add(new RibbonMenuItem
            {
                Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2200)),
                Tag = PropertyType.DesignConditions
            });
            m_oPropertiesButton.Items.Add(new RibbonMenuItem
            {
                Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2204)),
                Tag = PropertyType.PipingCode
            });
            m_oPropertiesButton.Items.Add(new RibbonMenuItem
            {
                Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(1388)),
                Tag = PropertyType.Soil
            });
            m_oPropertiesButton.Items.Add(new RibbonMenuItem
            {
                Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2208)),
                Tag = PropertyType.Stress
            });
            m_oPropertiesButton.Items.Add(new RibbonMenuItem
            {
                Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(1596)),
                Tag = PropertyType.Section
            });
            m_oPropertiesButton.Items.Add(new RibbonMenuItem
            {
                Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2212)),
                Tag = PropertyType.EndConditions
            });
            // The same handler serves all seven items. The cast in the loop holds because only
            // RibbonMenuItem objects were added above.
            foreach (RibbonMenuItem menuItem in m_oPropertiesButton.Items)
            {
                menuItem.Click += PropertyMenuItem_Click;
            }
            m_oModificationRibbonGroup.Items.Add(m_oPropertiesButton);
        }

        public void TranslateAll()
        {
            // The test is negated here: translation runs only when InvokeReponse(1564) returns
            // true, the opposite sense of the checks in SetSelectionController and
            // AddControlsToRibbonTab.
            if (!ParamsDatabaseConfig.InvokeReponse(1564))
            {
                return;
            }

            // The group header and the Properties label are read with different HiddenString keys
            // from those used at creation.
            m_oModificationRibbonGroup.Header = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2216));
            RemoveButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(1092));
            m_oCutButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(836));
            m_oMergeButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2220));
            m_oSifButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2224));
            m_oSecondSifButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2228));
            m_oMoveNodesButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(900));
            m_oChangeLengthButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(740));
            CopyButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(796));
            m_oPropertiesButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(924));
            m_sMessage1 = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2232));
            m_sMessage2 = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2236));
            m_sMergeErrorMessage = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2240));
            m_sMessage4 = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(552));
            m_sMessage5 = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2244));
            m_oMeasureButton.Label = m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2128));
            // Each tool page then translates its own controls; propertyTabPage is not called here.
            m_oMeasurePage.TranslateAll();
            m_oCutPage.TranslateAll();
            m_oSifPage.TranslateAll();
            propertyPage.TranslateAll();
            m_oMoveNodesPage.TranslateAll();
            m_oChangeLengthPage.TranslateAll();
            m_oCopyPage.TranslateAll();
        }

        /// <summary>
        /// Opens the measure page. It is the only tool-page handler that clears the selection
        /// before switching to node selection, so measuring always starts from an empty node
        /// selection.
        /// </summary>
        private void MeasureButton_Click(
          object sender,
          RoutedEventArgs e)
        {
            this.drawController.currentTool = DrawTool.Measure;
            this.selectionController.UnselectList();
            this.selectionController.SetSelectionType(SelectionType.Node);
            this.m_oFrame.Visibility = Visibility.Visible;
            this.m_oFrame.NavigationService.Navigate(this.m_oMeasurePage);
            // InitializePage runs only when SelectButton returns true; otherwise the page is shown
            // with its existing state.
            if (this.m_oRibbonPageController.SelectButton(this.m_oMeasureButton, this.m_oMeasurePage, false))
            {
                this.m_oMeasurePage.InitializePage();
            }
        }

        /// <summary>
        /// Deletes the current selection as one command whose type follows the selection type.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless InvokeReponse(1568) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(1568))
            {
                return;
            }

            // An empty selection shows a translated message and builds no command.
            if (this.selectionController.selectedList.Count == 0)
            {
                MessageBox.Show(this.m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2248)));
                return;
            }

            BaseCommand command;
            // Cast<T> turns the whole list into the type that matches the selection type, so it
            // relies on every selected object being of that type.
            switch (this.selectionController.GetSelectionType())
            {
                case SelectionType.Node:
                    List<Node> nodes = this.selectionController.selectedList.Cast<Node>().ToList();
                    foreach (Node node in nodes)
                    {
                        // Every node is checked before any command is built, so one node with a
                        // status below 4 cancels the whole removal, with a message, and nothing is
                        // removed.
                        if (ModelHelper.GetNodeStatus(this.selectionController.model, node) < 4)
                        {
                            MessageBox.Show(this.m_oApplication.GetTranslated(ParamsDatabaseConfig.HiddenString(2252)));
                            return;
                        }
                    }
                    command = new RemoveEmptyNodeCommand(this.selectionController.model, nodes);
                    break;
                case SelectionType.Restraint:
                    List<Restraint> restraints = this.selectionController.selectedList.Cast<Restraint>().ToList();
                    command = new RemoveRestraintCommand(this.selectionController.model, restraints);
                    break;
                case SelectionType.Element:
                    List<Element> elements = this.selectionController.selectedList.Cast<Element>().ToList();
                    command = new RemoveElementCommand(this.selectionController.model, elements, true);
                    break;
                // Any other selection type returns silently, without a message or a command.
                default:
                    return;
            }

            // After the command is queued, the selection is cleared and plugins are notified so
            // that no removed object stays selected.
            this.m_oCommandController.AddCommand(command);
            this.selectionController.UnselectList();
            this.selectionController.NotifyAllPluginsFromSelectionChanged();
        }

        private void CutButton_Click(object sender, RoutedEventArgs e)
        {
            this.drawController.currentTool = DrawTool.Cut;
            this.selectionController.SetSelectionType(SelectionType.Element);
            this.m_oFrame.Visibility = Visibility.Visible;
            this.m_oFrame.NavigationService.Navigate(this.m_oCutPage);
            if (this.m_oRibbonPageController.SelectButton(this.m_oCutButton, this.m_oCutPage, false))
            {
                this.m_oCutPage.InitializePage();
            }
        }

        /// <summary>
        /// Merges the two elements that meet at a single selected node into one, through a
        /// MergeCommand.
        /// </summary>
        private void MergeButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless InvokeReponse(1572) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(1572))
            {
                return;
            }

            // Starts as true, so every path that does not reach one of the two AddCommand calls
            // ends in the error message.
            bool mergeFailed = true;
            // The help topic is set before any check, so it changes even when the merge is
            // refused.
            this.m_oApplication.SetHelpTopic(HelpTopic.MergeButton);
            // Exactly one object must be selected, and it must be a Node. Two selected nodes, or
            // one element, fall through to the error message.
            if (this.selectionController.selectedList.Count == 1)
            {
                Node node = this.selectionController.selectedList[0] as Node;
                if (node != null)
                {
                    // Colinear pipes are tested before successive bends. Casting Elements[0] and
                    // Elements[1] relies on the helper having confirmed that both are of that
                    // type. Example: a node between two colinear pipes with matching properties
                    // queues a MergeCommand, while the same pipes with differing properties show
                    // the error.
                    if (ModelHelper.NodeIsBetween2ColinearPipes(node))
                    {
                        Pipe firstPipe = (Pipe)node.Elements[0];
                        Pipe secondPipe = (Pipe)node.Elements[1];
                        if (ModelHelper.CompareElementProperties(firstPipe, secondPipe))
                        {
                            this.m_oCommandController.AddCommand(new MergeCommand(this.selectionController.model, node));
                            this.selectionController.UnselectList();
                            this.selectionController.NotifyAllPluginsFromSelectionChanged();
                            mergeFailed = false;
                        }
                    }
                    else if (ModelHelper.NodeIsBetween2SuccessiveBends(node))
                    {
                        // The same rule applies to two successive bends: their properties must
                        // match before the merge is queued.
                        Bend firstBend = (Bend)node.Elements[0];
                        Bend secondBend = (Bend)node.Elements[1];
                        if (ModelHelper.CompareElementProperties(firstBend, secondBend))
                        {
                            this.m_oCommandController.AddCommand(new MergeCommand(this.selectionController.model, node));
                            this.selectionController.UnselectList();
                            this.selectionController.NotifyAllPluginsFromSelectionChanged();
                            mergeFailed = false;
                        }
                    }
                }
            }

            if (mergeFailed)
            {
                MessageBox.Show(this.m_sMergeErrorMessage);
            }
        }

        /// <summary>
        /// Unlike Measure, the SIF tool keeps the current selection and switches to node selection
        /// only after the page is shown and possibly initialized.
        /// </summary>
        private void SifButton_Click(object sender, RoutedEventArgs e)
        {
            this.drawController.currentTool = DrawTool.Sif;
            this.m_oFrame.Visibility = Visibility.Visible;
            this.m_oFrame.NavigationService.Navigate(this.m_oSifPage);
            if (this.m_oRibbonPageController.SelectButton(this.m_oSifButton, this.m_oSifPage, false))
            {
                this.m_oSifPage.InitializePage();
            }
            this.selectionController.SetSelectionType(SelectionType.Node);
        }

        /// <summary>
        /// Shares m_oSifPage with the first SIF tool. Only the SecondSif draw tool and element
        /// selection tell the two apart.
        /// </summary>
        private void SecondSifButton_Click(object sender, RoutedEventArgs e)
        {
            this.drawController.currentTool = DrawTool.SecondSif;
            this.m_oFrame.Visibility = Visibility.Visible;
            this.m_oFrame.NavigationService.Navigate(this.m_oSifPage);
            if (this.m_oRibbonPageController.SelectButton(this.m_oSecondSifButton, this.m_oSifPage, false))
            {
                this.m_oSifPage.InitializePage();
            }
            this.selectionController.SetSelectionType(SelectionType.Element);
        }

        /// <summary>
        /// Same sequence as the other tool buttons, but with node selection, because nodes are what
        /// this tool moves.
        /// </summary>
        private void MoveNodesButton_Click(object sender, RoutedEventArgs e)
        {
            this.drawController.currentTool = DrawTool.MoveNodes;
            this.m_oFrame.Visibility = Visibility.Visible;
            this.m_oFrame.NavigationService.Navigate(this.m_oMoveNodesPage);
            if (this.m_oRibbonPageController.SelectButton(this.m_oMoveNodesButton, this.m_oMoveNodesPage, false))
            {
                this.m_oMoveNodesPage.InitializePage();
            }
            this.selectionController.SetSelectionType(SelectionType.Node);
        }

        /// <summary>
        /// Shows the change-length page and switches to element selection after the page is set up.
        /// </summary>
        private void ChangeLengthButton_Click(object sender, RoutedEventArgs e)
        {
            this.drawController.currentTool = DrawTool.ChangeLength;
            this.m_oFrame.Visibility = Visibility.Visible;
            this.m_oFrame.NavigationService.Navigate(this.m_oChangeLengthPage);
            if (this.m_oRibbonPageController.SelectButton(this.m_oChangeLengthButton, this.m_oChangeLengthPage, false))
            {
                this.m_oChangeLengthPage.InitializePage();
            }
            this.selectionController.SetSelectionType(SelectionType.Element);
        }

        /// <summary>
        /// Shows the copy page and switches to element selection after the page is set up.
        /// </summary>
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            this.drawController.currentTool = DrawTool.Copy;
            this.m_oFrame.Visibility = Visibility.Visible;
            this.m_oFrame.NavigationService.Navigate(this.m_oCopyPage);
            if (this.m_oRibbonPageController.SelectButton(this.CopyButton, this.m_oCopyPage, false))
            {
                this.m_oCopyPage.InitializePage();
            }
            this.selectionController.SetSelectionType(SelectionType.Element);
        }

        /// <summary>
        /// Shows the property page for the PropertyType stored in the clicked item's Tag.
        /// </summary>
        private void PropertyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless InvokeReponse(1576) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(1576))
            {
                return;
            }

            // The sender is the clicked menu item, not m_oPropertiesButton, so the item itself is
            // the one handed to SelectButton.
            RibbonMenuItem ribbonMenuItem = (RibbonMenuItem)sender;
            drawController.currentTool = DrawTool.Properties;
            // When SelectButton returns true, the property type is set before InitializePage, and
            // the tab page is filled for the same type so both views agree.
            if (this.m_oRibbonPageController.SelectButton(ribbonMenuItem, this.propertyPage, false))
            {
                propertyPage.InitializePropertyType((PropertyType)ribbonMenuItem.Tag);
                this.propertyPage.InitializePage();
                propertyTabPage.FillProperties((PropertyType)ribbonMenuItem.Tag);
            }
            // Here navigation follows initialization, the reverse of the order in the tool
            // buttons.
            this.m_oFrame.NavigationService.Navigate(this.propertyPage);
            this.m_oFrame.Visibility = Visibility.Visible;

            // Maps each of the seven menu tags to its help topic; the switch has a case for every
            // item added in AddControlsToRibbonTab.
            switch ((PropertyType)ribbonMenuItem.Tag)
            {
                case PropertyType.RoomTemperature:
                    this.m_oApplication.SetHelpTopic(HelpTopic.RoomTemperatureButton);
                    break;
                case PropertyType.DesignConditions:
                    this.m_oApplication.SetHelpTopic(HelpTopic.DesignConditionsButton);
                    break;
                case PropertyType.PipingCode:
                    this.m_oApplication.SetHelpTopic(HelpTopic.PipingCodeButton);
                    break;
                case PropertyType.Soil:
                    this.m_oApplication.SetHelpTopic(HelpTopic.SoilButton);
                    break;
                case PropertyType.Stress:
                    this.m_oApplication.SetHelpTopic(HelpTopic.StressButton);
                    break;
                case PropertyType.Section:
                    this.m_oApplication.SetHelpTopic(HelpTopic.SectionButton);
                    break;
                case PropertyType.EndConditions:
                    this.m_oApplication.SetHelpTopic(HelpTopic.EndConditionsButton);
                    break;
            }

            // End conditions apply to nodes and the other six types to elements. The main scene,
            // cast to an Eyeshot Workspace, is then invalidated so it is redrawn.
            if ((PropertyType)ribbonMenuItem.Tag == PropertyType.EndConditions)
            {
                this.selectionController.SetSelectionType(SelectionType.Node);
            }
            else
            {
                this.selectionController.SetSelectionType(SelectionType.Element);
            }
            ((devDept.Eyeshot.Workspace)this.selectionController.GetMainScene()).Invalidate();
        }

        /// <summary>
        /// Sends a selection change to the page of the current tool and brings that page back into
        /// the Frame.
        /// </summary>
        public void SelectionChanged()
        {
            // Nothing happens unless InvokeReponse(1580) returns true.
            if (!ParamsDatabaseConfig.InvokeReponse(1580))
                return;
            // Stops when SetSelectionController has not stored a controller, or when the draw
            // controller given to the constructor is not active.
            if (this.selectionController == null || !this.m_oDrawController.Active)
                return;
            // Relies on the DrawTool order: any tool whose value is below Measure is ignored here.
            if (this.drawController.currentTool < DrawTool.Measure)
                return;

            // The property tab is hidden for every tool and shown again only in the Properties
            // case.
            this.controlTabItem.Visibility = Visibility.Collapsed;
            this.m_oFrame.Visibility = Visibility.Visible;
            // Sif and SecondSif both go to m_oSifPage. A tool at or above Measure with no case
            // leaves the Frame visible without navigating.
            switch (this.drawController.currentTool)
            {
                case DrawTool.Measure:
                    this.m_oFrame.NavigationService.Navigate(this.m_oMeasurePage);
                    this.m_oMeasurePage.SelectionChanged();
                    break;
                case DrawTool.Cut:
                    this.m_oFrame.NavigationService.Navigate(this.m_oCutPage);
                    this.m_oCutPage.SelectionChanged();
                    break;
                case DrawTool.MoveNodes:
                    this.m_oFrame.NavigationService.Navigate(this.m_oMoveNodesPage);
                    this.m_oMoveNodesPage.SelectionChanged();
                    break;
                case DrawTool.Sif:
                    this.m_oFrame.NavigationService.Navigate(this.m_oSifPage);
                    this.m_oSifPage.SelectionChanged();
                    break;
                case DrawTool.SecondSif:
                    this.m_oFrame.NavigationService.Navigate(this.m_oSifPage);
                    this.m_oSifPage.SelectionChanged();
                    break;
                case DrawTool.Copy:
                    this.m_oFrame.NavigationService.Navigate(this.m_oCopyPage);
                    this.m_oCopyPage.SelectionChanged();
                    break;
                case DrawTool.Properties:
                    this.m_oFrame.NavigationService.Navigate(this.propertyPage);
                    this.propertyPage.SelectionChanged();
                    this.controlTabItem.Visibility = Visibility.Visible;
                    break;
                case DrawTool.ChangeLength:
                    this.m_oFrame.NavigationService.Navigate(this.m_oChangeLengthPage);
                    this.m_oChangeLengthPage.SelectionChanged();
                    break;
            }
        }

        /// <summary>
        /// The argument is ignored; any change of selection type clears the ribbon button
        /// selection.
        /// </summary>
        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
            m_oRibbonPageController.UnselectButton();
        }

        /// <summary>
        /// Every tool page draws its overlay on each call, whatever the current tool; the property
        /// page draws nothing here.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            // The measure page is the only page that gets the draw controller per call, since
            // SetDrawController does not pass it on to that page.
            this.m_oMeasurePage.DrawOverlay(aScene, this.drawController);
            this.m_oCutPage.DrawOverlay(aScene);
            this.m_oSifPage.DrawOverlay(aScene);
            this.m_oChangeLengthPage.DrawOverlay(aScene);
            this.m_oMoveNodesPage.DrawOverlay(aScene);
            this.m_oCopyPage.DrawOverlay(aScene);
        }

        /// <summary>
        /// Stores the controller whose currentTool and currentModule drive this class and passes it
        /// to all pages except the measure page and propertyTabPage.
        /// </summary>
        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
        {
            this.drawController = aDrawController;
            m_oCutPage.SetDrawController(aDrawController);
            m_oSifPage.SetDrawController(aDrawController);
            m_oMoveNodesPage.SetDrawController(aDrawController);
            m_oChangeLengthPage.SetDrawController(aDrawController);
            m_oCopyPage.SetDrawController(aDrawController);
            propertyPage.SetDrawController(aDrawController);
        }

        /// <summary>
        /// Picks the solver plugin used by the property page for this study.
        /// </summary>
        public void SetCurrentStudy(string aWorkingDirectory, StudyModel aStudyModel)
        {
            // The host is cast to IObdanixPluginRegistry to list the solver plugins. The first
            // solver whose name equals the study's SolverName is passed on; if none matches,
            // propertyPage keeps its previous solver.
            foreach (IObdanixSolver solver in (this.m_oApplication as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixSolver>())
            {
                if (solver.GetSolverName() == aStudyModel.SolverName)
                {
                    this.propertyPage.SetSolver(solver);
                    return;
                }
            }
        }

        /// <summary>
        /// After a command runs, rebuilds the property views so they show the updated model.
        /// </summary>
        public void UpdateViewAfterCommand(BaseCommand aCommand)
        {
            // Nothing happens unless InvokeReponse(1584) returns true, and only the Properties
            // tool is refreshed.
            if (!ParamsDatabaseConfig.InvokeReponse(1584))
                return;
            if (this.drawController.currentTool != DrawTool.Properties)
                return;

            // FinalizePage runs before the page is rebuilt with the same propertyType, so the
            // refresh keeps the property type the user chose.
            this.propertyPage.FinalizePage();
            this.propertyPage.InitializePropertyType(this.propertyPage.propertyType);
            this.propertyPage.InitializePage();
            this.propertyTabPage.FillProperties(this.propertyPage.propertyType);
            this.m_oFrame.NavigationService.Navigate(this.propertyPage);
            this.m_oFrame.Visibility = Visibility.Visible;
            // End conditions use node selection; outside the MetaPiping module, component
            // selection is used, a case that PropertyMenuItem_Click never chooses; otherwise
            // element selection is used.
            if (this.propertyPage.propertyType == PropertyType.EndConditions)
            {
                this.selectionController.SetSelectionType(SelectionType.Node);
            }
            else if (this.drawController.currentModule != ObdanixModule.MetaPiping)
            {
                this.selectionController.SetSelectionType(SelectionType.Component);
            }
            else
            {
                this.selectionController.SetSelectionType(SelectionType.Element);
            }
            this.drawController.InvalidateScene(false);
        }

        /// <summary>
        /// Called by the host to fill its property tab. The frame's Parent is cast to TabItem, so
        /// the frame must be the tab item's direct content.
        /// </summary>
        public void FillItem(
          System.Windows.Controls.Image TabItemImage,
          Frame TabContent)
        {
            TabItemImage.Source = WPFUtils.CreateBitmapImage(ParamsDatabaseConfig.HiddenString(2256));
            this.controlTabItem = (TabItem)TabContent.Parent;
            TabContent.NavigationService.Navigate(this.propertyTabPage);
            // The tab starts hidden, and ShowPropertyTab or SelectionChanged shows it later.
            this.controlTabItem.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows or hides the property tab, only in the MetaPiping module and only after FillItem
        /// and SetDrawController have run.
        /// </summary>
        public void ShowPropertyTab(bool aValue)
        {
            if (this.controlTabItem == null || this.drawController == null)
                return;
            if (this.drawController.currentModule != ObdanixModule.MetaPiping)
                return;

            // Colored objects and the grid are cleared on both show and hide, so a shown tab
            // starts empty until FillProperties runs.
            drawController.UncolorList();
            propertyTabPage.ClearGrid();
            this.controlTabItem.Visibility = aValue ? Visibility.Visible : Visibility.Collapsed;
            if (aValue)
            {
                (this.controlTabItem.Parent as TabControl).SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lets the property pages refill the tab page for another PropertyType through this view
        /// model.
        /// </summary>
        public void FillProperties(PropertyType aPropertyType)
        {
            this.propertyTabPage.FillProperties(aPropertyType);
        }

        /// <summary>
        /// Asks the ribbon page controller to initialize whichever page it holds as current.
        /// </summary>
        public void InitCurrentPage()
        {
            m_oRibbonPageController.InitializeCurrentPage();
        }

        /// <summary>
        /// Returns null until SetSelectionController has stored a controller, or when that method
        /// returned early.
        /// </summary>
        public SelectionController GetSelectionController()
        {
            return this.selectionController;
        }

        /// <summary>
        /// Returns the controller from SetDrawController, not the one given to the constructor.
        /// </summary>
        public Obdanix.MetaPiping.Draw.DrawController GetDrawController()
        {
            return this.drawController;
        }
    }
    #endregion
}
