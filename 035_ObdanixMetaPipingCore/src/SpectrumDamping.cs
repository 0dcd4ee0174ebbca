/*
 * Holds one damping level's value, label and list of spectrum curves, and reshapes that list so
 * that its count and directions match a chosen spectrum type. The typed constructor starts from an
 * empty list and lets SetSpectrumType add the curves. A later call on a filled list keeps the
 * curve objects it already has and overwrites their Type in order. It then appends any curves
 * still needed and removes surplus ones from the end. CurveTypeToString gives a display string for
 * each curve direction, fetched by numeric key. Both methods work on the shared Curves list, which
 * must be non-null before SetSpectrumType reads its Count.
 */
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class SpectrumDamping
    {
        // Kept for the JSON library reader, which fills Curves itself.
        public SpectrumDamping()
        {
        }

        /// <summary>
        /// The list is created first because SetSpectrumType reads Curves.Count. From an empty
        /// list, every type takes its count-0 branch: X_YZ, for example, ends with two curves, X
        /// and YZ.
        /// </summary>
        public SpectrumDamping(SpectrumType aType)
        {
            m_Curves = new List<SpectrumCurve>();
            SetSpectrumType(aType);
        }

        /// <summary>
        ///     Damping Value
        /// </summary>
        private double m_Value;

        public double Value
        {
            set { m_Value = value; }
            get { return m_Value; }
        }

        /// <summary>
        ///     Label for Damping Value
        /// </summary>
        private string m_Label;

        public string Label
        {
            set
            {
                m_Label = value;
            }
            get
            {
                return m_Label;
            }
        }

        /// <summary>
        ///     Spectrum Curve for Damping
        /// </summary>
        private List<SpectrumCurve> m_Curves;

        /// <summary>
        /// The setter replaces the list reference itself, so a list assigned here is the one
        /// SetSpectrumType later edits in place.
        /// </summary>
        public List<SpectrumCurve> Curves
        {
            set { m_Curves = value; }
            get { return m_Curves; }

        }

        /// <summary>
        /// Each of the seven directions returns the string that AnnotationInterpreter.HiddenString
        /// gives for its own key. Any other value falls through to an empty string.
        /// </summary>
        public string CurveTypeToString(CurveType aType)
        {
            switch (aType)
            {
                case CurveType.X:
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(912);
                case CurveType.Y:
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(916);
                case CurveType.Z:
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(996);
                case CurveType.XY:
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2928);
                case CurveType.XZ:
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2932);
                case CurveType.YZ:
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(6940);
                case CurveType.XYZ:
                    return Obdanix.Wrappers.AnnotationInterpreter.HiddenString(6936);

            }
            return "";
        }

        /// <summary>
        /// Branches on the current curve count. Existing curves keep their other data and only have
        /// Type overwritten; missing curves are added with their direction, and extra curves are
        /// removed. Counts above those handled for a type hit the default branch and leave the list
        /// unchanged.
        /// </summary>
        public void SetSpectrumType(SpectrumType aType)
        {
            // When PrepareIssuer(1844) returns true, the method exits before touching Curves, so
            // the list keeps its earlier count and directions.
            if (Obdanix.Wrappers.AnnotationInterpreter.PrepareIssuer(1844))
                return;
            switch (aType)
            {
                // Needs three separate curves: X, Y and Z. With one curve, that curve becomes X,
                // and Y and Z are appended. With three or more curves, nothing is retyped.
                case SpectrumType.X_Y_Z:
                    {
                        //Not necessary to check for Z component. It will not be there, except as part of XYZ.
                        int n = Curves.Count;
                        switch (n)
                        {
                            case 0:
                                Curves.Add(new SpectrumCurve(CurveType.X));
                                Curves.Add(new SpectrumCurve(CurveType.Y));
                                Curves.Add(new SpectrumCurve(CurveType.Z));
                                break;
                            case 1:
                                Curves[0].Type = CurveType.X;
                                Curves.Add(new SpectrumCurve(CurveType.Y));
                                Curves.Add(new SpectrumCurve(CurveType.Z));
                                break;

                            case 2://We know it has to be an XY assuming all data is correct
                                Curves[0].Type = CurveType.X;
                                Curves[1].Type = CurveType.Y;
                                Curves.Add(new SpectrumCurve(CurveType.Z));
                                break;

                            default:
                                break;
                        }
                    }
                    break;
                // Needs a single combined curve. With three curves, RemoveAt(1) runs twice: the
                // first call shifts the old third curve to index 1, so the second call removes it
                // and leaves only the retyped first curve.
                case SpectrumType.XYZ:
                    {
                        int n = Curves.Count;
                        switch (n)
                        {
                            case 0:
                                //Add it as an XYZ spectrum
                                Curves.Add(new SpectrumCurve(CurveType.XYZ));
                                break;
                            case 1:
                                Curves[0].Type = CurveType.XYZ;
                                break;
                            case 2:
                                Curves[0].Type = CurveType.XYZ;
                                Curves.RemoveAt(1);
                                break;
                            case 3:
                                Curves[0].Type = CurveType.XYZ;
                                Curves.RemoveAt(1);
                                Curves.RemoveAt(1);
                                break;
                            default:
                                break;


                        }
                    }

                    break;
                // Needs two curves, X then YZ. With three curves, the third is dropped after the
                // first two are retyped.
                case SpectrumType.X_YZ:
                    {
                        int n = Curves.Count;
                        switch (n)
                        {
                            case 0:
                                Curves.Add(new SpectrumCurve(CurveType.X));
                                Curves.Add(new SpectrumCurve(CurveType.YZ));
                                break;
                            case 1:
                                Curves[0].Type = CurveType.X;
                                Curves.Add(new SpectrumCurve(CurveType.YZ));
                                break;
                            case 2:
                                Curves[0].Type = CurveType.X;
                                Curves[1].Type = CurveType.YZ;
                                break;
                            case 3:
                                Curves[0].Type = CurveType.X;
                                Curves[1].Type = CurveType.YZ;
                                Curves.RemoveAt(2);
                                break;
                            default:
                                break;
                        }
                    }

                    break;
                // Same shape as X_YZ, with a Y curve followed by an XZ curve.
                case SpectrumType.Y_XZ:
                    {
                        //Not necessary to check for Z component. It will not be there, except as part of XYZ.
                        int n = Curves.Count;
                        switch (n)
                        {
                            case 0:
                                Curves.Add(new SpectrumCurve(CurveType.Y));
                                Curves.Add(new SpectrumCurve(CurveType.XZ));
                                break;
                            case 1:
                                Curves[0].Type = CurveType.Y;
                                Curves.Add(new SpectrumCurve(CurveType.XZ));
                                break;
                            case 2:
                                Curves[0].Type = CurveType.Y;
                                Curves[1].Type = CurveType.XZ;
                                break;
                            case 3:
                                Curves[0].Type = CurveType.Y;
                                Curves[1].Type = CurveType.XZ;
                                Curves.RemoveAt(2);
                                break;
                            default:
                                break;
                        }
                    }

                    break;
                // Same shape again, with a Z curve followed by an XY curve. With one curve, it
                // becomes Z and an XY curve is appended.
                case SpectrumType.Z_XY:
                    {
                        //Not necessary to check for Z component. It will not be there, except as part of XYZ.
                        int n = Curves.Count;
                        switch (n)
                        {
                            case 0:
                                Curves.Add(new SpectrumCurve(CurveType.Z));
                                Curves.Add(new SpectrumCurve(CurveType.XY));
                                break;
                            case 1:
                                Curves[0].Type = CurveType.Z;
                                Curves.Add(new SpectrumCurve(CurveType.XY));
                                break;
                            case 2:
                                Curves[0].Type = CurveType.Z;
                                Curves[1].Type = CurveType.XY;
                                break;
                            case 3:
                                Curves[0].Type = CurveType.Z;
                                Curves[1].Type = CurveType.XY;
                                Curves.RemoveAt(2);
                                break;
                            default:
                                break;
                        }
                    }

                    break;
                // An unlisted spectrum type leaves Curves exactly as it was.
                default:
                    break;
            }
        }
    }
}
