/*
 * Drawing and scene-state contract that combines camera and style access, item and selection
 * management, path construction, and stroke, fill and clip settings. Items can be loaded from a
 * binary reader, added as a list of data objects, removed by id, cleared, or remapped through an
 * id-to-object dictionary. Path and geometry calls take double coordinates, while width, opacity
 * and scale take decimals. Style can be read, set, queried as an optional active style, or
 * cleared.
 */
using System.Collections.Generic;

internal interface IDrawingContext
{
	IBoundsHolder GetCameraState();
	DrawingStyle GetStyle();
	void SetStyle(DrawingStyle style);
	SelectionSet GetSelection();
	int GetItemCount();
	void BeginBatch();
	void EndBatch();
	void LoadFromReader(IBinaryReader reader);
	void AddItems(IReadOnlyList<DataObject> items);
	void RemoveItem(ObjectId id);
	void ClearItems();
	DrawingStyle? GetActiveStyle();
	void ClearStyle();
	void SetVisible(bool visible);
	void SetFill(BrushData brush, bool enabled);
	void SetLocked(BrushData brush, bool locked);
	void MoveTo(double x, double y);
	/// <summary>
	/// Overload taking three x/y coordinate pairs, unlike the next overload, which takes a corner
	/// plus a width and a height.
	/// </summary>
	void SetBounds(double x1, double y1, double x2, double y2, double x3, double y3);
	void SetBounds(double x, double y, double width, double height);
	void LineTo(double x, double y);
	void DrawRectangle(double x, double y, double width, double height);
	void ClosePath();
	void Flush();
	void Connect(ObjectId from, ObjectId to, EntityRecord entity);
	void Reset();
	void Select(ObjectId id);
	void ClearSelection();
	void ApplyMapping(IReadOnlyDictionary<ObjectId, DataObject> mapping);
	void WriteBytes(IReadOnlyList<byte> bytes);
	void SetBrush(BrushData brush);
	void SetWidth(decimal width);
	void SetLineCap(LineCap cap);
	void SetPattern(PatternData pattern);
	void SetLineJoin(LineJoin join);
	void SetOpacity(decimal opacity);
	void SetScale(decimal scale);
	void PushState();
	void SetOffset(ObjectId id, double offset);
	void SetRotation(double rotation);
	void SetSize(double size);
	void SetClipRegion(ClipRegion region);
	void SetDashLength(double length);
	void SetAngle(double angle);
	void SetDashPattern(double[] pattern);
	void SetThickness(double thickness);
}
