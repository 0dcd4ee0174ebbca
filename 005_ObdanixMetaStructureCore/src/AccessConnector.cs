/*
 * Turns records of an external supplier database into program objects. Import runs a converter
 * program on a supplier file and a table name, then decodes the converter's Base64 standard output
 * as UTF-16 text and splits it at commas into a list of strings. CreateSection, CreateMaterial and
 * CreateFastener each take one record as a string array and read fixed column positions. They read
 * those columns through the lenient converters at the end of the class, so a cell that does not
 * parse becomes zero rather than an error. The four table-name fields are the only shared state,
 * and the static constructor fills them.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace Obdanix.MetaStructure.Core
{
    /// <summary>
    /// Static, so it keeps no per-call state. Every method works from its arguments, and Import
    /// also reads one setting and the file system.
    /// </summary>
    public static class AccessConnector
    {
        #region Table names
        /// <summary>
        /// Table names for the four record kinds. They are public and writable, so any code may
        /// replace them after the static constructor has set them.
        /// </summary>
        public static string Materials;
        public static string Sections;
        public static string Fasteners;
        public static string Clamps;
        #endregion

        #region Static constructor

        /// <summary>
        /// Runs once, before the first access to any member of the class, so the table-name fields
        /// are set by the time a caller reads them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static AccessConnector()
        {
            // Because the static constructor precedes every other member, this call always happens
            // before any HiddenString lookup made by this class.
            Dispatcher.RepositoryAlgoDispatcher.EnsureInitialized();

            // Each table name comes from HiddenString with a fixed index. These indexes step by
            // four (52, 56, 60, 64), the same stride as every other lookup in this class (0, 4, 8
            // up to 48).
            Materials = Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(52);
            Sections = Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(56);
            Fasteners = Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(60);

            Clamps = Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(64);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Import the content of a supplier file through the external converter
        /// </summary>
        /// <param name="aApplication">Application interface</param>
        /// <param name="aFilename">File name of supplier file</param>
        /// <param name="aType">Table whose lines are read</param>
        /// <returns>
        /// List of entries returned by the converter
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> Import(IObdanixApplication aApplication, string aFilename, string aType)
        {
            Process lExcelProcess;

            // Default converter path: a fixed name inside the application's extensions directory.
            var lFile = Path.Combine(aApplication.GetExtensionsDirectory(), Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(0));
            // The converter's own name is hidden: the MetaStructure "Converter" setting names the
            // BeamStress access program (a file in the extensions directory, or a full path).
            var lConverter = aApplication.GetSettingsController()?.GetSettingValue("MetaStructure", "Converter") as string;
            // A missing settings controller makes the ?. chain yield null, and a non-string
            // setting makes the as cast yield null. Both cases, like an empty string, keep the
            // default path.
            if (!string.IsNullOrEmpty(lConverter))
                lFile = Path.Combine(aApplication.GetExtensionsDirectory(), lConverter);
            // Empty list returned by both early exits; the success path returns a separate list
            // built from the converter's output.
            var vValue = new List<string>();

            // The converter is checked before the input file, so when both are missing only the
            // converter's path is reported. Each failure shows a translated message followed by
            // the path and returns the empty list without throwing.
            if (!File.Exists(lFile))
            {
                MessageBox.Show(aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(8)) + lFile);
                return vValue;
            }

            // Same message text as above, this time followed by the supplier file's path.
            if (!File.Exists(aFilename))
            {
                MessageBox.Show(aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(8)) + aFilename);
                return vValue;
            }

            // The process is created only after both files are known to exist.
            lExcelProcess = new Process();
            lExcelProcess.StartInfo.FileName = lFile;
            // The input path and the table name are joined with a separator into one argument
            // string, so a path containing spaces arrives unquoted.
            // The hidden separator gives none here: the program then takes its two arguments apart
            // at a space.
            var lSeparator = Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(4);
            // When HiddenString(4) returns an empty string a single space is used instead, so the
            // file name and the table name are never run together.
            lExcelProcess.StartInfo.Arguments = aFilename + (lSeparator == "" ? " " : lSeparator) + aType;
            // Keeps the converter from opening a console window.
            lExcelProcess.StartInfo.CreateNoWindow = true;
            // Shell execution must be off for standard output to be redirected; with it on, Start
            // throws InvalidOperationException.
            lExcelProcess.StartInfo.UseShellExecute = false;

            lExcelProcess.StartInfo.RedirectStandardOutput = true;
            // Start throws Win32Exception when the file cannot be launched, and Import does not
            // catch it.
            lExcelProcess.Start();

            // All standard output is read before WaitForExit, so a converter that writes more than
            // the pipe buffer holds is not blocked while this side waits. The text must be Base64;
            // anything else makes FromBase64String throw FormatException out of Import. The bytes
            // are then read as UTF-16 little-endian.
            byte[] toDecodeByte = Convert.FromBase64String(lExcelProcess.StandardOutput.ReadToEnd());
            // Splitting on a comma gives one entry per row; the converter writes a value's own
            // comma as a point. Empty output decodes to an empty string, which yields a
            // list with one empty entry, not an empty list.
            List<string> vValue1 = Encoding.Unicode.GetString(toDecodeByte).Split(new char[] { ',' }).ToList();
            // Returns once the converter has exited. Its exit code is not examined, so a failure
            // shows only through what it wrote.
            lExcelProcess.WaitForExit();

            // Example: output that decodes to the text a,b,c gives a three-entry list a, b, c.
            return vValue1;
        }

        /// <summary>
        /// Generate API section object from access file data
        /// </summary>
        /// <param name="aAccessFields">Table of string contains data of section</param>
        /// <returns>
        /// Obdanix structure section, null when the section type is unknown
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BeamSection CreateSection(string[] aAccessFields)
        {
            // Column 1 holds the numeric type code, so the array needs at least two entries for
            // this read. Text that does not parse gives 0, which the check below rejects.
            int lType = ConvertStringToInteger(aAccessFields[1]);
            BeamSection lValue = null;

            // Only codes 10, 20, 30, 40, 50, 60 and 80 are accepted. Anything else, including 70,
            // returns null before column 2 onward is read, so a short record with an unknown code
            // does not throw. An accepted record needs at least 29 entries, because column 28 is
            // read.
            if (lType != 10 && lType != 20 && lType != 30 && lType != 40 && lType != 50 && lType != 60 && lType != 80)
                return null;

            // Created with id -1 and an empty name; column 0 replaces the name on the next line.
            lValue = new BeamSection(-1, string.Empty);
            ((Section)lValue).Name = aAccessFields[0];

            // Every code that passes the check above has a case here, so no accepted record skips
            // ChangeType.
            switch (lType)
            {
                case 10:
                    lValue.ChangeType(BeamSectionType.PipeSerieRect);
                    break;
                case 20:
                    lValue.ChangeType(BeamSectionType.UniformI);
                    break;
                case 30:
                    lValue.ChangeType(BeamSectionType.RoundRods);
                    break;
                case 40:
                    lValue.ChangeType(BeamSectionType.PipeSerieAuto);
                    break;
                case 50:
                    lValue.ChangeType(BeamSectionType.PipeSerieStd);
                    break;
                case 60:
                    lValue.ChangeType(BeamSectionType.EuropeDPN);
                    break;
                case 80:
                    lValue.ChangeType(BeamSectionType.PipeSerieXTraAuto);
                    break;
            }

            // H and B come from columns 2 and 3 and are parsed with the current culture's number
            // format.
            lValue.H = ConvertStringToDouble(aAccessFields[2]);
            lValue.B = ConvertStringToDouble(aAccessFields[3]);
            // A PipeSerieRect record whose H and B agree within 1E-09 becomes PipeSerieXTra. For
            // example, type 10 with H 100 and B 100 switches, while H 100 and B 50 stays
            // PipeSerieRect. The test needs H, B and the type to be set first.
            if (Obdanix.Helper.Compare.Equal(lValue.H, lValue.B, 1E-09) && lValue.Type == BeamSectionType.PipeSerieRect)
                lValue.ChangeType(BeamSectionType.PipeSerieXTra);

            lValue.Tw = ConvertStringToDouble(aAccessFields[4]);
            // Tw and Tf read columns 4 and 5, and column 6 is not read. A, Ax and Ay are then set
            // through the Section view and divided by 100, so 1250 becomes 12.5; Ax reads column 9
            // and Ay column 8.
            lValue.Tf = ConvertStringToDouble(aAccessFields[5]);
            ((Section)lValue).A = ConvertStringToDouble(aAccessFields[7]) / 100;
            ((Section)lValue).Ax = ConvertStringToDouble(aAccessFields[9]) / 100;
            ((Section)lValue).Ay = ConvertStringToDouble(aAccessFields[8]) / 100;
            // Wy and Wx are also divided by 100 and read columns 10 and 11. The inertia values
            // that follow are stored unscaled: It, Iy and Ix come from columns 12, 13 and 14.
            lValue.Wy = ConvertStringToDouble(aAccessFields[10]) / 100;
            lValue.Wx = ConvertStringToDouble(aAccessFields[11]) / 100;
            ((Section)lValue).It = ConvertStringToDouble(aAccessFields[12]);
            ((Section)lValue).Ix = ConvertStringToDouble(aAccessFields[14]);
            ((Section)lValue).Iy = ConvertStringToDouble(aAccessFields[13]);
            // From here on the values are stored unscaled. They read columns 15 to 17 and then 19
            // to 23; column 18 is not read.
            lValue.WT = ConvertStringToDouble(aAccessFields[15]);
            lValue.WEly = ConvertStringToDouble(aAccessFields[16]);
            lValue.WElx = ConvertStringToDouble(aAccessFields[17]);
            lValue.WPly = ConvertStringToDouble(aAccessFields[19]);
            lValue.WPlx = ConvertStringToDouble(aAccessFields[20]);
            // Iw, Y0 and X0 read columns 21 to 23. Columns 24, 25 and 27 are not read by this
            // method.
            lValue.Iw = ConvertStringToDouble(aAccessFields[21]);
            lValue.Y0 = ConvertStringToDouble(aAccessFields[22]);
            lValue.X0 = ConvertStringToDouble(aAccessFields[23]);

            // When column 26 matches the stored marker, an empty column 28 means UnSpecified and
            // any other text means HotRolled; when it does not match, the section is always Welded.
            if (aAccessFields[26] == Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(12))
                lValue.Fabrication = ConvertStringToBoolean(aAccessFields[28]) ? BeamSectionFabrication.UnSpecified : BeamSectionFabrication.HotRolled;
            else
                lValue.Fabrication = BeamSectionFabrication.Welded;

            // Reached only for accepted type codes; callers must handle the null returned by the
            // early exit.
            return lValue;
        }

        /// <summary>
        /// Generate API section geometric type from section type
        /// </summary>
        /// <param name="aApplication">Application interface</param>
        /// <param name="aType">Section geometric type</param>
        /// <returns>
        /// Api section type
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTypeString(IObdanixApplication aApplication, BeamSectionType aType)
        {
            // Starts empty, so a type without a case below returns an empty string, not null.
            string vValue = "";

            // Every type CreateSection can produce has a case, including PipeSerieXTra from the
            // H-equals-B rule. PipeSerieCar also has a case, though CreateSection never produces
            // it.
            switch (aType)
            {
                case BeamSectionType.EuropeDPN:
                    // Each case takes a fixed HiddenString index and passes it to GetTranslated;
                    // the indexes run from 16 to 48 in steps of four.
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(16));
                    break;
                case BeamSectionType.PipeSerieXTra:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(20));
                    break;
                case BeamSectionType.RoundRods:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(24));
                    break;
                case BeamSectionType.PipeSerieCar:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(28));
                    break;
                case BeamSectionType.PipeSerieStd:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(32));
                    break;
                case BeamSectionType.PipeSerieAuto:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(36));
                    break;
                case BeamSectionType.UniformI:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(40));
                    break;
                case BeamSectionType.PipeSerieXTraAuto:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(44));
                    break;
                case BeamSectionType.PipeSerieRect:
                    vValue = aApplication.GetTranslated(Obdanix.MetaStructure.Core.States.IdentifierValueState.HiddenString(48));
                    break;
            }

            return vValue;
        }

        /// <summary>
        /// Generate API material object from access file data
        /// </summary>
        /// <param name="aAccessFields">Table of string contains data of material</param>
        /// <returns>
        /// Obdanix structure material
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MaterialModel CreateMaterial(string[] aAccessFields)
        {
            // Column 0 fills both Denomination and Description, and RO and SG come from columns 2
            // and 3. The material type is always Isotropic. The record needs at least seven
            // entries, because column 6 is read.
            var material = new MaterialModel(string.Empty)
            {
                Denomination = aAccessFields[0],
                Description = aAccessFields[0],
                MaterialType = MaterialType.Isotropic,
                RO = ConvertStringToDouble(aAccessFields[2]),
                SG = ConvertStringToDouble(aAccessFields[3]),
            };
            // The remaining values go to the object AddProperties returns, not to the material
            // itself; this method calls it once.
            var props = material.AddProperties();

            // TE is the same fixed 21.11 for every imported material; no column supplies it.
            props.TE = 21.11;
            // Column order differs from property order: EH comes from column 1, SY from 4, SU from
            // 5 and SH from 6.
            props.EH = ConvertStringToDouble(aAccessFields[1]);
            props.SH = ConvertStringToDouble(aAccessFields[6]);
            props.SY = ConvertStringToDouble(aAccessFields[4]);
            props.SU = ConvertStringToDouble(aAccessFields[5]);

            return material;
        }

        /// <summary>
        /// Generate API fasteners object from access file data
        /// </summary>
        /// <param name="aAccessFields">Table of string contains data of fasteners</param>
        /// <returns>
        /// Obdanix structure fasteners
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Fastener CreateFastener(string[] aAccessFields)
        {
            // The record needs at least 82 entries, because column 81 is read last. A shorter
            // array throws IndexOutOfRangeException partway through, before the fastener is
            // returned.
            Fastener lFastener = new Fastener(string.Empty);
            // Scratch value, reused for each of the sixteen Psic columns below.
            double lValue;

            lFastener.Name = aAccessFields[0];
            lFastener.ETARef = aAccessFields[1];
            // A code that does not parse gives 0. The integer is cast to FastenerType without a
            // range check.
            lFastener.Type = (FastenerType)ConvertStringToInteger(aAccessFields[2]);
            lFastener.D = ConvertStringToDouble(aAccessFields[3]);
            lFastener.DNom = ConvertStringToDouble(aAccessFields[4]);
            lFastener.Hef = ConvertStringToDouble(aAccessFields[5]);
            lFastener.Ah = ConvertStringToDouble(aAccessFields[6]);
            lFastener.Yinst = ConvertStringToDouble(aAccessFields[7]);
            // The cracked and uncracked groups are not in column order. HminCr is column 8,
            // HminUcr 9, SminCr 10, CCr 11, SCr 12 and CminCr 13; then SminUcr is 14, CUcr 15,
            // SUcr 16 and CminUcr 17.
            lFastener.HminCr = ConvertStringToDouble(aAccessFields[8]);
            lFastener.SminCr = ConvertStringToDouble(aAccessFields[10]);
            lFastener.CCr = ConvertStringToDouble(aAccessFields[11]);
            lFastener.CminCr = ConvertStringToDouble(aAccessFields[13]);
            lFastener.SCr = ConvertStringToDouble(aAccessFields[12]);
            lFastener.HminUcr = ConvertStringToDouble(aAccessFields[9]);
            lFastener.SminUcr = ConvertStringToDouble(aAccessFields[14]);
            lFastener.CUcr = ConvertStringToDouble(aAccessFields[15]);
            lFastener.CminUcr = ConvertStringToDouble(aAccessFields[17]);
            lFastener.SUcr = ConvertStringToDouble(aAccessFields[16]);
            lFastener.fuk = ConvertStringToDouble(aAccessFields[18]);
            lFastener.fyk = ConvertStringToDouble(aAccessFields[19]);
            // Resistances are divided by 1000, so a column value of 25000 gives NRks 25. The same
            // factor applies to VRks, NrkpCr, NrkpUcr, NRksp0, NRkseq, NRkpeq and VRkseq.
            lFastener.NRks = ConvertStringToDouble(aAccessFields[20]) / 1000;
            lFastener.TensionNormalYms = ConvertStringToDouble(aAccessFields[21]);
            lFastener.TensionAccidentalYms = ConvertStringToDouble(aAccessFields[22]);
            lFastener.VRks = ConvertStringToDouble(aAccessFields[23]) / 1000;
            lFastener.ShearNormalYms = ConvertStringToDouble(aAccessFields[24]);
            lFastener.ShearAccidentalYms = ConvertStringToDouble(aAccessFields[25]);
            lFastener.K7 = ConvertStringToDouble(aAccessFields[26]);
            // MRks0 is divided by 1000000 instead, so 150000000 becomes 150.
            lFastener.MRks0 = ConvertStringToDouble(aAccessFields[27]) / 1000000;
            lFastener.Ccrn = ConvertStringToDouble(aAccessFields[28]);
            lFastener.K1Cr = ConvertStringToDouble(aAccessFields[29]);
            lFastener.K1Ucr = ConvertStringToDouble(aAccessFields[30]);
            lFastener.NormalYmc = ConvertStringToDouble(aAccessFields[31]);
            lFastener.AccidentalYmc = ConvertStringToDouble(aAccessFields[32]);
            lFastener.NrkpCr = ConvertStringToDouble(aAccessFields[33]) / 1000;
            lFastener.NrkpUcr = ConvertStringToDouble(aAccessFields[34]) / 1000;
            lFastener.NormalYmp = ConvertStringToDouble(aAccessFields[35]);
            lFastener.AccidentalYmp = ConvertStringToDouble(aAccessFields[36]);

            // Columns 37 to 44 give PsicCr for classes C16 to C50 in order, and columns 45 to 52
            // fill PsicUcr the same way. A zero or unparsable cell adds no entry, so a record with
            // only its C20 and C25 cells filled yields two PsicCr entries.
            lValue = ConvertStringToDouble(aAccessFields[37]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C16, lValue);
            lValue = ConvertStringToDouble(aAccessFields[38]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C20, lValue);
            lValue = ConvertStringToDouble(aAccessFields[39]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C25, lValue);
            lValue = ConvertStringToDouble(aAccessFields[40]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C30, lValue);
            lValue = ConvertStringToDouble(aAccessFields[41]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C35, lValue);
            lValue = ConvertStringToDouble(aAccessFields[42]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C40, lValue);
            lValue = ConvertStringToDouble(aAccessFields[43]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C45, lValue);
            lValue = ConvertStringToDouble(aAccessFields[44]);
            if (lValue != 0.0)
                lFastener.PsicCr.Add(ConcreteClass.C50, lValue);

            // Uncracked series; the same zero-skipping rule applies.
            lValue = ConvertStringToDouble(aAccessFields[45]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C16, lValue);
            lValue = ConvertStringToDouble(aAccessFields[46]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C20, lValue);
            lValue = ConvertStringToDouble(aAccessFields[47]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C25, lValue);
            lValue = ConvertStringToDouble(aAccessFields[48]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C30, lValue);
            lValue = ConvertStringToDouble(aAccessFields[49]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C35, lValue);
            lValue = ConvertStringToDouble(aAccessFields[50]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C40, lValue);
            lValue = ConvertStringToDouble(aAccessFields[51]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C45, lValue);
            lValue = ConvertStringToDouble(aAccessFields[52]);
            if (lValue != 0.0)
                lFastener.PsicUcr.Add(ConcreteClass.C50, lValue);

            lFastener.PsiSus0 = ConvertStringToDouble(aAccessFields[53]);
            lFastener.TauRkCr = ConvertStringToDouble(aAccessFields[54]);
            lFastener.TauRkUcr = ConvertStringToDouble(aAccessFields[55]);
            lFastener.NRksp0 = ConvertStringToDouble(aAccessFields[56]) / 1000;
            lFastener.NormalYmsp = ConvertStringToDouble(aAccessFields[57]);
            lFastener.AccidentalYmsp = ConvertStringToDouble(aAccessFields[58]);
            lFastener.Ccrsp = ConvertStringToDouble(aAccessFields[59]);
            // Set after Ccrsp is converted. A zero or unparsable column 59 makes
            // ConcreteThicknessDependence true; any other value makes it false.
            lFastener.ConcreteThicknessDependence = lFastener.Ccrsp == 0.0;
            // Columns 60 to 63 alternate: Ccrsp1, H1, Ccrsp2, H2.
            lFastener.Ccrsp1 = ConvertStringToDouble(aAccessFields[60]);
            lFastener.Ccrsp2 = ConvertStringToDouble(aAccessFields[62]);
            lFastener.H1 = ConvertStringToDouble(aAccessFields[61]);
            lFastener.H2 = ConvertStringToDouble(aAccessFields[63]);
            lFastener.K8 = ConvertStringToDouble(aAccessFields[64]);
            lFastener.Lf = ConvertStringToDouble(aAccessFields[65]);
            // The Delta columns 66 to 73 are multiplied by 1000, the reverse of the resistances,
            // so 0.4 becomes 400.
            lFastener.DeltaN0Cr = ConvertStringToDouble(aAccessFields[66]) * 1000;
            lFastener.DeltaN0Ucr = ConvertStringToDouble(aAccessFields[67]) * 1000;
            lFastener.DeltaNinfiniteCr = ConvertStringToDouble(aAccessFields[68]) * 1000;
            lFastener.DeltaNinfiniteUcr = ConvertStringToDouble(aAccessFields[69]) * 1000;
            lFastener.DeltaV0Cr = ConvertStringToDouble(aAccessFields[70]) * 1000;
            lFastener.DeltaV0Ucr = ConvertStringToDouble(aAccessFields[71]) * 1000;
            lFastener.DeltaVinfiniteCr = ConvertStringToDouble(aAccessFields[72]) * 1000;
            lFastener.DeltaVinfiniteUcr = ConvertStringToDouble(aAccessFields[73]) * 1000;
            lFastener.Alphagap = ConvertStringToDouble(aAccessFields[74]);
            lFastener.NRkseq = ConvertStringToDouble(aAccessFields[75]) / 1000;
            lFastener.NRkpeq = ConvertStringToDouble(aAccessFields[76]) / 1000;
            lFastener.TauRkeq = ConvertStringToDouble(aAccessFields[77]);
            lFastener.VRkseq = ConvertStringToDouble(aAccessFields[78]) / 1000;
            // DeltaNeq and DeltaVeq, unlike the Delta values above, are stored unscaled.
            lFastener.DeltaNeq = ConvertStringToDouble(aAccessFields[79]);
            lFastener.DeltaVeq = ConvertStringToDouble(aAccessFields[80]);
            lFastener.K15 = ConvertStringToDouble(aAccessFields[81]);

            return lFastener;
        }

        /// <summary>
        /// Generate API clamp object from access file data
        /// </summary>
        /// <param name="aAccessFields">Table of string contains data of clamp</param>
        /// <returns>
        /// Obdanix structure clamp
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Clamp CreateClamp(string[] aAccessFields)
        {
            Clamp lClamp = new Clamp();
            return lClamp;
        }

        /// <summary>
        /// Convert string to int
        /// </summary>
        /// <param name="b">Value in string</param>
        /// <returns>
        /// Integer value, 0 when the string cannot be converted
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ConvertStringToInteger(string b)
        {
            try
            {
                // Convert.ToInt32 returns 0 for null and throws for text that is not a whole
                // number within Int32 range, such as 12.5 or abc. The catch turns every such
                // exception into 0.
                return Convert.ToInt32(b);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Convert string to double
        /// </summary>
        /// <param name="aValue">Value in string</param>
        /// <returns>
        /// Double value, 0 when the string cannot be converted
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ConvertStringToDouble(string aValue)
        {
            try
            {
                return Convert.ToDouble(aValue);
            }
            catch
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Convert string to boolean
        /// </summary>
        /// <param name="aValue">Value in string</param>
        /// <returns>
        /// True when the string is empty
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ConvertStringToBoolean(string aValue)
        {
            // Only the exact empty string gives true. Null or a single space gives false, so
            // CreateSection treats such a column 28 as filled.
            return aValue == string.Empty ? true : false;
        }
        #endregion
    }
}
