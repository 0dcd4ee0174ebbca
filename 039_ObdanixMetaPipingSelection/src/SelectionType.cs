namespace Obdanix.MetaPiping.Selection
{
    /// <summary>
    /// What a pick in the 3D view selects. SelectionController acts on Point, Element, Restraint,
    /// Tee and Beam; the other names the parts use for these modes stand as aliases below, and the
    /// page-specific modes select nothing in the view.
    /// </summary>
    public enum SelectionType
    {
        None,
        Point,
        Element,
        Restraint,
        Tee,
        Beam,
        Global,
        GridEditor,
        All,
        OBJECT,
        OBJECT_SELECTION_TYPE,
        BRANCH_SELECTION_TYPE,
        SOCKET,
        BELLOW_SELECTION,
        USER,
        INSERTION_NODE_TO_STRUCTURAL,
        STRUCTURAL_WITH_NODE,
        SingleObject,
        Component,
        Selectable,
        Line,
        Sif,
        StressOff,

        NONE = None,
        NONE_SELECTION_TYPE = None,
        SelectNone = None,
        NORMAL = None,
        Node = Point,
        NODE = Point,
        NODE_SELECTION_TYPE = Point,
        SelectNode = Point,
        SELECT_NODE = Point,
        OneNode = Point,
        Vertex = Point,
        ELEMENT = Element,
        SelectElement = Element,
        ElementSelection = Element,
        Pipe = Element,
        SelectPiping = Element,
        SelectRestraint = Restraint,
        RESTRAINT_SELECTION_TYPE = Restraint,
        RestraintInput = Restraint,
        Support = Restraint
    }
}
