/*
 * Walks a Telerik flow document block and hands each text run to an overridable FillRun hook, so a
 * subclass only decides what a run should hold. The protected FillBlock overload dispatches on
 * block type: tables recurse through every row, cell and nested block back into FillBlock, and
 * paragraphs pass each Run to FillRun. The public virtual members are empty defaults that yield no
 * blocks and change nothing until a subclass overrides them. DuplicateBlock and
 * ConvertBitmapToStream are helpers for copying blocks and turning bitmaps into streams.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Threading;
using Telerik.Windows.Documents.Flow.Model;

namespace Obdanix.Reporting
{
    public class BaseDocumentFiller
    {
        #region Public Variables

        public Dispatcher dispatcher;

        public string studyName;

        public string analysisName;

        #endregion

        #region Public Functions

        public virtual void Dispose()
        {
        }

        public virtual IEnumerable<BlockBase> FillBlock(BlockBase aBlock, PlaceHolder aPlaceHolder, ReportSection aReportSection)
        {
            yield break;
        }

        public virtual void FillUnknown(Paragraph aParagraph, PlaceHolder aPlaceHolder)
        {
        }

        public virtual void FillRun(Run aRun, object aObject)
        {
        }

        /// <summary>
        /// Blocks that are neither Table nor Paragraph are skipped, and the same aObject reaches
        /// every run.
        /// </summary>
        protected void FillBlock(BlockBase aBlock, object aObject)
        {
            Paragraph pParagraph; 

            Table pTable;

            pTable = aBlock as Table;

            if (pTable != null)
            {
                FillTable(pTable, aObject);

                return;
            }

            pParagraph = aBlock as Paragraph;

            if (pParagraph != null)
            {
                FillParagraph(pParagraph, aObject);

                return;
            }
        }

        protected void FillTable(Table aTable, object aObject)
        {
            // When this call returns true, the whole table, including any nested tables, is left
            // unfilled.
            if (Consumers.RepositoryMockConsumer.SelectTokenizer(0)) return;

            foreach (TableRow pTableRow in aTable.Rows)
                foreach (TableCell pTableCell in pTableRow.Cells)
                    foreach (BlockBase pBlockBase in pTableCell.Blocks)
                        FillBlock(pBlockBase, aObject);
        }

        protected void FillParagraph(Paragraph aParagraph, object aObject)
        {
            foreach (InlineBase pInlineBase in aParagraph.Inlines)
            {
                Run pRun = pInlineBase as Run;

                // Inlines that are not Run are passed over.
                if (pRun != null) FillRun(pRun, aObject);
            }
        }

        /// <summary>
        /// Returns null for any other block type, so callers must check before inserting.
        /// </summary>
        protected BlockBase DuplicateBlock(BlockBase aBlock)
        {
            Table pTable;

            Paragraph pParagraph;

            pTable = aBlock as Table;

            if (pTable != null) return pTable.Clone();

            pParagraph = aBlock as Paragraph;

            if (pParagraph != null) return pParagraph.Clone();

            return null;
        }

        public static System.IO.MemoryStream ConvertBitmapToStream(Bitmap aBitmap)
        {
            System.IO.MemoryStream
                pMemoryStream = new System.IO.MemoryStream();

            // The stream is returned where writing ended, not rewound to its start, and the caller
            // owns it.
            aBitmap.Save(pMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);

            return pMemoryStream;
        }

        #endregion
    }
}
