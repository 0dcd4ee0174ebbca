/*
 * Loads, creates or clears a fastener model in response to hierarchy tree events on file paths,
 * and calls Refresh after selection, tree initialisation and deletion. SetApplication must run
 * before OnEvent, because OnEvent uses the stored application to translate messages. The page
 * keeps its current model, file path and user units in fields.
 */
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
		private IObdanixApplication m_Application;
		#endregion
		#region Buffers
		private string _FilePath;
		private bool _IsRefreshing;
		private SolidColorBrush m_RegInstance;
		private SolidColorBrush m_ClassInstance;
		Models m_Model = new Models();
		private FastenerModel m_FastenerModel;
		/// <summary>
		/// Maps translated labels to fastener types. SetApplication fills it only when no model is
		/// loaded.
		/// </summary>
		private Dictionary<string, FastenerType> m_FastenerTypes;
		private bool m_IsEditable = true;
		UNITSYSTEM m_UserUnits;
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
			m_Application = aApplication;
			// Once a model is loaded, the application reference is still replaced, but the type
			// table is not rebuilt.
			if (m_FastenerModel != null)
			{
				return;
			}

			m_FastenerTypes = new Dictionary<string, FastenerType>();
			// Dictionary.Add throws ArgumentException if two translated labels come out equal.
			m_FastenerTypes.Add(m_Application.GetTranslated(Obdanix.Lists.MethodDispatcher.HiddenString(624)), FastenerType.Bolt);
			m_FastenerTypes.Add(m_Application.GetTranslated(Obdanix.Lists.MethodDispatcher.HiddenString(628)), FastenerType.Stud);
			m_FastenerTypes.Add(m_Application.GetTranslated(Obdanix.Lists.MethodDispatcher.HiddenString(632)), FastenerType.Screw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void TranslateAll()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool OnEvent(string aPath, HierarchyEventType aEventType)
		{
			// Stays true for every event except NodeCreated, which can set it to false.
			bool ret = true;
			switch (aEventType)
			{
				case HierarchyEventType.SelectedItemChanged:
					_FilePath = aPath;
					// The model is cleared before the existence check, so a path with no file
					// leaves no earlier model behind.
					m_FastenerModel = null;
					if (File.Exists(_FilePath))
					{
						m_FastenerModel = new FastenerModel("");
						m_FastenerModel.LoadFromFile(_FilePath);
						m_UserUnits = m_FastenerModel.userUnits;
					}
					Refresh();
					break;

				case HierarchyEventType.TreeInit:
					m_FastenerModel = null;
					Refresh();
					break;
				
                case HierarchyEventType.SelectedItemClicked:
					ret = true;
					break;
				
				case HierarchyEventType.NodeCreated:
					// Gives false for directories and true for files. File.GetAttributes throws if
					// aPath does not exist.
					ret = !((File.GetAttributes(aPath) & FileAttributes.Directory) == FileAttributes.Directory);
					break;

				case HierarchyEventType.ContextChangedName:
					{
						var fileName = Path.GetFileName(aPath);
						var filePath = aPath + Obdanix.Lists.MethodDispatcher.HiddenString(636);
						// An existing file is never overwritten. Neither branch calls Refresh.
						if (!File.Exists(filePath))
						{
							_FilePath = filePath;
							m_FastenerModel = new FastenerModel(fileName);
							m_FastenerModel.SaveToFile(_FilePath);
						}
						else
						{
							MessageBox.Show(m_Application.GetTranslated(Obdanix.Lists.MethodDispatcher.HiddenString(640)));
						}
					}
					break;

				case HierarchyEventType.ContextChangedDelete:
					m_FastenerModel = null;
					Refresh();
					break;
			}
			return ret;
		}
		#endregion
	}
}
