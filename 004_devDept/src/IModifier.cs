/// <summary>
/// Applies a modifier to an entity under model options, taking a modifier state and returning one.
/// </summary>
internal interface IModifier
{
	ModifierState Apply(EntityRecord entity, ModelOptions options, ModifierState state);
}
