/// <summary>
/// Minimal contract for anything that can report an integer count.
/// </summary>
internal interface ICountable
{
	int GetCount();
}
