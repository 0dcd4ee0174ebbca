/*
 * Fills report templates for a finite-element analysis: FillBlock copies a template block once per
 * data row (lines of an .eap file, mesh nodes of selected groups, or configuration property
 * pairs), and FillRun replaces @-delimited tokens in each copy's text with that row's values.
 * FillUnknown handles single placeholders, writing a configuration value as text or inserting a
 * picture (a rendered result plot or the configuration's logo) scaled to the width of its cell or
 * page. Result plots come from RenderResultBitmap, which runs on the supplied dispatcher and
 * changes the shared mesh's group visibility, the plot mode and the 3D view before capturing. Unit
 * factors are computed once in the constructor and are passed with every coordinate and
 * displacement written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using Obdanix.Aster.Core;
using Obdanix.Engine3D;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.Reporting;
using Obdanix.SDK;
using devDept.Eyeshot;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Shapes;
using Telerik.Windows.Documents.Media;

namespace Obdanix.FEA
{
    /// <summary>
    /// Holds the configuration, mesh and unit factors shared by every fill call. FillBlock,
    /// FillUnknown and FillRun all read the same instance state.
    /// </summary>
    public class FEADocumentFiller : BaseDocumentFiller
    {
        /// <summary>
        /// Supplies report values, property dictionaries, the logo image, and through owner the
        /// working directory, model units and 3D workspace.
        /// </summary>
        private FEABaseConfiguration m_Configuration;

        /// <summary>
        /// Source of the node rows for the aConfig block, and of the groups whose visibility is
        /// changed before each plot.
        /// </summary>
        private ShellMesh m_Mesh;

        /// <summary>
        /// Reciprocal of the model's length multiplier. For example, a multiplier of 0.001 gives a
        /// factor of 1000.
        /// </summary>
        private double m_LengthFactor;

        /// <summary>
        /// Reciprocal of the model's displacement multiplier, derived the same way as the length
        /// factor.
        /// </summary>
        private double m_DisplacementFactor;

        /// <summary>
        /// Kept at 1, so stress and compression values are passed to StrUtils.Format unscaled.
        /// </summary>
        private double m_StressFactor;

        /// <summary>
        /// Fills the report of one analysis from its configuration and mesh; lengths and
        /// displacements (in metres) are shown in the model's units, stresses as read.
        /// </summary>
        public FEADocumentFiller(System.Windows.Threading.Dispatcher aDispatcher, string aStudyName, string aAnalysisName, FEABaseConfiguration aConfiguration, ShellMesh aMesh)
        {
            dispatcher = aDispatcher;
            studyName = aStudyName;
            analysisName = aAnalysisName;
            m_Configuration = aConfiguration;
            m_Mesh = aMesh;
            // The unit set is read once here, so a change to the model's units after construction
            // does not reach this filler.
            Units units = aConfiguration.owner.selectionController.model.Units;
            m_LengthFactor = 1d / units.GetUnitMultiplier(UNIT.Length);
            m_DisplacementFactor = 1d / units.GetUnitMultiplier(UNIT.Displacement);
            m_StressFactor = 1d;
        }

        /// <summary>
        /// Holds no resources to release, so this does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
        }

        /// <summary>
        /// An iterator method: nothing is read, duplicated or yielded until the caller enumerates
        /// the result. Each yielded block is a fresh duplicate of the template, filled with a
        /// single row object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<BlockBase> FillBlock(BlockBase aBlock, PlaceHolder aPlaceHolder, ReportSection aReportSection)
        {
            switch (aReportSection)
            {
                // Header and footer give at most one copy, filled with a null row, which FillRun's
                // switch does not match.
                case ReportSection.Header:
                case ReportSection.Footer:
                    // A null duplicate is skipped rather than yielded, in this case and in every
                    // loop below.
                    BlockBase aBlock2 = DuplicateBlock(aBlock);
                    if (aBlock2 != null)
                    {
                        FillBlock(aBlock2, null);
                        yield return aBlock2;
                    }

                    break;
                // A content key other than the four handled tags falls out of the inner switch and
                // yields no blocks.
                case ReportSection.Content:
                    switch (aPlaceHolder.Key)
                    {
                        case Tags.rPath:
                            {
                                // The file is named after the analysis and sits in the owner's
                                // working directory. If it is missing, this tag yields nothing.
                                string items = Path.Combine(m_Configuration.owner.workingDirectory, analysisName + ".eap");
                                if (File.Exists(items))
                                {
                                    // Every line becomes one block, blank lines included, and
                                    // FillRun puts it in place of @ExportPath@.
                                    string[] array2 = File.ReadAllLines(items);
                                    foreach (string aObject in array2)
                                    {
                                        aBlock2 = DuplicateBlock(aBlock);
                                        if (aBlock2 != null)
                                        {
                                            FillBlock(aBlock2, aObject);
                                            yield return aBlock2;
                                        }
                                    }
                                }

                                break;
                            }

                        case Tags.aConfig:
                            {
                                // When the placeholder carries parameters, their Groups list
                                // chooses which groups' nodes are listed. Otherwise all mesh
                                // groups are used. An empty Groups list matches no shell and
                                // yields no rows.
                                ResultParams resultParams = aPlaceHolder.Deserialize<ResultParams>(0);
                                List<string> list = (resultParams != null) ? resultParams.Groups : new List<string>(m_Mesh.groups.Select(g => g.name).ToList());
                                // Collects each node once, even when several shells share it.
                                // Contains on a List is a linear search.
                                List<ShellNode> list2 = new List<ShellNode>();
                                foreach (Shell aShell in m_Mesh.shells)
                                {
                                    if (!list.Contains(aShell.group.name))
                                    {
                                        continue;
                                    }

                                    // node1 is added without a null check, while nodes 2 to 4 are
                                    // checked, so shells with fewer corners are allowed.
                                    if (!list2.Contains(aShell.node1))
                                    {
                                        list2.Add(aShell.node1);
                                    }

                                    if (aShell.node2 != null && !list2.Contains(aShell.node2))
                                    {
                                        list2.Add(aShell.node2);
                                    }

                                    if (aShell.node3 != null && !list2.Contains(aShell.node3))
                                    {
                                        list2.Add(aShell.node3);
                                    }

                                    if (aShell.node4 != null && !list2.Contains(aShell.node4))
                                    {
                                        list2.Add(aShell.node4);
                                    }
                                }

                                // Rows come out in ascending node id, not in the order the shells
                                // were visited.
                                List<ShellNode> list3 = list2.OrderBy(n => n.id).ToList();
                                foreach (ShellNode aObject2 in list3)
                                {
                                    aBlock2 = DuplicateBlock(aBlock);
                                    if (aBlock2 != null)
                                    {
                                        FillBlock(aBlock2, aObject2);
                                        yield return aBlock2;
                                    }
                                }

                                break;
                            }

                        // One row per general report property. The key and value fill @fAttribute@
                        // and @fValue@.
                        case Tags.rConfig:
                            {
                                Dictionary<string, string> aDictionary = m_Configuration.GetReportProperties();
                                foreach (KeyValuePair<string, string> item in aDictionary)
                                {
                                    aBlock2 = DuplicateBlock(aBlock);
                                    if (aBlock2 != null)
                                    {
                                        FillBlock(aBlock2, item);
                                        yield return aBlock2;
                                    }
                                }

                                break;
                            }

                        // Same pattern as rConfig, but the rows come from the mesh size
                        // properties.
                        case Tags.eConfig:
                            {
                                Dictionary<string, string> aDictionary = m_Configuration.GetReportMeshSizeProperties();
                                foreach (KeyValuePair<string, string> item2 in aDictionary)
                                {
                                    aBlock2 = DuplicateBlock(aBlock);
                                    if (aBlock2 != null)
                                    {
                                        FillBlock(aBlock2, item2);
                                        yield return aBlock2;
                                    }
                                }

                                break;
                            }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles a placeholder that has no repeating rows. Text keys get their value from
        /// GetReportValues, and two keys produce pictures.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void FillUnknown(Paragraph aParagraph, PlaceHolder aPlaceHolder)
        {
            string cellString;
            // A key absent from the report values gives an empty string, so text placeholders are
            // written blank rather than skipped.
            if (!m_Configuration.GetReportValues().ContainsKey(aPlaceHolder.Key))
            {
                cellString = "";
            }
            else
            {
                cellString = m_Configuration.GetReportValues()[aPlaceHolder.Key];
            }

            string text = aPlaceHolder.Key;
            if (text == null)
            {
                return;
            }

            switch (text)
            {
                // Each of these keys writes its looked-up value as a single new run appended to
                // the paragraph. A key not listed here, and not a picture key, adds nothing.
                case "LCreateModel":
                case "SConnector":
                case "IConnector":
                case "CInDiscretize":
                case "LAnalyseMode":
                case "LResultMode":
                case "EMeshLog":
                case "AScale":
                case "MDensity":
                case "RGroupList":
                case "CStartProcess":
                case "ItemMeshSize":
                case "MonoLineThickness":
                    {
                        Run run = new Run(aParagraph.Document);
                        run.Text = cellString;
                        aParagraph.Inlines.Add(run);
                        break;
                    }

                // Picture settings come from the placeholder's first serialized parameter. Without
                // them, the defaults below apply.
                case "DContinuousPlot":
                    {
                        PictureParams pictureParams = aPlaceHolder.Deserialize<PictureParams>(0);
                        try
                        {
                            // Defaults are a displacement plot of all groups (an empty list), an
                            // isometric view, a factor of 1, and dimensions shown.
                            PlotMode plotMode = PlotMode.Displacement;
                            List<string> visibleGroups = new List<string>();
                            viewType view = viewType.Isometric;
                            double factor = 1.0;
                            bool showDimensions = true;
                            if (pictureParams != null)
                            {
                                // The acceptCompression flag is passed along with the combobox
                                // value, so the same ResultType can map to different plot modes.
                                plotMode = PlotModeHelper.ConvertComboboxToPlotMode(pictureParams.ResultType, m_Configuration.owner.acceptCompression);
                                visibleGroups = pictureParams.Groups;
                                view = (viewType)pictureParams.View;
                                factor = pictureParams.Factor;
                                // Only a Dim value of exactly 1 turns dimensions on.
                                showDimensions = pictureParams.Dim == 1;
                            }

                            // 2.0 is the scale passed to RenderToBitmap. If rendering fails, the
                            // paragraph is left empty.
                            Bitmap bitmap = RenderResultBitmap(plotMode, factor, 2.0, visibleGroups, showDimensions, view);
                            if (bitmap == null)
                            {
                                return;
                            }

                            MemoryStream stream = ConvertBitmapToStream(bitmap);
                            ImageInline imageInline = new ImageInline(aParagraph.Document);
                            imageInline.Image.ImageSource = new ImageSource(stream, "png");
                            // The aspect ratio is kept while the width is fitted. For example, an
                            // 800x400 bitmap in a cell 300 wide with 5 padding on each side gets
                            // width 280 and height 140.
                            double width = bitmap.Width;
                            double height = bitmap.Height;
                            double ratio = width / height;
                            TableCell cell = aParagraph.Parent as TableCell;
                            if (cell != null)
                            {
                                width = cell.PreferredWidth.Value - cell.Padding.Left - cell.Padding.Right - 10.0;
                                height = width / ratio;
                            }
                            else
                            {
                                // When the paragraph is directly in a section, the width is the
                                // page width minus both margins minus 10. If the paragraph is in
                                // neither a cell nor a section, the bitmap's pixel size is used.
                                Telerik.Windows.Documents.Flow.Model.Section section = aParagraph.Parent as Telerik.Windows.Documents.Flow.Model.Section;
                                if (section != null)
                                {
                                    System.Windows.Size pageSize = section.PageSize;
                                    width = pageSize.Width - section.PageMargins.Left - section.PageMargins.Right - 10.0;
                                    height = width / ratio;
                                }
                            }

                            imageInline.Image.Size = new System.Windows.Size(width, height);
                            aParagraph.Inlines.Add(imageInline);
                        }
                        catch
                        {
                            // Any failure while building or sizing the image leaves the paragraph
                            // without a picture instead of stopping the report.
                            return;
                        }

                        break;
                    }

                // The logo is the configuration's image, converted to a bitmap and sized by the
                // same cell or page rule as the plot.
                case "ReportLG":
                    {
                        try
                        {
                            Bitmap logo = WPFUtils.ConvertImageSourceToBitmap(m_Configuration.image);
                            if (logo == null)
                            {
                                return;
                            }

                            MemoryStream stream = ConvertBitmapToStream(logo);
                            ImageInline imageInline = new ImageInline(aParagraph.Document);
                            imageInline.Image.ImageSource = new ImageSource(stream, "png");
                            double width = logo.Width;
                            double height = logo.Height;
                            double ratio = width / height;
                            TableCell cell = aParagraph.Parent as TableCell;
                            if (cell != null)
                            {
                                width = cell.PreferredWidth.Value - cell.Padding.Left - cell.Padding.Right - 10.0;
                                height = width / ratio;
                            }
                            else
                            {
                                Telerik.Windows.Documents.Flow.Model.Section section = aParagraph.Parent as Telerik.Windows.Documents.Flow.Model.Section;
                                if (section != null)
                                {
                                    System.Windows.Size pageSize = section.PageSize;
                                    width = pageSize.Width - section.PageMargins.Left - section.PageMargins.Right - 10.0;
                                    height = width / ratio;
                                }
                            }

                            imageInline.Image.Size = new System.Windows.Size(width, height);
                            aParagraph.Inlines.Add(imageInline);
                        }
                        catch
                        {
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Runs the whole sequence synchronously on the dispatcher thread and returns the captured
        /// bitmap, or null if rendering threw or returned nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Bitmap RenderResultBitmap(PlotMode aPlotMode, double aFactor, double aScale, List<string> aVisibleGroupList, bool aShowDimensions, viewType aViewType)
        {
            Bitmap bitmap = null;
            // Invoke blocks until the delegate finishes, so the bitmap assigned inside the lambda
            // is set before the return below reads it.
            dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                // An empty group list means every group is shown. Both branches call
                // UpdateGroupVisibility.
                if (aVisibleGroupList.Count == 0)
                {
                    foreach (ShellGroup group in m_Mesh.groups)
                    {
                        group.visible = true;
                    }

                    m_Mesh.UpdateGroupVisibility();
                }
                else
                {
                    foreach (ShellGroup group in m_Mesh.groups)
                    {
                        group.visible = aVisibleGroupList.Contains(group.name);
                    }

                    m_Mesh.UpdateGroupVisibility();
                }

                // screenShoting is true only while InitializeResultPage runs, so the configuration
                // can tell a capture from an interactive display.
                m_Configuration.screenShoting = true;
                m_Configuration.InitializeResultPage(aPlotMode, aFactor, aShowDimensions);
                m_Configuration.screenShoting = false;
                // The view and the zoom fit are applied before the render, so the picture uses the
                // requested orientation and frames the whole model. These settings, like the group
                // visibility, stay in effect after the call.
                m_Configuration.owner.design.ActiveViewport.InitialView = aViewType;
                ((Workspace)m_Configuration.owner.design).ZoomFit();

                Bitmap rendered = null;
                // A render exception is swallowed, which leaves rendered null, so the caller
                // returns without an image.
                try
                {
                    rendered = ((Workspace)m_Configuration.owner.design).RenderToBitmap(aScale, 0.01, false, true);
                }
                catch (Exception)
                {
                }

                // White margins are trimmed before the caller scales the bitmap, so the model
                // fills the fitted width.
                if (rendered != null)
                {
                    bitmap = WPFUtils.RemoveWhiteBorders(rendered);
                }
            }));
            return bitmap;
        }

        /// <summary>
        /// Replaces tokens according to the runtime type of the row object from FillBlock. For a
        /// null or unrecognised object, the text is written back unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void FillRun(Run aRun, object aObject)
        {
            string text = aRun.Text;
            switch (aObject)
            {
                // A line from the .eap file goes in place of @ExportPath@.
                case string line:
                    text = text.Replace("@ExportPath@", line);
                    break;
                // Coordinates use the length factor and displacements use the displacement factor.
                // All values are formatted with 2 as the digits argument.
                case ShellNode shellNode:
                    {
                        ShellNode node = shellNode;
                        text = text.Replace("@NodesId@", node.id.ToString());
                        text = text.Replace("@xCoord@", StrUtils.Format(node.coor.X, m_LengthFactor, 2));
                        text = text.Replace("@yCoord@", StrUtils.Format(node.coor.Y, m_LengthFactor, 2));
                        text = text.Replace("@zCoord@", StrUtils.Format(node.coor.Z, m_LengthFactor, 2));
                        text = text.Replace("@xDisp@", StrUtils.Format(node.Ux, m_DisplacementFactor, 2));
                        text = text.Replace("@yDisp@", StrUtils.Format(node.Uy, m_DisplacementFactor, 2));
                        text = text.Replace("@zDisp@", StrUtils.Format(node.Uz, m_DisplacementFactor, 2));
                        text = text.Replace("@Stress@", StrUtils.Format(node.Stress, m_StressFactor, 2));
                        // Strain is passed with a factor of 1.0, so no unit factor applies to it.
                        text = text.Replace("@xStrain@", StrUtils.Format(node.Strain, 1.0, 2));
                        // Compression uses the stress factor, the same as stress.
                        text = text.Replace("@Compressive@", StrUtils.Format(node.Compression, m_StressFactor, 2));
                        break;
                    }
                // A property pair from rConfig or eConfig fills the attribute and value tokens.
                case KeyValuePair<string, string> keyValuePair:
                    text = text.Replace("@fAttribute@", keyValuePair.Key);
                    text = text.Replace("@fValue@", keyValuePair.Value);
                    break;
            }

            // The replaced text is written back to the run even when no token matched.
            aRun.Text = text;
        }
    }
}
