using System.IO;
using System.Windows;
using System.Windows.Controls;
using Obdanix.Controls;
using System.Windows.Media;
using Obdanix.SDK;
using Obdanix.Treeview;
using Obdanix.MetaPiping.Core;
using System.Collections.Generic;
namespace Obdanix.MetaPiping.Pages
{
    using System.Runtime.CompilerServices;
    using Models = Obdanix.MetaPiping.Core.Model;


	/// <summary>
	/// Interaction logic for FastenerPropertiesPage.xaml
	/// </summary>
	public partial class FastenerPropertiesPage : Page
	{
		#region Metas
		private IObdanixApplication invocationInstance;
		#endregion
		#region Buffers
		private string _BaseInstance;
		private bool _InterceptorInstance;
		private SolidColorBrush m_RegInstance;
		private SolidColorBrush m_ClassInstance;
		Models containerInstance = new Models();
		private FastenerModel m_ExpressionInstance;
		private Dictionary<string, FastenerType> m_BroadcasterInstance;
		private bool m_TokenizerInstance = true;
		UNITSYSTEM m_StatusInstance;
		private bool tagInstance;
		#endregion
		#region Controls
		internal Grid MainGrid;
		internal StackPanel TopPanel;
		internal ExtendedTreeview TreeView;
		#endregion
		#region Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetApplication(IObdanixApplication aApplication)
		{
			invocationInstance = aApplication;
			if (m_ExpressionInstance != null)
			{
				return;
			}

			// Keys are translated display names, so adding two types whose names translate the
			// same would make Add throw.
			m_BroadcasterInstance = new Dictionary<string, FastenerType>();
			m_BroadcasterInstance.Add(invocationInstance.GetTranslated(Obdanix.Lists.MethodDispatcher.AddEvent(624)), FastenerType.Bolt);
			m_BroadcasterInstance.Add(invocationInstance.GetTranslated(Obdanix.Lists.MethodDispatcher.AddEvent(628)), FastenerType.Stud);
			m_BroadcasterInstance.Add(invocationInstance.GetTranslated(Obdanix.Lists.MethodDispatcher.AddEvent(632)), FastenerType.Screw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TranslateAll()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool OnEvent(string aPath, HierarchyEventType aEventType)
		{
			bool ret = true;
			switch (aEventType)
			{
				case HierarchyEventType.SelectedItemChanged:
					_BaseInstance = aPath;
					// The old model is cleared first, so a path that is not an existing file (such
					// as a folder) leaves the page with no model.
					m_ExpressionInstance = null;
					if (File.Exists(_BaseInstance))
					{
						m_ExpressionInstance = new FastenerModel("");
						m_ExpressionInstance.LoadFromFile(_BaseInstance);
						// The unit system comes from the loaded file, so the page follows each
						// entry's own units.
						m_StatusInstance = m_ExpressionInstance.userUnits;
					}
					Refresh();
					break;

				case HierarchyEventType.TreeInit:
					m_ExpressionInstance = null;
					Refresh();
					break;
				
                case HierarchyEventType.SelectedItemClicked:
					ret = true;
					break;
				
				case HierarchyEventType.NodeCreated:
					// Returns false when the new node is a directory. GetAttributes throws if the
					// path does not exist.
					ret = !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
					break;

				case HierarchyEventType.ContextChangedName:
					{
						var fileName = Path.GetFileName(aPath);
						// The suffix is appended to the new name to form the definition file path.
						var filePath = aPath + Obdanix.Lists.MethodDispatcher.AddEvent(636);
						// An existing file is never overwritten; the user gets a message instead.
						if (!File.Exists(filePath))
						{
							_BaseInstance = filePath;
							m_ExpressionInstance = new FastenerModel(fileName);
							m_ExpressionInstance.SaveToFile(_BaseInstance);
						}
						else
						{
							MessageBox.Show(invocationInstance.GetTranslated(Obdanix.Lists.MethodDispatcher.AddEvent(640)));
						}
					}
					break;

				case HierarchyEventType.ContextChangedDelete:
					m_ExpressionInstance = null;
					Refresh();
					break;
			}
			return ret;
		}
		#endregion
	}
}
