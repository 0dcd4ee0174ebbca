/*
 * Lets the user view and edit the joint type, mismatch, fillet length and TMax of the selected
 * nodes as one group. The setters and TranslateAll supply the application, the controllers and the
 * placeholder text. SelectionChanged then rebuilds the joint list and refills m_Nodes from the
 * selection. It shows each value the nodes share, or the placeholder where they differ. The joint
 * selection handler enables only the length boxes that suit the chosen joint and material family.
 * ModifyButton_Click converts the entries to MKS units, queues one SetEndConditionCommand over
 * m_Nodes, then refreshes the properties and clears the selection.
 */
using devDept.Eyeshot;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Conception.Pages
{
    /// <summary>
    /// Page to edit fabrication end condition properties of a selection's nodes.
    /// </summary>
    public partial class EndConditionPage : Page
    {
        // Variables
        IObdanixApplication m_Application;
        CommandController m_CommandController;
        SelectionController m_SelectionController;
        SpecController m_SpecController;
        IPropertyPageController m_PropertyPageController;

        /// <summary>
        /// Placeholder shown in the combobox and textboxes when the selected nodes disagree;
        /// TranslateAll sets it, and both handlers compare against it to detect an unresolved
        /// value.
        /// </summary>
        string m_MultipleValuesText;
        /// <summary>
        /// Nodes kept by the last SelectionChanged; the joint handler reads its first node and the
        /// Modify handler applies the command to the whole list.
        /// </summary>
        List<Node> m_Nodes = new List<Node>();
        /// <summary>
        /// Digits kept when rounding converted values, so floating-point noise does not split equal
        /// values: 0.1 + 0.2 gives 0.30000000000000004, which rounds to 0.3 at 15 decimals.
        /// </summary>
        int m_Decimals = 15;

        #region INITIALIZATION

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public EndConditionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the default constructor so InitializeComponent runs before the controllers are
        /// stored.
        /// </summary>
        public EndConditionPage(CommandController aCommandController, IPropertyPageController aPropertyPageController) : this()
        {
            m_CommandController = aCommandController;
            m_PropertyPageController = aPropertyPageController;
        }

        /// <summary>
        /// Sets a reference to the application.
        /// </summary>
        /// <param name="aApplication">IObdanixApplication.</param>
        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
        }

        /// <summary>
        /// Sets a reference to a SelectionController.
        /// </summary>
        /// <param name="aSelectionController">SelectionController.</param>
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        /// <summary>
        /// Sets a reference to a spec controller.
        /// </summary>
        /// <param name="aSpecController">SpecController.</param>
        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
        }

        /// <summary>
        /// Does translations on controls.
        /// </summary>
        public void TranslateAll()
        {
            // SetApplication must run first, since m_Application is dereferenced here without a
            // check.
            m_MultipleValuesText = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(0));
        }
        #endregion

        #region EVENTHANDLERS

        /// <summary>
        /// Occures when a selection has changed.
        /// </summary>
        public void SelectionChanged()
        {
            // The whole refresh runs only when ParamsDatabaseConfig.InvokeReponse(1660) returns
            // true.
            if (ParamsDatabaseConfig.InvokeReponse(1660))
            {
                // Only the selection controller is checked; m_SpecController and m_Application are
                // used below without a check, so they must already be set.
                if (m_SelectionController == null)
                {
                    return;
                }

                // Tooltips show the model's current length unit, because the values below are
                // displayed in that unit rather than in MKS.
                MismatchTextbox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                FilletTextbox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
                TMaxTextbox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);

                // The placeholder goes in first so it can be selected when joint types differ;
                // clearing the items also drops the previous selection.
                JointCombobox.Items.Clear();
                JointCombobox.Items.Add(m_MultipleValuesText);

                List<string> connectionTypes;

                // Without a spec material, the list falls back to the connection types of the
                // steel family.
                if (m_SpecController.currentPipingValues.SpecMaterial != null)
                {
                    connectionTypes = ConnectionHelper.GetConnectionTypeTexts(m_Application, m_SpecController.currentPipingValues.SpecMaterial.GetFamily(), true);
                }
                else
                {
                    connectionTypes = ConnectionHelper.GetConnectionTypeTexts(m_Application, MaterialFamily.Steel, true);
                }

                // Fill connection combobox
                foreach (string connectionType in connectionTypes)
                {
                    JointCombobox.Items.Add(connectionType);
                }

                // Rebuilt from scratch on every call so nodes from an earlier selection do not
                // reach the command.
                m_Nodes.Clear();

                foreach (object lObj in m_SelectionController.selectedList)
                {
                    Node node = lObj as Node;

                    // Keeps only Node objects for which both ModelHelper checks return null; any
                    // other selected object is skipped.
                    if (node != null && ModelHelper.IsNodeABendNode3(m_SelectionController.model, node) == null)
                    {
                        if (ModelHelper.IsNodeaValveSpecialNode(m_SelectionController.model, node) == null)
                        {
                            m_Nodes.Add(node);
                        }
                    }
                }

                // With no eligible nodes, the combobox and textboxes keep whatever text they held
                // before.
                if (m_Nodes.Count > 0)
                {
                    // Get the first node
                    Node firstNode = m_Nodes[0];

                    // Get the first node's values
                    string jointType = ConnectionHelper.GetConnectionTypeString(m_Application, firstNode.JointType);
                    // Values are compared after converting to display units and rounding, so two
                    // nodes count as equal exactly when they would show the same number.
                    double mismatch = Math.Round(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, firstNode.Mismatch), m_Decimals);
                    double filletLength = Math.Round(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, firstNode.FilletLength), m_Decimals);
                    double tMax = Math.Round(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, firstNode.TMax), m_Decimals);

                    // Each flag starts true and is cleared by the first node whose value differs
                    // from the first node's; the first node always matches itself, so a single
                    // node leaves all four flags true.
                    bool jointTypeSame = true;
                    bool mismatchSame = true;
                    bool filletLengthSame = true;
                    bool tMaxSame = true;

                    // Go through all selected nodes
                    foreach (Node node in m_Nodes)
                    {
                        // Get node values

                        string currentNodeJointType = ConnectionHelper.GetConnectionTypeString(m_Application, node.JointType);
                        double currentNodeMismatch = Math.Round(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, node.Mismatch), m_Decimals);
                        double currentNodeFilletLength = Math.Round(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, node.FilletLength), m_Decimals);
                        double currentNodeTMax = Math.Round(m_SelectionController.model.Units.ConvertFromMKS(UNIT.Length, node.TMax), m_Decimals);

                        // Compare joint types
                        if (currentNodeJointType != jointType)
                        {
                            jointTypeSame = false;
                        }

                        // Compare mismatch
                        if (currentNodeMismatch != mismatch)
                        {
                            mismatchSame = false;
                        }

                        // Compare fillet length
                        if (currentNodeFilletLength != filletLength)
                        {
                            filletLengthSame = false;
                        }

                        // Compare t max
                        if (currentNodeTMax != tMax)
                        {
                            tMaxSame = false;
                        }
                    }

                    // Select combobox value
                    JointCombobox.SelectedItem = jointTypeSame ? jointType : m_MultipleValuesText;

                    // Fill textbox values
                    MismatchTextbox.Text = mismatchSame ? mismatch.ToString() : m_MultipleValuesText;
                    FilletTextbox.Text = filletLengthSame ? filletLength.ToString() : m_MultipleValuesText;
                    TMaxTextbox.Text = tMaxSame ? tMax.ToString() : m_MultipleValuesText;
                }
            }
        }

        /// <summary>
        /// Occurs when Modify button is clicked.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">RoutedEventArgs.</param>
        void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            // The edit runs only when ParamsDatabaseConfig.InvokeReponse(1664) returns false.
            if (!ParamsDatabaseConfig.InvokeReponse(1664))
            {
                // Any field still showing the placeholder blocks the whole edit, so a mixed value
                // is never written to every node; the user gets a translated message instead.
                if ((string)JointCombobox.SelectedItem != m_MultipleValuesText &&
                    MismatchTextbox.Text != m_MultipleValuesText &&
                    FilletTextbox.Text != m_MultipleValuesText &&
                    TMaxTextbox.Text != m_MultipleValuesText)
                {
                    // Get values from page
                    JointType jointType = ConnectionHelper.GetConnectionTypeFromString(m_Application, (string)JointCombobox.SelectedItem);

                    // Text is converted to MKS as typed; rounding to m_Decimals is for display only.
                    double mismatch = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, MismatchTextbox.Text);
                    double fillet = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, FilletTextbox.Text);
                    double tMax = m_SelectionController.model.Units.ConvertToMKS(UNIT.Length, TMaxTextbox.Text);

                    // Execute command
                    SetEndConditionCommand endCondition = new SetEndConditionCommand(m_SelectionController.model, jointType, mismatch, fillet, tMax, m_Nodes);
                    // The command is built over m_Nodes, the filtered list from the last
                    // SelectionChanged rather than the raw selection, and handed to the command
                    // controller.
                    m_CommandController.AddCommand(endCondition);

                    // Notify
                    m_PropertyPageController.FillProperties(PropertyType.EndConditions);

                    // After the property refresh, the selection is cleared, and then all plugins
                    // are notified that the selection changed.
                    m_SelectionController.UnselectList();

                    m_SelectionController.NotifyAllPluginsFromSelectionChanged();
                }
                else
                {
                    System.Windows.MessageBox.Show(m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2936)));
                }
            }
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Sets the enabled state of the textboxes of the page when the joint type selection has changed.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">SelectionChangedEventArgs.</param>
        void SearchCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enabling logic runs only when ParamsDatabaseConfig.InvokeReponse(1668) returns
            // false.
            if (!ParamsDatabaseConfig.InvokeReponse(1668))
            {
                // With no nodes, or with the placeholder selected, the else branch disables all
                // three boxes.
                if (m_Nodes.Count > 0 && (string)JointCombobox.SelectedItem != m_MultipleValuesText)
                {
                    Node firstNode = m_Nodes[0];
                    MaterialFamily materialFamily;

                    // The family falls back from the spec material to steel. It is then overridden
                    // by the first node's first element material whenever that node has elements.
                    // For example, a node with one element uses that element's family regardless
                    // of the spec.
                    if (m_SpecController.currentPipingValues.SpecMaterial != null)
                    {
                        materialFamily = m_SpecController.currentPipingValues.SpecMaterial.GetFamily();
                    }
                    else
                    {
                        materialFamily = MaterialFamily.Steel;
                    }

                    if (firstNode != null && firstNode.Elements.Count > 0)
                    {
                        // Get material family of the first node
                        materialFamily = m_SpecController.GetMaterialFamily(firstNode.Elements[0].Material);
                    }

                    // Get selected joint type
                    JointType jointType = ConnectionHelper.GetConnectionTypeFromString(m_Application, (string)JointCombobox.SelectedItem);

                    // Mismatch enabled state
                    MismatchTextbox.IsEnabled = ConnectionHelper.IsMismatchEnabled(jointType, materialFamily);

                    // Fillet enabled state
                    FilletTextbox.IsEnabled = ConnectionHelper.IsFilletEnabled(jointType, materialFamily);

                    // T max enabled state
                    TMaxTextbox.IsEnabled = ConnectionHelper.IsTMaxEnabled(jointType, materialFamily);
                }
                else
                {
                    MismatchTextbox.IsEnabled = false;
                    FilletTextbox.IsEnabled = false;
                    TMaxTextbox.IsEnabled = false;
                }

                // Every disabled box gets the same fixed text from
                // ParamsDatabaseConfig.HiddenString(140), replacing whatever value it showed.
                if (MismatchTextbox.IsEnabled == false)
                {
                    MismatchTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }

                if (FilletTextbox.IsEnabled == false)
                {
                    FilletTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }

                if (TMaxTextbox.IsEnabled == false)
                {
                    TMaxTextbox.Text = ParamsDatabaseConfig.HiddenString(140);
                }
            }
        }
        #endregion
    }
}
