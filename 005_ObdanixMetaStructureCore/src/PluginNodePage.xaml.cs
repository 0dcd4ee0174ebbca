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

		private IObdanixApplication _PropertyBroadcaster;
		private SelectionController m_ListenerBroadcaster;
		private DrawController _StateBroadcaster;
		private CommandController m_StubBroadcaster;
		private SpecController producerBroadcaster;

		private TitlePage m_AuthenticationBroadcaster = null;
		private MessagePage decoratorBroadcaster = null;
		private bool containerBroadcaster = false;
		private Node regBroadcaster = null;

		private Model m_ParamsBroadcaster;

		private int m_ConfigurationBroadcaster = 0;
		private Double m_ConfigBroadcaster = 0;

		private double _ExceptionBroadcaster = 0;

		private Vector3D statusBroadcaster;
		private List<Point3D> _PublisherBroadcaster = new List<Point3D>();

		public StructureNodePage(CommandController aCommandController)
		{
			InitializeComponent();
			this.m_StubBroadcaster = aCommandController;
			this.m_AuthenticationBroadcaster = new TitlePage(string.Empty, string.Empty);
			TitleFrame.Navigate(this.m_AuthenticationBroadcaster);
			this.decoratorBroadcaster = new MessagePage();
			MessageFrame.Navigate(this.decoratorBroadcaster);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetApplication(IObdanixApplication aApplication)
		{
			this._PropertyBroadcaster = aApplication;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetSelectionController(SelectionController aSelectionController)
		{
			this.m_ListenerBroadcaster = aSelectionController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetDrawController(DrawController aDrawController)
		{
			this._StateBroadcaster = aDrawController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetCommandController(CommandController aCommandController)
		{
			this.m_StubBroadcaster = aCommandController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetSpecificationController(SpecController aSpecController)
		{
			this.producerBroadcaster = aSpecController;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void TranslateAll()
		{
			m_AuthenticationBroadcaster.SetTitle(this._PropertyBroadcaster.GetTranslated("TRANS_STRUCTNODE_TITLE"));
			m_AuthenticationBroadcaster.SetDescription(this._PropertyBroadcaster.GetTranslated("TRANS_STRUCTNODE_PAGE_DESC"));
			decoratorBroadcaster.SetMessage(this._PropertyBroadcaster.GetTranslated("TRANS_STRUCTNODE_NOTVALID"));
			CreateButton.Content = this._PropertyBroadcaster.GetTranslated("TRANS_CREATE");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void InitializePage()
		{
			containerBroadcaster = true;

			// Each tooltip shows the model's length unit, since the distances are read in that
			// unit.
			TopTextBox.ToolTip = m_ListenerBroadcaster.model.Units.GetUnitLabel(UNIT.Length);
			BottomTextBox.ToolTip = m_ListenerBroadcaster.model.Units.GetUnitLabel(UNIT.Length);
			LeftTextBox.ToolTip = m_ListenerBroadcaster.model.Units.GetUnitLabel(UNIT.Length);
			RightTextBox.ToolTip = m_ListenerBroadcaster.model.Units.GetUnitLabel(UNIT.Length);

			TopTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
			BottomTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
			LeftTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);
			RightTextBox.SetValue(ToolTipService.ShowOnDisabledProperty, true);

			SelectionChanged();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FinalizePage()
		{
			if(_StateBroadcaster != null)
			{
				_StateBroadcaster.InvalidateScene(false);
			}
			// With the flag cleared, DrawOverlay draws nothing, and SelectionChanged ignores
			// further notifications.
			containerBroadcaster = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SelectionChanged()
		{
			if(m_ListenerBroadcaster == null || _StateBroadcaster == null)
			{
				return;
			}
			if(producerBroadcaster == null || producerBroadcaster.currentPipingValues.MKS_SpecBeamSection == null)
			{
				return;
			}
			// This flag is true only between InitializePage and FinalizePage, so a hidden page
			// ignores selection updates.
			if(!containerBroadcaster)
			{
				return;
			}

			// Reset all state before validating. If the selection turns out invalid, no stale node
			// or points survive, and AddSingleton does nothing while regBroadcaster is null.
			regBroadcaster = null;
			m_ParamsBroadcaster = null;
			m_ConfigurationBroadcaster = 0;
			_PublisherBroadcaster.Clear();
			m_ConfigBroadcaster = 0;
			// The default offset is half the beam section height. For example, H = 300 gives 150
			// in each text box.
			_ExceptionBroadcaster = producerBroadcaster.currentPipingValues.MKS_SpecBeamSection.H / 2;

			MessageFrame.Height = 40;
			decoratorBroadcaster.SetMessage(_PropertyBroadcaster.GetTranslated("TRANS_STRUCTNODE_NOTVALID"));
			MainPanel.Visibility = Visibility.Hidden;
			CreateButton.Visibility = Visibility.Visible;

			Node b;
			if((m_ListenerBroadcaster.selectedList.Count == 1) && ((b = m_ListenerBroadcaster.selectedList[0] as Node) != null))
			{
				m_ParamsBroadcaster = ModelHelper.getLinkedModelWithSelection(b);
				// Only nodes whose linked model is a piping study are accepted.
				if(m_ParamsBroadcaster != null && ModelHelper.getLinkedModelType(m_ParamsBroadcaster) == ObdanixModule.Piping)
				{
					List<Restraint> validRestraintOnNode = ModelHelper.GetValidRestraintOnNode(b, m_ParamsBroadcaster);
					Piping pipingOnNode = ModelHelper.FindFirstPipingOnNode(b);
					if(validRestraintOnNode.Count > 0 && pipingOnNode != null)
					{
						// A node that is already the external node of a NodeLink is refused, so
						// its points are not created twice.
						if(ReadSingleton(b) != null)
						{
							decoratorBroadcaster.SetMessage(_PropertyBroadcaster.GetTranslated("TRANS_STRUCTNODE_EXISTS"));
						}
						else
						{
							// Set the node before the check boxes and text boxes change. Their
							// handlers return early while the node is null.
							regBroadcaster = b;
							m_ConfigurationBroadcaster = ModelHelper.getLinkedModelStudyID(m_ParamsBroadcaster);

							MessageFrame.Height = 0;
							MainPanel.Visibility = Visibility.Visible;

							TopCheckBox.IsChecked = true;
							BottomCheckBox.IsChecked = true;
							LeftCheckBox.IsChecked = true;
							RightCheckBox.IsChecked = true;

							TopTextBox.Text = _ExceptionBroadcaster.ToString();
							BottomTextBox.Text = _ExceptionBroadcaster.ToString();
							LeftTextBox.Text = _ExceptionBroadcaster.ToString();
							RightTextBox.Text = _ExceptionBroadcaster.ToString();

							m_ConfigBroadcaster = pipingOnNode.Section.Diameter / 2;
							statusBroadcaster = new Vector3D(pipingOnNode.DL.X, pipingOnNode.DL.Y, pipingOnNode.DL.Z);
							// The direction is normalized so that the pipe's segment length does
							// not scale the cross products below.
							statusBroadcaster.Normalize();

							// Build the first preview explicitly, because setting IsChecked from
							// code does not raise Click.
							AddSingleton(null, null);
						}
					}
				}
			}

			// This runs for both valid and invalid selections. After a reset the radius shown is
			// 0.
			RayTextBlock.Text = String.Format("TRANS_STRUCTNODE_RAY", m_ConfigBroadcaster) + m_ListenerBroadcaster.model.Units.GetUnitLabel(UNIT.Length);

			_StateBroadcaster.InvalidateScene(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private NodeLink ReadSingleton(Node b)
		{
			// This is a linear scan over all model links, returning the first NodeLink whose
			// external node is b.
			foreach(Link link in m_ListenerBroadcaster.model.Links)
			{
				NodeLink nodeLink;
				if((nodeLink = (link as NodeLink)) != null)
				{
					if(nodeLink.ExternalNode == b)
					{
						return nodeLink;
					}
				}
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FillSingleton(object b, RoutedEventArgs e)
		{
			if((regBroadcaster == null) && (_PublisherBroadcaster.Count > 0))
			{
				return;
			}

			bool flag = false;
			foreach(Point3D point in _PublisherBroadcaster)
			{
				// Finding one existing node within 1E-09 of any point cancels the whole batch, so
				// no partial set is ever added.
				if(ModelHelper.FindNode(m_ListenerBroadcaster.model, point.X, point.Y, point.Z, 1E-09) != null)
				{
					flag = true;
					break;
				}
			}

			if(!flag)
			{
				// All points go in one command, so they are added, and undone, together.
				AddNodesCommand aAdditionCommand = new AddNodesCommand(m_ListenerBroadcaster.model, _PublisherBroadcaster, this.producerBroadcaster.currentPipingValues);

				this.m_StubBroadcaster.AddCommand(aAdditionCommand);
				// Clearing the selection and notifying plugins runs SelectionChanged again, which
				// resets this page to its not-valid state.
				m_ListenerBroadcaster.UnselectList();
				m_ListenerBroadcaster.NotifyAllPluginsFromSelectionChanged();
			}
			else
			{
				MessageBox.Show(_PropertyBroadcaster.GetTranslated("TRANS_STRUCTNODE_NOTVALID"));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DrawOverlay(object aScene)
		{
			// The overlay is shown only while the page is active, even if points remain in the
			// list.
			if(containerBroadcaster)
			{
				foreach(Point3D point in _PublisherBroadcaster)
				{
					_StateBroadcaster.DrawSquareOverlay(point.X, point.Y, point.Z, 10, Color.Black, 1f);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSingleton(object b, RoutedEventArgs e)
		{
			if(regBroadcaster == null)
			{
				return;
			}

			// Hiding a text box keeps its text, so checking the box again restores the previous
			// distance.
			TopTextBox.Visibility = TopCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
			BottomTextBox.Visibility = BottomCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
			LeftTextBox.Visibility = LeftCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;
			RightTextBox.Visibility = RightCheckBox.IsChecked.Value ? Visibility.Visible : Visibility.Hidden;

			// The points are rebuilt from scratch on every edit, so the list always matches the
			// current check boxes and texts.
			_PublisherBroadcaster.Clear();

			// Whether "up" is Z or Y depends on the model's vertical-axis setting.
			Vector3D stepVector = m_ListenerBroadcaster.model.ZVertical ? _StateBroadcaster.AxisZ : _StateBroadcaster.AxisY;

			// The pipe direction crossed with the model's vertical axis gives the horizontal
			// sideways direction. It is zero when the pipe runs parallel to the vertical axis, so
			// the X axis is used instead to keep a usable frame.
			Vector3D onFlatVector = Vector3D.CrossProduct(statusBroadcaster, stepVector);
			if(onFlatVector.Length == 0)
			{
				onFlatVector = new Vector3D(1, 0, 0);
			}
			onFlatVector.Normalize();

			// This vector is perpendicular to both the pipe and the sideways direction, so for a
			// horizontal pipe it points straight up. Both inputs are orthogonal unit vectors, so
			// its length is already 1.
			Vector3D upVector = Vector3D.CrossProduct(onFlatVector, statusBroadcaster);

			double d;
			// Text that fails to parse with the current culture silently drops that point. It does
			// not fall back to a default value.
			if(TopCheckBox.IsChecked.Value && double.TryParse(TopTextBox.Text, out d))
			{
				// Each point sits at the pipe radius plus the entered distance from the node
				// centre. For example, a diameter of 200 gives a radius of 100, and with 50
				// entered the point lands 150 from the node.
				_PublisherBroadcaster.Add(new Point3D(regBroadcaster.Coor.X + upVector.X * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Y + upVector.Y * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Z + upVector.Z * (m_ConfigBroadcaster + d)));
			}
			if(BottomCheckBox.IsChecked.Value && double.TryParse(BottomTextBox.Text, out d))
			{
				// Bottom mirrors top through the node, and right mirrors left in the same way.
				_PublisherBroadcaster.Add(new Point3D(regBroadcaster.Coor.X - upVector.X * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Y - upVector.Y * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Z - upVector.Z * (m_ConfigBroadcaster + d)));
			}
			if(LeftCheckBox.IsChecked.Value && double.TryParse(LeftTextBox.Text, out d))
			{
				_PublisherBroadcaster.Add(new Point3D(regBroadcaster.Coor.X + onFlatVector.X * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Y + onFlatVector.Y * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Z + onFlatVector.Z * (m_ConfigBroadcaster + d)));
			}
			if(RightCheckBox.IsChecked.Value && double.TryParse(RightTextBox.Text, out d))
			{
				_PublisherBroadcaster.Add(new Point3D(regBroadcaster.Coor.X - onFlatVector.X * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Y - onFlatVector.Y * (m_ConfigBroadcaster + d), regBroadcaster.Coor.Z - onFlatVector.Z * (m_ConfigBroadcaster + d)));
			}

			this._StateBroadcaster.InvalidateScene(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SpecificationChanged()
		{
			// A specification change can alter the beam section height, so the whole page is
			// recomputed.
			this.SelectionChanged();
		}

	}
}
