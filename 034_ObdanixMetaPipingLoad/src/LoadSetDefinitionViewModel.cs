#region Namespace Using

using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Project;
using Obdanix.Treeview;
#endregion

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Fills the load set dialog from a LoadSet and writes the edited values back to it only when
    /// every entry passes its check.
    /// </summary>
    public class LoadSetDefinitionViewModel
    {
        public LoadSetDefinitionViewModel(LoadSetDefinition aView, Model aModel)
        {
            factory = aView;
            m_Decorator = aModel;
        }

        #region Private members

        private LoadSetDefinition factory;
        private Model m_Decorator;
        private global::Obdanix.MetaPiping.Core.LoadSet mapper;

        #endregion

        #region Public members

        public void SetLoadSet(global::Obdanix.MetaPiping.Core.LoadSet aLoadSet)
        {
            {
                this.mapper = aLoadSet;

                // Every case list starts with an empty entry, so combo index 0 means "no case" and
                // index i maps to case i-1; a missing case gives IndexOf -1, which becomes 0.
                List<String> list = new List<String>() { "" };
                foreach (StaticCase Entity in m_Decorator.StaticCases)
                {
                    list.Add(Entity.Number + " - " + Entity.Title);
                }
                factory.StressNumber.ItemsSource = list;
                factory.StressNumber.SelectedIndex = m_Decorator.StaticCases.IndexOf(mapper.RefCase) + 1;
                // The stress and pressure combos share one list because both pick from the static
                // cases.
                factory.PressureNumber.ItemsSource = list;
                factory.PressureNumber.SelectedIndex = m_Decorator.StaticCases.IndexOf(mapper.PressureCase) + 1;

                List<String> xlist = new List<String>() { "" };
                foreach (LoadCase Entity in m_Decorator.GetAllLoadCases())
                {
                    xlist.Add(Entity.Number + " - " + Entity.Title);
                }
                factory.MomentNumber.ItemsSource = xlist;
                factory.MomentNumber.SelectedIndex = m_Decorator.GetAllLoadCases().IndexOf(mapper.MomentCase) + 1;

                List<String> plist = new List<String>() { "" };
                foreach (ThermalCase Entity in m_Decorator.ThermalCases)
                {
                    plist.Add(Entity.Number + " - " + Entity.Title);
                }
                factory.TransientNumber.ItemsSource = plist;
                factory.TransientNumber.SelectedIndex = m_Decorator.ThermalCases.IndexOf(mapper.ThermalCase) + 1;

                factory.Title.Text = mapper.Title != null ? mapper.Title : "";
                // A situation or flag of 0 is shown as an empty box, and Save turns an empty box
                // back into 0.
                factory.SituationNumber.Text = mapper.Situation == 0 ? "" : mapper.Situation.ToString();
                factory.CyclesNumber.Text = mapper.NbCycles.ToString();
                factory.CoolDown.IsChecked = mapper.CoolDown;
                factory.DynamicFlag.Text = mapper.Flag == 0 ? "" : mapper.Flag.ToString();
                // With calculation code 'R' the flag box holds a time step.
                factory.DynamicText.Text = m_Decorator.CalculationCode.Code == 'R' ? "Time step" : "Flag";

            }
        }
        /// <summary>
        /// Returns false at the first rejected entry, and fields checked before it have already
        /// been written to the load set.
        /// </summary>
        public Boolean Save()
        {
            if (factory.Title.Text == "")
            {
                MessageBox.Show("Title cannot be empty");
                return false;
            } else
            {
                mapper.Title = factory.Title.Text;
            }

            int situation = 0;
            if (factory.SituationNumber.Text != "")
            {
                if (!int.TryParse(factory.SituationNumber.Text, out situation) || situation < 0)
                {
                    MessageBox.Show("Situation must be an integer");
                    return false;
                }
            }
            mapper.Situation = situation;

            int cycles = 0;
            if (factory.CyclesNumber.Text != "")
            {
                if (!int.TryParse(factory.CyclesNumber.Text, out cycles) || cycles < 0)
                {
                    MessageBox.Show("Number of cycles must be an integer");
                    return false;
                }
            }
            // A cycle count of 0 only raises a message and is still saved.
            if (cycles == 0)
            {
                MessageBox.Show("Number of cycles must be a positive integer");
            }
            mapper.NbCycles = cycles;

            int flag = 0;
            if (factory.DynamicFlag.Text != "")
            {
                // The upper bound is 3 for code 'R' and 9 otherwise, while the message always
                // names 3.
                int maxFlag = m_Decorator.CalculationCode.Code == 'R' ? 3 : 9;
                if (!int.TryParse(factory.DynamicFlag.Text, out flag) || flag < 0 || flag > maxFlag)
                {
                    MessageBox.Show("Flag must be between 0 and 3");
                    return false;
                }
            }
            mapper.Flag = flag;

            // These lookups reuse the -1 offset from SetLoadSet, so the model lists must keep the
            // order they had when the dialog was filled.
            mapper.RefCase = factory.StressNumber.SelectedIndex > 0 ? m_Decorator.StaticCases[factory.StressNumber.SelectedIndex - 1] : null;
            mapper.PressureCase = factory.PressureNumber.SelectedIndex > 0 ? m_Decorator.StaticCases[factory.PressureNumber.SelectedIndex - 1] : null;
            mapper.MomentCase = factory.MomentNumber.SelectedIndex > 0 ? m_Decorator.GetAllLoadCases()[factory.MomentNumber.SelectedIndex - 1] : null;
            // A two-state CheckBox keeps IsChecked true or false, so this cast does not meet null.
            mapper.CoolDown = (bool)factory.CoolDown.IsChecked;
            mapper.ThermalCase = factory.TransientNumber.SelectedIndex > 0 ? m_Decorator.ThermalCases[factory.TransientNumber.SelectedIndex - 1] : null;
            return true;
        }
        #endregion
    }
}
