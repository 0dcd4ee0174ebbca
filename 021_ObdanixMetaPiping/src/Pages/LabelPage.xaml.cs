using System.Windows.Controls;


namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Lógica de interacción para LabelPage.xaml
    /// </summary>
    public partial class LabelPage : Page
    {

        public LabelPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Función para traducir los textos
        /// </summary>
        public void TranslateAll()
        {
        }

        /// <summary>
        /// Función para activar las páginas del control de librerias
        /// </summary>
        public void InitializePage()
        {
            // Inicializa el label vacio
            this.SetLabel("");
        }

        /// <summary>
        /// Función para finalizar la página
        /// </summary>
        public void FinalizePage()
        {
            // Clearing on exit means a later GetLabel returns an empty string until the user types
            // again.
            this.SetLabel("");
        }

        /// <summary>
        /// Función que entrega el valor del label
        /// </summary>
        public string GetLabel()
        {
            // This returns the raw text with no trimming, so whitespace-only labels are passed
            // through.
            return this.LabelTextBox.Text;
        }

        /// <summary>
        /// Función para configurar el valor del label
        /// </summary>
        public void SetLabel(string aValue)
        {
            {
                // Setting Text to null would make the box show empty and GetLabel return an empty
                // string.
                this.LabelTextBox.Text = aValue;
            }
        }

    }
}
