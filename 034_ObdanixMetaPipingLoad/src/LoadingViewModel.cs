/*
 * Keeps the loading view's state (the design model, the current category, case and load component)
 * and uses it to decide what the 3D overlay draws and which component page the left-up frame
 * shows. The host wires it in by calling the setters for the application, pages, ribbon controls,
 * controllers, frame and module, then SetDesignModel. SetDesignModel hands the model to ten of the
 * eleven component pages built in the constructor and recomputes maxCombiCase. DrawOverlay and
 * SelectionChanged both branch on currentCategory and currentLoadComponent, and SelectionChanged
 * also reads the selection controller's list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Load.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Layers;
using Obdanix.Engine3D;
using Obdanix.MetaPiping.Load.Workers;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Creates the load-component pages that SelectLoadComponent shows in the left-up frame.
        /// </summary>
        public LoadingViewModel()
        {
            // Every page is built here and gets this instance, so SetDesignModel can forward the
            // model to them without null checks.
            m_ForcePage = new ForcePage(this);
            operPage = new OperPage(this);
            densityPage = new DensityPage(this);
            movementPage = new MovementPage(this);
            distributedPage = new DistributedPage(this);
            m_StratificationPage = new StratificationPage(this);
            m_ColdspringPage = new ColdspringPage(this);
            accelerationPage = new AccelerationPage(this);
            _TransientLeftPage = new TransientLeftPage(this);
            m_GrossDiscPage = new GrossDiscPage(this);
            _DynForcePage = new DynForcePage(this);
        }

        /// <summary>
        /// Stays null until SetDesignModel runs; GetDesignModel returns this same field, and
        /// UpdatemaxCombiCase checks it for null.
        /// </summary>
        public Model model;

        //-- plugin specific start ----------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Model GetDesignModel()
        {
            // Returns the field as it is, so callers get null before SetDesignModel has been
            // called.
            return model;
        }

        //-- plugin specific end ----------------------------

        private IObdanixApplication m_Application;
        private DrawController _DrawController;
        private ForcePage m_ForcePage;
        private OperPage operPage;
        private DensityPage densityPage;
        private MovementPage movementPage;
        private DistributedPage distributedPage;
        private StratificationPage m_StratificationPage;
        private ColdspringPage m_ColdspringPage;
        private AccelerationPage accelerationPage;
        private TransientLeftPage _TransientLeftPage;
        private GrossDiscPage m_GrossDiscPage;
        private DynForcePage _DynForcePage;
        private LoadingPage _LoadingPage;
        private LoadingTreePage m_LoadingTreePage;
        private LoadcaseRibbonPage _LoadcaseRibbonPage;
        private RibbonToggleButton[] _LoadTypeButtons;
        private SelectionController _SelectionController;
        public CommandController commandController;
        private SpecController _SpecController;
        private Frame leftUpFrame;
        /// <summary>
        /// These three indices drive DrawOverlay and SelectionChanged; a currentLoadComponent of -1
        /// means no component is chosen, and both methods then do nothing component-specific.
        /// </summary>
        public int currentCategory = 0;
        public int currentCase = 0;
        private int currentLoadComponent = -1;
        private int _SharedLoadLine = -1;
        /// <summary>
        /// Holds the largest Cases count found in any CombiCase of the model, and 0 when there is
        /// no model or no combination case.
        /// </summary>
        public int maxCombiCase = 0;
        private IEquivalent m_SharedLoad;
        private ObdanixModule _CurrentModule;
        #region Compute Space Variables
        private double m_ForceScale = 1E+50;
        private bool _LocalForce = false;
        private List<LoadRow<Element, OperatingCondition>> m_OperGroups = new List<LoadRow<Element, OperatingCondition>>();

        private int m_ColorColumn = 3;

        private double _MovementScale;
        private double m_DistributedScale;
        private double m_AccelerationScale;
        private double maxForce = 0;
        private double _MaxMovement = 0.01;
        private double _MaxDistributedLoad = 0.01;
        private double _MaxAcceleration = 20;
        private double _MaxExternalLoad = 90;
        private double maxDynForce = 0;
        #endregion

        //-- plugin specific start ----------------------------
        #region Pages Initialize
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDesignModel(Model aModel)
        {
            model = aModel;

            // Each page gets the same model instance that this class holds in the field.
            m_ForcePage.SetDesignModel(model);
            operPage.SetDesignModel(model);

            movementPage.SetDesignModel(model);

            distributedPage.SetDesignModel(model);
            m_StratificationPage.SetDesignModel(model);

            m_ColdspringPage.SetDesignModel(model);
            accelerationPage.SetDesignModel(model);

            _TransientLeftPage.SetDesignModel(model);

            m_GrossDiscPage.SetDesignModel(model);

            _DynForcePage.SetDesignModel(model);
            // Runs last so that maxCombiCase reflects the model that was just assigned.
            UpdatemaxCombiCase();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdatemaxCombiCase()
        {
            // The reset comes first so that a null model or an empty CombiCases list leaves 0 and
            // not a value from an earlier model.
            maxCombiCase = 0;
            if (model != null)
            {
                foreach (CombiCase case_cmb in model.CombiCases)
                {
                    // For example, combination cases holding 2, 5 and 3 cases give 0 → 2 → 5 → 5,
                    // so maxCombiCase ends at 5.
                    maxCombiCase = Math.Max(maxCombiCase, case_cmb.Cases.Count);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLoadingPage(LoadingPage aLoadingPage)
        {
            _LoadingPage = aLoadingPage;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLoadingTreePage(LoadingTreePage aLoadingTreePage)
        {
            m_LoadingTreePage = aLoadingTreePage;
        }
        /// <summary>
        /// The ribbon page and the load-type toggle buttons are stored together in one call; the
        /// array reference is kept as passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRibbonControls(LoadcaseRibbonPage aLoadcaseRibbonPage, RibbonToggleButton[] aLoadButtons)
        {
            _LoadcaseRibbonPage = aLoadcaseRibbonPage;
            _LoadTypeButtons = aLoadButtons;
        }

        #endregion
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            _SelectionController = aSelectionController;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSpecificationController(SpecController aSpecController)
        {
            _SpecController = aSpecController;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCommandController(CommandController aCommandController)
        {
            commandController = aCommandController;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            leftUpFrame = aLeftUpFrame;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDrawController(DrawController aDrawController)
        {
            _DrawController = aDrawController;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCurrentModule(ObdanixModule aObdanixModule)
        {
            _CurrentModule = aObdanixModule;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObdanixModule GetCurrentModule()
        {
            // Stays null until SetCurrentModule has been called.
            return _CurrentModule;
        }

        //-- plugin specific end ----------------------------
        #region Draw
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DrawOverlay(object aScene)
        {
            // With no case (-1) or no load component (-1), nothing is drawn, whatever the
            // category.
            if (currentCase == -1) return;

            if (currentLoadComponent == -1)
            {
                return;
            }

            // In category 0 only components 1, 3, 4 and 7 draw anything; break and return end the
            // method the same way, because a return follows the switch.
            if (currentCategory == 0)
            {
                switch (currentLoadComponent)
                {
                    case 1:
                        DrawForces();
                        break;
                    case 3:
                        DrawMovements();
                        break;
                    case 4:
                        DrawDistributedLoads();
                        return;
                    case 7:
                        DrawAccelerations();
                        return;
                    default:
                        break;
                }
                return;
            }

            // Categories 9 and 10 draw without looking at the component, though the component must
            // still not be -1 because of the check above.
            if (currentCategory == 9) { DrawExternalLoads(); return; }

            if (currentCategory == 10)
            {
                DrawDynForces();
                return;
            }

            // Category 7 draws only gross discs (component 11); any other component in this
            // category, or any category not handled above, draws nothing.
            if (currentCategory == 7)
            {
                if (currentLoadComponent == 11)
                {
                    DrawGrossDiscs();
                    return;
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionChanged()
        {
            // When no selection controller is set, the frame is neither shown nor hidden.
            if (_SelectionController == null) return;

            // The frame is shown only in categories 0, 7 or 10, with a component chosen and a
            // non-empty selection; for example, category 7 with component 2 and one selected item
            // shows the density page.
            if ((currentCategory == 0 || currentCategory == 7 || currentCategory == 10)
                && currentLoadComponent != -1
                && _SelectionController.selectedList.Count != 0)
            {
                // Visibility is set before the switch, so component 9, or a value outside 0 to 11,
                // leaves the frame visible without loading a page into it.
                leftUpFrame.Visibility = System.Windows.Visibility.Visible;
                switch (currentLoadComponent)
                {
                    case 0:
                        ShowSelectedOper();
                        return;
                    case 1:
                        ShowSelectedForce();
                        return;
                    case 2:
                        ShowSelectedDensity();
                        return;
                    case 3:
                        ShowSelectedMovement();
                        return;
                    case 4:
                        ShowSelectedDistributed();
                        return;
                    case 5:
                        ShowSelectedStratification();
                        return;
                    case 6:
                        ShowSelectedColdspring();
                        return;
                    case 7:
                        ShowSelectedAcceleration();
                        return;
                    case 8:
                        ShowSelectedTransient();
                        return;
                    case 9:
                        return;
                    case 10:
                        ShowSelectedDynForce();
                        return;
                    case 11:
                        ShowSelectedGrossDisc();
                        return;
                }
                return;
            }

            // In every other case the frame is hidden and the grid selection is cleared; this
            // needs SetLeftUpFrame and SetLoadingPage to have been called first.
            leftUpFrame.Visibility = System.Windows.Visibility.Hidden;
            _LoadingPage.dataGrid.SelectedItem = null;
        }
        #endregion
        #region Selection
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSelectionType(SelectionType aSelectionType)
        {
            // Does nothing until SetSelectionController has supplied a controller.
            if (this._SelectionController != null) _SelectionController.SetSelectionType(aSelectionType);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnselectList()
        {
            if (this._SelectionController != null)
            {
                // Unselect and notify run only when something is selected, so an empty selection
                // sends no notification; the notify call comes after the unselect, so plugins are
                // told once the list has been cleared.
                if (this._SelectionController.selectedList.Count > 0)
                {
                    this._SelectionController.UnselectList();
                    this._SelectionController.NotifyAllPluginsFromSelectionChanged();
                }
            }
        }
        #endregion

    }
}
