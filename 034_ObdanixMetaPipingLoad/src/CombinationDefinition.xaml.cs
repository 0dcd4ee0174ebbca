using System;
using Obdanix.MetaPiping.Core;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Load.Workers;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Interaction logic for CombinationDefinition.xaml
    /// </summary>
    public partial class CombinationDefinition : Window
    {
        public CombinationDefinition(SDK.IObdanixApplication aApplication, Model aModel, LoadCase aCase, int aCombiCaseCount, SDK.ObdanixModule aModule)
        {
            InitializeComponent();
            application = aApplication;
            currentModule = aModule;
            _Parameter = new CombinationDefinitionViewModel(this, aModel, aCombiCaseCount);
            _Parameter.SetCombination(aCase);
        }

        private SDK.IObdanixApplication application;
        CombinationDefinitionViewModel _Parameter;
        public SDK.ObdanixModule currentModule;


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
    }
}
