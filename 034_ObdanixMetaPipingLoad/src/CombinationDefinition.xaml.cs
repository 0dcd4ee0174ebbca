using System;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Load.Workers;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for CombinationDefinition.xaml
    /// </summary>
    public class CombinationDefinition : Window, System.Windows.Markup.IComponentConnector
    {
        public CombinationDefinition(SDK.IObdanixApplication aApplication, Model aModel, LoadCase aCase, int aCombiCaseCount, SDK.ObdanixModule aModule)
        {
            InitializeComponent();
            config = aApplication;
            currentModule = aModule;
            _Parameter = new CombinationDefinitionViewModel(this, aModel, aCombiCaseCount);
            _Parameter.SetCombination(aCase);
        }

        private SDK.IObdanixApplication config;
        CombinationDefinitionViewModel _Parameter;
        public SDK.ObdanixModule currentModule;

        internal System.Windows.Controls.TextBox txtCaseNumber;
        internal System.Windows.Controls.TextBox txtTitle;
        internal System.Windows.Controls.ComboBox cbRefCases;
        internal System.Windows.Controls.ComboBox cbLevel;
        internal System.Windows.Controls.TextBlock textEquation;
        internal System.Windows.Controls.ComboBox cbEquations;
        internal System.Windows.Controls.ComboBox cbMethod;
        internal System.Windows.Controls.TextBlock lbAllowMult;
        internal System.Windows.Controls.TextBox txtAllowMult;
        internal System.Windows.Controls.TextBlock DynamicText;
        internal System.Windows.Controls.TextBox DynamicFlag;
        internal System.Windows.Controls.TextBlock CyclesText;
        internal System.Windows.Controls.TextBox CyclesNumber;
        internal System.Windows.Controls.TextBlock AnalysisText;
        internal System.Windows.Controls.TextBox AnalysisType;
        internal System.Windows.Controls.TextBlock textFastener;
        internal System.Windows.Controls.CheckBox chkFastener;
        internal System.Windows.Controls.TextBlock DurationText;
        internal System.Windows.Controls.TextBox DurationTextBox;
        internal System.Windows.Controls.ComboBox cbFilter;
        internal System.Windows.Controls.DataGrid dgCombiComponent;
        internal System.Windows.Controls.DataGrid dgLoadcase;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (_Parameter.Save())
            {
                DialogResult = true;
                Close();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void cbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            _Parameter.SetFilter(cbFilter.SelectedIndex);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void dgCombiComponent_AddingNewItem(object sender, System.Windows.Controls.AddingNewItemEventArgs e)
        {

            _Parameter.AddNewItem(e);
        }


        bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                System.Uri resourceLocater = new System.Uri(StateIdentifierWorker.RunInterpreter(4), System.UriKind.Relative);
                System.Windows.Application.LoadComponent(this, resourceLocater);
            }
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (StateIdentifierWorker.DefineInterpreter(4))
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
                        this.cbRefCases = ((System.Windows.Controls.ComboBox)(target));
                        return;

                    case 4:
                        this.cbLevel = ((System.Windows.Controls.ComboBox)(target));
                        return;

                    case 5:
                        this.textEquation = ((System.Windows.Controls.TextBlock)(target));
                        return;

                    case 6:
                        this.cbEquations = ((System.Windows.Controls.ComboBox)(target));
                        return;

                    case 7:
                        this.cbMethod = ((System.Windows.Controls.ComboBox)(target));
                        return;

                    case 8:
                        this.lbAllowMult = ((System.Windows.Controls.TextBlock)(target));
                        return;

                    case 9:
                        this.txtAllowMult = ((System.Windows.Controls.TextBox)(target));
                        return;

                    case 10:
                        this.DynamicText = ((System.Windows.Controls.TextBlock)(target));
                        return;

                    case 11:
                        this.DynamicFlag = ((System.Windows.Controls.TextBox)(target));
                        return;

                    case 12:
                        this.CyclesText = ((System.Windows.Controls.TextBlock)(target));
                        return;

                    case 13:
                        this.CyclesNumber = ((System.Windows.Controls.TextBox)(target));
                        return;

                    case 14:
                        this.AnalysisText = ((System.Windows.Controls.TextBlock)(target));
                        return;

                    case 15:
                        this.AnalysisType = ((System.Windows.Controls.TextBox)(target));
                        return;

                    case 16:
                        this.textFastener = ((System.Windows.Controls.TextBlock)(target));
                        return;

                    case 17:
                        this.chkFastener = ((System.Windows.Controls.CheckBox)(target));
                        return;

                    case 18:
                        this.DurationText = ((System.Windows.Controls.TextBlock)(target));
                        return;

                    case 19:
                        this.DurationTextBox = ((System.Windows.Controls.TextBox)(target));
                        return;

                    case 20:
                        this.cbFilter = ((System.Windows.Controls.ComboBox)(target));

                        this.cbFilter.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cbFilter_SelectionChanged);

                        return;

                    case 21:
                        this.dgCombiComponent = ((System.Windows.Controls.DataGrid)(target));

                        this.dgCombiComponent.AddingNewItem += new EventHandler<System.Windows.Controls.AddingNewItemEventArgs>(this.dgCombiComponent_AddingNewItem);

                        return;

                    case 23:
                        ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.SaveButton_Click);
                        return;

                    case 22:
                        this.dgLoadcase = ((System.Windows.Controls.DataGrid)(target));
                        return;

                    default:
                        this._contentLoaded = true;
                        break;
                }
            }
        }
    }
}
