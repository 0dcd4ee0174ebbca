/*
 * Builds a four-level settings tree and keeps it in sync with the Setting objects behind it. The
 * levels are one header row, then families, sub-families and settings, with each setting's type
 * choosing the control in the second column. The tree raises init events to fill each cell's
 * control. It also raises change events, which write the new value back into the Setting held in
 * the row's Tag and then call AutoSave. SetApplication must run first so the settings controller
 * is available. While a rebuild runs, isLoaded stays false and the change handlers ignore events.
 */
using Obdanix.SDK;
using Obdanix.Treeview;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Obdanix.Maps;

using SettingsController = Obdanix.Settings.SettingsController;

namespace Obdanix.MetaPiping.Pages
{
    public partial class ParametersPage : Page
    {
        /// <summary>
        /// Host application given to SetApplication; the settings controller is taken from it.
        /// </summary>
        private IObdanixApplication mApplication;
        /// <summary>
        /// False while InitializeTreeview rebuilds the rows, so the four change handlers return
        /// early until the tree is complete.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Stays null when the host supplies no controller; the tree then shows only the header
        /// row.
        /// </summary>
        private SettingsController settingsController;

        public ParametersPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unwraps the host's controller through GetObject with a direct cast, so an object of
        /// another type throws InvalidCastException, then builds the tree.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            this.mApplication = application;
            var settController = this.mApplication.GetSettingsController();

            if (settController != null)
                settingsController = (SettingsController)settController.GetObject();

            InitializeTreeview();
        }

        public void InitializeTreeview()
        {
            // When SetupAccount(0) returns true, nothing is rebuilt and isLoaded keeps its
            // previous value.
            if (MapMapping.SetupAccount(0))
                return;

            isLoaded = false;

            // Paired with RestoreExpands after the rows are recreated, with Clear in between.
            this.TreeView.MemorizeExpands();

            this.TreeView.Items.Clear();

            this.TreeView.Columns[0].Width = 300;
            // The second column is added only when fewer than two exist, so repeated rebuilds
            // don't stack extra columns.
            if (this.TreeView.Columns.Count < 2)
                this.TreeView.Columns.Add(new TreeviewColumn(MapMapping.HiddenString(0), 500));

            // Every handler is removed before being added again, so each stays subscribed exactly
            // once however often the tree is rebuilt; removing a handler that isn't attached does
            // nothing.
            this.TreeView.OnInitTextBlock -= OnInitTextBlock;
            this.TreeView.OnInitComboBox -= OnInitComboBox;
            this.TreeView.OnInitCheckBox -= OnInitCheckBox;
            this.TreeView.OnInitButton -= OnInitButton;
            this.TreeView.OnInitTextBox -= OnInitTextBox;
            this.TreeView.OnComboBoxChanged -= OnComboBoxChanged;
            this.TreeView.OnCheckBoxCheck -= OnCheckBoxChanged;
            this.TreeView.OnButtonClick -= OnButtonClick;
            this.TreeView.OnTextBoxChanged -= OnTextBoxChanged;

            this.TreeView.OnInitTextBlock += OnInitTextBlock;
            this.TreeView.OnInitComboBox += OnInitComboBox;
            this.TreeView.OnInitCheckBox += OnInitCheckBox;
            this.TreeView.OnInitButton += OnInitButton;
            this.TreeView.OnInitTextBox += OnInitTextBox;
            this.TreeView.OnComboBoxChanged += OnComboBoxChanged;
            this.TreeView.OnCheckBoxCheck += OnCheckBoxChanged;
            this.TreeView.OnButtonClick += OnButtonClick;
            this.TreeView.OnTextBoxChanged += OnTextBoxChanged;

            // Header row at level 0 with no Tag; OnInitTextBlock recognises it by this same name.
            ExtendedTreeviewItem item = new ExtendedTreeviewItem(this.TreeView, MapMapping.HiddenString(4), 0);
            item.SetControlType(0, ControlType.Base);
            item.SetControlType(1, ControlType.Base);
            this.TreeView.Items.Add(item);

            if (this.settingsController != null)
            {
                // Families become level 1, sub-families level 2 and settings level 3; only level-3
                // rows carry a Tag, which the handlers use to find the Setting.
                foreach (SettingFamily settingFamily in settingsController.settingFile.Families)
                {
                    ExtendedTreeviewItem item2 = new ExtendedTreeviewItem(this.TreeView, settingFamily.Name, 1);
                    item2.SetControlType(0, ControlType.Base);
                    item2.SetControlType(1, ControlType.Base);
                    item.Items.Add(item2);

                    foreach (SettingSubFamily settingSubFamily in settingFamily.SubFamilies)
                    {
                        ExtendedTreeviewItem item3 = new ExtendedTreeviewItem(this.TreeView, settingSubFamily.Name, 2);
                        item3.SetControlType(0, ControlType.Base);
                        item3.SetControlType(1, ControlType.Base);
                        item2.Items.Add(item3);

                        foreach (Setting setting in settingSubFamily.Settings)
                        {
                            ExtendedTreeviewItem item4 = new ExtendedTreeviewItem(this.TreeView, setting.Name, 3);
                            item4.Tag = setting;

                            item4.SetControlType(0, ControlType.Base);

                            // Numeric settings are edited in a TextBox; a type not listed here
                            // leaves column 1 unset.
                            ControlType aControlType = setting.Type;
                            switch (aControlType)
                            {
                                case ControlType.Base:
                                    item4.SetControlType(1, ControlType.Base);
                                    break;
                                case ControlType.TextBox:
                                case ControlType.Numeric:
                                    item4.SetControlType(1, ControlType.TextBox);
                                    break;
                                case ControlType.ComboBox:
                                    item4.SetControlType(1, ControlType.ComboBox);
                                    break;
                                case ControlType.CheckBox:
                                    item4.SetControlType(1, ControlType.CheckBox);
                                    break;
                                case ControlType.Button:
                                    item4.SetControlType(1, ControlType.Button);
                                    break;
                            }
                            item3.Items.Add(item4);
                        }
                    }
                }
            }
            // Sorting applies only to the header's direct children, the families; sub-families and
            // settings keep the order of the settings file.
            item.Items.SortDescriptions.Clear();
            item.Items.SortDescriptions.Add(new SortDescription(MapMapping.HiddenString(8), ListSortDirection.Ascending));
            item.Items.Refresh();

            this.TreeView.RestoreExpands();
            // Set only after every row exists, so edits made from now on are written back.
            isLoaded = true;
        }

