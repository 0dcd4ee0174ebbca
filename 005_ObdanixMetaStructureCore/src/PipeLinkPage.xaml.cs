/*
 * Lets the user create, modify or remove a node link between one selected piping node and nearby
 * nodes of the current model, and draws helper overlays in the 3D view. The host injects the
 * application and the selection, draw and command controllers, then calls InitializePage.
 * SelectionChanged resets the page, resolves the selection into a piping model, rates its
 * restraints, finds candidate nodes around it, and loads either an existing link or defaults. The
 * button handlers turn the checked rows, the friction text and the chosen clamp into Add, Modify
 * or Remove commands, then clear the selection. DrawOverlay paints the candidates and the pipe's
 * local axes while the page is active.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaStructure.Core.States;

namespace Obdanix.MetaStructure.Core
{
    public partial class PipeLinkPage : System.Windows.Controls.Page, IObdanixLeftPage
    {
        /// <summary>
        /// Host application, used for translated text and for the search-distance setting.
        /// TranslateAll and SelectionChanged dereference it without a null check, so it must be set
        /// before either runs.
        /// </summary>
        private IObdanixApplication m_Application = null;
        /// <summary>
        /// Supplies the model and the current selection. SelectionChanged returns at once while
        /// this or the draw controller is null.
        /// </summary>
        private SelectionController m_SelectionController = null;
        private DrawController m_DrawController = null;
        private CommandController m_CommandController = null;
        /// <summary>
        /// The title and message sub-pages are created in the constructor and kept, so TranslateAll
        /// can refill their text later.
        /// </summary>
        private TitlePage m_TitlePage;
        private MessagePage m_MessagePage;

        /// <summary>
        /// Axis vectors drawn as arrows from the selected node. Each SelectionChanged resets them
        /// to 0.5 along the global axes; a valid selection replaces them with the pipe's local
        /// axes, halved.
        /// </summary>
        private Vector3D m_AxisX = new Vector3D();
        private Vector3D m_AxisY = new Vector3D();
        private Vector3D m_AxisZ = new Vector3D();

        /// <summary>
        /// Builds the title and message sub-pages with empty text and shows them in their frames;
        /// TranslateAll supplies the real text. SetCommandController can later replace the
        /// controller passed here.
        /// </summary>
        public PipeLinkPage(CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_TitlePage = new TitlePage(string.Empty, string.Empty);
            TitleFrame.Navigate(m_TitlePage);
            m_MessagePage = new MessagePage();
            MessageFrame.Navigate(m_MessagePage);
        }

        /// <summary>
        /// Together with the three setters below, this injects dependencies after construction.
        /// SelectionChanged stays inert until both the selection and draw controllers are present.
        /// </summary>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
        }

        public void SetCommandController(CommandController aCommandController)
        {
            m_CommandController = aCommandController;
        }

        /// <summary>
        /// Pushes translated strings into the title, the message and the three action buttons. It
        /// needs m_Application to be set first.
        /// </summary>
        public void TranslateAll()
        {
            m_TitlePage.SetTitle(m_Application.GetTranslated(IdentifierValueState.HiddenString(424)));
            m_TitlePage.SetDescription(m_Application.GetTranslated(IdentifierValueState.HiddenString(428)));

            m_MessagePage.SetMessage(m_Application.GetTranslated(IdentifierValueState.HiddenString(436)));

            CreateButton.Content = m_Application.GetTranslated(IdentifierValueState.HiddenString(440));
            ModifyButton.Content = m_Application.GetTranslated(IdentifierValueState.HiddenString(444));
            RemoveButton.Content = m_Application.GetTranslated(IdentifierValueState.HiddenString(448));
        }

        /// <summary>
        /// m_IsActive must be set before the call below, because SelectionChanged returns early
        /// while the page is inactive.
        /// </summary>
        public void InitializePage()
        {
            m_IsActive = true;
            SelectionChanged();
        }

        /// <summary>
        /// Clears the candidates and redraws the scene so their markers disappear. The page is then
        /// marked inactive, so later selection and overlay calls do nothing.
        /// </summary>
        public void FinalizePage()
        {
            m_CandidateNodes.Clear();

            if (m_DrawController != null)
            {
                m_DrawController.InvalidateScene(false);
            }
            m_IsActive = false;
        }

        /// <summary>
        /// Rebuilds the whole page from the current selection. The page ends in its valid state
        /// only if every check passes: a single selected Node, a linked piping model, at least one
        /// valid restraint, a pipe on the node, and at least one candidate node. Otherwise it stays
        /// in the reset state, showing only the message.
        /// </summary>
        public void SelectionChanged()
        {
            if (m_SelectionController == null || m_DrawController == null)
                return;

            if (!m_IsActive)
                return;

            // Reset all per-selection state first, so any failed check below leaves nothing from
            // the previous selection for the buttons or the overlay to use.
            m_SelectedNode = null;
            m_LinkedModel = null;
            m_CurrentLink = null;
            m_Clamp = null;
            m_StudyID = 0;
            m_PipeDiameter = 0;

            m_CandidateNodes.Clear();

            // The message frame is visible and the main panel hidden until a valid selection sets
            // the frame height to 0 and shows the panel.
            MessageFrame.Height = 40;
            MainPanel.Visibility = Visibility.Hidden;

            Node1Check.Visibility = Visibility.Hidden;
            Node1Text.Visibility = Visibility.Hidden;
            Node1Textbox.Visibility = Visibility.Hidden;
            Node2Check.Visibility = Visibility.Hidden;
            Node2Text.Visibility = Visibility.Hidden;
            Node2Textbox.Visibility = Visibility.Hidden;
            Node3Check.Visibility = Visibility.Hidden;
            Node3Text.Visibility = Visibility.Hidden;
            Node3Textbox.Visibility = Visibility.Hidden;
            Node4Check.Visibility = Visibility.Hidden;
            Node4Text.Visibility = Visibility.Hidden;
            Node4Textbox.Visibility = Visibility.Hidden;

            StaticTextbox.Text = IdentifierValueState.HiddenString(68);
            DynamicTextbox.Text = IdentifierValueState.HiddenString(68);

            // Initialize Clamp parts

            ClampCheckBox.IsChecked = false;
            ClampCheckBox.Visibility = Visibility.Hidden;
            ClampTextblock.Text = "";
            ClampGrid.Visibility = Visibility.Collapsed;

            // Restraint state 0 means no clamp may be chosen. DatabaseButton_Click ignores clicks
            // in that state, and the clamp checkbox stays hidden.
            m_RestraintState = 0;

            StudyValue.Text = "";
            NodeValue.Text = "";

            CreateButton.Visibility = Visibility.Hidden;
            ModifyButton.Visibility = Visibility.Hidden;
            RemoveButton.Visibility = Visibility.Hidden;

            m_AxisX = new Vector3D(0.5, 0, 0);
            m_AxisY = new Vector3D(0, 0.5, 0);
            m_AxisZ = new Vector3D(0, 0, 0.5);

            m_HasValidSelection = false;

            // d is the upper search distance, kept in the model's base (MKS) length units. It
            // defaults to 0.5 and is replaced by the stored setting when a settings controller
            // exists.
            double d = 0.5;
            IObdanixSettingsController settingCtrl = m_Application.GetSettingsController();
            if (settingCtrl != null)
            {
                d = Convert.ToDouble(settingCtrl.GetSettingValue(IdentifierValueState.HiddenString(236), IdentifierValueState.HiddenString(252)));
            }

            // The converted value is only for display. FindCandidateNodes receives the unconverted
            // d.
            double a = m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, d);

            DistanceValue.Text = a.ToString() + IdentifierValueState.HiddenString(4) + m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);

            // Only a selection of exactly one item that is a Node continues. Anything else leaves
            // node null and the page in its reset state.
            Node node = (m_SelectionController.selectedList.Count == 1) ? m_SelectionController.selectedList[0] as Node : null;

            if (node != null)
            {
                // First ask for the linked model that holds the selection. Failing that, search by
                // coordinates with a 0.001 tolerance and swap in that model's matching node, so
                // restraints and pipes are read from the linked model.
                m_LinkedModel = ModelHelper.getLinkedModelWithSelection(node);

                if (m_LinkedModel == null)
                {
                    m_LinkedModel = ModelHelper.getLinkedModelWithNodePosition(node.Coor.X, node.Coor.Y, node.Coor.Z, 0.001);

                    if (m_LinkedModel != null)
                        node = ModelHelper.FindNode(m_LinkedModel, node.Coor.X, node.Coor.Y, node.Coor.Z, 0.001);
                }

                // The node must have been resolved in a linked model of the piping module type;
                // other module types keep the reset page.
                if (m_LinkedModel != null && node != null && ModelHelper.getLinkedModelType(m_LinkedModel) == ObdanixModule.Piping)
                {
                    List<Restraint> r = ModelHelper.GetValidRestraintOnNode(node, m_LinkedModel);
                    Piping p = ModelHelper.FindFirstPipingOnNode(node);

                    if (r.Count > 0 && p != null)
                    {
                        // The pipe radius is the lower distance bound, so nodes inside the pipe
                        // are skipped. For example, with a diameter of 0.2 and d of 0.5,
                        // candidates must lie between 0.1 and 0.5 from the node.
                        FindCandidateNodes(node, p.Diameter / 2, d);
                        m_RestraintState = CheckRestraints(node, p, r);

                        ClampCheckBox.Visibility = (m_RestraintState == 0) ? Visibility.Hidden : Visibility.Visible;
                        m_PipeDiameter = p.Diameter;

                        // A selection counts as valid only when at least one candidate exists.
                        // Only then are the study, node, axes and rows filled.
                        if (m_CandidateNodes.Count > 0)
                        {
                            m_SelectedNode = node;
                            m_StudyID = ModelHelper.getLinkedModelStudyID(m_LinkedModel);

                            // The local axes are halved so that the arrows in DrawOverlay are
                            // drawn at half the returned length.
                            p.GetLocalAxes(1, out m_AxisX, out m_AxisY, out m_AxisZ);
                            m_AxisX /= 2.0;
                            m_AxisY /= 2.0;
                            m_AxisZ /= 2.0;

                            m_HasValidSelection = true;

                            StudyValue.Text = ModelHelper.getLinkedStudyNameByStudyID(m_StudyID);
                            NodeValue.Text = m_SelectedNode.Name;

                            MessageFrame.Height = 0;
                            MainPanel.Visibility = Visibility.Visible;

                            // All rows start checked. Row k is shown only when at least k
                            // candidates exist, so with 2 candidates only rows 1 and 2 appear.
                            Node1Check.IsChecked = true;
                            Node2Check.IsChecked = true;
                            Node3Check.IsChecked = true;
                            Node4Check.IsChecked = true;

                            Node1Text.Visibility = (m_CandidateNodes.Count > 0) ? Visibility.Visible : Visibility.Hidden;
                            Node1Check.Visibility = Node1Text.Visibility;
                            Node1Textbox.Visibility = Node1Text.Visibility;
                            Node2Text.Visibility = (m_CandidateNodes.Count > 1) ? Visibility.Visible : Visibility.Hidden;
                            Node2Check.Visibility = Node2Text.Visibility;
                            Node2Textbox.Visibility = Node2Text.Visibility;
                            Node3Text.Visibility = (m_CandidateNodes.Count > 2) ? Visibility.Visible : Visibility.Hidden;
                            Node3Check.Visibility = Node3Text.Visibility;
                            Node3Textbox.Visibility = Node3Text.Visibility;
                            Node4Text.Visibility = (m_CandidateNodes.Count > 3) ? Visibility.Visible : Visibility.Hidden;
                            Node4Check.Visibility = Node4Text.Visibility;
                            Node4Textbox.Visibility = Node4Text.Visibility;

                            // An existing link is found by its external node. When one exists, the
                            // rows reflect that link instead of the candidate defaults.
                            m_CurrentLink = FindExistingLink();

                            if (m_CurrentLink != null)
                            {
                                // For an existing link, every row starts unchecked, blank and
                                // hidden. Each link node then re-fills the row matching its
                                // candidate index. A link node that is not among the first four
                                // candidates gets index -1 or above 3 and matches no case.
                                Node1Check.IsChecked = false;
                                Node2Check.IsChecked = false;
                                Node3Check.IsChecked = false;
                                Node4Check.IsChecked = false;

                                Node1Textbox.Text = "";
                                Node2Textbox.Text = "";
                                Node3Textbox.Text = "";
                                Node4Textbox.Text = "";

                                Node1Textbox.Visibility = Visibility.Hidden;
                                Node2Textbox.Visibility = Visibility.Hidden;
                                Node3Textbox.Visibility = Visibility.Hidden;
                                Node4Textbox.Visibility = Visibility.Hidden;

                                foreach (Node n in m_CurrentLink.NodeList)
                                {
                                    int i = m_CandidateNodes.IndexOf(n);

                                    switch (i)
                                    {
                                        case 0:
                                            {
                                                Node1Textbox.Text = n.Name;
                                                Node1Textbox.Visibility = Visibility.Visible;
                                                Node1Check.IsChecked = true;
                                            }
                                            break;

                                        case 1:
                                            {
                                                Node2Textbox.Text = n.Name;
                                                Node2Textbox.Visibility = Visibility.Visible;
                                                Node2Check.IsChecked = true;
                                            }
                                            break;

                                        case 2:
                                            {
                                                Node3Textbox.Text = n.Name;
                                                Node3Textbox.Visibility = Visibility.Visible;
                                                Node3Check.IsChecked = true;
                                            }
                                            break;

                                        case 3:
                                            {
                                                Node4Textbox.Text = n.Name;
                                                Node4Textbox.Visibility = Visibility.Visible;
                                                Node4Check.IsChecked = true;
                                            }
                                            break;
                                    }
                                }

                                StaticTextbox.Text = m_CurrentLink.StaticFriction.ToString();
                                DynamicTextbox.Text = m_CurrentLink.DynamicFriction.ToString();

                                if (m_CurrentLink.Clamp != null)
                                {
                                    m_Clamp = m_CurrentLink.Clamp;

                                    ClampCheckBox.IsChecked = true;
                                    ClampGrid.Visibility = Visibility.Visible;

                                    ClampTextblock.Text = m_Clamp.Name;
                                }

                                // Modify and Remove appear only for an existing link, and Create
                                // appears only when there is none, so exactly one path is offered.
                                ModifyButton.Visibility = Visibility.Visible;
                                RemoveButton.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // For a new link, row k is prefilled with the name of candidate k.
                                // GetCheckedNodes later looks nodes up again by these names.
                                Node1Textbox.Text = (m_CandidateNodes.Count > 0) ? m_CandidateNodes[0].Name : "";
                                Node2Textbox.Text = (m_CandidateNodes.Count > 1) ? m_CandidateNodes[1].Name : "";
                                Node3Textbox.Text = (m_CandidateNodes.Count > 2) ? m_CandidateNodes[2].Name : "";
                                Node4Textbox.Text = (m_CandidateNodes.Count > 3) ? m_CandidateNodes[3].Name : "";

                                CreateButton.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }

            // Redraws the scene after every completed rebuild, whether or not the selection proved
            // valid, so the overlay matches the new state.
            m_DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Returns the first NodeLink in the model whose ExternalNode is the selected node, or null
        /// when there is no such link or no selected node. Links of other types are skipped.
        /// </summary>
        private NodeLink FindExistingLink()
        {
            // This function will select a link which has given node as external

            if (m_SelectedNode != null)
            {
                foreach (Link l in m_SelectionController.model.Links)
                {
                    NodeLink selected = l as NodeLink;

                    if (selected != null)
                    {
                        if (selected.ExternalNode != m_SelectedNode)
                            continue;

                        return selected;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Candidates are added in the model's node order, and that order fixes which row and which
        /// overlay number each node gets. A node with no elements is never added. Each element's
        /// direction is compared with the offset from the given node; for example, an offset of
        /// (0,0,0.3) against an element direction of (1,0,0) gives 90 degrees and qualifies. The
        /// given node itself lies at distance 0, so it is excluded whenever the minimum distance is
        /// positive.
        /// </summary>
        private void FindCandidateNodes(Node aNode, double aMinDistance, double aMaxDistance)
        {
            // This function will list all nodes within the distance range to given node
            // whose direction from given node is perpendicular ( +/- 0.1 degree ) to one of their elements

            m_CandidateNodes.Clear();

            foreach (Node N in m_SelectionController.model.Nodes)
            {
                bool foundAlignment = false;
                foreach (Element E in N.Elements)
                {
                    double d = Obdanix.Helper.Geometry.Distance(N.Coor, aNode.Coor);

                    if (d >= aMinDistance && d <= aMaxDistance)
                    {
                        double angle = System.Math.Abs(Vector3D.AngleBetween(new Vector3D(N.Coor.X - aNode.Coor.X, N.Coor.Y - aNode.Coor.Y, N.Coor.Z - aNode.Coor.Z), E.DL));

                        if (angle > 180)
                            angle = 360 - angle;

                        if (Compare.Equal(angle, 90, 0.1))
                        {
                            foundAlignment = true;
                            break;
                        }
                    }
                }
                if (foundAlignment)
                {
                    m_CandidateNodes.Add(N);
                }
            }
        }

        /// <summary>
        /// A row contributes only when its textbox is visible and its box is checked. The node is
        /// found again by exact name in the model. The first node with that name is taken, and a
        /// name with no match is dropped silently, so the list can be shorter than the checked
        /// rows.
        /// </summary>
        private List<Node> GetCheckedNodes()
        {
            List<Node> a = new List<Node>();

            // This function will return all selected nodes

            if (Node1Textbox.Visibility == Visibility.Visible)
            {
                if (Node1Check.IsChecked.Value)
                {
                    Node b = m_SelectionController.model.Nodes.Find(MatchesNode1Name);

                    if (b != null)
                        a.Add(b);
                }
            }

            if (Node2Textbox.Visibility == Visibility.Visible)
            {
                if (Node2Check.IsChecked.Value)
                {
                    Node b = m_SelectionController.model.Nodes.Find(MatchesNode2Name);

                    if (b != null)
                        a.Add(b);
                }
            }

            if (Node3Textbox.Visibility == Visibility.Visible)
            {
                if (Node3Check.IsChecked.Value)
                {
                    Node b = m_SelectionController.model.Nodes.Find(MatchesNode3Name);

                    if (b != null)
                        a.Add(b);
                }
            }

            if (Node4Textbox.Visibility == Visibility.Visible)
            {
                if (Node4Check.IsChecked.Value)
                {
                    Node b = m_SelectionController.model.Nodes.Find(MatchesNode4Name);

                    if (b != null)
                        a.Add(b);
                }
            }

            return a;
        }
        
        /// <summary>
        /// Ticking or unticking also shows or hides the name box. GetCheckedNodes tests that
        /// visibility, so an unticked row is excluded twice over.
        /// </summary>
        private void Node1Check_Click(object sender, RoutedEventArgs e)
        {
            Node1Textbox.Visibility = Node1Check.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
        }

        private void Node2Check_Click(object sender, RoutedEventArgs e)
        {
            Node2Textbox.Visibility = Node2Check.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
        }

        private void Node3Check_Click(object sender, RoutedEventArgs e)
        {
            Node3Textbox.Visibility = Node3Check.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
        }

        private void Node4Check_Click(object sender, RoutedEventArgs e)
        {
            Node4Textbox.Visibility = Node4Check.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Opens the clamp picker with the pipe diameter, the restraint state and the current
        /// clamp. When the picker returns null, the previous clamp is kept.
        /// </summary>
        private void DatabaseButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_RestraintState == 0)
                return;

            Clamp c = new SelectClampWindow(m_Application, m_PipeDiameter, m_RestraintState).ShowModal(true, m_Clamp);

            if (c == null)
                return;

            m_Clamp = c;

            ClampTextblock.Text = m_Clamp.Name;
        }

        /// <summary>
        /// Any toggle clears the chosen clamp. After re-checking the box, the user must pick a
        /// clamp again from the database.
        /// </summary>
        private void ClampCheckBox_Click(object sender, RoutedEventArgs e)
        {
            ClampTextblock.Text = "";
            m_Clamp = null;
            ClampGrid.Visibility = (ClampCheckBox.IsChecked.Value) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Candidate markers are numbered from 1 in list order, matching rows 1 to 4. When the
        /// selection is valid, three arrows run from each axis tip to the node in red, green and
        /// blue, with labels placed at 1.1 times each axis.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (m_IsActive)
            {
                if (m_ShowCandidates)
                {
                    int s = 1;
                    foreach (Node N in m_CandidateNodes)
                    {
                        m_DrawController.DrawSquareOverlay(N.Coor.X, N.Coor.Y, N.Coor.Z, 12, System.Drawing.Color.MediumOrchid, 1);
                        m_DrawController.DrawTextOverlay(N.Coor.X, N.Coor.Y, N.Coor.Z, s.ToString(), 10, System.Drawing.Color.White);
                        s++;
                    }
                }

                if (m_HasValidSelection)
                {
                    if (m_SelectedNode != null)
                    {
                        m_DrawController.DrawArrowOverlay(m_SelectedNode.Coor.X + m_AxisX.X, m_SelectedNode.Coor.Y + m_AxisX.Y, m_SelectedNode.Coor.Z + m_AxisX.Z, m_SelectedNode.Coor.X, m_SelectedNode.Coor.Y, m_SelectedNode.Coor.Z, System.Drawing.Color.Red, 2, 0.25);
                        m_DrawController.DrawArrowOverlay(m_SelectedNode.Coor.X + m_AxisY.X, m_SelectedNode.Coor.Y + m_AxisY.Y, m_SelectedNode.Coor.Z + m_AxisY.Z, m_SelectedNode.Coor.X, m_SelectedNode.Coor.Y, m_SelectedNode.Coor.Z, System.Drawing.Color.Green, 2, 0.25);
                        m_DrawController.DrawArrowOverlay(m_SelectedNode.Coor.X + m_AxisZ.X, m_SelectedNode.Coor.Y + m_AxisZ.Y, m_SelectedNode.Coor.Z + m_AxisZ.Z, m_SelectedNode.Coor.X, m_SelectedNode.Coor.Y, m_SelectedNode.Coor.Z, System.Drawing.Color.Blue, 2, 0.25);

                        m_DrawController.DrawTextOverlay(m_SelectedNode.Coor.X + 1.1 * m_AxisX.X, m_SelectedNode.Coor.Y + 1.1 * m_AxisX.Y, m_SelectedNode.Coor.Z + 1.1 * m_AxisX.Z, IdentifierValueState.HiddenString(452), 20, System.Drawing.Color.Red);
                        m_DrawController.DrawTextOverlay(m_SelectedNode.Coor.X + 1.1 * m_AxisY.X, m_SelectedNode.Coor.Y + 1.1 * m_AxisY.Y, m_SelectedNode.Coor.Z + 1.1 * m_AxisY.Z, IdentifierValueState.HiddenString(456), 20, System.Drawing.Color.Green);
                        m_DrawController.DrawTextOverlay(m_SelectedNode.Coor.X + 1.1 * m_AxisZ.X, m_SelectedNode.Coor.Y + 1.1 * m_AxisZ.Y, m_SelectedNode.Coor.Z + 1.1 * m_AxisZ.Z, IdentifierValueState.HiddenString(460), 20, System.Drawing.Color.Blue);
                    }
                }
            }
        }

        /// <summary>
        /// A clamp is allowed only with exactly one checked node. Friction text that fails to parse
        /// becomes 0, because TryParse sets its output to 0 on failure, and parsing follows the
        /// current culture. After queuing the command, the selection is cleared and plugins are
        /// notified.
        /// </summary>
        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // This function will create a new link according to given fields

            if (m_SelectedNode == null)
                return;

            List<Node> RangeOfItems = GetCheckedNodes();

            if (m_Clamp != null && RangeOfItems.Count != 1)
            {
                MessageBox.Show(IdentifierValueState.HiddenString(464));
                return;
            }

            double.TryParse(StaticTextbox.Text, out var static_friction);

            double.TryParse(DynamicTextbox.Text, out var dynamic_friction);

            BaseCommand c = new AddNodeLinkCommand(m_SelectionController.model, m_StudyID, m_SelectedNode, RangeOfItems, static_friction, dynamic_friction, m_Clamp);

            m_CommandController.AddCommand(c);

            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Follows the same rules as creation, but applies the checked nodes, friction and clamp to
        /// the link that was loaded from the selection.
        /// </summary>
        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrentLink == null)
                return;

            List<Node> RangeOfItems = GetCheckedNodes();

            if (m_Clamp != null && RangeOfItems.Count != 1)
            {
                MessageBox.Show(IdentifierValueState.HiddenString(464));
                return;
            }

            double.TryParse(StaticTextbox.Text, out var static_friction);

            double.TryParse(DynamicTextbox.Text, out var dynamic_friction);

            ModifyNodeLinkCommand c = new ModifyNodeLinkCommand(m_SelectionController.model, m_CurrentLink, RangeOfItems, static_friction, dynamic_friction, m_Clamp);

            m_CommandController.AddCommand(c);

            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// Queues removal of the loaded link, then clears the selection and notifies plugins. The
        /// click does nothing when no link was loaded.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_CurrentLink != null)
            {
                RemoveNodeLinkCommand c = new RemoveNodeLinkCommand(m_SelectionController.model, m_CurrentLink);

                m_CommandController.AddCommand(c);

                m_SelectionController.UnselectList();
                m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            }
        }

        /// <summary>
        /// Rates the restraints on the node against the pipe axis. It returns 0 when they add up to
        /// fewer than 2 counts, 2 when enough counts exist and any of them acts along the pipe
        /// axis, and 1 otherwise. For a bend, the axis is DL1 at its Node1 and DL2 at its other
        /// end. For example, an anchor alone gives 2 counts and is detrimental, so the result is 2.
        /// Two friction restraints across the pipe give 2 counts and result 1, and a single one
        /// gives 0.
        /// </summary>
        private int CheckRestraints(Node aNode, Piping aPiping, List<Restraint> aRestraintList)
        {
            // This function will detect whether given restraints are place in correct position.

            int counter = 0;
            bool detrimental = false;

            Vector3D _Axis;

            Bend bend = aPiping as Bend;
            if (bend != null)
                _Axis = (bend.Node1 == aNode) ? bend.DL1 : bend.DL2;
            else
                _Axis = aPiping.DL;

            _Axis.Normalize();

            Vector3D a = new Vector3D(), b = new Vector3D(), c = new Vector3D();

            foreach (Restraint R in aRestraintList)
            {
                // Gets the restraint's local axes a, b and c. A MultiRestraint is rated only when
                // one of these is parallel to the pipe, meaning its absolute dot product reaches
                // the threshold; otherwise it adds nothing.
                m_SelectionController.model.GetLocalAxesAtRestraint(R, out a, out b, out c);

                if (R is Anchor)
                {
                    detrimental = true;
                    counter += 2;
                }
                else if (R is MultiRestraint)
                {
                    MultiRestraint M = R as MultiRestraint;

                    // Stiffness along the pipe-parallel local axis marks the restraint
                    // detrimental, and each other non-zero stiffness adds one count. The two
                    // branches below apply the same rule for the b and c axes.
                    if (System.Math.Abs(Vector3D.DotProduct(_Axis, a)) >= 0.9998477)
                    {
                        if (M.Kx != 0.0)
                            detrimental = true;
                        if (M.Ky != 0.0)
                            counter += 1;
                        if (M.Kz != 0.0)
                            counter += 1;
                    }
                    else if (System.Math.Abs(Vector3D.DotProduct(_Axis, b)) >= 0.9998477)
                    {
                        if (M.Kx != 0.0)
                            counter += 1;
                        if (M.Ky != 0.0)
                            detrimental = true;
                        if (M.Kz != 0.0)
                            counter += 1;
                    }
                    else if (System.Math.Abs(Vector3D.DotProduct(_Axis, c)) >= 0.9998477)
                    {
                        if (M.Kx != 0.0)
                            counter += 1;
                        if (M.Ky != 0.0)
                            counter += 1;
                        if (M.Kz != 0.0)
                            detrimental = true;
                    }
                }
                else if (R is LinearRestraint)
                {
                    LinearRestraint L = R as LinearRestraint;

                    // Only linear restraints of the allowable-friction type are rated. The
                    // direction is divided by its length before the parallel test; a parallel one
                    // is detrimental, while any other adds one count.
                    if (L.Type == LinearRestraintType.ALLOWABLE_FRICTION)
                        if (System.Math.Abs(Vector3D.DotProduct(_Axis, L.Direction) / L.Direction.Length) >= 0.9998477)
                            detrimental = true;
                        else
                            counter += 1;
                }
            }

            if (counter < 2)
                return 0;

            return (detrimental) ? 2 : 1;
        }

        /// <summary>
        /// Predicates for List.Find. Each compares exact node names with its row's textbox text,
        /// read at call time.
        /// </summary>
        private bool MatchesNode1Name(Node b)
        {
            return b.Name == Node1Textbox.Text;
        }

        private bool MatchesNode2Name(Node b)
        {
            return b.Name == Node2Textbox.Text;
        }

        private bool MatchesNode3Name(Node b)
        {
            return b.Name == Node3Textbox.Text;
        }

        private bool MatchesNode4Name(Node b)
        {
            return b.Name == Node4Textbox.Text;
        }

        /// <summary>
        /// Set only on a valid selection. CreateButton_Click does nothing while it is null.
        /// </summary>
        private Node m_SelectedNode = null;
        private Model m_LinkedModel = null;
        /// <summary>
        /// Study of the linked model, passed to AddNodeLinkCommand when a link is created.
        /// </summary>
        private int m_StudyID = 0;
        private bool m_IsActive = false;
        /// <summary>
        /// DrawOverlay draws candidate markers only while this is true.
        /// </summary>
        private bool m_ShowCandidates = false;
        private bool m_HasValidSelection = false;
        private NodeLink m_CurrentLink = null;
        /// <summary>
        /// Every node that FindCandidateNodes accepted, in model order. Only the first four are
        /// offered as rows, but all of them are drawn as overlay markers.
        /// </summary>
        private List<Node> m_CandidateNodes = new List<Node>();
        private double m_PipeDiameter = 0;
        private Clamp m_Clamp = null;
        /// <summary>
        /// Result of CheckRestraints: 0 means no clamp, while 1 and 2 enable the clamp checkbox and
        /// are passed to the clamp picker.
        /// </summary>
        private int m_RestraintState = 0;
    }
}
