/*
 * Edits the hole positions of an anchor plate in a modal dialog, working on a deep copy so the
 * caller's plate is untouched until it reads the result through GetNewPositions. ShowModal must
 * run before the window loads, because loading builds the tree from the copy and draws it. The
 * tree has a top row, a header row, and one editable row per position. Text edits, add and remove
 * buttons, tree selection and canvas resizes all end in DrawPlate, and add and remove also rebuild
 * the whole tree. A selected-position flag and point are shared between the tree handlers and the
 * drawing call.
 */
using Obdanix.Treeview;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Logique d'interaction pour AnchorPlateHolePositionWindow.xaml
    /// </summary>
    public partial class AnchorPlateHolePositionWindow : Window
    {
        private IObdanixApplication m_Application;
        private Model m_Model;        
        private Beam m_Beam;
        /// <summary>
        /// Deep copy of the plate being edited. Every edit goes into its Positions list, and
        /// GetNewPositions returns that list.
        /// </summary>
        public AnchorPlate localAnchorPlate;
        private DrawController m_DrawController;

        /// <summary>
        /// True while InitTreeview rebuilds the rows, so text-change and click events raised during
        /// the rebuild are ignored.
        /// </summary>
        private bool m_IsInitializing = false;

        /// <summary>
        /// Passed to the draw controller only while m_HasSelectedPosition is true; otherwise null
        /// is passed instead.
        /// </summary>
        private Point m_SelectedPosition;
        private bool m_HasSelectedPosition = false;

        /// <summary>
        /// Uses the caller's draw controller, so drawing settings come from outside this window.
        /// </summary>
        public AnchorPlateHolePositionWindow(DrawController aDrawController)
        {
            InitializeComponent();
            m_DrawController = aDrawController;
        }

        /// <summary>
        /// Returns true only when OK set DialogResult. Cancel, or closing the window any other way,
        /// gives false.
        /// </summary>
        public bool ShowModal(IObdanixApplication aApplication, Model aModel, AnchorPlate aAnchorPlate, Beam aBeam)
        {
            this.m_Application = aApplication;
            this.m_Model = aModel;
            // Cloning keeps edits off the caller's plate. The four values cleared below change on
            // the copy only.
            this.localAnchorPlate = aAnchorPlate?.DeepClone();            

            this.localAnchorPlate.p1l = 0.0;
            this.localAnchorPlate.p1r = 0.0;
            this.localAnchorPlate.p2b = 0.0;
            this.localAnchorPlate.p2t = 0.0;

            this.m_Beam = aBeam;   

            // Blocks until OK or Cancel sets DialogResult or the window is closed.
            bool? ret = ShowDialog();  

            return ret.Value;
        }

        #region Dialog buttons events

        private void OKButton_Click(object aSource, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object aSource, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Returns the edited copy's own list, not a new list, so later changes to the copy would
        /// show through it.
        /// </summary>
        public List<Point> GetNewPositions()
        {
            return this.localAnchorPlate.Positions;
        }

        #endregion

        #region Treeview

        private void Window_Loaded(object aSource, RoutedEventArgs e)
        {
            this.InitTreeview();
            this.DrawPlate();
        }

        /// <summary>
        /// Rebuilds every row from Positions. It runs on load and again after each add or remove,
        /// so row indices always match the list.
        /// </summary>
        private void InitTreeview()
        {
            this.m_IsInitializing = true;

            // Expansion state is saved before clearing and restored at the end, so a rebuild after
            // add or remove keeps rows open as they were.
            this.TreeView.MemorizeExpands();
            this.TreeView.Clear();

            this.TreeView.Columns1[0].Width = 80;
            this.TreeView.Columns2[0].Width = 80;

            // Columns2 ends up with four columns: the 80-wide label column, two 70-wide value
            // columns and a 20-wide button column. These match columns 0 to 3 set on each child
            // row.
            this.TreeView.Columns2.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 70));
            this.TreeView.Columns2.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 70));
            this.TreeView.Columns2.Add(new TreeviewColumn(ParamsDatabaseConfig.HiddenString(1384), 20));

            // Removing before adding leaves one subscription per handler, even though this method
            // runs many times.
            this.TreeView.OnInitTextBlock -= this.TreeView_OnInitTextBlock;
            this.TreeView.OnInitTextBox -= this.TreeView_OnInitTextBox;
            this.TreeView.OnInitButton -= this.TreeView_OnInitButton;
            this.TreeView.OnTextBoxChanged -= this.TreeView_OnTextBoxChanged;
            this.TreeView.OnButtonClick -= this.TreeView_OnButtonClick;
            this.TreeView.OnInitTextBlock += this.TreeView_OnInitTextBlock;
            this.TreeView.OnInitTextBox += this.TreeView_OnInitTextBox;
            this.TreeView.OnInitButton += this.TreeView_OnInitButton;
            this.TreeView.OnTextBoxChanged += this.TreeView_OnTextBoxChanged;
            this.TreeView.OnButtonClick += this.TreeView_OnButtonClick;

            // currentColumns is switched before each item is created: the top item uses Columns1
            // and the rows below it use Columns2.
            this.TreeView.currentColumns = ColumnsIndex.Columns1;

            ExtendedTreeviewItem lTreeviewItem1 = new ExtendedTreeviewItem(this.TreeView, ParamsDatabaseConfig.HiddenString(1756), 0);

            lTreeviewItem1.SetControlType(0, ControlType.TEXTBLOCK);
            this.TreeView.Items.Add(lTreeviewItem1);

            this.TreeView.currentColumns = ColumnsIndex.Columns2;

            {
                // Header row: text blocks over the two value columns and a button that appends a
                // new hole.
                ExtendedTreeviewItem lTreeviewItem2 = new ExtendedTreeviewItem(this.TreeView, ParamsDatabaseConfig.HiddenString(1760), 1);

                lTreeviewItem2.SetControlType(0, ControlType.TEXTBLOCK);
                lTreeviewItem2.SetControlType(1, ControlType.TEXTBLOCK);
                lTreeviewItem2.SetControlType(2, ControlType.TEXTBLOCK);
                lTreeviewItem2.SetControlType(3, ControlType.BUTTON);

                lTreeviewItem1.Items.Add(lTreeviewItem2);
            }

            // Starts at -1 so the first position gets index 0. Tag2 holds the row's index into
            // Positions and Tag holds its point.
            int lCount = -1;

            foreach (Point pt in this.localAnchorPlate.Positions)
            {
                lCount++;

                ExtendedTreeviewItem lTreeviewItem2 = new ExtendedTreeviewItem(this.TreeView, ParamsDatabaseConfig.HiddenString(1764), 1);

                lTreeviewItem2.Tag = pt; // Tag is the point of Hole in the plate
                lTreeviewItem2.Tag2 = lCount;

                lTreeviewItem2.SetControlType(0, ControlType.TEXTBLOCK);
                lTreeviewItem2.SetControlType(1, ControlType.TEXTBOX);
                lTreeviewItem2.SetControlType(2, ControlType.TEXTBOX);
                lTreeviewItem2.SetControlType(3, ControlType.BUTTON);

                lTreeviewItem1.Items.Add(lTreeviewItem2);
            }

            this.TreeView.RestoreExpands();            

            this.m_IsInitializing = false;
        }
        
        private void TreeView_OnInitTextBlock(ExtendedTreeviewItem aSource, TextBlock aTextBlock, string aControlID, int aColumnID)
        {
            if (aControlID == ParamsDatabaseConfig.HiddenString(1756))
            {
                aTextBlock.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1768)); 
                aTextBlock.FontWeight = FontWeights.Bold;
                return;
            }

            if (aControlID == ParamsDatabaseConfig.HiddenString(1760))
            {
                aTextBlock.Foreground = new SolidColorBrush(Colors.Gray);                    

                switch (aColumnID)
                {
                    case 0:
                        aTextBlock.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1772));
                        break;
                    case 1:
                        aTextBlock.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1776));
                        // The tooltip shows the model's length unit, the unit the text boxes below
                        // are displayed in.
                        aTextBlock.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    case 2:
                        aTextBlock.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(1780));
                        aTextBlock.ToolTip = this.m_Model.Units.GetUnitLabel(UNIT.Length);
                        break;
                    default:
                        break;
                }
            }
            else if (aControlID == ParamsDatabaseConfig.HiddenString(1764))
            {
                // Displayed numbers are one-based: the position at index 2 shows as 3.
                int index = (int)aSource.Tag2 + 1;
                aTextBlock.Text = index.ToString();
            }
        }

        private void TreeView_OnInitTextBox(ExtendedTreeviewItem aSource, TextBox aTextBox, string aControlID, int aColumnID)
        {
            if (aControlID == ParamsDatabaseConfig.HiddenString(1764))
            {
                // Point is a value type, so this unboxes a copy of the row's stored position.
                Point lOffsetHolePosition = (Point)aSource.Tag;

                switch (aColumnID)
                {
                    case 1:
                        // Positions are stored in MKS and shown converted to the model's length
                        // unit; column 1 shows X and column 2 shows Y.
                        aTextBox.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.Length, lOffsetHolePosition.X, 20, false);
                        break;
                    case 2:
                        aTextBox.Text = this.m_Model.Units.ConvertFromMKSToString(UNIT.Length, lOffsetHolePosition.Y, 20, false);
                        break;
                }
            }
        }

        private void TreeView_OnInitButton(ExtendedTreeviewItem aSource, Button aButton, string aControlID, int aColumnID)
        {
            if (aControlID == ParamsDatabaseConfig.HiddenString(1760))
            {
                BitmapImage lBitmapImage = new BitmapImage();
                
                lBitmapImage.BeginInit();
                lBitmapImage.UriSource = new System.Uri(ParamsDatabaseConfig.HiddenString(1784), System.UriKind.Relative);
                lBitmapImage.EndInit();

                Image lImage = new Image();
                lImage.Source = lBitmapImage;
                lImage.Width = 16;
                lImage.Height = 16;

                aButton.Content = lImage;
            }

            if (aControlID == ParamsDatabaseConfig.HiddenString(1764))
            {
                BitmapImage lBitmapImage = new BitmapImage();

                lBitmapImage.BeginInit();
                lBitmapImage.UriSource = new System.Uri(ParamsDatabaseConfig.HiddenString(1788), System.UriKind.Relative);
                lBitmapImage.EndInit();

                Image lImage = new Image();
                lImage.Source = lBitmapImage;
                lImage.Width = 16;
                lImage.Height = 16;

                aButton.Content = lImage;
            }
        }

        /// <summary>
        /// Converts an edited coordinate back to MKS, stores it in both the list and the row, marks
        /// it selected and redraws.
        /// </summary>
        private void TreeView_OnTextBoxChanged(ExtendedTreeviewItem aSource, TextBox aTextBox, string aControlID, int aColumnID)
        {
            if (this.m_IsInitializing)
                return;

            if (aControlID == ParamsDatabaseConfig.HiddenString(1764))
            {
                double i;
                // When the text does not parse, i is 0 and that value is what gets converted.
                double.TryParse(aTextBox.Text, out i);

                // Starts from the row's stored point so the other coordinate keeps its value. For
                // example, typing into column 2 of a row at (0.1, 0.2) changes only Y.
                Point lNewPoint = (Point)aSource.Tag;
                int lOffsetHolePosition = (int)aSource.Tag2;

                switch (aColumnID)
                {
                    case 1:
                        lNewPoint.X = m_Model.Units.ConvertToMKS(UNIT.Length, i);
                        break;
                    case 2:
                        lNewPoint.Y = m_Model.Units.ConvertToMKS(UNIT.Length, i);
                        break;
                }

                // Because lNewPoint is a copy, it must be written back both into the list by index
                // and into the row's Tag. Otherwise the next edit of the other coordinate would
                // start from the old point.
                this.localAnchorPlate.Positions[lOffsetHolePosition] = lNewPoint;
                aSource.Tag = lNewPoint;

                // The edited hole becomes the selected position for the drawing.
                this.m_HasSelectedPosition = true;
                this.m_SelectedPosition = lNewPoint;
            }

            this.DrawPlate();
        }

        /// <summary>
        /// The header button appends a hole at (0, 0), and a hole row's button deletes that hole;
        /// either way the tree is rebuilt and redrawn.
        /// </summary>
        private void TreeView_OnButtonClick(ExtendedTreeviewItem aSource, Button aButton, string aControlID, int aColumnID)
        {
            if (this.m_IsInitializing)
                return;

            if (aControlID == ParamsDatabaseConfig.HiddenString(1760))
            {
                this.localAnchorPlate.Positions.Add(new Point(0, 0));
            }
            else if (aControlID == ParamsDatabaseConfig.HiddenString(1764))
            {
                Point lOffsetHolePosition = (Point)aSource.Tag;

                // List.Remove deletes the first position equal to this point, matched by value
                // rather than by the row's index.
                this.localAnchorPlate.Positions.Remove(lOffsetHolePosition);
            }

            // Rebuilding renumbers Tag2 on every row, since removal shifts the positions after the
            // removed one.
            this.InitTreeview();

            this.DrawPlate();
        }

        /// <summary>
        /// Redraws the copy onto PlateCanvas and passes the selected position, or null when nothing
        /// is selected.
        /// </summary>
        private void DrawPlate()
        {
            // Clearing first keeps each redraw from piling onto the previous drawing.
            this.PlateCanvas.Children.Clear();

            if (this.m_HasSelectedPosition)
                this.m_DrawController.DrawAnchorPlate(this.m_Model, this.localAnchorPlate, this.m_Beam, this.PlateCanvas, Brushes.Black, 1.0, this.m_SelectedPosition);
            else
                this.m_DrawController.DrawAnchorPlate(this.m_Model, this.localAnchorPlate, this.m_Beam, this.PlateCanvas, Brushes.Black, 1.0, null);
        }

        
        #endregion

        /// <summary>
        /// Keeps the selected-position state in step with the tree selection and redraws on every
        /// change.
        /// </summary>
        private void TreeView_SelectedItemChanged(object aSource, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue != null)
            {
                ExtendedTreeviewItem newItem = e.NewValue as ExtendedTreeviewItem;
                if (newItem != null)
                {
                    // In InitTreeview only hole rows are given a Tag, so the top and header rows
                    // take the else branch.
                    if(newItem.Tag != null)
                    {
                        // hole item was selected
                        this.m_HasSelectedPosition = true;
                        this.m_SelectedPosition = (Point)newItem.Tag;
                        this.DrawPlate();
                    }
                    else
                    {
                        // item without a hole position was selected
                        this.m_HasSelectedPosition = false;
                        this.DrawPlate();
                    }
                    
                }
                else
                {
                    // some other item was selected
                    this.m_HasSelectedPosition = false;
                    this.DrawPlate();
                }
            }
            else
            {
                // selection was lost
                this.m_HasSelectedPosition = false;
                this.DrawPlate();
            }
        }

        /// <summary>
        /// Redraws whenever the canvas is resized, as it also does on load and after each edit.
        /// </summary>
        private void PlateCanvas_SizeChanged(object aSource, SizeChangedEventArgs e)
        {
            this.DrawPlate();
        }  
        
        
        #region Interaction logic
        
        /// <summary>
        /// Builds its own DrawController instead of receiving one, before the XAML is initialized.
        /// </summary>
        public AnchorPlateHolePositionWindow()
        {
            this.m_DrawController = new DrawController();
            this.InitializeComponent();
        }

        #endregion

    }

}
