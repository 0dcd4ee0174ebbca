/// <summary>
/// Holds the Eyeshot selection filter mode, which can be set directly or reset.
/// </summary>
internal interface ISelectionState
{
	devDept.Eyeshot.selectionFilterType SelectionMode { get; set; }
	void ResetSelectionMode();
}
