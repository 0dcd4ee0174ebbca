/*
 * Static helpers over a model of nodes and elements: they map beam-section dimension labels by
 * section type, build new section and material names, find nodes and elements by coordinates
 * within a tolerance, and test how the elements meeting at a node are laid out. The pipe, beam and
 * element checks take the node that FindOppositeNodeForDirection returns for each of two attached
 * elements. They pass those two nodes and the shared one to NodesColinear, which calls
 * AngleInRadianBetweenConsecutiveNodes, with a fixed tolerance of one degree converted to radians.
 * The bend check compares radii and the centres from CalculateBendCenter.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Obdanix.Helper;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core; 
public static partial class ModelHelper
{
    #region Public methods
    /// <summary>
    /// Returns the label to use for a dimension on a given section type. It returns an empty string
    /// when the dimension does not apply, a replacement label where one applies (for example
    /// Thickness becomes PlateThickness on angles and round sections, Radius becomes Diameter on
    /// round), and otherwise the input unchanged. Section types and labels not listed here fall
    /// through to the input.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string GetDimension( BeamSection aBeamSection, string aDimension ) {
        string tret = aDimension;
        switch ( aBeamSection.Type ) {
            case BeamSectionType.Channel:
                switch ( aDimension ) {
                    case Annotation.FlangeWidth:
                        // Channels drop FlangeWidth; their FlangeThickness maps to itself, so it
                        // is kept.
                        tret = "";
                        break;
                    case Annotation.FlangeThickness:
                        tret = Annotation.FlangeThickness;
                        break;
                }
                break;
            case BeamSectionType.Tee:
                switch ( aDimension ) {
                    case Annotation.FlangeWidth:
                        tret = Annotation.FlangeWidth;
                        break;
                    case Annotation.FlangeThickness:
                        tret = "";
                        break;
                }
                break;
            case BeamSectionType.EqualAngle:
                switch ( aDimension ) {
                    case Annotation.PlateDepth: tret = ""; break;
                    case Annotation.Depth: tret = ""; break;
                    case Annotation.Thickness: tret = Annotation.PlateThickness; break;
                    case Annotation.FlangeWidth: tret = ""; break;
                    case Annotation.FlangeThickness: tret = Annotation.FlangeThickness; break;
                }
                break;
            case BeamSectionType.UnequalAngle:
                switch ( aDimension ) {
                    case Annotation.Depth: tret = ""; break;
                    case Annotation.Thickness: tret = Annotation.PlateThickness; break;
                    case Annotation.FlangeWidth: tret = Annotation.FlangeWidth; break;
                    case Annotation.FlangeThickness: tret = Annotation.FlangeThickness; break;
                }
                break;
            case BeamSectionType.Round:
                switch ( aDimension ) {
                    case Annotation.Radius: tret = Annotation.Diameter; break;
                    case Annotation.PlateDepth: tret = ""; break;
                    case Annotation.Depth: tret = ""; break;
                    case Annotation.Thickness: tret = Annotation.PlateThickness; break;
                }
                break;
            // Plates drop Depth and Thickness; every other label passes through.
            case BeamSectionType.Plate:
                switch ( aDimension ) {
                    case Annotation.Depth:
                    case Annotation.Thickness:
                        tret = "";
                        break;
                }
                break;
        }
        return tret;
    }

    /// <summary>
    /// The name is the section count plus one, so a model with 3 sections gets "4"; a null model
    /// gives "0".
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string CreateNewSectionName( Model model ) {
        if ( model != null )
            return ( model.Sections.Count + 1 ) + "";
        return "0";
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static string CreateNewMaterialName( Model model ) {
        // Starting at 99 makes the result at least "100". Names that are not integers are ignored,
        // so names "A", "105" and "12" give "106".
        int max = 99;
        foreach ( Material material in model.Materials ) {
            if ( int.TryParse( material.Name, out int i ) )
                if ( i > max )
                    max = i;
        }

        return max + 1 + "";
    }

    /// <summary>
    /// Scans nodes in list order and returns the first one whose X, Y and Z each lie within
    /// tolerance, or null if none does. Each axis is tested on its own, so the match region is a
    /// box. With tolerance 0.5, a node at (1,2,3) matches (1.4,2.4,3.4) even though the
    /// straight-line distance is about 0.69.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Node FindNode( Model conceptionModel, double aX, double aY, double aZ, double tolerance ) {
        Node tRet = null;
        int i = 0;
        while ( i < conceptionModel.Nodes.Count ) {
            tRet = conceptionModel.Nodes[i];
            Point3D coor = tRet.Coor;
            if ( Math.Abs( coor.X - aX ) <= tolerance ) {
                coor = tRet.Coor;
                if ( Math.Abs( coor.Y - aY ) <= tolerance ) {
                    coor = tRet.Coor;
                    if ( Math.Abs( coor.Z - aZ ) <= tolerance )
                        return tRet;
                }
            }
            i++;
        }

        return null;

    }

    /// <summary>
    /// Returns pi minus the angle between the two segment directions, which is the angle at node2
    /// between its two neighbours. Nodes in a straight line give pi and a path that doubles back
    /// gives 0. For example, (0,0,0), (1,0,0), (1,1,0) gives unit vectors (1,0,0) and (0,1,0), a
    /// dot product of 0, and a result of pi/2.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static double AngleInRadianBetweenConsecutiveNodes( Node node1, Node node2, Node node3, double tolerance ) {
        Vector3D vector = new Vector3D( node2.Coor.X - node1.Coor.X, node2.Coor.Y - node1.Coor.Y, node2.Coor.Z - node1.Coor.Z );
        vector.Normalize();
        Vector3D vector2 = new Vector3D( node3.Coor.X - node2.Coor.X, node3.Coor.Y - node2.Coor.Y, node3.Coor.Z - node2.Coor.Z );
        vector2.Normalize();
        double num = ( vector.X * vector2.X ) + ( vector.Y * vector2.Y ) + ( vector.Z * vector2.Z );

        // Rounding after normalizing can push the dot product just beyond 1 or -1, where
        // Math.Acos returns NaN; the clamp keeps in-line segments at angle 0 and doubled-back
        // segments at pi.
        num = Math.Max( -1d, Math.Min( 1d, num ) );

        double angle = Math.Acos( num );
        return Math.PI - angle;
    }

    /// <summary>
    /// Tolerance is in radians. The test is true for a straight run (angle near pi) and also for a
    /// fold-back (angle near 0).
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool NodesColinear( Node node1, Node node2, Node node3, double tolerance ) {
        double num = AngleInRadianBetweenConsecutiveNodes( node1, node2, node3, tolerance );
        return Math.Abs( Math.PI - num ) < tolerance || Math.Abs( num ) < tolerance;
    }

    /// <summary>
    /// True only for a node with exactly two elements, both Pipe, whose far nodes are not in line
    /// with it. Other element counts and non-pipes give false, as they do in
    /// NodeIsBetween2ColinearPipes, so the two methods are not simple opposites.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool NodeIsBetween2NonColinearPipes( Node aNode ) {
        Pipe pipe = null;
        Pipe pipe2 = null;
        switch ( aNode.Elements.Count ) {
            case 2:
                pipe = aNode.Elements[0] as Pipe;
                if ( pipe == null )
                    return false;
                pipe2 = aNode.Elements[1] as Pipe;
                if ( pipe2 == null )
                    return false;
                Node node = FindOppositeNodeForDirection( aNode, pipe );
                Node node2 = FindOppositeNodeForDirection( aNode, pipe2 );
                // One degree becomes about 0.01745 radians after the conversion below.
                double tolerance = 1.0;
                return !NodesColinear( node, aNode, node2, tolerance * Math.PI / 180.0 );
            default:
                return false;
        }
    }

    /// <summary>
    /// Same checks as the non-colinear version, but true when the two pipes run in line or fold
    /// back within one degree.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool NodeIsBetween2ColinearPipes( Node aNode ) {
        Pipe pipe = null;
        Pipe pipe2 = null;
        if ( aNode.Elements.Count != 2 )
            return false;
        pipe = aNode.Elements[0] as Pipe;
        if ( pipe == null )
            return false;
        pipe2 = aNode.Elements[1] as Pipe;
        if ( pipe2 == null )
            return false;
        Node node = FindOppositeNodeForDirection( aNode, pipe );
        Node node2 = FindOppositeNodeForDirection( aNode, pipe2 );
        double tolerance = 1.0;
        return NodesColinear( node, aNode, node2, tolerance * Math.PI / 180.0 );
    }

    /// <summary>
    /// Beam counterpart of NodeIsBetween2ColinearPipes: exactly two elements, both Beam, in line
    /// within one degree.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool NodeIsBetween2ColinearBeams( Node aNode ) {
        Beam beam = null;
        Beam beam2 = null;
        if ( aNode.Elements.Count != 2 )
            return false;
        beam = aNode.Elements[0] as Beam;
        if ( beam == null )
            return false;
        beam2 = aNode.Elements[1] as Beam;
        if ( beam2 == null )
            return false;
        Node node = FindOppositeNodeForDirection( aNode, beam );
        Node node2 = FindOppositeNodeForDirection( aNode, beam2 );
        double tolerance = 1.0;
        return NodesColinear( node, aNode, node2, tolerance * Math.PI / 180.0 );
    }

    /// <summary>
    /// True when exactly two Bend elements meet at the node with radii within 1e-3 and centres
    /// within 1e-3, meaning both lie on the same circle.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool NodeIsBetween2SuccessiveBends( Node aNode ) {
        Bend bend = null;
        Bend bend2 = null;
        switch ( aNode.Elements.Count ) {
            case 2:
                bend = aNode.Elements[0] as Bend;
                if ( bend == null )
                    return false;
                bend2 = aNode.Elements[1] as Bend;
                if ( bend2 == null )
                    return false;
                if ( !Compare.Equal( bend.Radius, bend2.Radius, 1e-3 ) )
                    return false;
                Point3D point3D = CalculateBendCenter( bend );
                Point3D b = CalculateBendCenter( bend2 );
                if ( !Geometry.Equal( point3D, b, 1e-3 ) )
                    return false;
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// The cross product DL1 x DL2 is the normal of the bend plane. Crossing that normal with DL1
    /// gives the in-plane direction at right angles to DL1, on the side toward DL2. The centre lies
    /// Radius along it from Node1. For example, DL1 (1,0,0) and DL2 (0,1,0) give normal (0,0,1),
    /// direction (0,1,0), and centre Node1 + (0,R,0).
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Point3D CalculateBendCenter( Bend aBend ) {
        Vector3D vector3D;
        vector3D = Vector3D.CrossProduct( aBend.DL1, aBend.DL2 );
        vector3D.Normalize();
        Vector3D vector3D2 = Vector3D.CrossProduct( vector3D, aBend.DL1 );
        vector3D2.Normalize();
        return aBend.Node1.Coor + ( vector3D2 * aBend.Radius );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static bool AreElementsColinear( Element aElement1, Element aElement2 ) {
        // The shared node comes from the first match among the four endpoint pairs, in the order
        // written.
        Node aNode = ( aElement1.Node1==aElement2.Node1 ) ? aElement1.Node1 : ( ( aElement1.Node1==aElement2.Node2 ) ? aElement1.Node1 : ( ( aElement1.Node2==aElement2.Node1 ) ? aElement1.Node2 : ( ( aElement1.Node2==aElement2.Node2 ) ? aElement1.Node2 : null ) ) );
        // Elements with no common node are never colinear.
        switch ( aNode ) {
            case null:
                return false;
        }
        Node node = FindOppositeNodeForDirection( aNode, aElement1 );
        Node node2 = FindOppositeNodeForDirection( aNode, aElement2 );
        double tolerance = 1.0;
        return NodesColinear( node, aNode, node2, tolerance * Math.PI / 180.0 );
    }

    /// <summary>
    /// List Find returns the first Pipe in element order, or null when none is attached; the cast
    /// passes null through.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Pipe FindFirstPipeOnNode( Node node ) {
        return (Pipe)node.Elements.Find( ( Element x ) => x is Pipe );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Piping FindFirstPipingOnNode( Node node ) {
        return (Piping)node.Elements.Find( ( Element x ) => x is Piping );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Beam FindFirstBeamOnNode( Node node ) {
        return (Beam)node.Elements.Find( ( Element x ) => x is Beam );
    }

    /// <summary>
    /// Returns the first element, in model order, whose segment passes through the point within
    /// tolerance. Elements that have the point at one of their end nodes are skipped. A point that
    /// sits on a node therefore matches only an element passing through it elsewhere along its
    /// length; with no match the result is null.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Element PointIntersectElement( Model aModel, double aX, double aY, double aZ, double aTolerance ) {
        Point3D aPoint = new Point3D( aX, aY, aZ );
        Element result = null;
        foreach ( Element element in aModel.Elements ) {
            if ( Geometry.Equal( aPoint, element.Node1.Coor, aTolerance ) )
                continue;
            if ( Geometry.Equal( aPoint, element.Node2.Coor, aTolerance ) )
                continue;
            if ( Geometry.PtInSegment( aPoint, element.Node1.Coor, element.Node2.Coor, aTolerance ) ) {
                result = element;
                break;
            }
        }

        return result;
    }
    #endregion
}
