/*
 * Holds one spectrum curve as a list of WPF points tagged with a CurveType, and derives a display
 * name from that type. The name comes from AnnotationInterpreter.HiddenString with a fixed key for
 * each type, so Name is recomputed on every read and follows any later change to Type.
 */
using System;
using System.Collections.Generic;
using Obdanix.Wrappers;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Contains one spectrum curve
    /// </summary>
    public class SpectrumCurve
    {
        public SpectrumCurve(CurveType type)
        {
            Type = type;
            // Points starts empty rather than null, so callers can add points straight away; the
            // public setter can still replace it with null.
            Points = new List<Point>();
        }

        /// <summary>
        /// Axis of this curve
        /// </summary>
        public CurveType Type { get; set; }
        /// <summary>
        /// Values of this curve
        /// </summary>
        public List<Point> Points { get; set; }
        /// <summary>
        /// Name of this curve
        /// </summary>
        public string Name
        {
            get
            {
                // Stays empty when Type matches none of the seven cases below, so an unlisted
                // value gives an empty name, not an exception.
                string lName = "";
                switch (Type)
                {
                    case CurveType.X:
                        lName = AnnotationInterpreter.HiddenString(912);
                        break;
                    case CurveType.Y:
                        lName = AnnotationInterpreter.HiddenString(916);
                        break;
                    case CurveType.Z:
                        lName = AnnotationInterpreter.HiddenString(996);
                        break;
                    case CurveType.XY:
                        lName = AnnotationInterpreter.HiddenString(2928);
                        break;
                    case CurveType.XZ:
                        lName = AnnotationInterpreter.HiddenString(2932);
                        break;
                    case CurveType.YZ:
                        lName = AnnotationInterpreter.HiddenString(6940);
                        break;
                    case CurveType.XYZ:
                        lName = AnnotationInterpreter.HiddenString(6936);
                        break;
                }
                return lName;
            }
        }
    }
}
