/*
 * Supplies node models that answer per-node queries through the YRv-style members of YRV, plus
 * helpers around them. YRB, YRj, YRq and YRa each need the layout data through a8 before their
 * queries are used. YRq and YRa derive port counts and grid sizes in a8, and YRa also reads the
 * per-node distances that YRh publishes under the key MIN_DIST_DP_KEY. YRh enlarges nodes by
 * padded minimum distances, and its e method later shrinks them back, moves them and shifts edge
 * ends using directions it recorded just before. YRf is a mutable int pair that YRa uses for
 * per-node sizes and offsets. The part of YRM shown here keeps edge groups, three-part edge traces
 * and a listener list that it notifies about edges and their parts.
 */
using System;
using System.Collections;

namespace r
{
    /// <summary>
    /// Mutable pair of ints: h holds the value passed as width and J the value passed as height,
    /// while a() returns J and b() returns h, so YRf(4, 7) answers b() = 4 and a() = 7.
    /// </summary>
    internal sealed class YRf : ICloneable
    {
        public int J;

        public int h;

        public YRf() : this(0, 0)
        {
        }

        public YRf(int width, int height)
        {
            h = width;
            J = height;
        }

        
        public int a()
        {
            return J;
        }

        
        public int b()
        {
            return h;
        }

        
        /// <summary>
        /// Returns a fresh YRf with the same values, so changing the copy leaves this one
        /// unchanged.
        /// </summary>
        public YRf c()
        {
            return new YRf(h, J);
        }

        
        /// <summary>
        /// Copies both fields from other through its accessors; passing this itself is harmless,
        /// because each field is read before it is written.
        /// </summary>
        public void a(YRf other)
        {
            h = other.b();
            J = other.a();
        }

        public void Ld(int width, int height)
        {
            h = width;
            J = height;
        }

        /// <summary>
        /// Same as the int overload, except that each value passes through tP.MR first.
        /// </summary>
        public void Ld(double width, double height)
        {
            h = tP.MR(width);
            J = tP.MR(height);
        }

        /// <summary>
        /// Combines h and then J with seed 23 and factor 37, which matches Equals comparing the
        /// same two fields; for h = 2 and J = 3 the hash is (23*37+2)*37+3 = 31564.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 23;
            hash = 37*hash + h;
            hash = 37*hash + J;
            return hash;
        }

