using Obdanix.Graph.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.SDK;
using Obdanix.Supervisor.Properties;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;

namespace Obdanix.Supervisor
{
    /// <summary>
    /// Plugin entry point. The host calls SetApplication first, then ApplicationStarted, and only
    /// after that the ribbon and setting callbacks, because those depend on mApplication and the
    /// setting page.
    /// </summary>
    public class Supervisor : IObdanixPlugin, IObdanixTranslatable, IObdanixStartApplicationObserver, IObdanixRibbonObserver, IObdanixSettingItemObserver
    {
        IObdanixApplication mApplication = null;

        SupervisorViewModel mSupervisorViewModel = null;

        /// <summary>
        /// Translated tab caption stored by AddRibbonTabToRibbon. AddControlsToRibbonTab matches on
        /// it, so that call has to come first.
        /// </summary>
        string mTabRibbon;

        RibbonButton mRibbonButton = null;

        SupervisorSettingPage mSupervisorSettingPage = null;

        public Supervisor()
        {
            mSupervisorViewModel = new SupervisorViewModel();
            mSupervisorSettingPage = new SupervisorSettingPage();
        }

        #region IObdanixPlugIn

        //- plugin visible name.
        public string Title => Resources.Title;

        //- plugin description.
        public string Description => Resources.Description;

        #endregion IObdanixPlugIn

        #region IObdanixSettingItemObserver
        //- It returns the name of the registered setting page
        string GetSettingItemName()
        {
            // Key that SelectSettingItem and GetSettingItem32x32BitmapImage compare against with
            // an exact, case-sensitive match.
            return "Supervisor";
        }

        #endregion IObdanixSettingItemObserver

        #region IObdanixPlugIn

        //- The plugins purpose is to be a producer of an instance of IObdanixApplication,
        //- IObdanixController and IObdanixModuleObserver.This instance forms the root of typical plugin implementation.
        //- All other internal controllers of the plugin are managed by IObdanixApplication instance.
        public void SetApplication(IObdanixApplication aApplication)
        {
            mApplication = aApplication;

            // This uses mSupervisorViewModel before anything else here touches it, so it has to
            // exist already.
            mSupervisorViewModel.SetApplication(aApplication);

            mApplication.GetSettingsController().AddSettingItemControl(GetSettingItemName());
        }

        #endregion IObdanixPlugIn

        #region IObdanixTranslatable

        //- Called from Main application when application language changes.
        public void TranslateAll()
        {
            mSupervisorSettingPage.TranslateAll();
        }

        #endregion IObdanixTranslatable

        #region IObdanixStartApplicationObserver

        //- Called when the application is started and all plugins have been loaded.
        // This allows the plugin to query for loaded plugins to make connections between plugins if
        // needed. For example, the plugin might need to provide data for other plugins.
        public void ApplicationStarted()
        {
            // The setting page creates its data folder and fills its subpages here. The host hands
            // over its application only after all plugins have loaded.
            mSupervisorSettingPage.SetApplication(mApplication);
        }

        #endregion IObdanixStartApplicationObserver

        #region IObdanixRibbonObserver

        //- Called when ribbon tab is going to be added
        public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
            // Stores the translated text and not the resource key, so the later tab-name
            // comparison happens in the current UI language.
            mTabRibbon = mApplication.GetTranslated(Resources.TabRibbonText);
        }

        //- Called when ribbon tab is going to be added
        public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
        {
            // The tab name arrives translated. If the language changes after AddRibbonTabToRibbon,
            // the two no longer match and no button gets added.
            if (aRibbonTabName == mTabRibbon)
            {
                // Matches the group header by substring and does not translate it. If no header
                // contains the untranslated text, the button is silently skipped.
                RibbonGroup lGroup = aTab.Items.OfType<RibbonGroup>().FirstOrDefault(i => i.Header?.ToString().Contains(Resources.RibbonGroupHeader) ?? false);

                if (lGroup != null)
                {
                    //-create ui object
                    mRibbonButton = new RibbonButton();
                    mRibbonButton.Label = mApplication.GetTranslated(Resources.ButtonName);

                    mRibbonButton.LargeImageSource = WPFUtils.CreateBitmapImage(Resources.ButtonNewImage);

                    mRibbonButton.Click += OnSupervisorButtonClick;

                    //- add button to group
                    lGroup.Items.Add(mRibbonButton);
                }
            }
        }

        #endregion IObdanixRibbonObserver

        #region IObdanixRibbonObserver

        //- Called when ribbon tab is going to be changed into aRibbonTabName
        public void PreviewRibbonTabChange(string aRibbonTabName)
        {
        }

        //- Called when ribbon tab is going to be changed into aRibbonTabName
        public void RibbonTabChange(string aRibbonTabName)
        {
        }

        #endregion IObdanixRibbonObserver

        #region IObdanixPageObserver

        //- Called when aController is going to be changed into aPagename
        public void HidingPage(string aPagename)
        {
        }

        #endregion IObdanixPageObserver

        #region Callback

        void OnSupervisorButtonClick(object sender, RoutedEventArgs e)
        {
            mSupervisorViewModel.ShowSupervisor();
        }

        #endregion Callback

        #region IObdanixSettingItemObserver

