/*
 * Copies data between a load set and the dialog's controls. SetLoadSet fills each combo box with a
 * blank entry followed by one "Number - Title" item per case, then selects the load set's current
 * references and fills the text fields. Save validates the text fields, writes them back, and
 * turns combo selections into case references. SetLoadSet must run before Save, because Save
 * writes into the load set stored by SetLoadSet. In every combo box, index i+1 shows model entry
 * i.
 */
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
    public class LoadSetDefinitionViewModel
    {
        public LoadSetDefinitionViewModel(LoadSetDefinition aView, Model aModel)
        {
            view = aView;
            m_Model = aModel;
        }

        #region Private members

        private LoadSetDefinition view;
        private Model m_Model;
        private global::Obdanix.MetaPiping.Core.LoadSet loadSet;

        #endregion

        #region Public members

        public void SetLoadSet(global::Obdanix.MetaPiping.Core.LoadSet aLoadSet)
        {
            {
                this.loadSet = aLoadSet;

                // The leading empty string makes index 0 mean "no case", which shifts every model
                // entry up by one.
                List<String> list = new List<String>() { "" };
                foreach (StaticCase Entity in m_Model.StaticCases)
                {
                    list.Add(Entity.Number + " - " + Entity.Title);
                }
                view.StressNumber.ItemsSource = list;
                // IndexOf returns -1 when the reference is not in StaticCases, for example when it
                // is null, so adding one selects the blank entry; a case at position 2 selects
                // index 3.
                view.StressNumber.SelectedIndex = m_Model.StaticCases.IndexOf(loadSet.RefCase) + 1;
                // The same list feeds both stress and pressure, since both pick from StaticCases.
                view.PressureNumber.ItemsSource = list;
                view.PressureNumber.SelectedIndex = m_Model.StaticCases.IndexOf(loadSet.PressureCase) + 1;

                List<String> xlist = new List<String>() { "" };
                foreach (LoadCase Entity in m_Model.GetAllLoadCases())
                {
                    xlist.Add(Entity.Number + " - " + Entity.Title);
                }
                view.MomentNumber.ItemsSource = xlist;
                // GetAllLoadCases is called again here and in Save, so the index mapping holds
                // only if it returns the same order each time.
                view.MomentNumber.SelectedIndex = m_Model.GetAllLoadCases().IndexOf(loadSet.MomentCase) + 1;

                List<String> plist = new List<String>() { "" };
                foreach (ThermalCase Entity in m_Model.ThermalCases)
                {
                    plist.Add(Entity.Number + " - " + Entity.Title);
                }
                view.TransientNumber.ItemsSource = plist;
                view.TransientNumber.SelectedIndex = m_Model.ThermalCases.IndexOf(loadSet.ThermalCase) + 1;

                view.Title.Text = loadSet.Title != null ? loadSet.Title : "";
                // A Situation or Flag of 0 is shown as an empty field, and Save turns an empty
                // field back into 0, so the value survives the round trip.
                view.SituationNumber.Text = loadSet.Situation == 0 ? "" : loadSet.Situation.ToString();
                view.CyclesNumber.Text = loadSet.NbCycles.ToString();
                view.CoolDown.IsChecked = loadSet.CoolDown;
                view.DynamicFlag.Text = loadSet.Flag == 0 ? "" : loadSet.Flag.ToString();
                // The same calculation code 'R' that changes this label also lowers the flag's
                // upper bound in Save.
                view.DynamicText.Text = m_Model.CalculationCode.Code == 'R' ? "Time step" : "Flag";

            }
        }
        public Boolean Save()
        {
            // Checks run in order, and the first failure shows a message and returns false; fields
            // already assigned before it, such as Title, stay changed on the load set.
            if (view.Title.Text == "")
            {
                MessageBox.Show("Title cannot be empty");
                return false;
            } else
            {
                loadSet.Title = view.Title.Text;
            }

            int situation = 0;
            if (view.SituationNumber.Text != "")
            {
                // TryParse rejects non-numeric or overflowing text, and negatives are rejected
                // too, so "abc" and "-1" fail while an empty field keeps 0.
                if (!int.TryParse(view.SituationNumber.Text, out situation) || situation < 0)
                {
                    MessageBox.Show("Situation must be an integer");
                    return false;
                }
            }
            loadSet.Situation = situation;

            int cycles = 0;
            if (view.CyclesNumber.Text != "")
            {
                if (!int.TryParse(view.CyclesNumber.Text, out cycles) || cycles < 0)
                {
                    MessageBox.Show("Number of cycles must be an integer");
                    return false;
                }
            }
            if (cycles == 0)
            {
                MessageBox.Show("Number of cycles must be a positive integer");
            }
            loadSet.NbCycles = cycles;

            int flag = 0;
            if (view.DynamicFlag.Text != "")
            {
                // With code 'R' the accepted range is 0 to 3, otherwise 0 to 9; for example "5"
                // passes under other codes but fails under 'R'.
                int maxFlag = m_Model.CalculationCode.Code == 'R' ? 3 : 9;
                if (!int.TryParse(view.DynamicFlag.Text, out flag) || flag < 0 || flag > maxFlag)
                {
                    MessageBox.Show("Flag must be between 0 and 3");
                    return false;
                }
            }
            loadSet.Flag = flag;

            // The selected index minus one gives the model list position; index 0 (blank) or -1
            // (nothing selected) stores null.
            loadSet.RefCase = view.StressNumber.SelectedIndex > 0 ? m_Model.StaticCases[view.StressNumber.SelectedIndex - 1] : null;
            loadSet.PressureCase = view.PressureNumber.SelectedIndex > 0 ? m_Model.StaticCases[view.PressureNumber.SelectedIndex - 1] : null;
            loadSet.MomentCase = view.MomentNumber.SelectedIndex > 0 ? m_Model.GetAllLoadCases()[view.MomentNumber.SelectedIndex - 1] : null;
            loadSet.CoolDown = (bool)view.CoolDown.IsChecked;
            loadSet.ThermalCase = view.TransientNumber.SelectedIndex > 0 ? m_Model.ThermalCases[view.TransientNumber.SelectedIndex - 1] : null;
            return true;
        }
        #endregion
    }
}
