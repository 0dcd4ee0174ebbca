/*
 * Pairs a list of integer indices with an Eyeshot silhouette polygon, and hides both fields from
 * debugger views.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal struct SilhouetteData
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IList<int> Indices;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public devDept.Eyeshot.SilhoPolygonData Polygon;
}
