/*
 * Reads a text geometry file into points keyed by id and lists of lines, arcs, splines and
 * surfaces, then answers lookups against them. LoadFromFile stores the scale factor, empties every
 * collection and passes each file line to ParseFileLine, which picks one reader by the first
 * marker string the line contains. Each reader takes an integer id through ParseId and numeric
 * values through ParseValues, and skips any line where either fails. Point coordinates are scaled
 * as they are read, so the Find methods compare against scaled positions. The Find methods resolve
 * the stored point ids through the points dictionary, so every point they reference must have been
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using Obdanix.Wrappers;

namespace Obdanix.FEA 
{
    public class FEAGeo{
        /// <summary>
        /// Keyed by the id in the file; ReadPoint uses Add, so a repeated point id throws
        /// ArgumentException and stops the load.
        /// </summary>
        public Dictionary<int,Point3D> points;
        public List<FEAGeoLine> lines;
        public List<FEAGeoArc> arcs;
        public List<FEAGeoSpline> splines;
        public List<FEAGeoSurface> surfaces;
        /// <summary>
        /// Applied only to point coordinates, never to ids or to the curve references.
        /// </summary>
        public double scalefactor;

        /// <summary>An empty geometry, filled by LoadFromFile.</summary>
        public FEAGeo()
        {
            points = new Dictionary<int, Point3D>();
            lines = new List<FEAGeoLine>();
            arcs = new List<FEAGeoArc>();
            splines = new List<FEAGeoSpline>();
            surfaces = new List<FEAGeoSurface>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Clear()
        {
            points.Clear();
            lines.Clear();
            arcs.Clear();
            splines.Clear();
            surfaces.Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadFromFile(String aFilename, double aScaleFactor = 1) {
            // Stored before any parsing because ReadPoint reads it; with a factor of 0.001, a
            // coordinate of 1500 becomes 1.5.
            scalefactor = aScaleFactor; 

            // Without this, a second load would append to the first and would throw as soon as a
            // point id repeated.
            Clear();
            string[] pLines = File.ReadAllLines(aFilename);
            int i = 0;

            while (i < pLines.Length)
            {
                ParseFileLine(pLines[i]);
                i ++;
            } 
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int FindLineId(double aStartX, double aStartY, double aStartZ, double aEndX, double aEndY, double aEndZ, double aTolerance){

            // Returns the first line whose start point lies within aTolerance (Euclidean distance)
            // of the given start and whose end point lies within aTolerance of the given end.
            // Direction matters, so a line stored end to start does not match. A line that
            // references an unloaded point id throws KeyNotFoundException. Returns -1 if nothing
            // matches.
            foreach (FEAGeoLine pLine in lines)
            {
                Vector3D pDirStart;
                Vector3D pDirEnd;
                Point3D pStartPoint = points[pLine.point1id];
                Point3D pEndPoint = points[pLine.point2id];
                pDirStart = Point3D.Subtract(pStartPoint, new Point3D(aStartX, aStartY, aStartZ));
                if (!(Math.Abs(pDirStart.Length) <= aTolerance)){
                    continue;
                }
                pDirEnd = Point3D.Subtract(pEndPoint, new Point3D(aEndX, aEndY, aEndZ));
                if (Math.Abs(pDirEnd.Length) <= aTolerance){
                    return pLine.id;
                }
            } 
            return -1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int FindArcId(double aStartX, double aStartY, double aStartZ, double aEndX, double aEndY, double aEndZ, double aTolerance){

            // Same matching as FindLineId, but over arcs; only endpoints are compared, so when two
            // arcs share both endpoints the first in load order wins.
            foreach (FEAGeoArc pArc in arcs)
            {
                Vector3D pDirStart;
                Vector3D pDirEnd;
                Point3D pStartPoint = points[pArc.point1id];
                Point3D pEndPoint = points[pArc.point2id];
                pDirStart = Point3D.Subtract(pStartPoint, new Point3D(aStartX, aStartY, aStartZ));
                if (!(Math.Abs(pDirStart.Length) <= aTolerance)){
                    continue;
                }
                pDirEnd = Point3D.Subtract(pEndPoint, new Point3D(aEndX, aEndY, aEndZ));
                if (Math.Abs(pDirEnd.Length) <= aTolerance){
                    return pArc.id;
                }
            } 
            return -1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int FindCircleId(double aCenterX, double aCenterY, double aCenterZ, double aRadius, double aTolerance){
            // Matches a spline when the distance from the given centre to the spline's stored
            // point equals aRadius within aTolerance. For example, a point at (3,4,0), a centre at
            // (0,0,0) and a radius of 5 give a length of 5 and a difference of 0, which matches.
            foreach (FEAGeoSpline pCircle in splines)
            {
                Vector3D pDirStart;
                pDirStart = Point3D.Subtract(points[pCircle.pointid], new Point3D(aCenterX, aCenterY, aCenterZ));
                if (Math.Abs(pDirStart.Length - aRadius) <= aTolerance){
                    return pCircle.id;
                }
            } 
            return -1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int FindSurfaceMaxId(){
            // -999 is returned when there are no surfaces, which differs from the -1 the Find
            // methods return; ids at or below -999 can never become the maximum.
            int pMaxId = -999;
            foreach (FEAGeoSurface pSurface in surfaces)
            {
                if (pSurface.id <= pMaxId){
                    continue;
                }
                pMaxId = pSurface.id;
            } 
            return pMaxId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int FindCurveMaxId(){
            // One running maximum covers lines, arcs and splines together. For example, line ids 1
            // and 4, arc id 7 and spline id 2 give 7.
            int pMaxId = -999;
            foreach (FEAGeoLine pLine in lines)
            {
                if (pLine.id <= pMaxId){
                    continue;
                }
                pMaxId = pLine.id;
            } 
            foreach (FEAGeoArc pArc in arcs)
            {
                if (pArc.id <= pMaxId){
                    continue;
                }
                pMaxId = pArc.id;
            } 
            foreach (FEAGeoSpline pCircle in splines)
            {
                if (pCircle.id <= pMaxId){
                    continue;
                }
                pMaxId = pCircle.id;
            } 
            return pMaxId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ParseFileLine(String aLine)
        {
            // The markers are tested in this order and only the first one found is used. A line
            // containing none of them is ignored.
            if (aLine.Contains(StrategyVisitorWrapper.HiddenString(60)))
            {
                ReadPoint(aLine);
            }
            else if (aLine.Contains(StrategyVisitorWrapper.HiddenString(64)))
            { 
                ReadLine(aLine);
            }
            else if (aLine.Contains(StrategyVisitorWrapper.HiddenString(68)))
            {
                ReadArc(aLine);
            }
            else if (aLine.Contains(StrategyVisitorWrapper.HiddenString(72)))
            { 
                ReadSpline(aLine);
            }
            else if (aLine.Contains(StrategyVisitorWrapper.HiddenString(76)))
            {
                ReadSurface(aLine);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadPoint(String aLine)
        {
            int pId;
            pId = ParseId(aLine);
            if (pId == -1){
                return;
            }
            var pCoords = ParseValues(aLine);
            // Only a point with exactly three values is kept; any other count drops the point
            // without error.
            if (pCoords.Count != 3)
            {
                return;
            }
            points.Add(pId, new Point3D(pCoords[0] * scalefactor, pCoords[1] * scalefactor, pCoords[2] * scalefactor));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadLine(String aLine)
        {
            int pId;

            pId = ParseId(aLine);
            if (pId == -1) {
                return;
            }
            var pCoords = ParseValues(aLine);
            if (pCoords.Count != 2) { return; }
            // The casts truncate, so 2.9 becomes point id 2. The point ids are not checked here; a
            // missing one only fails later in the Find methods.
            lines.Add(new FEAGeoLine(pId, (int)pCoords[0], (int)pCoords[1]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadArc(String aLine)
        {
            int pId;
            pId = ParseId(aLine); 
            if (pId == -1) { return; }
            List<double> pCoords;
            pCoords = ParseValues(aLine);
            if (pCoords.Count != 2) { return; }
            arcs.Add(new FEAGeoArc(pId, (int)pCoords[0], (int)pCoords[1]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadSpline(String aLine)
        {
            int pId;
            pId = ParseId(aLine);
            if (pId == -1) { return; }
            List<double> pCoords;
            pCoords = ParseValues(aLine);
            // At least two values are required, but only the first is kept as the spline's point
            // id.
            if (pCoords.Count <= 1) { return; }
            splines.Add(new FEAGeoSpline(pId, (int)pCoords[0]));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadSurface(String aLine)
        {
            int pId;
            pId = ParseId(aLine);
            if (pId == -1) { return; }
            // A surface keeps only its id; the rest of the line is not read.
            surfaces.Add(new FEAGeoSurface(pId));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Int32 ParseId(String aLine)
        {
            int pId;
            Regex pPat ;
            // The pattern is built on every call. If it does not match, Groups[1].Value is empty,
            // TryParse fails and -1 is returned, so an id of -1 in the file cannot be told apart
            // from a failed parse.
            pPat = new Regex(StrategyVisitorWrapper.HiddenString(80)); 
            if (int.TryParse(pPat.Match(aLine).Groups[1].Value, out pId)){
                return pId;
            }else{
                return -1;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<double> ParseValues(String aLine)
        {
            List<double> pCoords = new List<double>();
            double pValue;
            Regex pPat = new Regex(StrategyVisitorWrapper.HiddenString(84));
            // Capture group 1 is split on commas, and any piece that does not parse is dropped,
            // which lets the readers' count checks reject malformed lines. When the pattern does
            // not match, the single empty piece fails to parse and the list comes back empty.
            // Because the text is split on commas first, AllowThousands never sees a group
            // separator, and NumberStyles.Float still accepts surrounding spaces and exponents.
            foreach (string pValueString in pPat.Match(aLine).Groups[1].Value.Split(','))
            {
                if (double.TryParse(pValueString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out pValue)) { pCoords.Add(pValue); }
            }
            return pCoords;
        }
    }
}
