/*
 * Holds the name typed for the next node and passes it to CurrentPipingValues.NextNodeName,
 * refusing a name the model already uses.
 */
using System;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Niveau d'interaction pour NextNodePage.xaml
    /// </summary>
    public partial class NextNodePage : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {

        public NextNodePage()
        {
            InitializeComponent();
        }
        IObdanixApplication m_MPApplicationRef;

        public void SetApplication(IObdanixApplication application)
        {
            m_MPApplicationRef = application;
        }

        public void TranslateAll()
        {
        }

        public void InitializePage()
        {
            // The box is cleared on open and close so a typed name does not carry over.
            NodeName.Text = "";
        }

        public void FinalizePage()
        {
            NodeName.Text = "";
        }

        /// <summary>
        /// Returns false and clears the box when the name already exists in the model; an empty
        /// name skips the check and is stored as empty.
        /// </summary>
        public Boolean SetPropertiesToCurrentPipingValues(Model aModel, CurrentPipingValues aCurrentPipingValues)
        {
            // Each branch leaves on the first pass by break or return, so the body runs once.
            do
            {
                if (NodeName.Text == "")
                {
                    aCurrentPipingValues.NextNodeName = NodeName.Text;
                    break;
                }
                else if (ModelHelper.NodeNameExists(aModel, NodeName.Text))
                {
                    System.Windows.MessageBox.Show(m_MPApplicationRef.GetTranslated("A node with this name already exist"));
                    NodeName.Text = "";
                    return (false);
                }
                else
                {
                    aCurrentPipingValues.NextNodeName = NodeName.Text;
                    break;
                }

            } while (true);
            return true;
        }

        /// <summary>
        /// Resets both the box and the stored value to empty.
        /// </summary>
        public void InitializeCurrentPipingValues(CurrentPipingValues aCurrentPipingValues)
        {
            NodeName.Text = "";
            aCurrentPipingValues.NextNodeName = "";
        }
    }
}
