using zaldaNia.Annotations;
using zaldaNia.Graph;

namespace zaldaNia.Layout.Tree
{
    /// <summary>
    /// A <see cref="LayoutData"/> descriptor for parameterizing the <see cref="AspectRatioTreeLayout"/>.
    /// </summary>
    public class AspectRatioTreeLayoutData : LayoutData
    {

        #region LayoutData properties

        private ItemMapping<INode, double> subtreeAspectRatios;

        /// <summary>
        /// Figure relations of subtree's widths to heights.
        /// </summary>
        [NotNull]
        public ItemMapping<INode, double> SubtreeAspectRatios
        {
            // The mapping is created on first read, so callers can fill it without assigning one;
            // a getter call therefore makes the field non-null even if nothing is added.
            get { return subtreeAspectRatios ?? (subtreeAspectRatios = new ItemMapping<INode, double>()); }
            set { subtreeAspectRatios = value; }
        }

        /// <summary>
        /// Stays null until the property is read or assigned; Apply passes it as is.
        /// </summary>
        private ItemMapping<INode, RootPlacement> rootPlacements;

        /// <summary>
        /// The preferred placements for the root, see <see cref="AspectRatioTreeLayout.RootPlacement">AspectRatioTreeLayout.RootPlacement</see>.
        /// </summary>
        [NotNull]
        public ItemMapping<INode, RootPlacement> RootPlacements
        {
            get { return rootPlacements ?? (rootPlacements = new ItemMapping<INode, RootPlacement>()); }
            set { rootPlacements = value; }
        }

        /// <summary>
        /// Backs SubtreeRoutingPolicies; the property name differs from the data provider key
        /// prefix only in wording, the key used is SubtreeRoutingPolicyDpKey.
        /// </summary>
        private ItemMapping<INode, SubtreeArrangement> subtreeRoutingPolicies;

        /// <summary>
        /// A <see cref="SubtreeArrangement"/> descriptor that specifies the layout style to use for subtrees.
        /// </summary>
        [NotNull]
        public ItemMapping<INode, SubtreeArrangement> SubtreeRoutingPolicies
        {
            get { return subtreeRoutingPolicies ?? (subtreeRoutingPolicies = new ItemMapping<INode, SubtreeArrangement>()); }
            set { subtreeRoutingPolicies = value; }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Copies the layout data provided by this instance into the specified <see cref="CopiedLayoutGraph"/> instance 
        /// and configures the specified layout algorithms accordingly.
        /// </summary>
        /// <param name="adapter">The <see cref="CopiedLayoutGraph"/> instance to copy the data into.</param>
        /// <param name="layout">The layout algorithm to configure.</param>
        protected internal override void Apply(LayoutGraphAdapter adapter, ILayoutAlgorithm layout, CopiedLayoutGraph layoutGraph)
        {
            // Reads the backing fields rather than the properties so that Apply does not create
            // empty mappings for settings the caller never touched.
            LayoutData.SetupItemMapping<INode, double>(adapter, layout, AspectRatioTreeLayout.SubtreeAspectRatioDpKey, subtreeAspectRatios);
            LayoutData.SetupItemMapping<INode, RootPlacement>(adapter, layout, AspectRatioTreeLayout.RootPlacementDpKey, rootPlacements);
            LayoutData.SetupItemMapping<INode, SubtreeArrangement>(adapter, layout, AspectRatioTreeLayout.SubtreeRoutingPolicyDpKey, subtreeRoutingPolicies);
        }
        #endregion
    }
}
