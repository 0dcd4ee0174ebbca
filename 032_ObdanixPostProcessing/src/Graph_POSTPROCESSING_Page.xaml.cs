/*
 * Edits one post-processing node of a graph, keeping three strings in the node's NodeDatas list in
 * step with three text boxes: index 0 with Name (the saved PostModel file), 1 with Title and 2
 * with ResultFilename. SetProjectViewModel and SetGraphNodeModel must be called before any button
 * handler runs, because the handlers read the study directory from the project view model and
 * write back into the node. CompareMapping loads the study's design model, lets the user edit a
 * PostModel in a dialog, saves it beside the study and calls the save-graph callback. CloneMapping
 * loads the study's solution and runs PostAnalysis with the saved PostModel to write a result
 * file. It then records that file in the node and opens it through PrepareMapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Project;
using Obdanix.PostProcessing.Connections;
using Obdanix.SDK;

namespace Obdanix.PostProcessing {
    public partial class Graph_POSTPROCESSING_Page {
        #region Property

        private IObdanixApplication _Application;
        private GraphNodeModel _GraphNodeModel;
        private ProjectViewModel _ProjectViewModel;
        /// <summary>
        /// Callback supplied together with the graph node; invoking it persists the graph after
        /// NodeDatas entries change.
        /// </summary>
        private Action _SaveGraphMethod;

        public Graph_POSTPROCESSING_Page(IObdanixApplication aApplication) {
            InitializeComponent();
            _Application = aApplication;
        }
        
        #endregion
        
        #region Event Handler
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CompareMapping(object sender, RoutedEventArgs e) {
            // Stops unless ProcessMapping.FindUtils accepts this handler's code, so nothing is
            // loaded, deleted or saved in that case.
            if (!Obdanix.PostProcessing.Connections.ProcessMapping.FindUtils(108))
                return;

            Obdanix.MetaPiping.Core.Model designModel = LoadDesignModel();
            if (designModel == null) {
                System.Windows.MessageBox.Show(Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1660));
                return;
            }

            // IsSavable is true, so a model comes back even when Name is empty or its file is
            // missing or unreadable, letting the user define a new mapping from scratch.
            PostModel postModel = LoadPostModel(designModel, true);
            if (postModel == null) {
                return;
            }

            PostDefinition definitionDialog = new PostDefinition(_Application, postModel);
            bool? dialogResult = definitionDialog.ShowDialog();
            // A null result (dialog closed) counts the same as false: the edits are dropped and no
            // file or node data changes.
            if (!dialogResult.GetValueOrDefault()) {
                return;
            }

            // When the node already names a file other than the one the edited model will produce,
            // the old file and its result-extension sibling are deleted first. If the model was
            // renamed from A to B, A's files are removed, and only B's file is written below.
            if (Name.Text != "" && Name.Text != postModel.Name + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1664)) {
                string oldFilename = _ProjectViewModel.GetCurrentStudyDirectory() + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1668) + Name.Text;
                if (File.Exists(oldFilename)) {
                    File.Delete(oldFilename);
                }
                // ChangeExtension swaps the old file's extension, so this second delete targets
                // the companion file with the same base name.
                oldFilename = System.IO.Path.ChangeExtension(oldFilename, Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1672));
                if (File.Exists(oldFilename)) {
                    File.Delete(oldFilename);
                }
            }

            // Name must be updated before the path is built, because the saved file name derives
            // from it. NodeDatas is updated afterwards so the graph callback persists the new name
            // and title.
            Name.Text = postModel.Name + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1664);
            string filename = _ProjectViewModel.GetCurrentStudyDirectory() + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1668) + Name.Text;
            postModel.SaveToFile(filename);
            _GraphNodeModel.NodeDatas[0] = Name.Text;
            Title.Text = postModel.Title;
            _GraphNodeModel.NodeDatas[1] = Title.Text;
            _SaveGraphMethod.Invoke();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private PostModel LoadPostModel(Obdanix.MetaPiping.Core.Model aModel, bool IsSavable) {
            PostModel postModel = new PostModel(aModel);

            if (string.IsNullOrEmpty(Name.Text)) {
                if (IsSavable) {
                    return postModel;
                }
                System.Windows.MessageBox.Show(Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1676));
                return null;
            }

            bool isLoaded = false;
            string filename = _ProjectViewModel.GetCurrentStudyDirectory() + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1680) + Name.Text;
            if (File.Exists(filename)) {
                try {
                    postModel.LoadFromFile(filename);
                    isLoaded = true;
                } catch {
                    System.Windows.MessageBox.Show(Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1684));
                }
            } else {
                System.Windows.MessageBox.Show(Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1688));
            }

            // A file that exists but throws while loading still yields the unloaded model when
            // IsSavable is true.
            if (IsSavable || isLoaded) {
                return postModel;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloneMapping(object sender, RoutedEventArgs e) {
            if (!Obdanix.PostProcessing.Connections.ProcessMapping.FindUtils(112))
                return;

            Obdanix.MetaPiping.Core.Solution solution = LoadSolution();
            // Both the solution and its mechanical solution are required, since the design model
            // for LoadPostModel is taken from the latter.
            if (solution == null || solution.GetMechanicalSolution() == null) {
                MessageBox.Show(Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1692));
                return;
            }

            // Passing false means a node with no saved, readable mapping file produces null, and
            // then only the disposal below runs.
            PostModel postModel = LoadPostModel(solution.GetMechanicalSolution().GetDesignModel(), false);
            if (postModel != null) {
                // The result file is named after the model plus the same extension CompareMapping
                // uses when it deletes an old companion file.
                string resultFilename = Path.Combine(_ProjectViewModel.GetCurrentStudyDirectory(), postModel.Name + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1672));
                PostAnalysis analysis = new PostAnalysis();
                if (analysis.Calculate(postModel, solution, resultFilename)) {
                    ResultFilename.Text = postModel.Name + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1672);
                    // Index 2 holds the result name; the callback runs only when one was supplied.
                    _GraphNodeModel.NodeDatas[2] = ResultFilename.Text;
                    if (_SaveGraphMethod != null) {
                        _SaveGraphMethod.Invoke();
                    }
                    // Reuses the click handler with the ResultFilename box as sender, so the new
                    // result opens in the viewer right away.
                    PrepareMapping(ResultFilename, null);
                } else {
                    MessageBox.Show(Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1696));
                }
            }

            // Reached on every path once the null check passed, including when LoadPostModel
            // returns null or the calculation fails.
            DisposeSolution(solution);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PrepareMapping(object sender, MouseButtonEventArgs e) {
            _ProjectViewModel.GetTextEditorFilename();
            // The sender must be a TextBox; the cast throws for any other control.
            String resultName = ((TextBox)sender).Text;
            if (resultName == "") {
                return;
            }

            string filename = Path.Combine(_ProjectViewModel.GetCurrentStudyDirectory(), resultName);
            // A name whose file is absent from the study directory is ignored without a message.
            if (File.Exists(filename)) {
                ResultViewer viewer = new ResultViewer(filename);
                viewer.ShowDialog();
            }
        }

        #endregion

        #region Public Event
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetProjectViewModel(ProjectViewModel aProjectViewModel) {
            _ProjectViewModel = aProjectViewModel;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetButtonEnabled(bool aValue) {
            RunButton.IsEnabled = aValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetFilename(string aFilename) {
            Name.Text = aFilename;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetFilename() {
            return Name.Text;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetTitle(string aTitle) {
            Title.Text = aTitle;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetResultFilename(string aFilename) {
            ResultFilename.Text = aFilename;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetGraphNodeModel(GraphNodeModel aGraphNodeModel, Action aSaveGraphMethod) {
            _GraphNodeModel = aGraphNodeModel;
            // Reads indexes 0 to 2 directly, so NodeDatas must already hold at least three
            // entries.
            Name.Text = _GraphNodeModel.NodeDatas[0];
            Title.Text = _GraphNodeModel.NodeDatas[1];
            ResultFilename.Text = _GraphNodeModel.NodeDatas[2];
            _SaveGraphMethod = aSaveGraphMethod;
        }

        #endregion

        #region Private Event

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Obdanix.MetaPiping.Core.Solution LoadSolution() {
            string studyDirectory = _ProjectViewModel.GetCurrentStudyDirectory();
            string solverName = _ProjectViewModel.GetCurrentStudySolverName();
            // Without both a solver name and a study directory there is nothing to load, and
            // callers treat null as a missing solution.
            if (solverName == "" || studyDirectory == "") {
                return null;
            }

            Obdanix.MetaPiping.Core.Solution solution = new Obdanix.MetaPiping.Core.Solution(_Application, (IMechanicalSolution)null);
            try {
                // Load receives a design model read freshly from disk by LoadDesignModel, which
                // may be null if no design file is found.
                if (!solution.Load(solverName, studyDirectory, LoadDesignModel())) {
                    DisposeSolution(solution);
                }
            } catch (Exception) {
                DisposeSolution(solution);
            }
            return solution;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DisposeSolution(Solution aSolution) {
            // Accepts null so callers can dispose whatever LoadSolution returned without checking
            // first.
            if (aSolution != null) {
                aSolution.Dispose();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Obdanix.MetaPiping.Core.Model LoadDesignModel() {
            string studyDirectory = _ProjectViewModel.GetCurrentStudyDirectory();
            string studyName = _ProjectViewModel.GetCurrentStudyName();
            // Looks first for a file named after the current study, then for a fixed file name in
            // the same directory; null is returned when neither exists.
            string filename = System.IO.Path.Combine(studyDirectory, studyName + Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1700));
            if (!File.Exists(filename)) {
                filename = System.IO.Path.Combine(studyDirectory, Obdanix.PostProcessing.Connections.ProcessMapping.HiddenString(1704));
            }
            if (!File.Exists(filename)) {
                return null;
            }

            // Any exception while parsing the file is turned into a null result, which
            // CompareMapping reports with a message box.
            Obdanix.MetaPiping.Core.Model model = new Obdanix.MetaPiping.Core.Model(default(Obdanix.SDK.ObdanixModule));
            try {
                model.LoadFromFile(filename);
                return model;
            } catch (Exception) {
                return null;
            }
        }
        #endregion
    }
}
