/// <summary>
/// Holds minimum and maximum color points and start and end object ids. It also accepts decimal
/// values for a uniform setting, position, rectangle, depth, scale and viewport.
/// </summary>
internal interface IBoundsHolder
{
	ColorPoint GetMinimum();
	ColorPoint GetMaximum();
	ObjectId GetStartId();
	ObjectId GetEndId();
	void SetStartId(ObjectId id);
	void SetEndId(ObjectId id);
	void SetUniform(decimal value);
	void SetPosition(decimal x, decimal y, decimal z);
	void SetRectangle(decimal x, decimal y, decimal width, decimal height);
	void SetDepth(decimal depth);
	void SetScale(decimal x, decimal y, decimal z);
	void SetViewport(decimal x, decimal y, decimal width, decimal height);
}
