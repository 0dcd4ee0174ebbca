using Obdanix.MetaPiping.Core;
using Obdanix.Controls;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Writes a paged text report: each page opens with a title block, and values are converted
    /// from MKS into the chosen units.
    /// </summary>
    public class TextReport : IDisposable
    {
        private StreamWriter m_MessageInfo;
        private Units candidateInfo;
        private CalculationCode clientInfo;
        private List<string> _ServiceInfo;
        private string reponseInfo;
        private int _SetterInfo;
        private int _PublisherInfo;
        private int _ItemInfo;
        private string m_RefInfo;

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
            : this(stream, other.candidateInfo, other.clientInfo, other._SetterInfo, other._ItemInfo, other.m_RefInfo)
        {
            _ServiceInfo.AddRange(other._ServiceInfo);
        }

        private TextReport(Stream stream, Units units, CalculationCode code, int linesPerPage, int page, string reference)
        {
            m_MessageInfo = new StreamWriter(stream);
            candidateInfo = units;
            clientInfo = code;
            _SetterInfo = linesPerPage;
            _ItemInfo = page;
            m_RefInfo = reference;
            _ServiceInfo = new List<string>();
            reponseInfo = "";
        }

        /// <summary>
        /// Both writers are flushed so the copy holds every buffered line, and the page count goes
        /// with it so numbering goes on from there.
        /// </summary>
        public void CopyTo(TextReport output)
        {
            m_MessageInfo.Flush();
            output.m_MessageInfo.Flush();
            m_MessageInfo.BaseStream.Position = 0;
            m_MessageInfo.BaseStream.CopyTo(output.m_MessageInfo.BaseStream);
            output._ItemInfo = _ItemInfo;
        }

        /// <summary>
        /// Drops every title from startIndex to the end; startIndex must not be past the list's
        /// end.
        /// </summary>
        public void RemoveTiles(int startIndex = 0)
        {
            _ServiceInfo.RemoveRange(startIndex, _ServiceInfo.Count - startIndex);
        }

        public void AddTitle(string title)
        {
            _ServiceInfo.Add(title);
        }

        public void AddTitle()
        {
            _ServiceInfo.Add("");
        }

        /// <summary>
        /// Cells build up in one pending row until WriteCells writes it out.
        /// </summary>
        public void AddCell(double value, UNIT unit, string format)
        {
            value = candidateInfo.ConvertFromMKS(unit, value);
            this.reponseInfo += string.Format(format, value);
        }

        public void AddCell(object value, string format)
        {
            this.reponseInfo += string.Format(format, value);
        }

        public void AddCell(int width)
        {
            this.reponseInfo += new string(' ', width);
        }

        public void AddCell(string s)
        {
            this.reponseInfo += s;
        }

        public void WriteTitles()
        {
            string titlesBlock;
            StructureCode structureCode;
            if (!Wrappers.AnnotationInterpreter.PrepareIssuer(1612))
            {
                return;
            }
            // Separator goes only between pages, never before the first.
            if (_ItemInfo > 0)
            {
                m_MessageInfo.WriteLine(Wrappers.AnnotationInterpreter.ExcludeIssuer(6716));
            }
            _ItemInfo++;
            m_MessageInfo.WriteLine(Wrappers.AnnotationInterpreter.ExcludeIssuer(6720));
            m_MessageInfo.WriteLine(string.Format(Wrappers.AnnotationInterpreter.ExcludeIssuer(6724), m_RefInfo, _ItemInfo));
            m_MessageInfo.WriteLine(Wrappers.AnnotationInterpreter.ExcludeIssuer(6720));
            titlesBlock = Wrappers.AnnotationInterpreter.ExcludeIssuer(6728) + clientInfo.Name + Wrappers.AnnotationInterpreter.ExcludeIssuer(4884) + clientInfo.ReleaseDate;
            structureCode = clientInfo as StructureCode;
            if (structureCode != null && structureCode.AnchorCode != null)
            {
                titlesBlock = titlesBlock + Wrappers.AnnotationInterpreter.ExcludeIssuer(6732) + structureCode.AnchorCode.Name + Wrappers.AnnotationInterpreter.ExcludeIssuer(4884) + structureCode.AnchorCode.ReleaseDate;
            }
            m_MessageInfo.WriteLine(titlesBlock);
            m_MessageInfo.WriteLine();
            foreach (string titleRow in _ServiceInfo)
            {
                m_MessageInfo.WriteLine(titleRow);
            }
            // The counter now holds the lines the header used: the four fixed lines and the blank,
            // plus one per title row.
            _PublisherInfo = 5 + _ServiceInfo.Count;
        }

        /// <summary>
        /// Starts a new page when fewer than minLeftLines lines are left, so a block is not split
        /// across a page break.
        /// </summary>
        public void CheckLeftLines(int minLeftLines)
        {
            if (_PublisherInfo < _SetterInfo - minLeftLines)
            {
            }
            else
            {
                WriteTitles();
            }
        }

        public void WriteCells()
        {
            // A full page gets a fresh header before the line, which is then counted against the
            // new page.
            if (_PublisherInfo == _SetterInfo)
            {
                WriteTitles();
            }
            _PublisherInfo++;
            m_MessageInfo.WriteLine(reponseInfo);
            // The pending row is cleared so the next cells start a new row.
            reponseInfo = "";
        }

        public void WriteLine(string l)
        {
            if (_PublisherInfo == _SetterInfo)
            {
                WriteTitles();
            }
            _PublisherInfo++;
            m_MessageInfo.WriteLine(l);
        }

        public void WriteLine(char c, int width)
        {
            if (_PublisherInfo == _SetterInfo)
            {
                WriteTitles();
            }
            _PublisherInfo++;
            m_MessageInfo.WriteLine(new string(c, width));
        }

        /// <summary>
        /// At a page break the header's own blank line stands in, so no extra blank is written.
        /// </summary>
        public void WriteLine()
        {
            if (_PublisherInfo == _SetterInfo)
            {
                WriteTitles();
                return;
            }
            _PublisherInfo++;
            m_MessageInfo.WriteLine();
        }

        public void WritePropertyLine(string propertyName, int propertyWidth, double value, UNIT unit, string format)
        {
            if (Wrappers.AnnotationInterpreter.PrepareIssuer(1616))
            {
                if (_PublisherInfo == _SetterInfo)
                {
                    WriteTitles();
                }
                _PublisherInfo++;
                value = candidateInfo.ConvertFromMKS(unit, value);
                // Example: name "Length" padded to 10, format "{0:F2}" and a converted value of
                // 1.5 give the name, 1.50 and the unit label.
                m_MessageInfo.WriteLine(propertyName.PadRight(propertyWidth) + Wrappers.AnnotationInterpreter.ExcludeIssuer(6736) + string.Format(format, value) + Wrappers.AnnotationInterpreter.ExcludeIssuer(4884) + candidateInfo.GetUnitLabel(unit));
            }
        }

        public void WriteTemperatureLine(string propertyName, int propertyWidth, double value, string format)
        {
            // This check is negated, unlike the one in WritePropertyLine.
            if (!Wrappers.AnnotationInterpreter.PrepareIssuer(1620))
            {
                if (_PublisherInfo == _SetterInfo)
                {
                    WriteTitles();
                }
                _PublisherInfo++;
                value = candidateInfo.ConvertTemperatureFromMKS(value);
                m_MessageInfo.WriteLine(propertyName.PadRight(propertyWidth) + Wrappers.AnnotationInterpreter.ExcludeIssuer(6736) + string.Format(format, value) + Wrappers.AnnotationInterpreter.ExcludeIssuer(4884) + candidateInfo.GetUnitLabel(UNIT.Temperature));
            }
        }

        /// <summary>
        /// Closing the writer also closes the stream under it.
        /// </summary>
        public void Dispose()
        {
            m_MessageInfo.Close();
        }
    }
}
