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
    public class SplashScreenWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {

        internal System.Windows.Controls.ProgressBar progressBar;

        /// <summary>
        /// Whether the component content has been loaded.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreenWindow"/> class.
        /// </summary>
        public SplashScreenWindow()
        {
        }

        /// <summary>
        /// Gets or sets the Progress
        /// </summary>
        public double Progress
        {
            get
            {
                return default;
            }
            set
            {
            }
        }

        /// <summary>
        /// The InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
        }

        /// <summary>
        /// The Connect
        /// </summary>
        /// <param name="connectionId">The connectionId</param>
        /// <param name="target">The target</param>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
        }
    }
}