        /// <summary>
        /// Equal only to another YRf with the same h and J; null and objects of other types give
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (obj is YRf)
            {
                YRf other = (YRf) obj;
                if (other.b() != h)
                {
                    return false;
                }
                return other.a() == J;
            }
            return false;
        }

        public override string ToString()
        {
            object text = tK.bK.bU.m<Type>(Vf.A<object>(this, 604, 554), 517, 638);
            return string.Concat(new object[]
                                     {
                                         text,
                                         "[width=",
                                         h,
                                         ",height=",
                                         J,
                                         "]"
                                     });
        }

        /// <summary>
        /// Gives the same independent copy as c(), but typed as object to satisfy ICloneable.
        /// </summary>
        public object Clone()
        {
            YRf copy = new YRf();
            copy.h = b();
            copy.J = a();
            return copy;
        }

        /// <summary>
        /// Runs a loop driven by an integer state, where several branches read the next state from
        /// entries of the shared tables; the method returns result once the state reaches 1, 4 or
        /// 7.
        /// </summary>
        internal static double B<T0, T1>(T1 value, T0 provider, int first, int second) where T0 : IFormatProvider where T1 : class
        {
            double result = 0.0;
            int root = 0;
            int accumulator = 0;
            int counter = 0;
            byte[] fallbackTable = Nx.hL;
            byte[] startTable = Vx.aL;
            char[] matchTable = YEi.OL;
            int[] stepTable = YYt.aP;
            int[] parityTable = YwP.L;
            int state = 0;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        counter = 0;
                        state = startTable[197]/8;
                        break;
                    case 1:
                    case 4:
                    case 7:
                        return result;
                    case 2:
                        state = 10;
                        break;
                    case 3:
                    case 5:
                        // value is cast to string through object, so any T1 other than string
                        // raises InvalidCastException here; double.Parse applies provider's format
                        // rules and throws on text it rejects.
                        result = double.Parse((string) (object) value, provider);
                        state = 6;
                        break;
                    case 6:
                        counter++;
                        root = 354;
                        accumulator = root*root;
                        state = stepTable[165] - 52606;
                        break;
                    case 8:
                        accumulator = root + accumulator;
                        state = accumulator%2 != 0 ? 10 : parityTable[102] - 46278;
                        break;
                    case 9:
                        result = 0.43799998446147353;
                        state = 6;
                        break;
                    case 10:
                        state = ((first ^ second) - 1 ^ counter) == 0 ? matchTable[94] - 25722 : 9;
                        break;
                    default:
                        state = fallbackTable[108] - 188;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Node model that answers fixed values: WW follows the layout data's CJ, every size and offset
    /// query gives 0, WA and Lv give false, bg gives 1.0 and bh gives 1.
    /// </summary>
    internal sealed class YRB : YRV
    {
        private YKd layoutData;

        
        public bool a9()
        {
            return true;
        }

        
        /// <summary>
        /// Must run before WW, which otherwise dereferences a null layoutData.
        /// </summary>
        public void a8(YKd data)
        {
            layoutData = data;
        }

        public bool WW(tK node)
        {
            return layoutData.CJ(node);
        }

        public int Wy(tK node)
        {
            return 0;
        }

        public int WX(tK node)
        {
            return 0;
        }

        public bool WA(tK node)
        {
            return false;
        }

        
        public double bg()
        {
            return 1.0;
        }

        
        public int bh()
        {
            return 1;
        }

        public bool Lv()
        {
            return false;
        }

        public int WF(tK node)
        {
            return 0;
        }

        public int WJ(tK node)
        {
            return 0;
        }

        public void LW()
        {
        }
    }

    internal sealed class YRq : YRV
    {
        private YKd layoutData;

        private int sizeUnit;

        private int gridSize;

        private int maxPorts;

        /// <summary>
        /// gridSize is only used in a8, where nodes get 1.5 times it; a gridSize of 10 gives 15.0.
        /// </summary>
        public YRq(int gridSize)
        {
            this.gridSize = gridSize;
        }

        
        public bool a9()
        {
            return false;
        }

        
        /// <summary>
        /// For each node that the layout data's CJ accepts, calls the graph's t with 1.5 times
        /// gridSize for both values and folds that node's [side][0] and [side][2] port counts for
        /// all four sides into maxPorts, which starts at 1. sizeUnit becomes 2 only after the loop,
        /// so Wy and WX return 0 until a8 has run.
        /// </summary>
        public void a8(YKd data)
        {
            tR.X(this, "Kandinsky Node Model !");
            layoutData = data;
            maxPorts = 1;
            // The cast graph and the node cursor both come from data.p(); the cast throws if that
            // object is not a tx.
            tx graph = (tx) data.p();
            tE nodes = data.p().xh();
            while (nodes.I)
            {
                tK node = nodes.J;
                if (data.CJ(node))
                {
                    graph.t(nodes.J, (double) gridSize*1.5, (double) gridSize*1.5);
                    int[][] portCounts = data.Cg(node);
                    maxPorts = YNP.Q(maxPorts, portCounts[0][0], 233, 231);
                    maxPorts = YNP.Q(maxPorts, portCounts[1][0], 559, 545);
                    maxPorts = YNP.Q(maxPorts, portCounts[2][0], 544, 558);
                    maxPorts = YNP.Q(maxPorts, portCounts[3][0], 184, 182);
                    maxPorts = YNP.Q(maxPorts, portCounts[0][2], 365, 355);
                    maxPorts = YNP.Q(maxPorts, portCounts[1][2], 493, 483);
                    maxPorts = YNP.Q(maxPorts, portCounts[2][2], 322, 332);
                    // The eighth count goes through Math.Max directly rather than YNP.Q.
                    maxPorts = Math.Max(maxPorts, portCounts[3][2]);
                }
                nodes.X();
            }
            sizeUnit = 2;
        }

        public bool WW(tK node)
        {
            return layoutData.CJ(node);
        }

        public int Wy(tK node)
        {
            return sizeUnit;
        }

        public int WX(tK node)
        {
            return sizeUnit;
        }

        public bool WA(tK node)
        {
            return WW(node);
        }

        
        /// <summary>
        /// Twice the port count kept by a8, so maxPorts 3 gives 6.0; when no node passes CJ,
        /// maxPorts stays 1 and this gives 2.0.
        /// </summary>
        public double bg()
        {
            return 2*maxPorts;
        }

        
        public int bh()
        {
            return 2;
        }

        public bool Lv()
        {
            return true;
        }

        /// <summary>
        /// Both offsets equal maxPorts for every node, accepted or not.
        /// </summary>
        public int WF(tK node)
        {
            return maxPorts;
        }

        public int WJ(tK node)
        {
            return maxPorts;
        }

        public void LW()
        {
        }
    }

    /// <summary>
    /// Reserves minimum distances around nodes. g enlarges a node and records its padded distances
    /// in nodeMap, which is registered on the graph under M so that other code, such as YRa, can
    /// look them up by key. e is called once afterwards: it records edge directions and end points,
    /// restores each recorded node, and then releases every map.
    /// </summary>
    internal sealed class YRh
    {
        public static readonly string M;

        private tx graph;

        private int gridSize;

        private tN nodeMap;

        /// <summary>
        /// This map and the three below are filled by e for every edge before any node moves, and q
        /// reads them to rebuild edge ends.
        /// </summary>
        private tL sourceDirections;

        private tL targetDirections;

        private tL sourcePoints;

        private tL targetPoints;

        /// <summary>
        /// Creates the four edge maps and the node map through the graph, and registers nodeMap
        /// under M straight away so the distances can be found by key as soon as g stores them.
        /// </summary>
        public YRh(tx graph, int gridSize)
        {
            this.graph = graph;
            this.gridSize = gridSize;
            sourceDirections = graph.xY();
            targetDirections = graph.xY();
            sourcePoints = graph.xY();
            targetPoints = graph.xY();
            nodeMap = graph.xm();
            ((zaldaNia.jalsaTro.Algorithms.Graph) graph).r(M, nodeMap);
        }

        /// <summary>
        /// Builds the padded distances, stores them under the node, then sets the node's size to
        /// the enlarged one from qMw.g. The qMw constructor reads the node's size first, so this
        /// order keeps the unenlarged size for q to restore. Returns null when there is no map.
        /// </summary>
        public qMw g(tK node, double top, double bottom, double left, double right)
        {
            if (nodeMap == null)
            {
                return null;
            }
            qMw distances = new qMw(this, node, top, bottom, left, right);
            nodeMap.g(node, distances);
            graph.r(node, distances.g());
            return distances;
        }

        /// <summary>
        /// Runs only at the end of e, releasing the maps the constructor created and removing the M
        /// key.
        /// </summary>
        private void Cleanup()
        {
            graph.PE(sourceDirections);
            graph.PE(targetDirections);
            graph.PE(sourcePoints);
            graph.PE(targetPoints);
            graph.Pg(M);
            graph.Pr(nodeMap);
        }

        private YKq GetDirection(Yz edge, bool atSource)
        {
            YR points = graph.CS(edge);
            if (!atSource)
            {
                points.y();
            }
            YN first = (YN) points.C();
            YN second = (YN) points.C();
            if (first.V == second.V)
            {
                if (first.S < second.S)
                {
                    return YKq.I;
                }
                return YKq.V;
            }
            if (first.V < second.V)
            {
                return YKq.k;
            }
            return YKq.P;
        }

        /// <summary>
        /// Order matters here: directions and end points of all edges are stored before any node
        /// moves, because q changes node positions and sizes and then rebuilds edge ends from these
        /// stored values. Nodes without a qMw are left untouched, and Cleanup runs last because q
        /// still reads the edge maps.
        /// </summary>
        public void e()
        {
            if (nodeMap != null)
            {
                tY edges = graph.xP();
                while (edges.I)
                {
                    Yz edge = edges.C;
                    sourceDirections.g(edge, GetDirection(edge, true));
                    targetDirections.g(edge, GetDirection(edge, false));
                    sourcePoints.g(edge, graph.Cu(edge));
                    targetPoints.g(edge, graph.CO(edge));
                    edges.X();
                }
                for (tE nodes = graph.xh(); nodes.I; nodes.X())
                {
                    tK node = nodes.J;
                    qMw distances = (qMw) nodeMap.g(node);
                    if (distances != null)
                    {
                        distances.q();
                    }
                }
                Cleanup();
            }
        }

        static YRh()
        {
            M = "MIN_DIST_DP_KEY";
        }

        /// <summary>
        /// Per-node padded distances at indices 0 to 3, read by a, h, c and b, together with the
        /// node's size from before enlargement.
        /// </summary>
        public sealed class qMw
        {
            private tK node;

            private int[] distances;

            private Ya originalSize;

            private readonly YRh owner;

            /// <summary>
            /// Each side value goes through EL.u, tP.MR and YNP.Q with 0. Top and bottom are padded
            /// up to multiples of grid, and if their sum in grid steps is odd, one more grid goes
            /// to the side with the smaller pad (top on a tie); left and right follow the same
            /// rule. With grid 10, top 3 and bottom 0 the pads are 7 and 0, the sum of 10 is one
            /// step, so bottom gains 10, giving 10 and 10. A grid of 0 throws
            /// DivideByZeroException.
            /// </summary>
            public qMw(YRh owner, tK node, double top, double bottom, double left, double right)
            {
                this.owner = owner;
                this.node = node;
                distances = new int[4];
                int topDist = YNP.Q(0, tP.MR(EL.u(top, 'ǫ', 470)), 321, 335);
                int bottomDist = YNP.Q(0, tP.MR(EL.u(bottom, 'Ŵ', 329)), 852, 858);
                int leftDist = YNP.Q(0, tP.MR(EL.u(left, 'ʼ', 641)), 861, 851);
                int rightDist = YNP.Q(0, tP.MR(EL.u(right, 'A', 124)), 738, 748);
                int grid = owner.gridSize;
                int topPad = (topDist%grid == 0) ? 0 : grid - topDist%grid;
                // Same rule as topPad, written with the test inverted.
                int bottomPad = (bottomDist%grid != 0) ? grid - bottomDist%grid : 0;
                if ((topDist + topPad + bottomDist + bottomPad)/grid%2 == 1)
                {
                    if (topPad <= bottomPad)
                    {
                        topPad += grid;
                    }
                    else
                    {
                        bottomPad += grid;
                    }
                }
                int leftPad = (leftDist%grid == 0) ? 0 : grid - leftDist%grid;
                int rightPad = (rightDist%grid == 0) ? 0 : grid - rightDist%grid;
                if ((leftDist + leftPad + rightDist + rightPad)/grid%2 == 1)
                {
                    if (leftPad <= rightPad)
                    {
                        leftPad += grid;
                    }
                    else
                    {
                        rightPad += grid;
                    }
                }
                distances[0] = topDist + topPad;
                distances[1] = bottomDist + bottomPad;
                distances[2] = leftDist + leftPad;
                distances[3] = rightDist + rightPad;
                // Read before g resizes the node, so this holds the size that q restores.
                originalSize = owner.graph.Cy(node);
            }

            
            public int a()
            {
                return distances[0];
            }

            
            public int h()
            {
                return distances[1];
            }

            
            public int c()
            {
                return distances[2];
            }

            
            public int b()
            {
                return distances[3];
            }

            
            /// <summary>
            /// Adds the top and bottom distances to the node's Cw value and the left and right
            /// distances to its CJ value, both read from the graph the node belongs to; CJ 30, Cw
            /// 20 and distances 20, 0, 10, 10 give Ya(50, 40).
            /// </summary>
            public Ya g()
            {
                tx graph = (tx) node.B;
                double width = graph.CJ(node);
                double height = graph.Cw(node);
                for (int index = 0; index < distances.Length; index++)
                {
                    if (index == 0 || index == 1)
                    {
                        height += distances[index];
                    }
                    else
                    {
                        width += distances[index];
                    }
                }
                return new Ya(width, height);
            }

            
            /// <summary>
            /// Undoes the enlargement. It returns early when l() finds no positive distance, since
            /// g then added nothing; otherwise it restores originalSize, moves the location inward
            /// by the left and top distances, and resets each edge end that e recorded for this
            /// node.
            /// </summary>
            public void q()
            {
                if (!l())
                {
                    return;
                }
                YN center = owner.graph.CT(node);
                // CT gives the node's location (its upper-left corner), not its centre. The node
                // was enlarged at that corner by top plus bottom and by left plus right, so the
                // original box sits the left and top distances inside the enlarged one, and the
                // location is moved by exactly those.
                YN newCenter = new YN(center.V + c(), center.S + a());
                owner.graph.r(node, originalSize);
                owner.graph.c(node, newCenter);
                for (tY outEdges = node.SI(); outEdges.I; outEdges.X())
                {
                    Yz edge = outEdges.C;
                    YN point = (YN) owner.sourcePoints.g(edge);
                    YKq direction = (YKq) owner.sourceDirections.g(edge);
                    if (direction.vT(YKq.V))
                    {
                        owner.graph.J(edge, new YN(point.V, point.S + a()));
                    }
                    else if (direction.vT(YKq.I))
                    {
                        owner.graph.J(edge, new YN(point.V, point.S - h()));
                    }
                    else if (direction.vT(YKq.P))
                    {
                        owner.graph.J(edge, new YN(point.V + c(), point.S));
                    }
                    else if (direction.vT(YKq.k))
                    {
                        owner.graph.J(edge, new YN(point.V - b(), point.S));
                    }
                }
                // Target ends get the same shifts as source ends, set through i instead of J.
                for (tY inEdges = node.Sh(); inEdges.I; inEdges.X())
                {
                    Yz edge = inEdges.C;
                    YN point = (YN) owner.targetPoints.g(edge);
                    YKq direction = (YKq) owner.targetDirections.g(edge);
                    if (direction.vT(YKq.V))
                    {
                        owner.graph.i(edge, new YN(point.V, point.S + a()));
                    }
                    else if (direction.vT(YKq.I))
                    {
                        owner.graph.i(edge, new YN(point.V, point.S - h()));
                    }
                    else if (direction.vT(YKq.P))
                    {
                        owner.graph.i(edge, new YN(point.V + c(), point.S));
                    }
                    else if (direction.vT(YKq.k))
                    {
                        owner.graph.i(edge, new YN(point.V - b(), point.S));
                    }
                }
            }

            
            public Ya d()
            {
                return originalSize;
            }

            /// <summary>
            /// True when any of the four distances is positive; all zero means the node kept its
            /// size.
            /// </summary>
            public bool l()
            {
                for (int index = 0; index < distances.Length; index++)
                {
                    if (distances[index] > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Node model like YRB, except that WA follows CJ and Lv is true; sizes and offsets stay 0, bg
    /// is 1.0 and bh is 1.
    /// </summary>
    internal sealed class YRj : YRV
    {
        private YKd layoutData;

        
        public bool a9()
        {
            return true;
        }

        
        public void a8(YKd data)
        {
            tR.X(this, "Point Node Model !");
            layoutData = data;
        }

        public bool WW(tK node)
        {
            return layoutData.CJ(node);
        }

        public int Wy(tK node)
        {
            return 0;
        }

        public int WX(tK node)
        {
            return 0;
        }

        public bool WA(tK node)
        {
            return layoutData.CJ(node);
        }

        
        public double bg()
        {
            return 1.0;
        }

        
        public int bh()
        {
            return 1;
        }

        public bool Lv()
        {
            return true;
        }

        public int WF(tK node)
        {
            return 0;
        }

        public int WJ(tK node)
        {
            return 0;
        }

        public void LW()
        {
        }
    }

    /// <summary>
    /// Node model that works out, in a8, each accepted node's size in grid cells and its offset,
    /// then answers per-node queries from three maps until LW releases them.
    /// </summary>
    internal sealed class YRa : YRV
    {
        private YKd layoutData;

        private tN enabledMap;
        private tN sizeMap;
        private tN offsetMap;

        private int gridUnits;

        private int gridSize;

        public YRa(int gridSize)
        {
            this.gridSize = gridSize;
        }

        
        /// <summary>
        /// Works in two passes. The first pass finds the scale, starting at gridSize, that every
        /// accepted node allows: per node it divides the free half height by the larger port count
        /// of sides 1 and 3, and the free half width by that of sides 0 and 2, after removing the
        /// min-distance padding and the border. That scale fixes gridUnits, and the second pass
        /// stores each node's size in cells and its offset.
        /// </summary>
        public void a8(YKd data)
        {
            tR.X(this, "Prescribed size model !");
            layoutData = data;
            tx graph = (tx) data.p();
            enabledMap = graph.xm();
            sizeMap = graph.xm();
            offsetMap = graph.xm();
            double scale = (double) gridSize;
            // The distance provider is looked up by YRh.M, so nodes padded by YRh have that
            // padding taken off the free half sizes.
            Yo borderProvider = graph.QA(zj.n);
            Yo minDistProvider = graph.QA(YRh.M);
            for (tE nodes = graph.xh(); nodes.I; nodes.X())
            {
                tK node = nodes.J;
                if (!data.CJ(node))
                {
                    // Rejected nodes get false here and no size or offset entry, so only WW has an
                    // answer for them.
                    enabledMap.w(node, false);
                    continue;
                }
                enabledMap.w(node, true);
                int[][] portCounts = data.Cg(node);
                int[] sidePorts = new int[4];
                for (int side = 0; side < 4; side++)
                {
                    int first = portCounts[side][0];
                    int second = portCounts[side][2];
                    // When the two counts differ, the larger one is reduced by 1 minus [side][1]
                    // and passed through YNP.Q with 0; counts 3 and 5 with [side][1] = 0 give 4
                    // before that call. Equal counts are used as they are.
                    if (first != second)
                    {
                        int max = (first < second) ? second : first;
                        sidePorts[side] = YNP.Q(0, max - (1 - portCounts[side][1]), 862, 848);
                    }
                    else
                    {
                        sidePorts[side] = first;
                    }
                }
                int border = 0;
                if (borderProvider != null)
                {
                    border = borderProvider.K(node);
                }
                int top = 0;
                int bottom = 0;
                int left = 0;
                int right = 0;
                if (minDistProvider != null)
                {
                    YRh.qMw distances = (YRh.qMw) minDistProvider.g(node);
                    if (distances != null)
                    {
                        top = distances.a();
                        bottom = distances.h();
                        left = distances.c();
                        right = distances.b();
                    }
                }
                int maxVertical = (sidePorts[1] > sidePorts[3]) ? sidePorts[1] : sidePorts[3];
                int maxHorizontal = (sidePorts[0] > sidePorts[2]) ? sidePorts[0] : sidePorts[2];
                double halfWidth = (graph.CJ(node) - left - right)/2.0;
                double halfHeight = (graph.Cw(node) - top - bottom)/2.0;
                // A border larger than sq.d of the half sizes is replaced by a value derived from
                // sq.d, and the border is then taken off both halves.
                if (border > sq.d(halfWidth, halfHeight, 510, 439))
                {
                    border = tP.MR(YNP.P(sq.d(halfWidth, halfHeight, 483, 426), 943, 929));
                }
                halfWidth -= border;
                halfHeight -= border;
                // Sides without ports keep int.MaxValue here, so they never lower the scale.
                double widthRatio = int.MaxValue;
                double heightRatio = int.MaxValue;
                if (maxVertical > 0)
                {
                    heightRatio = halfHeight/maxVertical;
                }
                if (heightRatio < scale)
                {
                    scale = heightRatio;
                }
                if (maxHorizontal > 0)
                {
                    widthRatio = halfWidth/maxHorizontal;
                }
                if (widthRatio < scale)
                {
                    scale = widthRatio;
                }
            }
            // Guards against a zero scale, which would otherwise divide by zero in 1.0/scale and
            // gridSize/scale below.
            if (scale == 0.0)
            {
                scale = 1.0;
            }
            if (scale > 1.0)
            {
                scale = YNP.P(scale, 171, 165);
            }
            else
            {
                scale = 1.0/EL.u(1.0/scale, '̽', 768);
            }
            // gridUnits is the unit count per grid step at this scale, rounded up, and the scale
            // is then recomputed so that gridUnits units span exactly gridSize; a scale of 4 with
            // gridSize 10 gives Math.Ceiling(2.5) = 3 and a final scale of 10/3.
            gridUnits = tP.MR(Math.Ceiling(gridSize/scale));
            scale = (double) gridSize/(double) gridUnits;
            for (tE nodes = graph.xh(); nodes.I; nodes.X())
            {
                tK node = nodes.J;
                if (!data.CJ(node))
                {
                    continue;
                }
                int border = 0;
                if (borderProvider != null)
                {
                    border = borderProvider.K(node);
                }
                int top = 0;
                int bottom = 0;
                int left = 0;
                int right = 0;
                if (minDistProvider != null)
                {
                    YRh.qMw distances = (YRh.qMw) minDistProvider.g(node);
                    if (distances != null)
                    {
                        top = distances.a();
                        bottom = distances.h();
                        left = distances.c();
                        right = distances.b();
                    }
                }
                // This pass uses the full half sizes, including any YRh padding, for the cell
                // count.
                double halfWidth = graph.CJ(node)/2.0;
                double halfHeight = graph.Cw(node)/2.0;
                // Doubling keeps both cell counts even, so gridWidth*gridUnits/2 below divides
                // without remainder.
                int gridWidth = tP.MR(EL.u(halfWidth/gridSize, 'ÿ', 194))*2;
                int gridHeight = tP.MR(EL.u(halfHeight/gridSize, 'ɱ', 588))*2;
                if (border > sq.d((2.0*halfWidth - left - right)/2.0, (2.0*halfHeight - top - bottom)/2.0, 188, 245))
                {
                    border = tP.MR(YNP.P(sq.d((2.0*halfWidth - left - right)/2.0, (2.0*halfHeight - top - bottom)/2.0, 271, 326), 157, 147));
                }
                // Half the node's span in units, less its half size minus the border converted to
                // units; the two offsets go into the YRf's h and J, which WF and WJ read back.
                int offsetX = tP.MR(gridWidth*gridUnits/2 - YNP.P((halfWidth - border)/scale, 19, 29));
                int offsetY = tP.MR(gridHeight*gridUnits/2 - YNP.P((halfHeight - border)/scale, 208, 222));
                offsetMap.g(node, new YRf(offsetX, offsetY));
                sizeMap.g(node, new YRf(gridWidth, gridHeight));
            }
        }

        
        public bool a9()
        {
            return false;
        }

        /// <summary>
        /// Reads the stored offset; only nodes accepted in a8 have one.
        /// </summary>
        public int WF(tK node)
        {
            YRf offset = (YRf) offsetMap.g(node);
            return offset.h;
        }

        public int WJ(tK node)
        {
            YRf offset = (YRf) offsetMap.g(node);
            return offset.J;
        }

        public bool WW(tK node)
        {
            return enabledMap.w(node);
        }

        /// <summary>
        /// Width in cells from a8, stored in the YRf's h; WX returns the height from J.
        /// </summary>
        public int Wy(tK node)
        {
            YRf size = (YRf) sizeMap.g(node);
            return size.h;
        }

        public int WX(tK node)
        {
            YRf size = (YRf) sizeMap.g(node);
            return size.J;
        }

        public bool WA(tK node)
        {
            return WW(node);
        }

        
        /// <summary>
        /// The unit count per grid step from a8, as a double.
        /// </summary>
        public double bg()
        {
            return (double) gridUnits;
        }

        
        public int bh()
        {
            return 1;
        }

        public bool Lv()
        {
            return true;
        }

        /// <summary>
        /// Releases the three maps, so no per-node query may run after this.
        /// </summary>
        public void LW()
        {
            layoutData.p().Pr(enabledMap);
            layoutData.p().Pr(sizeMap);
            layoutData.p().Pr(offsetMap);
        }
    }

    internal sealed partial class YRM
    {
        private sealed partial class qMK : IComparer
        {
            private readonly tx r;
            
            public qMK(tx graph)
            {
                r = graph;
            }
        }

        private sealed partial class qMh : IComparer
        {
            private readonly tx f;
            
            public qMh(tx graph)
            {
                f = graph;
            }
        }

        public sealed partial class qMA
        {
            internal zN l;

            internal tK v;

            private readonly YRM T;

            /// <summary>
            /// Starts with two empty edge lists. j(edge) appends to u, which e() lists and r()
            /// counts; r(edge) appends to G, which i() lists and j() counts. Because the names
            /// cross over, r() counts the list that r(edge) does not fill.
            /// </summary>
            public qMA(YRM owner, tK node, zN info)
            {
                T = owner;
                u = new td();
                G = new td();
                l = info;
                v = node;
            }

            
            public zN b()
            {
                return l;
            }

            
            /// <summary>
            /// Builds a new list on every call, holding u's edges followed by G's; f() iterates
            /// such a list.
            /// </summary>
            public td h()
            {
                td edges = new td();
                edges.P(e());
                edges.P(i());
                return edges;
            }

            
            public tK d()
            {
                return v;
            }

            
            public tY f()
            {
                return h().t();
            }

            
            public tY e()
            {
                return u.t();
            }

            
            public tY i()
            {
                return G.t();
            }

            /// <summary>
            /// Total edge count, the sum of both lists.
            /// </summary>
            public int V()
            {
                return r() + j();
            }

            public int r()
            {
                return u.y;
            }

            public int j()
            {
                return G.y;
            }

            public void j(Yz edge)
            {
                u.Add(edge);
            }

            public void r(Yz edge)
            {
                G.Add(edge);
            }
        }

        /// <summary>
        /// Holds up to three edges: P, which ToString labels the source trace, w the original trace
        /// and S the target trace.
        /// </summary>
        internal sealed class qMc
        {
            internal Yz P;

            internal Yz S;

            internal Yz w;

            /// <summary>
            /// Returns only the non-null edges, in the order P, w, S, so a trace with only w set
            /// gives a one-element array.
            /// </summary>
            internal Yz[] s()
            {
                td edges = new td();
                if (P != null)
                {
                    edges.Add(P);
                }
                if (w != null)
                {
                    edges.Add(w);
                }
                if (S != null)
                {
                    edges.Add(S);
                }
                return edges.V();
            }

            
            public Yz d()
            {
                return P;
            }

            
            public void c(Yz edge)
            {
                P = edge;
            }

            
            public Yz a()
            {
                return S;
            }

            
            public void b(Yz edge)
            {
                S = edge;
            }

            
            /// <summary>
            /// c() returns w while c(Yz) sets P, and a() returns S while a(Yz) sets w, so a getter
            /// and a setter with the same name reach different fields.
            /// </summary>
            public Yz c()
            {
                return w;
            }

            
            public void a(Yz edge)
            {
                w = edge;
            }

            public override string ToString()
            {
                object[] array = new object[7];
                array[0] = "\nedge contains:\n  source trace: ";
                array[1] = P;
                array[2] = "\n  original trace: ";
                array[3] = w;
                array[4] = "\n  target trace: ";
                array[5] = S;
                array[6] = "\n";
                return Vf.L(array, 285, 363);
            }
        }

        /// <summary>
        /// Key object for data registered on the graph; LC(tx, tN) removes it.
        /// </summary>
        public static readonly object T = "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";

        protected static readonly Ya I = new Ya(2.0, 2.0);

        private bool v;

        private tL P;

        private tL ccb;

        private tL M;

        private tL S;

        private tN n;

        private tB C;

        
        /// <summary>
        /// Starts with no maps and an empty listener list; D and x are cleared here as well.
        /// </summary>
        public YRM()
        {
            P = null;
            ccb = null;
            D = null;
            x = null;
            M = null;
            S = null;
            n = null;
            C = new tB();
        }

        
        public tL b()
        {
            return S;
        }

        
        public bool a()
        {
            return v;
        }

        
        public void a(bool value)
        {
            v = value;
        }

        /// <summary>
        /// Adds without checking for duplicates, so a listener added twice is notified twice for
        /// each event.
        /// </summary>
        public void j(Ysd listener)
        {
            C.Add(listener);
        }

        /// <summary>
        /// Removes only the first matching entry; a listener that is not in the list is ignored.
        /// </summary>
        public void a(Ysd listener)
        {
            int index = C.IndexOf(listener);
            if (index >= 0)
            {
                C.Remove(index);
            }
        }

        /// <summary>
        /// Calls OT on each listener in the order they were added, passing the edge and then its
        /// parts.
        /// </summary>
        protected void LC(Yz edge, Yz[] parts)
        {
            for (int i = 0; i < C.get_Count(); i++)
            {
                Ysd listener = (Ysd) C.A(i);
                listener.OT(edge, parts);
            }
        }

        /// <summary>
        /// Same loop, but calls OO with the parts first and the edge second.
        /// </summary>
        protected void LC(Yz[] parts, Yz edge)
        {
            for (int i = 0; i < C.get_Count(); i++)
            {
                Ysd listener = (Ysd) C.A(i);
                listener.OO(parts, edge);
            }
        }

        /// <summary>
        /// This groups the group's edges by their first path point (useFirstPoint) or their last
        /// path point, and returns the point that the most edges share. Edges with empty paths are
        /// skipped. Only the edge list of the returned point is added to the result list. If no
        /// edge has a point, YN.bi is returned.
        /// </summary>
        internal YN V(tx graph, qMA group, td result, bool useFirstPoint)
        {
            YN best = YN.bi;
            YR points = new YR();
            EL edgesByPoint = new EL();
            tY edges;
            if (useFirstPoint)
            {
                edges = group.i();
            }
            else
            {
                edges = group.e();
            }
            while (edges.I)
            {
                Yz edge = edges.C;
                Nd path = graph.QM(edge);
                if (path.kv() > 0)
                {
                    YN point;
                    if (useFirstPoint)
                    {
                        point = path.ky(0);
                    }
                    else
                    {
                        point = path.ky(path.kv() - 1);
                    }
                    YN key = point;
                    // The first edge seen at a point creates that point's list and appends the
                    // point to points, so each point is listed once.
                    tB list = (tB) edgesByPoint.kP(key);
                    if (list == null)
                    {
                        list = new tB();
                        list.Add(edge);
                        edgesByPoint.A(key, list);
                        points.Add(key);
                    }
                    else
                    {
                        list.Add(edge);
                    }
                }
                edges.X();
            }
            int maxCount = 0;
            tB bestList = null;
            for (YG cursor = points.K(); cursor.I; cursor.X())
            {
                YN candidate = (YN) cursor.D;
                tB list = (tB) edgesByPoint.kP(candidate);
                int count = list.get_Count();
                // The comparison is strict, so on a tie the candidate the cursor reached first
                // stays best.
                if (count > maxCount)
                {
                    best = candidate;
                    maxCount = count;
                    bestList = list;
                }
            }
            if (bestList != null)
            {
                result.P((tf) bestList);
            }
            return best;
        }

        /// <summary>
        /// Releases the four maps M, S, P and ccb through PE.
        /// </summary>
        public void a(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            graph.PE(M);
            graph.PE(S);
            graph.PE(P);
            graph.PE(ccb);
        }

        /// <summary>
        /// Does nothing unless D exists. Otherwise, for each edge in D it calls QI on the graph and
        /// notifies listeners through OO with that edge's trace parts. Then l rebuilds the paths,
        /// nodes flagged in dummyMap are removed, and finally the T key and the map n are released.
        /// </summary>
        public void LC(tx graph, tN dummyMap)
        {
            if (D != null)
            {
                tY edges = D.t();
                while (edges.I)
                {
                    Yz edge = edges.C;
                    graph.QI(edge);
                    qMc trace = (qMc) M.g(edge);
                    LC(trace.s(), edge);
                    edges.X();
                }
                l(graph);
                for (tE nodes = graph.xh(); nodes.I; nodes.X())
                {
                    tK node = nodes.J;
                    if (dummyMap.w(node))
                    {
                        ((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(node);
                    }
                }
                graph.Pg(T);
                graph.Pr(n);
                return;
            }
        }

        /// <summary>
        /// For each edge in D, clears its path with kW and then calls Y with the source trace, the
        /// original trace and the target trace, in that order; any of the three can be null, since
        /// qMc allows unset parts.
        /// </summary>
        private void l(tx graph)
        {
            tY edges = D.t();
            while (edges.I)
            {
                Yz edge = edges.C;
                Nd path = graph.QM(edge);
                path.kW();
                qMc trace = (qMc) M.g(edge);
                Y(graph, edge, trace.d());
                Y(graph, edge, trace.c());
                Y(graph, edge, trace.a());
                edges.X();
            }
        }
    }
}
