/*
 * Exports the anchor-plate model in two passes and supplies its drawing extras and analysis
 * context. On the first pass WriteGeoFile builds the model, then WriteIgesGeoFile writes an IGES
 * file and a short script that reads it and saves geoFilename. On the second pass WriteGeoFile
 * reads geoFilename back to get the highest surface id, rebuilds, exports IGES again and writes a
 * longer script with one line per non-empty group, the mesh size and two save lines. Both passes
 * derive their file names from aFilename with Path.ChangeExtension and the same lookup strings, so
 * both must be given the same aFilename.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Line = devDept.Eyeshot.Entities.Line;
using devDept.Eyeshot.Translators;
using devDept.Serialization;
using System.Windows.Forms;
using Obdanix.Wrappers;

namespace Obdanix.FEA

{
    public partial class FEAAnchorPlateConfiguration : FEABaseConfiguration
    {

        public int ComputeNumberOfPlateClosedSurfaces(Beam aBeam)
        {
            if (aBeam.Section.Type == BeamSectionType.Rect)
            {
                return 1;
            }
            else if (aBeam.Section.Type == BeamSectionType.Round)
            {
                return 1;
            }
            else if (aBeam.Section.Type == BeamSectionType.I)
            {
                if (m_AnchorPlate.Stiffener.Configuration == StiffenerConfiguration.With2StiffenersWithFillingSheets)
                {
                    return 2;
                }
                if (m_AnchorPlate.Stiffener.Configuration == StiffenerConfiguration.With3StiffenersWithFillingSheets)
                {
                    return 2;
                }
            }
            else if (aBeam.Section.Type == BeamSectionType.Channel)
            {
                if (m_AnchorPlate.Stiffener.Configuration == StiffenerConfiguration.With2StiffenersWithFillingSheets)
                {
                    return 1;
                }
                if (m_AnchorPlate.Stiffener.Configuration == StiffenerConfiguration.With3StiffenersWithFillingSheets)
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// First-pass export. It removes stale output files so none survive from an earlier run,
        /// writes the model to IGES, and then writes a script that reads that IGES file and saves
        /// to geoFilename. WriteGeoFile's second pass later reads geoFilename back.
        /// </summary>
        private void WriteIgesGeoFile(string aFilename)
        {

            string igesFilename = null;
            string geoFilename = null;

            // WriteGeoFile derives its igesFilename and previousGeoFilename from aFilename with
            // these same lookups, 1136 and 1140, which is how the two passes find each other's
            // files.
            igesFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1136));
            geoFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1140));

            if (File.Exists(igesFilename))
            {
                File.Delete(igesFilename);
            }
            if (File.Exists(geoFilename))
            {
                File.Delete(geoFilename);
            }

            // Exports owner.design with geometry and tessellation, compressed. DoWork is called
            // here, before the script that names igesFilename is written.
            new WriteIGES(new WriteFileParams(owner.design, contentType.GeometryAndTessellation, serializationType.Compressed,
                                              false, true, false), igesFilename).DoWork();

            StreamWriter sw = new StreamWriter(aFilename, false);
            sw.WriteLine(StrategyVisitorWrapper.HiddenString(1144));
            sw.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1148), igesFilename));
            sw.WriteLine(StrategyVisitorWrapper.HiddenString(1152));
            sw.WriteLine(StrategyVisitorWrapper.HiddenString(1156));
            sw.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), geoFilename));
            sw.Close();
        }

        public override void FillDimensions(EntityList aEntityList)
        {
            double lDimensionOffset2_5, lDimensionOffset;

            // lDimensionOffset = 0.1 is how far each dimension line sits outside the plate edge.
            // lDimensionOffset2_5 = 0.02 is passed as each LinearDim's last argument.
            lDimensionOffset = 100 / 1000.0;
            lDimensionOffset2_5 = 2 / 100.0;

            LinearDim BaseLengthDouble = new LinearDim(Plane.XY,
                                         new Point3D(-m_AnchorPlate.bp / 2, -m_AnchorPlate.hp / 2, 0),
                                         new Point3D( m_AnchorPlate.bp / 2, -m_AnchorPlate.hp / 2, 0),
                                         new Point3D(0, -m_AnchorPlate.hp / 2 - lDimensionOffset, 0),
                                         lDimensionOffset2_5);
            aEntityList.Add(BaseLengthDouble);

            // Measures the height hp along the left edge x = -bp/2. The plane's X axis is -Y and
            // its Y axis is X, so this dimension is laid out along Y. Its line sits 0.1 further
            // left, at x = -0.3 for bp = 0.4.
            LinearDim BaseLengthLeft = new LinearDim(
                                       new Plane(Point3D.Origin, -1 * Vector3D.AxisY,
                                       Vector3D.AxisX),
                                       new Point3D(-m_AnchorPlate.bp / 2, -m_AnchorPlate.hp / 2, 0),
                                       new Point3D(-m_AnchorPlate.bp / 2, m_AnchorPlate.hp / 2, 0),
                                       new Point3D(-m_AnchorPlate.bp / 2 - lDimensionOffset, 0, 0),
                                       lDimensionOffset2_5);
            aEntityList.Add(BaseLengthLeft);
        }

        public override void FillExtraVisualObjects(EntityList aEntityList)
        {
            Point3D P1, P2;
            Line lLine2;

            // A segment 0.001 long along Z at x = -bp/2 - 0.1, y = 0, which is the x of the left
            // dimension line. For bp = 0.4 it runs from (-0.3, 0, 0) to (-0.3, 0, 0.001).
            P1 = new Point3D((-m_AnchorPlate.bp) / 2 - 0.1, 0, 0);
            P2 = new Point3D(P1.X, P1.Y, P1.Z + 0.001);
            lLine2 = new Line(P1, P2);
            aEntityList.Add(lLine2);
        }

        public override bool WriteGeoFile(string aFilename, bool aFirstPass)
        {
            string igesFilename;
            string allFilename;
            string metadataFilename;
            string previousGeoFilename;
            double aMeshSize;
            StreamWriter swGeo;
            int surfacesNumber, curvesNumber;
            string strGroupItems;
            List<int> curveAux;

            // On the first pass a failed Build returns false before any file is touched. Otherwise
            // only the IGES file and the short script are written, and the rest of this method is
            // skipped.
            if (aFirstPass)
            {
                if (!Build(aFirstPass))
                {
                    return false;
                }

                WriteIgesGeoFile(aFilename);
                return true;
            }

            // A failed parse leaves aMeshSize at 0, so non-numeric text, zero and negative sizes
            // all show the translated message. It then returns false before any file is read or
            // deleted.
            double.TryParse(m_MeshDefinitionPage.SizeTextbox.Text, out aMeshSize);
            if (aMeshSize <= 0)
            {
                MessageBox.Show(owner.application.GetTranslated(StrategyVisitorWrapper.HiddenString(1164)));
                return false;
            }

            // Same file name WriteIgesGeoFile gave geoFilename in the first pass. It is read with a
            // 0.001 scale factor.
            previousGeoFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1140));
            m_Geo = new FEAGeo();
            m_Geo.LoadFromFile(previousGeoFilename, 0.001);
            // surfacesNumber is the highest surface id in the read-back file. It drives the
            // replacement item list for one group below.
            surfacesNumber = m_Geo.FindSurfaceMaxId();
            m_Geo.FindCurveMaxId();
            // The read-back file is deleted once loaded, so each further second pass needs
            // geoFilename to be produced again from a new first-pass script.
            if (File.Exists(previousGeoFilename))
            {
                File.Delete(previousGeoFilename);
            }

            // Rebuilds with aFirstPass false after m_Geo has been loaded and before the IGES
            // export, so the export writes this build.
            Build(aFirstPass);

            // igesFilename repeats the first pass's name, so that IGES file is replaced.
            // allFilename and metadataFilename are the two files the new script saves to, and
            // aFilename is the script itself.
            igesFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1136));
            allFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(1168));
            metadataFilename = Path.ChangeExtension(aFilename, StrategyVisitorWrapper.HiddenString(888));

            // All four are cleared first so any of them present afterwards comes from this run.
            if (File.Exists(igesFilename))
            {
                File.Delete(igesFilename);
            }
            if (File.Exists(allFilename))
            {
                File.Delete(allFilename);
            }
            if (File.Exists(metadataFilename))
            {
                File.Delete(metadataFilename);
            }
            if (File.Exists(aFilename))
            {
                File.Delete(aFilename);
            }

            new WriteIGES(new WriteFileParams(owner.design, contentType.GeometryAndTessellation, serializationType.Compressed,
                                              false, true, false), igesFilename).DoWork();

            swGeo = new StreamWriter(aFilename, false);
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1172));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1176));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1180));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1184));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1188));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1192));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1196));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1200));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1204));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1208));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1212));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1216));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1220));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1224));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1228));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1232));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1236));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1240));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1144));
            swGeo.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1148), igesFilename));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1244));

            // Groups are written in list order. A group with no elements writes no line at all.
            foreach (FEAGroup curFEA in groups)
            {
                if (curFEA.elements.Count == 0)
                {
                    continue;
                }

                // Elements are joined with the separator string 1248, the same one used for the
                // replacement list below.
                strGroupItems = string.Join(StrategyVisitorWrapper.HiddenString(1248), curFEA.elements);

                // For this one group, when the read-back file has more surfaces than
                // m_LastGroupId, the built element list is replaced by the ids m_LastGroupId+1
                // through surfacesNumber. For example, m_LastGroupId = 3 and surfacesNumber = 6
                // gives 4, 5, 6.
                if ((curFEA.name == StrategyVisitorWrapper.HiddenString(1124)) && (surfacesNumber > m_LastGroupId))
                {
                    curveAux = new List<int>();
                    curvesNumber = m_LastGroupId;
                    while (curvesNumber < surfacesNumber)
                    {
                        curveAux.Add(curvesNumber + 1);
                        curvesNumber++;
                    }
                    strGroupItems = string.Join(StrategyVisitorWrapper.HiddenString(1248), curveAux);
                }

                // Each line places the group's type, name and joined items between four fixed
                // fragments.
                swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1252) + curFEA.type + StrategyVisitorWrapper.HiddenString(1256) + curFEA.name + StrategyVisitorWrapper.HiddenString(1260) + strGroupItems + StrategyVisitorWrapper.HiddenString(1264));
            }

            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1152));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1268));
            // InvariantCulture keeps a dot as the decimal separator, so 0.05 is written as 0.05
            // even where the current culture, which the parse above used, writes a comma.
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1272) + aMeshSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + StrategyVisitorWrapper.HiddenString(1276));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1280));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1284));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1292));
            // The template used for geoFilename in the first pass is used twice here, first with
            // allFilename and then with metadataFilename. Each use is preceded by the 1288 line.
            swGeo.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), allFilename));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1288));
            swGeo.WriteLine(StrategyVisitorWrapper.HiddenString(1296));
            swGeo.WriteLine(string.Format(StrategyVisitorWrapper.HiddenString(1160), metadataFilename));
            swGeo.Close();

            return true;
        }

        /// <summary>
        /// m_Model is fetched first because the anchor code and the load case are both read from
        /// it. The cast throws if the model's CalculationCode is not a StructureCode. The load case
        /// is found by aModeOrLoadCaseValue, which is also kept in m_ModeOrLoadCaseValue.
        /// </summary>
        public override void SetSolutionAndLoadCase(IMechanicalSolution aSolution, int aModeOrLoadCaseValue)
        {
            m_Solution = aSolution;
            m_ModeOrLoadCaseValue = aModeOrLoadCaseValue;
            m_Model = aSolution.GetAnalysisModel();
            m_AnchorCode = ((StructureCode)m_Model.CalculationCode).AnchorCode;
            m_LoadCase = m_Model.FindLoadCase(m_ModeOrLoadCaseValue);
        }
    }
}