        /// <summary>
        /// Checks run in order: the header row by name, then setting rows through Tag, then a blank
        /// column 1 for group rows, then level styling for their names.
        /// </summary>
        public void OnInitTextBlock(ExtendedTreeviewItem sender, TextBlock text, string aItemName, int aColumnIndex)
        {
            if (MapMapping.SetupAccount(4))
                return;

            if (aItemName == MapMapping.HiddenString(4))
            {
                // Vertical gradient from silver at the top to gray at the bottom for the header
                // row.
                System.Windows.Media.LinearGradientBrush aBrush = new System.Windows.Media.LinearGradientBrush();
                aBrush.StartPoint = new System.Windows.Point(0.5, 0);
                aBrush.EndPoint = new System.Windows.Point(0.5, 1);
                aBrush.GradientStops.Add(new System.Windows.Media.GradientStop() { Color = System.Windows.Media.Colors.Silver, Offset = 0 });
                aBrush.GradientStops.Add(new System.Windows.Media.GradientStop() { Color = System.Windows.Media.Colors.Gray, Offset = 1 });

                text.Background = aBrush;
                text.Foreground = System.Windows.Media.Brushes.White;
                text.FontWeight = FontWeights.Normal;
                text.Height = 20;

                if (aColumnIndex == 0)
                {
                    text.Text = MapMapping.HiddenString(12);
                }
                else
                {
                    text.Margin = new Thickness(0);
                    text.Text = MapMapping.HiddenString(16);
                }
                return;
            }

            // Family and sub-family rows have a null Tag and fall through to the group styling
            // below.
            Setting setting = (Setting)sender.Tag;
            if (setting != null)
            {
                if (aColumnIndex == 0)
                    text.Text = setting.Name;
                else
                    text.Text = string.Format(MapMapping.HiddenString(20), setting.Value);

                return;
            }

            if (aColumnIndex != 0)
            {
                text.Text = "";
                return;
            }

            int Level = sender.Level;
            // Families are blue bold and sub-families black bold; other levels keep the default
            // style.
            if (Level == 1)
            {
                text.Foreground = System.Windows.Media.Brushes.Blue;
                text.FontWeight = FontWeights.Bold;
            }
            else if (Level == 2)
            {
                text.Foreground = System.Windows.Media.Brushes.Black;
                text.FontWeight = FontWeights.Bold;
            }

            text.Text = aItemName;
        }

