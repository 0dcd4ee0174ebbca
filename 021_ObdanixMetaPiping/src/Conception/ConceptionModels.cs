/*
 * Defines small records that pair a WPF SolidColorBrush with one piping attribute each, such as a
 * code and edition, a soil label, a room temperature, a design condition with temperature and
 * pressure, a section key or an end-condition key, plus a struct of transient drawing values.
 * SectionProperty and EndConditionProperty add static linear-search helpers that find a record in
 * a list by matching every key field exactly. The types share no state and need no call order.
 */
using System.Collections.Generic;
using Obdanix.MetaPiping.Core;
using System.Windows.Media;
using devDept.Geometry;

namespace Obdanix.MetaPiping.Conception
{
    public class PipingCodeProperty
    {
        #region Properties

        public SolidColorBrush Brush
        {
            get;
            set;
        }

        public string Code
        {
            get;
            set;
        }

        public string Edition
        {
            get;
            set;
        }

        /// <summary>
        /// Default is a plain flag; nothing here keeps it set on only one item of a list.
        /// </summary>
        public bool Default
        {
            get;
            set;
        }

        #endregion
    }

    public class SoilBasedProperty
    {
        #region Properties

        public SolidColorBrush Brush
        {
            get;
            set;
        }

        public string Label
        {
            get;
            set;
        }
        #endregion
    }

    public class RoomTemperatureProperty
    {
        #region Properties

        public SolidColorBrush Brush
        {
            get;
            set;
        }

        public double RoomTemperature
        {
            get;
            set;
        }
        #endregion
    }

    public class DesignConditionProperty
    {
        #region Properties

        public OperatingCondition DesignCondition
        {
            get;
            set;
        }

        public SolidColorBrush Brush
        {
            get;
            set;
        }

        public double Temperature
        {
            get;
            set;
        }

        public double Pressure
        {
            get;
            set;
        }
        #endregion
    }

    public class StressOnOffProperty
    {
        #region Properties

        public SolidColorBrush Brush
        {
            get;
            set;
        }

        public string Off
        {
            get;
            set;
        }
        #endregion
    }

    public class SectionProperty
    {
        #region Properties

        public SolidColorBrush Brush
        {
            get;
            set;
        }

        public string Specification
        {
            get;
            set;
        }

        public string Section
        {
            get;
            set;
        }

        public string Material
        {
            get;
            set;
        }

        #endregion Properties

        #region Static methods

        /// <summary>
        /// Scans in list order and stops at the first record whose three strings all match; an
        /// empty list gives false. String == compares by value and case-sensitively, so a null
        /// argument matches only a null field.
        /// </summary>
        public static bool Exists(List<SectionProperty> aList, string aSpecification, string aSection, string aMaterial)
        {
            foreach (SectionProperty item in aList)
            {
                if (item.Specification == aSpecification && item.Section == aSection && item.Material == aMaterial)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gives the position of the first match, so later duplicates are never reported; with no
        /// match it gives -1. For example, with matches at positions 1 and 3 the result is 1.
        /// </summary>
        public static int IndexOf(List<SectionProperty> aList, string aSpecification, string aSection, string aMaterial)
        {
            for (int i = 0; i < aList.Count; i++)
            {
                SectionProperty property = aList[i];
                if (property.Specification == aSpecification && property.Section == aSection && property.Material == aMaterial)
                    return i;
            }

            return -1;
        }
        #endregion Static methods
    }

    public class EndConditionProperty
    {
        #region Properties

        public SolidColorBrush Brush
        {
            get;
            set;
        }

        public string JointType
        {
            get;
            set;
        }

        public double Mismatch
        {
            get;
            set;
        }

        public double Fillet
        {
            get;
            set;
        }

        public double TMax
        {
            get;
            set;
        }

        #endregion Properties

        #region Static methods

        /// <summary>
        /// The doubles are compared with exact ==, so values that differ only by rounding do not
        /// match, and a NaN argument never matches anything, making the result false.
        /// </summary>
        public static bool Exists(List<EndConditionProperty> aList, string aJointType, double aMismatch, double aFillet, double aTMax)
        {
            foreach (EndConditionProperty item in aList)
            {
                if (item.JointType == aJointType && item.Mismatch == aMismatch && item.Fillet == aFillet && item.TMax == aTMax)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same key test as Exists, but returns the first matching position, or -1 when nothing
        /// matches or the list is empty.
        /// </summary>
        public static int IndexOf(List<EndConditionProperty> aList, string aJointType, double aMismatch, double aFillet, double aTMax)
        {
            for (int i = 0; i < aList.Count; i++)
            {
                EndConditionProperty property = aList[i];
                if (property.JointType == aJointType && property.Mismatch == aMismatch && property.Fillet == aFillet && property.TMax == aTMax)
                    return i;
            }

            return -1;
        }
        #endregion Static methods
    }

    /// <summary>
    /// Holds the values of the pipe being drawn. Being a struct, it is copied on assignment, so
    /// calling Initialize on a copy resets only that copy.
    /// </summary>
    public struct CurrentPipingDrawValues
    {
        public Vector3D PipeDirection;
        public double FlangeDiameter, FlangeThickness;
        public PipeGroupModel SelectedPipe;

        public double DistanceFromStart { get; set; }

        public int TeeType { get; set; }

        /// <summary>
        /// Clears the distance, direction, selected pipe and flange sizes to zero or null. TeeType
        /// is not assigned here and keeps its previous value.
        /// </summary>
        public void Initialize()
        {
            DistanceFromStart = 0;
            PipeDirection = null;
            SelectedPipe = null;
            FlangeDiameter = 0;
            FlangeThickness = 0;
        }
    }
}
