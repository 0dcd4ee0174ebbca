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
        Model m_ClientDecorator;
        IObdanixApplication m_FacadeDecorator;
        RibbonGroup m_ServiceDecorator;
        RibbonTextBox _ConsumerDecorator;
        RibbonTextBox Temperature;
        RibbonTextBox merchantDecorator;
        TextBlock m_TokenDecorator;
        TextBlock m_UtilsDecorator;
        TextBlock issuerDecorator;

        string m_ConnectionDecorator;
        float importerDecorator;
        float m_IteratorDecorator;

        public string CurrentLineName { get => m_ConnectionDecorator; set => m_ConnectionDecorator = value; }
        public float CurrentTemperature { get => importerDecorator; set => importerDecorator = value; }
        public float CurrentPression { get => m_IteratorDecorator; set => m_IteratorDecorator = value; }
        #region Method
		#pragma warning disable 1591

/// <summary>
/// Must be called before TranslateAll, which uses this application for translation.
/// </summary>
public void SetApplication(IObdanixApplication application)
        {
            m_FacadeDecorator = application;
        }

        public void SetModel(Model aModel)
        {
            m_ClientDecorator = aModel;
        }

        /// <summary>
        /// Build the ribbon group with the line name, temperature and pressure fields
        /// </summary>
        /// <param name="aTab"></param>
        public void AddControlsToRibbonTab(RibbonTab aTab)
        {
            // When this check returns true the method exits before any control is created, so the
            // group and its fields stay null and TranslateAll would then throw on
            // m_ServiceDecorator.
            if (ParamsDatabaseConfig.InvokeReponse(1588))
            {
                return;
            }

            // The group is added to aTab right after it is created.
            m_ServiceDecorator = new RibbonGroup();
            m_ServiceDecorator.Header = ParamsDatabaseConfig.DeleteReponse(2264);
            aTab.Items.Add(m_ServiceDecorator);

            BitmapImage _ConsumerStub = new BitmapImage();
            _ConsumerStub.BeginInit();
            _ConsumerStub.UriSource = new Uri(ParamsDatabaseConfig.DeleteReponse(2268), UriKind.Relative);
            _ConsumerStub.EndInit();

            BitmapImage merchantStub = new BitmapImage();
            merchantStub.BeginInit();
            merchantStub.UriSource = new Uri(ParamsDatabaseConfig.DeleteReponse(2272), UriKind.Relative);
            merchantStub.EndInit();

            BitmapImage builder = new BitmapImage();
            builder.BeginInit();
            builder.UriSource = new Uri(ParamsDatabaseConfig.DeleteReponse(2276), UriKind.Relative);
            builder.EndInit();

            Grid serviceLayout = new Grid();
            m_ServiceDecorator.Items.Add(serviceLayout);

            //columns: icon, offset, label, value
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition());
            // The fixed 10-pixel second column only spaces the icons from the labels; content sits
            // in columns 0, 2 and 3.
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new System.Windows.GridLength(10, System.Windows.GridUnitType.Pixel) });
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition());
            serviceLayout.ColumnDefinitions.Add(new ColumnDefinition());
            serviceLayout.RowDefinitions.Add(new RowDefinition());
            serviceLayout.RowDefinitions.Add(new RowDefinition());
            serviceLayout.RowDefinitions.Add(new RowDefinition());

            Image materialViewer = new Image();
            materialViewer.Width = 16;
            materialViewer.Height = 16;
            materialViewer.Source = _ConsumerStub;
            Grid.SetRow(materialViewer, 0);
            Grid.SetColumn(materialViewer, 0);
            serviceLayout.Children.Add(materialViewer);

            m_TokenDecorator = new TextBlock();
            m_TokenDecorator.Text = ParamsDatabaseConfig.DeleteReponse(2280);
            Grid.SetRow(m_TokenDecorator, 0);
            Grid.SetColumn(m_TokenDecorator, 2);
            serviceLayout.Children.Add(m_TokenDecorator);

            _ConsumerDecorator = new RibbonTextBox();
            // Initial text comes from the stored values, so a rebuilt panel shows what was typed
            // before; an unset line name gives an empty box.
            _ConsumerDecorator.Text = CurrentLineName;
            // Subscribing after the initial text is set avoids a change event for that assignment.
            _ConsumerDecorator.TextChanged += RegisterReponse;
            Grid.SetRow(_ConsumerDecorator, 0);
            Grid.SetColumn(_ConsumerDecorator, 3);
            serviceLayout.Children.Add(_ConsumerDecorator);

            Image pipelineViewer = new Image();
            pipelineViewer.Width = 16;
            pipelineViewer.Height = 16;
            pipelineViewer.Source = merchantStub;
            Grid.SetRow(pipelineViewer, 1);
            Grid.SetColumn(pipelineViewer, 0);
            serviceLayout.Children.Add(pipelineViewer);

            m_UtilsDecorator = new TextBlock();
            m_UtilsDecorator.Text = ParamsDatabaseConfig.DeleteReponse(2284);
            Grid.SetRow(m_UtilsDecorator, 1);
            Grid.SetColumn(m_UtilsDecorator, 2);
            serviceLayout.Children.Add(m_UtilsDecorator);

            Temperature = new RibbonTextBox();
            // The same format string is used for temperature and pressure, so both fields show
            // values alike.
            Temperature.Text = CurrentTemperature.ToString(ParamsDatabaseConfig.DeleteReponse(2288));
            Temperature.TextChanged += RegisterReponse;
            Grid.SetRow(Temperature, 1);
            Grid.SetColumn(Temperature, 3);
            serviceLayout.Children.Add(Temperature);

            Image builderViewer = new Image();
            builderViewer.Width = 16;
            builderViewer.Height = 16;
            builderViewer.Source = builder;
            Grid.SetRow(builderViewer, 2);
            Grid.SetColumn(builderViewer, 0);
            serviceLayout.Children.Add(builderViewer);

            issuerDecorator = new TextBlock();
            issuerDecorator.Text = ParamsDatabaseConfig.DeleteReponse(2292);
            Grid.SetRow(issuerDecorator, 2);
            Grid.SetColumn(issuerDecorator, 2);
            serviceLayout.Children.Add(issuerDecorator);

            merchantDecorator = new RibbonTextBox();
            merchantDecorator.Text = CurrentPression.ToString(ParamsDatabaseConfig.DeleteReponse(2288));
            merchantDecorator.TextChanged += RegisterReponse;
            Grid.SetRow(merchantDecorator, 2);
            Grid.SetColumn(merchantDecorator, 3);
            serviceLayout.Children.Add(merchantDecorator);
        }

        /// <summary>
        /// One handler serves all three text boxes and tells them apart by comparing the sender
        /// with the stored references, so those fields must hold the same instances that were
        /// subscribed.
        /// </summary>
        void RegisterReponse(object e, TextChangedEventArgs q)
        {
            if (e == _ConsumerDecorator)
            {
                // The line name is copied as typed, including an empty string.
                CurrentLineName = _ConsumerDecorator.Text;
            }
            else
            {
                if (e == Temperature)
                {
                    // An empty box keeps the last accepted temperature instead of resetting it to
                    // zero.
                    if (Temperature.Text != "")
                    {
                        // Text that does not parse, such as a half-typed value, leaves
                        // CurrentTemperature unchanged; parsing uses the current culture.
                        if (float.TryParse(Temperature.Text, out float temp))
                        {
                            CurrentTemperature = temp;
                        }
                    }
                }
                else
                {
                    if (e == merchantDecorator)
                    {
                        if (merchantDecorator.Text != "")
                        {
                            // As with temperature, an invalid or partial entry keeps the previous
                            // pressure.
                            if (float.TryParse(merchantDecorator.Text, out float press))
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
            // Requires AddControlsToRibbonTab to have created the controls and SetApplication to
            // have been called; otherwise these references are null.
            m_ServiceDecorator.Header = m_FacadeDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2296));
            m_TokenDecorator.Text = m_FacadeDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2300));
            m_UtilsDecorator.Text = m_FacadeDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(1644));
            issuerDecorator.Text = m_FacadeDecorator.GetTranslated(ParamsDatabaseConfig.DeleteReponse(2304));
        }

		#pragma warning restore 1591

        #endregion
    }
}
