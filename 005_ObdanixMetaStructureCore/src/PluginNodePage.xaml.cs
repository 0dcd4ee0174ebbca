/*
 * Drives a WPF side page that proposes new nodes around a pipe node so a structure can attach to
 * it. SelectionChanged accepts exactly one selected node whose linked model is a piping study,
 * that has a valid restraint and a pipe, and that no NodeLink already uses; only then does it
 * store the node, pipe radius and pipe direction. AddSingleton turns the four check boxes and
 * distances into up to four points. DrawOverlay draws those points as squares, and FillSingleton
 * sends them to the command controller as one AddNodesCommand. The Set methods must supply the
 * application and controllers before InitializePage or SelectionChanged run, since both
 * dereference them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Obdanix.SDK;
using Obdanix.Controls;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Draw;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Pages;

using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

using Color = System.Drawing.Color;

namespace Obdanix.MetaStructure.Core
{
	/// <summary>
	/// Interaction logic for StructureNodePage.xaml
	/// </summary>
	public partial class StructureNodePage : Page, IObdanixLeftPage
	{

		private IObdanixApplication _Application;
		private SelectionController m_SelectionController;
		private DrawController _DrawController;
		private CommandController m_CommandController;
		private SpecController specController;

		private TitlePage m_TitlePage = null;
		private MessagePage messagePage = null;
		/// <summary>
		/// True between InitializePage and FinalizePage; SelectionChanged and DrawOverlay do
		/// nothing while it is false.
		/// </summary>
		private bool isActive = false;
		/// <summary>
		/// The validated pipe node; null whenever the current selection was rejected, which turns
		/// AddSingleton into a no-op.
		/// </summary>
		private Node selectedNode = null;

		private Model m_LinkedModel;

		private int m_LinkedStudyID = 0;
		/// <summary>
		/// Half the pipe section diameter; each candidate point lies at this radius plus the typed
		/// distance from the node centre, so distances are measured from the pipe surface.
		/// </summary>
		private Double m_PipeRadius = 0;

		/// <summary>
		/// Half the height H of the current beam section, written into all four distance boxes;
		/// e.g. H = 300 gives 150.
		/// </summary>
		private double _DefaultDistance = 0;

		/// <summary>
		/// Unit vector along the pipe's DL, set in SelectionChanged and used by AddSingleton to
		/// build the up and sideways axes.
		/// </summary>
		private Vector3D pipeDirection;
		/// <summary>
		/// Candidate node positions; rebuilt by AddSingleton, drawn by DrawOverlay and handed to
		/// AddNodesCommand by FillSingleton.
		/// </summary>
		private List<Point3D> _Points = new List<Point3D>();

		public StructureNodePage(CommandController aCommandController)
		{
			InitializeComponent();
			this.m_CommandController = aCommandController;
			// Title and description start empty; TranslateAll fills them once the application is
			// set.
			this.m_TitlePage = new TitlePage(string.Empty, string.Empty);
			TitleFrame.Navigate(this.m_TitlePage);
			this.messagePage = new MessagePage();
			MessageFrame.Navigate(this.messagePage);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetApplication(IObdanixApplication aApplication)
		{
			this._Application = aApplication;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetSelectionController(SelectionController aSelectionController)
		{
			this.m_SelectionController = aSelectionController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetDrawController(DrawController aDrawController)
		{
			this._DrawController = aDrawController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetCommandController(CommandController aCommandController)
		{
			this.m_CommandController = aCommandController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetSpecificationController(SpecController aSpecController)
		{
			this.specController = aSpecController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void TranslateAll()
		{
			// Needs SetApplication first; every visible text comes from the application's
			// translation keys.
			m_TitlePage.SetTitle(this._Application.GetTranslated("TRANS_STRUCTNODE_TITLE"));
			m_TitlePage.SetDescription(this._Application.GetTranslated("TRANS_STRUCTNODE_PAGE_DESC"));
			messagePage.SetMessage(this._Application.GetTranslated("TRANS_STRUCTNODE_NOTVALID"));
			CreateButton.Content = this._Application.GetTranslated("TRANS_CREATE");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void InitializePage()
		{
			isActive = true;

			// Each distance box shows the model's length unit as a tooltip, and ShowOnDisabled
			// keeps it showing while a box is disabled.
			TopTextBox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
			BottomTextBox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
			LeftTextBox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);
			RightTextBox.ToolTip = m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);

			TopTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
			BottomTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
			LeftTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
			RightTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);

			// Validates at once so the page reflects the selection that was current when it
			// opened.
			SelectionChanged();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FinalizePage()
		{
			if(_DrawController != null)
			{
				// Requests a redraw of the scene; once isActive is false, DrawOverlay draws no
				// squares.
				_DrawController.InvalidateScene(false);
			}
			isActive = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SelectionChanged()
		{
			// These early returns skip the reset below, so selectedNode and _Points keep their
			// previous values.
			if(m_SelectionController == null || _DrawController == null)
			{
				return;
			}
			if(specController == null || specController.currentPipingValues.MKS_SpecBeamSection == null)
			{
				return;
			}
			if(!isActive)
			{
				return;
			}

			// Reset all state before validating. If the selection turns out invalid, no stale node
			// or points survive, and AddSingleton does nothing while selectedNode is null.
			selectedNode = null;
			m_LinkedModel = null;
			m_LinkedStudyID = 0;
			_Points.Clear();
			m_PipeRadius = 0;
			_DefaultDistance = specController.currentPipingValues.MKS_SpecBeamSection.H / 2;

			// Defaults to the not-valid message with the inputs hidden; only the fully validated
			// branch below shows MainPanel and collapses the message frame.
			MessageFrame.Height = 40;
			messagePage.SetMessage(_Application.GetTranslated("TRANS_STRUCTNODE_NOTVALID"));
			MainPanel.Visibility = Visibility.Hidden;
			CreateButton.Visibility = Visibility.Visible;

			Node node;
			if((m_SelectionController.selectedList.Count == 1) && ((node = m_SelectionController.selectedList[0] as Node) != null))
			{
				m_LinkedModel = ModelHelper.getLinkedModelWithSelection(node);
				// Only nodes whose linked model is a piping study are accepted.
				if(m_LinkedModel != null && ModelHelper.getLinkedModelType(m_LinkedModel) == ObdanixModule.Piping)
				{
					List<Restraint> validRestraintOnNode = ModelHelper.GetValidRestraintOnNode(node, m_LinkedModel);
					Piping pipingOnNode = ModelHelper.FindFirstPipingOnNode(node);
					if(validRestraintOnNode.Count > 0 && pipingOnNode != null)
					{
						// A node already used as the external node of a NodeLink is refused with
						// its own message, and selectedNode stays null.
						if(FindNodeLinkOf(node) != null)
						{
							messagePage.SetMessage(_Application.GetTranslated("TRANS_STRUCTNODE_EXISTS"));
						}
						else
						{
							selectedNode = node;
							m_LinkedStudyID = ModelHelper.getLinkedModelStudyID(m_LinkedModel);

							MessageFrame.Height = 0;
							MainPanel.Visibility = Visibility.Visible;

							// Every direction starts enabled at the default distance, so the first
							// AddSingleton call yields four points.
							TopCheckBox.IsChecked = true;
							BottomCheckBox.IsChecked = true;
							LeftCheckBox.IsChecked = true;
							RightCheckBox.IsChecked = true;

							TopTextBox.Text = _DefaultDistance.ToString();
							BottomTextBox.Text = _DefaultDistance.ToString();
							LeftTextBox.Text = _DefaultDistance.ToString();
							RightTextBox.Text = _DefaultDistance.ToString();

							// E.g. a diameter of 200 gives a radius of 100.
							m_PipeRadius = pipingOnNode.Section.Diameter / 2;
							pipeDirection = new Vector3D(pipingOnNode.DL.X, pipingOnNode.DL.Y, pipingOnNode.DL.Z);
							pipeDirection.Normalize();

							// Builds the initial points; AddSingleton does not use its sender or
							// event arguments.
							AddSingleton(null, null);
						}
					}
				}
			}

			// Shows the pipe radius with the length unit; after a rejected selection it reads 0.
			RayTextBlock.Text = String.Format(_Application.GetTranslated("TRANS_STRUCTNODE_RAY") + " {0} ", m_PipeRadius) + m_SelectionController.model.Units.GetUnitLabel(UNIT.Length);

			_DrawController.InvalidateScene(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private NodeLink FindNodeLinkOf(Node aNode)
		{
			// This is a linear scan over all model links, returning the first NodeLink whose
			// external node is aNode.
			foreach(Link link in m_SelectionController.model.Links)
			{
				NodeLink nodeLink;
				if((nodeLink = (link as NodeLink)) != null)
				{
					if(nodeLink.ExternalNode == aNode)
					{
						return nodeLink;
					}
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FillSingleton(object sender, RoutedEventArgs e)
		{
			// Returns only when no node is selected and points remain; otherwise it goes on with
			// whatever _Points holds.
			if((selectedNode == null) && (_Points.Count > 0))
			{
				return;
			}

			bool nodeExists = false;
			// A single candidate within 1E-09 of an existing model node blocks the whole creation,
			// not just that point.
			foreach(Point3D point in _Points)
			{
				if(ModelHelper.FindNode(m_SelectionController.model, point.X, point.Y, point.Z, 1E-09) != null)
				{
					nodeExists = true;
					break;
				}
			}

			if(!nodeExists)
			{
				// All points go into one command, and the _Points list instance itself is passed
				// rather than a copy made here.
				AddNodesCommand aAdditionCommand = new AddNodesCommand(m_SelectionController.model, _Points, this.specController.currentPipingValues);

				this.m_CommandController.AddCommand(aAdditionCommand);
				// Clearing the selection and notifying the plugins ends the current node selection
				// once the command is added.
				m_SelectionController.UnselectList();
				m_SelectionController.NotifyAllPluginsFromSelectionChanged();
			}
			else
			{
				MessageBox.Show(_Application.GetTranslated("TRANS_STRUCTNODE_NOTVALID"));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DrawOverlay(object aScene)
		{
			if(isActive)
			{
				foreach(Point3D point in _Points)
				{
					// One black square of size 10 is drawn per candidate point, and only while the
					// page is active.
					_DrawController.DrawSquareOverlay(point.X, point.Y, point.Z, 10, Color.Black, 1f);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSingleton(object sender, RoutedEventArgs e)
		{
			if(selectedNode == null)
			{
				return;
			}

			// An unchecked direction hides its distance box and adds no point.
			TopTextBox.Visibility = TopCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
			BottomTextBox.Visibility = BottomCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
			LeftTextBox.Visibility = LeftCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
			RightTextBox.Visibility = RightCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;

			_Points.Clear();

			// The model's vertical axis: Z when ZVertical is set, otherwise Y.
			Vector3D stepVector = m_SelectionController.model.ZVertical ? _DrawController.AxisZ : _DrawController.AxisY;

			// pipeDirection × vertical is horizontal and normal to the pipe; with pipe (1,0,0) and
			// vertical (0,0,1) it gives (0,-1,0).
			Vector3D onFlatVector = Vector3D.CrossProduct(pipeDirection, stepVector);
			// A pipe parallel to the vertical axis gives a zero cross product, so the X axis is
			// used as the sideways direction instead.
			if(onFlatVector.Length == 0)
			{
				onFlatVector = new Vector3D(1, 0, 0);
			}
			onFlatVector.Normalize();

			// Normal to both the sideways axis and the pipe; in the example above, (0,-1,0) ×
			// (1,0,0) = (0,0,1), which points up.
			Vector3D upVector = Vector3D.CrossProduct(onFlatVector, pipeDirection);

			double d;
			// Each point is node + axis × (radius + d); e.g. node (0,0,0), radius 100, d 150 and
			// up (0,0,1) give top (0,0,250). Bottom and Right use the negated axis, and text that
			// fails to parse drops that point without a message.
			if(TopCheckBox.IsChecked.Value && double.TryParse(TopTextBox.Text, out d))
			{
				_Points.Add(new Point3D(selectedNode.Coor.X + upVector.X * (m_PipeRadius + d), selectedNode.Coor.Y + upVector.Y * (m_PipeRadius + d), selectedNode.Coor.Z + upVector.Z * (m_PipeRadius + d)));
			}
			if(BottomCheckBox.IsChecked.Value && double.TryParse(BottomTextBox.Text, out d))
			{
				_Points.Add(new Point3D(selectedNode.Coor.X - upVector.X * (m_PipeRadius + d), selectedNode.Coor.Y - upVector.Y * (m_PipeRadius + d), selectedNode.Coor.Z - upVector.Z * (m_PipeRadius + d)));
			}
			if(LeftCheckBox.IsChecked.Value && double.TryParse(LeftTextBox.Text, out d))
			{
				_Points.Add(new Point3D(selectedNode.Coor.X + onFlatVector.X * (m_PipeRadius + d), selectedNode.Coor.Y + onFlatVector.Y * (m_PipeRadius + d), selectedNode.Coor.Z + onFlatVector.Z * (m_PipeRadius + d)));
			}
			if(RightCheckBox.IsChecked.Value && double.TryParse(RightTextBox.Text, out d))
			{
				_Points.Add(new Point3D(selectedNode.Coor.X - onFlatVector.X * (m_PipeRadius + d), selectedNode.Coor.Y - onFlatVector.Y * (m_PipeRadius + d), selectedNode.Coor.Z - onFlatVector.Z * (m_PipeRadius + d)));
			}

			this._DrawController.InvalidateScene(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SpecificationChanged()
		{
			// A specification change can alter the beam height H, so the whole validation and
			// point layout are redone.
			this.SelectionChanged();
		}

	}
}
