using Algorithms = zaldaNia.Algorithms;
namespace zaldaNia.Layout.Multipage
{
    /// <summary>
    /// Wraps the page graphs of a split and forwards every element info lookup to one manager
    /// shared by all pages.
    /// </summary>
    public class MultiPageLayoutResult : IElementInfoManager
    {
        private ObjectArrayList pages;
        private IElementInfoManager infoManager;
        /// <summary>
        /// The parameterless form yields zero pages and an info manager that answers every lookup
        /// with null.
        /// </summary>
        internal MultiPageLayoutResult() : this(new ObjectArrayList(0), new NullElementInfoManager())
        {
        }

        internal MultiPageLayoutResult(ObjectArrayList pageList, IElementInfoManager elementInfoManager)
        {
            pages = pageList;
            infoManager = elementInfoManager;
        }

        /// <summary>
        /// Returns the number of pages that resulted from splitting the graph.
        /// </summary>
        public virtual int PageCount() {
            return pages.Count;
        }

        /// <summary>
        /// Returns the graph of the specified page.
        /// </summary>
        public virtual LayoutGraph GetPage(int pageNo) {
            // Only IndexOutOfRangeException is rethrown with the index and page count; any other
            // exception from the list passes through unchanged.
            try {
                return (LayoutGraph) pages[pageNo];
            }
            catch (System.IndexOutOfRangeException) {
                throw new System.IndexOutOfRangeException("Index: " + pageNo + ", Size: " + pages.Count);
            }
        }
   
        /// <summary>
        /// Returns the edge info for the given edge.
        /// </summary>
        /// <param name="edge">The edge to retrieve the edge info for.
        /// </param>
        public virtual IEdgeInfo GetEdgeInfo(Algorithms.Edge edge) {
            return infoManager.GetEdgeInfo(edge);
        }

     
        /// <summary>
        /// Returns the node info for the given node.
        /// </summary>
        /// <param name="node">The node to retrieve the node info for.
        /// </param>
        public virtual INodeInfo GetNodeInfo(Algorithms.Node node) {
            return infoManager.GetNodeInfo(node);
        }

        /// <summary>
        /// Returns the node label info for the given node label.
        /// </summary>
        /// <param name="nodeLabelLayout">The nodeLabelLayout to retrieve the node label info for.
        /// </param>
        public virtual INodeLabelInfo GetNodeLabelInfo(INodeLabelLayout nodeLabelLayout) {
            return infoManager.GetNodeLabelInfo(nodeLabelLayout);
        }
     
        /// <summary>
        /// Returns the edge label info for the given edge label.
        /// </summary>
        /// <param name="edgeLabelLayout">The edgeLabelLayout to retrieve the edge label info for.
        /// </param>
        public virtual IEdgeLabelInfo GetEdgeLabelInfo(IEdgeLabelLayout edgeLabelLayout) {
            return infoManager.GetEdgeLabelInfo(edgeLabelLayout);
        }
    
      /// <summary>
      /// Null object, so a result without real element info can still be queried without null
      /// checks on the manager itself.
      /// </summary>
      private sealed class NullElementInfoManager : IElementInfoManager
      {
        public NullElementInfoManager() {
          }

        public INodeInfo GetNodeInfo(Algorithms.Node node) { return null; }
        public IEdgeInfo GetEdgeInfo(Algorithms.Edge edge) { return null; }
        public INodeLabelInfo GetNodeLabelInfo(INodeLabelLayout nodeLabelLayout) { return null; }
        public IEdgeLabelInfo GetEdgeLabelInfo(IEdgeLabelLayout edgeLabelLayout) { return null; }
      }
    }
}
