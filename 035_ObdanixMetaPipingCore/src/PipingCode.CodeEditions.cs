/*
 * Builds, once, the class-wide table Defs and adds two parameterless switches with fixed results.
 * In Defs, each entry pairs a one-character code and a display name with a dictionary from an
 * integer index to a label text. The table is filled in the static constructor, so the runtime
 * fills it before any static member declared in PipingCode runs or any instance is made, and
 * methods of this class never read it unfilled. The code character, not the name, is what tells
 * entries apart, and an entry's labels are reached by integer index. The two switches read and
 * write no shared state and do not depend on the table.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows;


namespace Obdanix.MetaPiping.Core
{
    public partial class PipingCode : CalculationCode
    {

        #region CodeEditions

        /// <summary>
        /// Runs at most once, before PipingCode is first used, and the runtime lets only one thread
        /// run it; the assignment replaces whatever list Defs held rather than adding to it. Each
        /// dictionary initializer calls Add, so a repeated key in any Editions block would throw
        /// ArgumentException here. The type would then fail to initialize, and every later use of
        /// PipingCode would throw TypeInitializationException, so check a new key against its own
        /// block first. Texts can repeat within a block: under code '1', keys -1 and 1 hold the
        /// same text, so mapping a text back to a key has no single answer.
        /// </summary>
        static PipingCode()
        {
            // Holds fifteen entries: codes '0' to '9', then 'E', 'F', 'P', 'X' and 'R'. The codes
            // are unique but not sorted ('X' comes before 'R'), and as this is a List, finding one
            // by code is a linear search. Names repeat ('5' and '7' share one, as do 'E' and 'F'),
            // so only Code identifies an entry. No Editions block has key 0, some start above 1
            // ('4' at 10, '6' at 3), and several skip values ('1' jumps from -9 to -4). Reading an
            // absent key with the indexer therefore throws KeyNotFoundException, which TryGetValue
            // avoids.
            Defs = new List<CodeEditionsDef> { 
                new CodeEditionsDef { Code = '0',
                    Name = "ASME",
                    Editions = new Dictionary<int, string> {
                        { -4,  "B31.1- 1955" },
                        { -3,  "B31.1- 1973" },
                        { -2,  "B31.1- 1967" },
                        { -1,  "B31.1- 1969" },
                        { 1,   "B31.1- 1973, 1967, 1969" },
                        { 2,   "B31.1- 1977" },
                        { 3,   "B31.1- 1980" },
                        { 4,   "B31.1- 1983" },
                        { 5,   "B31.1- 1986" },
                        { 6,   "B31.1- 1989" },
                        { 7,   "B31.1- 1992 (B31.1a- 1993)" },
                        { 8,   "B31.1- 1995 (1996, 1998)" },
                        { 9,   "B31.1- 1998 (2000, 2001, 2003)" },
                        { 10,  "B31.1- 2004" },
                        { 11,  "B31.1- 2007, 2010" },
                        { 12,  "B31.1- 2012, 2014, 2016" },
                        { 13,  "B31.1- 2018" },
                        { 14,  "B31.1- 2020" },
                        { 15,  "B31.1- 2022"},
                        { 16,  "B31.1- 2024"},
                        { 17,  "B31.1- 2026(NC June 2025)"},
                        { 18,  "B31.1- 2027(NC June 2026) CAUTION!"},
                        { 19,  "B31.1- 2029(NC June 2027) CAUTION!"},
                        { 20,  "B31.3- 1965" },
                        { 21,  "B31.3- 1969" }
                    }
                },
                new CodeEditionsDef
                {
                    Code = '1',
                    Name = "ASME B31.1",
                    Editions = new Dictionary<int, string>
                    {
                        { -9,  "1955" },
                        { -4,  "1959, 1961" },
                        { -3,  "1962, 1964" },
                        { -2,  "1966, 1968" },
                        { -1,  "1973, 1967, 1969" },
                        { 1,   "1973, 1967, 1969" },
                        { 2,   "1977" },
                        { 3,   "1980" },
                        { 4,   "1983" },
                        { 5,   "1986" },
                        { 6,   "1989" },
                        { 7,   "1992, 1993 Addenda" },
                        { 8,   "1995, 1998 Addenda" },
                        { 9,   "1998, 2000-2003 Addenda" },
                        { 10,  "2004" },
                        { 11,  "2007, 2010" },
                        { 12,  "2012, 2014, 2016" },
                        { 13,  "2018" },
                        { 14,  "2020" },
                        { 15,  "2022"},
                        { 16,  "2024"},
                        { 17,  "2026(NC June 2025)"},
                        { 18,  "2027(NC June 2026) CAUTION!"},
                        { 19,  "2029(NC June 2027) CAUTION!"},
                        { 20,  "B31.1- 2018"},
                        { 21,  "B31.1- 2020"},
                        { 22,  ""},
                        { 23,  ""},
                        { 24,  "1951 (1950 U-1 Rev. 1-51)"},
                        { 25,  "1951 (1950 U-1 Rev. 1-51)"},
                        { 26,  "1967 Addenda (U-1 Rev. 6-70)"},
                        { 27,  "1995 Addenda, 1100.2.2D (6-17-95)"},
                        { 28,  "1995 Addenda, 102.2.2A (6-18-96)"}
                    }
                },
                new CodeEditionsDef
                {
                    Code = '2',
                    Name = "ASME B31.3",
                    Editions = new Dictionary<int, string>
                    {
                        { -9,  "1955" },
                        { -6,  "1939, 1942" },
                        { -5,  "1951, 1955" },
                        { -4,  "1959, 1961" },
                        { -3,  "1962, 1964" },
                        { -2,  "1966, 1968" },
                        { -1,  "1973, 1967, 1969" },
                        { 1,   "1973, 1967, 1969" },
                        { 2,   "1977" },
                        { 3,   "1980" },
                        { 4,   "1984" },
                        { 5,   "1991" },
                        { 6,   "1993, 1995, 1996, 1998 Addenda" },
                        { 7,   "1999, 2000-2003 Addenda" },
                        { 8,   "2004" },
                        { 9,   "2006" },
                        { 10,  "2010, 2012" },
                        { 11,  "2014" },
                        { 12,  "2016" },
                        { 13,  "2018" },
                        { 14,  "2020" },
                        { 15,  "2022" },
                        { 16,  "2024" },
                        { 17,  "2026(NC June 2025)" },
                        { 18,  "2028(NC June 2027) CAUTION!" },
                        { 19,  "2030(NC June 2029) CAUTION!" },
                        { 20,  "2029(NC June 2027) CAUTION!" },
                        { 21,  "" },
                        { 22,  "" },
                        { 23,  "" },
                        { 24,  "" },
                        { 25,  "1951 (1950 U-1 Rev. 1-51)" },
                        { 26,  "1967 Addenda (U-1 Rev. 6-70)" },
                        { 27,  "1995 Addenda, 100.1.2(f) (1-2-97)" },
                        { 28,  "1995 Addenda, 300.2.1 (7-28-97)" },
                        { 29,  "2006 Addenda, 100.1.2(b)(c) (6-18-07)" }
                    }
                },
                new CodeEditionsDef
                {
                    Code = '3',
                    Name = "ASME B31.4",
                    Editions = new Dictionary<int, string>
                    {
                        { -9,  "1955" },
                        { -6,  "1939, 1942" },
                        { -5,  "1951, 1955" },
                        { -4,  "1959, 1961" },
                        { -3,  "1962, 1964" },
                        { -2,  "1966, 1968" },
                        { -1,  "1973, 1967, 1969" },
                        { 1,   "1973, 1967, 1969" },
                        { 2,   "1977" },
                        { 3,   "1980" },
                        { 4,   "1984" },
                        { 5,   "1991" },
                        { 6,   "1993, 1995, 1996, 1998 Addenda" },
                        { 7,   "1999, 2000-2003 Addenda" },
                        { 8,   "2004" },
                        { 9,   "2006" },
                        { 10,  "2010, 2012" },
                        { 11,  "2014" },
                        { 12,  "2016" },
                        { 13,  "2018" },
                        { 14,  "2020" },
                        { 15,  "2022" },
                        { 16,  "2024" },
                        { 17,  "2026(NC June 2025)" },
                        { 18,  "2028(NC June 2027) CAUTION!" },
                        { 19,  "2030(NC June 2029) CAUTION!" },
                        { 20,  "2029(NC June 2027) CAUTION!" },
                        { 21,  "" },
                        { 22,  "" },
                        { 23,  "" },
                        { 24,  "" },
                        { 25,  "1951 (1950 U-1 Rev. 1-51)" },
                        { 26,  "1967 Addenda (U-1 Rev. 6-70)" },
                        { 27,  "1995 Addenda, 100.1.2(f) (1-2-97)" },
                        { 28,  "1995 Addenda, 300.2.1 (7-28-97)" },
                        { 29,  "2006 Addenda, 100.1.2(b)(c) (6-18-07)" }
                    }
                },
                new CodeEditionsDef
                {
                    Code = '4',
                    Name = "ASME B31.5",
                    Editions = new Dictionary<int, string>
                    {
                        { 10,  "2010, 2012" },
                        { 11,  "2014" },
                        { 12,  "2016" },
                        { 13,  "2018" },
                        { 14,  "2022" },
                        { 15,  "2024"},
                        { 16,  "2026(NC June 2025)"},
                        { 17,  "2028(NC June 2027) CAUTION!"},
                        { 18,  "2030(NC June 2029) CAUTION!"}
                    }
                },
                new CodeEditionsDef
                {
                    Code = '5',
                    Name = "ASME B31.8",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,   "2022" },
                        { 2,   "2007, 2010" },
                        { 3,   "2012, 2014" },
                        { 4,   "2016" },
                        { 5,   "2018, 2020" },
                        { 6,   "2022, 2024" },
                        { 7,   "2026(NC June 2025)"}
                    }
                },
                new CodeEditionsDef
                {
                    Code = '6',
                    Name = "B31.8S-2001",
                    Editions = new Dictionary<int, string>
                    {
                        { 3,  "" },
                        { 4,  "" },
                        { 5,  "" },
                        { 6,  "" },
                        { 7,  "" },
                        { 8,  "2001"},
                        { 9,  "unreleased" },
                        { 10, "unreleased... Addenda, 2009/2004" },
                        { 11, "unreleased... Addenda, 2009/2004" },                    
                        { 12, "" }
                    }
                },
                new CodeEditionsDef
                {
                    Code = '7',
                    Name = "ASME B31.8",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,   "making Jan 1, 2022" },                    
                        { 2,   "before Jan 1, 2007" },
                        { 3,   "before Jan 1, 2012" },                    
                        { 4,   "before Jan 1, 2016" },
                        { 5,   "before Jan 1, 2018" },
                        { 6,   "before Jan 1, 2022" },
                        { 7,   "" },
                        { 8,   "Nominal Treatment Of Stainless Steel"},
                        { 9,   "Longitudinal Stress Limits At Elevated Temperature"},                    
                        { 10,  "" },
                        { 11,  "2001" },
                        { 12,  "2009" }
                    }
                },
                new CodeEditionsDef
                {
                    Code = '8',
                    Name = "B31.8R-2018",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,   "making Jan 1, 2022" },
                        { 2,   "before Jan 1, 2016" },
                        { 3,   "before Jan 1, 2018" },
                        { 4,   "before Jan 1, 2022" },
                        { 5,   "" },
                        { 6,   "Nominal Treatment Of Stainless Steel" },
                        { 7,   "Longitudinal Stress Limits At Elevated Temperature" },
                        { 8,   "" },
                        { 9,   "making Jan 1, 2018" },
                        { 10,  "before Jan 1, 2007" },
                        { 11,  "2001"},
                        { 12,  "2009 " }
                    }
                },
                new CodeEditionsDef
                {
                    Code = '9',
                    Name = "B31.5R-2025",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,    "NC SI 8.19"}
                    }
                },
                new CodeEditionsDef
                {
                    Code = 'E',
                    Name = "NCCMT",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,    "" },
                        { 2,    "Sample Station, Jane Doe"}
                    }
                },
                new CodeEditionsDef
                {
                    Code = 'F',
                    Name = "NCCMT",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,    "May 1, 2008" },
                        { 2,    "Apr 9, 2009" },
                        { 3,    "before Jan 1, 2007" },
                        { 4,    "before Jan 1, 2010" },
                        { 5,    "before Jan 1, 2012" }
                    }
                },
                new CodeEditionsDef
                {
                    Code = 'P',
                    Name = "API1117E4",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,  "2022E3"},
                        { 2,  "API RP 1117"},
                        { 3,  "API Spec 2U & RP 2Z"},
                        { 4,  "ISO 9590-2"}
                    }
                },
                new CodeEditionsDef
                {
                    Code = 'X',
                    Name = "",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,  ""}
                    }
                },
                new CodeEditionsDef
                {
                    Code = 'R',
                    Name = "B31.12",
                    Editions = new Dictionary<int, string>
                    {
                        { 1,  ""}
                    }
                }
            };
        }

        #endregion CodeEditions

        /// <summary>
        /// Takes no input and reads no state, so every call returns true, and a branch that tests
        /// it always takes the same path. Being internal, it is reachable only from inside this
        /// assembly.
        /// </summary>
        internal static bool CalcProducer()
        {
            // The result is a literal, so it changes only by editing this line, and that changes
            // the answer for every caller at once.
            return true;
        }

        /// <summary>
        /// Works like CalcProducer but gives the opposite fixed answer: it takes no input and reads
        /// no state, so each call returns false.
        /// </summary>
        internal static bool PatchProducer()
        {
            // This literal is the whole result; it does not consult Defs or any other member, so
            // the value does not depend on which editions are loaded.
            return false;
        }
    }
}
