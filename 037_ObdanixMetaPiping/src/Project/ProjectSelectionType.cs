#pragma warning disable

namespace Obdanix.MetaPiping.Project
{
    public enum NodeType
    {
        Folder, Project, Study
    }
    /// <summary>
    /// The explicit values 0 to 5 let these be stored as numbers, so keep the existing numbers.
    /// </summary>
    public enum ProjectSelectionType
    {
        OneProject = 0,
        AllProjects = 1,
        OneStudy = 2,
        AllStudies = 3,
        OneStudyOfProject = 4,
        AllStudiesOfProject = 5,
    }
}
