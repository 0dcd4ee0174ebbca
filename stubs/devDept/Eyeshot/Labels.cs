// Stands in for the devDept Eyeshot label namespace that the program imports but takes nothing from: it
// holds one empty marker type only so that the namespace exists for the using directives.
namespace devDept.Eyeshot.Labels
{
    /// <summary>Marks the namespace; nothing in the program uses it.</summary>
    public static class LabelsNamespace
    {
    }
}
