using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Lógica de interacción para InsertionPage.xaml
    /// </summary>
    public partial class InsertionPage : Page
    {

        private IObdanixApplication mApplication;

        private DrawController mDrawController;

        private bool mActive;

        private Action<InsertMode> mOnTerminate;

        private devDept.Geometry.Point3D mOrigin;

        private Vector3D mChange;

        private int mSelectedMode;

        private double mElementLength;

        private Node mNode;

        System.Collections.Generic.List<string> mInsertList;

        /// General Event


        /// <summary>
        /// Constructor Insertion Page
        /// </summary>
        public InsertionPage(Action<InsertMode> AOnTerminate)
        {
            // 2.- Recibe en el constructor un puntero a la función a ejecutar cuando el botón inserción sea seleccionado.
            this.InitializeComponent();

            // 3.- El manejador para la insercion de codos se guarda sin activar la inserción.
            this.mActive = false;
            this.mOnTerminate = AOnTerminate;

            // Preparacion Volatil de mInsertionList para traducciones.
            this.mElementLength = 0.0;
            // Five placeholder slots are kept so TranslateAll can assign by index; their order
            // matches the combo options and the InsertMode values.
            this.mInsertList = new System.Collections.Generic.List<string>();
            this.mInsertList.Add("");
            this.mInsertList.Add("");
            this.mInsertList.Add("");
            this.mInsertList.Add("");
            this.mInsertList.Add("");

        }

        /// <summary>
        /// Funcion con el puntero de acceso al IObdanixApplication
        /// </summary>
        /// <param name="application">Referencia al puntero de acceso al IObdanixApplication para las traducciones</param>
        public void SetApplication(IObdanixApplication application)
        {
            // 1.-  Obtiene una referencia al servicio de localización para las multiples localizaciones posibles
            this.mApplication = application;
        }

        /// <summary>
        /// Función de activar  o desactivar la página.
        /// </summary>
        /// <param name="aActive">True Activar, False desactivar</param>
        public void SetActive(bool aActive)
        {
            this.mActive = aActive;
        }

        /// <summary>
        /// Función para utilizar el DrawController para cambios gráficos
        /// </summary>
        /// <param name="aDrawController">DrawController de las aplicaciones</param>
        public void SetDrawController(DrawController aDrawController)
        {
            this.mDrawController = aDrawController;
        }

        /// <summary>
        /// Activación de páginas
        /// </summary>
        /// <param name="aNode">Nodo seleccionado</param>
        /// <param name="aElementLength">Longitud del elemento seleccionado a modificar</param>
        public void InitializePage(Node aNode, double aElementLength)
        {
            // Muestra en pantalla las lineas guia y cambio de dirección
            this.mOrigin = new devDept.Geometry.Point3D(aNode.Coor.X, aNode.Coor.Y, aNode.Coor.Z);
            // mChange is filled through ref and later used as the arrow offset from the node, so
            // it must be computed before the scene is invalidated and DrawOverlay runs.
            ModelHelper.CalculateDirection(aNode, ref this.mChange, null);
            this.mDrawController.InvalidateScene(false);

            // An unchanged length on the same node skips rebuilding the combo, so the list and current
            // selection are kept; the arrow origin and direction above are still refreshed.
            if (this.mElementLength == aElementLength && this.mNode == aNode)
            {
                return;
            }

            // Guarda la longitud del elemento
            this.mElementLength = aElementLength;
            this.mNode = aNode;
            this.Combo.Items.Clear();

            // Zero, negative or NaN lengths leave the combo empty, so no item is selected and
            // mSelectedMode stays at its previous value.
            if (!(this.mElementLength > 0.0))
            {
                return;
            }

            this.Combo.Items.Add(this.mInsertList[0]);
            this.Combo.Items.Add(this.mInsertList[1]);

            // The side-dependent options are only offered on nodes joining exactly two elements;
            // any other count gets just the first two options.
            if (aNode.Elements.Count == 2)
            {
                if (aNode.Elements[1] != null)
                {
                    Vector3D delta = aNode.Elements[1].DL;

                    // The 1.0e-3 margin requires the segment to be strictly longer than the
                    // inserted element, e.g. length 0.5 needs a segment longer than 0.501.
                    if (delta.Length > aElementLength + 1.0e-3)
                    {
                        this.Combo.Items.Add(this.mInsertList[2]);
                    }
                }

                if (aNode.Elements[0] != null)
                {
                    Vector3D delta = aNode.Elements[0].DL;

                    if (delta.Length > aElementLength + 1.0e-3)
                    {
                        this.Combo.Items.Add(this.mInsertList[3]);
                    }
                }

                // The centred option needs room for half the element on each side, e.g. length 0.5
                // needs both segments longer than 0.251.
                if (aNode.Elements[0] != null && aNode.Elements[1] != null)
                {
                    Obdanix.MetaPiping.Core.Element Primero = aNode.Elements[0];
                    Vector3D delta = aNode.Elements[1].DL;

                    if (delta.Length > aElementLength / 2.0 + 1.0e-3)
                    {
                        delta = Primero.DL;

                        if (delta.Length > aElementLength / 2.0 + 1.0e-3)
                        {
                            this.Combo.Items.Add(this.mInsertList[4]);
                        }
                    }
                }
            }

            // Selecciona la Opción Añadir Codo o cambio de dirección
            this.Combo.SelectedIndex = 0;
        }

        /// <summary>
        /// Función para finalizar la página
        /// </summary>
        public void FinalizePage()
        {
            // En caso de que al salir de la página esté en modo activo de cambio de dirección con click se cancela desactivando el modo.
            if (this.mActive)
            {
                // Turning the page inactive stops DrawOverlay from drawing the arrow.
                this.SetActive(false);
            }
        }


        /// <summary>
        /// Método de control del Draw Controller de la Aplicación
        /// </summary>
        /// <param name="aScene">Escena de la aplicación</param>
        public void DrawOverlay(object aScene)
        {
            if (this.mActive)
            {
                // The arrow runs from origin plus mChange back to the origin, so it points at the
                // node.
                this.mDrawController.DrawArrowOverlay(this.mOrigin.X + this.mChange.X, this.mOrigin.Y + this.mChange.Y, this.mOrigin.Z + this.mChange.Z, this.mOrigin.X, this.mOrigin.Y, this.mOrigin.Z, System.Drawing.Color.Blue, 1.0f, 0.25d);
            }
        }

        /// Event Handler

        /// <summary>
        /// Evento que controla la selección de comboBox
        /// </summary>
        /// <param name="sender">Evento que activa la función</param>
        /// <param name="e">Evento para manejar lo seleccionado por el usuario en el comboBox</param>
        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The mode is the text's position in mInsertList, not the combo index, because items 2
            // and 3 can be skipped. If two translations were equal, IndexOf would return the first
            // match, and with no selection it yields -1.
            this.mSelectedMode = this.mInsertList.IndexOf((string)this.Combo.SelectedItem);
        }

        /// <summary>
        /// Función para traducir los textos
        /// </summary>
        public void TranslateAll()
        {
            // InitializePage copies these strings into the combo, so this must run first, and
            // mApplication must already be set, otherwise the call throws.
            this.mInsertList[0] = this.mApplication.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(24));
            this.mInsertList[1] = this.mApplication.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(28));
            this.mInsertList[2] = this.mApplication.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(32));
            this.mInsertList[3] = this.mApplication.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(36));
            this.mInsertList[4] = this.mApplication.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(40));

            // Actualiza los textos de la interface
            this.Insert.Content = this.mApplication.GetTranslated(Conception.Configurations.ParamsDatabaseConfig.HiddenString(44));
        }

        private void Button_Insert_Click(object sender, RoutedEventArgs e)
        {
            // Evalua si el Manejador de inserción existe antes de método utilizar el manejador
            if (this.mOnTerminate != null)
            {
                // The int is cast to InsertMode without range checks, so -1 reaches the handler
                // unchanged.
                this.mOnTerminate((InsertMode)this.mSelectedMode);
            }
        }

    }
}
