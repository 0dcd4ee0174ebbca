/// <summary>
/// Holds a section reader, a contextual segment provider and a modifier, each assigned once in the
/// constructor and never reassigned.
/// </summary>
internal sealed class Binding : tq
{
    private readonly ISectionReader sectionReader;
    private readonly IContextualSegmentProvider segmentProvider;
    private readonly IModifier modifier;

    public Binding(ISectionReader sectionReader, IContextualSegmentProvider segmentProvider, IModifier modifier)
    {
        this.sectionReader = sectionReader;
        this.segmentProvider = segmentProvider;
        this.modifier = modifier;
    }
}
