/*
 * Builds a grid-based size model that splits each grid step into cells. In a8(), a first pass
 * flags the nodes context.TO accepts and lowers one shared cell size until the port counts of
 * every included node fit. That cell size is then turned into a whole number of cells per grid
 * step. A second pass gives each included node an even size in grid steps and an offset in cells,
 * kept in maps read by jW, jj, jE and jO; PW() hands the three maps back to the graph.
 */
using System;
using System.Runtime.CompilerServices;

namespace b
{
    internal sealed class YCh : YCs
    {
        private Yin context;
        /// <summary>
        /// Flag from context.TO, written for every node in a8, included or not.
        /// </summary>
        private Rb included;
        /// <summary>
        /// Size in grid steps, stored only for included nodes.
        /// </summary>
        private Rb sizes;
        /// <summary>
        /// Offset in cells, stored only for included nodes.
        /// </summary>
        private Rb offsets;
        /// <summary>
        /// Number of cells a grid step is split into; bg() returns it.
        /// </summary>
        private int cellsPerGrid;
        private int gridSpacing;
        
        public YCh(int gridSpacing)
        {
            this.gridSpacing = gridSpacing;
        }
        
        [SpecialName]
        public void a8(Yin context)
        {
            Rf.K(this, "Prescribed size model !");
            this.context = context;
            RW graph = (RW) a8Graph(context);
            this.included = graph.fY();
            this.sizes = graph.fY();
            this.offsets = graph.fY();
            // Starts at one grid step; the first pass can only lower it, taking the smallest need
            // over all included nodes.
            double cellSize = (double) this.gridSpacing;
            Yx minDistances = graph.yT(Yqx.C);
            // Same key YCW attaches its FeG objects under. Either lookup may come back null, which
            // the code treats as no minimum distance or no margins.
            Yx enlargements = graph.yT(YCW.W);
            RR nodes = graph.fu();
            while (nodes.h)
            {
                RL node = nodes.d;
                if (!context.TO(node))
                {
                    this.included.V((object) node, false);
                }
                else
                {
                    this.included.V((object) node, true);
                    int[][] portRanges = context.Ta(node);
                    int[] portCounts = new int[4];
                    for (int side = 0; side < 4; side++)
                    {
                        // A side's port count is the first entry when it equals the third;
                        // otherwise it is derived from the larger of those two and the middle
                        // entry.
                        int first = portRanges[side][0];
                        int last = portRanges[side][2];
                        if (first == last)
                        {
                            portCounts[side] = first;
                        }
                        else
                        {
                            int larger;
                            if (first < last)
                            {
                                larger = last;
                            }
                            else
                            {
                                larger = first;
                            }
                            portCounts[side] = YCa.U(0, larger - (1 - portRanges[side][1]), '\u000E', 47);
                        }
                    }
                    int minDist = 0;
                    if (minDistances != null)
                    {
                        minDist = minDistances.T(node);
                    }
                    int top = 0;
                    int bottom = 0;
                    int left = 0;
                    int right = 0;
                    if (enlargements != null)
                    {
                        YCW.FeG enlargement = (YCW.FeG) enlargements.j(node);
                        if (enlargement != null)
                        {
                            top = enlargement.a();
                            bottom = enlargement.h();
                            left = enlargement.c();
                            right = enlargement.b();
                        }
                    }
                    // Sides 1 and 3 set how many ports must fit along the height, and sides 0 and
                    // 2 along the width; the larger count of each pair is used.
                    int verticalPortCount = portCounts[1] > portCounts[3] ? portCounts[1] : portCounts[3];
                    int horizontalPortCount = portCounts[0] > portCounts[2] ? portCounts[0] : portCounts[2];
                    // Half sizes here exclude the YCW margins.
                    double halfWidth = (graph.ll(node) - left - right) / 2.0;
                    double halfHeight = (graph.lT(node) - top - bottom) / 2.0;
                    if (minDist > Eq.U(halfWidth, halfHeight, 75, 'M'))
                    {
                        minDist = RO.HC(YCL.I(Eq.U(halfWidth, halfHeight, 655, 'ʉ'), '\u0305', 814));
                    }
                    halfWidth -= minDist;
                    halfHeight -= minDist;
                    // The int.MaxValue sentinel means a side pair with no ports never lowers
                    // cellSize.
                    double widthCellSize = 2147483647.0;
                    double heightCellSize = 2147483647.0;
                    if (verticalPortCount > 0)
                    {
                        // With gridSpacing 10, a node of height 100 with no margins, minDist 5 and
                        // 9 vertical ports: halfHeight is 50 − 5 = 45 and 45 / 9 = 5, so cellSize
                        // drops to 5.
                        heightCellSize = halfHeight / verticalPortCount;
                    }
                    if (heightCellSize < cellSize)
                    {
                        cellSize = heightCellSize;
                    }
                    if (horizontalPortCount > 0)
                    {
                        widthCellSize = halfWidth / horizontalPortCount;
                    }
                    if (widthCellSize < cellSize)
                    {
                        cellSize = widthCellSize;
                    }
                }
                nodes.G();
            }
            // A zero cell size becomes 1 so the division below stays finite.
            if (cellSize == 0.0)
            {
                cellSize = 1.0;
            }
            if (cellSize > 1.0)
            {
                cellSize = YCL.I(cellSize, 'Ǵ', 479);
            }
            else
            {
                cellSize = 1.0 / YbO.Fxl.s(1.0 / cellSize, 'Ȏ', 594);
            }
            // Takes whole cells per grid step, rounded up, then resets cellSize so the cells split
            // a step exactly: spacing 10 with cellSize 4 after the rounding above gives 3 cells of
            // 10/3 each.
            this.cellsPerGrid = RO.HC(Math.Ceiling(this.gridSpacing / cellSize));
            cellSize = (double) this.gridSpacing / (double) this.cellsPerGrid;
            RR sizedNodes = graph.fu();
            while (sizedNodes.h)
            {
                RL node = sizedNodes.d;
                if (context.TO(node))
                {
                    int minDist = 0;
                    if (minDistances != null)
                    {
                        minDist = minDistances.T(node);
                    }
                    int top = 0;
                    int bottom = 0;
                    int left = 0;
                    int right = 0;
                    if (enlargements != null)
                    {
                        YCW.FeG enlargement = (YCW.FeG) enlargements.j(node);
                        if (enlargement != null)
                        {
                            top = enlargement.a();
                            bottom = enlargement.h();
                            left = enlargement.c();
                            right = enlargement.b();
                        }
                    }
                    // Unlike the first pass, this pass starts from the full half-size, margins
                    // included.
                    double halfWidth = graph.ll(node) / 2.0;
                    double halfHeight = graph.lT(node) / 2.0;
                    // Doubling keeps each size an even number of grid steps.
                    int widthUnits = RO.HC(YbO.Fxl.s(halfWidth / this.gridSpacing, 'Ɠ', 463)) * 2;
                    int heightUnits = RO.HC(YbO.Fxl.s(halfHeight / this.gridSpacing, 'ϵ', 937)) * 2;
                    if (minDist > Eq.U((2.0 * halfWidth - left - right) / 2.0, (2.0 * halfHeight - top - bottom) / 2.0, 159, '\u0099'))
                    {
                        minDist = RO.HC(YCL.I(Eq.U((2.0 * halfWidth - left - right) / 2.0, (2.0 * halfHeight - top - bottom) / 2.0, 490, 'Ǭ'), 'Ğ', 309));
                    }
                    // Half the node's width in cells, minus the cells covered by half the width
                    // less minDist. Because widthUnits is even, widthUnits * cellsPerGrid / 2
                    // divides exactly.
                    int offsetX = RO.HC(widthUnits * this.cellsPerGrid / 2 - YCL.I((halfWidth - minDist) / cellSize, 'Ɠ', 440));
                    int offsetY = RO.HC(heightUnits * this.cellsPerGrid / 2 - YCL.I((halfHeight - minDist) / cellSize, 'Ȣ', 521));
                    this.offsets.j((object) node, (object) new YCp(offsetX, offsetY));
                    this.sizes.j((object) node, (object) new YCp(widthUnits, heightUnits));
                }
                sizedNodes.G();
            }
        }
        
