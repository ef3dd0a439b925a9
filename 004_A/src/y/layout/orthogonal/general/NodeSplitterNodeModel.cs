/*
 * Simple grid model: it marks no node as a grid node, gives every node a 0 by 0 box, and uses grid
 * 1, minimum arc distance 1 and no reversed embeddings. Only setGridRect needs the representation,
 * and it reports whether a node is real. Calling it before Representation is set throws a null
 * reference exception.
 */
namespace y.layout.orthogonal.general
{
    sealed class NodeSplitterNodeModel : GridModel
    {
        private OrthogonalRepresentation representation;
        public bool IsSimpleModel
        {
            get { return true; }
        }
        public OrthogonalRepresentation Representation
        {
            set { this.representation = value; }
        }
        public bool setGridRect(Node n)
        {
            return representation.IsRealNode(n);
        }
        public int getGridWidth(Node n)
        {
            return 0;
        }
        public int getGridHeight(Node n)
        {
            return 0;
        }
        public bool isGridNode(Node n)
        {
            return false;
        }
        public double Grid
        {
            get { return 1d; }
        }
        public int MinArcDist
        {
            get { return 1; }
        }
        public bool reverseEmbeddings()
        {
            return false;
        }
        public int differentDist(Node n)
        {
            return 0;
        }
        public int getBoundedEnd(Node n)
        {
            return 0;
        }
        public void cleanup()
        {
        }
        public NodeSplitterNodeModel()
        {
        }
    }
}
