// Hidden-string table of the Agent part, with the called signatures only. The table's data is not
// in the project and is not decoded: a string returns "", and its set-up does nothing.
namespace Obdanix.Agent.Mappers
{
    internal static class SystemSpecificationDef
    {
        internal static string HiddenString(int id) => "";
    }

    internal static class SingletonRuleMapper
    {
        internal static void ManageFactory()
        {
        }
    }
}
