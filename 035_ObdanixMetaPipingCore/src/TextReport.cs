/*
 * Writes a paged plain-text report. Cells are gathered into a current line and written out by
 * WriteCells. The line writers count lines and, when a page is full, call WriteTitles to print a
 * page header and the title rows kept in m_Titles. Numbers are converted by the Units object with
 * ConvertFromMKS before formatting. A report can be built on one stream and later copied into
 * another with CopyTo, which carries the page number on. Dispose closes the writer and with it the
 * stream.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.Controls;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    public class TextReport : IDisposable
    {
        private StreamWriter m_Writer;
        private Units m_Units;
        private CalculationCode m_Code;
        private List<string> m_Titles;
        private string m_CurrentLine;
        /// <summary>
        /// Compared with m_LineCount only for equality, so -1 never matches and no page break comes
        /// from the line writers.
        /// </summary>
        private int m_LinesPerPage;
        /// <summary>
        /// Lines written on the current page, header included; WriteTitles resets it.
        /// </summary>
        private int m_LineCount;
        /// <summary>
        /// Number of the last page started. WriteTitles increments it before printing it, and a
        /// value above zero makes it write a page separator first.
        /// </summary>
        private int m_Page;
        private string m_Reference;

        // Report titles that the code checks use and no file holds: like the report's other
        // hidden texts, they stand empty here.
        public static readonly string iReportSlashD2Title = "";
        public static readonly string iReportStressesTitle = "";
        public static readonly string iReportDotStressesTitle = "";
        public static readonly string iCombinationConditionSummary = "";

        /// <summary>
        /// A report written to the given file, in the model's output units, with the model's code
        /// in its page headers; linesPerPage of -1 never starts a new page, and the page count
        /// goes on from page.
        /// </summary>
        public TextReport(string file, Model model, int linesPerPage, int page)
            : this(new FileStream(file, FileMode.Create, FileAccess.ReadWrite), model.OutUnits, model.CalculationCode, linesPerPage, page, Path.GetFileName(file))
        {
        }

        /// <summary>
        /// A report on the given stream with the settings of another one, to be copied into it
        /// with CopyTo.
        /// </summary>
        public TextReport(Stream stream, TextReport other)
            : this(stream, other.m_Units, other.m_Code, other.m_LinesPerPage, other.m_Page, other.m_Reference)
        {
            // Titles are copied, but the current line starts empty and the line count at zero.
            m_Titles.AddRange(other.m_Titles);
        }

        private TextReport(Stream stream, Units units, CalculationCode code, int linesPerPage, int page, string reference)
        {
            m_Writer = new StreamWriter(stream);
            m_Units = units;
            m_Code = code;
            m_LinesPerPage = linesPerPage;
            m_Page = page;
            m_Reference = reference;
            m_Titles = new List<string>();
            m_CurrentLine = "";
        }

        public void CopyTo(TextReport output)
        {
            // Both writers are flushed so buffered text reaches the streams before the bytes are
            // copied.
            m_Writer.Flush();
            output.m_Writer.Flush();
            // Rewinding needs a seekable stream. The whole content from the start is appended at
            // the output stream's current position.
            m_Writer.BaseStream.Position = 0;
            m_Writer.BaseStream.CopyTo(output.m_Writer.BaseStream);
            // The output continues page numbering from this report; its line count is left as it
            // was.
            output.m_Page = m_Page;
        }

        public void RemoveTiles(int startIndex = 0)
        {
            // Keeps the first startIndex titles and drops the rest: with four titles and
            // startIndex 1, three are removed; the default 0 clears them all.
            m_Titles.RemoveRange(startIndex, m_Titles.Count - startIndex);
        }

        public void AddTitle(string title)
        {
            m_Titles.Add(title);
        }

        public void AddTitle()
        {
            m_Titles.Add("");
        }

        public void AddCell(double value, UNIT unit, string format)
        {
            // The value is converted into the report's units before formatting, so format sees the
            // converted number.
            value = m_Units.ConvertFromMKS(unit, value);
            this.m_CurrentLine += string.Format(format, value);
        }

        public void AddCell(object value, string format)
        {
            this.m_CurrentLine += string.Format(format, value);
        }

        public void AddCell(int width)
        {
            this.m_CurrentLine += new string(' ', width);
        }

        public void AddCell(string s)
        {
            this.m_CurrentLine += s;
        }

        public void WriteTitles()
        {
            string titlesBlock;
            StructureCode structureCode;
            // When this check fails, nothing is written, and neither the page number nor the line
            // count changes.
            if (!Wrappers.AnnotationInterpreter.PrepareIssuer(1612))
            {
                return;
            }
            if (m_Page > 0)
            {
                // A separator goes before every header except the first report page's.
                m_Writer.WriteLine(Wrappers.AnnotationInterpreter.HiddenString(6716));
            }
            m_Page++;
            m_Writer.WriteLine(Wrappers.AnnotationInterpreter.HiddenString(6720));
            m_Writer.WriteLine(string.Format(Wrappers.AnnotationInterpreter.HiddenString(6724), m_Reference, m_Page));
            m_Writer.WriteLine(Wrappers.AnnotationInterpreter.HiddenString(6720));
            titlesBlock = Wrappers.AnnotationInterpreter.HiddenString(6728) + m_Code.Name + Wrappers.AnnotationInterpreter.HiddenString(4884) + m_Code.ReleaseDate;
            structureCode = m_Code as StructureCode;
            if (structureCode != null && structureCode.AnchorCode != null)
            {
                // A structure code with an anchor code adds that code's name and date to the same
                // header line.
                titlesBlock = titlesBlock + Wrappers.AnnotationInterpreter.HiddenString(6732) + structureCode.AnchorCode.Name + Wrappers.AnnotationInterpreter.HiddenString(4884) + structureCode.AnchorCode.ReleaseDate;
            }
            m_Writer.WriteLine(titlesBlock);
            m_Writer.WriteLine();
            foreach (string titleRow in m_Titles)
            {
                m_Writer.WriteLine(titleRow);
            }
            // Counts the five header lines written above plus one per title row; the separator
            // before the header is not counted. With three titles, a page of 60 lines leaves 52
            // for body lines.
            m_LineCount = 5 + m_Titles.Count;
        }

        public void CheckLeftLines(int minLeftLines)
        {
            // Starts a new page when fewer than minLeftLines lines remain: with 60 lines per page
            // and minLeftLines 5, a count of 55 or more brings new headers.
            if (m_LineCount < m_LinesPerPage - minLeftLines)
            {
            }
            else
            {
                WriteTitles();
            }
        }

        public void WriteCells()
        {
            // The page break comes before the line that would overrun the page, so that line opens
            // the new page's body.
            if (m_LineCount == m_LinesPerPage)
            {
                WriteTitles();
            }
            m_LineCount++;
            m_Writer.WriteLine(m_CurrentLine);
            // Clearing the buffer lets the next row of cells start empty.
            m_CurrentLine = "";
        }

        public void WriteLine(string l)
        {
            if (m_LineCount == m_LinesPerPage)
            {
                WriteTitles();
            }
            m_LineCount++;
            m_Writer.WriteLine(l);
        }

        public void WriteLine(char c, int width)
        {
            if (m_LineCount == m_LinesPerPage)
            {
                WriteTitles();
            }
            m_LineCount++;
            m_Writer.WriteLine(new string(c, width));
        }

        public void WriteLine()
        {
            if (m_LineCount == m_LinesPerPage)
            {
                WriteTitles();
                // At a page boundary the new header takes the place of the blank line, so no empty
                // line opens a page.
                return;
            }
            m_LineCount++;
            m_Writer.WriteLine();
        }

        public void WritePropertyLine(string propertyName, int propertyWidth, double value, UNIT unit, string format)
        {
            // Nothing is written, and the count is unchanged, when this check fails.
            if (Wrappers.AnnotationInterpreter.PrepareIssuer(1616))
            {
                if (m_LineCount == m_LinesPerPage)
                {
                    WriteTitles();
                }
                m_LineCount++;
                value = m_Units.ConvertFromMKS(unit, value);
                // The name is padded to propertyWidth so values line up in one column; the unit
                // label follows the value.
                m_Writer.WriteLine(propertyName.PadRight(propertyWidth) + Wrappers.AnnotationInterpreter.HiddenString(6736) + string.Format(format, value) + Wrappers.AnnotationInterpreter.HiddenString(4884) + m_Units.GetUnitLabel(unit));
            }
        }

        public void WriteTemperatureLine(string propertyName, int propertyWidth, double value, string format)
        {
            if (!Wrappers.AnnotationInterpreter.PrepareIssuer(1620))
            {
                if (m_LineCount == m_LinesPerPage)
                {
                    WriteTitles();
                }
                m_LineCount++;
                // Temperature has its own conversion and is labelled with the temperature unit.
                value = m_Units.ConvertTemperatureFromMKS(value);
                m_Writer.WriteLine(propertyName.PadRight(propertyWidth) + Wrappers.AnnotationInterpreter.HiddenString(6736) + string.Format(format, value) + Wrappers.AnnotationInterpreter.HiddenString(4884) + m_Units.GetUnitLabel(UNIT.Temperature));
            }
        }

        public void Dispose()
        {
            // Closing the writer also closes the underlying stream, so a stream passed in cannot
            // be used afterwards.
            m_Writer.Close();
        }
    }
}
