/*
 * Runs a side panel that adds a branch at a selected piping node, or adds or modifies a tee there.
 * The constructor places five child pages in their frames. The host then supplies the application
 * and controllers through the Set methods, and InitializePage and FinalizePage mark when the page
 * is active. SelectionChanged reads the tee status of a single selected node from the tee page,
 * then shows either the modify button, the orientation and next-node frames, or a message. The
 * orientation page calls back into AddBranch, and the modify button queues an add-tee or
 * modify-tee command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Layers;
using Obdanix.SDK;

namespace Obdanix.MetaPiping.Pages
{
	/// <summary>
	/// Logique d'interaction pour BranchPage.xaml
	/// </summary>
	public partial class BranchPage : Page, Conception.IObdanixLeftPage
	{

        /// <summary>
        /// Each child page is created once and shown in its frame, and the orientation page gets
        /// AddBranch as its callback.
        /// </summary>
        public BranchPage(CommandController aCommandController)
        {
            InitializeComponent();
            m_CommandController = aCommandController;
            m_TitleFrame = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(m_TitleFrame);
            m_MessageFrame = new MessagePage();
            MessageFrame.NavigationService.Navigate(m_MessageFrame);
            m_TeeFrame = new TeePage();
            TeeFrame.NavigationService.Navigate(m_TeeFrame);
            m_NextNodeFrame = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(m_NextNodeFrame);
            m_OrientationFrame = new OrientationPage(AddBranch);
            OrientationFrame.NavigationService.Navigate(m_OrientationFrame);
            // These heights are read from the layout before SelectionChanged first sets the frames
            // to 0, so they can be restored later.
            m_OrientationFrameHeight = OrientationFrame.Height;
            m_NextNodeFrameHeight = NextNodeFrame.Height;
        }
		private IObdanixApplication m_Application { get; set; }

		private CommandController m_CommandController { get; set; }

		private DrawController m_DrawController { get; set; }
		private SpecController m_SpecController { get; set; }
		private SelectionController m_SelectionController { get; set; }
		private LayerController m_LayerController { get; set; }

		private TitlePage m_TitleFrame;
		private MessagePage m_MessageFrame;
		private TeePage m_TeeFrame;
		private NextNodePage m_NextNodeFrame;
		private OrientationPage m_OrientationFrame;

		/// <summary>
		/// Set by InitializePage and cleared by FinalizePage. SelectionChanged, DrawOverlay and
		/// MouseDownWithSelection do nothing while it is false.
		/// </summary>
		private bool pageLoaded;
		private double m_OrientationFrameHeight;
		private double m_NextNodeFrameHeight;

		/// <summary>
		/// Called by the conception when activating the workbench 
		/// </summary>
		/// <param name="application"></param>
		public void SetApplication(IObdanixApplication application)
		{
			// The tee, next-node and orientation pages get the application. The title and message
			// pages only get translated text through TranslateAll.
			m_Application = application;
			m_TeeFrame.SetApplication(application);
			m_NextNodeFrame.SetApplication(application);
			m_OrientationFrame.SetApplication(application);
		}

		/// <summary>
		/// Called by the conception when activating the workbench 
		/// </summary>
		/// <param name="aSelectionController"></param>
		public void SetSelectionController(SelectionController aSelectionController)
		{
			// Only the tee and orientation pages get the selection controller.
			m_SelectionController = aSelectionController;
			m_TeeFrame.SetSelectionController(m_SelectionController);
			m_OrientationFrame.SetSelectionController(m_SelectionController);
		}

		/// <summary>
		/// Called by the conception when activating the workbench 
		/// </summary>
		/// <param name="aDrawController"></param>
		public void SetDrawController(DrawController aDrawController)
		{
			m_DrawController = aDrawController;
			m_OrientationFrame.SetDrawController(aDrawController);
		}

		/// <summary>
		/// Called by the conception when activating the workbench 
		/// </summary>
		/// <param name="aSpecController"></param>
		public void SetSpecificationController(SpecController aSpecController)
		{
			m_SpecController = aSpecController;
			m_TeeFrame.SetSpecificationController(m_SpecController);
		}

		/// <summary>
		/// 	Called by the conception when activating the workbench 
		/// </summary>
		/// <param name="aLayerController"></param>
		public void SetLayerController(LayerController aLayerController)
		{
			m_LayerController = aLayerController;
		}

		public void TranslateAll()
		{
			// m_Application is used here without a null check, so SetApplication must run before
			// TranslateAll.
			m_TitleFrame.Title.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(236));
			m_TitleFrame.Description.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(444));
			m_MessageFrame.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(448)); 
			m_TeeFrame.TranslateAll();
			m_NextNodeFrame.TranslateAll();
			m_OrientationFrame.TranslateAll();
		}

		public void InitializePage()
		{
			// The flag is set before SelectionChanged runs, because SelectionChanged returns at
			// once while pageLoaded is false. The orientation page is not set up here;
			// SelectionChanged sets it up for each node.
			pageLoaded = true;
			m_TeeFrame.InitializePage();
			m_NextNodeFrame.InitializePage();
			SelectionChanged();
		}

		public void FinalizePage()
		{
			// The child pages are finalized in the reverse of the orientation, next-node, tee
			// order, and the flag is cleared last.
			m_OrientationFrame.FinalizePage();
			m_NextNodeFrame.FinalizePage();
			m_TeeFrame.FinalizePage();
			pageLoaded = false;
		}

		/// <summary>
		/// Set only when exactly one Node is selected. AddBranch and btModifyClick return early
		/// while it is null.
		/// </summary>
		private Node selectedNode;

		public void SelectionChanged()
		{
			if (m_SelectionController == null)
			{
				return;
			}
			if (!pageLoaded)
			{
				return;
			}

			// Resets the panel: no message, branch panel visible, orientation inactive and
			// collapsed, next-node frame collapsed, modify hidden. The branches below reopen only
			// what fits the selection.
			selectedNode = null;
			MessageFrame.Height = 0;
			BranchPanel.Visibility = Visibility.Visible;
			m_OrientationFrame.SetActive(false);
			OrientationFrame.Height = 0;
			NextNodeFrame.Height = 0;
			Modify.Visibility = Visibility.Hidden;

			if (m_SelectionController.selectedList.Count == 1)
			{
				var node = m_SelectionController.selectedList[0] as Node;
				if (node != null)
				{
					selectedNode = node;
					// The tee page must refresh first, because the NodeTeeStatus checks below read
					// its result.
					m_TeeFrame.SelectionChanged();
					if (m_TeeFrame.NodeTeeStatus == NodeTeeStatus.Tee)
					{
						Modify.Visibility = Visibility.Visible;
					}
					else if (m_TeeFrame.NodeTeeStatus == NodeTeeStatus.ThreePipesRegular || m_TeeFrame.NodeTeeStatus == NodeTeeStatus.TwoPipesRegular)
					{
						// With two or three regular pipes, the saved heights are restored and the
						// orientation page starts at the node's coordinates so a branch can be
						// placed.
						OrientationFrame.Height = m_OrientationFrameHeight;
						m_OrientationFrame.InitializePage(selectedNode.Coor.X, selectedNode.Coor.Y, selectedNode.Coor.Z, false);
						m_OrientationFrame.SetActive(true);
						NextNodeFrame.Height = m_NextNodeFrameHeight;
					}
					else if (m_TeeFrame.NodeTeeStatus == NodeTeeStatus.ThreePipesNonRegular)
					{
						if (m_Application != null)
						{
							m_MessageFrame.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(448));
						}
						MessageFrame.Height = 40;
						BranchPanel.Visibility = Visibility.Hidden;
					}
					else
					{
						Modify.Visibility = Visibility.Visible;
					}
				}
				else
				{
					// The single selected object is not a Node, so only the message is shown.
					if (m_Application != null)
					{
						m_MessageFrame.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(448));
					}
					MessageFrame.Height = 40;
					BranchPanel.Visibility = Visibility.Hidden;
				}
			}
			else
			{
				// No object or several objects are selected.
				if (m_Application != null)
				{
					m_MessageFrame.Message.Text = m_Application.GetTranslated(ParamsDatabaseConfig.HiddenString(448));
				}
				MessageFrame.Height = 40;
				BranchPanel.Visibility = Visibility.Hidden;
			}

			// Asks for a redraw of the scene so the overlay matches the new panel state.
			m_DrawController.InvalidateScene(false);
		}

		public void DrawOverlay(object aScene)
		{
			if (!pageLoaded)
			{
				return;
			}
			if (m_DrawController == null)
			{
				return;
			}
			// Only the orientation page draws into the overlay, using the draw controller's Z
			// axis.
			m_OrientationFrame.DrawOverlay(aScene, null, m_DrawController.AxisZ);
		}

		public void SpecificationChanged()
		{
			// A specification change rebuilds the panel the same way a selection change does.
			SelectionChanged();
		}

		private void AddBranch(double teeCrossing, double nodeCrossing, double aFeedNodedistance, Node aNode)
		{
			if (selectedNode == null)
			{
				return;
			}
			// The tee values are read before the next-node properties are written into the current
			// piping values. If that write fails, no command is created.
			CurrentTeeValues currentTeeValues = m_TeeFrame.GetTeeValuesInMKS();
			if (!m_NextNodeFrame.SetPropertiesToCurrentPipingValues(m_SelectionController.model, m_SpecController.currentPipingValues))
			{
				return;
			}
			// The selection type is set to All while the command is added, then set back to Node.
			m_SelectionController.SetSelectionType(SelectionType.All);
			AddBranchCommand comm = null;
			comm = new AddBranchCommand(m_SelectionController.model, m_TeeFrame.Tee, aNode, teeCrossing, nodeCrossing, aFeedNodedistance, currentTeeValues, m_SpecController.currentPipingValues);
			m_CommandController.AddCommand(comm);
			m_SelectionController.SetSelectionType(SelectionType.Node);
			m_SelectionController.UnselectList();
			m_SelectionController.NotifyAllPluginsFromSelectionChanged();
			// After the branch is added, the next-node page is reloaded from the current piping
			// values.
			m_NextNodeFrame.InitializeCurrentPipingValues(m_SpecController.currentPipingValues);
		}

		private void btModifyClick(object sender, RoutedEventArgs e)
		{
			if (selectedNode == null)
			{
				return;
			}
			CurrentTeeValues currentTeeValues = m_TeeFrame.GetTeeValuesInMKS();
			// An existing tee (status Tee) is modified, and any other status adds a new tee. The
			// button is visible only for Tee and for statuses not matched earlier in
			// SelectionChanged.
			switch (m_TeeFrame.NodeTeeStatus)
			{
				default:
					AddTeeCommand addcomm = null;
					addcomm = new AddTeeCommand(m_SelectionController.model, m_TeeFrame.Tee, currentTeeValues);
					m_CommandController.AddCommand(addcomm);
					break;
				case NodeTeeStatus.Tee:
					ModifyTeeCommand modifcomm = null;
					modifcomm = new ModifyTeeCommand(m_SelectionController.model, m_TeeFrame.Tee, currentTeeValues);
					m_CommandController.AddCommand(modifcomm);
					break; 
			}
			// Clears the selection and notifies the plugins, the same as after AddBranch.
			m_SelectionController.UnselectList();
			m_SelectionController.NotifyAllPluginsFromSelectionChanged();
		}

		public void MouseDownWithSelection(object aSelectedObject)
		{
			if (pageLoaded == true)
			{
				// Mouse picks are passed on only while the page is loaded.
				m_OrientationFrame.MouseDownWithSelection(aSelectedObject);
			}
		}
	}
}
