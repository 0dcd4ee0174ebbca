using System;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for RPrimaryDefinition.xaml
    /// </summary>
    public class RPrimaryDefinition : Window, System.Windows.Markup.IComponentConnector
    {
        public RPrimaryDefinition(SDK.IObdanixApplication aApplication, Model aModel, RPrimCase aCase, SDK.ObdanixModule aModule)
        {
            InitializeComponent();
            _application = aApplication;
            _module = aModule;
            _viewModel = new RPrimaryDefinitionViewModel(this, aModel);
            _viewModel.SetRPrimary(aCase);
        }

        private SDK.IObdanixApplication _application;

        private RPrimaryDefinitionViewModel _viewModel;
        private SDK.ObdanixModule _module;

        internal TextBox txtCaseNumber;
        internal TextBox txtTitle;
        internal ComboBox cbEvent;
        internal ComboBox cbModal;
        internal ComboBox cbLevel;
        internal TextBlock textEquation;
        internal ComboBox cbEquations;
        internal ComboBox cbIntermodal;
        internal ComboBox cbInterlevel;
        internal ComboBox cbInterspatial;
        internal ComboBox cbOrder;
        internal ComboBox cbRigid;
        internal TextBox txtXMult;
        internal TextBox txtYMult;
        internal TextBox txtZMult;
        internal TextBlock textFastener;
        internal CheckBox chkFastener;

        private bool _contentLoaded;

        private void ComputeConfig(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Save())
            {
                this.DialogResult = new bool?(true);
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
            System.Windows.Application.LoadComponent(this, new System.Uri(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.RunInterpreter(720), System.UriKind.Relative));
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
                    this.cbIntermodal = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 9:
                    this.cbInterlevel = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 10:
                    this.cbInterspatial = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 11:
                    this.cbOrder = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 12:
                    this.cbRigid = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 13:
                    this.txtXMult = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 14:
                    this.txtYMult = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 15:
                    this.txtZMult = ((System.Windows.Controls.TextBox)(target));
                    return;
                case 16:
                    this.textFastener = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 17:
                    this.chkFastener = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 18:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ComputeConfig);
                    return;
            }

            _contentLoaded = true;
        }
    }
}
