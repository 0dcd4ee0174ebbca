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
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.AddEvent(116));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.AddEvent(3316) + Convert.ToString(section.H) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.AddEvent(2520);
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.AddEvent(120));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.AddEvent(3316) + Convert.ToString(section.B) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.AddEvent(2520);
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.AddEvent(124));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.AddEvent(3316) + Convert.ToString(section.Tw) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.AddEvent(2520);
            dimension = ModelHelper.GetDimension(section, MethodDispatcher.AddEvent(128));
            if (dimension != "")
                text = text + dimension + MethodDispatcher.AddEvent(3316) + Convert.ToString(section.Tf) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3320) + Convert.ToString(section.A) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3324) + Convert.ToString(section.Ax) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3328) + Convert.ToString(section.Ay) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3332) + Convert.ToString(section.Ix) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionInertia) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3336) + Convert.ToString(section.Iy) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionInertia) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3340) + Convert.ToString(section.It) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionInertia) + MethodDispatcher.AddEvent(2520);
            if (section.Y0 != 0)
                text = text + MethodDispatcher.AddEvent(3344) + Convert.ToString(section.Y0) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.AddEvent(2520);
            if (section.X0 != 0)
                text = text + MethodDispatcher.AddEvent(3348) + Convert.ToString(section.X0) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.Length) + MethodDispatcher.AddEvent(2520);
            if (section.Iw != 0)
                text = text + MethodDispatcher.AddEvent(3352) + Convert.ToString(section.Iw) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionWarping) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3356) + Convert.ToString(section.WT) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3360) + Convert.ToString(section.Wy) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.AddEvent(2520) + MethodDispatcher.AddEvent(3364) + Convert.ToString(section.Wx) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionArea) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3368) + Convert.ToString(section.WEly) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3372) + Convert.ToString(section.WElx) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3376) + Convert.ToString(section.WPly) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.AddEvent(2520);
            text = text + MethodDispatcher.AddEvent(3380) + Convert.ToString(section.WPlx) + MethodDispatcher.AddEvent(448) + m_Model.Units.GetUnitLabel(UNIT.SectionModulus) + MethodDispatcher.AddEvent(2520);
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
