/*
 * Builds a ribbon group with three rows (line name, temperature, pressure) and keeps three
 * properties in step with what the user types. Callers set the application and the starting
 * values, then call AddControlsToRibbonTab. That method copies the values into the text boxes once
 * and attaches one shared TextChanged handler, which writes edits back to the properties.
 * TranslateAll later rewrites the header and labels through m_Application, so it needs both
 * SetApplication and a completed build.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Conception
{
    /// <summary>
    /// A view model that holds the current pipeline line name, temperature and pressure
    /// and shows them in a ribbon group
    /// </summary>
    public class PipelineViewModel
    {
        Model m_Model;
        /// <summary>
        /// Read only by TranslateAll, so SetApplication has to be called before any translation.
        /// </summary>
        IObdanixApplication m_Application;
        RibbonGroup m_PipelineGroup;
        /// <summary>
        /// The text boxes are kept as fields so the shared handler can tell by reference which one
        /// raised the event.
        /// </summary>
        RibbonTextBox LineName;
        RibbonTextBox Temperature;
        RibbonTextBox Pressure;
        /// <summary>
        /// The labels are kept so TranslateAll can replace their text after the group is built.
        /// </summary>
        TextBlock m_LineNameLabel;
        TextBlock m_TemperatureLabel;
        TextBlock m_PressureLabel;

        /// <summary>
        /// These backing values flow one way, from the text boxes into the fields; after the build,
        /// setting a property does not change what a box shows.
        /// </summary>
        string m_CurrentLineName;
        float m_CurrentTemperature;
        float m_CurrentPression;

        public string CurrentLineName { get => m_CurrentLineName; set => m_CurrentLineName = value; }
        public float CurrentTemperature { get => m_CurrentTemperature; set => m_CurrentTemperature = value; }
        public float CurrentPression { get => m_CurrentPression; set => m_CurrentPression = value; }
        #region Method
		#pragma warning disable 1591

public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        public void SetModel(Model aModel)
        {
            m_Model = aModel;
        }

        /// <summary>
        /// Build the ribbon group with the line name, temperature and pressure fields
        /// </summary>
        /// <param name="aTab"></param>
        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            // When this check returns true the method exits before any control is created, so the
            // group and its fields stay null and TranslateAll would then throw on
            // m_PipelineGroup.
            if (ParamsDatabaseConfig.InvokeReponse(1588))
            {
                return;
            }

            // The group is added to aTab right after it is created.
            m_PipelineGroup = new RibbonGroup();
            // This is the initial header only; TranslateAll overwrites it with a translated string
            // from a different key.
            m_PipelineGroup.Header = ParamsDatabaseConfig.HiddenString(2264);
            aTab.Items.Add(m_PipelineGroup);

            // UriSource must be assigned between BeginInit and EndInit for the image to load; the
            // same pattern repeats for all three icons.
            BitmapImage lineNameIcon = new BitmapImage();
            lineNameIcon.BeginInit();
            lineNameIcon.UriSource = new Uri(ParamsDatabaseConfig.HiddenString(2268), UriKind.Relative);
            lineNameIcon.EndInit();

            BitmapImage temperatureIcon = new BitmapImage();
            temperatureIcon.BeginInit();
            temperatureIcon.UriSource = new Uri(ParamsDatabaseConfig.HiddenString(2272), UriKind.Relative);
            temperatureIcon.EndInit();

            BitmapImage pressureIcon = new BitmapImage();
            pressureIcon.BeginInit();
            pressureIcon.UriSource = new Uri(ParamsDatabaseConfig.HiddenString(2276), UriKind.Relative);
            pressureIcon.EndInit();

            // The grid is the group's single item and holds all three rows.
            Grid serviceLayout = new Grid();
            m_PipelineGroup.Items.Add(serviceLayout);

            //columns: icon, offset, label, value
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition());
            // Column 1 is a fixed 10-pixel gap between the icon and the label. The other columns
            // use the default star width and share the remaining space.
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new System.Windows.GridLength(10, System.Windows.GridUnitType.Pixel) });
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition());
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition());
            // One row per quantity: row 0 is the line name, row 1 the temperature, row 2 the
            // pressure.
            serviceLayout.RowDefinitions.Add(new RowDefinition());
            serviceLayout.RowDefinitions.Add(new RowDefinition());
            serviceLayout.RowDefinitions.Add(new RowDefinition());

            Image lineNameImage = new Image();
            // Icons are forced to 16x16 whatever the size of the source bitmap.
            lineNameImage.Width = 16;
            lineNameImage.Height = 16;
            lineNameImage.Source = lineNameIcon;
            Grid.SetRow(lineNameImage, 0);
            Grid.SetColumn(lineNameImage, 0);
            serviceLayout.Children.Add(lineNameImage);

            m_LineNameLabel = new TextBlock();
            m_LineNameLabel.Text = ParamsDatabaseConfig.HiddenString(2280);
            Grid.SetRow(m_LineNameLabel, 0);
            Grid.SetColumn(m_LineNameLabel, 2);
            serviceLayout.Children.Add(m_LineNameLabel);

            LineName = new RibbonTextBox();
            // The box starts from the property's current value; a null name shows as an empty box.
            LineName.Text = CurrentLineName;
            // All three boxes share this handler, which branches on the sender.
            LineName.TextChanged += TextBox_TextChanged;
            Grid.SetRow(LineName, 0);
            Grid.SetColumn(LineName, 3);
            serviceLayout.Children.Add(LineName);

            Image temperatureImage = new Image();
            temperatureImage.Width = 16;
            temperatureImage.Height = 16;
            temperatureImage.Source = temperatureIcon;
            Grid.SetRow(temperatureImage, 1);
            Grid.SetColumn(temperatureImage, 0);
            serviceLayout.Children.Add(temperatureImage);

            m_TemperatureLabel = new TextBlock();
            m_TemperatureLabel.Text = ParamsDatabaseConfig.HiddenString(2284);
            Grid.SetRow(m_TemperatureLabel, 1);
            Grid.SetColumn(m_TemperatureLabel, 2);
            serviceLayout.Children.Add(m_TemperatureLabel);

            Temperature = new RibbonTextBox();
            // Temperature and pressure use the same format string, so changing HiddenString(2288)
            // changes how both are shown.
            Temperature.Text = CurrentTemperature.ToString(ParamsDatabaseConfig.HiddenString(2288));
            Temperature.TextChanged += TextBox_TextChanged;
            Grid.SetRow(Temperature, 1);
            Grid.SetColumn(Temperature, 3);
            serviceLayout.Children.Add(Temperature);

            Image pressureImage = new Image();
            pressureImage.Width = 16;
            pressureImage.Height = 16;
            pressureImage.Source = pressureIcon;
            Grid.SetRow(pressureImage, 2);
            Grid.SetColumn(pressureImage, 0);
            serviceLayout.Children.Add(pressureImage);

            m_PressureLabel = new TextBlock();
            m_PressureLabel.Text = ParamsDatabaseConfig.HiddenString(2292);
            Grid.SetRow(m_PressureLabel, 2);
            Grid.SetColumn(m_PressureLabel, 2);
            serviceLayout.Children.Add(m_PressureLabel);

            Pressure = new RibbonTextBox();
            Pressure.Text = CurrentPression.ToString(ParamsDatabaseConfig.HiddenString(2288));
            Pressure.TextChanged += TextBox_TextChanged;
            Grid.SetRow(Pressure, 2);
            Grid.SetColumn(Pressure, 3);
            serviceLayout.Children.Add(Pressure);
        }

        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The line name is copied as typed, empty text included, unlike the numeric fields
            // below.
            if (sender == LineName)
            {
                CurrentLineName = LineName.Text;
            }
            else
            {
                if (sender == Temperature)
                {
                    // Empty text is skipped, so clearing the box keeps the last value. For
                    // example, "12.5" sets 12.5; if the text then becomes "12.5x", TryParse fails
                    // and the property stays 12.5. Parsing uses the current culture, so the
                    // decimal separator follows system settings.
                    if (Temperature.Text != "")
                    {
                        if (float.TryParse(Temperature.Text, out float temp))
                        {
                            CurrentTemperature = temp;
                        }
                    }
                }
                else
                {
                    // A sender matching none of the three boxes falls through and changes nothing.
                    if (sender == Pressure)
                    {
                        if (Pressure.Text != "")
                        {
                            if (float.TryParse(Pressure.Text, out float press))
                            {
                                CurrentPression = press;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Translate all command
        /// </summary>
        public void TranslateAll()
        {
            // Only the header and labels are retranslated; the text boxes keep their current
            // contents.
            m_PipelineGroup.Header = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2296));
            m_LineNameLabel.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2300));
            m_TemperatureLabel.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1644));
            m_PressureLabel.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(2304));
        }

		#pragma warning restore 1591

        #endregion
    }
}
