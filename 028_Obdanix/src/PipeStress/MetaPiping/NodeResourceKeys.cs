namespace Obdanix.SDK.Types.Attribution
{
    /// <summary>
    /// Tags of the solver's workflow nodes: each node's frame is keyed, tagged and named by its tag
    /// (as the structure part's BST node uses "BST_FILE_NODE").
    /// </summary>
    public static class NodeResourceKeys
    {
        public const string GRAPH_NODE_1_DESIGN = "GRAPH_NODE_1_DESIGN";
        public const string THF_FILE_NODE = "THF_FILE_NODE";
        public const string POS_FILE_NODE = "POS_FILE_NODE";
    }

    /// <summary>
    /// Headers and titles of the solver's workflow nodes: the file kind each one holds.
    /// </summary>
    public static class NodeViewModelPropertyInfoString
    {
        public const string FreSamFilePropName = "FRE";
        public const string OriginalThfFilePropName = "THF";
        public const string PosSamFilePropName = "POS";
    }
}
