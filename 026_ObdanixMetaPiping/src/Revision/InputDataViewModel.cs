/*
 * Holds the references a review data grid needs (application, selection, draw and specification
 * controllers, design model, grid), each supplied through its own setter after construction. The
 * constructor creates one measure page, and the application and selection controller setters hand
 * their values on to it. SpecificationChanged refreshes the grid when it is showing
 * specifications. RemoveFromSelection uses the type of a row object to choose the selection
 * controller call, then optionally repaints the scene. Setters must run before the methods that
 * use their values, because none of those methods check the controllers for null.
 */
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Revision.Listeners;

namespace Obdanix.MetaPiping.Revision
{
    public partial class InputDataViewModel
    {
        #region variables

        private Obdanix.SDK.IObdanixApplication m_Application;
        private Obdanix.MetaPiping.Selection.SelectionController m_SelectionController;
        public Obdanix.MetaPiping.Draw.DrawController drawController;
        private Obdanix.MetaPiping.Specification.SpecController m_SpecController;
        private Obdanix.MetaPiping.Core.Model m_Model;
        /// <summary>
        /// SpecificationChanged acts only while this equals ReviewDataType.Specifications.
        /// </summary>
        private ReviewDataType m_ReviewDataType;
        private DataGrid dataGrid;
        private bool m_Flag;
        private Frame m_Frame;
        private Obdanix.MetaPiping.Pages.MeasurePage m_MeasurePage;
        private int m_Counter;
        private int m_NodeSymbolSize;
        private Obdanix.SDK.ObdanixModule m_CurrentModule;
        #endregion variables

        #region methods
        /// <summary>
        /// The measure page lives as long as the view model; its application and selection
        /// controller are handed on by the setters below.
        /// </summary>
        public InputDataViewModel()
        {
            m_MeasurePage = new Obdanix.MetaPiping.Pages.MeasurePage();
        }

        public void SetDesignModel(Obdanix.MetaPiping.Core.Model aModel)
        {
            // No null check here; PrepareGrid returns false while this is null.
            m_Model = aModel;
        }

        public Obdanix.MetaPiping.Core.Model GetDesignModel()
        {
            return m_Model;
        }

        public void SetApplication(Obdanix.SDK.IObdanixApplication application)
        {
            m_Application = application;
            // Forwarded so the measure page works against the same application instance as this
            // view model.
            m_MeasurePage.SetApplication(application);
        }

        public void SetSelectionController(Obdanix.MetaPiping.Selection.SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_MeasurePage.SetSelectionController(aSelectionController);
        }

        public void SetDrawController(Obdanix.MetaPiping.Draw.DrawController aDrawController)
        {
            // Must be set before RemoveFromSelection runs, since that method dereferences it
            // without a null check.
            drawController = aDrawController;
        }

        public void SetSpecificationController(Obdanix.MetaPiping.Specification.SpecController aSpecController)
        {
            m_SpecController = aSpecController;
        }

        public void SetCurrentModule(Obdanix.SDK.ObdanixModule aObdanixModule)
        {
            m_CurrentModule = aObdanixModule;
        }

        public void SetDataGrid(DataGrid aDataGrid)
        {
            // SpecificationChanged does nothing until a grid has been set here.
            this.dataGrid = aDataGrid;
        }

        public void SetNodeSymbolSize(int aNodeSymbolSize)
        {
            m_NodeSymbolSize = aNodeSymbolSize;
        }

        public void SpecificationChanged()
        {
            // A specification change is ignored unless specifications are on display and a grid
            // exists.
            if ((m_ReviewDataType == ReviewDataType.Specifications) && (this.dataGrid != null))
            {
                this.GridRowSelection(null, true);

                // The grid is emptied only when SearchDescriptor reports true; otherwise
                // FillSpecifications runs on the grid as it stands.
                if (this.SearchDescriptor())
                {
                    this.ClearDataGrid();
                }

                this.FillSpecifications();
            }
        }

        private bool PrepareGrid(DataGrid grid)
        {
            // The row-selection reset runs only when FindDescriptor reports false.
            if ((this.FindDescriptor() == false))
            {
                this.GridRowSelection(null, true);
            }

            // The grid is cleared before the model check, so a false return still leaves it empty;
            // callers should stop filling on false.
            this.ClearDataGrid();

            if ((m_Model == null))
            {
                return false;
            }
            return true;
        }

        public void RemoveFromSelection(object aObject, bool aInvalidate = true)
        {
            if (this.SearchDescriptor())
            {
                if (!ProccesorPolicyListener.GetTest(SpeedPolicy.NO_VALUE_X))
                {
                    // This return also skips the InvalidateScene call at the end, even when
                    // aInvalidate is true.
                    return;
                }

                // The first type that matches picks the branch. An object of none of these types
                // removes nothing, but the scene may still be repainted.
                if ((aObject as NodeEndConditions) != null)
                {
                    var vNodeDesignation = (aObject as NodeEndConditions);
                    m_SelectionController.RemoveNodeFromSelection(vNodeDesignation.node);
                }

                else if ((aObject as NodeBased) != null)
                {
                    var vNodeDesignation = (aObject as NodeBased);
                    m_SelectionController.RemoveNodeFromSelection(vNodeDesignation.node);
                }

                else if ((aObject as ElementBased) != null)
                {
                    var vElementDesignation = (aObject as ElementBased);
                    m_SelectionController.RemoveElementFromSelection(vElementDesignation.element);
                }

                else if ((aObject as RestraintBased) != null)
                {
                    var vRestraintDesignation = (aObject as RestraintBased);
                    m_SelectionController.RemoveRestraintFromSelection(vRestraintDesignation.restraint);
                }

                else if ((aObject as NodeLinkBased) != null)
                {
                    // For node links the selection controller is not called; the draw controller's
                    // colored list is cleared instead.
                    this.drawController.UncolorList();
                }
            }

            else if (this.FindDescriptor())
            {
                // When only FindDescriptor reports true, node links are the only type handled.
                if ((aObject as NodeLinkBased) != null)
                {
                    drawController.UncolorList();
                }
            }

            // Callers removing many objects can pass false and repaint once afterwards.
            if (aInvalidate)
            {
                drawController.InvalidateScene(false);
            }
        }

        // Hidden flags of the review table that no file holds: the called signatures only, false.
        private bool SearchDescriptor() => false;

        private bool FindDescriptor() => false;
        #endregion methods
    }
}
