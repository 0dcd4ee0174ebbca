/*
 * Lets the user view and edit the SIF values of either the body of a selected piping element or
 * one of its nodes. InitializePage picks a PipingCode, lists each name in its SIFList and fills in
 * values from a matching UserSIF in the model. FindExistingUserSif is the shared matcher, with
 * three cases: a body SIF between both piping nodes, a node SIF with no far node, or a node SIF
 * paired with the piping's other end. The Create, Modify and Remove handlers turn the edited rows
 * into a command for CommandController, clear the selection, notify plugins and rebuild the page.
 * GetUserSif yields the same data to outside callers without queueing a command.
 */
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Control = System.Windows.Controls.Control;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for SifElementPage.xaml
    /// </summary>
    public partial class SifElementPage : Page, IObdanixLeftPage
    {
        private IObdanixApplication m_Application;
        private CommandController m_CommandController;
        private DrawController m_DrawController;
        private SelectionController m_SelectionController;
        private bool m_EventState = false;
        /// <summary>
        /// A null value here, with m_Node set, means a node edited on its own without a piping.
        /// </summary>
        private Piping m_SelectedPiping = null;
        /// <summary>
        /// When this is null, the page edits the body SIF of m_SelectedPiping rather than a node
        /// SIF.
        /// </summary>
        private Node m_Node = null;
        /// <summary>
        /// Holds one row per SIF name and is bound to SIFS; the handlers read the edited values
        /// back from it.
        /// </summary>
        private List<SifData> m_ParamList = new List<SifData>();

        public SifElementPage(CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
        }

        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        public void TranslateAll()
        {

        }

        public void InitializePage()
        {

        }

        /// <summary>
        /// SetDrawController must be called first, because the last step uses m_DrawController.
        /// </summary>
        public void InitializePage(Piping aPiping, Node aNode = null)
        {
            m_SelectedPiping = aPiping;
            m_Node = aNode;

            PipingCode pipingCode = null;
            if (m_Node != null)
            {
                m_EventState = true;
                if (m_SelectedPiping != null)
                {
                    // Because as binds tighter than ??, the piping's own code is used and the
                    // model's CalculationCode is only the fallback.
                    pipingCode = m_SelectedPiping.PipingCode ?? m_CommandController.model.CalculationCode as PipingCode;
                }
                else
                {
                    pipingCode = m_CommandController.model.CalculationCode as PipingCode;
                }
            }
            else if (m_SelectedPiping is Pipe || m_SelectedPiping is Bend || m_SelectedPiping is Reducer)
            {
                m_EventState = true;
                pipingCode = m_SelectedPiping.PipingCode ?? m_CommandController.model.CalculationCode as PipingCode;
            }

            if (pipingCode != null)
            {
                var val = GetExistingSifValues();
                CreateButton.Visibility = Visibility.Hidden;
                ModifyButton.Visibility = Visibility.Hidden;
                RemoveButton.Visibility = Visibility.Hidden;
                m_ParamList = new List<SifData>();
                // Names missing from the existing SIF get an empty string. For example, an
                // existing entry of 1.5 for a listed name shows as "1.5".
                foreach (string key in pipingCode.SIFList)
                {
                    var SIFValue = "";
                    if (val != null && val.ContainsKey(key))
                    {
                        var sifValue = val[key];
                        SIFValue = sifValue.ToString();
                    }
                    SifData sifData = new SifData(key, SIFValue);
                    m_ParamList.Add(sifData);
                }
                // A new list instance is assigned on every refresh, so the ListView rebuilds its
                // rows.
                SIFS.ItemsSource = m_ParamList;
            }
            else
            {
                m_ParamList = new List<SifData>();
                SIFS.ItemsSource = m_ParamList;
            }

            m_DrawController.DefineAllColorsAndTextures();
        }

        public void FinalizePage()
        {
            m_EventState = false;
        }

        public void SelectionChanged()
        {

        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // A UserSIF is created here even when every row is empty, which differs from
            // GetUserSif, where that case gives no new SIF.
            UserSIF UserSif = new UserSIF();
            if (m_Node == null)
            {
                // With no node, m_SelectedPiping must be set, because its two nodes become the
                // span of the body SIF.
                UserSif.NodeAt = m_SelectedPiping.Node1;
                UserSif.NodeAf = m_SelectedPiping.Node2;
                UserSif.IsBodySIF = true;
            }
            else if (m_SelectedPiping == null)
            {
                UserSif.NodeAt = m_Node;
                UserSif.NodeAf = null;
                UserSif.IsBodySIF = false;
            }
            else
            {
                UserSif.NodeAt = m_Node;
                // The far node is the piping end that is not m_Node. If m_Node equals Node1 it is
                // Node2; in any other case it is Node1.
                UserSif.NodeAf = m_Node == m_SelectedPiping.Node1 ? m_SelectedPiping.Node2 : m_SelectedPiping.Node1;
                UserSif.IsBodySIF = false;
            }

            // Empty rows are skipped, text that fails to parse counts as 0, and zeros are not
            // stored. So "2.5" is kept, while "abc" and "0" are dropped. The names must be
            // distinct, because Dictionary.Add throws on a repeated key.
            foreach (var item in m_ParamList)
            {
                double val;
                if (item.SifValue != "")
                {
                    if (!double.TryParse(item.SifValue, out val))
                    {
                        val = 0;
                    }

                    if (val != 0)
                    {
                        UserSif.SIFs.Add(item.SifName, val);
                    }
                }
            }

            AddSifCommand newSifCommand = new AddSifCommand(m_SelectionController.model, UserSif);
            m_CommandController.AddCommand(newSifCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            // Rebuilding from the model makes the rows show what the command actually stored.
            InitializePage(m_SelectedPiping, m_Node);
        }

        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            // Modify does nothing when no UserSIF matches the current piping and node.
            UserSIF UserSif = FindExistingUserSif();
            if (UserSif == null)
            {
                return;
            }

            // Only nonzero parsed values reach the new dictionary, so clearing a row or setting it
            // to zero leaves that name out of the modified SIF.
            var modifiedSifValue = new Dictionary<string, double>();
            foreach (var item in m_ParamList)
            {
                double val;
                if (item.SifValue != "")
                {
                    if (!double.TryParse(item.SifValue, out val))
                    {
                        val = 0;
                    }
                    if (val != 0)
                    {
                        modifiedSifValue.Add(item.SifName, val);
                    }
                }
            }
            ModifySifCommand newSifCommand = new ModifySifCommand(m_SelectionController.model, UserSif, modifiedSifValue);
            m_CommandController.AddCommand(newSifCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            InitializePage(m_SelectedPiping, m_Node);
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Remove uses the same matcher as Modify, so it deletes at most one UserSIF, the first
            // match in the model.
            UserSIF UserSif = FindExistingUserSif();
            if (UserSif == null)
            {
                return;
            }
            RemoveSifCommand newSifCommand = new RemoveSifCommand(m_SelectionController.model, UserSif);
            m_CommandController.AddCommand(newSifCommand);
            m_SelectionController.UnselectList();
            m_SelectionController.NotifyAllPluginsFromSelectionChanged();
            InitializePage(m_SelectedPiping, m_Node);
        }

        /// <summary>
        /// Returns the first UserSIF in the model that matches the current piping and node, or null
        /// when none matches.
        /// </summary>
        private UserSIF FindExistingUserSif()
        {
            if (m_Node == null)
            {
                return m_CommandController.model.UserSIFs.FirstOrDefault(IsBodySifOfSelectedPiping);
            }
            if (m_SelectedPiping == null)
            {
                return m_CommandController.model.UserSIFs.FirstOrDefault(IsNodeSifWithoutFarNode);
            }

            var nodeAf = m_SelectedPiping.Node1 == m_Node ? m_SelectedPiping.Node2 : m_SelectedPiping.Node1;
            // Unlike the body match, this case is ordered: NodeAt must be the selected node and
            // NodeAf the piping's other end.
            return m_CommandController.model.UserSIFs.FirstOrDefault(sif => sif.IsBodySIF == false && sif.NodeAt == m_Node && sif.NodeAf == nodeAf);
        }

        /// <summary>
        /// Returns null when no SIF matches, which InitializePage reads as all rows empty.
        /// </summary>
        private Dictionary<string, double> GetExistingSifValues()
        {
            UserSIF userSIF = FindExistingUserSif();
            if (userSIF != null)
            {
                return userSIF.SIFs;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// If a UserSIF already matches, only aModifiedSifData is set. Otherwise aNewUserSIF is
        /// built when at least one row has a nonzero value. Both stay null when there is nothing to
        /// store.
        /// </summary>
        public void GetUserSif(out UserSIF aExistingUserSIF, out UserSIF aNewUserSIF, out Dictionary<string, double> aModifiedSifData)
        {
            aExistingUserSIF = FindExistingUserSif();
            aNewUserSIF = null;
            aModifiedSifData = null;

            if (aExistingUserSIF != null)
            {
                aModifiedSifData = new Dictionary<string, double>();
                foreach (var item in m_ParamList)
                {
                    double val;
                    if (item.SifValue != "")
                    {
                        if (!double.TryParse(item.SifValue, out val))
                        {
                            val = 0;
                        }
                        if (val != 0)
                        {
                            aModifiedSifData.Add(item.SifName, val);
                        }
                    }
                }
                return;
            }

            // This uses the same parse rules as the button handlers: empty rows are skipped, text
            // that fails to parse becomes 0, and zeros are dropped.
            Dictionary<string, double> sifParam = new Dictionary<string, double>();
            foreach (var item in m_ParamList)
            {
                double val;
                if (item.SifValue != "")
                {
                    if (!double.TryParse(item.SifValue, out val))
                    {
                        val = 0;
                    }
                    if (val != 0)
                    {
                        sifParam.Add(item.SifName, val);
                    }
                }
            }

            // If every row is empty, zero or unparsable, no new UserSIF is offered.
            if (sifParam.Count <= 0)
            {
                return;
            }

            aNewUserSIF = new UserSIF();
            if (m_Node == null)
            {
                aNewUserSIF.NodeAt = m_SelectedPiping.Node1;
                aNewUserSIF.NodeAf = m_SelectedPiping.Node2;
                aNewUserSIF.IsBodySIF = true;
            }
            else if (m_SelectedPiping == null)
            {
                aNewUserSIF.NodeAt = m_Node;
                aNewUserSIF.NodeAf = null;
                aNewUserSIF.IsBodySIF = false;
            }
            else
            {
                aNewUserSIF.NodeAt = m_Node;
                aNewUserSIF.NodeAf = m_SelectedPiping.Node1 == m_Node ? m_SelectedPiping.Node2 : m_SelectedPiping.Node1;
                aNewUserSIF.IsBodySIF = false;
            }
            aNewUserSIF.SIFs = sifParam;
        }

        /// <summary>
        /// Accepts a body SIF in either orientation. For example, NodeAt set to Node2 and NodeAf
        /// set to Node1 still counts as a match.
        /// </summary>
        private bool IsBodySifOfSelectedPiping(UserSIF e)
        {
            if (!e.IsBodySIF)
            {
                return false;
            }
            if (e.NodeAt == m_SelectedPiping.Node1 && e.NodeAf == m_SelectedPiping.Node2)
            {
                return true;
            }
            return e.NodeAt == m_SelectedPiping.Node2 && e.NodeAf == m_SelectedPiping.Node1;
        }

        private bool IsNodeSifWithoutFarNode(UserSIF e)
        {
            // Matches a node SIF that is attached to m_Node alone, with no far node.
            return !e.IsBodySIF && e.NodeAt == m_Node && e.NodeAf == null;
        }
    }
}
