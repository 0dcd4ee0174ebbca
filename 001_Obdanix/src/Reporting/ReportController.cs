/*
 * Loads a template and a table document with Telerik's flow-document format providers, collects
 * the distinct placeholders matched in the template, and on a BackgroundWorker replaces each one
 * with blocks copied from the table document and passed through a BaseDocumentFiller.
 * InitializeReport must run first: it loads both documents, fills m_PlaceHolders and wires the
 * worker. FillDocument then starts the work, and SaveAs writes the edited template. The worker
 * calls FillPlaceHolder once per placeholder and reports progress after each, which raises the
 * progress callback; the completed callback follows the loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.Reporting.Consumers;
using Telerik.Windows.Documents.Flow.FormatProviders.Doc;
using Telerik.Windows.Documents.Flow.FormatProviders.Docx;
using Telerik.Windows.Documents.Flow.FormatProviders.Pdf;
using Telerik.Windows.Documents.Flow.FormatProviders.Rtf;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Editing;
using Telerik.Windows.Documents.Flow.Model.Styles;
using Path = System.IO.Path;

namespace Obdanix.Reporting
{
  public class ReportController
  {
    /// <summary>
    /// Produces the blocks that replace each placeholder through FillBlock and FillUnknown, and is
    /// disposed by FinalizeReport.
    /// </summary>
    private BaseDocumentFiller m_DocumentFiller;
    private BackgroundWorker m_Worker;
    /// <summary>
    /// Distinct placeholders found in the template, rebuilt by CollectPlaceHolders and read on the
    /// worker thread by OnDoWork.
    /// </summary>
    private List<PlaceHolder> m_PlaceHolders = new List<PlaceHolder>();
    private Action m_OnProgress;
    private Action m_OnCompleted;
    /// <summary>
    /// Target of every edit: FillPlaceHolder changes it in place and SaveAs exports it, so a save
    /// reflects whatever has been filled at that moment.
    /// </summary>
    private RadFlowDocument m_TemplateDocument;
    /// <summary>
    /// Source of the table fragments; apart from having its styles cloned into the template, it is
    /// only read.
    /// </summary>
    private RadFlowDocument m_TableDocument;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitializeReport(BaseDocumentFiller aDocumentFiller,
      string aTemplateFilename,
      string aTableFilename,
      Action aOnProgressEvent,
      Action aOnCompletedEvent)
    {
      // When RepositoryMockConsumer.SelectTokenizer(4) returns true the method returns before
      // setting any field, leaving the controller as it was.
      if (RepositoryMockConsumer.SelectTokenizer(4))
        return;

      m_DocumentFiller = aDocumentFiller;

      // LoadDocument shows a message and returns null for a missing or unreadable file, so either
      // document may be null here; FillDocument then declines to start.
      m_TemplateDocument = LoadDocument(aTemplateFilename);
      m_TableDocument = LoadDocument(aTableFilename);

      m_OnProgress = aOnProgressEvent;
      m_OnCompleted = aOnCompletedEvent;

      // Has to follow the loading above because it scans m_TemplateDocument.
      CollectPlaceHolders();

      // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the synchronization
      // context captured by RunWorkerAsync, so when FillDocument is called on the UI thread the
      // callbacks run there.
      m_Worker = new BackgroundWorker();
      m_Worker.DoWork += OnDoWork;
      m_Worker.ProgressChanged += OnProgressChanged;
      m_Worker.RunWorkerCompleted += OnRunWorkerCompleted;
      m_Worker.WorkerSupportsCancellation = true;
      m_Worker.WorkerReportsProgress = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FinalizeReport()
    {
      // Release memory resources held by Document Filler
      m_DocumentFiller?.Dispose();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int PlaceHolderCount()
    {
      // Counts distinct placeholders, which equals the number of progress callbacks a full run
      // raises.
      return m_PlaceHolders.Count;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FillDocument()
    {
      // Starts only when initialization produced a filler and both documents; otherwise nothing
      // runs and no callback fires. RunWorkerAsync throws InvalidOperationException if the worker
      // is still busy.
      if (m_DocumentFiller != null)
      {
        if (m_TemplateDocument != null)
        {
          if (m_TableDocument != null)
          {
            m_Worker.RunWorkerAsync();
          }
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SaveAs(string aFilename)
    {
      var result = false;
      // Path.GetExtension keeps the leading dot and the original case, and the comparisons below
      // are exact. An extension matching none of the three strings returns false without writing,
      // though any existing file has already been deleted.
      var extension = Path.GetExtension(aFilename);
      try
      {
        // A failed delete is swallowed, so a locked file only shows up as a false result from the
        // export below.
        if (System.IO.File.Exists(aFilename))
          System.IO.File.Delete(aFilename);
      }
      catch
      {
        // ignored
      }

      // Any export exception is swallowed and reported only through the false return value.
      try
      {
        if (extension == RepositoryMockConsumer.HiddenString(0))
        {
          var docProvider = new DocFormatProvider();
          using (Stream file = new FileStream(aFilename, FileMode.OpenOrCreate))
          {
            docProvider.Export(m_TemplateDocument, file);
          }
          result = true;
        }
        else if (extension == RepositoryMockConsumer.HiddenString(4))
        {
          var docxProvider = new DocxFormatProvider();
          using (Stream stream = new FileStream(aFilename, FileMode.OpenOrCreate))
          {
            docxProvider.Export(m_TemplateDocument, stream);
          }
          result = true;
        }
        else if (extension == RepositoryMockConsumer.HiddenString(8))
        {
          var pdfProvider = new PdfFormatProvider();
          using (Stream resultant = new FileStream(aFilename, FileMode.OpenOrCreate))
          {
            pdfProvider.Export(m_TemplateDocument, resultant);
          }
          result = true;
        }
      }
      catch
      {
        // ignored
      }

      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshTableOfContent()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string SearchTableFilename(IObdanixApplication aApplication, string atablefilename)
    {
      // Descends from the application data directory through two fixed subfolders, named by
      // HiddenString(12) and HiddenString(16). It returns an empty string as soon as a level is
      // missing, and otherwise whatever FileUtils.FindFirstFileInSubDirectories finds for the
      // name.
      var dataDirectory = aApplication.GetDatasDirectory();
      if (!Directory.Exists(dataDirectory))
        return "";
      var path1 = Path.Combine(dataDirectory, RepositoryMockConsumer.HiddenString(12));
      if (!Directory.Exists(path1))
        return "";
      var path2 = Path.Combine(path1, RepositoryMockConsumer.HiddenString(16));
      if (!Directory.Exists(path2))
        return "";
      return FileUtils.FindFirstFileInSubDirectories(path2, atablefilename);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string SearchTemplateFilename(IObdanixApplication aApplication, string atemplatefilename)
    {
      // Same walk as SearchTableFilename, except that the second subfolder comes from
      // HiddenString(20).
      var dataDirectory = aApplication.GetDatasDirectory();
      if (!Directory.Exists(dataDirectory))
        return "";
      var path1 = Path.Combine(dataDirectory, RepositoryMockConsumer.HiddenString(12));
      if (!Directory.Exists(path1))
        return "";
      var path2 = Path.Combine(path1, RepositoryMockConsumer.HiddenString(20));
      if (!Directory.Exists(path2))
        return "";
      return FileUtils.FindFirstFileInSubDirectories(path2, atemplatefilename);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CollectPlaceHolders()
    {
      // Proceeds only when SelectTokenizer(8) returns true; otherwise m_PlaceHolders keeps its
      // earlier contents, which are empty for a fresh controller.
      if (!RepositoryMockConsumer.SelectTokenizer(8))
        return;
      m_PlaceHolders.Clear();
      if (m_TemplateDocument == null)
        return;
      // Each match is parsed by PlaceHolder.BuildPlaceHolder. Matches that fail to parse, or whose
      // FullText is already listed, are skipped, so a placeholder used three times gets one entry
      // and FillPlaceHolder later handles each of its occurrences.
      var regex = new Regex(RepositoryMockConsumer.HiddenString(24));
      try
      {
        var editor = new RadFlowDocumentEditor(m_TemplateDocument);
        foreach (var result in editor.FindAll(regex))
        {
          var placeHolder = PlaceHolder.BuildPlaceHolder(result.FullMatchText);
          if (placeHolder != null && !PlaceHolder.Contains(m_PlaceHolders, placeHolder.FullText()))
            m_PlaceHolders.Add(placeHolder);
        }
      }
      catch (Exception)
      {
        // An exception during the search shows a message and keeps the placeholders collected
        // before it.
        MessageBox.Show(RepositoryMockConsumer.HiddenString(28));
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private RadFlowDocument LoadDocument(string aFilename)
    {
      RadFlowDocument radFlowDocument = null;
      try
      {
        if (File.Exists(aFilename))
        {
          var extension = Path.GetExtension(aFilename);
          // The extension matching HiddenString(32) selects the RTF importer and the other two
          // compared extensions select DOC and DOCX. Any other existing file yields null with no
          // message.
          if (!(extension == RepositoryMockConsumer.HiddenString(32)))
          {
            if (extension == RepositoryMockConsumer.HiddenString(0))
            {
              var docFormatProvider = new DocFormatProvider();
              using (Stream input = new FileStream(aFilename, FileMode.Open, FileAccess.Read))
              {
                radFlowDocument = docFormatProvider.Import(input);
              }
            }
            else if (extension == RepositoryMockConsumer.HiddenString(4))
            {
              var docxFormatProvider = new DocxFormatProvider();
              using (Stream input = new FileStream(aFilename, FileMode.Open, FileAccess.Read))
              {
                radFlowDocument = docxFormatProvider.Import(input);
              }
            }
          }
          else
          {
            var rtfFormatProvider = new RtfFormatProvider();
            using (Stream input = new FileStream(aFilename, FileMode.Open, FileAccess.Read))
            {
              radFlowDocument = rtfFormatProvider.Import(input);
            }
          }
        }
        else
          MessageBox.Show(RepositoryMockConsumer.HiddenString(36) + aFilename);
      }
      catch (Exception ex)
      {
        // Import failures are shown and null is returned, so callers see the same null as for a
        // missing file.
        MessageBox.Show(ex.Message);
      }

      return radFlowDocument;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FillPlaceHolder(PlaceHolder aPlaceHolder)
    {
      if (!RepositoryMockConsumer.SelectTokenizer(12))
        return;
      // Sections is read without a null check, so this relies on FillDocument having confirmed
      // that both documents exist.
      if (m_TemplateDocument.Sections.Count == 0)
        return;
      if (m_TableDocument.Sections.Count == 0)
        return;
      if (m_DocumentFiller == null)
        return;

      // The placeholder's FullText is wrapped in the HiddenString(40) delimiter on both sides and
      // searched for in the template. tableKey, built from Key, marks this placeholder's fragment
      // in the table document.
      var placeHolderText = RepositoryMockConsumer.HiddenString(40) + aPlaceHolder.FullText() + RepositoryMockConsumer.HiddenString(40);
      var tableKey = RepositoryMockConsumer.HiddenString(44) + aPlaceHolder.Key + RepositoryMockConsumer.HiddenString(48);

      // Every table style replaces any template style with the same Id before import, so imported
      // fragments keep the table document's formatting.
      foreach (var style in m_TableDocument.StyleRepository.Styles)
      {
        if (m_TemplateDocument.StyleRepository.Contains(style.Id))
          m_TemplateDocument.StyleRepository.Remove(style.Id);
        m_TemplateDocument.StyleRepository.Add(style.Clone());
      }

      var documentElementImporter = new DocumentElementImporter(m_TemplateDocument, m_TableDocument, ConflictingStylesResolutionMode.RenameSourceStyle);
      // For each template paragraph containing the delimited placeholder, new blocks are inserted
      // right after it in its own container, either a Section or a TableCell.
      foreach (var block in FindParagraphs(m_TemplateDocument, placeHolderText))
      {
        var container = GetBlockContainer(block);
        var insertIndex = container.Blocks.IndexOf(block) + 1;
        var trailingRuns = new List<Run>();
        var removedRuns = new List<Run>();
        var found = false;
        var text = "";
        var paragraph = (Paragraph) block;
        // Scanning runs in order, the run containing FullText and every later run are removed, and
        // the later ones are kept for re-adding at the end. Example: runs A, M, B with the match
        // in M keep A, remove M and B, and append B again after the inserted blocks.
        foreach (var inline in paragraph.Inlines)
        {
          var run = inline as Run;
          if (run == null)
            continue;
          text += run.Text;
          if (found)
          {
            trailingRuns.Add(run);
            removedRuns.Add(run);
          }

          if (run.Text.Contains(aPlaceHolder.FullText()))
          {
            removedRuns.Add(run);
            found = true;
          }
        }

        // When the paragraph's run text is exactly the delimited placeholder, every run is
        // removed, including delimiter runs before the match that the scan above would have kept.
        if (placeHolderText == text)
        {
          removedRuns.Clear();
          foreach (var inline in paragraph.Inlines)
          {
            if (inline is Run item)
            {
              removedRuns.Add(item);
            }
          }
        }

        foreach (var item in removedRuns)
        {
          paragraph.Inlines.Remove(item);
        }

        // One paragraph carrying tableKey means a fragment exists. None hands the paragraph to
        // FillUnknown. Two or more leave the placeholder runs removed and insert nothing.
        var tableBlocks = FindParagraphs(m_TableDocument, tableKey);
        if (tableBlocks.Count == 1)
        {
          var tableContainer = GetBlockContainer(tableBlocks[0]);
          // The key block's index becomes aMinIndex, so the marker lookups only accept blocks
          // after the key in the table container.
          var tableIndex = tableContainer.Blocks.IndexOf(tableBlocks[0]);
          var offset = 0;
          // Three marker pairs bound the header, content and footer parts, the end marker of one
          // part being the start of the next. Each source block is imported, passed to FillBlock
          // with its part, and the non-null results are inserted in order, so header blocks
          // precede content and footer blocks.
          tableBlocks = GetBlocksBetween(tableContainer, RepositoryMockConsumer.HiddenString(52), RepositoryMockConsumer.HiddenString(56), tableIndex);
          foreach (var source in tableBlocks)
          {
            var imported = documentElementImporter.Import(source);
            foreach (var filled in m_DocumentFiller.FillBlock(imported, aPlaceHolder, ReportSection.Header))
            {
              if (filled != null)
              {
                container.Blocks.Insert(insertIndex + offset, filled);
                // The offset advances only for non-null results.
                // Example: results A, null, B at insertIndex 5 put A at 5 and B at 6, because the
                // null takes no list slot.
                offset++;
              }
            }
          }

          tableBlocks = GetBlocksBetween(tableContainer, RepositoryMockConsumer.HiddenString(56), RepositoryMockConsumer.HiddenString(60), tableIndex);
          foreach (var source in tableBlocks)
          {
            var imported = documentElementImporter.Import(source);
            foreach (var filled in m_DocumentFiller.FillBlock(imported, aPlaceHolder, ReportSection.Content))
            {
              if (filled != null)
              {
                container.Blocks.Insert(insertIndex + offset, filled);
                offset++;
              }
            }
          }

          tableBlocks = GetBlocksBetween(tableContainer, RepositoryMockConsumer.HiddenString(60), RepositoryMockConsumer.HiddenString(64), tableIndex);
          foreach (var source in tableBlocks)
          {
            var imported = documentElementImporter.Import(source);
            foreach (var filled in m_DocumentFiller.FillBlock(imported, aPlaceHolder, ReportSection.Footer))
            {
              if (filled != null)
              {
                container.Blocks.Insert(insertIndex + offset, filled);
                offset++;
              }
            }
          }
        }
        else if (tableBlocks.Count == 0)
        {
          var remainderIndex = text.IndexOf(placeHolderText) + placeHolderText.Length;
          text.Substring(remainderIndex);
          // FillUnknown receives the paragraph after its placeholder runs are removed but before
          // the trailing runs are added back.
          m_DocumentFiller.FillUnknown(paragraph, aPlaceHolder);
        }

        // A trailing run whose text is exactly the HiddenString(40) delimiter is not re-added, so
        // a closing delimiter held in its own run disappears with the placeholder.
        foreach (var item in trailingRuns)
        {
          if (item.Text != RepositoryMockConsumer.HiddenString(40))
            paragraph.Inlines.Add(item);
        }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private BlockContainerBase GetBlockContainer(DocumentElementBase aElement)
    {
      // Walks up the parents until a Section or TableCell is reached, returning null when there is
      // none. A paragraph inside a table cell yields the cell, so its insertions stay inside that
      // cell.
      if (aElement.Parent == null)
        return null;
      if (aElement.Parent is Section section)
        return section;
      if (aElement.Parent is TableCell tableCell)
        return tableCell;

      return GetBlockContainer(aElement.Parent);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<BlockBase> FindParagraphs(RadFlowDocument aDocument, string aText, int aMinIndex = -1)
    {
      var list = new List<BlockBase>();

      // The editor is built on section.Document, so every section searches the whole document. A
      // result is kept only if its paragraph, or the table holding its cell, sits in this
      // section's Blocks above aMinIndex; the default -1 accepts index 0. A paragraph is listed
      // once per match.
      foreach (var section in aDocument.Sections)
      {
        var editor = new RadFlowDocumentEditor(section.Document);
        var results = editor.FindAll(aText, false, false);
        if (results.Count > 0)
        {
          foreach (var result in results)
          {
            if (result.Runs.Count > 0)
            {
              var index1 = -1;
              var run = result.Runs[0];
              var tableCellParent = run.Paragraph.Parent as TableCell;
              if (tableCellParent != null)
              {
                index1 = section.Blocks.IndexOf(tableCellParent.Table);
                if (index1 >= 0 && index1 > aMinIndex)
                {
                  list.Add(run.Paragraph);
                }
              }
              else
              {
                index1 = section.Blocks.IndexOf(run.Paragraph);
                if (index1 >= 0 && index1 > aMinIndex)
                {
                  list.Add(run.Paragraph);
                }
              }
            }
          }
        }
      }

      return list;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<BlockBase> FindParagraphsInContainer(BlockContainerBase aContainer, string aText, int aMinIndex = -1)
    {
      // Same filter as FindParagraphs, applied to one container's Blocks. The search covers the
      // container's whole document, and matches elsewhere drop out because IndexOf returns -1.
      var list = new List<BlockBase>();
      var editor = new RadFlowDocumentEditor(aContainer.Document);
      var results = editor.FindAll(aText, false, false);
      if (results.Count > 0)
      {
        foreach (var result in results)
        {
          if (result.Runs.Count > 0)
          {
            var index1 = -1;
            var run = result.Runs[0];
            var tableCellParent = run.Paragraph.Parent as TableCell;
            if (tableCellParent != null)
            {
              index1 = aContainer.Blocks.IndexOf(tableCellParent.Table);
              if (index1 >= 0 && index1 > aMinIndex)
              {
                list.Add(run.Paragraph);
              }
            }
            else
            {
              index1 = aContainer.Blocks.IndexOf(run.Paragraph);
              if (index1 >= 0 && index1 > aMinIndex)
              {
                list.Add(run.Paragraph);
              }
            }
          }
        }
      }

      return list;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private List<BlockBase> GetBlocksBetween(BlockContainerBase aContainer, string aStartText, string aEndText, int aMinIndex = -1)
    {
      // When SelectTokenizer(16) returns true the result is null rather than an empty list.
      if (RepositoryMockConsumer.SelectTokenizer(16))
        return null;

      var list = new List<BlockBase>();
      var startBlocks = FindParagraphsInContainer(aContainer, aStartText, aMinIndex);
      if (startBlocks.Count <= 0)
        return list;
      // Only the first start match and the first end match are used, and the blocks strictly
      // between them are returned. Example: start at 3 and end at 7 give blocks 4, 5 and 6; an end
      // at 4, or one before the start, gives an empty list.
      var index1 = aContainer.Blocks.IndexOf(startBlocks[0]);
      var endBlocks = FindParagraphsInContainer(aContainer, aEndText, aMinIndex);
      if (endBlocks.Count <= 0)
        return list;
      var index2 = aContainer.Blocks.IndexOf(endBlocks[0]);

      if (index2 > index1 + 1)
      {
        for (var index3 = index1 + 1; index3 < index2; ++index3)
          list.Add(aContainer.Blocks[index3]);
      }

      return list;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDoWork(object aSender, DoWorkEventArgs aArgs)
    {
      // Runs on the worker thread and edits m_TemplateDocument in place. ReportProgress(0) carries
      // no percentage, so the callback only learns that one more placeholder is done.
      foreach (var placeHolder in m_PlaceHolders)
      {
        FillPlaceHolder(placeHolder);
        m_Worker.ReportProgress(0);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnProgressChanged(object aSender, ProgressChangedEventArgs aArgs)
    {
      m_OnProgress?.Invoke();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRunWorkerCompleted(object aSender, RunWorkerCompletedEventArgs aArgs)
    {
      // This also fires when a fill throws: BackgroundWorker stores the exception in aArgs.Error,
      // which is not passed on to the callback.
      m_OnCompleted?.Invoke();
    }
  }
}
