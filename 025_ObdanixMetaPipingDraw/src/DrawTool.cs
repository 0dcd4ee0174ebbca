namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// The tool in use in the 3D view. The order is read by the pages: the creation tools come
    /// first and end with the node selection tool (SelectionChanged of the creation pages ignores
    /// any tool after it), then the plain selection tool, then the modification tools from Measure
    /// on (the modification pages ignore any tool before Measure and at or below Selection).
    /// </summary>
    public enum DrawTool
    {
        IDLE,
        // Structure creation
        DrawNodeByClick,
        DrawBeamByClick,
        AssignRestraint,
        LinkRigid,
        AssignSpring,
        AssignPipeLink,
        AssignStructureNode,
        // Piping creation
        PIPE_TOOL,
        PIPE_ROUTE_TOOL,
        ELBOW_TOOL,
        REDUCER_TOOL,
        BRANCH_TOOL,
        VALVE_TOOL,
        FLANGE_TOOL,
        BELLOW_TOOL,
        SOCKET_TOOL,
        RIGID_TOOL,
        SPRING_TOOL,
        MATRIX_TOOL,
        STRUCTURAL_TOOL,
        BEAM_TOOL,
        RESTRAINT_TOOL,
        Point,
        NODE_TOOL,
        Unknown,
        NODE_SELECT_TOOL,
        // Selection
        SELECT_TOOL,
        // Modification
        Measure,
        Structure,
        MoveNodes,
        ChangeLength,
        Cut,
        Copy,
        Sif,
        SecondSif,
        Properties,

        // Other names the parts give to the same tools
        Pipe = PIPE_TOOL,
        SelectNode = NODE_SELECT_TOOL,
        Selection = SELECT_TOOL,
        Select = SELECT_TOOL
    }
}