        //- Called when a setting item from plugin is selected
        public void SelectSettingItem(string aSettingItemName, Frame aContentFrame)
        {
            // Any other setting item name is ignored, so other plugins' items fall through.
            if (aSettingItemName == GetSettingItemName())
            {
                // Navigates first and updates afterwards, so the page refreshes while it is the
                // frame's content.
                aContentFrame.NavigationService.Navigate(mSupervisorSettingPage);

                mSupervisorSettingPage.Update();
            }
        }

        /// <summary>
        /// Get 32x32 bitmap image.
        /// </summary>
        /// <param name="aSettingItemName">Setting item name.</param>
        /// <returns>BitmapImage.</returns>
        public BitmapImage GetSettingItem32x32BitmapImage(string aSettingItemName)
        {
            if (aSettingItemName == GetSettingItemName())
            {
                BitmapImage lImage = new BitmapImage();
                lImage.BeginInit();
                // A relative URI resolves against the application base, so the icon must ship at
                // that relative path.
                lImage.UriSource = new Uri(Resources.IconImage, UriKind.Relative);
                lImage.EndInit();

                return lImage;
            }

            // Null tells the host this plugin has no icon for that item.
            return null;
        }

        //- Called when new settings needs to updated.
        public void UpdateSettings() => mSupervisorSettingPage.Update();

        #endregion IObdanixSettingItemObserver
    }

    #region StudyGraphNode

    /// <summary>
    /// Diagram node for a study. It carries a child text shape that shows the hash label.
    /// </summary>
    public class StudyGraphNode : BaseGraphNode
    {
        #region Variables

        private IObdanixApplication mApp;

        private GraphNodeText mGraphNodeTextHash;
        private ProjectViewModel projectViewModel;
        private StudyModel mStudyModel;
        private GraphNodeModel mGraphNodeModel;
        public GraphNode studyNode;

        private Action mUpdateNodeModel;

        private Action<bool> mOnPropertyChanged;

        /// <summary>
        /// Called with the parent node name and the hash label text to build a child name. That
        /// name has to be unique on the canvas.
        /// </summary>
        private Func<string, string, string> mCombineName;

        #endregion Variables

        #region Methods

        public StudyGraphNode(IObdanixApplication aApp, Func<string, string, string> aCombineName, Action<bool> aOnPropertyChanged, Action aUpdateNodeModel, GraphNodeModel aGraphNodeModel)
        {
            mApp = aApp;
            mCombineName = aCombineName;
            mOnPropertyChanged = aOnPropertyChanged;
            mUpdateNodeModel = aUpdateNodeModel;
            mGraphNodeModel = aGraphNodeModel;
            studyNode = new GraphNode();
            studyNode.SpecialTag = this;
            studyNode.Tag = aGraphNodeModel.NodeTag;
            studyNode.Name = aGraphNodeModel.NodeName;
            studyNode.Position = new Point(aGraphNodeModel.NodeX, aGraphNodeModel.NodeY - 36);
        }

        /// <summary>
        /// Builds or creates a node on the canvas.
        /// </summary>
        public void BuildNode()
        {
            // Creates an hash text node to display on the canvas, with these parameters
            // The positions of these nodes are automatically generated
            mGraphNodeTextHash = new GraphNodeText(Resources.Hash, studyNode);

            // Creates a name identifier for the node
            mGraphNodeTextHash.Tag = Resources.Hash;

            // Combines the nodes arguments of the parent node and the hash nodes for effect
            mGraphNodeTextHash.Name = mCombineName(studyNode.Name, Resources.Hash);

            // Shows this node graphically on the canvas
            studyNode.AddShape(mGraphNodeTextHash);
        }

        /// <summary>
        /// Occurs when the node processes an event from the canvas.
        /// Use to process node Events.
        /// </summary>
        /// <param name="source">The corresponding objects triggered by the event.</param>
        public override void OnInitializeObject(object source)
        {
            // The comparisons use reference identity, so this works only after BuildNode has
            // assigned mGraphNodeTextHash and studyNode is set.
            if (source == studyNode)
            {
                studyNode.SetHeader(Resources.StudyGraphNodeText);
            }
            else if (source == mGraphNodeTextHash)
            {
                // Set your graph nodes name here
                mGraphNodeTextHash.Title.Text = Resources.Hash;
            }
        }

        /// <summary>
        /// Set the study directory based on the provided file path.
        /// Open the view model with this specific directory.
        /// </summary>
        /// <param name="aStudyDirectory"></param>
        public void SetStudy(string aStudyDirectory)
        {
            string lProjectDirectory = string.Empty;

            // The argument is the study folder path, and its parent folder is the project. For
            // example, "C:\P\S1" opens project "C:\P" and looks up study "S1".
            lProjectDirectory = Path.GetDirectoryName(aStudyDirectory);

            //- check using view model
            projectViewModel = new ProjectViewModel(mApp);

            projectViewModel.OpenProject(lProjectDirectory);

            // The study is looked up by folder name inside the opened project. A trailing
            // separator would make the name empty.
            mStudyModel = projectViewModel.GetStudy(Path.GetFileName(aStudyDirectory));
        }

        public override void SetNewPosition()
        {
            mGraphNodeModel.NodeX = studyNode.Position.X;

            // The stored Y sits 36 units below the displayed position. For example, Position.Y 100
            // is stored as 136.
            mGraphNodeModel.NodeY = studyNode.Position.Y + 36;

            // Persists the model. It must run after both coordinates are written.
            mUpdateNodeModel();
        }

        #endregion Methods
    }

    #endregion StudyGraphNode
}
