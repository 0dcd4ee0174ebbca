/*
 * Exposes the program's selection, layers, piping spec, command queue and viewport to a script
 * through lower-case methods, and shows the script's text output on a page inside a frame. The
 * constructor stores the collaborators, and each query reads through them at call time, so it
 * reflects the current model, layer or spec values. A command from createCommand is bound to the
 * selection controller's model and only runs once passed to executeCommand. addText and
 * addSeparator share one page, which is created on first use.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace Obdanix.MetaPiping.Conception
{
	public class DesignController : StudyController
	{
		public string result { get; set; }

        private SelectionController m_SelectionController;

        private LayerController m_LayerController;

        private SpecController m_SpecController;

        private Frame m_PythonFrame;

        private PythonPage m_PythonPage;

        /// <summary>
        /// The object handed to a script: the program's controllers, the frame that shows the
        /// script's text, and the script, study and solver the run belongs to.
        /// </summary>
        public DesignController(IObdanixApplication aApplication, SelectionController aSelectionController, CommandController aCommandController, LayerController aLayerController, SpecController aSpecController, Frame aPythonFrame, string aScriptDirectory, string aStudyDirectory, string aSolverName)
        {
            // executeCommand relies on the command controller set here through the base class.
            SetApplication(aApplication);
            SetCommandController(aCommandController);
            m_SelectionController = aSelectionController;
            m_LayerController = aLayerController;
            m_SpecController = aSpecController;
            m_PythonFrame = aPythonFrame;
            ScriptDirectory = aScriptDirectory;
            StudyDirectory = aStudyDirectory;
            SolverName = aSolverName;
        }

        public List<object> selectedList { get { return m_SelectionController.selectedList; } }

        /// <summary>
        /// Gives only the short runtime class name, without namespace; a null argument throws.
        /// </summary>
        public string getType(object aObject)
        {
            return aObject.GetType().Name;
        }

        /// <summary>
        /// Walks up the base-class chain comparing short names. For C deriving from B, asking for
        /// "B" fails on C, then matches on B. The chain ends at object, whose BaseType is null,
        /// giving false. Interfaces are never matched.
        /// </summary>
        private bool IsTypeOrBase(Type aType, string aTypeName)
        {
            if (aType.Name == aTypeName) return true;
            if (aType.BaseType == null) return false;
            return IsTypeOrBase(aType.BaseType, aTypeName);
        }

        /// <summary>
        /// Unlike getType, this also matches any ancestor class by name.
        /// </summary>
        public bool isType(object aObject, string aType)
        {
            return IsTypeOrBase(aObject.GetType(), aType);
        }

        public CustomCommand createCommand(string aCommandName)
        {
            return new CustomCommand(m_SelectionController.model, aCommandName);
        }

        public void executeCommand(BaseCommand aCustomCommand)
        {
            commandController.AddCommand(aCustomCommand);
        }

        public Vector3D getVerticalVector()
        {
            // Picks the up axis from the model's ZVertical flag: (0,0,1) when set, otherwise
            // (0,1,0).
            if (m_SelectionController.model.ZVertical)
                return new Vector3D(0, 0, 1);
            return new Vector3D(0, 1, 0);
        }

        public Layer getCurrentLayer()
        {
            return m_LayerController.CurrentLayer;
        }

        public JointType getCurrentJointType()
        {
            // Same spec values as getCurrentSpecValues, narrowed to the node joint type.
            return m_SpecController.currentPipingValues.NodeJointType;
        }

        public CurrentPipingValues getCurrentSpecValues()
        {
            return m_SpecController.currentPipingValues;
        }

        public Model getMetal()
        {
            return m_SelectionController.model;
        }

        public Model getMetalWithSelection(object selected)
        {
            // The main model is returned only if it is non-null and the object was selected from
            // it. Otherwise the linked-model lookup's result is returned as is.
            Model model = null;
            if ((model = getMetal()) != null && ModelHelper.IsSelectedFromModel(selected, model))
            {
                return model;
            }
            return ModelHelper.getLinkedModelWithSelection(selected);
        }

        public void addText(string aText, Boolean aTitle = false, byte aR = 0xff, byte aG = 0xff, byte aB = 0xff)
        {
            // The page is created and navigated to on the first output call from either method.
            // Later calls append to the same stack.
            if (m_PythonPage == null)
            {
                m_PythonPage = new PythonPage();
                m_PythonFrame.NavigationService.Navigate(m_PythonPage);
            }
            TextBlock tb = new TextBlock();
            // Alpha is fixed at 0xff, and the colour defaults to white.
            tb.Foreground =
                new SolidColorBrush(Color.FromArgb(0xff, aR, aG, aB));
            if (aTitle)
            {
                tb.FontSize = 30;
            }

            tb.Text = aText;
            m_PythonPage.Stack.Children.Add(tb);

            // Only the Hidden state is switched to Visible when output is written.
            if (m_PythonFrame.Visibility == System.Windows.Visibility.Hidden)
            {
                m_PythonFrame.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public void addSeparator()
        {
            if (m_PythonPage == null)
            {
                m_PythonPage = new PythonPage();
                m_PythonFrame.NavigationService.Navigate(m_PythonPage);
            }
            // A 1-high, 400-wide white bar, stacked with the text.
            Rectangle r1 = new Rectangle();
            r1.Height = 1;
            r1.Width = 400;
            r1.Fill = Brushes.White;
            m_PythonPage.Stack.Children.Add(r1);

            if (m_PythonFrame.Visibility == System.Windows.Visibility.Hidden)
            {
                m_PythonFrame.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Invalidates the main scene, cast to an Eyeshot workspace, so it is redrawn after a
        /// script's changes.
        /// </summary>
        public void refreshScreen()
        {
            ((devDept.Eyeshot.Workspace)m_SelectionController.GetMainScene()).Invalidate();
        }
    }
}
