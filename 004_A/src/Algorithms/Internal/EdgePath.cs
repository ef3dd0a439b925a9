/*
 * Holds an ordered list of edges with an integer cost and an optional limit that starts at 10,
 * plus a text form for debugging.
 */
namespace Algorithms.Internal
{
    internal sealed class EdgePath
    {
        private int cost;
        private int? limit;
        private EdgeList edges;

        public EdgePath()
        {
            limit = 10;
            edges = new EdgeList();
        }

        public int? Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        public int Cost
        {
            get { return cost; }
            set { cost = value; }
        }

        public void Add(Edge edge)
        {
            edges.Add(edge);
        }

        public EdgeCursor GetEdgeCursor()
        {
            return edges.GetEdgeCursor();
        }

        /// <summary>
        /// Counts the edges other than the first and last: four edges give 2, while one edge gives
        /// -1 and an empty path gives -2.
        /// </summary>
        public int GetInnerEdgeCount()
        {
            return edges.Count - 2;
        }

        /// <summary>
        /// Lists the edges separated by spaces, then "=cost[limit]"; for edges printing as e1 and
        /// e2 with cost 3, this gives "e1 e2 =3[10]". A null limit prints as "[]".
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            for (EdgeCursor cursor = GetEdgeCursor(); cursor.Ok; cursor.Next())
            {
                text = string.Concat(text, cursor.Edge, " ");
            }
            text = string.Concat(new object[] { text, "=", cost, "[", limit, "]" });
            return text;
        }
    }
}