        /// <summary>
        /// Same graph that PW() later uses to release the maps.
        /// </summary>
        private static object a8Graph(Yin context)
        {
            return context.p();
        }
        
        /// <summary>
        /// False here, while YCx returns true.
        /// </summary>
        [SpecialName]
        public bool a9()
        {
            return false;
        }
        
        /// <summary>
        /// Reads the offset stored in a8; only nodes accepted by context.TO got one, so check jf
        /// first.
        /// </summary>
        public int jE(RL node)
        {
            YCp offset = (YCp) this.offsets.j((object) node);
            return offset.Y;
        }
        
        public int jO(RL node)
        {
            YCp offset = (YCp) this.offsets.j((object) node);
            return offset.q;
        }
        
        public bool jf(RL node)
        {
            return this.included.V((object) node);
        }
        
        /// <summary>
        /// Like jE, this has an entry only for included nodes.
        /// </summary>
        public int jW(RL node)
        {
            YCp size = (YCp) this.sizes.j((object) node);
            return size.Y;
        }
        
        public int jj(RL node)
        {
            YCp size = (YCp) this.sizes.j((object) node);
            return size.q;
        }
        
        /// <summary>
        /// Gives the same answer as jf for this model.
        /// </summary>
        public bool jT(RL node)
        {
            return this.jf(node);
        }
        
        /// <summary>
        /// The cells-per-grid value computed in a8; meaningful only after a8 has run.
        /// </summary>
        [SpecialName]
        public double bg()
        {
            return (double) this.cellsPerGrid;
        }
        
        [SpecialName]
        public int bh()
        {
            return 1;
        }
        
        public bool PT()
        {
            return true;
        }
        
        /// <summary>
        /// Releases the three maps made in a8 through the same context graph; every per-node lookup
        /// here relies on them, so call this last.
        /// </summary>
        public void PW()
        {
            this.context.p().kv(this.included);
            this.context.p().kv(this.sizes);
            this.context.p().kv(this.offsets);
        }
    }
}
