using System;
using System.Windows;
using Obdanix.MetaPiping.Core;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Obdanix.MetaPiping.Metal.Dialogs
{
    /// <summary>
    /// Interaction logic for Card.xaml
    /// </summary>
    public partial class CardEditor : Window
    {
        /// <summary>
        /// Card data for the card being edited
        /// </summary>
        FreCard card;
        /// <summary>
        /// PSCard data from the "advisor" library, used for units and descriptions
        /// </summary>
        PSCard advisorCard;
        /// <summary>
        /// Unit-of-measure index shown when a PSField has multiple Units entries
        /// </summary>
        int unitsIndex;
        /// <summary>
        /// Alternative delimiter character that may surround a string value
        /// </summary>
        char delimiter;

        /// All fields of the card being processed
        ObservableCollection<CField> fields;

        /// Show all card fields or only those that have non-empty values
        bool showAll;

        public CardEditor(FreCard aCard, int aUnitsIndex, char aDelimiter)
        {
            InitializeComponent();
            card = aCard;
            unitsIndex = aUnitsIndex;
            delimiter = aDelimiter;
            // A card the library does not describe is edited with its own fields only.
            if (PSLibrary.PSCards == null || !PSLibrary.PSCards.TryGetValue(card.Name, out advisorCard))
                advisorCard = new PSCard();
            Title.Text = card.Name + " " + advisorCard.Description;
            LoadFields();
        }

        public bool ShowAll
        {
            get
            {
                return showAll;
            }
            set
            {
                // Setting the same value again returns early, so RefreshFields runs only on a real
                // change.
                if (value == showAll)
                {
                    return;
                }
                showAll = value;
                RefreshFields();
            }
        }

        private void LoadFields()
        {
            fields = new ObservableCollection<CField>();

            foreach (FreField n in card.Fields)
            {
                string name, value, units, description;
                char delimitor;
                bool isAxisField;
                int axis;
                PSField ps;
                string compname = null;

                // Blank and "*" fields are never listed. The removal pass in btnOk_Click skips the
                // same two names, so they stay on the card.
                if (n.Name == "")
                {
                    continue;
                }
                if (n.Name == "*")
                {
                    continue;
                }
                name = n.Name;
                value = n.Value;
                units = "";
                description = "";
                delimitor = ' ';
                compname = "";
                isAxisField = false;
                axis = -1;

                //get values for fields from advisor library, if possible
                advisorCard.PSFields.TryGetValue(n.Name, out ps);
                if (ps == null && n.Name.Length > 1)
                {
                    isAxisField = true;
                    // Names not in the advisor library are tried as axis fields. The axis letter
                    // is looked for first in the leading position, then in the second.
                    if (n.Name[0] == 'X' || n.Name[0] == 'Y' || n.Name[0] == 'Z')
                    {
                        //leading character is X, Y or Z - look for the wildcard entry
                        axis = "XYZ".IndexOf(n.Name[0]);
                        compname = "*" + n.Name[1];
                        advisorCard.PSFields.TryGetValue(compname, out ps);
                    }
                    else if (n.Name[1] == 'X' || n.Name[1] == 'Y' || n.Name[1] == 'Z')
                    {
                        //terminal character is X, Y or Z - look for the wildcard entry
                        axis = "XYZ".IndexOf(n.Name[1]);
                        compname = n.Name[0] + "*";
                        advisorCard.PSFields.TryGetValue(compname, out ps);
                    }
                }

                if (ps != null)
                {
                    if (ps.Type == 's')
                    {
                        //string value - strip its delimiters
                        if (value.Length > 1 && (value[0] == '/' || value[0] == delimiter))
                        {
                            delimitor = value[0];
                            value = value.Substring(1, value.Length - 2);
                        }
                    }
                    if (ps.Units != null)
                    {
                        // The units index is clamped to the last entry. For example, with
                        // unitsIndex 2 and two units, entry 1 is shown.
                        units = ps.Units[Math.Min(unitsIndex, ps.Units.Length - 1)];
                    }
                    description = ps.Description;

                    // Axis fields are listed under the wildcard name, such as "*A" or "A*", with
                    // one comma-separated value covering the X, Y and Z fields.
                    if (isAxisField)
                    {
                        //combine the axis values into the single wildcard field
                        name = compname;
                        CField existingCField = fields.FirstOrDefault(x => x.Name == compname);
                        if (existingCField == null)
                            value = @",\n,\n";
                        else
                            value = existingCField.Value;
                        // Combined axis values have the form "x,\ny,\nz", with a literal backslash
                        // and n after each comma. These are the positions of the two commas, and
                        // each axis rewrites only its own slot.
                        int first = value.IndexOf(',');
                        int second = value.IndexOf(",", first + 1);
                        if (axis == 0)
                        {
                            value = n.Value + value.Substring(first);
                        }
                        else if (axis == 1)
                        {
                            // Example: the existing value "1,\n2,\n3" has first = 1 and second =
                            // 5, so a Y value of "5" gives "1," + "\n5" + ",\n3" = "1,\n5,\n3".
                            value = value.Substring(0, first + 1) + @"\n" + n.Value + value.Substring(second);
                        }
                        else
                        {
                            value = value.Substring(0, second + 1) + @"\n" + n.Value;
                        }

                        // When a wildcard entry already exists, only its value is updated and no
                        // new row is added, so each wildcard name appears in the list once.
                        if (existingCField != null)
                        {
                            existingCField.Value = value;
                            continue;
                        }
                    }
                }

                fields.Add(new CField()
                {
                    Name = name, Value = value, Units = units, Description = description, Delimitor = delimitor
                });
            }

            dataGrid.ItemsSource = fields;
        }

        private void RefreshFields()
        {
            if (ShowAll)
            {
                //add every advisor field that the card does not have yet
                foreach (KeyValuePair<string, PSField> item in advisorCard.PSFields)
                {
                    if (fields.FirstOrDefault(x => x.Name == item.Key) != null)
                    {
                        continue;
                    }

                    PSField ps = item.Value;
                    string units;
                    if (ps.Units != null)
                    {
                        units = ps.Units[Math.Min(unitsIndex, ps.Units.Length - 1)];
                    }
                    else
                        units = "";

                    char v;
                    // String fields added here get '/' as their delimiter, so a value typed into
                    // them is wrapped on OK.
                    if (ps.Type == 's')
                        v = '/';
                    else
                        v = ' ';

                    fields.Add(new CField()
                    {
                        Name = item.Key,
                        Value = "",
                        Units = units,
                        Description = ps.Description,
                        Delimitor = v
                    });
                }
            }
            else
            {
                // Rows are walked from the end so that RemoveAt does not shift rows that are still
                // to be checked.
                int idx = fields.Count - 1;
                while (idx >= 0)
                {
                    if (fields[idx].Value == "")
                        fields.RemoveAt(idx);
                    idx--;
                }
            }
        }

        protected class CField
        {
            /// <summary>
            /// Field label
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Field value
            /// </summary>
            public string Value { get; set; }
            /// <summary>
            /// Field unit-of-measure
            /// </summary>
            public string Units { get; set; }
            /// <summary>
            /// Field description
            /// </summary>
            public string Description { get; set; }
            /// <summary>
            /// Delimiter character placed around the value -
            ///  ' ' for none
            /// </summary>
            public char Delimitor { get; set; }
        }

        /// <summary>
        /// OK button processing - copy fields back out to the card
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            //split wildcard fields into one field per axis and set the card values
            int idx = fields.Count - 1;
            // Rows are walked from the end because new per-axis rows are inserted after the
            // current row and the current row is then removed. Rows below it are not affected.
            while (idx >= 0)
            {
                CField v = fields[idx];
                int star = v.Name.IndexOf('*');
                if (star != -1)
                {
                    string[] vals = v.Value.Split(',');
                    for (int m = 0; m < vals.Length; m++)
                    {
                        string axis = "XYZ"[m].ToString();
                        string key;
                        // The axis letter replaces the '*'. For example, "*A" splits into "XA",
                        // "YA" and "ZA", and "A*" splits into "AX", "AY" and "AZ". Value parts are
                        // assigned to X, Y and Z in order.
                        if (star == 0)
                            key = axis + v.Name[1];
                        else
                            key = v.Name[0] + axis;
                        string val = vals[m].Trim();
                        if (val.StartsWith(@"\n"))
                            val = val.Substring(2).Trim();
                        // The per-axis rows are kept in the list so that the removal pass below
                        // finds them and does not delete those card fields.
                        fields.Insert(idx + m + 1, new CField() { Name = key, Value = val });
                        card.SetFieldValue(key, val, false);
                    }
                    fields.RemoveAt(idx);
                }
                else
                {
                    //set the field's value - this will also update the visuals
                    string newFieldValue;
                    // An empty value is written with no delimiter, so a cleared string field does
                    // not become a bare pair of delimiters.
                    if (v.Delimitor != ' ' && v.Value != "")
                        newFieldValue = v.Delimitor + v.Value + v.Delimitor;
                    else
                        newFieldValue = v.Value;
                    card.SetFieldValue(v.Name, newFieldValue, true);
                }
                idx--;
            }

            //remove fields that are no longer found
            idx = card.Fields.Count - 1;
            // Card fields are removed from the end so that RemoveAt leaves the indexes still to be
            // visited unchanged.
            while (idx >= 0)
            {
                string fieldName = card.Fields[idx].Name;
                // A card field is removed when no row has its name, which covers rows dropped
                // while ShowAll is off.
                if (fieldName != "" &&
                    fieldName != "*" &&
                    fields.FirstOrDefault(x => x.Name == fieldName) == null)
                {
                    card.Fields.RemoveAt(idx);
                }
                idx--;
            }
            this.DialogResult = true;
            Close();
        }

        /// <summary>
        /// The help command is always available
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Help_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Help is shown only when exactly one cell is selected. Its row's field name is passed
            // on.
            if (dataGrid.SelectedCells.Count != 1)
            {
                return;
            }
            PSLibrary.ShowHelp(card.Name, ((CField)dataGrid.SelectedCells[0].Item).Name);
        }
    }
}
