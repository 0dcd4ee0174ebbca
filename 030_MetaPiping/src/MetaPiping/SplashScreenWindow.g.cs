using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;


namespace MetaPiping
{
    /// <summary>
    /// SplashScreenWindow
    /// </summary>
    public partial class SplashScreenWindow : System.Windows.Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreenWindow"/> class.
        /// </summary>
        public SplashScreenWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the Progress
        /// </summary>
        public double Progress
        {
            get
            {
                return progressBar.Value;
            }
            set
            {
                progressBar.Value = value;
            }
        }
    }
}
