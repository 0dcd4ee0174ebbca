/*
 * Plugs a node type into the host application. It registers an importable extension at start-up,
 * adds a button to one ribbon group that is shown only while the current study is a piping study,
 * and builds graph nodes tagged with the string resolved for 336. It also reacts to connections
 * from those nodes to conception nodes, and copies each node's file on export and import. The
 * first NodeDatas entry of every such node holds its file path. SetApplication must run before
 * ApplicationStarted or BuildBrick, AddRibbonControlToGroup before ProjectChanged, and
 * SetProjectWorkflowPage before any connection handler is called.
 */
using Obdanix.SDK;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using System.Windows.Controls.Ribbon;
using System;
using System.Collections.Generic;
using Obdanix.Helper;
using System.Windows.Media;
using System.Windows;
using System.IO;
namespace Obdanix.MetaPiping.Pcf
{
    public class Pcf : Obdanix.SDK.IObdanixPlugin, Obdanix.SDK.IObdanixStartApplicationObserver, Obdanix.MetaPiping.Project.IObdanixProjectRibbonPlugable, Obdanix.MetaPiping.Project.IObdanixProjectModelObserver
    {
        /// <summary>
        /// Set only by SetApplication and read by ApplicationStarted and BuildBrick; it stays null
        /// until SetApplication is called.
        /// </summary>
        private Obdanix.SDK.IObdanixApplication _application;
        public string Title
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Resolver.DatabaseValue.HiddenString(304);
            }
        }
        public string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return Resolver.DatabaseValue.HiddenString(308);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetApplication(Obdanix.SDK.IObdanixApplication application)
        {
            _application = application;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplicationStarted()
        {
            // Dereferences _application, so SetApplication has to have been called first.
            _application.AddImportableExtension(Resolver.DatabaseValue.HiddenString(312), Resolver.DatabaseValue.HiddenString(316), Resolver.DatabaseValue.HiddenString(320));
        }
        /// <summary>
        /// Stays null until SetProjectWorkflowPage runs. BuildBrick, ExportBrickData,
        /// ImportBrickData and the click handler do nothing while it is null, but the connection
        /// handlers use it unchecked.
        /// </summary>
        private Obdanix.MetaPiping.Pages.ProjectWorkflowPage _workflowPage;
        private System.Windows.Controls.Ribbon.RibbonGroup _ribbonGroup;
        private System.Windows.Controls.Ribbon.RibbonButton _pcfButton;
        /// <summary>
        /// Index returned by Items.Add when the button was first put in the group; ProjectChanged
        /// uses it to put the button back in the same place.
        /// </summary>
        private int _pcfButtonIndex;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ProjectChanged(Obdanix.MetaPiping.Core.ProjectModel aNewProject)
        {
            // Any study type other than Piping takes the else branch and hides the button. Because
            // each branch first checks Contains, repeated calls never add or remove the button
            // twice.
            if (aNewProject.GetCurrentStudy().Type == Obdanix.SDK.ObdanixModule.Piping)
            {
                if (!_ribbonGroup.Items.Contains(_pcfButton))
                {
                    // The button goes back at the index recorded when it was first added, or at
                    // the end of the group when it is shorter than that. It also
                    // requires AddRibbonControlToGroup to have run first, since _ribbonGroup and
                    // _pcfButton are only set there.
                    _ribbonGroup.Items.Insert(Math.Min(_pcfButtonIndex, _ribbonGroup.Items.Count), _pcfButton);
                }
            }
            else
            {
                if (_ribbonGroup.Items.Contains(_pcfButton))
                {
                    _ribbonGroup.Items.Remove(_pcfButton);
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetProjectWorkflowPage(Obdanix.MetaPiping.Pages.ProjectWorkflowPage aPage)
        {
            _workflowPage = aPage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.List<System.Windows.Controls.Ribbon.RibbonGroup> CreateRibbonGroups()
        {
            // Returns null rather than a list; this class places its button in an existing group
            // through AddRibbonControlToGroup instead.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddRibbonControlToGroup(System.Windows.Controls.Ribbon.RibbonGroup aRibbonGroup)
        {
            // Only the group whose Tag matches the string resolved for 324 receives the button. If
            // several groups match, the fields keep the last one. The cast throws if a Tag holds a
            // non-string value.
            if ((string)aRibbonGroup.Tag == Resolver.DatabaseValue.HiddenString(324))
            {
                _ribbonGroup = aRibbonGroup;
                _pcfButton = new System.Windows.Controls.Ribbon.RibbonButton();
                _pcfButton.Label = Resolver.DatabaseValue.HiddenString(328);
                _pcfButton.LargeImageSource = (System.Windows.Media.ImageSource)Obdanix.Helper.WPFUtils.CreateBitmapImage(Resolver.DatabaseValue.HiddenString(332));
                _pcfButton.Click += AddPcfNode_Click;
                _pcfButtonIndex = aRibbonGroup.Items.Add(_pcfButton);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BuildBrick(Obdanix.MetaPiping.Project.GraphNodeModel aNode)
        {
            if (_workflowPage != null)
            {
                // Nodes with any other tag are left alone.
                if (aNode.NodeTag == Resolver.DatabaseValue.HiddenString(336))
                {
                    // The page's callbacks are passed as delegates, so the node can name controls,
                    // refresh and save the graph through the page without holding the page itself.
                    PcfGraphNode graph = new PcfGraphNode(_application, _workflowPage.projectViewModel, _workflowPage.GenerateControlName, _workflowPage.UpdateGraph, _workflowPage.SaveGraph, aNode);
                    _workflowPage.AddNodeToMainGraph(graph.brick);
                    ((System.Windows.FrameworkElement)graph.brick).ContextMenu = _workflowPage.AddContextMenu(graph.brick);
                    // Runs after the brick is in the main graph and has its context menu.
                    graph.BuildNode();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExportBrickData(Obdanix.MetaPiping.Project.GraphNodeModel aNode, string aTargetDirectory)
        {
            if (aNode.NodeTag == Resolver.DatabaseValue.HiddenString(336))
            {
                if (_workflowPage != null)
                {
                    // NodeDatas[0] is the path set up by the click handler, empty at first.
                    // File.Exists returns false for an empty string, so a node with no file copies
                    // nothing.
                    string filename = aNode.NodeDatas[0];
                    string exportPath = Path.GetFileName(filename);
                    // Only the file name is kept. For example, "dir/x.dat" exported to "out"
                    // becomes "out/x.dat".
                    string fullExportPath = Path.Combine(aTargetDirectory, exportPath);
                    if (File.Exists(filename))
                    {
                        // A file already at the target is never overwritten, even when its content
                        // differs.
                        if (!File.Exists(fullExportPath))
                        {
                            File.Copy(filename, fullExportPath);
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ImportBrickData(Obdanix.MetaPiping.Project.GraphNodeModel aNode, string aSourceDirectory)
        {
            if (aNode.NodeTag == Resolver.DatabaseValue.HiddenString(336))
            {
                if (_workflowPage != null)
                {
                    // The project directory is taken to be the parent of the source directory. For
                    // example, source "proj/export" gives project "proj".
                    string projectDirectory = System.IO.Directory.GetParent(aSourceDirectory).FullName;
                    string filename = aNode.NodeDatas[0];
                    // If the recorded path still resolves, the node keeps it and nothing is
                    // copied.
                    if (File.Exists(filename))
                    {
                        return;
                    }
                    string sourcePath = Path.GetFileName(filename);
                    // Looks for the same file name in the source directory. With "old/x.dat"
                    // missing, this checks "proj/export/x.dat" and copies it to "proj/x.dat".
                    string sourceFilename = Path.Combine(aSourceDirectory, sourcePath);
                    string targetPath = Path.Combine(projectDirectory, sourcePath);
                    if (File.Exists(sourceFilename))
                    {
                        if (!File.Exists(targetPath))
                        {
                            File.Copy(sourceFilename, targetPath);
                        }
                        // The node is repointed to the file in the project directory, whether
                        // this call made the copy or the target already existed.
                        aNode.NodeDatas[0] = targetPath;
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckConnectionCompatibility(object aSource, object aTarget)
        {
            // A connection is allowed only when the source control has the tag resolved for 340,
            // the target has the tag resolved for 344, the source's parent holds a PcfGraphNode,
            // and the file from GetFilename(true) exists. Every other case returns false.
            if (_workflowPage.CheckControlTag(aSource, Resolver.DatabaseValue.HiddenString(340)))
            {
                if (_workflowPage.CheckControlTag(aTarget, Resolver.DatabaseValue.HiddenString(344)))
                {
                    if (_workflowPage.GetControlParent(aSource).SpecialTag is PcfGraphNode)
                    {
                        return System.IO.File.Exists(((PcfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetFilename(true));
                    }
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool OnNewConnection(object aSource, object aTarget, bool loading)
        {
            // When SetMerchant(28) returns true, the tag checks and the title update are skipped.
            // The casts below then run without any tag check and throw if the controls' parents
            // hold other types.
            if (!Resolver.DatabaseValue.SetMerchant(28))
            {
                if (!_workflowPage.CheckControlTag(aSource, Resolver.DatabaseValue.HiddenString(340)))
                {
                    return false;
                }
                if (!_workflowPage.CheckControlTag(aTarget, Resolver.DatabaseValue.HiddenString(344)))
                {
                    return false;
                }
                // The target's conception title becomes the string resolved for 348 followed by
                // the bare file name from GetFilename(false).
                string filepath = ((PcfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).GetFilename(false);
                ((Obdanix.MetaPiping.Project.ConceptionGraphNode)(_workflowPage.GetControlParent(aTarget).SpecialTag)).SetConceptionTitle(Resolver.DatabaseValue.HiddenString(348) + Path.GetFileName(filepath));
            }
            // While a saved graph is loading, the conversion is skipped and the node is only
            // marked as connected.
            if (!loading)
            {
                ((PcfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).ConvertPCF_To_MetaL();
            }
            ((PcfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(true);
            // Every path that reaches the end returns false, whether or not the connection was set
            // up.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TargetDeconnected(object aSource, object aTarget)
        {
            if (_workflowPage.CheckControlTag(aSource, Resolver.DatabaseValue.HiddenString(340)))
            {
                if (_workflowPage.CheckControlTag(aTarget, Resolver.DatabaseValue.HiddenString(344)))
                {
                    ((PcfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
                    // Runs after the node is marked disconnected, so the conception node is
                    // refreshed from the new state.
                    _workflowPage.UpdateconceptionGraphNode();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnRemoveConnection(object aSource, object aTarget)
        {
            if (_workflowPage.CheckControlTag(aSource, Resolver.DatabaseValue.HiddenString(340)))
            {
                if (_workflowPage.CheckControlTag(aTarget, Resolver.DatabaseValue.HiddenString(344)))
                {
                    ((PcfGraphNode)_workflowPage.GetControlParent(aSource).SpecialTag).Connected(false);
                    // Does the same as TargetDeconnected: the node is marked disconnected, then
                    // the conception node is refreshed.
                    _workflowPage.UpdateconceptionGraphNode();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddPcfNode_Click(object s, System.Windows.RoutedEventArgs v)
        {
            if (_workflowPage != null)
            {
                // Creates the model node at position (100, 100) with the tag resolved for 336. It
                // adds one empty string so that NodeDatas[0], which the export and import methods
                // read, exists from the start.
                _workflowPage.graphViewModel.AddGraphNode(_workflowPage.GenerateNodeName(Resolver.DatabaseValue.HiddenString(336)), Resolver.DatabaseValue.HiddenString(336), 100, 100).NodeDatas.Add("");
                // The graph is saved before UpdateGraph(false) refreshes it, so the new node is
                // already in the saved data.
                _workflowPage.SaveGraph();
                _workflowPage.UpdateGraph(false);
            }
        }

        internal static bool ExcludeInfo()
        {
            // Returns a constant true and reads no state.
            return true;
        }

        internal static bool ViewInfo()
        {
            // Returns a constant false and reads no state.
            return false;
        }
    }
}
