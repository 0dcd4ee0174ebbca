using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification.Windows;
using Obdanix.SDK;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window, System.Windows.Markup.IComponentConnector
    {
        private string GetSectionProperties(BeamSection section)
        {
            string text = "";
            string dimension;
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.HiddenString(116));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.HiddenString(3316) + Convert.ToString(section.H) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520);
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.HiddenString(120));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.HiddenString(3316) + Convert.ToString(section.B) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520);
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.HiddenString(124));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.HiddenString(3316) + Convert.ToString(section.Tw) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520);
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.HiddenString(128));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.HiddenString(3316) + Convert.ToString(section.Tf) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3320) + Convert.ToString(section.A) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3324) + Convert.ToString(section.Ax) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3328) + Convert.ToString(section.Ay) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3332) + Convert.ToString(section.Ix) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionInertia) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3336) + Convert.ToString(section.Iy) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionInertia) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3340) + Convert.ToString(section.It) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionInertia) + MethodDispatcher.HiddenString(2520);
            if (section.Y0 != 0)
                text = text + MethodDispatcher.HiddenString(3344) + Convert.ToString(section.Y0) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520);
            if (section.X0 != 0)
                text = text + MethodDispatcher.HiddenString(3348) + Convert.ToString(section.X0) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.HiddenString(2520);
            if (section.Iw != 0)
                text = text + MethodDispatcher.HiddenString(3352) + Convert.ToString(section.Iw) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionWarping) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3356) + Convert.ToString(section.WT) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3360) + Convert.ToString(section.Wy) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.HiddenString(2520) + MethodDispatcher.HiddenString(3364) + Convert.ToString(section.Wx) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3368) + Convert.ToString(section.WEly) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3372) + Convert.ToString(section.WElx) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3376) + Convert.ToString(section.WPly) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.HiddenString(2520);
            text = text + MethodDispatcher.HiddenString(3380) + Convert.ToString(section.WPlx) + MethodDispatcher.HiddenString(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.HiddenString(2520);
            return text;
        }

        private void PipeMassButton_Click(Object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
                return;
            SpecificationPipe pipe = (SpecificationPipe)button.Tag;
            PipeMassWindow window = new PipeMassWindow(m_Application, pipe, m_Model, m_MaterialLibrary);
            var result = window.ShowDialog();
            if (result.Value)
            {
                double totalMass = window.GetTotalMass();
                double insulationThickness = window.GetInsulationThickness();
                List<SpecificationPipe> pipes = FindPipeGroup(pipe);
                if (pipes != null)
                {
                    foreach (SpecificationPipe p in pipes)
                    {
                        p.TotalMass = totalMass;
                        p.InsulationThickness = insulationThickness;
                    }
                }
                else
                {
                    pipe.TotalMass = totalMass;
                    pipe.InsulationThickness = insulationThickness;
                }
                RefreshSpecificationControls();
                m_IsModified = true;
            }
        }
    }
}
