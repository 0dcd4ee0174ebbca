using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Layers;
using Obdanix.SDK;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// SocketPage.xaml 的互動邏輯
    /// </summary>
    public partial class SocketPage : Page, IObdanixLeftPage
    {

        public SocketPage(CommandController aCommandController)
        {
            InitializeComponent();
            this.aCommandController = aCommandController;
            aTitlePage = new TitlePage("", "");
            TitleFrame.NavigationService.Navigate(aTitlePage);
            aMessagePage = new MessagePage();
            MessageFrame.NavigationService.Navigate(aMessagePage);
            aLocalXPageHolder = new LocalXPage();
            LocalXFrame.NavigationService.Navigate(aLocalXPageHolder);
            aTagPage = new SectionPage();
            SectionFrame.NavigationService.Navigate(aTagPage);
            aOrientationPage = new OrientationPage(CreateSocket);
            OrientationFrame.NavigationService.Navigate(aOrientationPage);
            aInsertionPage = new InsertionPage(InsertSocket);
            InsertionFrame.NavigationService.Navigate(aInsertionPage);
            aEffectivePropertiesPage = new EffectivePropertiesPage();
            aEffectivePropertiesPage.SetFrame(EffectivePropertiesFrame);
            EffectivePropertiesFrame.NavigationService.Navigate(aEffectivePropertiesPage);
            aNextNodePage = new NextNodePage();
            NextNodeFrame.NavigationService.Navigate(aNextNodePage);
            aThreadPage = new LabelPage();
            LabelFrame.NavigationService.Navigate(aThreadPage);
            orientationHolder = OrientationFrame.Height;
            insertionHolder = InsertionFrame.Height;
            sectionPageHolder = SectionFrame.Height;
            nextNodeHolder = NextNodeFrame.Height;
        }
        IObdanixApplication application = null;
        CommandController aCommandController;
        DrawController aDrawController;
        SpecController aSpecController;
        SelectionController aSelectionController;
        LayerController aLayerController;
        TitlePage aTitlePage;
        MessagePage aMessagePage;
        LocalXPage aLocalXPageHolder;
        SectionPage aTagPage;
        OrientationPage aOrientationPage;
        InsertionPage aInsertionPage;
        EffectivePropertiesPage aEffectivePropertiesPage;
        NextNodePage aNextNodePage;
        LabelPage aThreadPage;
        devDept.Geometry.Point3D aLocalXPoint = new devDept.Geometry.Point3D();
        Vector3D localXvaluesVector;
        bool isCreatingMode = false;

        double distance;
        double orientationHolder = 0;
        double insertionHolder = 0;
        double sectionPageHolder = 0;
        double nextNodeHolder = 0;

        bool eventHolder = false;

        Node aHolderNode = null;

        /// <summary>
        /// Each child page receives the same application. Other members use this object for
        /// translated text.
        /// </summary>
        public void SetApplication(IObdanixApplication application)
        {
            aInsertionPage.SetApplication(application);
            aLocalXPageHolder.SetApplication(application);
            aEffectivePropertiesPage.SetApplication(application);
            aTagPage.SetApplication(application);
            aOrientationPage.SetApplication(application);
            this.application = application;
            aNextNodePage.SetApplication(application);
        }

        public void SetSelectionController(SelectionController aSelectionController)
        {
            this.aSelectionController = aSelectionController;
            aOrientationPage.SetSelectionController(this.aSelectionController);
            aTagPage.SetSelectionController(this.aSelectionController);
            aEffectivePropertiesPage.SetSelectionController(this.aSelectionController);
        }

        public void SetSpecificationController(SpecController aSpecController)
        {
            this.aSpecController = aSpecController;
            aTagPage.SetSpecificationController(aSpecController);
        }

        public void SetDrawController(DrawController aDrawController)
        {
            this.aDrawController = aDrawController;
            aOrientationPage.SetDrawController(aDrawController);
            aInsertionPage.SetDrawController(aDrawController);
            aLocalXPageHolder.SetDrawController(aDrawController);
        }

        public void SetLayerController(LayerController aLayerController)
        {
            this.aLayerController = aLayerController;
        }

        public void TranslateAll()
        {
            aTitlePage.Title.Text = application.GetTranslated(ParamsDatabaseConfig.DeleteReponse(668));
            aTitlePage.Description.Text = application.GetTranslated(ParamsDatabaseConfig.DeleteReponse(672));
            aMessagePage.Message.Text = this.application.GetTranslated(ParamsDatabaseConfig.DeleteReponse(664));
            aLocalXPageHolder.TranslateAll();
            aTagPage.TranslateAll();
            aOrientationPage.TranslateAll();
            aInsertionPage.TranslateAll();
            aEffectivePropertiesPage.TranslateAll();
            aNextNodePage.TranslateAll();
            aThreadPage.TranslateAll();
        }

        /// <summary>
        /// This does nothing until a selection controller is set, so SetSelectionController must be
        /// called first.
        /// </summary>
        public void InitializePage()
        {
            if (aSelectionController == null)
            {
                return;
            }

            // This flag must be raised before SelectionChanged, which returns early while it is
            // false. Most other handlers here also check it, so this call is what enables the
            // page.
            eventHolder = true;
            aTagPage.InitializePage(0);
            aEffectivePropertiesPage.InitializePage();
            aNextNodePage.InitializePage();
            aThreadPage.InitializePage();
            SelectionChanged();

            // Unit labels are shown as tooltips even while a box is disabled, so a locked length
            // still shows its unit.
            Length.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Length.ToolTip = aSelectionController.model.Units.GetUnitLabel(UNIT.Length);
            Mass.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Mass.ToolTip = aSelectionController.model.Units.GetUnitLabel(UNIT.Mass);
            Thickness.SetValue(ToolTipService.ShowOnDisabledProperty, true);
            Thickness.ToolTip = aSelectionController.model.Units.GetUnitLabel(UNIT.Diameter);
        }

        public void FinalizePage()
        {
            // Clearing the flag first makes SelectionChanged, DrawOverlay and
            // MouseDownWithSelection ignore late events while the child pages finalize.
            eventHolder = false;
            if (isCreatingMode)
            {
                isCreatingMode = false;
                aDrawController.InvalidateScene(false);
            }
            aThreadPage.FinalizePage();
            aNextNodePage.FinalizePage();
            aTagPage.FinalizePage();
            aOrientationPage.FinalizePage();
            aInsertionPage.FinalizePage();
            aEffectivePropertiesPage.FinalizePage();
        }

        public void SelectionChanged()
        {
            if (aSelectionController == null)
            {
                return;
            }
            if (!eventHolder)
            {
                return;
            }

            aHolderNode = null;
            isCreatingMode = false;
            aLocalXPoint.X = 0.0;
            aLocalXPoint.Y = 0.0;
            aLocalXPoint.Z = 0.0;
            localXvaluesVector.X = 0.0;
            localXvaluesVector.Y = 0.0;
            localXvaluesVector.Z = 0.0;
            // Heights and visibility are reset first, so a selection change never keeps frames
            // from the previous selection. The branches below then reopen only what applies.
            ButtonFrame.Height = 0.0;
            SectionFrame.Height = 0.0;
            NextNodeFrame.Height = 0.0;
            aTitlePage.ShowDatabaseButton(false);
            ButtonFrame.Visibility = Visibility.Visible;
            ButtonFrame.Height = 55.0;
            UpdateInsertVisibility(false);

            // The panel acts only on a single selection. Any other count hides the inputs and
            // shows a message, whose text depends on whether socket selection mode is active.
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                if (application != null)
                {
                    if (aSelectionController.GetSelectionType() != SelectionType.SOCKET)
                    {
                        aMessagePage.Message.Text = application.GetTranslated(ParamsDatabaseConfig.DeleteReponse(676));
                    }
                    else
                    {
                        aMessagePage.Message.Text = application.GetTranslated(ParamsDatabaseConfig.DeleteReponse(316));
                    }
                }
                MessageFrame.Height = 40.0;
                SocketPanel.Visibility = Visibility.Hidden;
                aDrawController.InvalidateScene(false);
                return;
            }

            MessageFrame.Height = 0.0;
            SocketPanel.Visibility = Visibility.Visible;
            aLocalXPageHolder.SetValues(0.0, 0.0, 0.0, null);
            Length.Text = ParamsDatabaseConfig.DeleteReponse(140);
            Length.IsEnabled = true;
            Mass.Text = ParamsDatabaseConfig.DeleteReponse(140);
            Thickness.Text = "";
            Create.Visibility = Visibility.Hidden;
            Modify.Visibility = Visibility.Hidden;
            Remove.Visibility = Visibility.Hidden;
            OrientationFrame.Height = 0.0;
            aOrientationPage.SetActive(false);
            InsertionFrame.Height = 0.0;
            aInsertionPage.SetActive(false);
            aTitlePage.ShowDatabaseButton(true);

            Node node = selectedList[0] as Node;
            if (node != null)
            {
                aHolderNode = node;
                aLocalXPoint.X = node.Coor.X;
                aLocalXPoint.Y = node.Coor.Y;
                aLocalXPoint.Z = node.Coor.Z;
                // This direction is later scaled by the entered length in Create_Click and drawn
                // as a unit-length arrow in DrawOverlay.
                ModelHelper.CalculateDirection(node, ref localXvaluesVector, null);

                // A free end that is neither a valve special node nor a bend node can take a
                // socket that extends the line. Orientation is shown for it, and insert mode
                // starts checked.
                if (node.Elements.Count == 1
                    && ModelHelper.IsNodeaValveSpecialNode(aSelectionController.model, node) == null
                    && ModelHelper.IsNodeABendNode3(aSelectionController.model, node) == null)
                {
                    aOrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                    OrientationFrame.Height = orientationHolder;
                    aOrientationPage.SetActive(true);
                    UpdateInsertVisibility(true);
                    ChkInsert.IsChecked = true;
                    // Passing null for sender and arguments runs the same logic as a user click.
                    // It depends on aHolderNode having been set just above.
                    ChkInsert_Click(null, null);
                }
                else if (node.Elements.Count == 2)
                {
                    ButtonFrame.Height = 0.0;
                    ButtonFrame.Visibility = Visibility.Hidden;
                    UpdateInsertVisibility(true);
                    ChkInsert.IsChecked = true;
                    ChkInsert_Click(null, null);
                }
                else
                {
                    UpdateInsertVisibility(false);
                    ChkInsert.IsChecked = false;
                    ChkInsert_Click(null, null);
                    Length.IsEnabled = false;
                }
                NextNodeFrame.Height = nextNodeHolder;
            }
            else if (selectedList[0] is Socket)
            {
                Socket socket = (Socket)selectedList[0];
                // An existing socket's length is fixed. It is shown converted from MKS but
                // disabled, and ModifySocketCommand takes no length.
                Length.Text = aSelectionController.model.Units.ConvertFromMKSToString(UNIT.Length, socket.DL.Length, 20, false);
                Length.IsEnabled = false;
                ButtonFrame.Height = 55.0;
                aLocalXPageHolder.SetValues(socket.XDir.X, socket.XDir.Y, socket.XDir.Z, socket);
                SectionFrame.Height = sectionPageHolder;
                Mass.Text = aSelectionController.model.Units.ConvertFromMKSToString(UNIT.Mass, socket.Mass, 20, false);
                // A ThicknessFactor of exactly 2.0 is shown as an empty box, matching the create
                // and modify paths, where an empty box is stored as 2.0. Changing one side without
                // the other breaks this round trip.
                if (socket.ThicknessFactor != 2.0)
                {
                    Thickness.Text = aSelectionController.model.Units.ConvertFromMKSToString(UNIT.Diameter, socket.ThicknessFactor, 20, false);
                }
                else
                {
                    Thickness.Text = "";
                }
                aThreadPage.SetLabel(socket.Label);
                Modify.Visibility = Visibility.Visible;
                Remove.Visibility = Visibility.Visible;
            }

            aDrawController.InvalidateScene(false);
        }

        /// <summary>
        /// This variant passes the offset and next node directly and does not check the length,
        /// unlike Create_Click and InsertSocket.
        /// </summary>
        private void CreateSocket(double dx, double dy, double dz, Node aNextNode)
        {
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            // A section, pipe and material must all be chosen in the current specification, or
            // nothing is created and no message is shown.
            if (node == null || aSpecController.currentPipingValues.SpecSection == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            double mass = aSelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            // An empty Thickness box stands for the value 2.0, so clearing the field and applying
            // stores 2.0 rather than converting an empty string.
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = aSelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            aLocalXPageHolder.GetValues(out xDirX, out xDirY, out xDirZ);
            double effectiveDiameter, effectiveThickness;
            aEffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            aSpecController.currentPipingValues.Layer = aLayerController.CurrentLayer;
            aSpecController.currentPipingValues.Label = aThreadPage.GetLabel();
            aSpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            aSpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;

            // If the next-node page rejects its inputs, nothing is added and the shared piping
            // values keep the layer, label and effective properties written above.
            if (!aNextNodePage.SetPropertiesToCurrentPipingValues(aSelectionController.model, aSpecController.currentPipingValues))
            {
                return;
            }

            // The selection type is set to NONE while the command runs and then to SOCKET, so the
            // following selection change is handled in socket mode.
            aSelectionController.SetSelectionType(SelectionType.NONE);
            AddSocketCommand command = new AddSocketCommand(aSelectionController.model, node, aNextNode, dx, dy, dz,
                xDirX, xDirY, xDirZ, mass, thickness, aSpecController.currentPipingValues, -1);
            aCommandController.AddCommand(command);
            aSelectionController.SetSelectionType(SelectionType.SOCKET);
            aSelectionController.UnselectList();
            aSelectionController.NotifyAllPluginsFromSelectionChanged();
            // The shared piping values are reset only after a successful add, so a rejected
            // attempt leaves them as they were.
            aNextNodePage.InitializeCurrentPipingValues(aSpecController.currentPipingValues);
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            if (node == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecSection == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            double length = aSelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            // The negated test also rejects NaN, as well as zero and negative lengths, if the
            // conversion returns NaN for text it cannot parse.
            if (!(length > 0.0))
            {
                MessageBox.Show(ParamsDatabaseConfig.DeleteReponse(332));
                return;
            }

            double mass = aSelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = aSelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            aLocalXPageHolder.GetValues(out xDirX, out xDirY, out xDirZ);
            double effectiveDiameter, effectiveThickness;
            aEffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            aSpecController.currentPipingValues.Layer = aLayerController.CurrentLayer;
            aSpecController.currentPipingValues.Label = aThreadPage.GetLabel();
            aSpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            aSpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;

            if (!aNextNodePage.SetPropertiesToCurrentPipingValues(aSelectionController.model, aSpecController.currentPipingValues))
            {
                return;
            }

            aSelectionController.SetSelectionType(SelectionType.NONE);
            // The offset is the node's direction scaled by the length. For example, a direction of
            // (0, 0, 1) and a length of 0.15 gives an offset of (0, 0, 0.15).
            AddSocketCommand command = new AddSocketCommand(aSelectionController.model, node, null,
                localXvaluesVector.X * length, localXvaluesVector.Y * length, localXvaluesVector.Z * length,
                xDirX, xDirY, xDirZ, mass, thickness, aSpecController.currentPipingValues, -1);
            aCommandController.AddCommand(command);
            aSelectionController.SetSelectionType(SelectionType.SOCKET);
            aSelectionController.UnselectList();
            aSelectionController.NotifyAllPluginsFromSelectionChanged();
            aNextNodePage.InitializeCurrentPipingValues(aSpecController.currentPipingValues);
        }

        private void InsertSocket(InsertMode insertMode)
        {
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            if (node == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecSection == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecMaterial == null)
            {
                return;
            }

            double length = aSelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            if (!(length > 0.0))
            {
                MessageBox.Show(ParamsDatabaseConfig.DeleteReponse(332));
                return;
            }

            double mass = aSelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = aSelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            aLocalXPageHolder.GetValues(out xDirX, out xDirY, out xDirZ);
            double effectiveDiameter, effectiveThickness;
            aEffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            aSpecController.currentPipingValues.Layer = aLayerController.CurrentLayer;
            aSpecController.currentPipingValues.Label = aThreadPage.GetLabel();
            aSpecController.currentPipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            aSpecController.currentPipingValues.MKS_EffectiveThickness = effectiveThickness;

            if (!aNextNodePage.SetPropertiesToCurrentPipingValues(aSelectionController.model, aSpecController.currentPipingValues))
            {
                return;
            }

            // Insertion uses the entered length and the mode chosen on the insertion page. The
            // selection type is left unchanged here, unlike in the add paths.
            InsertSocketCommand command = new InsertSocketCommand(aSelectionController.model, node, length, insertMode,
                xDirX, xDirY, xDirZ, mass, thickness, aSpecController.currentPipingValues);
            aCommandController.AddCommand(command);
            aSelectionController.UnselectList();
            aSelectionController.NotifyAllPluginsFromSelectionChanged();
            aNextNodePage.InitializeCurrentPipingValues(aSpecController.currentPipingValues);
        }

        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            if (!(selectedList[0] is Socket))
            {
                return;
            }
            Socket socket = (Socket)selectedList[0];

            double mass = aSelectionController.model.Units.ConvertToMKS(UNIT.Mass, Mass.Text);
            double thickness;
            if (Thickness.Text == "")
            {
                thickness = 2.0;
            }
            else
            {
                thickness = aSelectionController.model.Units.ConvertToMKS(UNIT.Diameter, Thickness.Text);
            }

            double xDirX, xDirY, xDirZ;
            aLocalXPageHolder.GetValues(out xDirX, out xDirY, out xDirZ);

            PipeModel pipe;
            SpecificationPipe specificationPipe;
            aTagPage.GetSection(out pipe, out specificationPipe);
            string materialName;
            MaterialModel material;
            aTagPage.GetMaterial(out materialName, out material);
            double effectiveDiameter, effectiveThickness;
            aEffectivePropertiesPage.GetMKSProperties(out effectiveDiameter, out effectiveThickness);

            // This starts from the socket's own stored values and then overrides only the section,
            // material, effective properties and label from the pages. Other stored properties are
            // kept as they are.
            CurrentPipingValues pipingValues = CurrentPipingValues.CreateCurrentPipingValuesFromPiping(aSelectionController.model, socket);
            pipingValues.SpecSection = specificationPipe;
            pipingValues.SectionName = specificationPipe.ID;
            pipingValues.SpecPipe = pipe;
            pipingValues.MaterialName = materialName;
            pipingValues.SpecMaterial = material;
            pipingValues.MKS_EffectiveDiameter = effectiveDiameter;
            pipingValues.MKS_EffectiveThickness = effectiveThickness;
            pipingValues.Label = aThreadPage.GetLabel();

            ModifySocketCommand command = new ModifySocketCommand(aSelectionController.model, socket, xDirX, xDirY, xDirZ, mass, thickness, pipingValues);
            aCommandController.AddCommand(command);
            aSelectionController.UnselectList();
            aSelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Socket socket = selectedList[0] as Socket;
            if (socket == null)
            {
                return;
            }

            // The socket is removed through the undoable command history like every other change.
            RemoveElementCommand command = new RemoveElementCommand(aSelectionController.model, new List<Element>() { socket }, true);
            aCommandController.AddCommand(command);
            aSelectionController.UnselectList();
            aSelectionController.NotifyAllPluginsFromSelectionChanged();
        }

        /// <summary>
        /// This runs whenever the text selection in the Length box changes, so typing refreshes the
        /// insertion preview. It only acts for a single selected node with two elements.
        /// </summary>
        private void Length_SelectionChanged(object sender, RoutedEventArgs e)
        {
            double length = aSelectionController.model.Units.ConvertToMKS(UNIT.Length, Length.Text);
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }
            Node node = selectedList[0] as Node;
            if (node == null)
            {
                return;
            }
            if (node.Elements.Count != 2)
            {
                return;
            }
            aInsertionPage.InitializePage(node, length);
        }

        public void DrawOverlay(object aScene)
        {
            if (aDrawController == null)
            {
                return;
            }
            if (!eventHolder)
            {
                return;
            }
            if (aSpecController == null)
            {
                return;
            }
            if (aSpecController.currentPipingValues.SpecPipe == null)
            {
                return;
            }

            // If no section has been picked on the tag page, the preview uses a section built from
            // the current specification pipe's diameter and thickness, converted to MKS.
            PipeSection section = aTagPage.GetSection(aSelectionController.model);
            if (section == null)
            {
                section = new PipeSection(-1, "",
                    aSelectionController.model.Units.ConvertToMKS(UNIT.Diameter, aSpecController.currentPipingValues.SpecPipe.OutsideDiameter),
                    aSelectionController.model.Units.ConvertToMKS(UNIT.Diameter, aSpecController.currentPipingValues.SpecPipe.Thickness));
            }
            aOrientationPage.DrawOverlay(aScene, section, aLocalXPageHolder.GetXDir());
            aInsertionPage.DrawOverlay(aScene);
            aLocalXPageHolder.DrawOverlay(aScene);

            if (isCreatingMode)
            {
                // The arrow runs from one unit along the direction back to the node, so it points
                // at the node and its length does not depend on the entered length.
                aDrawController.DrawArrowOverlay(aLocalXPoint.X + localXvaluesVector.X, aLocalXPoint.Y + localXvaluesVector.Y, aLocalXPoint.Z + localXvaluesVector.Z,
                    aLocalXPoint.X, aLocalXPoint.Y, aLocalXPoint.Z, System.Drawing.Color.Blue, 1f, 0.25);
            }

            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            // Only the first selected item is labelled, and only when it is an element. Both
            // end-node names are drawn.
            if (selectedList.Count > 0 && selectedList[0] is Element)
            {
                Element sampleElement = (Element)selectedList[0];
                aDrawController.DrawTextOverlay(sampleElement.Node1.Coor.X, sampleElement.Node1.Coor.Y, sampleElement.Node1.Coor.Z,
                    sampleElement.Node1.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
                aDrawController.DrawTextOverlay(sampleElement.Node2.Coor.X, sampleElement.Node2.Coor.Y, sampleElement.Node2.Coor.Z,
                    sampleElement.Node2.Name, 8.25f, System.Drawing.Color.Black, 0f, 0f);
            }
        }

        /// <summary>
        /// A specification change rebuilds the panel as if the selection had changed.
        /// </summary>
        public void SpecificationChanged()
        {
            SelectionChanged();
        }

        /// <summary>
        /// The nominal size comes from the specification, or from the section shown on the tag page
        /// when a socket is selected. Defaults are looked up by the library standard and that size.
        /// </summary>
        private void LoadSocketDefaults(object sender)
        {
            List<object> selectedList = (List<object>)aSelectionController.selectedList;
            if (selectedList.Count != 1)
            {
                return;
            }

            // Without a chosen section, the size must come from the tag page of a selected socket.
            string dN = aSpecController.currentPipingValues.SpecSection != null ? aSpecController.currentPipingValues.SpecSection.DN : null;
            string specName = aSpecController.currentSpecificationName;
            PipingLibraryModel specLibrary = aSpecController.GetPipingLibraryOfSpec(specName);
            if (selectedList[0] is Socket)
            {
                PipeModel pipe;
                SpecificationPipe specificationPipe;
                aTagPage.GetSection(out pipe, out specificationPipe);
                dN = specificationPipe.DN;
            }
            if (dN == null)
            {
                return;
            }
            if (specLibrary == null)
            {
                return;
            }

            UNITSYSTEM uNITSYSTEM = default(UNITSYSTEM);
            SocketTypeItem curSocket = aSpecController.SelectComponentSocket(specLibrary.Standard, dN, out uNITSYSTEM);
            if (curSocket == null)
            {
                return;
            }
            Length.Text = curSocket.Length.ToString();
            Mass.Text = curSocket.Mass.ToString();
            // The same 2.0 means empty rule as SelectionChanged, so loaded defaults and existing
            // sockets display alike.
            Thickness.Text = ((curSocket.ThicknessFactor == 2.0) ? "" : curSocket.ThicknessFactor.ToString());
        }

        /// <summary>
        /// Insert and its label are shown or hidden together.
        /// </summary>
        private void UpdateInsertVisibility(bool e)
        {
            InsertText.Visibility = (e ? Visibility.Visible : Visibility.Hidden);
            ChkInsert.Visibility = InsertText.Visibility;
        }

        private void ChkInsert_Click(object sender, RoutedEventArgs e)
        {
            if (aHolderNode == null)
            {
                return;
            }
            UpdateInsertMode(ChkInsert.IsChecked.Value);
        }

        private void UpdateInsertMode(bool insert)
        {
            if (insert)
            {
                OrientationFrame.Height = 0.0;
                aOrientationPage.SetActive(false);
                ChkInsert.IsChecked = true;
                isCreatingMode = true;
                // ButtonFrame visibility was set by SelectionChanged before this call. Visible
                // means an end node, which uses Create. Hidden means a mid-line node, which uses
                // the insertion page.
                if (ButtonFrame.Visibility == Visibility.Visible)
                {
                    Create.Visibility = Visibility.Visible;
                }
                else
                {
                    InsertionFrame.Height = insertionHolder;
                    aInsertionPage.SetActive(true);
                }
                Length.IsEnabled = true;
            }
            else
            {
                OrientationFrame.Height = orientationHolder;
                aOrientationPage.SetActive(true);
                // This assumes exactly one item is selected. It is reached only through
                // ChkInsert_Click, which requires aHolderNode, and that is set only when one node
                // is selected.
                Node node = ((List<object>)aSelectionController.selectedList)[0] as Node;
                if (node != null)
                {
                    aOrientationPage.InitializePage(node.Coor.X, node.Coor.Y, node.Coor.Z, false);
                }
                InsertionFrame.Height = 0.0;
                aInsertionPage.SetActive(false);
                ChkInsert.IsChecked = false;
                isCreatingMode = false;
                Create.Visibility = Visibility.Hidden;
                Length.IsEnabled = false;
            }
            // This refreshes the insertion preview for the current length. It does nothing unless
            // a two-element node is selected.
            Length_SelectionChanged(null, null);
            aDrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Clicks in the view are passed to the orientation page only while the page is active.
        /// </summary>
        public void MouseDownWithSelection(object aSelectedObject)
        {
            if (eventHolder)
                aOrientationPage.MouseDownWithSelection(aSelectedObject);
        }
    }
}
