/*
 * Connects the load-editing workspace to the host application through its observer and plug-in
 * interfaces. Loading forwards the application, the controllers and the project changes to three
 * view models that its constructor creates. The code needs the order SetCommandController, then
 * AddRibbonTabToRibbon to record the translated tab name, then AddControlsToRibbonTab to build the
 * ribbon groups, and FillItem for each of the three side tabs. Switching to the recorded ribbon
 * tab sets m_IsActive, shows the two loading tab items and selects the first load category.
 * Selection, overlay and command notifications are ignored while m_IsActive is false. The
 * load-category menu depends on the current module and is rebuilt when the project or the study
 * links change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Ribbon;
using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Load.Pages;
using Obdanix.MetaPiping.Load.Workers;
using Action = System.Action<bool>;
using Obdanix.MetaPiping.Draw;
using System.Windows.Controls.Primitives;
using MenuItem = System.Windows.Controls.Ribbon.RibbonMenuItem;
using Obdanix.Engine3D;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Implements many host interfaces, so the host calls into one object for ribbon, tab,
    /// selection, drawing, command and project events, and that object fans each call out to the
    /// matching view models.
    /// </summary>
    public class Loading : IObdanixPlugin, IObdanixRibbonObserver, IObdanixModelObserver, IObdanixProjectModelObserver,
         IObdanixTabControlPlugable, IObdanixTranslatable, IObdanixStartApplicationObserver, IObdanixSelectionObserver,
        IObdanixSpecificationObserver, IObdanixLayerObserver, IObdanixLeftUpFramePlugable, IObdanixDrawObserver, IObdanixOverlayDrawable,
        IObdanixCommandObserver, IObdanixStudyLinkChangedObserver
    {
        /// <summary>
        /// Set by SetApplication; AddRibbonTabToRibbon casts it to IObdanixRibbonObservable and
        /// uses it for every translation.
        /// </summary>
        private IObdanixApplication m_Application = null;
        private LoadingViewModel m_ViewModel = null;
        private LoadingPage m_LoadingPage = null;
        private LoadingTreePage m_LoadingTreePage = null;
        private LoadcaseRibbonPage m_LoadcaseRibbonPage = null;
        /// <summary>
        /// Holds twelve toggle buttons; each button's Tag equals its array index, and
        /// OnLoadComponentClick passes that index to the view model.
        /// </summary>
        private RibbonToggleButton[] m_LoadComponentButtons = null;
        /// <summary>
        /// The translated name of the last tab created in AddRibbonTabToRibbon;
        /// AddControlsToRibbonTab and RibbonTabChange compare incoming tab names against it.
        /// </summary>
        private string m_RibbonTabName;
        /// <summary>
        /// True only while the ribbon tab named m_RibbonTabName is the current one;
        /// SelectionChanged, DrawOverlay and ModelChangedByCommand do nothing while it is false.
        /// </summary>
        private bool m_IsActive = false;
        /// <summary>
        /// Host callback received in FillItem; it is invoked with false after each change to the
        /// visibility of this plug-in's tab items.
        /// </summary>
        private Action m_OnChangeTabItemVisibility;
        /// <summary>
        /// Taken from the current study in ProjectChanged; it decides which load categories are
        /// offered and which help topics are set.
        /// </summary>
        private ObdanixModule m_CurrentModule;
        /// <summary>
        /// Both tab items are the parents of the frames passed to FillItem, so they stay null until
        /// FillItem has run for tab indices 1 and 0.
        /// </summary>
        private TabItem m_LoadingTabItem = null;
        private TabItem m_LoadingTreeTabItem = null;
        private SelectionController m_SelectionController = null;
        private CommandController m_CommandController = null;
        private DrawController m_DrawController = null;
        private PythonViewModel m_PythonViewModel = null;
        private ViewViewModel m_ViewViewModel = null;
        private RibbonMenuButton m_LoadCategoryButton = null;
        private RibbonGroup m_LoadCategoryGroup = null;
        private RibbonGroup m_LoadComponentGroup = null;
        private RibbonGroup m_LoadSizeGroup = null;
        private RibbonButton m_SaveButton = null;
        private RibbonButton m_RedoButton = null;
        private RibbonButton m_UndoButton = null;
        private RibbonGroup m_SaveGroup = null;
        private RibbonGroup m_EditGroup = null;

        /// <summary>
        /// Created by the host's plug-in registry; the view models live as long as the plug-in.
        /// </summary>
        public Loading()
        {
            // The view models exist before any setter runs, so SetApplication and the other
            // setters can forward to them without null checks.
            m_ViewModel = new LoadingViewModel();
            m_PythonViewModel = new PythonViewModel();
            m_ViewViewModel = new ViewViewModel();
        }
        /// <summary>
        /// Title, Description and every label, header and image path in this class are taken from
        /// StateIdentifierWorker.HiddenString, which returns a string for an integer index.
        /// </summary>
        public string Title
        {
            get
            {
                return Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(92);
            }
        }
        public string Description
        {
            get
            {
                return Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(96);
            }
        }

        /// <summary>
        /// Stores the application and hands it to all three view models; AddRibbonTabToRibbon and
        /// TranslateAll need it set first.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
            m_ViewModel.SetApplication(application);
            m_PythonViewModel.SetApplication(application);
            m_ViewViewModel.SetApplication(application);
        }

        /// <summary>
        /// Creates or fetches four ribbon tabs by their translated names, with the last one
        /// becoming this plug-in's own tab; GetOrCreateRibbonTab lets the three earlier tabs
        /// already exist.
        /// </summary>
        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(100)), string.Empty);
            (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(104)), string.Empty);
            (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(108)), string.Empty);
            // The name is stored translated, so later comparisons in AddControlsToRibbonTab and
            // RibbonTabChange must also receive translated names.
            m_RibbonTabName = m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(112));
            (m_Application as IObdanixRibbonObservable).GetOrCreateRibbonTab(m_RibbonTabName, string.Empty);
        }

        /// <summary>
        /// Called for each ribbon tab; only the tab whose name equals m_RibbonTabName receives the
        /// save, edit, load category, load component and load size groups, followed by the controls
        /// of the view and Python view models.
        /// </summary>
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // Several methods are gated by StateIdentifierWorker.DefineInterpreter with different
            // arguments, and the sense of the test varies: here and in InitializeLoadCategories,
            // SelectTab and OnLoadCategoryClick a true result returns early, while RibbonTabChange
            // returns on false and FillItem runs its body only on true.
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(20))
            {
                return;
            }

            if (aRibbonTabName != m_RibbonTabName)
            {
                return;
            }

            m_SaveGroup = new RibbonGroup();
            m_SaveGroup.Header = (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(116));
            aTab.Items.Add(m_SaveGroup);
            // Needs m_CommandController from SetCommandController; the save, undo and redo buttons
            // are created by the command controller and only placed into the groups here.
            m_SaveButton = m_CommandController.AddSaveRibbonButton(m_SaveGroup);

            m_EditGroup = new RibbonGroup();
            m_EditGroup.Header = (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(120));
            aTab.Items.Add(m_EditGroup);
            m_UndoButton = m_CommandController.AddUndoRibbonButton(m_EditGroup);
            m_UndoButton.Click += OnUndoClick;
            m_RedoButton = m_CommandController.AddRedoRibbonButton(m_EditGroup);
            m_RedoButton.Click += OnRedoClick;

            m_LoadCategoryGroup = new RibbonGroup();
            m_LoadCategoryGroup.Header = (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(124));
            aTab.Items.Add(m_LoadCategoryGroup);
            m_LoadCategoryButton = new RibbonMenuButton();
            m_LoadCategoryGroup.Items.Add(m_LoadCategoryButton);
            // Fills the menu that m_LoadCategoryButton was given just above; it must be in the
            // group before InitializeLoadCategories runs, because that method clears and refills
            // its items.
            InitializeLoadCategories();

            // The loadcase ribbon page is hosted in a Frame inside the category group, so it
            // appears next to the category menu button in the ribbon.
            m_LoadcaseRibbonPage = new LoadcaseRibbonPage(m_ViewModel);
            Frame frame = new Frame();
            m_LoadCategoryGroup.Items.Add(frame);
            frame.NavigationService.Navigate(m_LoadcaseRibbonPage);

            m_LoadComponentGroup = new RibbonGroup();
            m_LoadComponentGroup.Header = (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(128));
            aTab.Items.Add(m_LoadComponentGroup);
            // Builds twelve toggle buttons whose Tag runs from 0 to 11; the Tag is unboxed in
            // OnLoadComponentClick, so it must remain an int.
            m_LoadComponentButtons = new RibbonToggleButton[12];
            m_LoadComponentButtons[0] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(132),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(136)),
                Tag = 0
            };
            m_LoadComponentButtons[1] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(140),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(144)),
                Tag = 1
            };
            m_LoadComponentButtons[2] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(148),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(152)),
                Tag = 2
            };
            m_LoadComponentButtons[3] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(156),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(160)),
                Tag = 3
            };
            m_LoadComponentButtons[4] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(164),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(168)),
                Tag = 4
            };
            m_LoadComponentButtons[5] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(172),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(176)),
                Tag = 5
            };
            m_LoadComponentButtons[6] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(180),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(184)),
                Tag = 6
            };
            m_LoadComponentButtons[7] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(188),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(192)),
                Tag = 7
            };
            m_LoadComponentButtons[8] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(196),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(136)),
                Tag = 8
            };
            // Button 9 takes the same label and image indices as button 1 and differs only by its
            // Tag, so a click on it still reaches the view model as component 9.
            m_LoadComponentButtons[9] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(140),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(144)),
                Tag = 9
            };
            m_LoadComponentButtons[10] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(200),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(144)),
                Tag = 10
            };
            m_LoadComponentButtons[11] = new RibbonToggleButton
            {
                Label = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(204),
                LargeImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(208)),
                Tag = 11
            };

            // All buttons start unchecked and collapsed; m_LoadComponentButtons is handed to the
            // view model through SetRibbonControls at the end of this method.
            foreach (RibbonToggleButton button in m_LoadComponentButtons)
            {
                button.IsChecked = false;
                button.Visibility = Visibility.Collapsed;
                button.Click += OnLoadComponentClick;
                m_LoadComponentGroup.Items.Add(button);
            }

            m_LoadSizeGroup = new RibbonGroup();
            m_LoadSizeGroup.Header = (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(212));
            aTab.Items.Add(m_LoadSizeGroup);

            // The three size buttons have only small images and no labels; each forwards straight
            // to the view model, which owns the load size.
            RibbonButton increaseButton = new RibbonButton();
            increaseButton.SmallImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(216));
            increaseButton.Click += OnIncreaseLoadSizeClick;
            m_LoadSizeGroup.Items.Add(increaseButton);

            RibbonButton decreaseButton = new RibbonButton();
            decreaseButton.SmallImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(220));
            decreaseButton.Click += OnDecreaseLoadSizeClick;
            m_LoadSizeGroup.Items.Add(decreaseButton);

            RibbonButton defaultButton = new RibbonButton();
            defaultButton.SmallImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(224));
            defaultButton.Click += OnDefaultLoadSizeClick;
            m_LoadSizeGroup.Items.Add(defaultButton);

            // Runs after the loadcase page and all component buttons exist, so the view model
            // receives fully built controls.
            m_ViewModel.SetRibbonControls(m_LoadcaseRibbonPage, m_LoadComponentButtons);
            m_ViewViewModel.AddControlsToRibbonTab(aTab);
            m_PythonViewModel.AddControlsToRibbonTab(aTab);
        }

        /// <summary>
        /// Rebuilds the category menu from scratch and gives each MenuItem a numeric Tag, which
        /// OnLoadCategoryClick reads back. The resulting order is 0,7,1,2,3,10,4,5,6,8 for
        /// MetaPiping, 0,9,1,2,3,10,4,5 for Concrete with linked models, and 0,1,2,3,10,4,5 for
        /// Concrete without them. Items[0] is therefore always the tag 0 entry, which
        /// RibbonTabChange relies on. This method needs m_LoadCategoryButton from
        /// AddControlsToRibbonTab.
        /// </summary>
        private void InitializeLoadCategories()
        {
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(24))
            {
                return;
            }

            // Clearing first means repeated calls from ProjectChanged and StudyLinkChanged never
            // stack duplicate entries.
            m_LoadCategoryButton.Items.Clear();
            m_LoadCategoryButton.Items.Add(new MenuItem
            {
                Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(228),
                ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(232)),
                Tag = 0
            });

            // The tag 9 entry appears only for a Concrete study that has at least one entry in
            // ModelHelper.linkedModels.datas, which is why StudyLinkChanged rebuilds the menu.
            if (m_CurrentModule == ObdanixModule.Concrete && Obdanix.MetaPiping.Core.ModelHelper.linkedModels.datas.Count > 0)
            {
                m_LoadCategoryButton.Items.Add(new MenuItem
                {
                    Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(0),
                    ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(236)),
                    Tag = 9
                });
            }

            // Tag 7 is added only in a MetaPiping study and is placed directly after the tag 0
            // entry.
            if (m_CurrentModule == ObdanixModule.MetaPiping)
            {
                m_LoadCategoryButton.Items.Add(new MenuItem
                {
                    Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(240),
                    ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(244)),
                    Tag = 7
                });
            }

            // Tags 1, 2, 3, 10, 4 and 5 are offered in every module, in that order; the entries
            // for tags 10 and 4 share one image index.
            m_LoadCategoryButton.Items.Add(new MenuItem
            {
                Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(248),
                ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(252)),
                Tag = 1
            });
            m_LoadCategoryButton.Items.Add(new MenuItem
            {
                Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(256),
                ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(260)),
                Tag = 2
            });
            m_LoadCategoryButton.Items.Add(new MenuItem
            {
                Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(264),
                ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(268)),
                Tag = 3
            });
            m_LoadCategoryButton.Items.Add(new MenuItem
            {
                Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(272),
                ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(276)),
                Tag = 10
            });
            m_LoadCategoryButton.Items.Add(new MenuItem
            {
                Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(280),
                ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(276)),
                Tag = 4
            });
            m_LoadCategoryButton.Items.Add(new MenuItem
            {
                Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(284),
                ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(288)),
                Tag = 5
            });

            // Tags 6 and 8 are the last entries and exist only in a MetaPiping study.
            if (m_CurrentModule == ObdanixModule.MetaPiping)
            {
                m_LoadCategoryButton.Items.Add(new MenuItem
                {
                    Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(292),
                    ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(296)),
                    Tag = 6
                });
                m_LoadCategoryButton.Items.Add(new MenuItem
                {
                    Header = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(300),
                    ImageSource = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(304)),
                    Tag = 8
                });
            }

            // Handlers are attached after every entry has been added, so each freshly created item
            // gets exactly one Click subscription.
            foreach (MenuItem item in m_LoadCategoryButton.Items)
            {
                item.Click += OnLoadCategoryClick;
            }

            // The tree page exists only after FillItem has handled tab index 0; earlier calls skip
            // it, and it receives the menu on the next rebuild.
            if (m_LoadingTreePage != null)
            {
                m_LoadingTreePage.InitializeLoadCategories(m_LoadCategoryButton);
            }
        }

        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        /// <summary>
        /// Activates or deactivates the plug-in when the user switches ribbon tabs, comparing the
        /// new name with the stored translated name.
        /// </summary>
        public void RibbonTabChange(string aRibbonTabName)
        {
            if (!Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(28))
            {
                return;
            }

            // Entering this plug-in's tab assumes that FillItem has set both tab items and that
            // the selection and draw controllers are present; the else branch checks only
            // m_LoadingTabItem for null.
            if (aRibbonTabName == m_RibbonTabName)
            {
                m_LoadingTabItem.Visibility = Visibility.Visible;
                m_LoadingTreeTabItem.Visibility = Visibility.Visible;
                m_OnChangeTabItemVisibility(false);
                // Simulates a click on the first category entry, which is always tag 0, so the
                // component and size groups and the loading tab are shown on entry. The event args
                // are null, and OnLoadCategoryClick reads only the sender.
                OnLoadCategoryClick(m_LoadCategoryButton.Items[0], null);
                m_IsActive = true;
                // Turns off following the current selection type and sets study links visible in
                // both the draw and selection controllers. If the draw controller's showStudyLinks
                // flag is set, SwapStudyLinkVisibility is then called.
                m_SelectionController.FollowCurrentSelectionType = false;
                m_DrawController.DefineAllColorsAndTextures();
                m_DrawController.StudyLinksVisible = true;
                m_SelectionController.SetLinkVisibility(true);
                if (m_DrawController.showStudyLinks)
                {
                    m_DrawController.SwapStudyLinkVisibility();
                }

                m_ViewViewModel.UpdateToggleButtons();
                m_PythonViewModel.ShowControlTab(true);
                // Any module other than MetaPiping gets the Concrete help topic.
                if (m_CurrentModule == ObdanixModule.MetaPiping)
                {
                    m_Application.SetHelpTopic(HelpTopic.PIPE_STUDY_CODE_LOAD);
                }
                else
                {
                    m_Application.SetHelpTopic(HelpTopic.CONCRETE_STUDY_CODE_LOAD);
                }
            }
            else
            {
                // The Python control tab is hidden on every switch away, even before FillItem has
                // created the loading tab items.
                m_PythonViewModel.ShowControlTab(false);
                if (m_LoadingTabItem != null)
                {
                    m_LoadingTabItem.Visibility = Visibility.Collapsed;
                    m_LoadingTreeTabItem.Visibility = Visibility.Collapsed;
                    m_OnChangeTabItemVisibility(false);
                }

                // Clearing the flag stops SelectionChanged, DrawOverlay and ModelChangedByCommand
                // from reaching the view models.
                m_IsActive = false;
            }
        }

        public void HidingPage(string aPagename)
        {
        }

        public void ModelChanged(Model aModel, ModelType aModelType, bool aLoading = false)
        {
            // Only a non-null design model is forwarded; other model types and null are ignored.
            if (aModel != null && aModelType == ModelType.Design)
            {
                m_ViewModel.SetDesignModel(aModel);
            }
        }

        /// <summary>
        /// The host calls this once per tab index, up to the count returned by GetTabCount: index 0
        /// hosts the loading tree page, index 1 the loading page and index 2 the Python page. Any
        /// other index only stores the callback and invokes it.
        /// </summary>
        public void FillItem(int TabIndex, Image TabItemImage, Frame TabContent, Action OnChangeTabItemVisibility)
        {
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(32))
            {
                m_OnChangeTabItemVisibility = OnChangeTabItemVisibility;
                switch (TabIndex)
                {
                    case 0:
                        m_LoadingTreePage = new LoadingTreePage(m_ViewModel);
                        m_LoadingTreePage.TranslateAll();
                        m_ViewModel.SetLoadingTreePage(m_LoadingTreePage);
                        // The TabItem is taken as the parent of the frame, so the frame must sit
                        // directly in a TabItem, or the cast throws.
                        m_LoadingTreeTabItem = (TabItem)TabContent.Parent;
                        TabItemImage.Source = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(308));
                        TabContent.NavigationService.Navigate(m_LoadingTreePage);
                        // Each loading tab starts collapsed; RibbonTabChange and
                        // OnLoadCategoryClick make the tabs visible later.
                        m_LoadingTreeTabItem.Visibility = Visibility.Collapsed;
                        break;
                    case 1:
                        m_LoadingPage = new LoadingPage(m_ViewModel);
                        m_LoadingPage.TranslateAll();
                        m_ViewModel.SetLoadingPage(m_LoadingPage);
                        m_LoadingTabItem = (TabItem)TabContent.Parent;
                        TabItemImage.Source = WPFUtils.CreateBitmapImage(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(312));
                        TabContent.NavigationService.Navigate(m_LoadingPage);
                        m_LoadingTabItem.Visibility = Visibility.Collapsed;
                        break;
                    case 2:
                        m_PythonViewModel.FillItem(TabItemImage, TabContent);
                        break;
                }

                // Invoked once after every handled index, so the host can refresh its tab strip
                // after the visibility change.
                m_OnChangeTabItemVisibility(false);
            }
        }

        /// <summary>
        /// Reports three tabs, matching the three cases in FillItem; the name passed back is the
        /// untranslated text for index 112, the same index that AddRibbonTabToRibbon translates for
        /// m_RibbonTabName.
        /// </summary>
        public int GetTabCount(out string aRibbonTabName)
        {
            aRibbonTabName = Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(112);
            return 3;
        }

        /// <summary>
        /// Sets the help topic from the module and from which of this plug-in's pages was selected;
        /// any other page, including the Python page, goes to the Python view model with its open
        /// flag.
        /// </summary>
        public void SelectTab(Page aTabPage, bool aTabOpen)
        {
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(36))
            {
                return;
            }

            if (m_CurrentModule == ObdanixModule.MetaPiping)
            {
                if (aTabPage == m_LoadingTreePage)
                {
                    m_Application.SetHelpTopic(HelpTopic.PIPE_STUDY_CODE_LOAD_LOADCASE);
                }
                else if (aTabPage == m_LoadingPage)
                {
                    m_Application.SetHelpTopic(HelpTopic.PIPE_STUDY_CODE_LOAD);
                }
                else
                {
                    m_PythonViewModel.SelectTab(aTabPage, aTabOpen);
                }
            }
            else
            {
                if (aTabPage == m_LoadingTreePage)
                {
                    m_Application.SetHelpTopic(HelpTopic.CONCRETE_STUDY_CODE_LOAD_LOADCASE);
                }
                else if (aTabPage == m_LoadingPage)
                {
                    m_Application.SetHelpTopic(HelpTopic.CONCRETE_STUDY_CODE_LOAD);
                }
                else
                {
                    m_PythonViewModel.SelectTab(aTabPage, aTabOpen);
                }
            }
        }

        public void TranslateAll()
        {
            // Requires AddControlsToRibbonTab to have created these groups and buttons. Only the
            // first component button's label is retranslated here, and the view and Python view
            // models translate their own controls.
            m_SaveGroup.Header = m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(316));
            m_SaveButton.Label = m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(320));
            m_EditGroup.Header = m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(324));
            m_LoadComponentGroup.Header = m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(128));
            m_LoadComponentButtons[0].Label = m_Application.GetTranslated(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(132));
            m_PythonViewModel.TranslateAll();
            m_ViewViewModel.TranslateAll();
        }

        public void ApplicationStarted()
        {
            this.m_PythonViewModel.ApplicationStarted();
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
            m_ViewModel.SetSelectionController(aSelectionController);
            m_PythonViewModel.SetSelectionController(aSelectionController);
            m_ViewViewModel.SetSelectionController(aSelectionController);
        }

        /// <summary>
        /// Selection changes reach the loading and Python view models only while this plug-in's
        /// ribbon tab is active.
        /// </summary>
        public void SelectionChanged()
        {
            if (m_IsActive)
            {
                m_ViewModel.SelectionChanged();
                m_PythonViewModel.SelectionChanged();
            }
        }

        public void SelectionTypeChanged(SelectionType aSelectionType)
        {
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            m_ViewModel.SetSpecificationController(aSpecController);
            m_PythonViewModel.SetSpecificationController(aSpecController);
        }

        public void SpecificationChanged()
        {
        }

        public void SetLeftUpFrame(Frame aLeftUpFrame)
        {
            m_ViewModel.SetLeftUpFrame(aLeftUpFrame);
            m_PythonViewModel.SetLeftUpFrame(aLeftUpFrame);
        }

        public void SetDrawController(DrawController aDrawController)
        {
            m_DrawController = aDrawController;
            m_ViewModel.SetDrawController(aDrawController);
            m_ViewViewModel.SetDrawController(aDrawController);
        }

        /// <summary>
        /// The overlay is drawn only while the tab is active, so loads are not painted over other
        /// workspaces.
        /// </summary>
        public void DrawOverlay(object aScene)
        {
            if (m_IsActive)
            {
                m_ViewModel.DrawOverlay(aScene);
            }
        }

        /// <summary>
        /// Must run before AddControlsToRibbonTab, which asks this controller for the save, undo
        /// and redo buttons.
        /// </summary>
        public void SetCommandController(CommandController aCommandController)
        {
            m_CommandController = aCommandController;
            m_ViewModel.SetCommandController(aCommandController);
            m_PythonViewModel.SetCommandController(aCommandController);
        }

        public void ProjectChanged(ProjectModel aNewProject)
        {
            // The study type becomes the current module and is pushed to the view model and the
            // draw controller before InitializeLoadCategories, which reads m_CurrentModule to
            // choose the categories.
            Obdanix.MetaPiping.Core.StudyModel studyModel = aNewProject.GetCurrentStudy();
            m_CurrentModule = studyModel.Type;
            m_ViewModel.SetCurrentModule(m_CurrentModule);
            m_DrawController.currentModule = m_CurrentModule;
            InitializeLoadCategories();
            m_PythonViewModel.SetCurrentModule(m_CurrentModule);
            m_PythonViewModel.SetStudyDirectory(aNewProject.GetCurrentStudyDirectory());
            m_PythonViewModel.SetSolverName(studyModel.SolverName);
            // Runs after the module, study directory and solver name are set, so the Python ribbon
            // controls update from the new project's values.
            m_PythonViewModel.UpdateControlsInRibbonTab();
            // Reads the module back from the draw controller, which was assigned from
            // m_CurrentModule a few steps earlier, so the concrete button shows only for Concrete
            // studies.
            m_ViewViewModel.ShowConcreteButton(m_DrawController.currentModule == ObdanixModule.Concrete);
        }

        public void SetLayerController(LayerController aLayerController)
        {
            this.m_PythonViewModel.SetLayerController(aLayerController);
        }

        private void OnRedoClick(object sender, RoutedEventArgs e)
        {
        }

        private void OnUndoClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Views are refreshed after a command only when the tab is active and a command object is
        /// given; a null command is ignored.
        /// </summary>
        public void ModelChangedByCommand(Model aModel, BaseCommand aCommand)
        {
            if (m_IsActive && aCommand != null)
            {
                m_ViewModel.UpdateViewAfterCommand(aCommand);
            }
        }

        private void OnLoadComponentClick(object sender, RoutedEventArgs e)
        {
            // Uses e.Source instead of sender to get the toggle button, and its boxed int Tag (0
            // to 11) is the component index passed to the view model.
            RibbonToggleButton button = (RibbonToggleButton)e.Source;
            m_ViewModel.SelectLoadComponent((int)button.Tag);
        }

        private void OnIncreaseLoadSizeClick(object sender, RoutedEventArgs e)
        {
            m_ViewModel.IncreaseLoadSize();
        }

        private void OnDecreaseLoadSizeClick(object sender, RoutedEventArgs e)
        {
            m_ViewModel.DecreaseLoadSize();
        }

        private void OnDefaultLoadSizeClick(object sender, RoutedEventArgs e)
        {
            m_ViewModel.DefaultLoadSize();
        }

        /// <summary>
        /// Switches the ribbon and tabs to the chosen load category and tells the view model. For
        /// example, choosing the entry with Tag 3 collapses the component group, the size group and
        /// the loading tab, while Tag 10 shows them.
        /// </summary>
        private void OnLoadCategoryClick(object sender, RoutedEventArgs e)
        {
            if (Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.DefineInterpreter(40))
            {
                return;
            }

            // The sender must be one of the category MenuItems, either from a real click or from
            // the simulated call in RibbonTabChange; its Tag holds the category number.
            MenuItem item = sender as MenuItem;
            int category = (int)item.Tag;
            // Only categories 0, 7, 9 and 10 use per-component loads and load sizes, so only they
            // show those groups and the loading page tab.
            if (category == 0 || category == 7 || category == 9 || category == 10)
            {
                m_LoadComponentGroup.Visibility = Visibility.Visible;
                m_LoadSizeGroup.Visibility = Visibility.Visible;
                m_LoadingTabItem.Visibility = Visibility.Visible;
            }
            else
            {
                m_LoadComponentGroup.Visibility = Visibility.Collapsed;
                m_LoadSizeGroup.Visibility = Visibility.Collapsed;
                m_LoadingTabItem.Visibility = Visibility.Collapsed;
            }

            // The tree tab is shown for every category, and m_LoadingTabItem must already exist
            // from FillItem.
            m_LoadingTreeTabItem.Visibility = Visibility.Visible;
            m_OnChangeTabItemVisibility(false);
            m_LoadCategoryButton.LargeImageSource = item.ImageSource;
            // The group header becomes the chosen item's header followed by a fixed suffix, and
            // the menu button takes the item's image, so the ribbon shows the current category.
            m_LoadCategoryGroup.Header = (item.Header?.ToString() + Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(328));
            m_ViewModel.SetLoadcaseCategory(category);
        }

        /// <summary>
        /// Study links decide whether the Concrete-only tag 9 category is offered, so the menu is
        /// rebuilt on every link change.
        /// </summary>
        public void StudyLinkChanged()
        {
            InitializeLoadCategories();
        }
    }
}
