/*
 * Derives one shared grid cell size from the nodes that a layout context includes, then gives each
 * included node a size and an offset in grid units. a8 makes two passes over the graph. The first
 * pass shrinks the cell size so that each included node's per-side counts fit into its half
 * extents, after insets and overhang are taken off. The second pass measures sizes and offsets
 * against the final cell size and stores them in per-node maps. The accessors read those maps, so
 * a8 must run first, and jn hands the three maps to OJ on the context's graph.
 */
using System;

namespace W
{

    internal sealed class KXB : KXw
    {

        /// <summary>
        /// Records true or false for every node that a8 visits; TY and Tj answer from it.
        /// </summary>
        private si includedNodes;
        private si sizeMap;
        /// <summary>
        /// Holds KXf pairs only for included nodes, so TE, Tb, Ts and Tl are meaningful only for
        /// nodes where TY is true.
        /// </summary>
        private si offsetMap;
        private Kwp layoutContext;

        private int divisions;
        /// <summary>
        /// The grid width passed to the constructor; it is the starting upper bound on the cell
        /// size and the span that divisions splits evenly.
        /// </summary>
        private int gridSize;

        public KXB(int width)
        {
            this.gridSize = width;
        }
        
        public void a8(Kwp context)
        {
            sY.C(this, "Prescribed size model !");
            this.layoutContext = context;
            sv graph = (sv)context.p();
            this.includedNodes = graph.Jh();
            this.sizeMap = graph.Jh();
            this.offsetMap = graph.Jh();
            // The cell size starts at gridSize and can only shrink during the first pass, so the
            // final cell size is limited by the tightest included node.
            double cellSize = this.gridSize;
            Kg kgM = graph.Hj(KKl.O);
            Kg kgX = graph.Hj((object) KXn.r);
            sc eS = graph.S();
            while (eS.W)
            {
                sH n = eS.I;
                if (context.ib(n))
                {
                    this.includedNodes.i(n, true);
                    int[][] assignment = context.iT(n);
                    int[] orientationCounts = new int[4];
                    int i = 0;
                    while (i < 4)
                    {
                        int start = assignment[i][0];
                        int end = assignment[i][2];
                        // When the two ends differ, the larger one is used, less one unless the
                        // middle entry is 1. For example, ends 2 and 5 with middle 0 give 4, and
                        // with middle 1 they give 5. Equal ends are taken unchanged.
                        if (start != end)
                        {
                            int b1 = ((start <= end) ? end : start);
                            orientationCounts[i] = Hz.Xf.f(0, b1 - (1 - assignment[i][1]), 658, 689);
                        }
                        else
                        {
                            orientationCounts[i] = start;
                        }
                        i++;
                    }
                    int overhang = 0;
                    if (kgM != null)
                    {
                        overhang = kgM.U(n);
                    }
                    int insetTop = 0;
                    int insetBottom = 0;
                    int insetLeft = 0;
                    int insetRight = 0;
                    if (kgX != null)
                    {
                        KXn.OSV geoInfo = (KXn.OSV) kgX.D(n);
                        if (geoInfo != null)
                        {
                            insetTop = geoInfo.a();
                            insetBottom = geoInfo.h();
                            insetLeft = geoInfo.c();
                            insetRight = geoInfo.b();
                        }
                    }
                    // Entries 1 and 3 are paired and divide the c extent, while entries 0 and 2
                    // are paired and divide the r extent; the larger count of each pair sets the
                    // limit.
                    int verticalCount = orientationCounts[1] > orientationCounts[3] ? orientationCounts[1] : orientationCounts[3];
                    int horizontalCount = orientationCounts[0] > orientationCounts[2] ? orientationCounts[0] : orientationCounts[2];
                    // Half of the node's r value after its left and right insets are removed; gy
                    // does the same for c with the top and bottom insets.
                    double gx = (graph.r(n) - insetLeft - insetRight) / 2d;
                    double gy = (graph.c(n) - insetTop - insetBottom) / 2d;
                    // An overhang larger than the half-extent measure is reduced to a value
                    // derived from it, so that the subtraction below stays bounded.
                    if (overhang > ni.YK.C(gx, gy, 554, 573))
                    {
                        overhang = sf.Ce(Kwe.Oge.F(ni.YK.C(gx, gy, 932, 947), 536, 638));
                    }
                    gx -= overhang;
                    gy -= overhang;
                    // int.MaxValue stands for no limit, so a side with a count of zero never
                    // shrinks the cell size.
                    double maxCellWidth = 2147483647;
                    double maxCellHeight = 2147483647;
                    if (verticalCount > 0)
                    {
                        // For example, gy = 20 with verticalCount = 4 allows cells of at most 5,
                        // which replaces a gridSize of 10.
                        maxCellHeight = gy / verticalCount;
                    }
                    if (maxCellHeight < cellSize)
                    {
                        cellSize = maxCellHeight;
                    }
                    if (horizontalCount > 0)
                    {
                        maxCellWidth = gx / horizontalCount;
                    }
                    if (maxCellWidth < cellSize)
                    {
                        cellSize = maxCellWidth;
                    }
                }
                else
                {
                    this.includedNodes.i(n, false);
                }
                eS.V();
            }
            if (cellSize == 0d)
            {
                cellSize = 1d;
            }
            if (cellSize > 1d)
            {
                cellSize = Kwe.Oge.F(cellSize, 764, 666);
            }
            else
            {
                cellSize = 1d / Kw.O(1d / cellSize, 649, 737);
            }
            this.divisions = sf.Ce(System.Math.Ceiling(this.gridSize / cellSize));
            cellSize = (double)this.gridSize / (double)this.divisions;
            sc cursor2 = graph.S();
            while (cursor2.W)
            {
                sH node2 = cursor2.I;
                if (context.ib(node2))
                {
                    int overhang2 = 0;
                    if (kgM != null)
                    {
                        overhang2 = kgM.U(node2);
                    }
                    int insetTop2 = 0;
                    int insetBottom2 = 0;
                    int insetLeft2 = 0;
                    int insetRight2 = 0;
                    if (kgX != null)
                    {
                        KXn.OSV geoInfo2 = (KXn.OSV) kgX.D(node2);
                        if (geoInfo2 != null)
                        {
                            insetTop2 = geoInfo2.a();
                            insetBottom2 = geoInfo2.h();
                            insetLeft2 = geoInfo2.c();
                            insetRight2 = geoInfo2.b();
                        }
                    }
                    double halfWidth = graph.r(node2) / 2d;
                    double halfHeight = graph.c(node2) / 2d;
                    // The result is multiplied by 2, so size counts are always even and cellsWide
                    // * divisions / 2 divides without a remainder.
                    int cellsWide = sf.Ce(Kw.O(halfWidth / this.gridSize, 273, 377)) * 2;
                    int cellsHigh = sf.Ce(Kw.O(halfHeight / this.gridSize, 382, 278)) * 2;
                    // Repeats the first pass's overhang cap, with the inset-reduced half extents
                    // rebuilt from halfWidth and halfHeight.
                    if (overhang2 > ni.YK.C((2d * halfWidth - insetLeft2 - insetRight2) / 2d, (2d * halfHeight - insetTop2 - insetBottom2) / 2d, 951, 928))
                    {
                        overhang2 = sf.Ce(Kwe.Oge.F(ni.YK.C((2d * halfWidth - insetLeft2 - insetRight2) / 2d, (2d * halfHeight - insetTop2 - insetBottom2) / 2d, 89, 78), 448, 422));
                    }
                    // The offset is half the node's span in cells, cellsWide times divisions,
                    // minus the overhang-reduced half extent measured in final cells.
                    int offsetX = sf.Ce(cellsWide * this.divisions / 2 - Kwe.Oge.F((halfWidth - overhang2) / cellSize, 29, 123));
                    int offsetY = sf.Ce(cellsHigh * this.divisions / 2 - Kwe.Oge.F((halfHeight - overhang2) / cellSize, 2, 100));
                    // Offsets and sizes are stored as KXf pairs. Their t parts are read by TE and
                    // Ts, and their V parts by Tb and Tl.
                    this.offsetMap.V(node2, new KXf(offsetX, offsetY));
                    this.sizeMap.V(node2, new KXf(cellsWide, cellsHigh));
                }
                cursor2.V();
            }
        }

