/*
 * Keeps a graph node whose one frame hosts a study selector page, and stores the selection in the
 * node model's NodeDatas slots: slot 0 holds comma-joined study names, slot 1 the selection type,
 * slot 2 the filter and slot 3 comma-joined study ids. The constructor builds the node and
 * subscribes SetStudies to the page's file change event. BuildNode creates the frame that
 * OnInitializeObject compares against, so it has to run first for the frame branch to match.
 * OnInitializeObject sets the header and reloads the frame, dropping or renaming stored studies to
 * match the project. Each write to these slots is followed by the model-changed callback and a
 * status update of false.
 */
using Obdanix.Graph.Controls;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Obdanix.MetaPiping.Project
{
    public class SelectStudiesGraphNode : BaseGraphNode
    {
        /// <summary>
        /// The callbacks and model below are only held here, and every edit goes through
        /// nodeModel.NodeDatas.
        /// </summary>
        private IObdanixApplication application;

        private ProjectViewModel projectViewModel;

        private Func<string, string, string> getUniqueName;

        private Action<bool> updateNodeStatus;

        private Action modelChanged;

        private GraphNodeModel nodeModel;



        public GraphNode selectStudiesNode;



        private GraphNodeFrame studiesFrame;



        private Graph_Studies_Selector_Page selectorPage;

        /// <summary>
        /// Is true only while the frame reloads its contents in OnInitializeObject.
        /// </summary>
        private bool isLoading;



        public SelectStudiesGraphNode(IObdanixApplication aApplication, ProjectViewModel aViewModel, Func<string, string, string> aGetShapeName, Action<bool> aStatusChanged, Action aModelChanged, GraphNodeModel aModel)
        {
            application = aApplication;
            projectViewModel = aViewModel;
            getUniqueName = aGetShapeName;
            updateNodeStatus = aStatusChanged;
            modelChanged = aModelChanged;
            nodeModel = aModel;
            selectStudiesNode = new GraphNode();
            selectStudiesNode.Name = nodeModel.NodeName;
            selectStudiesNode.SpecialTag = this;
            // The stored Y is 36 below the shown position (see SetNewPosition).
            selectStudiesNode.Position = new System.Windows.Point(nodeModel.NodeX, nodeModel.NodeY - 36);
            selectorPage = new Graph_Studies_Selector_Page(aApplication, aApplication?.GetCurrentProjectDirectory());
            selectorPage.OnFileChange += SetStudies;
        }

        /// <summary>
        /// Handles the selector page's file change: the names and ids lists are written to slots 0
        /// and 3 in the same order, so the entry at a given index in each slot refers to the same
        /// study.
        /// </summary>
        private void SetStudies(List<string> studyNames, List<int> studyIds)

        {

            List<string> ids = studyIds.Select(id => $"{id}").ToList();

            this.nodeModel.NodeDatas[0] = string.Join(",", studyNames);

            this.nodeModel.NodeDatas[3] = string.Join(",", ids);

            this.modelChanged();

            this.updateNodeStatus(false);

        }



        public void BuildNode()
        {

            // The frame's unique name comes from the getUniqueName callback, built from the node
            // name and the frame label.
            studiesFrame = new GraphNodeFrame("STUDIES SELECT", this.selectStudiesNode);

            studiesFrame.Tag = "STUDIES SELECT";

            studiesFrame.Name = getUniqueName(selectStudiesNode.Name, "STUDIES SELECT");

            studiesFrame.SetPage(selectorPage, 300, 200);

            selectStudiesNode.AddShape(studiesFrame);

        }



        public override void OnInitializeObject(object source)
        {

            if (source == this.selectStudiesNode)

            {

                // An unparsable slot 1 yields 0, which takes the "SET TYPE FILTER" header.
                int.TryParse(nodeModel.NodeDatas[1], out int selectionType);


                if (selectionType == 2 || selectionType == 4)

                {

                    this.selectStudiesNode.SetHeader("SELECT STUDIES");

                }

                else

                {

                    this.selectStudiesNode.SetHeader("SET TYPE FILTER");

                }

                return;

            }

            if (source == this.studiesFrame)

            {

                bool changed = false;

                isLoading = true;

                selectorPage.StudiesTextBox.Clear();



                List<string> studyNames = new List<string>();

                List<string> studyIds = new List<string>();

                List<string> displayNames = new List<string>();



                if (projectViewModel != null)

                {

                    // An empty slot 0 is skipped because splitting "" would give one empty name.
                    if (nodeModel.NodeDatas[0] != "")

                    {

                        List<string> storedNames = nodeModel.NodeDatas[0].Split(',').ToList();

                        List<string> storedIds = nodeModel.NodeDatas[3].Split(',').ToList();

                        // Slots 0 and 3 are walked by the same index. For example, names "A,B"
                        // with ids "5,7" where study 7 no longer exists keep only "A" and "5", and
                        // set changed so the slots are rewritten below.
                        for (int index = 0; index < storedNames.Count; index++)

                        {

                            string storedName = storedNames[index];

                            // An unparsable id becomes 0 and is looked up like any other id.
                            int.TryParse(storedIds[index], out int studyId);

                            StudyModel study = projectViewModel.GetStudy(studyId);

                            if (study is null)

                            {

                                changed = true;

                                continue;

                            }



                            // The stored entry may be a path, so only its file name is compared
                            // with the project's current study name. A difference marks the node
                            // for rewriting with the current name.
                            string fileName = System.IO.Path.GetFileName(storedName);



                            displayNames.Add(study.StudyName);

                            studyNames.Add(study.StudyName);

                            studyIds.Add(storedIds[index]);



                            if (fileName != study.StudyName)

                            {

                                changed = true;

                            }

                        }

                    }

                }

                else

                {

                    // Without a project view model, the stored names are shown as they are, with
                    // no check against the project.
                    displayNames = nodeModel.NodeDatas[0].Split(',').ToList();

                }



                selectorPage.StudiesTextBox.Text = string.Join(Environment.NewLine, displayNames);



                // Slots 1 and 2 are cast straight to the page's enum types, with unparsable text
                // becoming 0.
                int.TryParse(nodeModel.NodeDatas[1], out int selection);

                selectorPage.selectionType = (ProjectSelectionType)selection;

                int.TryParse(nodeModel.NodeDatas[2], out int filter);

                selectorPage.filter = (ObdanixModuleFilter)filter;



                studiesFrame.SetLeftConnectorVisibility(false);

                studiesFrame.SetRightConnectorVisibility(true);

                isLoading = false;



                // The slots are rewritten only after loading ends, and only when some study was
                // dropped or renamed, so a reload that finds no difference leaves the model
                // untouched.
                if (changed)

                {

                    this.nodeModel.NodeDatas[0] = string.Join(",", studyNames);

                    this.nodeModel.NodeDatas[3] = string.Join(",", studyIds);

                    modelChanged();

                    updateNodeStatus(false);

                }
            }
        }



        public void Connected(bool value)

        {
            // While the node is connected, the page's select button is disabled.
            selectorPage.SelectButton.IsEnabled = !value;
        }



        public override void SetNewPosition()

        {
            this.nodeModel.NodeX = this.selectStudiesNode.Position.X;

            // Adds back the 36 that the constructor subtracted, so a save and a reload keep the
            // node where it was.
            this.nodeModel.NodeY = this.selectStudiesNode.Position.Y + 36;

            modelChanged();

        }



        public override void ClearValues()

        {

            // Clears only the names and ids. The selection type and filter in slots 1 and 2
            // remain.
            this.nodeModel.NodeDatas[0] = "";

            this.nodeModel.NodeDatas[3] = "";

            selectorPage.StudiesTextBox.Clear();

            modelChanged();

            updateNodeStatus(false);
        }

        public override void SetProperties()
        {

            int selectionIndex = new ComboWindow().ShowModal("METAPIPING", "CHOOSE ENTITY SELECTION TYPE", new List<string>() { "SELECT STUDY(/S) IN THIS PROJECT", "SELECT PROJECT(s) & STUDY(/S)", }, 1, "INSTRUCTIONS", "Select this entity in order to set up to work on Studies from the Project. You may either select Study(/s) in this present Project or select Project(s) and their corresponding study(/s)");

            // Cancelling either dialog returns a negative index and leaves the node unchanged,
            // even if the first choice was made.
            if (selectionIndex <= -1) { return; }



            int filterIndex = new ComboWindow().ShowModal("METAPIPING", "CHOOSE STUDY TYPE CONSTRAINT", new List<string>() { "ALL STUDIES", "METAPIPING", "FOLDER STUDIES" }, 0, "INSTRUCTIONS", "Select this entity in order to set up to work on Studies from the Project. You may either select Study(/s) in this present Project or select Project(s) and their corresponding study(/s)");

            if (filterIndex <= -1) { return; }



            this.nodeModel.NodeDatas[0] = "";



            // Dialog index 0 maps to selection type 2 and index 1 to 3. Header selection in
            // OnInitializeObject treats 2 and 4 as "SELECT STUDIES", so 3 gets "SET TYPE FILTER".
            this.nodeModel.NodeDatas[1] = (selectionIndex + 2).ToString();



            // Filter indexes 0, 1 and 2 are stored as -1, 0 and 1.
            this.nodeModel.NodeDatas[2] = (filterIndex - 1).ToString();



            // The stored names and ids are reset along with the new type and filter, and the page
            // is given the same values.
            this.nodeModel.NodeDatas[3] = "";



            selectorPage.StudiesTextBox.Clear();



            selectorPage.selectionType = (ProjectSelectionType)(selectionIndex + 2);



            selectorPage.filter = (ObdanixModuleFilter)(filterIndex - 1);



            this.modelChanged();

            updateNodeStatus(false);
        }



        public List<int> GetStudyIds()

        {

            List<int> studyIds = new List<int>() { };



            // Without this check, an empty slot would split into one empty entry and give a single
            // id of 0. Unparsable entries still become 0.
            if (this.nodeModel.NodeDatas[3] != "")
            {

                foreach (string idText in this.nodeModel.NodeDatas[3].Split(',').ToList())

                {

                    int.TryParse(idText, out int id);

                    studyIds.Add(id);

                }

            }



            return studyIds;

        }



        public List<string> GetStudyNames()

        {

            List<string> studySources = new List<string>();



            if (this.nodeModel.NodeDatas[0] != "")
            {

                foreach (string studyName in this.nodeModel.NodeDatas[0].Split(',').ToList())

                {

                    // Each stored name is joined to the current project directory, so the result
                    // is a list of full paths in slot order.
                    studySources.Add(System.IO.Path.Combine(projectViewModel.GetCurrentProjectDirectory(), studyName));

                }

            }



            return studySources;
        }
    }
}
