using Obdanix.Helper;
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Helper for the Model class which provides multiple useful query methods
    /// </summary>
    public static partial class ModelHelper
    {

        /// <summary>
        /// Finds first AnchorPlate defined on specified Node in the Model object
        /// </summary>
        /// <param name="aModel">A Model object in which to search</param>
        /// <param name="aNode">A Node object on which to search for AnchorPlate</param>
        /// <param name="aTolerance">A double value to use as distance tolerance in search</param>
        /// <returns>AnchorPlate object found, if any, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AnchorPlate FindFirstAnchorPlateOnNode(Model aModel, Node aNode, double aTolerance)
        {
            foreach (var _restraint in aModel.Restraints)
            {
                var _anchorPlate = _restraint as AnchorPlate;
                if (_anchorPlate == null) continue;
                // The match is on coordinates within the tolerance rather than on Node identity,
                // so a plate on a different Node at the same point is also found.
                if (!Geometry.Equal(_restraint.Node.Coor, aNode.Coor, aTolerance)) continue;
                return _anchorPlate;
            }
            return null;
        }

       
        /// <summary>
        /// Finds first Restraint defined on specified Node in the Model object
        /// </summary>
        /// <param name="aModel">A Model object in which to search</param>
        /// <param name="aNode">A Node object on which to search for Restraint</param>
        /// <returns>Restraint object found, if any, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Restraint FindFirstRestraintOnNode(Model aModel, Node aNode)
        {
            Restraint _restraintSaved = null;
            foreach (var _restraint in aModel.Restraints)
            {
                // Once a restraint is saved, later entries are skipped, so the first match in list
                // order is kept.
                if (_restraintSaved != null) continue;
                // The match is by reference, unlike the coordinate test in
                // FindFirstAnchorPlateOnNode.
                if (_restraint.Node != aNode) continue;
                _restraintSaved = _restraint;
            }
            return _restraintSaved;
        }

        /// <summary>
        /// Finds first Element that is attached to the specified Node in the Model using
        /// the specified Coordinate System
        /// </summary>
        /// <param name="aNode">A Node object on which to search for Element</param>
        /// <param name="aCoordinateSystem">A Coordinate System to be used</param>
        /// <returns>Element object found, if any, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Element FindAttachedElementOnNode(Node aNode, CoordinateSystem aCoordinateSystem)
        {
            switch (aCoordinateSystem)
            {
                case CoordinateSystem.LocalToPrecedingElement:
                    // Preceding or following only makes sense where two elements meet; with one or
                    // none, null is returned.
                    if (aNode.Elements.Count <= 1) return null;
                    // The preceding element is the one whose Node2 is this node; otherwise the
                    // second element is assumed to fill that role.
                    return aNode.Elements[0].Node2 == aNode ? aNode.Elements[0] : aNode.Elements[1];
                case CoordinateSystem.Global:
                case CoordinateSystem.LocalToConnectedElement:
                case CoordinateSystem.Local:
                    // The remaining systems take any attached element, so the first one in the
                    // list is returned.
                    if (aNode.Elements.Count <= 0) return null;
                    return aNode.Elements[0];
                case CoordinateSystem.LocalToFollowingElement:
                    if (aNode.Elements.Count <= 1) return null;
                    // Mirror of the preceding case: when element 0 ends here, element 1 is taken
                    // as the following element.
                    return aNode.Elements[0].Node2 == aNode ? aNode.Elements[1] : aNode.Elements[0];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Finds the first Material object in the Model object
        /// </summary>
        /// <param name="conceptionModel">A Model object containing a Material</param>
        /// <param name="aMaterialName">A string value of the Material name</param>
        /// <returns>First Material object found matching the given name, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Material FindMaterial(Model conceptionModel, string aMaterialName)
        {
            var matcher = new MaterialNameMatcher {aMaterialName = aMaterialName};
            return conceptionModel.Materials.Find(matcher.HasName);
        }

        /// <summary>
        /// Checks whether the specified Material object is being used in the Model
        /// </summary>
        /// <param name="conceptionModel">A Model object in which to search Material</param>
        /// <param name="aMaterialName">A string value of the Material name</param>
        /// <param name="aCheckPlates">A boolean value specifying whether to check the plates in the Model</param>
        /// <returns>True if the Material is used. Otherwise, false</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsMaterialUsed(Model conceptionModel, string aMaterialName, bool aCheckPlates = false)
        {
            MaterialUseMatcher matcher = new MaterialUseMatcher();
            matcher.material = FindMaterial(conceptionModel, aMaterialName);
            // A name that matches no material counts as unused.
            if (matcher.material == null) return false;

            // With plate checking on, restraints are searched as well as elements.
            if (aCheckPlates)
                return conceptionModel.Elements.Find(matcher.SetQueue) != null || conceptionModel.Restraints.Find(matcher.PlateUsesMaterial) != null;
            else
                return conceptionModel.Elements.Find(matcher.ElementUsesMaterial) != null;
        }

        /// <summary>
        /// Finds the first Material object in the Model object using
        /// the description property
        /// </summary>
        /// <param name="conceptionModel">A Model object containing a Material</param>
        /// <param name="aMaterialDescription">A string value of the Material description</param>
        /// <returns>First Material object found matching the given description, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Material FindMaterialByDescription(Model conceptionModel, string aMaterialDescription)
        {
            var matcher = new MaterialDescriptionMatcher {aMaterialDescription = aMaterialDescription};
            return conceptionModel.Materials.Find(matcher.HasDescription);
        }

        /// <summary>
        /// Finds the PipeSection object of the first Element attached to the specified Node
        /// </summary>
        /// <param name="node">A Node object on which to search for Element</param>
        /// <returns>PipeSection object of the first attached Element found, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static PipeSection FindSectionOnFirstAttachedElementOnNode(Node node)
        {
            if (node.Elements.Count <= 0) return null;
            // Only Piping elements carry a section; for any other first element the result is
            // null.
            var _pipe = node.Elements[0] as Piping;
            if (_pipe == null) return null;
            var _reducer = _pipe as Reducer;
            if (_reducer == null) return _pipe.Section;
            // A reducer has a section at each end, so the section taken is the one at the end that
            // touches this node.
            return _reducer.Node1 == node ? _reducer.Section : _reducer.Section2;
        }

        /// <summary>
        /// Get the index of the Restrain type assigned to a new restraint based on the type of
        /// linear restraint or spring hanger
        /// </summary>
        /// <param name="aObject">A linear restraint or spring hanger Element</param>
        /// <returns>A restraint index</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int GetRestraintTypeIndex(object aObject)
        {
            // -1 is returned for any type name not listed here.
            var _value = -1;
            // The match is on the exact runtime type name, so a subclass with its own name falls
            // through to -1.
            var _nameProperty = aObject.GetType().Name;
            switch (_nameProperty)
            {
                case "Constant":
                    _value = 0;
                    break;
                case "Connection":
                    _value = 1;
                    break;
                case "GuideRestraint":
                    _value = 7;
                    break;
                case "LinearRestraint":
                    // Unlisted LinearRestraint types are indexed the same as Translational (3).
                    switch (((LinearRestraint)aObject).Type)
                    {
                        case LinearRestraintType.Rotational:
                            _value = 2;
                            break;
                        case LinearRestraintType.Snubber:
                            _value = 4;
                            break;
                        case LinearRestraintType.Translational:
                            _value = 3;
                            break;
                        default:
                            _value = 3;
                            break;
                    }

                    break;
                case "SpringHanger":
                    // A zero stiffness gives index 6 and any non-zero stiffness gives index 5.
                    _value = ((SpringHanger)aObject).Stiffness == 0 ? 6 : 5;
                    break;
            }

            return _value;
        }


        /// <summary>
        /// Get the Element attached to the specified Node at the lower end
        /// </summary>
        /// <param name="aNode">A Node object on which to search for Element</param>
        /// <returns>An Element attached to the specified Node, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Element GetPreviousElementOnNode(Node aNode)
        {
            // A lone element counts as previous only when it does not start at this node.
            if (aNode.Elements.Count == 1)
                return aNode.Elements[0].Node1 != aNode ? aNode.Elements[0] : null;
            // At a branch of three or more elements, neither previous nor next is defined, so null
            // is returned.
            if (aNode.Elements.Count != 2) return null;
            return aNode.Elements[0].Node2 == aNode ? aNode.Elements[0] : aNode.Elements[1];
        }

        /// <summary>
        /// Get the Element attached to the specified Node at the upper end
        /// </summary>
        /// <param name="aNode">A Node object on which to search for Element</param>
        /// <returns>An Element attached to the specified Node, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Element GetNextElementOnNode(Node aNode)
        {
            // A lone element counts as next only when it does not end at this node.
            if (aNode.Elements.Count == 1)
                return aNode.Elements[0].Node2 != aNode ? aNode.Elements[0] : null;
            if (aNode.Elements.Count != 2) return null;
            return aNode.Elements[0].Node2 == aNode ? aNode.Elements[1] : aNode.Elements[0];
        }

        /// <summary>
        /// Finds first Pipe Element, running through the entire model, that intersects the 
        /// trajectory of the specified Node
        /// </summary>
        /// <param name="aModel">A Model object on which to search for Element</param>
        /// <param name="aNode">A Node object used as reference point</param>
        /// <returns>Pipe object that intersects the specified Node, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Pipe FindPipeIntersectingNode(Model aModel, Node aNode)
        {
            Pipe _pipe = null;
            // A node with no elements of its own may sit in the middle of a pipe, so every pipe
            // segment is tested geometrically with a 0.001 tolerance.
            if(aNode.Elements.Count == 0)
            {
                foreach (var _element in aModel.Elements)
                {
                    if (_element is Pipe && Geometry.PtInSegment(aNode.Coor, _element.Node1.Coor, _element.Node2.Coor, 0.001))
                    {
                        _pipe = (Pipe) _element;
                        break;
                    }
                }

                return _pipe;
            }
            // A node that already has elements is resolved through its own attachments rather than
            // by geometry.
            return FindFirstPipeOnNode(aNode);
        }

        /// <summary>
        /// Calculate the direction in which the specified Reducer Element if pointing to
        /// </summary>
        /// <param name="aReducer">A Reducer object of which to calculate the direction</param>
        /// <returns>A Vector3D object representing the direction in which a Reducer is oriented</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector3D CalculateReducerDirection(Reducer aReducer)
        {
            // The direction is taken from the neighbouring pipe rather than from the reducer's own
            // end points, because an offset reducer's end points do not lie on the pipe axis.
            Vector3D _direction;
            Element _upElement = FindOppositeElement(aReducer.Node1, aReducer);
            if (_upElement != null)
            {
                _direction = CalculateExtremityDirection(aReducer.Node1, _upElement);
            }
            else
            {
                // With nothing beyond Node1, the element past Node2 gives the direction; it points
                // away from Node2 and is negated so that the result still runs from Node1 towards
                // Node2.
                Element _downElement = FindOppositeElement(aReducer.Node2, aReducer);
                if (_downElement == null)
                {
                    // With no neighbour at either end, the raw Node1→Node2 vector is used
                    // unnormalised; the projection below then returns that vector unchanged.
                    _direction = new Vector3D(aReducer.Node2.Coor.X - aReducer.Node1.Coor.X, aReducer.Node2.Coor.Y - aReducer.Node1.Coor.Y, aReducer.Node2.Coor.Z - aReducer.Node1.Coor.Z);
                }
                else
                {
                    _direction = CalculateExtremityDirection(aReducer.Node2, _downElement);
                    _direction.Negate();
                }
            }
            // Second point of the axis line, one direction length past Node1, so Perpendicular
            // gets a line defined by two points.
            var _pt = new Point3D(aReducer.Node1.Coor.X + _direction.X, aReducer.Node1.Coor.Y + _direction.Y, aReducer.Node1.Coor.Z + _direction.Z);
            double _x = 0, _y = 0, _z = 0;
            // Projects Node2 onto the line through Node1 along the computed direction, so the
            // result keeps only the component of Node1→Node2 that lies along the run. An offset
            // reducer whose centre line shifts sideways therefore gets the axial part only; for
            // Node1 (0,0,0), Node2 (10,2,0) and direction (1,0,0) the result is (10,0,0).
            Geometry.Perpendicular(aReducer.Node1.Coor, _pt, aReducer.Node2.Coor, 0.001, out _x, out _y, out _z);
            return new Vector3D(_x - aReducer.Node1.Coor.X, _y - aReducer.Node1.Coor.Y, _z - aReducer.Node1.Coor.Z);
        }

        /// <summary>
        /// Calculate the length of the specified Reducer Element
        /// </summary>
        /// <param name="aReducer">A Reducer object of which to calculate the length</param>
        /// <returns>A double value representing the length of the Reducer</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double CalculateReducerLength(Reducer aReducer)
        {
            // The length is the axial projection from CalculateReducerDirection, so an offset
            // reducer measures shorter than the straight distance between its nodes.
            Vector3D _vector = CalculateReducerDirection(aReducer);
            return _vector.Length;
        }

        /// <summary>
        /// Calculate the vector resulting from the cross product at a bend point
        /// </summary>
        /// <param name="aBendCenter">A bend center point </param>
        /// <param name="aBendPoint">Select a bend point, this is what the vector is calculated for</param>
        /// <param name="aBendNormal">Bend's perpendicular vector or normal</param>
        /// <returns>A vector describing the amount the pipe is displaced at the bend end</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector3D CalculateBendPointDL(Point3D aBendCenter, Point3D aBendPoint, Vector3D aBendNormal)
        {
            return Vector3D.CrossProduct(new Vector3D(aBendCenter.X - aBendPoint.X,
                aBendCenter.Y - aBendPoint.Y, aBendCenter.Z - aBendPoint.Z),aBendNormal);
        }

        /// <summary>
        /// Calculate the direction in which a Node extremity is pointing to; this method also accepts
        /// an owner element as parameter, which helps to define the reference in case of intersection 
        /// of multiple Elements in a branch where they have the same Node
        /// </summary>
        /// <param name="aNode">A Node object of which to calculate his direction</param>
        /// <param name="direction">A Vector3D receiving the direction in which the specified Node is oriented</param>
        /// <param name="aOwner">An Element object representing already defined owner element</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CalculateDirection(Node aNode, ref Vector3D direction, Element aOwner = null)
        {
            // With no element, or at a branch of three or more, there is no single run to follow,
            // so the global X axis is used as a fallback.
            if (aNode.Elements.Count == 0 || aNode.Elements.Count > 2)
            {
                direction.X = 1;
                direction.Y = 0;
                direction.Z = 0;
                return;
            }

            bool _isExtremity = false;
            Element _element;
            if (aNode.Elements.Count == 1)
            {
                _element = aNode.Elements[0];
                _isExtremity = true;
            }
            else
            {
                // With two elements, the preferred one is the element that ends at this node (the
                // preceding one).
                if (aNode.Elements[0].Node2 == aNode)
                {
                    _element = aNode.Elements[0];
                }
                else
                {
                    _element = aNode.Elements[1];
                }

                // When the caller already owns the preceding element, the other element is used
                // instead, so that the direction is not measured back along the owner.
                if (aOwner == _element)
                    _element = _element == aNode.Elements[0] ? aNode.Elements[1] : aNode.Elements[0];
            }

            // For a bend the direction runs from Node3 to this node. Node3 stands in for the far
            // node, because the straight chord to the other end would cut across the arc.
            if (_element is Bend bend)
            {
                direction.X = aNode.Coor.X - bend.Node3.Coor.X;
                direction.Y = aNode.Coor.Y - bend.Node3.Coor.Y;
                direction.Z = aNode.Coor.Z - bend.Node3.Coor.Z;
            }
            else if (_element is Reducer reducer && _isExtremity)
            {
                direction = CalculateReducerDirection(reducer);
                if (aNode == reducer.Node1)
                    direction.Negate();
            }
            else
            {
                // In every other case the direction points from the element's far node to this
                // node, so it always faces outward from the element.
                Node _node = _element.Node1 == aNode ? _element.Node2 : _element.Node1;
                direction.X = aNode.Coor.X - _node.Coor.X;
                direction.Y = aNode.Coor.Y - _node.Coor.Y;
                direction.Z = aNode.Coor.Z - _node.Coor.Z;
            }
            // Normalize leaves NaN components if the two points coincide, because the vector then
            // has zero length.
            direction.Normalize();
        }

        /// <summary>
        /// Calculate the direction in which a Node extremity is pointing to
        /// </summary>
        /// <param name="aNode">A Node object of which to calculate his direction</param>
        /// <param name="aElement">An Element object representing already defined element</param>
        /// <returns>A Vector3D object representing the direction in which the specified Node is oriented</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Vector3D CalculateExtremityDirection(Node aNode, Element aElement)
        {
            Node _node;
            Vector3D _direction;
            // As in CalculateDirection, Node3 of a bend is used as the reference point rather than
            // the bend's other end.
            if (aElement is Bend bend)
            {
                _node = bend.Node3;
            }
            else
            {
                _node = aElement.Node1 == aNode ? aElement.Node2 : aElement.Node1;
            }
            // The result points from the element towards aNode, so it gives the outward direction
            // at that end.
            _direction = new Vector3D(aNode.Coor.X - _node.Coor.X, aNode.Coor.Y - _node.Coor.Y, aNode.Coor.Z - _node.Coor.Z);
            _direction.Normalize();
            return _direction;
        }

        /// <summary>
        /// Helper to find Element attached on the opposite of the specified Node and Element
        /// </summary>
        /// <param name="aNode">A Node on which to find Element</param>
        /// <param name="aElement">An Element object to compare with</param>
        /// <returns>Opposite Element found, if any, otherwise null</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Element FindOppositeElement(Node aNode, Element aElement)
        {
            // A single attached element has no opposite, so the search is skipped and null
            // returned.
            if (aNode.Elements.Count <= 1) return null;
            var matcher = new OtherElementMatcher {aElement = aElement};
            return aNode.Elements.Find(matcher.IsOtherElement);
        }

    }
}