        public bool a9()
        {
            return false;
        }

        public int TE(sH n)
        {
            KXf assignment = (KXf)offsetMap.D(n);
            return assignment.t;
        }

        public int Tb(sH n)
        {
            return ((KXf)offsetMap.D(n)).V;
        }

        public bool TY(sH n)
        {
            return includedNodes.C(n);
        }

        public int Ts(sH node)
        {
            KXf kixf = (KXf)sizeMap.D(node);
            return kixf.t;
        }

        public int Tl(sH n)
        {
            return ((KXf)sizeMap.D(n)).V;
        }

        public bool Tj(sH n)
        {
            return TY(n);
        }

        /// <summary>
        /// Returns the number of cells per gridSize computed by the last a8 call.
        /// </summary>
        public double bg()
        {
            return (double) divisions;
        }

        public int bh()
        {
            return 1;
        }

        public bool jp()
        {
            return true;
        }

        /// <summary>
        /// Returns all three per-node maps through OJ on the stored context's graph, so the
        /// accessors should not be used afterwards.
        /// </summary>
        public void jn()
        {
            layoutContext.p().OJ(includedNodes);
            layoutContext.p().OJ(sizeMap);
            layoutContext.p().OJ(offsetMap);
        }

        /// <summary>
        /// A state-driven loop that returns the writer held in disposable once it reaches state 5.
        /// </summary>
        internal static System.IO.TextWriter y(int seed, char ch)
        {
            System.IDisposable disposable = null;
            int sum = 0;
            int counter = 0;
            int state = 2;
            byte[] bytes = KBH.vc;
            char[] chars = KYv.vy;
            int[] ints = Kip.oo;
            byte[] moreBytes = KMs.OSR.oB;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 6:
                    case 10:
                        if (state == 0)
                        {
                            counter++;
                        }
                        sum = ch * ch;
                        sum = ch + sum;
                        state = ints[519] - 33403;
                        break;
                    case 2:
                        // The test on ch, seed and counter chooses state 3, which stores
                        // Console.Out, or state 8, which clears the held writer to null.
                        state = (((ch ^ seed) - 94 ^ counter) == 0) ? 3 : 8;
                        break;
                    case 3:
                        disposable = System.Console.Out;
                        state = 6;
                        break;
                    case 4:
                        counter = 0;
                        state = 2;
                        break;
                    case 5:
                        return (System.IO.TextWriter) disposable;
                    case 7:
                        // The parity of ch * ch + ch decides whether to return now or to move to
                        // the state read from the byte table.
                        state = (sum % 2 == 0) ? 5 : bytes[44];
                        break;
                    case 8:
                        disposable = null;
                        state = chars[105] - 22816;
                        break;
                    case 11:
                        state = moreBytes[116] - moreBytes[23];
                        break;
                    default:
                        state = bytes[249] - 99;
                        break;
                }
            }
        }
    }
}
