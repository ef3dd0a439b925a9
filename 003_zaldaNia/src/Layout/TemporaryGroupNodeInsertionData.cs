using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout
{
    ///<summary>
    /// This class provides <see cref="IMapper{TKey,TValue}"/> instances for specifying the per-item-layout algorithms for each 
    /// connected component.
    /// </summary>
    public class TemporaryGroupNodeInsertionData : LayoutData
    {
        /// <summary>
        /// Null until first read or assignment; Apply skips deployment entirely while it is null.
        /// </summary>
        private ItemCollectionMapping<INode, ILayoutAlgorithm> components;

        /// <summary>
        /// A set of <see cref="ILayoutAlgorithm">ILayoutAlgorithm</see> instances that will be used to layout the 
        /// connected components separately.
        /// </summary>
        /// <remarks>
        /// Refers to the <see cref="TemporaryGroupNodeInsertionStage.ComponentLayoutAlgorithmDpKey">TemporaryGroupNodeInsertionStage.ComponentLayoutAlgorithmDpKey</see> data provider key.
        /// </remarks>
        [NotNull]
        public ItemCollectionMapping<INode, ILayoutAlgorithm> Components
        {
            // Created lazily so that callers can add component entries directly through the
            // getter.
            get { return components ?? (components = new ItemCollectionMapping<INode, ILayoutAlgorithm>()); }
            set { components = value; }
        }

        ///<summary>
        /// Copies the layout data provided by this instance into the specified
        /// <see cref="CopiedLayoutGraph"/> instance
        /// and configures the specified layout algorithms accordingly.
        ///</summary>
        ///<param name="adapter">The <see cref="CopiedLayoutGraph"/> instance to copy the data into.</param>
        ///<param name="layout">The layout algorithm to configure.</param>
        protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
        {
            // Checking the field instead of the property avoids creating and deploying an empty
            // mapping.
            if (components != null)
            {
                // The mapping registers data under two keys: one that groups nodes into components
                // and one that gives each component its layout algorithm.
                components.Apply(adapter, layout, TemporaryGroupNodeInsertionStage.ComponentIdDpKey,
                                 TemporaryGroupNodeInsertionStage.ComponentLayoutAlgorithmDpKey);
            }
        }
    }
}
