/*
 * Reads whole tables from a Jet OLE DB database file and flattens them into text. Each of the five
 * query strings pairs with the static field list of the same table, and the caller passes both to
 * SelectCommand. SelectCommand opens its own connection, reads every row and writes the listed
 * columns in list order as one delimited string per row. A failure while opening or reading,
 * including a listed column missing from the table, returns an empty list, which looks the same as
 * a table with no rows.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace Obdanix.BeamStress.Access
{
    public class AccessContoller
    {
        /// <summary>
        /// Each ORDER BY fixes the row order of the output. SELECT * is safe to use with any column
        /// order, because values are picked by name from the field lists.
        /// </summary>
        public static string SELECT_ALL_FROM_SUPPORT_TABLE = @"SELECT * FROM APPUIS ORDER BY Nom";
        public static string SELECT_ALL_FROM_MATERIAL_TABLE = @"SELECT * FROM MATERIAU ORDER BY MATERIAU";
        public static string SELECT_ALL_FROM_SECTION_TABLE = @"SELECT * FROM OTUA ORDER BY PROFILE";
        public static string SELECT_ALL_FROM_CONNECTION_TABLE = @"SELECT * FROM LIAISONS ORDER BY Nom";
        public static string SELECT_ALL_FROM_FASTENER_TABLE = @"SELECT * FROM CHEVILLES ORDER BY NOM";
        /// <summary>
        /// Built once by the constructor and reused; every SelectCommand call opens and disposes a
        /// connection of its own.
        /// </summary>
        private string ConnectionString;

        public AccessContoller(string aMdbFilename)
        {
            // The file name is appended as it stands to become the Data Source; no file check
            // happens here.
            ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + aMdbFilename;
        }

        public List<string> SelectCommand(string aCommand, List<string> aFields)
        {
            List<string> ret = new List<string>();
            // The using disposes the connection on both the normal return and the catch return.
            using (var connection = new OleDbConnection())
            {
                connection.ConnectionString = ConnectionString;

                try
                {
                    connection.Open();

                    // execute query
                    var command = new OleDbCommand(aCommand, connection);
                    using (var dataReader = command.ExecuteReader())
                        while (dataReader.Read())
                        {
                            // Values are joined with ";" and rows with ",", which the reader of
                            // the output splits on as they are; so a text field's own "," is
                            // written as "." (as numbers are) and its ";" as a space.
                            string values = "";
                            // Writes the separator only between values, so a row never starts with
                            // ";". With an empty field list every row becomes "".
                            bool firstValue = true;
                            foreach (string field in aFields)
                            {
                                if (firstValue)
                                    firstValue = false;
                                else
                                    values += ";";
                                // A DBNull cell gives an empty value. Under a comma-decimal
                                // culture, a value of 7.85 reads "7,85" and is written "7.85"; a
                                // text "a;b" is written "a b".
                                values += dataReader[field].ToString().Replace(',', '.').Replace(';', ' ');
                            }
                            
                            ret.Add(values);
                        }

                    // Returning inside the using still disposes the reader and the connection.
                    return ret;
                }
                catch (Exception)
                {
                    // return empty list
                    ret.Clear();
                    // Clearing drops any rows read before the error, so the caller gets an empty
                    // list rather than a truncated one.
                    return ret;
                }
            }
        }

        /// <summary>
        /// Each getter builds a new list, so callers may change it freely. The names must exist as
        /// columns, and their order is the order of values in every output row; inserting a name
        /// moves every later value.
        /// </summary>
        public static List<string> GetSupportTableFields()
        {
            return new List<string>
            {
                "Nom",
                "BlocageDX",
                "BlocageDY",
                "BlocageDZ",
                "BlocageRX",
                "BlocageRY",
                "BlocageRZ",
                "RaideurDX",
                "RaideurDY",
                "RaideurDZ",
                "RaideurRX",
                "RaideurRY",
                "RaideurRZ"
            };
        }

        public static List<string> GetMaterialTableFields()
        {
            return new List<string>
            {
                "MATERIAU",
                "YOUNG",
                "VOLUMIQUE",
                "POISSON",
                "ELASTIQUE",
                "RUPTURE",
                "ADMISSIBLE",
                "BOIS",
                "fmk",
                "ft0k",
                "ft90k",
                "fc0k",
                "fc90k",
                "fvk",
                "E005",
                "TYPE_BOIS"
            };
        }

        /// <summary>
        /// Twenty-nine columns, so each section row carries 29 values and 28 ";" separators.
        /// </summary>
        public static List<string> GetSectionTableFields()
        {
            return new List<string>
            {
                "PROFILE",
                "CODE_IMAGE",
                "DIM_h",
                "DIM_b",
                "DIM_a",
                "DIM_e",
                "d",
                "AX",
                "AY",
                "AZ",
                "WY",
                "WZ",
                "J",
                "IY",
                "IZ",
                "WT",
                "WFY",
                "WFZ",
                "CLASSE",
                "WPLY",
                "WPLZ",
                "IW",
                "y0",
                "z0",
                "DIM_h2",
                "DIM_b2",
                "FABRICATION",
                "FINI_CHAUD",
                "HOTFINISHED"
            };
        }

        public static List<string> GetConnectionTableFields()
        {
            return new List<string>
            {
                "Nom",
                "Repere",
                "RaideurD1",
                "RaideurD2",
                "RaideurD3",
                "RaideurR1",
                "RaideurR2",
                "RaideurR3"
            };
        }

        /// <summary>
        /// The longest list here; one column name missing from the table makes the whole fastener
        /// query return empty.
        /// </summary>
        public static List<string> GetFastenerTableFields()
        {
            return new List<string>
            {
                "NOM",
                "REFERENCE",
                "TYPE",
                "D",
                "DNOM",
                "HEF",
                "AH",
                "GammaInst",
                "HminCr",
                "HminUcr",
                "SminCr1",
                "CminCr1",
                "SminCr2",
                "CminCr2",
                "SminUcr1",
                "CminUcr1",
                "SminUcr2",
                "CminUcr2",
                "fuk",
                "fyk",
                "NRKS",
                "GammaMsN_nor",
                "GammaMsN_acc",
                "VRKS0",
                "GammaMsV_nor",
                "GammaMsV_acc",
                "k7",
                "MRks0",
                "CCRN",
                "kCrN",
                "kUcrN",
                "GammaMc_nor",
                "GammaMc_acc",
                "NRkpCr_20",
                "NRkpUcr_20",
                "GammaMp_nor",
                "GammaMp_acc",
                "PsicCr_25",
                "PsicCr_30",
                "PsicCr_35",
                "PsicCr_40",
                "PsicCr_45",
                "PsicCr_50",
                "PsicCr_55",
                "PsicCr_60",
                "PsicUcr_25",
                "PsicUcr_30",
                "PsicUcr_35",
                "PsicUcr_40",
                "PsicUcr_45",
                "PsicUcr_50",
                "PsicUcr_55",
                "PsicUcr_60",
                "PsiSus0",
                "TauRkCr_20",
                "TauRkUcr_20",
                "NRksp0",
                "GammaMsp_nor",
                "GammaMsp_acc",
                "CCRSP",
                "Ccrsp1",
                "H1",
                "Ccrsp2",
                "H2",
                "k8",
                "LF",
                "DeltaN0Cr",
                "DeltaN0Ucr",
                "DeltaN8Cr",
                "DeltaN8Ucr",
                "DeltaV0Cr",
                "DeltaV0Ucr",
                "DeltaV8Cr",
                "DeltaV8Ucr",
                "AlphaGap",
                "NRkseq",
                "NRkpeq",
                "TauRkeq",
                "VRks0eq",
                "DeltaNeq",
                "DeltaVeq",
                "k15"
            };
        }
    }
}
