namespace Obdanix.MetaPiping.Specification
{
    /// <summary>
    /// Row keys of the beam-specification and section trees of the Specification dialog.
    /// </summary>
    internal static class Reference
    {
        internal const string MetaPipingResourcesSource_SpecDatabaseTreeViewBeam_MaterialGrades = "MaterialGrades";
        internal const string MetaPipingResourcesSource_SpecDatabaseTreeViewSection_Name = "SectionName";
        internal const string MetaPipingResourcesSource_SpecDatabaseTreeViewSection_Sections = "Sections";
        internal const string MetaPipingResourcesSource_SpecDatabaseTreeViewSection_SpecificationReference = "SpecificationReference";
        internal const string MetaPipingResourcesSource_SpecDatabaseTreeViewSection_Group = "Group";
    }
}
