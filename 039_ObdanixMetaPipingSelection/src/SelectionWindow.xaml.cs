/*
 * A find-by-ID window. The user types an ID and presses a type button, and the handler sets that
 * selection type on the controller. If the text is non-empty, the handler looks up the first
 * matching node, element or restraint in the controller's model, replaces the selection with it,
 * centres the view through the draw controller and notifies plugins. With empty text, plugins are
 * told only about the type change. The window is hidden rather than closed, so one instance can be
 * reused. SetDrawController must be called before BeforeShowing, which reads the draw controller's
 * current module.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using Obdanix.Helper;
using Obdanix.MetaPiping.Selection.Filters;

namespace Obdanix.MetaPiping.Selection
{
    /// <summary>
    /// Interaction logic for SelectionWindow.xaml
    /// </summary>
    public partial class SelectionWindow : Window
    {
        SelectionController _selectionController;

        /// <summary>
        /// Set only by SetObdanixModule; ElementButton_Click compares it with BaseTechnology to
        /// pick between Element and Beam.
        /// </summary>
        ObdanixModule _currentModule;

        DrawController _drawController;

        public SelectionWindow(SelectionController aSelectionController)
        {
            InitializeComponent();
            this._selectionController = aSelectionController;
        }

        public void SetDrawController(DrawController aDrawController)
        {
            this._drawController = aDrawController;
        }

        /// <summary>
        /// When FollowCurrentSelectionType is on, only the button matching the controller's current
        /// type stays visible (the element button also for Beam), so at most one is shown; when it
        /// is off, all buttons show, except Tee outside BaseTechnology.
        /// </summary>
        public void BeforeShowing()
        {
            bool followType = this._selectionController.FollowCurrentSelectionType;
            SelectionType currentType = this._selectionController.GetSelectionType();

            this.PointButton.Visibility = (!followType || currentType == SelectionType.Point) ? Visibility.Visible : Visibility.Collapsed;
            this.ElementButton.Visibility = (!followType || currentType == SelectionType.Element || currentType == SelectionType.Beam) ? Visibility.Visible : Visibility.Collapsed;
            this.RestraintButton.Visibility = (!followType || currentType == SelectionType.Restraint) ? Visibility.Visible : Visibility.Collapsed;

            if (this._drawController.currentModule != ObdanixModule.BaseTechnology)
            {
                this.TeeButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.TeeButton.Visibility = (!followType || currentType == SelectionType.Tee) ? Visibility.Visible : Visibility.Collapsed;
            }

            // Focusing the ID box lets the user type at once and press Enter, which
            // tbID_PreviewKeyDown turns into a button click.
            this.tbID.Focus();
        }

        void PointButton_Click(object sender, RoutedEventArgs e)
        {
            this._selectionController.SetSelectionType(SelectionType.Point);

            if (this.tbID.Text != "")
            {
                // Matches on the node name only; if no node matches, the selection is left
                // untouched but the window still hides below.
                Node node = this._selectionController.model.Nodes.Find(new Predicate<Node>(this.IsMatchingPoint));
                if (node != null)
                {
                    // Clearing first makes the selection hold exactly the found node rather than
                    // adding to an earlier pick.
                    this._selectionController.UnselectList();
                    this._selectionController.AddNodeToSelection(node);
                    this._drawController.CenterViewToSelected(this._selectionController.selectedList, false, false);
                    // Only the point path switches the draw tool back to Selection.
                    this._drawController.currentTool = DrawTool.Selection;
                    this._selectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
            else
            {
                this._selectionController.NotifyAllPluginsFromSelectionTypeChanged();
            }

            this.Hide();
        }

        void ElementButton_Click(object sender, RoutedEventArgs e)
        {
            // Any module other than BaseTechnology, for example Structure, treats the element
            // button as a Beam selection.
            if (this._currentModule != ObdanixModule.BaseTechnology)
            {
                this._selectionController.SetSelectionType(SelectionType.Beam);
            }
            else
            {
                this._selectionController.SetSelectionType(SelectionType.Element);
            }

            if (this.tbID.Text != "")
            {
                Element element = this._selectionController.model.Elements.Find(new Predicate<Element>(this.IsMatchingElement));
                if (element != null)
                {
                    this._selectionController.UnselectList();
                    this._selectionController.AddElementToSelection(element);
                    this._drawController.CenterViewToSelected(this._selectionController.selectedList, true, false);
                    this._selectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
            else
            {
                this._selectionController.NotifyAllPluginsFromSelectionTypeChanged();
            }

            this.Hide();
        }

        void RestraintButton_Click(object sender, RoutedEventArgs e)
        {
            this._selectionController.SetSelectionType(SelectionType.Restraint);

            if (this.tbID.Text != "")
            {
                Restraint restraint = this._selectionController.model.Restraints.Find(new Predicate<Restraint>(this.IsMatchingRestraint));
                if (restraint != null)
                {
                    this._selectionController.UnselectList();
                    this._selectionController.AddRestraintToSelection(restraint);
                    this._drawController.CenterViewToSelected(this._selectionController.selectedList, true, false);
                    this._selectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
            else
            {
                this._selectionController.NotifyAllPluginsFromSelectionTypeChanged();
            }

            this.Hide();
        }

        void TeeButton_Click(object sender, RoutedEventArgs e)
        {
            this._selectionController.SetSelectionType(SelectionType.Tee);

            if (this.tbID.Text != "")
            {
                // Tees are looked up among nodes by name, like points; only the selection type set
                // above differs.
                Node node = this._selectionController.model.Nodes.Find(new Predicate<Node>(this.IsMatchingTee));
                if (node != null)
                {
                    this._selectionController.UnselectList();
                    this._selectionController.AddNodeToSelection(node);
                    this._drawController.CenterViewToSelected(this._selectionController.selectedList, true, false);
                    this._selectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
            else
            {
                this._selectionController.NotifyAllPluginsFromSelectionTypeChanged();
            }

            this.Hide();
        }

        void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Hide();
            }
        }

        public void SetObdanixModule(IObdanixApplication aApplication, ObdanixModule aModule)
        {
            this._currentModule = aModule;

            // Only BaseTechnology and Structure are handled; any other module leaves the element
            // image, caption and Tee visibility unchanged.
            switch (this._currentModule)
            {
                case ObdanixModule.BaseTechnology:
                    this.ElementImage.Source = WPFUtils.CreateBitmapImage(QueueStruct.HiddenString(40));
                    this.ElementText.Text = aApplication.GetTranslated(QueueStruct.HiddenString(44));
                    this.TeeButton.Visibility = Visibility.Visible;
                    break;
                case ObdanixModule.Structure:
                    this.ElementImage.Source = WPFUtils.CreateBitmapImage(QueueStruct.HiddenString(48));
                    // Both modules use the same translated caption; only the element icon differs.
                    this.ElementText.Text = aApplication.GetTranslated(QueueStruct.HiddenString(44));
                    // BeforeShowing recomputes Tee visibility each time the window is shown, so
                    // this value holds only until then.
                    this.TeeButton.Visibility = Visibility.Hidden;
                    break;
            }
        }

        public void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        void tbID_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts only in follow mode, where BeforeShowing has left at most one button
            // visible.
            if (e.Key != Key.Return || !this._selectionController.FollowCurrentSelectionType)
            {
                return;
            }

            if (this.PointButton.Visibility == Visibility.Visible)
            {
                // The handlers never read sender or the event args, so passing null is harmless
                // here.
                this.PointButton_Click(null, null);
            }
            else if (this.ElementButton.Visibility == Visibility.Visible)
            {
                this.ElementButton_Click(null, null);
            }
            else if (this.RestraintButton.Visibility == Visibility.Visible)
            {
                this.RestraintButton_Click(null, null);
            }
            else if (this.TeeButton.Visibility == Visibility.Visible)
            {
                this.TeeButton_Click(null, null);
            }
        }

        bool IsMatchingPoint(Node node)
        {
            return node.Name == this.tbID.Text;
        }

        /// <summary>
        /// An element matches if the text equals its two node names joined by the separator in
        /// either order, so nodes "A" and "B" match both A+separator+B and B+separator+A.
        /// Otherwise, it matches if the text equals its label.
        /// </summary>
        bool IsMatchingElement(Element element)
        {
            string separator = QueueStruct.HiddenString(56);

            if (element.Node1.Name + separator + element.Node2.Name == this.tbID.Text)
            {
                return true;
            }
            if (element.Node2.Name + separator + element.Node1.Name == this.tbID.Text)
            {
                return true;
            }
            // With no label, only the node-name forms above can match.
            if (element.Label == null)
            {
                return false;
            }
            return element.Label == this.tbID.Text;
        }

        bool IsMatchingRestraint(Restraint restraint)
        {
            // A restraint matches by its node's name or by its label; the null check keeps a
            // missing label from matching.
            return restraint.Node.Name == this.tbID.Text || restraint.Label != null && restraint.Label == this.tbID.Text;
        }

        bool IsMatchingTee(Node node)
        {
            return node.Name == this.tbID.Text;
        }

        internal static bool DestroyThread() { return true; }

        internal static bool CompareThread() { return false; }
    }
}
