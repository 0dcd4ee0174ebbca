/*
 * Fills report placeholders in a paragraph. The study and analysis keys become text runs, and the
 * screenshot key becomes an image of the 3D model. For a screenshot, FillUnknown reads the
 * placeholder's parameters or falls back to fixed defaults, resolves the load case, and calls
 * TakeScreenshot. That method runs on the dispatcher's thread: it applies the display mode and
 * view, passes a property dictionary to each plugin observer, fits and renders the model, then
 * trims white borders. The bitmap becomes a PNG inline sized to the enclosing table cell or
 * section page, keeping its aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Threading;
using devDept.Eyeshot;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Shapes;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.SDK;
using Section = Telerik.Windows.Documents.Flow.Model.Section;

namespace Obdanix.Reporting
{
    public partial class CommonDocumentFiller : BaseDocumentFiller
    {
        //Mapped with JSON
        public override void FillUnknown(Paragraph aParagraph, PlaceHolder aPlaceHolder)
        {
            // Placeholder keys other than the three handled here leave the paragraph unchanged.
            switch (aPlaceHolder.Key)
            {
                case ReportingKey.Key_STUDY:
                    Run run = new Run(aParagraph.Document) { Text = studyName };
                    aParagraph.Inlines.Add(run);
                    break;
                case ReportingKey.Key_ANALYSIS:
                    // Reuses the run variable declared in the study case, because all sections of
                    // a switch share one scope.
                    run = new Run(aParagraph.Document) { Text = analysisName };
                    aParagraph.Inlines.Add(run);
                    break;
                case ReportingKey.Key_SCREENSHOT:
                    // A null result keeps every default below, so a screenshot placeholder without
                    // parameters still renders a view.
                    ScreenshotParams screenshotParams = aPlaceHolder.Deserialize<ScreenshotParams>(0);
                    try
                    {
                        // Defaults for a missing parameter object; loadCaseIndex starts at -99 and
                        // goes through GetLoadCaseIndex like a stored value would.
                        List<string> layerList = new List<string>();
                        viewType typeValue = (viewType)39;
                        DisplayMode displayMode = default(DisplayMode);
                        int type = 0;
                        int resultIndex = 0;
                        int reviewIndex = 0;
                        int loadCaseIndex = -99;
                        double factor = 1.0;
                        int stressIndex = 0;
                        int stressMax = 0;
                        int showNodes = 0;
                        int showOrigin = 0;
                        int showAxes = 0;
                        int showLabels = 0;

                        if (screenshotParams != null)
                        {
                            // Layers is taken as it stands, so a null list here reaches the
                            // reporting observers as null.
                            layerList = screenshotParams.Layers;
                            // View, Mode, ResultType and ReviewType are stored as integers and
                            // cast to their enum types here or in TakeScreenshot.
                            typeValue = (viewType)screenshotParams.View;
                            displayMode = (DisplayMode)screenshotParams.Mode;
                            type = screenshotParams.Type;
                            resultIndex = screenshotParams.ResultType;
                            reviewIndex = screenshotParams.ReviewType;
                            loadCaseIndex = screenshotParams.LoadCase;
                            factor = screenshotParams.Factor;
                            stressIndex = screenshotParams.StressIndex;
                            stressMax = screenshotParams.StressMax;
                            showNodes = screenshotParams.ShowNodes;
                            showOrigin = screenshotParams.ShowOrigin;
                            showAxes = screenshotParams.ShowAxis;
                            showLabels = screenshotParams.ShowLabels;
                        }

                        // Only the load case is translated before rendering; every other parameter
                        // is passed through unchanged.
                        int loadCase = GetLoadCaseIndex(loadCaseIndex);
                        var screenshot = TakeScreenshot(1.0, layerList, typeValue, displayMode,
                            type, resultIndex, reviewIndex, loadCase, factor, stressIndex, stressMax, showNodes, showOrigin, showAxes, showLabels);
                        // A failed render yields null, and then nothing is added to the paragraph.
                        if (screenshot != null)
                        {
                            var imageStream = BaseDocumentFiller.ConvertBitmapToStream(screenshot);
                            // Rewinds the stream so the image source reads the PNG data from its
                            // first byte.
                            imageStream.Position = 0;

                            var imageInline = new ImageInline(aParagraph.Document);
                            imageInline.Image.ImageSource = new Telerik.Windows.Documents.Media.ImageSource(imageStream, ReportingExtension.png);

                            double imageWidth = screenshot.Width;
                            double imageHeight = screenshot.Height;
                            // Aspect ratio of the trimmed bitmap, used below to derive the height
                            // from whichever width applies.
                            var ratio = imageWidth / imageHeight;

                            TableCell cell = aParagraph.Parent as TableCell;
                            if (cell != null)
                            {
                                // Example: a 1600x800 bitmap (ratio 2) in a cell of preferred
                                // width 400 with 5 padding on each side gives a width of
                                // 400-5-5-10=380 and a height of 190.
                                imageWidth = cell.PreferredWidth.Value - cell.Padding.Left - cell.Padding.Right - 10;
                                imageHeight = imageWidth / ratio;
                            }
                            else
                            {
                                Section mySection = aParagraph.Parent as Section;
                                if (mySection != null)
                                {
                                    var pageSize = mySection.PageSize;
                                    // Example: a page 816 wide with left and right margins of 96
                                    // gives a width of 816-96-96-10=614; with ratio 2 the height
                                    // is 307.
                                    imageWidth = pageSize.Width - mySection.PageMargins.Left - mySection.PageMargins.Right - 10;
                                    imageHeight = imageWidth / ratio;
                                }
                            }

                            // If the parent is neither a table cell nor a section, the bitmap's
                            // pixel dimensions are used unchanged.
                            imageInline.Image.Size = new System.Windows.Size(imageWidth, imageHeight);
                            aParagraph.Inlines.Add(imageInline);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    break;
                default:
                    break;
            }
        }

        private Bitmap TakeScreenshot(double aScale, List<string> aVisibleLayerList, viewType aViewType, DisplayMode aDisplayMode,
            int aType, int aResultType, int aReviewType, int aLoadCaseIndex, double aFactor, int aStressIndex, int aStressMax, int aShowNodes, int aShowOrigin, int aShowAxes, int aShowLabels)
        {
            Bitmap bitmap = null;
            // Invoke blocks until the delegate has run on the dispatcher's thread, so bitmap is
            // assigned before the return statement reads it.
            dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                // Camera animation is off for the capture and set back to true at the end,
                // whatever its earlier value was.
                m_Design.AnimateCamera = false;
                m_DrawController.SetDisplayMode(aDisplayMode);
                m_Design.ActiveViewport.InitialView = aViewType;

                // Integer parameters become typed values. Each key is added only once, since
                // Dictionary.Add throws on a duplicate key.
                Dictionary<ReportingProperty, object> properties = new Dictionary<ReportingProperty, object>();
                properties.Add(ReportingProperty.ViewType, (ReportingViewType)aType);
                properties.Add(ReportingProperty.VisibleLayers, aVisibleLayerList);
                properties.Add(ReportingProperty.ResultType, (ResultType)aResultType);
                properties.Add(ReportingProperty.ReviewType, (ReportingReviewType)aReviewType);
                properties.Add(ReportingProperty.LoadCase, aLoadCaseIndex);
                properties.Add(ReportingProperty.Factor, aFactor);
                properties.Add(ReportingProperty.StressType, aStressIndex);
                properties.Add(ReportingProperty.StressMax, aStressMax);
                properties.Add(ReportingProperty.ShowNodes, aShowNodes);
                properties.Add(ReportingProperty.ShowOrigin, aShowOrigin);
                properties.Add(ReportingProperty.ShowAxis, aShowAxes);
                properties.Add(ReportingProperty.ShowLabels, aShowLabels);

                // Every plugin that implements IObdanixReportingObserver receives the same
                // property set, so they can configure layers, results and labels before the model
                // is fitted and drawn.
                foreach (IObdanixReportingObserver observer in (m_DrawController.GetApplication() as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixReportingObserver>())
                {
                    observer.SetReportingView(properties);
                }
                // The fit runs after the observers have changed visibility, so the framing covers
                // what they left shown.
                m_Design.ZoomFit();

                Bitmap renderedBitmap = null;
                try
                {
                    // If rendering throws, renderedBitmap stays null and the method returns null.
                    renderedBitmap = m_Design.RenderToBitmap(aScale, 0.01, false, true);
                }
                catch (Exception)
                {
                }
                if (renderedBitmap != null)
                {
                    // Trimming white margins makes the caller's aspect ratio that of the visible
                    // model rather than of the whole viewport.
                    bitmap = WPFUtils.RemoveWhiteBorders(renderedBitmap);
                }
                m_Design.AnimateCamera = true;
            }));
            // Null when rendering failed; otherwise the trimmed bitmap produced on the dispatcher
            // thread.
            return bitmap;
        }
    }
}
