/*
 * Three CYs implementations answer per-node questions about a zE model. Each is set up by dy,
 * which must run before the node queries. CYR gives every node for which model.uy holds a pair of
 * grid counts from the four uW counts. It stores the pairs in sizes, passes grid-scaled values to
 * H on the graph, and hands sizes back through su. CYl answers 0 or false to the size queries and
 * true to dx. CYd passes the same 1.5-grid values for every such node and reports a maxCount
 * folded from the uD arrays.
 */
namespace H
{
    using System;
    using zaldaNia.jalsaTro.Algorithms;

    sealed class CYR : CYs
    {
        zE model;
        YG sizes;
        int gridSize;
        public CYR(int gridSize)
        {
            this.gridSize = gridSize;
        }

        public void dy(zE a)
        {
            Yf.a(this, "Big Node Model !");
            model = a;
            Ys mod = (Ys)a.p();
            sizes = a.p().AH();
            YK chk = a.p().z();
            while(chk.g)
            {
                Ya n = chk.u;
                if(a.uy(n))
                {
                    sR dim;
                    int[] qty = a.uW(n);
                    // A node keeps (0,0) unless some count exceeds 1. Otherwise each value is the
                    // larger of two opposite counts minus one: counts {3,1,2,4} give wi = 3 - 1 =
                    // 2 and he = 4 - 1 = 3.
                    if(qty[0] > 1 || qty[1] > 1 || qty[2] > 1 || qty[3] > 1)
                    {
                        int he = qty[1] > qty[3] ? qty[1] : qty[3];
                        int wi = qty[0] > qty[2] ? qty[0] : qty[2];

                        // These checks keep a zero maximum at 0 instead of -1.
                        if(he > 0)
                        {
                            he--;
                        }
                        if(wi > 0)
                        {
                            wi--;
                        }

                        dim = new sR(wi,he);
                    }
                    else
                    {
                        dim = new sR(0,0);
                    }

                    sizes.I(n,dim);

                    // gridSize / 2 is integer division, so gridSize 10 and gridSize 11 both add 5.
                    // A component of 2 with gridSize 10 becomes 25.
                    mod.H(n,dim.t * gridSize + gridSize/2,dim.Q * gridSize + gridSize/2);
                }
                chk.e();
            }
        }

        public bool dx()
        {
            return false;
        }

        public bool gn(Ya a)
        {
            return model.uy(a);
        }

        /// <summary>
        /// Reads the pair stored by dy; only nodes for which uy held at that time have one.
        /// </summary>
        public int gA(Ya a)
        {
            sR score = (sR)sizes.D(a);
            return score.t;
        }

        public int gc(Ya a)
        {
            sR score = (sR)sizes.D(a);
            return score.Q;
        }

        public bool gJ(Ya a)
        {
            return gn(a);
        }

        public double d3()
        {
            return 1;
        }

        public int d4()
        {
            return 1;
        }

        public bool sl()
        {
            return false;
        }

        public int gQ(Ya a)
        {
            return 0;
        }

        public int gy(Ya a)
        {
            return 0;
        }

        /// <summary>
        /// Passes the sizes map to vy on the model's graph, so it depends on dy having filled
        /// sizes.
        /// </summary>
        public void su()
        {
            model.p().vy(sizes);
        }
    }

    /// <summary>
    /// Every size query answers 0 and gJ answers false; gn still defers to the model.
    /// </summary>
    sealed class CYl : CYs
    {
        zE model;

        public bool dx()
        {
            return true;
        }

        public void dy(zE a)
        {
            model = a;
        }

        public bool gn(Ya a)
        {
            return model.uy(a);
        }

        public int gA(Ya a)
        {
            return 0;
        }

        public int gc(Ya a)
        {
            return 0;
        }

        public bool gJ(Ya a)
        {
            return false;
        }

        public double d3()
        {
            return 1;
        }

        public int d4()
        {
            return 1;
        }

        public bool sl()
        {
            return false;
        }

        public int gQ(Ya a)
        {
            return 0;
        }

        public int gy(Ya a)
        {
            return 0;
        }

        public void su()
        {
        }
    }

    sealed class CYd : CYs
    {
        zE model;
        int nodeSize;
        int gridSize;
        int maxCount;

        public CYd(int gridSize)
        {
            this.gridSize = gridSize;
        }

        public bool dx()
        {
            return false;
        }

        public void dy(zE a)
        {
            Yf.a(this, "Kandinsky Node Model !");
            model = a;
            // maxCount starts at 1 and is folded through entries [0] and [2] of the four uD rows,
            // so each row needs at least three entries.
            maxCount = 1;
            Ys mod = (Ys)a.p();
            YK chk = a.p().z();
            while(chk.g)
            {
                Ya na = chk.u;
                if(a.uy(na))
                {
                    // Every node for which uy holds gets the same pair, 1.5 grid units each: 15
                    // and 15 for gridSize 10.
                    mod.H(chk.u,gridSize * 1.5,gridSize * 1.5);
                    int[][] rty = a.uD(na);
                    maxCount = xU.At.r(maxCount,rty[0][0],684,715);
                    maxCount = xU.At.r(maxCount,rty[1][0],78,41);
                    maxCount = xU.At.r(maxCount,rty[2][0],183,208);
                    maxCount = xU.At.r(maxCount,rty[3][0],139,236);
                    maxCount = xU.At.r(maxCount,rty[0][2],758,657);
                    maxCount = xU.At.r(maxCount,rty[1][2],28,123);
                    maxCount = xU.At.r(maxCount,rty[2][2],358,257);
                    maxCount = System.Math.Max(maxCount,rty[3][2]);
                }
                chk.e();
            }
            // nodeSize is fixed at 2 whatever the counts are.
            nodeSize = 2;
        }

        public bool gn(Ya a)
        {
            return model.uy(a);
        }

        public int gA(Ya a)
        {
            return nodeSize;
        }

        public int gc(Ya a)
        {
            return nodeSize;
        }

        public bool gJ(Ya a)
        {
            return gn(a);
        }

        /// <summary>
        /// Twice maxCount: 6 when maxCount ends at 3.
        /// </summary>
        public double d3()
        {
            return 2 * maxCount;
        }

        public int d4()
        {
            return 2;
        }

        public bool sl()
        {
            return true;
        }

        public int gQ(Ya a)
        {
            return maxCount;
        }

        public int gy(Ya a)
        {
            return maxCount;
        }

        public void su()
        {
        }
    }
}
