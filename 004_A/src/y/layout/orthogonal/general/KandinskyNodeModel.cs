/*
 * Grid model that gives every real node the same square box and works out one grid spacing for the
 * whole graph. The Representation setter must run first. It sizes each real node at 1.5 times d in
 * both directions and folds each node's side distribution entries into m. After that, the grid is
 * 2 times m, differentDist and getBoundedEnd both return m, and every node spans p grid units each
 * way.
 */
using System;

namespace y.layout.orthogonal.general
{
    sealed class KandinskyNodeModel : GridModel
    {
        private OrthogonalRepresentation representation;
        /// <summary>
        /// Grid width and height for every node. It stays 0 until the Representation setter sets it
        /// to 2.
        /// </summary>
        int p;
        int d;
        /// <summary>
        /// Starts at 1 in the setter and is then combined with entries 0 and 2 of all four sides of
        /// every real node.
        /// </summary>
        int m;
        public KandinskyNodeModel(int d)
        {
            this.d = d;
        }
        public bool IsSimpleModel
        {
            get { return false; }
        }
        public OrthogonalRepresentation Representation
        {
            set
            {
                DebugTrace.Log(this, "Kandinsky Node Model !");
                this.representation = value;
                m = 1;
                var layoutGraph = (LayoutGraph)value.GetGraph();
                for (var nc = value.GetGraph().GetNodeCursor(); nc.Ok; nc.Next())
                {
                    var n = nc.Node;
                    if (!value.IsRealNode(n))
                        continue;
                    // Every real node gets the same size: with d 10 it is 15 by 15.
                    layoutGraph.SetSize(nc.Node, d * 1.5, d * 1.5);
                    var getDir = value.GetSideDistribution(n);
                    m = KandinskyNodeModel.max(m, getDir[0][0], '\u00D5', 244);
                    m = KandinskyNodeModel.max(m, getDir[1][0], '\u0223', 514);
                    m = KandinskyNodeModel.max(m, getDir[2][0], 'U', 116);
                    m = KandinskyNodeModel.max(m, getDir[3][0], '\u033F', 798);
                    m = KandinskyNodeModel.max(m, getDir[0][2], '\u00F9', 216);
                    m = KandinskyNodeModel.max(m, getDir[1][2], '\u0250', 625);
                    m = KandinskyNodeModel.max(m, getDir[2][2], '\u011E', 319);
                    // The last of the eight entries is combined through Math.Max directly.
                    m = global::System.Math.Max(m, getDir[3][2]);
                }
                p = 2;
            }
        }
        public bool setGridRect(Node n)
        {
            return this.representation.IsRealNode(n);
        }
        public int getGridWidth(Node n)
        {
            return p;
        }
        public int getGridHeight(Node n)
        {
            return p;
        }
        public bool isGridNode(Node n)
        {
            return this.setGridRect(n);
        }
        public double Grid
        {
            // Spacing grows with m: for m 3 the grid is 6.
            get { return 2 * m; }
        }
        public int MinArcDist
        {
            get { return 2; }
        }
        public bool reverseEmbeddings()
        {
            // Of the three node models in this namespace, only this one asks for reversed
            // embeddings.
            return true;
        }
        public int differentDist(Node n)
        {
            return m;
        }
        public int getBoundedEnd(Node n)
        {
            return m;
        }
        public void cleanup()
        {
        }
        internal static int max(int max, int m, char r, short i)
        {
            int result = 0;
            int k = 0;
            int state = 9;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 8:
                        return result;
                    case 1:
                    case 2:
                        if (((i ^ r) - 33 ^ k) == 0)
                            state = FlowTableA.Bytes[7];
                        else
                            state = FlowTableA.Bytes[19];
                        break;
                    case 3:
                        result = max;
                        state = FlowTableB.Chars[149] - 61734;
                        break;
                    case 5:
                        state = FlowTableE.Chars[589] - 11579;
                        break;
                    case 6:
                    case 10:
                        result = Math.Max(max, m);
                        state = FlowTableC.Ints[4] - 33064;
                        break;
                    case 7:
                        state = 2;
                        break;
                    case 9:
                        k = 0;
                        state = 2;
                        break;
                    case 11:
                        k++;
                        state = 0;
                        break;
                    default:
                        state = 9;
                        break;
                }
            }
        }
    }
}
