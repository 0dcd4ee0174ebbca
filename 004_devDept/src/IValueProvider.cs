/// <summary>
/// Value node with change notification that returns its current value of type T.
/// </summary>
internal interface IValueProvider<T> : IValueNode, IChangeNotifier
{
	T GetCurrent();
}