        public void OnInitTextBox(ExtendedTreeviewItem sender, TextBox text, string aItemName, int aColumnIndex)
        {
            Setting setting = (Setting)sender.Tag;
            if (setting == null)
                return;

            // Fills the box from the stored value. OnTextBoxChanged ignores this update while
            // isLoaded is false.
            text.Text = string.Format(MapMapping.HiddenString(20), setting.Value);
        }

        public void OnInitComboBox(ExtendedTreeviewItem sender, ComboBox combo, string aItemName, int aColumnIndex)
        {
            Setting setting = (Setting)sender.Tag;
            if (setting == null)
                return;

            // Cleared first so a re-initialised combo doesn't keep old entries; when Datas is null
            // it stays empty.
            combo.Items.Clear();

            if (setting.Datas == null)
                return;

            foreach (string data in setting.Datas)
            {
                combo.Items.Add(data);
            }

            // Selects the entry equal to Value; it must match one of the Datas strings to show as
            // selected.
            combo.SelectedItem = setting.Value;
        }

        public void OnInitCheckBox(ExtendedTreeviewItem sender, CheckBox aCheckBox, string aItemName, int aColumnIndex)
        {
            Setting setting = (Setting)sender.Tag;
            if (setting == null)
                return;

            // Checked only when Value converts to 1: "1" or 1 give checked, 0 or null give
            // unchecked, and a non-numeric string throws FormatException.
            aCheckBox.IsChecked = (Convert.ToInt32(setting.Value) == 1);
        }

        public void OnInitButton(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex)
        {
            // Every button gets the same caption, whatever its setting.
            aButton.Content = MapMapping.HiddenString(24);
            aButton.BorderBrush = System.Windows.Media.Brushes.Silver;
        }

        public void OnComboBoxChanged(ExtendedTreeviewItem sender, ComboBox aCombo, string aItemName, int aColumnIndex)
        {
            if (!isLoaded)
                return;

            Setting setting = (Setting)sender.Tag;
            if (setting == null)
                return;

            // The value is read by SelectedIndex from the combo's own Items, filled from
            // setting.Datas in OnInitComboBox.
            setting.Value = (string)aCombo.Items[aCombo.SelectedIndex];

            this.settingsController.AutoSave();
        }

        public void OnTextBoxChanged(ExtendedTreeviewItem sender, TextBox aEdit, string aItemName, int aColumnIndex)
        {
            if (!this.isLoaded)
                return;
            
            Setting setting = (Setting)sender.Tag;
            if (setting == null)
                return;

            // The raw text is stored without parsing, Numeric settings included.
            setting.Value = aEdit.Text;

            this.settingsController.AutoSave();
        }

        public void OnCheckBoxChanged(ExtendedTreeviewItem sender, CheckBox aCheckBox, string aItemName, int aColumnIndex)
        {
            if (!this.isLoaded)
                return;

            Setting setting = (Setting)sender.Tag;
            if (setting == null)
                return;

            // Stores the int 1 or 0, the form OnInitCheckBox tests with == 1.
            setting.Value = aCheckBox.IsChecked.Value ? 1 : 0;
            this.settingsController.AutoSave();
        }

        public void OnButtonClick(ExtendedTreeviewItem sender, Button aButton, string aItemName, int aColumnIndex)
        {
            if (!isLoaded)
                return;

            Setting setting = (Setting)sender.Tag;
            if (setting == null)
                return;

            // The button runs the action supplied by the setting, if any; nothing is saved here.
            Action aButtonAction = setting.GetEvent();

            if (aButtonAction != null)
                aButtonAction();
        }
    }
}
