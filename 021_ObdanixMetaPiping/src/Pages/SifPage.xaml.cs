/*
 * Side panel page that builds SIF editing tabs from the current selection and applies the entered
 * values as one command. The host passes in the application, the selection controller and the draw
 * controller through setters. InitializePage marks the page as displayed and calls
 * SelectionChanged, which rebuilds the tabs only while the page is displayed. A single selected
 * Node gets one tab per Pipe, Bend or Reducer it holds, plus a first tab covering all of them,
 * while a single selected Pipe, Bend or Reducer gets one page in SifElementFrame. Choosing a tab
 * highlights the matching elements in the drawing, and Apply gathers values from every created
 * page, sends them as a command, clears the selection and rebuilds.
 */
namespace Obdanix.MetaPiping.Pages
{
    using Obdanix.MetaPiping.Conception.Configurations;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using Obdanix.MetaPiping.Conception;
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Draw;
    using Obdanix.MetaPiping.Selection;
    using Obdanix.SDK;

    /// <summary>
    /// Logique d'interaction pour SifPage.xaml
    /// </summary>
    public partial class SifPage : Page, Obdanix.MetaPiping.Conception.IObdanixLeftPage 
    {

        /// <summary>
        /// The title and message subpages are created once here and kept for the page's lifetime;
        /// TranslateAll and SelectionChanged later change only their text.
        /// </summary>
        public SifPage(CommandController aCommandController)
        {
            InitializeComponent();
            _commandController = aCommandController;
            m_TitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessagePage);
        }
        /// <summary>
        /// TranslateAll uses this without a null check, so SetApplication must be called before
        /// TranslateAll; SelectionChanged checks it for null before translating.
        /// </summary>
        private Obdanix.SDK.IObdanixApplication m_Application;
        private CommandController _commandController;
        private Obdanix.MetaPiping.Draw.DrawController _DrawController;
        private Obdanix.MetaPiping.Selection.SelectionController _SelectionController;
        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;
        /// <summary>
        /// True between InitializePage and FinalizePage; SelectionChanged does nothing while it is
        /// false, so a hidden page is never rebuilt.
        /// </summary>
        private bool _IsDisplayed;
        /// <summary>
        /// Node whose elements fill the tabs; the all-elements tab uses it to color every
        /// qualifying element. It stays null when the selection is a single element.
        /// </summary>
        private Obdanix.MetaPiping.Core.Node _SelectedNode;
        /// <summary>
        /// Holds each SifElementPage created by the last rebuild, including the all-elements page;
        /// btnApply_Click reads values from every entry.
        /// </summary>
        private List<SifElementPage> m_PagesList = new List<SifElementPage>();

        /// <summary>
        /// pour passer l'application
        /// </summary>
        public void SetApplication(Obdanix.SDK.IObdanixApplication application) 
        {
            this.m_Application = application;
        }

        /// <summary>
        /// pour passer le gestionnaire de sélection
        /// </summary>
        public void SetSelectionController(Obdanix.MetaPiping.Selection.SelectionController aSelectionController)
        {
            this._SelectionController = aSelectionController;
        }

