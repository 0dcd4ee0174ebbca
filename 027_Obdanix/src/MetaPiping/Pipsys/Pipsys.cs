/*
 * Adds a "Pipsys" brick to the project workflow graph. A ribbon button creates the node, and
 * BuildBrick has the workflow page draw its brick. Export and import move the file path held in
 * the node's first data entry in and out of a directory. Wiring the brick's frame to a design
 * brick's model input titles the target with the file name, converts the file unless the graph is
 * loading, and marks the brick connected; disconnecting clears that mark and refreshes the design
 * node. ProjectChanged and the connection handlers read fields set by SetProjectWorkflowPage and
 * AddRibbonControlToGroup without null checks, so those two must run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using System.Windows;
using System.Windows.Controls;
using Obdanix.MetaPiping.Pages;
using System.Windows.Controls.Ribbon;
using Obdanix.SDK;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Pipsys
{
	public class Pipsys : IObdanixPlugin, IObdanixStartApplicationObserver, IObdanixProjectRibbonPlugable, IObdanixProjectModelObserver
	{
		// Connector tags the Pipsys brick is wired by: its own file frame and the design brick's model input.
		private const string MODULE_TYPE_PIPSYS = "Pipsys";
		private const string MODULE_TYPE_CONCEPTION = "input_meta_c";

      private IObdanixApplication m_Application;
      private ProjectWorkflowPage _WorkflowPage;
	   private RibbonGroup m_GlobalGroup;
      private RibbonButton m_StartPipsys;
      /// <summary>
      /// Index returned by Items.Add when the button was first placed; ProjectChanged reuses it to
      /// put the button back in the same slot.
      /// </summary>
      private int m_AddPipsysButton;

		public string Title
		{
			get
			{
				return "Pipsys Project Workflow Plugin";
			}
		}

		public string Description
		{
         get
			{
				return "";
			}
		}

      public void SetApplication(IObdanixApplication application)
      {
         m_Application = application;
      }

      public void ApplicationStarted()
      {

      }

      /// <summary>
      /// The same button instance is removed and reinserted, so its Click handler stays attached.
      /// The Contains checks keep repeated project changes from removing or adding it twice.
      /// </summary>
      public void ProjectChanged(ProjectModel aNewProject)
      {
         if (aNewProject.GetCurrentStudy().Type != ObdanixModule.Pipsys)
         {
            if (m_GlobalGroup.Items.Contains(m_StartPipsys))
               m_GlobalGroup.Items.Remove(m_StartPipsys);
         }
         else
         {
            if (!m_GlobalGroup.Items.Contains(m_StartPipsys))
				{
               // The button goes back at the slot recorded when it was first added, so it
               // keeps its place among the group's other controls; if items were removed from the
               // group since, this index may exceed the count and Insert would throw.
               m_GlobalGroup.Items.Insert(m_AddPipsysButton, m_StartPipsys);
				}
         }
      }

      public void SetProjectWorkflowPage(ProjectWorkflowPage aPage)
      {
         _WorkflowPage = aPage;
      }

      public List<RibbonGroup> CreateRibbonGroups()
      {
         return null;
      }

      public void AddRibbonControlToGroup(RibbonGroup aRibbonGroup)
      {
         // Only the group tagged as the project control group gets the button; if no group
         // matches, m_GlobalGroup and m_StartPipsys stay unset.
         if ((string)aRibbonGroup.Tag == Core.ProjectModel.TAG_RIBBON_CONTROL_GROUP)
         {
            m_GlobalGroup = aRibbonGroup;
            m_StartPipsys = new RibbonButton();
            m_StartPipsys.Label = "Pipsys";
            m_StartPipsys.LargeImageSource = WPFUtils.CreateBitmapImage("MetaPiping.Pipsys;component/Images/PipsysLogo.png");
            m_StartPipsys.Click += new RoutedEventHandler(StartPipsys);
            m_AddPipsysButton = aRibbonGroup.Items.Add(m_StartPipsys);
         }
      }

      /// <summary>
      /// Every node passed in gets a brick with a context menu, attached before BuildNode runs, but
      /// only nodes tagged "Pipsys" are added to the main graph.
      /// </summary>
      public void BuildBrick(GraphNodeModel aNode)
      {
         if (_WorkflowPage != null)
         {
            PipsysGraphNode theSelectedNode = new PipsysGraphNode(m_Application, _WorkflowPage.projectViewModel, _WorkflowPage.GenerateControlName, _WorkflowPage.UpdateGraph, _WorkflowPage.SaveGraph, aNode);
            theSelectedNode.brick.ContextMenu = _WorkflowPage.AddContextMenu(theSelectedNode.brick);
            theSelectedNode.BuildNode();

            if (aNode.NodeTag == "Pipsys")
               _WorkflowPage.AddNodeToMainGraph(theSelectedNode.brick);
         }
      }
      /// <summary>
      /// Copies the node's file into the target directory under the same name, for example
      /// "pipe.txt" into "exp/pipe.txt". Nothing happens if the source is missing or the target
      /// already exists, so an existing file is never overwritten. NodeDatas[0] keeps the original
      /// path.
      /// </summary>
      public void ExportBrickData(GraphNodeModel aNode, string aTargetDirectory)
      {
         if ((_WorkflowPage != null) && (aNode.NodeTag == "Pipsys"))
         {
            string filePath = aNode.NodeDatas[0];
            string fileName = Path.GetFileName(filePath);
            string target = System.IO.Path.Combine(aTargetDirectory, fileName);
            if (File.Exists(filePath))
            {
               if (!File.Exists(target))
                  File.Copy(filePath, target);
            }
         }
      }
      /// <summary>
      /// Runs only when the stored path no longer exists. It takes the same file name from the
      /// source directory, copies it one level up, and repoints NodeDatas[0] there; for example
      /// "proj/import/pipe.txt" becomes "proj/pipe.txt". If that parent file already existed, no
      /// copy is made but the node is still repointed.
      /// </summary>
      public void ImportBrickData(GraphNodeModel aNode, string aSourceDirectory)
      {
         if ((_WorkflowPage != null) && (aNode.NodeTag == "Pipsys"))
         {
            string parentDirectory = Directory.GetParent(aSourceDirectory).FullName;
            string filePath = aNode.NodeDatas[0];

            if (!File.Exists(filePath))
            {
               string fileName = Path.GetFileName(filePath);
               string sourceFile = System.IO.Path.Combine(aSourceDirectory, fileName);
               string targetFile = System.IO.Path.Combine(parentDirectory, fileName);

               if (File.Exists(sourceFile) && !File.Exists(targetFile))
               {
                  File.Copy(sourceFile, targetFile);
               }
               if (File.Exists(targetFile))
                  aNode.NodeDatas[0] = targetFile;
            }
         }
      }

      /// <summary>
      /// Allows the link only when the source's parent node is a PipsysGraphNode whose file, as
      /// returned by GetFilename(true), exists on disk.
      /// </summary>
      public bool CheckConnectionCompatibility(object aSource, object aTarget)
      {
			if (_WorkflowPage.CheckControlTag(aSource, MODULE_TYPE_PIPSYS) && _WorkflowPage.CheckControlTag(aTarget, MODULE_TYPE_CONCEPTION))
         {
            if (_WorkflowPage.GetControlParent(aSource).SpecialTag is PipsysGraphNode)
            {
					return File.Exists(((PipsysGraphNode)_WorkflowPage.GetControlParent(aSource).SpecialTag).GetFilename(true));
            }
         }
         return false;
      }

      /// <summary>
      /// Conversion is skipped while loading, so a saved graph being restored does not reconvert
      /// its file. Every path through this method returns false.
      /// </summary>
      public bool OnNewConnection(object aSource, object aTarget, bool loading)
      {
         if (_WorkflowPage.CheckControlTag(aSource, MODULE_TYPE_PIPSYS) && _WorkflowPage.CheckControlTag(aTarget, MODULE_TYPE_CONCEPTION))
         {
            string filename = ((PipsysGraphNode)_WorkflowPage.GetControlParent(aSource).SpecialTag).GetFilename(false);
            ((ConceptionGraphNode)_WorkflowPage.GetControlParent(aTarget).SpecialTag).SetConceptionTitle("Composantes: "+Path.GetFileName(filename));
            if (!loading)
            {
               ((PipsysGraphNode)_WorkflowPage.GetControlParent(aSource).SpecialTag).ConvertPISYS_To_MetaL();
            }
            ((PipsysGraphNode)_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
         }
			return false;
      }

		public void TargetDeconnected(object aSource, object aTarget)
		{
			if (_WorkflowPage.CheckControlTag(aSource, MODULE_TYPE_PIPSYS) && _WorkflowPage.CheckControlTag(aTarget, MODULE_TYPE_CONCEPTION))
			{
					((PipsysGraphNode)_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
					_WorkflowPage.UpdateconceptionGraphNode();
			}
		}

      /// <summary>
      /// Performs the same reset as TargetDeconnected, using nested tag checks.
      /// </summary>
      public void OnRemoveConnection(object aSource, object aTarget)
      {
			if (_WorkflowPage.CheckControlTag(aSource, MODULE_TYPE_PIPSYS))
         {
				if (_WorkflowPage.CheckControlTag(aTarget, MODULE_TYPE_CONCEPTION))
            {
 					((PipsysGraphNode)_WorkflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
					_WorkflowPage.UpdateconceptionGraphNode();
            }
         }
      }

       private void StartPipsys(object sender, RoutedEventArgs e)
       {
          if(_WorkflowPage != null)
          {
             // The empty first data entry gives the new node a NodeDatas[0] slot, which export and
             // import index directly. The graph is saved and then redrawn.
             _WorkflowPage.graphViewModel.AddGraphNode(_WorkflowPage.GenerateNodeName("Pipsys"), "Pipsys", 100, 100).NodeDatas.Add("");
             _WorkflowPage.SaveGraph();
             _WorkflowPage.UpdateGraph(false);
          }
       }
	}
}
