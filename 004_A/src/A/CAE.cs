namespace A
{
    /// <summary>
    /// Holds the data provider key for layer constraint mementos.
    /// </summary>
    public static class CAE
    {
        /// <summary>
        /// Key under which the graph supplies the constraint mementos for each node.
        /// </summary>
        public static readonly object S 
            = "y.layout.hierarchic.incremental.LayerConstraintFactory.LAYER_CONSTRAINTS_MEMENTO_DPKEY";
    }
}
