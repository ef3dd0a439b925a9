/*
 * Builds a tree of exm items over a Graph and keeps a two-way link between graph nodes and tree
 * items. H creates each item and, when the item has a node, records node → item in the TO table u,
 * so a(WC) can look the item up later; a(exm) reads the node back from the item itself. en sets
 * the root bxh, creating an empty item when given null, and m clears it. exN builds a tree this
 * way: it constructs one, calls en, then adds children through H.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace m
{
	internal sealed class exB : eKm
	{
		/// <summary>
		/// Set by a(Graph); the Graph constructor does this after this() has created u.
		/// </summary>
		protected Graph bwu = null;

        /// <summary>
        /// Node → item table. Every constructor path creates it, because the Graph constructor
        /// chains to this() first.
        /// </summary>
        protected TH u = null;

        public exB() : base()
        {
            u = new TO();
        }

		public exB(Graph graph) : this()
		{
			this.a(graph);
		}
		
		public void G()
		{
		}
		
		public exm FR(exm parent, WC node)
		{
            return this.H(parent, null, node);
		}

        /// <summary>
        /// The new item is registered in u only when node is non-null, so an item built with a null
        /// node, such as the default root from en(null), cannot be found through a(WC).
        /// </summary>
        public exm H(exm parent, eB list, WC node)
        {
            exm ret = new exm(parent, list, node);

            if (node != null)
            {
                this.FR(node, ret);
            }

            return ret;
        }
		
		public void m()
		{
			bxh = null;
		}

        public void q()
        {
        }
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Graph graph)
		{
			this.bwu = graph;
		}
		
		/// <summary>
		/// A null root is replaced by a fresh item with no parent, list or node.
		/// </summary>
		public void en(exm root)
		{
			if(root == null)
			{
				bxh = H(null, null, null);
			}
			else
			{
				bxh = root;
			}
		}
		
		//Mapping...
		public void FR(WC node, exm item)
		{
			u.V(node, item);
		}
		
		//Read mapping...
		public exm a(WC node)
		{
			return (exm) u.Pz(node);
		}
		
		public WC a(exm item)
		{
			return item.a();
		}
		
		public override string ToString()
		{
			return exU.m(this);
		}

		/// <summary>
		/// Walks the collection that u.gh() yields and calls F on each node whose p is null.
		/// </summary>
		public void r()
		{
			Wq nodes = ((WG) u.gh()).g();
			while(nodes.s)
			{
				WC node = (WC) nodes.y();
				if(node.p == null)
				{
					nodes.F();
				}
			}
		}

        /// <summary>
        /// On the first pass counter is 0, so the test in state 10 reduces to seed ^ key being 85:
        /// then the result is DateTime.Now, otherwise default(DateTime).
        /// </summary>
        internal static System.DateTime h(int key, char seed)
        {
            System.DateTime result = default(System.DateTime);
            int counter = 0;
            int state = 0;
            char[] first = JG.yO;
            char[] second = eHz.yh;

            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 4:
                    case 5:
                        {
                            counter = 0;
                            state = 10;
                            break;
                        }
                    case 10:
                        {
                            if (((seed ^ key) - 85 ^ counter) == 0)
                            {
                                state = 8;
                            }
                            else
                            {
                                state = 1;
                            }
                            break;
                        }
                    case 1:
                        {
                            result = default(System.DateTime);
                            state = 2;
                            break;
                        }
                    case 8:
                        {
                            result = System.DateTime.Now;
                            state = 2;
                            break;
                        }
                    case 2:
                        {
                            counter++;
                            int low = 329;
                            int high = 595;
                            // high - low * 4 is 595 - 1316 = -721, which is below 2380, so state 2
                            // always moves to state 6 and returns after a single pass; states 11
                            // and 9 are not reached from here.
                            if (2380 > high - low * 4)
                            {
                                state = 6;
                            }
                            else
                            {
                                state = 11;
                            }
                            break;
                        }
                    case 6:
                        {
                            return result;
                        }
                    case 11:
                        {
                            state = first[42] - 20922;
                            break;
                        }
                    case 9:
                        {
                            state = second[50] - 57173;
                            break;
                        }
                    default:
                        {
                            state = 4;
                            break;
                        }
                }
            }
        }
    }
}//package
