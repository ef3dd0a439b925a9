using zaldaNia.Annotations;
using zaldaNia.Graph;
using zaldaNia.Algorithms;


namespace zaldaNia.Layout
{
    /// <summary>
    /// An implementation of <see cref="LayoutData" /> providing access to node coordinates
    /// defined for a <see cref="FixNodeLayoutStage"/>.
    /// </summary>
    public class FixNodeLayoutData : LayoutData
    {
        private ItemCollection<INode> fixedNodes;

        /// <summary>
        /// Determines which nodes are fixed.
        /// </summary>
        /// <value>
        /// The default value is an empty collection. Both the 'set' and 'get' methods may allocate and
        /// modify memory.
        /// </value>
        [NotNull]
        public ItemCollection<INode> FixedNodes
        {
            get
            {
                // The getter stores the new empty collection, so anything configured through the
                // returned instance is what Apply later sees.
                return fixedNodes = fixedNodes
                                    ?? new ItemCollection<INode>();
            }
            set
            { fixedNodes = value; }
        }

        /// <summary>
        /// Invoked to apply the actual configured behavior.
        /// </summary>
        protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
        {
            // This passes the field rather than the property, so if FixedNodes was never read or
            // set the value here is null and no collection is created.
            LayoutData.SetupItemMapping(adapter, layout, FixNodeLayoutStage.FixedNodeDpKey, fixedNodes);
        }
    }
}
