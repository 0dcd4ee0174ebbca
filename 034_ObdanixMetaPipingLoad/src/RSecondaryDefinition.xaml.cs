using Obdanix.SDK;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for RSecondaryDefinition.xaml
    /// </summary>
    public class RSecondaryDefinition : Window, System.Windows.Markup.IComponentConnector
    {
        public RSecondaryDefinition(IObdanixApplication aApplication, Model aModel, RSecCase aCase, ObdanixModule aModule)
        {
            InitializeComponent();
            _application = aApplication;
            _module = aModule;
            _viewModel = new RSecondaryDefinitionViewModel(this, aModel);
            _viewModel.SetRSecondary(aCase);
        }

        private IObdanixApplication _application;

        private RSecondaryDefinitionViewModel _viewModel;
        private ObdanixModule _module;

        internal TextBox txtCaseNumber;
        internal TextBox txtTitle;
        internal ComboBox cbEvent;
        internal ComboBox cbModal;
        internal ComboBox cbLevel;
        internal TextBlock textEquation;
        internal ComboBox cbEquations;
        internal ComboBox cbInterlevel;
        internal ComboBox cbInterspatial;
        internal CheckBox chkPrimary;
        internal TextBox txtXMult;
        internal TextBox txtYMult;
        internal TextBox txtZMult;
        internal TextBlock textFastener;
        internal CheckBox chkFastener;

        private bool _contentLoaded;

        private void PrepareConfig(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Save())
            {
                DialogResult = new bool?(true);
                Close();
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.RunInterpreter(736), System.UriKind.Relative));
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.txtCaseNumber = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 2:
                    this.txtTitle = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 3:
                    this.cbEvent = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 4:
                    this.cbModal = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 5:
                    this.cbLevel = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 6:
                    this.textEquation = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 7:
                    this.cbEquations = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 8:
                    this.cbInterlevel = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 9:
                    this.cbInterspatial = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 10:
                    this.chkPrimary = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 11:
                    this.txtXMult = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 12:
                    this.txtYMult = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 13:
                    this.txtZMult = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 14:
                    this.textFastener = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 15:
                    this.chkFastener = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 16:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PrepareConfig);
                    return;
            }

            _contentLoaded = true;
        }
    }
}
