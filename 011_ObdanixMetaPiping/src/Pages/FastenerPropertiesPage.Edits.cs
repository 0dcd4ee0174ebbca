/*
 * Writes edits made in the fastener property tree back into the fastener model and saves them to
 * disk. TextBoxChanged and ComboBoxChanged each receive a key, which picks a group of settings,
 * and an index, which picks one setting within it. Both handlers stop early when the dispatcher
 * check fails or while _IsRefreshing is set. Numeric text is parsed once and stored in one
 * fastener property, or, for two groups, in a per-class dictionary through SetClassFactor, whose
 * zero-means-absent rule GetClassFactorText mirrors for display. Each accepted edit ends in
 * m_FastenerModel.SaveToFile(_FilePath), and a confirmed unit change also replaces m_Model.Units
 * and calls Refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Controls;
using Obdanix.Treeview;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;
using Obdanix.Lists;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for FastenerPropertiesPage.xaml
    /// </summary>
    public partial class FastenerPropertiesPage : Page
    {
        /// <summary>
        /// Handles one edited text box. The key is compared with the dispatcher strings in order
        /// and the first match wins; the index is a 1-based position inside that group. An index
        /// with no matching case changes no field, but the file is still saved at the end.
        /// </summary>
        private void TextBoxChanged(ExtendedTreeviewItem item, TextBox textBox, String key, Int32 index)
        {
            Double value;
            // When this check returns true, the edit is dropped before any parsing or saving.
            if (MethodDispatcher.DeleteEvent(144))
                return;
            // While _IsRefreshing is set, no field is written and nothing is saved.
            if (_IsRefreshing)
                return;

            // The return value is ignored. Text that does not parse, such as an empty box or
            // "abc", leaves value at 0, and the numeric branches below then store 0. Parsing uses
            // the current culture, so whether "1,5" or "1.5" is accepted depends on the locale.
            Double.TryParse(textBox.Text, out value);

            // This branch and the next copy textBox.Text as it is, so a blank box stores an empty
            // string rather than 0.
            if (key == MethodDispatcher.HiddenString(60))
            {
                m_FastenerModel.fastener.Name = textBox.Text;
            }
            else if (key == MethodDispatcher.HiddenString(644))
            {
                m_FastenerModel.fastener.ETARef = textBox.Text;
            }
            else if (key == MethodDispatcher.HiddenString(652))
            {
                // Indexes 1 to 5 are used; for example, index 3 with the text "80" sets Hef to 80.
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.D = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.DNom = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.Hef = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.Ah = value;
                        break;
                    case 5:
                        m_FastenerModel.fastener.Yinst = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(648))
            {
                m_FastenerModel.fastener.Stiffness = value;
            }
            else if (key == MethodDispatcher.HiddenString(680))
            {
                // Only indexes 1 and 2 are written in this group.
                if (index == 1)
                    m_FastenerModel.fastener.fuk = value;
                else if (index == 2)
                    m_FastenerModel.fastener.fyk = value;
            }
            else if (key == MethodDispatcher.HiddenString(788))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.Ccrsp = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.Ccrsp1 = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.H1 = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.Ccrsp2 = value;
                        break;
                    case 5:
                        m_FastenerModel.fastener.H2 = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(800))
            {
                // Only indexes 1 and 4 are written here. Indexes 2 and 3 change nothing but still
                // reach the save below.
                if (index == 1)
                    m_FastenerModel.fastener.K8 = value;
                else if (index == 4)
                    m_FastenerModel.fastener.Lf = value;
            }
            else if (key == MethodDispatcher.HiddenString(720))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.Ccrn = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.K1Cr = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.K1Ucr = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.NormalYmc = value;
                        break;
                    case 5:
                        m_FastenerModel.fastener.AccidentalYmc = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(836))
            {
                // This is the largest group, with eight positions; an index of 9 or more writes
                // nothing.
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.Alphagap = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.NRkseq = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.NRkpeq = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.TauRkeq = value;
                        break;
                    case 5:
                        m_FastenerModel.fastener.VRkseq = value;
                        break;
                    case 6:
                        m_FastenerModel.fastener.DeltaNeq = value;
                        break;
                    case 7:
                        m_FastenerModel.fastener.DeltaVeq = value;
                        break;
                    case 8:
                        m_FastenerModel.fastener.K15 = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(704))
            {
                if (index == 1)
                    m_FastenerModel.fastener.K7 = value;
                else if (index == 2)
                    m_FastenerModel.fastener.MRks0 = value;
            }
            else if (key == MethodDispatcher.HiddenString(764))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.PsiSus0 = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.TauRkCr = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.TauRkUcr = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(776))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.NRksp0 = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.NormalYmsp = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.AccidentalYmsp = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(664))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.HminCr = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.SminCr = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.CCr = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.CminCr = value;
                        break;
                    case 5:
                        m_FastenerModel.fastener.SCr = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(748))
            {
                // The range check limits the cast to ConcreteClass to positions 1 through 8. For
                // example, index 3 with "0.7" stores 0.7 under class 3 in PsicCr, while "0" or
                // unparsable text removes that class's entry.
                if (index >= 1 && index <= 8)
                    SetClassFactor(m_FastenerModel.fastener.PsicCr, (ConcreteClass)index, value);
            }
            else if (key == MethodDispatcher.HiddenString(696))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.VRks = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.ShearNormalYms = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.ShearAccidentalYms = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(668))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.HminUcr = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.SminUcr = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.CUcr = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.CminUcr = value;
                        break;
                    case 5:
                        m_FastenerModel.fastener.SUcr = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(688))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.NRks = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.TensionNormalYms = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.TensionAccidentalYms = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(752))
            {
                // Same rule as the PsicCr branch, applied to PsicUcr.
                if (index >= 1 && index <= 8)
                    SetClassFactor(m_FastenerModel.fastener.PsicUcr, (ConcreteClass)index, value);
            }
            else if (key == MethodDispatcher.HiddenString(736))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.NrkpCr = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.NrkpUcr = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.NormalYmp = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.AccidentalYmp = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(824))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.DeltaV0Cr = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.DeltaV0Ucr = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.DeltaVinfiniteCr = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.DeltaVinfiniteUcr = value;
                        break;
                }
            }
            else if (key == MethodDispatcher.HiddenString(816))
            {
                switch (index)
                {
                    case 1:
                        m_FastenerModel.fastener.DeltaN0Cr = value;
                        break;
                    case 2:
                        m_FastenerModel.fastener.DeltaN0Ucr = value;
                        break;
                    case 3:
                        m_FastenerModel.fastener.DeltaNinfiniteCr = value;
                        break;
                    case 4:
                        m_FastenerModel.fastener.DeltaNinfiniteUcr = value;
                        break;
                }
            }

            // Runs after every branch, including a key that matched no group, so each call that
            // passes the guards rewrites the file at _FilePath.
            m_FastenerModel.SaveToFile(_FilePath);
        }

        /// <summary>
        /// Keeps the rule that a class has an entry only while its factor is nonzero: a nonzero
        /// value adds or overwrites, and zero removes. For example, starting from {3: 0.7}, value
        /// 0.8 for class 3 gives {3: 0.8}, and value 0 gives {}. A zero for an absent class leaves
        /// the dictionary as it was. The passed dictionary itself is modified, and nothing is
        /// returned.
        /// </summary>
        private void SetClassFactor(
        Dictionary<ConcreteClass, Double>
        values,
        ConcreteClass concreteClass,
        Double value)
        {
            if (value != 0)
            {
                // Checking ContainsKey first means Add is only called for a new class, because Add
                // throws on an existing key.
                if (values.ContainsKey(concreteClass))
                values[concreteClass] = value;
                else
                values.Add(concreteClass, value);
            }
            else
            {
                if (values.ContainsKey(concreteClass))
                values.Remove(concreteClass);
            }
            return;
        }

        /// <summary>
        /// Reverses SetClassFactor for display. An absent class and a stored zero both show as an
        /// empty box. Clearing the box therefore parses to 0 in TextBoxChanged, which removes the
        /// entry again.
        /// </summary>
        private String GetClassFactorText(
        Dictionary<ConcreteClass, Double>
        values,
        ConcreteClass concreteClass)
        {
            if (values.ContainsKey(concreteClass))
            {
                var value = values[concreteClass];
                // ToString uses the current culture, as Double.TryParse in TextBoxChanged does, so the
                // shown text parses back to the same number.
                return (value == 0 ? "" : value.ToString());
            }
            return "";
        }

        /// <summary>
        /// Handles the page's combo boxes. One key maps the selected text to a fastener type,
        /// another switches the unit system, and any other key returns without saving.
        /// </summary>
        private void ComboBoxChanged(
        ExtendedTreeviewItem
        item,
        ComboBox comboBox,
        String key,
        Int32 index)
        {
            UNITSYSTEM system;
            // Unlike TextBoxChanged, this handler continues only when the check returns true.
            if (!MethodDispatcher.DeleteEvent(148))
                return;
            if (_IsRefreshing)
                return;

            if (key == MethodDispatcher.HiddenString(64))
            {
                // The selected item is cast to string and used as a key into m_FastenerTypes, so
                // the combo box items must match that lookup's keys. The early return keeps the
                // unit logic from running after a type change.
                m_FastenerModel.fastener.Type = m_FastenerTypes[(string)comboBox.SelectedItem];
                m_FastenerModel.SaveToFile(_FilePath);
                return;
            }

            if (key != MethodDispatcher.HiddenString(68))
                return;

            // Index 0 means SI; every other index, including -1 when nothing is selected, becomes
            // EN.
            system = (comboBox.SelectedIndex == 0 ? UNITSYSTEM.SI : UNITSYSTEM.EN);
            // Choosing the system already in use does nothing. If setting the selection back below
            // raises this handler again, this check ends that call.
            if (system == m_UserUnits)
                return;

            // Any answer other than Yes cancels the switch and puts the combo box back on the
            // current system.
            if (MessageBox.Show(MethodDispatcher.HiddenString(260), MethodDispatcher.HiddenString(264), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                // Maps the unchanged m_UserUnits back to its position: SI to 0, and EN to 1.
                comboBox.SelectedIndex = (m_UserUnits != UNITSYSTEM.SI ? 1 : 0);
                return;
            }

            // This must be assigned before the next lines, because the new Units object is built
            // from m_UserUnits.
            m_UserUnits = system;
            m_FastenerModel.SaveToFile(_FilePath);
            // SI stays SI, and every other value becomes EN.
            m_Model.Units = new Units(m_UserUnits == UNITSYSTEM.SI ? UNITSYSTEM.SI : UNITSYSTEM.EN);
            // Refresh runs last, after m_Model holds the new Units, so the page is redrawn with
            // them.
            Refresh();
        }
    }
}
