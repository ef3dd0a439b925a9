/*
 * Stores an orientation for a planar graph: a direction code per edge in an edge map (0 none, 1
 * outgoing, 2 incoming) and, per node, a container made on demand holding the first incoming and
 * first outgoing edge. Attaching it with a(YdU) registers it as a listener, so that kh keeps each
 * edge's reverse in the opposite direction. Callers read directions through the view from e(),
 * test the st property with r, and rebuild first edges with Lv(tK, tK); l releases both maps.
 */
namespace r
{
	internal sealed class YRU : Ysd
	{
        /// <summary>
        /// Per-node qMe containers, created on first access by GetContainer.
        /// </summary>
        protected tN nodeData;
        /// <summary>
        /// Direction code per edge, read by a(Yz) and written by Lv(Yz, int).
        /// </summary>
        protected tL edgeDirections;
        protected YdU planarInformation;
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;

        public YRU(zaldaNia.jalsaTro.Algorithms.Graph g)
        {
            planarInformation = null;
            graph = null;
            graph = g;
            nodeData = g.xm();
            edgeDirections = g.xY();
        }

        public void a(YdU planarInfo)
        {
            planarInformation = planarInfo;
            // From here on the planar information calls back kh and kL.
            planarInfo.b(this);
        }

        // releases the node and edge maps
        public void l()
        {
            graph.Pr(nodeData);
            graph.PE(edgeDirections);
        }

        // sets the first incoming edge of a node
        public void Lv(tK v, Yz first)
        {
            GetContainer(v).SetFirstIn(first);
        }

        // sets the first outgoing edge of a node
        public void s(tK v, Yz first)
        {
            GetContainer(v).SetFirstOut(first);
        }

        // returns the first incoming edge of a node
        public Yz a(tK v)
        {
            return GetContainer(v).GetFirstIn();
        }

        // returns the first outgoing edge of a node
        public Yz l(tK v)
        {
            return GetContainer(v).GetFirstOut();
        }

        public int a(Yz y)
        {
            return edgeDirections.K(y);
        }

        public void Lv(Yz y, int direction)
        {
            edgeDirections.K(y, direction);
        }

        public void kh(Yz e, YKo[] oldPath, YKo[] newPath)
        {
            // Gives the reverse edge ur(e) the flipped direction of e: 1 becomes 2, 2 becomes 1,
            // and 0 stays 0.
            int edgeDir = edgeDirections.K(e);
            edgeDirections.K(planarInformation.ur(e), ReverseDirection(edgeDir));
        }

        /// <summary>
        /// Nothing is done for this callback.
        /// </summary>
        public void kL(Yz e, YKo[] oldPath, YKo[] newPath)
        {
        }

        public Yo e()
        {
            // Each call makes a new view over the live map, so later direction changes show
            // through it.
            return new DirectionProvider(this);
        }

        // returns true iff there is exactly one source and one sink
        public bool r()
        {
            int sinks = 0;
            int sources = 0;
            for (tE nIter = graph.xh(); nIter.I; nIter.X())
            {
                // Only codes 1 and 2 are counted; a node with no directed edges, or with both
                // kinds, is neither a source nor a sink.
                int numOutEdges = 0;
                int numInEdges = 0;
                tK v = nIter.J;
                for (tY eIter = v.SI(); eIter.I; eIter.X())
                {
                    int edgeDir = a(eIter.C);
                    if (edgeDir == 1)
                    {
                        numOutEdges++;
                    }
                    else if (edgeDir == 2)
                    {
                        numInEdges++;
                    }
                }
                if (numOutEdges == 0 && numInEdges > 0)
                {
                    sinks++;
                }
                else if (numOutEdges > 0 && numInEdges == 0)
                {
                    sources++;
                }
            }
            // Example: the path a->b->c has one source a and one sink c, so the result is true; an
            // extra separate directed edge adds a source and a sink and makes it false.
            return sinks == 1 && sources == 1;
        }

        // recomputes the first incoming and first outgoing edges of all nodes but the two given ones
        public void Lv(tK n1, tK n2)
        {
            zaldaNia.jalsaTro.Algorithms.Graph g = planarInformation.k();
            for (tE nodeIter = g.xh(); nodeIter.I; nodeIter.X())
            {
                tK node = nodeIter.J;
                if (node == n1 || node == n2)
                {
                    continue;
                }
                tY eIter = node.SI();
                // Same run-start search as in the reducer: undirected edges are skipped to get
                // dir1, then the first dir2 edge and the dir1 edge after it become the node's
                // first edges for their directions.
                while (eIter.I && edgeDirections.K(eIter.C) == 0)
                {
                    eIter.QS();
                }
                int dir1 = edgeDirections.K(eIter.C);
                int dir2 = dir1 == 2 ? 1 : 2;
                while (eIter.I && edgeDirections.K(eIter.C) != dir2)
                {
                    eIter.QS();
                }
                if (edgeDirections.K(eIter.C) == 2)
                {
                    Lv(node, eIter.C);
                }
                else
                {
                    s(node, eIter.C);
                }
                while (eIter.I && edgeDirections.K(eIter.C) != dir1)
                {
                    eIter.QS();
                }
                if (edgeDirections.K(eIter.C) == 2)
                {
                    Lv(node, eIter.C);
                }
                else
                {
                    s(node, eIter.C);
                }
            }
        }

        // return a string listing the first incoming and outgoing edges of each node
        public string q()
        {
            var sb = new System.Text.StringBuilder("\n");
            tE nodeIter = planarInformation.k().xh();
            while (nodeIter.I)
            {
                tK node = nodeIter.J;
                sb.Append("Node: " + node + " First Incoming: " + a(node) + " First Outgoing: " + l(node) + "\n");
                nodeIter.X();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Any code other than 0, 1 or 2 maps to -1.
        /// </summary>
        private static int ReverseDirection(int current)
        {
            switch (current)
            {
                case 1:
                    return 2;

                case 0:
                    return 0;

                case 2:
                    return 1;
            }
            return -1;
        }

        protected qMe GetContainer(tK v)
        {
            // A node seen for the first time gets an empty container, so its first in and first
            // out read as null.
            qMe e = (qMe)nodeData.g(v);
            if (e == null)
            {
                e = CreateContainer();
                nodeData.g(v, e);
            }
            return e;
        }

        protected qMe CreateContainer()
        {
            return new qMe();
        }

        private sealed class DirectionProvider : Et
        {
            private readonly YRU owner;
            public DirectionProvider(YRU u)
            {
                owner = u;
            }
            public override int K(object pa)
            {
                return owner.a((Yz)pa);
            }
        }

        // stores the first incoming and first outgoing edge at a node
        public sealed class qMe
        {
			private Yz firstIn;
			private Yz firstOut;
			internal void SetFirstIn(Yz edge)
			{
				firstIn = edge;
			}
			internal void SetFirstOut(Yz edge)
			{
				firstOut = edge;
			}

			internal Yz GetFirstIn()
			{
				return firstIn;
			}
			internal Yz GetFirstOut()
			{
				return firstOut;
			}
        }
	}
}
