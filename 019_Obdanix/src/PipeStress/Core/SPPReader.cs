/*
 * Reads per-element stress results for load cases out of a binary file laid out in fixed-size
 * records, through a DirectBinaryReader. The constructor stores the model, takes its piping code
 * and a stress scale factor, and calls ParseSPP right away. ParseSPP reads the header, maps each
 * model load case to a result block, and notes where results start. GetStresses and GetAllStresses
 * then seek to that block and convert each element record through the piping code. The reader
 * stays open between calls, so these reads work only after construction and before Dispose.
 */
namespace Obdanix.PipeStress.Core
{
	using Obdanix.MetaPiping.Core;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Windows;
    public class SPPReader : IDisposable
    {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Obdanix.MetaPiping.Core.Model m_Model;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<Obdanix.MetaPiping.Core.LoadCase> m_LoadCases;
		/// <summary>
		/// Kept parallel to LoadCases: entry i is the used-slot position (result block) of
		/// LoadCases[i], so both lists must only ever be appended to together.
		/// </summary>
		private List<int> m_CaseResultBlocks;
		private string m_FileName;
		/// <summary>
		/// Opened in ParseSPP and kept open for later seeks; released only by Dispose.
		/// </summary>
		private DirectBinaryReader m_Reader;
		/// <summary>
		/// Record index where the first load case's results start, captured once the case table and
		/// preamble have been read.
		/// </summary>
		private int m_FirstResultRecord;
		/// <summary>
		/// True when the header code type is 1 or 7; it selects which of the two element-record
		/// layouts ReadStresses parses and which conversion routine it calls.
		/// </summary>
		private bool m_UseClass1;
		private int m_HeaderValue;
		private int m_RecordsPerLoadCase;
		/// <summary>
		/// Number of records between the case table and the first result record, read from the
		/// header.
		/// </summary>
		private int m_PreambleRecordCount;
		private double m_ScaleFactor1;
		/// <summary>
		/// Multiplies every stress field read from an element record; set from the model's unit
		/// conversion for UNIT.Stress between OutUnits and Units.
		/// </summary>
		private double m_ScaleFactor2;
		private double m_ScaleFactor3;
		private double m_ScaleFactor4;
		private PipingCode m_PipingCode;
        public Obdanix.MetaPiping.Core.Model AModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Model;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                m_Model = value;
            }
        }
        public List<LoadCase> LoadCases
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_LoadCases;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                m_LoadCases = value;
            }
        }
        /// <summary>
        /// Reads the header and case table during construction, so any error from opening or
        /// reading the file surfaces from this constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Reads the stress file of the analysis model; stresses come in its output units.
        /// </summary>
        public SPPReader(Obdanix.MetaPiping.Core.Model aModel, string aFileName)
        {
            AModel = aModel;
            m_FileName = aFileName;
            LoadCases = new List<LoadCase>();
            m_CaseResultBlocks = new List<int>();
            // The 'as' cast yields null if the calculation code is not a PipingCode; every later
            // stress query calls through this field.
            m_PipingCode = aModel.CalculationCode as PipingCode;
            m_ScaleFactor2 = aModel.Units.GetConversionFactorFrom(aModel.OutUnits, UNIT.Stress);
            ParseSPP();
        }

        public void ParseSPP()
        {
            m_Reader = new DirectBinaryReader(File.Open(m_FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), 1200);
            // Header fields are read at fixed byte offsets; each integer is followed by four
            // skipped bytes, so it sits in an 8-byte slot, and discarded reads only keep the
            // position aligned.
            m_Reader.Skip(64);
            m_Reader.ReadInt32();
            m_Reader.Skip(4);
            m_Reader.Skip(56);
            m_Reader.Skip(32);
            int codeType = m_Reader.ReadInt32();
            // Code types 1 and 7 both choose the Cl1 record layout; any other value chooses the
            // other layout.
            m_UseClass1 = (codeType == 1) || (codeType == 7);
            m_Reader.Skip(4);
            m_Reader.ReadInt32();
            m_Reader.Skip(4);
            m_Reader.Skip(176);
            m_HeaderValue = m_Reader.ReadInt32();
            m_Reader.Skip(4);
            m_PreambleRecordCount = m_Reader.ReadInt32();
            m_Reader.Skip(4);
            m_RecordsPerLoadCase = m_Reader.ReadInt32();
            m_Reader.Skip(4);
            // Moves to the start of the next record, where the case table begins.
            m_Reader.NextRecord();
            // The case table is always 200 records of 5 slots each. A slot with case number 0 is
            // empty. A number the model does not define is skipped, so LoadCases can be shorter
            // than the count of used slots; each kept case remembers its used-slot position.
            int usedSlots = 0;
            for (int block = 0; block < 200; block++)
            {
                for (int slot = 0; slot < 5; slot++)
                {
                    // Each slot is 160 bytes: the case number, then fields read or skipped only to
                    // reach the next slot; five slots use 800 bytes of a record.
                    int caseNumber = m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.Skip(8);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.Skip(8);
                    m_Reader.ReadString(40);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.Skip(72);
                    // A zero number does not advance usedSlots, so empty slots take no result
                    // block.
                    if (caseNumber != 0)
                    {
                        LoadCase loadCase = AModel.FindLoadCase(caseNumber);
                        if (loadCase != null)
                        {
                            LoadCases.Add(loadCase);
                            m_CaseResultBlocks.Add(usedSlots);
                        }
                        usedSlots++;
                    }
                }
                m_Reader.NextRecord();
            }
            // Preamble records are stepped over one by one; their short text is read and
            // discarded.
            for (int i = 0; i < m_PreambleRecordCount; i++)
            {
                m_Reader.ReadString(4).Trim();
                m_Reader.Skip(4);
                m_Reader.NextRecord();
            }
            // After the loop the reader is on the record right after the preamble, which is where
            // result block 0 starts.
            m_FirstResultRecord = m_Reader.CurrentRecord;
        }
        /// <summary>
        /// Returns an empty list for a case number not in LoadCases instead of throwing; otherwise
        /// the piping code chooses the IDs from the case's equation character.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetStressIDList(int caseNumber)
        {
            LoadCase loadCase = LoadCases.Find(l => l.Number == caseNumber);
            if (loadCase == null)
            {
                return new List<string>();
            }
            return m_PipingCode.GetStressIDList(loadCase.Equation);
        }
        /// <summary>
        /// Same lookup as GetStressIDList, giving the units that go with those stress IDs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Obdanix.MetaPiping.Core.UNIT> GetStressUnitList(int caseNumber)
        {
            LoadCase loadCase = LoadCases.Find(l => l.Number == caseNumber);
            if (loadCase == null)
            {
                return new List<UNIT>();
            }
            return m_PipingCode.GetStressUnitList(loadCase.Equation);
        }
        /// <summary>
        /// Fills stresses with one group per element end, each group holding
        /// converted[startIndex..endIndex]; the caller must size the array for two groups per
        /// element record. Example: startIndex 0, endIndex 3, ten records gives up to 80 values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadStresses(int caseNumber, int startIndex, int endIndex, ref double[] stresses)
        {
            // All per-end values start at zero, so fields a layout does not read are passed to the
            // conversion as zero.
            double startExtra = 0.0;
            double endExtra = 0.0;
            double start1 = 0.0;
            double start2 = 0.0;
            double start3 = 0.0;
            double start4 = 0.0;
            double start5 = 0.0;
            double start6 = 0.0;
            double start7 = 0.0;
            double start8 = 0.0;
            double start9 = 0.0;
            double end1 = 0.0;
            double end2 = 0.0;
            double end3 = 0.0;
            double end4 = 0.0;
            double end5 = 0.0;
            double end6 = 0.0;
            double end7 = 0.0;
            double end8 = 0.0;
            double end9 = 0.0;
            int caseIndex = LoadCases.FindIndex(l => l.Number == caseNumber);
            char equation = LoadCases[caseIndex].Equation;
            int nbStresses = m_PipingCode.GetNbStresses(equation);
            // An equation with no stresses zero-fills the whole array and reads nothing from the
            // file.
            if (nbStresses == 0)
            {
                for (int i = 0; i < stresses.Length; i++)
                {
                    stresses[i] = 0.0;
                }
                return;
            }
            // Scratch buffer reused for every element end; the conversion writes all nbStresses
            // values and only the requested index range is copied out.
            double[] converted = new double[nbStresses];
            // Results for each load case take a fixed run of m_RecordsPerLoadCase records,
            // starting right after the preamble, in the order of the used slots of the case table,
            // skipped cases included. So the block is the case's used-slot position, not the case
            // number. Example: first result record 300, 40 records per case, block 2 gives record 380.
            m_Reader.GoToRecord(m_FirstResultRecord + m_RecordsPerLoadCase * m_CaseResultBlocks[caseIndex]);
            int stressIndex = 0;
            for (int record = 0; record < m_RecordsPerLoadCase; record++)
            {
                m_Reader.Skip(8);
                m_Reader.Skip(8);
                m_Reader.Skip(8);
                m_Reader.Skip(40);
                m_Reader.Skip(8);
                /// <summary>
                /// Element type decides further down whether this record produces converted values
                /// or zeros.
                /// </summary>
                int elementType = m_Reader.ReadInt32();
                m_Reader.Skip(4);
                m_Reader.ReadString(16);
                m_Reader.ReadString(6);
                m_Reader.Skip(2);
                m_Reader.ReadString(3);
                m_Reader.Skip(5);
                m_Reader.ReadString(3);
                m_Reader.Skip(5);
                /// <summary>
                /// Node names are four characters, trimmed, and compared below to decide whether
                /// each end is written.
                /// </summary>
                string startNode = m_Reader.ReadString(4).Trim();
                m_Reader.Skip(4);
                string endNode = m_Reader.ReadString(4).Trim();
                m_Reader.Skip(4);
                m_Reader.ReadDouble();
                m_Reader.ReadDouble();
                m_Reader.ReadDouble();
                /// <summary>
                /// These two values are shared by both ends of the element and are scaled once
                /// here.
                /// </summary>
                double common2 = m_Reader.ReadDouble() * m_ScaleFactor2;
                m_Reader.ReadDouble();
                m_Reader.ReadDouble();
                m_Reader.ReadDouble();
                m_Reader.ReadDouble();
                m_Reader.ReadDouble();
                double common1 = m_Reader.ReadDouble() * m_ScaleFactor2;
                double startFactor;
                double startScaled;
                double endFactor;
                double endScaled;
                /// <summary>
                /// The two layouts differ in length and field order, so each branch reads a field
                /// sequence of its own before the common trailing double.
                /// </summary>
                if (!m_UseClass1)
                {
                    m_Reader.ReadDouble();
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadDouble();
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.Skip(64);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    // In this layout each end supplies an extra value, a factor, one scaled value
                    // and two raw values; the trailing 640-character string is read only to pass
                    // over it.
                    startExtra = m_Reader.ReadDouble();
                    startFactor = m_Reader.ReadDouble();
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    startScaled = m_Reader.ReadDouble() * m_ScaleFactor2;
                    start1 = m_Reader.ReadDouble();
                    start4 = m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    endExtra = m_Reader.ReadDouble();
                    endFactor = m_Reader.ReadDouble();
                    m_Reader.ReadInt32();
                    m_Reader.ReadInt32();
                    endScaled = m_Reader.ReadDouble() * m_ScaleFactor2;
                    end1 = m_Reader.ReadDouble();
                    end4 = m_Reader.ReadDouble();
                    m_Reader.ReadString(640);
                }
                else
                {
                    m_Reader.ReadDouble();
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.Skip(64);
                    m_Reader.ReadInt32();
                    m_Reader.Skip(4);
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    // In the Cl1 layout both ends' factors and scaled values come first, then nine
                    // raw values per end; nine more doubles and 528 characters are read and
                    // discarded.
                    startFactor = m_Reader.ReadDouble();
                    startScaled = m_Reader.ReadDouble() * m_ScaleFactor2;
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    m_Reader.ReadDouble();
                    endFactor = m_Reader.ReadDouble();
                    endScaled = m_Reader.ReadDouble() * m_ScaleFactor2;
                    start1 = m_Reader.ReadDouble();
                    start2 = m_Reader.ReadDouble();
                    start3 = m_Reader.ReadDouble();
                    start4 = m_Reader.ReadDouble();
                    start5 = m_Reader.ReadDouble();
                    start6 = m_Reader.ReadDouble();
                    start7 = m_Reader.ReadDouble();
                    start8 = m_Reader.ReadDouble();
                    start9 = m_Reader.ReadDouble();
                    end1 = m_Reader.ReadDouble();
                    end2 = m_Reader.ReadDouble();
                    end3 = m_Reader.ReadDouble();
                    end4 = m_Reader.ReadDouble();
                    end5 = m_Reader.ReadDouble();
                    end6 = m_Reader.ReadDouble();
                    end7 = m_Reader.ReadDouble();
                    end8 = m_Reader.ReadDouble();
                    end9 = m_Reader.ReadDouble();
                    for (int i = 0; i < 9; i++)
                    {
                        m_Reader.ReadDouble();
                    }
                    m_Reader.ReadString(528);
                }
                m_Reader.ReadDouble();
                /// <summary>
                /// Only element types 0, 1 and 5 get converted stresses; any other type writes
                /// zeros for both ends, so each record still fills two groups.
                /// </summary>
                if (elementType == 0 || elementType == 1 || elementType == 5)
                {
                    // When the start node name equals the string from HiddenString(132), this end
                    // writes nothing and stressIndex does not advance.
                    if (startNode != Obdanix.Pools.SerializerTag.HiddenString(132))
                    {
                        if (m_UseClass1)
                        {
                            // Cl1 conversion takes the nine values for this end, the two shared
                            // values, the scaled value and the factor.
                            m_PipingCode.ConvertSPPStressesCl1(equation, start1, start2, start3, start4, start5, start6, start7,
                                start8, start9, common1, common2, startScaled, startFactor, ref converted);
                        }
                        else
                        {
                            m_PipingCode.ConvertSPPStresses(equation, startExtra, start1, start4, common1, common2, startScaled,
                                startFactor, ref converted);
                        }
                        // Copies only the requested range; for GetStresses startIndex equals
                        // endIndex, so one value per end.
                        for (int i = startIndex; i <= endIndex; i++)
                        {
                            stresses[stressIndex++] = converted[i];
                        }
                    }
                    // Same test for the end node; the end group follows the start group of the
                    // same record.
                    if (endNode != Obdanix.Pools.SerializerTag.HiddenString(132))
                    {
                        if (m_UseClass1)
                        {
                            m_PipingCode.ConvertSPPStressesCl1(equation, end1, end2, end3, end4, end5, end6, end7,
                                end8, end9, common1, common2, endScaled, endFactor, ref converted);
                        }
                        else
                        {
                            m_PipingCode.ConvertSPPStresses(equation, endExtra, end1, end4, common1, common2, endScaled,
                                endFactor, ref converted);
                        }
                        for (int i = startIndex; i <= endIndex; i++)
                        {
                            stresses[stressIndex++] = converted[i];
                        }
                    }
                }
                else
                {
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        stresses[stressIndex++] = 0.0;
                    }
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        stresses[stressIndex++] = 0.0;
                    }
                }
                /// <summary>
                /// Stops once two groups for every model element are filled while records remain.
                /// Example: 3 elements and width 1 gives 6; if reached at record 2 of 10, a message
                /// box is shown and the method returns without reading the rest.
                /// </summary>
                if (stressIndex == 2 * (endIndex - startIndex + 1) * AModel.Elements.Count
                    && record < m_RecordsPerLoadCase - 1)
                {
                    MessageBox.Show("Invalid code equation SELF-SIF-S");
                    return;
                }
                /// <summary>
                /// Moves to the next record's start, whatever number of bytes this record's layout
                /// consumed.
                /// </summary>
                m_Reader.NextRecord();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetStresses(int caseNumber, int stressIndex, ref double[] stresses)
        {
            // Reads a single stress index per element end, so stresses needs two slots per element
            // record.
            this.ReadStresses(caseNumber, stressIndex, stressIndex, ref stresses);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllStresses(int caseNumber, ref double[] stresses)
        {
            // startIndex here holds the case's position in LoadCases and is used only to reach its
            // equation.
            int startIndex = LoadCases.FindIndex(l => l.Number == caseNumber);
            char equation = LoadCases[startIndex].Equation;
            // The last stress index for the equation; with no stresses it is -1, and ReadStresses
            // then zero-fills the array.
            int endIndex = this.m_PipingCode.GetNbStresses(equation) - 1;
            this.ReadStresses(caseNumber, 0, endIndex, ref stresses);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Releases the reader opened in ParseSPP; the null check covers a constructor that
            // failed before the reader was assigned.
            if (m_Reader != null)
            {
                m_Reader.Dispose();
            }
        }
    }
}
