/*
 * Lets the user view, create, modify or remove a local coordinate system for a single selected
 * node, defined by an X and a Z direction typed into six text boxes, and shows the local axes of a
 * selected matrix element. The host passes in the application, selection and draw controllers
 * through the setters, then calls InitializePage. That call marks the page active and loads values
 * from the current selection, and FinalizePage makes the page ignore later selection events. Each
 * edit recomputes a third direction kept in _XDir, and DrawOverlay draws the three axes at the
 * origin point cop. Create, Modify and Remove hand command objects to the command controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using Obdanix.SDK;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Conception.Configurations;
using System.Runtime.CompilerServices;
namespace Obdanix.MetaPiping.Pages
{
    public partial class LocalXZPage : System.Windows.Controls.Page
    {

        public LocalXZPage(CommandController aCommandController)
        {
            InitializeComponent();
            // Only the command controller is supplied here; the other controllers come through the
            // setters and stay null until those are called.
            m_commandcontroller = aCommandController;
        }
        IObdanixApplication m_application;
        CommandController m_commandcontroller;
        DrawController m_drawcontroller;
        SelectionController m_selectioncontroller;

        /// <summary>
        /// m_node is set only when exactly one Node is selected, and Create uses it. m_dlcs is the
        /// existing system found for that node, or null, and Modify and Remove use it.
        /// </summary>
        Node m_node;
        DLCS m_dlcs;

        /// <summary>
        /// Origin of the drawn axes: either a node's coordinate or the midpoint of a matrix
        /// element's two end nodes.
        /// </summary>
        private devDept.Geometry.Point3D cop = new devDept.Geometry.Point3D();
        /// <summary>
        /// Unit vector X × -Z, passed to the overlay as the middle axis and recomputed whenever the
        /// directions change.
        /// </summary>
        private Vector3D _XDir;

        /// <summary>
        /// Tells DrawOverlay whether cop holds a point for the current selection.
        /// </summary>
        private bool bHasOrigin;
        private bool isActive;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            m_application = application;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_selectioncontroller = aSelectionController;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDrawController(DrawController aDrawController)
        {
            m_drawcontroller = aDrawController;
        }


        /// <summary>
        /// This method is used to translate the text for buttons.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
            // Requires SetApplication first, because m_application is used without a null check.
            Update.Content = m_application.GetTranslated("@SDK_BUTTON_OK");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetValues(double aXx, double aXy, double aXz, double aZx, double aZy, double aZz)
        { 
             // Values are written with the current culture, which matches the culture
             // double.TryParse uses in GetValues.
             Xx.Text = aXx.ToString();
             Xy.Text = aXy.ToString();
             Xz.Text = aXz.ToString();
            Zx.Text = aZx.ToString();
            Zy.Text = aZy.ToString();
            Zz.Text = aZz.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetValues(out double aXx, out double aXy, out double aXz, out double aZx, out double aZy, out double aZz)
        {

            // Text that does not parse gives 0 for that component, so an empty box counts as 0.
            // For example, X boxes reading "abc", "0", "0" give the zero vector.
            if (!double.TryParse(Xx.Text, out aXx)) aXx = 0;
            if (!double.TryParse(Xy.Text, out aXy)) aXy = 0;
            if (!double.TryParse(Xz.Text, out aXz)) aXz = 0;
            if (!double.TryParse(Zx.Text, out aZx)) aZx = 0;
            if (!double.TryParse(Zy.Text, out aZy)) aZy = 0;
            if (!double.TryParse(Zz.Text, out aZz)) aZz = 0;

        }

        /// <summary>
        /// This function initializes Page
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializePage()
        {
            // Only the selection controller is checked, but SelectionChanged also uses
            // m_drawcontroller without a check, so SetDrawController must be called first.
            if (m_selectioncontroller == null)
                return;

            // isActive must be set before SelectionChanged, which returns early while the page is
            // inactive.
            isActive = true;
            SelectionChanged();

            // ShowOnDisabled lets the unit tooltip appear even on a disabled box. All six boxes
            // get the dimensionless label because they hold direction components.
            Xx.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Xx.ToolTip = m_selectioncontroller.model.Units.GetUnitLabel(UNIT.Dimensionless);

            Xy.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Xy.ToolTip = m_selectioncontroller.model.Units.GetUnitLabel(UNIT.Dimensionless);

            Xz.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Xz.ToolTip = m_selectioncontroller.model.Units.GetUnitLabel(UNIT.Dimensionless);

            Zx.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Zx.ToolTip = m_selectioncontroller.model.Units.GetUnitLabel(UNIT.Dimensionless);

            Zy.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Zy.ToolTip = m_selectioncontroller.model.Units.GetUnitLabel(UNIT.Dimensionless);

            Zz.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Zz.ToolTip = m_selectioncontroller.model.Units.GetUnitLabel(UNIT.Dimensionless);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinalizePage()
        {
            isActive = false;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            // The page ignores selection events until InitializePage sets isActive, and again after
            // FinalizePage clears it.
            if (m_selectioncontroller == null || !isActive)
                return;

            // Clearing both fields first means that zero or several selected items, or an item
            // that is neither a node nor a matrix, leave no target for Create, Modify or Remove.
            m_node = null;
            m_dlcs = null;

            // These defaults give X=(1,0,0) and Z=(0,0,1). _XDir matches what ComputeXDir would
            // compute for them.
            SetValues(1, 0, 0,
                          0, 0, 1);
            _XDir = new Vector3D(0, 1, 0);
            bHasOrigin = false;

            // Create is the default button; the page switches to Modify and Remove only when the
            // selected node already has a system.
            Create.Visibility = Visibility.Visible;
            Modify.Visibility = Visibility.Hidden;
            Remove.Visibility = Visibility.Hidden;

            if(m_selectioncontroller.selectedList.Count==1)
            {
                if (m_selectioncontroller.selectedList[0] is Node)
                {

                        m_node = m_selectioncontroller.selectedList[0] as Node;

                    bHasOrigin = true;

                        cop.X = m_node.Coor.X;
                        cop.Y = m_node.Coor.Y;
                        cop.Z = m_node.Coor.Z;

                    m_dlcs = ModelHelper.FindDLCSWithNode(m_selectioncontroller.model, m_node);

                    if (m_dlcs != null)
                    {
                        SetValues(m_dlcs.X.X, m_dlcs.X.Y, m_dlcs.X.Z, m_dlcs.Z.X, m_dlcs.Z.Y, m_dlcs.Z.Z);

                        ComputeXDir(m_dlcs.X, m_dlcs.Z);

                        Create.Visibility = Visibility.Hidden;
                        Modify.Visibility = Visibility.Visible;
                        Remove.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // A matrix element is only displayed. m_node stays null, so Create returns at
                    // once, and m_dlcs stays null, so Modify and Remove do nothing.
                    Matrix matrix = m_selectioncontroller.selectedList[0] as Matrix;

                    if (matrix != null)
                    {
                        bHasOrigin = true;

                        // Midpoint of the two end nodes; for example, ends at (0,0,0) and (2,4,6)
                        // give (1,2,3).
                        cop.X = (((Element)matrix).Node1.Coor.X + ((Element)matrix).Node2.Coor.X) / 2.0;
                        cop.Y = (((Element)matrix).Node1.Coor.Y + ((Element)matrix).Node2.Coor.Y) / 2.0;
                        cop.Z = (((Element)matrix).Node1.Coor.Z + ((Element)matrix).Node2.Coor.Z) / 2.0;

                        SetValues(((Element)matrix).XDir.X, ((Element)matrix).XDir.Y, ((Element)matrix).XDir.Z, matrix.ZDir.X, matrix.ZDir.Y, matrix.ZDir.Z);

                        ComputeXDir(((Element)matrix).XDir, matrix.ZDir);
                    }
                }
            }

            // Redraws the scene so that DrawOverlay picks up the new origin and values.
            m_drawcontroller.InvalidateScene(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {

            /// Dibujamos un eje y sentido con respecto al punto
            if (m_drawcontroller != null)
            {
                if (isActive && bHasOrigin)
                {

                    // The boxes are read as typed, without normalizing, so the drawn X and Z keep
                    // the entered lengths; only the middle axis has unit length.
                    GetValues(out double xx, out double xy, out double xz, out double zx, out double zy, out double zz);

                    m_drawcontroller.DrawAxisFromPoint(cop.X, cop.Y, cop.Z, xx, xy, xz, _XDir.X, _XDir.Y, _XDir.Z, zx, zy, zz);

                }
            }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComputeXDir(Vector3D _X, Vector3D _Z)
        {

            // X × -Z equals Z × X, which is the Y axis of a right-handed X, Y, Z frame.
            _XDir = Vector3D.CrossProduct(_X, -_Z);
            _XDir.Normalize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update_Click(object sender, RoutedEventArgs e)
        {

            GetValues(out double xx,  out double xy,  out double xz,
                      out double zx,  out double zy,  out double zz);

            Vector3D _X = new Vector3D(xx, xy, xz);

            Vector3D _Z = new Vector3D(zx, zy, zz);

            // Normalizing first makes the result of Update independent of the lengths entered.
            _X.Normalize();
            _Z.Normalize();

            ComputeXDir(_X, _Z);

            // Rebuilding Z as X × Y makes it exactly perpendicular to X while X stays fixed. For
            // example, X=(1,0,0) and Z=(1,0,1) give Y=(0,1,0), and Z becomes (0,0,1).
            _Z = Vector3D.CrossProduct(_X, _XDir);
            _Z.Normalize();
            
            SetValues(_X.X, _X.Y, _X.Z, _Z.X, _Z.Y, _Z.Z);

            m_drawcontroller.InvalidateScene(false);

            // After Update the written pair is perpendicular, so it passes IsPerpendicular in
            // Create and Modify.
            Create.IsEnabled = true;
            Modify.IsEnabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            // Create applies only when a single node is selected.
            if (m_node == null)
                return;

            if (IsPerpendicular())
            {
                GetValues(out double xx, out double xy, out double xz, out double zx, out double zy, out double zz);

                Vector3D _X = new Vector3D(xx, xy, xz);

                Vector3D _Z = new Vector3D(zx, zy, zz);

                // The box values go to the command as typed; they are not normalized here.
                AddLocalCoordinateSystemCommand invokesystem = new AddLocalCoordinateSystemCommand(m_selectioncontroller.model, m_node, _X, _Z);

                m_commandcontroller.AddCommand(invokesystem);

                // Re-reading the selection means that, if the node now has a system, the buttons
                // switch to Modify and Remove.
                SelectionChanged();
            }
            else
            {
                // Input that is not perpendicular is rejected with a message, and no command is
                // issued.
                System.Windows.MessageBox.Show(ParamsDatabaseConfig.HiddenString(68));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Modify_Click(object sender, RoutedEventArgs e)
        {

            if (m_dlcs != null)
            {
                if (IsPerpendicular())
                {
                    GetValues(out double xx,  out double xy,  out double xz,
                              out double zx,  out double zy,  out double zz);

                    Vector3D _X = new Vector3D(xx, xy, xz);

                    Vector3D _Z = new Vector3D(zx, zy, zz);
          
                    ModifyLocalCoordinateSystemCommand modifysistem = new ModifyLocalCoordinateSystemCommand(m_selectioncontroller.model, m_dlcs, _X, _Z);

                    m_commandcontroller.AddCommand(modifysistem);

                    // After a modify, the selection is cleared and plugins are notified, instead
                    // of this page being refreshed directly as Create and Remove do.
                    m_selectioncontroller.UnselectList();

                    m_selectioncontroller.NotifyAllPluginsFromSelectionChanged();
                }
                else
                {
                    System.Windows.MessageBox.Show(ParamsDatabaseConfig.HiddenString(68));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Remove_Click(object sender, RoutedEventArgs e)
        {

            if (m_dlcs != null)
            {

                // Removal needs no perpendicularity check, because only the existing system is
                // passed.
                RemoveLocalCoordinateSystemCommand removesystem = new RemoveLocalCoordinateSystemCommand(m_selectioncontroller.model, m_dlcs);

                m_commandcontroller.AddCommand(removesystem);

                SelectionChanged();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Value_SelectionChanged(object sender, RoutedEventArgs e)
        {

            // The boxes are only read here and are not rewritten. _XDir is recomputed from
            // normalized copies so that the overlay follows each edit at once.
            Create.IsEnabled = false;
            Modify.IsEnabled = false;

            double xx;
            double xy;
            double xz;

            double zx;
            double zy;
            double zz;

            GetValues(out xx, out xy, out xz, out zx, out zy, out zz);
            Vector3D _X = new Vector3D(xx, xy, xz);

            Vector3D _Z = new Vector3D(zx, zy, zz);

            _X.Normalize();
            _Z.Normalize();
            ComputeXDir(_X, _Z);

            Create.IsEnabled = true;
            Modify.IsEnabled = true;

            m_drawcontroller.InvalidateScene(false);

            // Focus returns to the edited box after the redraw.
            TextBox txt = sender as TextBox;
            if (txt != null)
                txt.Focus();


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsPerpendicular()
        {
            GetValues(out double vvx,  out double vvy,  out double vvz,
                      out double zvx,  out double zvy,  out double zvz);
            // These names are swapped relative to the boxes they read, which does not matter
            // because the dot product is symmetric.
            Vector3D _Z = new Vector3D(vvx, vvy, vvz);
            Vector3D _X = new Vector3D(zvx, zvy, zvz);

            double v = Vector3D.DotProduct(_X, _Z);
            // The tolerance applies to the raw values, so it depends on the lengths entered. For
            // example, X=(1,0,0) and Z=(0.0005,0,1) give 0.0005 and pass, while the same
            // directions scaled by 10 give 0.05 and fail.
            if (Math.Abs(v) < 0.001)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
