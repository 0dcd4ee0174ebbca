namespace Obdanix.MetaPiping.Layers
{
    using Obdanix.MetaPiping.Core;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The layer editor of the side tab: lists the model's layers, adds, renames and deletes them,
    /// shows or hides them, and makes the selected one current.
    /// </summary>
    public partial class LayerEditorPage : Page
    {
        private LayerViewModel m_ViewModel;

        public LayerEditorPage(LayerViewModel aViewModel)
        {
            InitializeComponent();
            m_ViewModel = aViewModel;
        }

        public void TranslateAll()
        {
            if (m_ViewModel.Application == null)
                return;
            AddButton.Content = m_ViewModel.Application.GetTranslated("Add");
            RenameButton.Content = m_ViewModel.Application.GetTranslated("Rename");
            DeleteButton.Content = m_ViewModel.Application.GetTranslated("Delete");
        }

        public void SetDesignModel(Model aModel)
        {
            RefreshLayers();
        }

        public void SelectionChanged()
        {
            RefreshLayers();
        }

        public void RefreshLayers()
        {
            LayerList.ItemsSource = null;
            if (m_ViewModel.model == null)
                return;
            LayerList.ItemsSource = m_ViewModel.model.Layers;
            LayerList.SelectedItem = m_ViewModel.layerController.CurrentLayer;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ViewModel.model == null || LayerName.Text.Length == 0)
                return;
            m_ViewModel.AddLayer(LayerName.Text);
            RefreshLayers();
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            if (LayerList.SelectedItem is Layer layer && LayerName.Text.Length != 0)
            {
                m_ViewModel.RenameLayer(layer, LayerName.Text);
                RefreshLayers();
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (LayerList.SelectedItem is Layer layer)
            {
                m_ViewModel.RemoveLayer(layer);
                RefreshLayers();
            }
        }

        private void Visible_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            m_ViewModel.SetLayerVisibility((Layer)checkBox.DataContext, checkBox.IsChecked == true);
        }

        private void LayerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LayerList.SelectedItem is Layer layer)
            {
                m_ViewModel.SetCurrentLayer(layer.Name);
                LayerName.Text = layer.Name;
            }
        }
    }
}
