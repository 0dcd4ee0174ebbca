using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Core;
using Obdanix.Wrappers;
using Obdanix.MetaPiping.Selection.Filters;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.FEA
{
    public partial class FEASimpleMeshDefinitionPage : Page
    {
        private Action m_OnMeshSizeChanged;

        private double m_DefaultMeshSize;
        private double m_MeshSize;

        /// <summary>The mesh size, starting at the default; a change remeshes.</summary>
        public FEASimpleMeshDefinitionPage(Action aOnMeshSizeChanged, double aDefaultMeshSize)
        {
            InitializeComponent();
            m_OnMeshSizeChanged = aOnMeshSizeChanged;
            m_DefaultMeshSize = aDefaultMeshSize;
            m_MeshSize = aDefaultMeshSize;
            SizeTextbox.Text = aDefaultMeshSize.ToString();
        }

        /// <summary>
        /// TryParse sets m_MeshSize to 0 on unparseable text, and 0 is kept because only negatives
        /// fall back; "abc" gives 0, "-2" gives the default.
        /// </summary>
        private void ApplySizeButton_Click(object sender, RoutedEventArgs e) // if the user wants to change the mesh size
        {
            // try to get the parameter;
            double.TryParse(SizeTextbox.Text, out m_MeshSize);

            // backup value when the size is negative;
            if (m_MeshSize < 0)
                m_MeshSize = m_DefaultMeshSize;

            // redraw the mesh;
            if (m_OnMeshSizeChanged != null)
                m_OnMeshSizeChanged();
        }



        // Get method for 3D Mesh Size
        public double GetMeshSize()
        {
            // Returns the last applied value, not the current textbox text.
            return m_MeshSize;
        }
        
        
        
        // Get method for reporting
        public Dictionary<string, string> GetReportMeshSizeProperties()
        {
            // mesh size
            return new Dictionary<string, string> 
            { { StrategyVisitorWrapper.HiddenString(2860), m_MeshSize.ToString() + StrategyVisitorWrapper.HiddenString(2864) } };
        }
    }
}
