/*
 * Grid model that gives each real node a box sized by its side capacities. The Representation
 * setter must run first: it works out a grid dimension for each real node, stores it in a node map
 * and sets the node's layout size. getGridWidth and getGridHeight read that map, and cleanup
 * disposes of it.
 */
namespace y.layout.orthogonal.general
{
    sealed class BigNodeModel : GridModel
    {
        OrthogonalRepresentation representation;
        /// <summary>
        /// Holds a GridDimension only for real nodes, written by the Representation setter.
        /// </summary>
        INodeMap data;
        int gridsize;
        public BigNodeModel(int gridsize)
        {
            this.gridsize = gridsize;
        }
        public OrthogonalRepresentation Representation
        {
            set
            {
                DebugTrace.Log(this, "Big Node Model !");
                representation = value;
                var layoutGraph = (LayoutGraph)value.GetGraph();
                data = value.GetGraph().CreateNodeMap();
                for (var nc = value.GetGraph().GetNodeCursor(); nc.Ok; nc.Next())
                {
                    var node = nc.Node;
                    if (!value.IsRealNode(node))
                        continue;
                    GridDimension dim;
                    var sides = value.GetSideCapacity(node);
                    // A node with capacity of at most 1 on every side keeps a 0 by 0 box.
                    // Otherwise height is the larger of capacities 1 and 3, less one, and width is
                    // the larger of capacities 0 and 2, less one. Example: capacities {3, 2, 1, 4}
                    // give width 2 and height 3.
                    if (sides[0] > 1 || sides[1] > 1 || sides[2] > 1 || sides[3] > 1)
                    {
                        var height = sides[1] > sides[3] ? sides[1] : sides[3];
                        var width = sides[0] > sides[2] ? sides[0] : sides[2];
                        if (height > 0)
                            height--;
                        if (width > 0)
                            width--;
                        dim = new GridDimension(width, height);
                    }
                    else
                    {
                        dim = new GridDimension(0, 0);
                    }
                    data.Set(node, dim);
                    // Layout size is grid units times gridsize plus half a grid, halved with
                    // integer division. Example: with gridsize 10, a 2 by 3 box becomes 25 by 35.
                    layoutGraph.SetSize(node, dim.width * gridsize + gridsize / 2,
                                              dim.height * gridsize + gridsize / 2);
                }
            }
        }
        public bool IsSimpleModel
        {
            get { return false; }
        }
        public bool setGridRect(Node v)
        {
            return representation.IsRealNode(v);
        }
        public int getGridWidth(Node v)
        {
            var dim = (GridDimension)data.Get(v);
            return dim.width;
        }
        public int getGridHeight(Node v)
        {
            var dim = (GridDimension)data.Get(v);
            return dim.height;
        }
        public bool isGridNode(Node v)
        {
            return setGridRect(v);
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
        public int differentDist(Node v)
        {
            return 0;
        }
        public int getBoundedEnd(Node v)
        {
            return 0;
        }
        public void cleanup()
        {
            // Disposes of the node map created in the Representation setter.
            representation.GetGraph().DisposeNodeMap(data);
        }
    }
}
