/*
 * Static helpers for piping elements: one builds a display name for an element, the other tests
 * whether a reducer is concentric. IsConcentric normalizes the reducer's DL vector and compares it
 * with the direction of the adjoining run. It takes that direction from the element at Node1
 * first, then from the one at Node2, and otherwise from the reducer's own node axis.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.Wrappers;
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Obdanix.FEA
{
    public static class FEAHelper
    {
        /// <summary>
        /// Gets the name of an element.
        /// If no label is set, the name is built from the element type and the names of its two nodes.
        /// </summary>
        /// <param name="aElement">The element.</param>
        public static string GetElementName(Element aElement)
        {
            // A null or empty label falls back to a generated name.
            if (aElement.Label != null && aElement.Label != "")
                return aElement.Label;

            return aElement.GetType().Name + StrategyVisitorWrapper.HiddenString(1076) + aElement.Node1.Name + StrategyVisitorWrapper.HiddenString(2880) + aElement.Node2.Name;
        }

        public static bool IsConcentric(Reducer aReducer)
        {
            // When StrategyVisitorWrapper.CreateModel(220) returns true, the reducer is reported
            // as not concentric without any geometry check.
            if (StrategyVisitorWrapper.CreateModel(220))
            {
                return false;
            }
            Vector3D reducerDirection;
            reducerDirection = aReducer.DL;
            double x = reducerDirection.X;
            reducerDirection = aReducer.DL;
            double y = reducerDirection.Y;
            reducerDirection = aReducer.DL;
            reducerDirection = new Vector3D(x, y, reducerDirection.Z);
            reducerDirection.Normalize();

            Element previousElement = Obdanix.MetaPiping.Core.ModelHelper.FindOppositeElement(aReducer.Node1, aReducer);

            Vector3D extremityDirection;

            if (previousElement != null)
            {
                extremityDirection = Obdanix.MetaPiping.Core.ModelHelper.CalculateExtremityDirection(aReducer.Node1, previousElement);
            }
            else
            {
                Element nextElement = Obdanix.MetaPiping.Core.ModelHelper.FindOppositeElement(aReducer.Node2, aReducer);
                if (nextElement != null)
                {
                    extremityDirection = Obdanix.MetaPiping.Core.ModelHelper.CalculateExtremityDirection(aReducer.Node2, nextElement);
                }
                else
                {
                    // With no neighbour at either end, the axis from Node1 to Node2 is used; Node1
                    // (0,0,0) and Node2 (0,0,2) give (0,0,1) after normalizing.
                    extremityDirection = new Vector3D(aReducer.Node2.Coor.X - aReducer.Node1.Coor.X, aReducer.Node2.Coor.Y - aReducer.Node1.Coor.Y, aReducer.Node2.Coor.Z - aReducer.Node1.Coor.Z);
                }
            }
            extremityDirection.Normalize();

            // Both vectors are unit length, so only direction counts; a DL of (0,0,5) against an
            // extremity direction of (0,0,1) is equal within 1e-9.
            return Obdanix.Helper.Geometry.Equal(reducerDirection, extremityDirection, 1e-9);
        }
    }
}
