using System.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using Obdanix.MetaStructure.GridEditor.Windows;

namespace Obdanix.MetaStructure.GridEditor
{
	/// <summary>
	/// ViewModel for Grid Editor. Provides data binding and command handling
	/// between the view (UserControl) and the model layer.
	/// </summary>
	public class GridViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// elements property.
		/// </summary>
		public ObservableCollection<ItemElement> Elements { get; set; }

		/// <summary>
		/// Property to store selected element.
		/// </summary>
		private ItemElement _selectedElement;

		/// <summary>
		/// Setting the same instance again raises no notification and no event; a new value raises
		/// PropertyChanged before OnElementSelectionChanged, so bound views update before event
		/// listeners run.
		/// </summary>
		public ItemElement SelectedElement
		{
			get => _selectedElement;
			set
			{
				// Reference comparison, unless ItemElement overloads equality; the guard keeps
				// repeated assignment from the view from firing the selection event again.
				if (_selectedElement != value)
				{
					_selectedElement = value;
					OnPropertyChanged(nameof(SelectedElement));
					OnElementSelectionChanged?.Invoke(_selectedElement);
				}
			}
		}


		/// <summary>
		/// Nodes property.
		/// </summary>
		public ObservableCollection<ItemNode> Nodes { get; set; }

		/// <summary>
		/// Property to store selected node.
		/// </summary>
		private ItemNode _selectedNode;

		/// <summary>
		/// Same rule as SelectedElement: PropertyChanged first, then OnNodeSelectionChanged, and
		/// nothing on an unchanged value.
		/// </summary>
		public ItemNode SelectedNode
		{
			get => _selectedNode;
			set
			{
				if (_selectedNode != value)
				{
					_selectedNode = value;
					OnPropertyChanged(nameof(SelectedNode));
					OnNodeSelectionChanged?.Invoke(_selectedNode);
				}
			}
		}


		/// <summary>
		/// Possible types.
		/// </summary>
		public List<string> Types { get; } = new List<string>() { "Beam", "Rigid", "Spring", "Matrix" };

		/// <summary>
		/// ltb model
		/// </summary>
		public List<string> LTBModels { get; } = new List<string>() { "None", "Both Hinged Uniform", "Both Hinged Nodal", "Both Fixed Uniform", "Both Fixed Nodal", "Moments", "Cantilever Uniform", "Cantilever Nodal" };

		/// <summary>
		/// Application.
		/// </summary>
		public IObdanixApplication application;

		/// <summary>
		/// Model.
		/// </summary>
		public Model model;

		/// <summary>
		/// Command controller.
		/// </summary>
		public CommandController commandController;

		/// <summary>
		/// Selection controller.
		/// </summary>
		public SelectionController selectionController;

		/// <summary>
		/// Draw controller.
		/// </summary>
		public DrawController drawController;

		/// <summary>
		/// Specification controller.
		/// </summary>
		public SpecController specController;

		/// <summary>
		/// Top left frame of this module.
		/// </summary>
		public Frame leftUpFrame;

		/// <summary>
		/// Event for element selection
		/// </summary>
		public event Action<ItemElement> OnElementSelectionChanged;

		/// <summary>
		/// Event for node selection
		/// </summary>
		public event Action<ItemNode> OnNodeSelectionChanged;

		/// <summary>
		/// Constructor.
		/// </summary>
		public GridViewModel()
		{
			// Every controller starts null and is only filled by its Set method, so DrawOverlay
			// and HideLeftUpFrame need the matching setter to have run first.
			this.application = null;
			this.model = null;
			this.commandController = null;
			this.selectionController = null;
			this.drawController = null;
			this.specController = null;
			// The collections are created here so bindings never see null; code that assigns a new
			// collection through the public setters raises no PropertyChanged.
			this.Elements = new ObservableCollection<ItemElement>(); ;
			this.Nodes = new ObservableCollection<ItemNode>(); ;
		}

		/// <summary>
		/// Support for "INotifyPropertyChanged".
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Call when a property was changed!
		/// </summary>
		/// <param name="name">Name of property</param>
		protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
		{
			// With no subscribers the null-conditional call does nothing.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Sets the Obdanix application.
		/// </summary>
		/// <param name="aApplication">Obdanix Application</param>
		public void SetApplication(IObdanixApplication aApplication)
		{
			this.application = aApplication;
		}

		/// <summary>
		/// Sets the model.
		/// </summary>
		/// <param name="aModel">Model</param>
		public void SetDesignModel(Model aModel)
		{
			this.model = aModel;
		}

		/// <summary>
		/// Sets the Commandcontroller.
		/// </summary>
		/// <param name="aCommandController">Command controller</param>
		public void SetCommandController(CommandController aCommandController)
		{
			this.commandController = aCommandController;
		}

		/// <summary>
		/// Sets the selectioncontroller.
		/// </summary>
		/// <param name="aSelectionController">Selection controller</param>
		public void SetSelectionController(SelectionController aSelectionController)
		{
			this.selectionController = aSelectionController;
		}

		/// <summary>
		/// Sets the draw controller.
		/// </summary>
		/// <param name="aDrawController">Draw controller</param>
		public void SetDrawController(DrawController aDrawController)
		{
			this.drawController = aDrawController;
		}

		/// <summary>
		/// Sets the specification controller.
		/// </summary>
		/// <param name="aSpecificationController">Specification controller</param>
		public void SetSpecificationController(SpecController aSpecificationController)
		{
			this.specController = aSpecificationController;
		}


		/// <summary>
		/// Sets the top left control.
		/// </summary>
		/// <param name="aLeftUpFrame">Frame</param>
		public void SetLeftUpFrame(Frame aLeftUpFrame)
		{
			this.leftUpFrame = aLeftUpFrame;
		}

		/// <summary>
		/// Hides the top left control.
		/// </summary>
		public void HideLeftUpFrame()
		{
			// Throws if SetLeftUpFrame has not been called. Hidden still keeps the frame's layout
			// space, unlike Collapsed.
			this.leftUpFrame.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Called by engine3D when rendering is finished and other overlays can be drawn.
		/// </summary>
		/// <param name="aScene">Scene</param>
		public void DrawOverlay(object aScene)
		{
			// Only a selected element whose element is a Beam gets an overlay; other types and an
			// empty selection draw nothing here.
			if (SelectedElement != null)
			{
				Beam beam = SelectedElement.element as Beam;
				if (beam != null)
				{
					// Needs SetDrawController to have been called before rendering starts.
					drawController.DrawBeamNeighbors(beam);
				}
			}
		}
	}
}