        /// <summary>
        /// pour passer le gestionnaire de dessin
        /// </summary>
        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController) 
        {
            this._DrawController = aDrawController;
        }

        /// <summary>
        /// Translate all strings in all elements of the page tabitem
        /// </summary>
        public void TranslateAll()
        {
            // Each text is looked up through ParamsDatabaseConfig.HiddenString and then translated
            // by the application.
            m_TitlePage.Title.Text = this.m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(948));
            m_TitlePage.Description.Text = this.m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(952));
            m_MessagePage.Message.Text = this.m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(960));
        }

        /// <summary>
        /// initializePage
        /// </summary>
        public void InitializePage()
        {
            // Without a selection controller nothing can be shown, so the page is not marked as
            // displayed and later SelectionChanged calls remain no-ops.
            if (this._SelectionController == null)
            {
                return;
            }
            // uncolor
            if (this._DrawController != null)
            {
                // Clears any highlight left by another page before this one starts coloring
                // elements.
                _DrawController.UncolorList();
            }
            // Must be set before SelectionChanged is called, because it returns early while the
            // page is not displayed.
            this._IsDisplayed = true;
            this.SelectionChanged();
        }

        /// <summary>
        /// finalize the page when changing
        /// </summary>
        public void FinalizePage()
        {
            // Highlights are cleared only if the page was shown, so a second FinalizePage call
            // does not uncolor the drawing again.
            if (this._IsDisplayed)
            {
                // uncolor
                if (this._DrawController != null)
                {
                    _DrawController.UncolorList();
                }
            }
            this._IsDisplayed = false;
        }

        /// <summary>
        /// Refresh the page on a new selection
        /// </summary>
        public void SelectionChanged()
        {
            // When ParamsDatabaseConfig.InvokeReponse(888) returns false, the page keeps its
            // current content unchanged.
            if (!ParamsDatabaseConfig.InvokeReponse(888))
            {
                return;
            }
            if (this._SelectionController == null || !this._IsDisplayed)
            {
                return;
            }

            // Tabs are built only when exactly one object is selected; zero or several selected
            // objects fall through to the message branch at the end.
            if (this._SelectionController.selectedList.Count == 1)
            {
                this._SelectedNode = null;
                // hide the message
                MessageFrame.Height = 0;
                //shows the tabs
                SifPanel.Visibility = Visibility.Visible;
                // Old tabs and pages are discarded so pages from an earlier selection do not stack
                // up, and so m_PagesList holds only what Apply should read.
                this.TabElements.Items.Clear();
                this.m_PagesList.Clear();
                //hide the second page
                SifElementFrame.NavigationService.Navigate(null);

                if (this._SelectionController.selectedList[0] is Node)
                {
                    this._SelectedNode = (Node)this._SelectionController.selectedList[0];
                    // Creation of the pages
                    foreach (Element element in this._SelectedNode.Elements)
                    {
                        // Only Pipe, Bend and Reducer elements get a tab; any other element of the
                        // node is skipped.
                        if (element is Pipe || element is Bend || element is Reducer)
                        {
                            TabItem elementTab = new TabItem();
                            elementTab.Background = System.Windows.Media.Brushes.Transparent;
                            // The header suffix comes from the current tab count, so the first
                            // qualifying element gets 1 and the second gets 2. The all-elements
                            // tab is inserted only after the loop and does not shift this
                            // numbering.
                            elementTab.Header = ParamsDatabaseConfig.HiddenString(964) + (TabElements.Items.Count + 1);
                            // Storing the element in Tag lets tabSifElements_SelectionChanged know
                            // which element to color.
                            elementTab.Tag = element;

                            Frame elementFrame = new Frame();
                            elementFrame.Background = System.Windows.Media.Brushes.Transparent;

                            elementTab.Content = elementFrame;
                            this.TabElements.Items.Add(elementTab);

                            // Each page is built with both the element and its node, and is kept
                            // in the list for Apply.
                            SifElementPage elementPage = this.ShowSifElementPage((Piping)element, elementFrame, this._SelectedNode);
                            this.m_PagesList.Add(elementPage);
                        }
                    }
                    // The all-elements tab is added only if at least one qualifying element was
                    // found; a node with none leaves the tab control empty but visible.
                    if (this.TabElements.Items.Count > 0)
                    {
                        // Creation of a tab for all the elements
                        TabItem allTab = new TabItem();
                        allTab.Background = System.Windows.Media.Brushes.Transparent;
                        allTab.Header = ParamsDatabaseConfig.HiddenString(968);
                        // A null Tag marks the all-elements tab, and tab selection then colors
                        // every qualifying element of _SelectedNode.
                        allTab.Tag = null;

                        Frame allFrame = new Frame();
                        allFrame.Background = System.Windows.Media.Brushes.Transparent;

                        allTab.Content = allFrame;
                        // Inserted at index 0 so it appears before the numbered tabs, while its
                        // page is appended last in m_PagesList, so the list order differs from the
                        // tab order.
                        this.TabElements.Items.Insert(0, allTab);

                        // Built with a null piping and the selected node.
                        SifElementPage allPage = this.ShowSifElementPage(null, allFrame, this._SelectedNode);
                        this.m_PagesList.Add(allPage);

                        // active this tab when selecting the tabcontrol
                        this.TabElements.SelectedIndex = 0;
                    }
                }
                else if (this._SelectionController.selectedList[0] is Pipe
                    || this._SelectionController.selectedList[0] is Bend
                    || this._SelectionController.selectedList[0] is Reducer)
                {
                    // A single element selected directly goes into SifElementFrame with no node
                    // and no tabs.
                    SifElementPage elementPage = this.ShowSifElementPage((Obdanix.MetaPiping.Core.Piping)this._SelectionController.selectedList[0], this.SifElementFrame, null);
                    this.m_PagesList.Add(elementPage);
                }
                else
                {
                    // show the message
                    if (this.m_Application != null)
                    {
                        m_MessagePage.Message.Text = this.m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(960));
                    }
                    // A height of 40 reveals the message frame, which the single-selection path
                    // collapses to height 0.
                    MessageFrame.Height = 40;
                    // hide the all the frames
                    SifPanel.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // show the message
                if (this.m_Application != null)
                {
                    m_MessagePage.Message.Text = this.m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(960));
                }
                MessageFrame.Height = 40;
                // hide the all the frames
                SifPanel.Visibility = Visibility.Collapsed;
                // With no single selection, highlights are also removed; the non-piping branch
                // above leaves them in place.
                if (this._DrawController != null)
                {
                    _DrawController.UncolorList();
                }
            }
        }

        /// <summary>
        /// Display methode
        /// </summary>
        private SifElementPage ShowSifElementPage(Obdanix.MetaPiping.Core.Piping aPiping, System.Windows.Controls.Frame aFrame, Obdanix.MetaPiping.Core.Node aNode = null)
        {

            // Each page receives the same controllers as this page and is translated before
            // InitializePage loads the piping or node into it.
            SifElementPage aElementPage = new SifElementPage(this._commandController);
            aElementPage.SetApplication(this.m_Application);
            aElementPage.SetDrawController(this._DrawController);
            aElementPage.SetSelectionController(this._SelectionController);
            aElementPage.TranslateAll();
            aElementPage.InitializePage(aPiping, aNode);
            aFrame.NavigationService.Navigate(aElementPage);
            return aElementPage;
        }


        /// <summary>
        /// Draws nothing on the scene.
        /// </summary>
        public void DrawOverlay(System.Object aScene) 
        {
         
        }

        /// <summary>
        /// When selectiong the second part par def is nothing is selected
        /// </summary>
        private void tabSifElements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(892))
            {
                return;
            }
            // Previous highlighting is cleared on every tab change, before the new tab's elements
            // are colored.
            _DrawController.UncolorList();
            if (this.TabElements.SelectedIndex > -1)
            {
                // 1-Uncolor all
                // 2-Display the index
                Element aElement = (Element)((TabItem)this.TabElements.Items[this.TabElements.SelectedIndex]).Tag;
                // Color All
                if (aElement != null)
                {
                    _DrawController.AddElementToColorList(aElement, System.Drawing.Color.LightYellow);
                }
                else
                {
                    // For the all-elements tab, the same Pipe, Bend and Reducer filter as the tab
                    // creation is reapplied, so exactly the elements that have tabs get colored.
                    if (this._SelectedNode != null)
                    {
                        foreach (Element nodeElement in this._SelectedNode.Elements)
                        {
                            if (nodeElement is Pipe || nodeElement is Bend || nodeElement is Reducer)
                            {
                                _DrawController.AddElementToColorList(nodeElement, System.Drawing.Color.LightYellow);


                            }
                        }
                    }
                }
                // The scene is redrawn once, after all colors have been set.
                this._DrawController.InvalidateScene(false);
            }
        }


        /// <summary>
        /// Method called by Apply button
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (!ParamsDatabaseConfig.InvokeReponse(896))
            {
                return;
            }
            List<SifParameters> _lSifParams = new List<SifParameters>();
            foreach (SifElementPage rPage in this.m_PagesList)
            {
                // Get the parameters
                UserSIF aUserSif;
                UserSIF aComment;
                Dictionary<string, double> aValues;
                rPage.GetUserSif(out aUserSif, out aComment, out aValues);
                // A page that returns neither a user SIF nor a comment adds nothing to the
                // command.
                if (aUserSif != null || aComment != null)
                {
                    if (aComment != null)
                    {
                        // When a comment is present it is used instead of the user SIF, together
                        // with that page's values.
                        SifParameters sifParameters = new SifParameters(aComment != null ? aComment : aUserSif, aValues);
                        _lSifParams.Add(sifParameters);
                    }
                    else
                    {
                        _lSifParams.Add(new SifParameters(aUserSif, aValues));
                    }
                }
            }

            // Send the command
            ApplySifsCommand oCmd = new ApplySifsCommand(this._SelectionController.model, _lSifParams);
            // All collected parameters go into one command, which is sent even when the list is
            // empty.
            this._commandController.AddCommand(oCmd);

            // unselect and inform that commando is done for listerners
            this._SelectionController.UnselectList();
            // The selection is cleared and plugins are notified before the page rebuilds, so the
            // rebuild reflects the cleared selection.
            this._SelectionController.NotifyAllPluginsFromSelectionChanged();

            // Refresh the page
            this.InitializePage();
        }
    }
}
