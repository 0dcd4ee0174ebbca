/*
 * Handles the beam page's button, radio and mouse events. It switches which of three D fields is
 * editable and swaps between the orientation and insertion sub-pages for the selected node. It
 * also keeps one copy buffer, copiedJoint plus the plate, bolt and weld materials, shared by both
 * beam ends. QuerySingleton and UpdateSingleton fill the buffer from end 1 or end 2, and
 * ResetSingleton and PopSingleton write it into end 1 or end 2, so a joint copied from one end can
 * be pasted onto either.
 */
using Obdanix.MetaPiping.Selection;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Conception;
using System.Windows;
 

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for BeamPage.xaml
    /// </summary>
    public partial class BeamPage : Page, IObdanixLeftPage
    {
        private void CreateSingleton(object aSender, System.Windows.RoutedEventArgs e)
        {
            // Does nothing until the page holds values; otherwise all three fields are reset to
            // the same configuration string and disabled.
            if (m_HasValues)
            {
                this.D1.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
                this.D1.IsEnabled = false;
                this.D2.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
                this.D2.IsEnabled = false;
                this.D3.Text = Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(140);
                this.D3.IsEnabled = false;

                if (aSender == Radio1)
                {
                    this.D1.IsEnabled = true;
                }
                else if (aSender == Radio2)
                {
                    this.D2.IsEnabled = true;
                }
                else
                {
                    this.D3.IsEnabled = true;
                }
            }
        }

        void SetInsertVisible(bool aVisible)
        {
            // Hidden rather than Collapsed keeps the layout space, and the check box always takes
            // the same visibility as its label.
            this.InsertText.Visibility = aVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.ChkInsert.Visibility = InsertText.Visibility;
        }

        void PrintSingleton(object aSender, System.Windows.RoutedEventArgs e)
        {
            if (selectedNode != null)
            {
                bool? aChk = this.ChkInsert.IsChecked;
                // Requires IsChecked to be non-null, since .Value is read directly.
                if (!aChk.Value)
                {
                    // Unchecked shows the orientation sub-page at the node's coordinates and
                    // collapses the insertion frame to height 0.
                    orientationPage.InitializePage(selectedNode.Coor.X, selectedNode.Coor.Y, selectedNode.Coor.Z, false);
                    this.OrientationFrame.Height = orientationFrameHeight;
                    orientationPage.SetActive(true);
                    this.InsertionFrame.Height = 0;
                    insertionPage.SetActive(false);
                    m_HasChanged = false;
                }
                else
                {
                    this.OrientationFrame.Height = 0;
                    orientationPage.SetActive(false);
                    // The Length text is converted to MKS units through the model's unit system
                    // before the insertion sub-page receives it.
                    double rLength = selectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
                    this.InsertionFrame.Height = insertionFrameHeight;
                    insertionPage.InitializePage(selectedNode, rLength);
                    insertionPage.SetActive(true);
                    m_HasChanged = true;
                }
            }
        }

        public void SpecificationChanged()
        {
            this.SelectionChanged();
        }
        
        public void SetCurrentStudy(string aWorkingDirectory, Core.StudyModel aStudyModel)
        {
            // Only the copied joint is cleared; both parameters and the copied materials are left
            // untouched.
            this.copiedJoint = null;
        }

        void QuerySingleton(object aSender, System.Windows.RoutedEventArgs e)
        {
            // Deep-cloning keeps later edits to beamJoint1 from changing the buffered copy;
            // material values are assigned as they are.
            copiedJoint = this.beamJoint1 != null ? Core.Joint.DeepClone(beamJoint1) : null;
            copiedPlateMaterial = joint1PlateMaterial;
            this.copiedBoltMaterial = joint1BoltMaterial;
            this.copiedWeldMaterial = joint1WeldMaterial;
            System.Windows.MessageBox.Show(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(352)));
        }

        void ResetSingleton(object aSender, System.Windows.RoutedEventArgs e)
        {
            // Maps the buffered joint to a combo index: null gives 0, BoltedJoint 2, WeldedJoint
            // 3, and any other joint 1, so a copied BoltedJoint selects index 2.
            this.Joint1Combo.SelectedIndex = copiedJoint == null ? 0 : copiedJoint is Core.BoltedJoint ? 2 : copiedJoint is Core.WeldedJoint ? 3 : 1;
            // Cloning again on paste means pasting the same buffer twice yields two independent
            // joints.
            this.beamJoint1 = copiedJoint != null ? Core.Joint.DeepClone(copiedJoint): null;
            this.joint1PlateMaterial = copiedPlateMaterial;
            this.joint1BoltMaterial = copiedBoltMaterial;
            this.joint1WeldMaterial = copiedWeldMaterial;
            System.Windows.MessageBox.Show(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(356)));
        }

        void UpdateSingleton(object aSender, System.Windows.RoutedEventArgs e)
        {
            // Same as copying end 1, but reads the end 2 joint and materials into the shared
            // buffer.
            this.copiedJoint = beamJoint2 != null ? Core.Joint.DeepClone(beamJoint2) : null;
            this.copiedPlateMaterial = joint2PlateMaterial;
            this.copiedBoltMaterial = joint2BoltMaterial;
            this.copiedWeldMaterial = joint2WeldMaterial;
            System.Windows.MessageBox.Show(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(352)));
        }

        void PopSingleton(object aSender, System.Windows.RoutedEventArgs e)
        {
            // Uses the same index mapping as the end 1 paste, applied to the end 2 combo.
            this.Joint2Combo.SelectedIndex = copiedJoint == null ? 0 : copiedJoint is Core.BoltedJoint ? 2 : copiedJoint is Core.WeldedJoint ? 3 : 1;
            this.beamJoint2 = copiedJoint != null ? Core.Joint.DeepClone(copiedJoint):null;
            this.joint2PlateMaterial = copiedPlateMaterial;
            this.joint2BoltMaterial = copiedBoltMaterial;
            this.joint2WeldMaterial = copiedWeldMaterial;
            System.Windows.MessageBox.Show(m_Application.GetTranslated(Obdanix.MetaPiping.Conception.Configurations.ParamsDatabaseConfig.HiddenString(356)));
        }


        public void MouseDownWithSelection(object aSelectedObject)
        {
            // Clicks are forwarded to the orientation sub-page only once the page holds values.
            if(m_HasValues) orientationPage.MouseDownWithSelection(aSelectedObject);
        }
    }
}
