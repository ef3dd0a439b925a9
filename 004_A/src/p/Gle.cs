/*
 * Derives one shared grid scale, plus a size and offset for each node, from each node's side rows,
 * corner radius and margins. a8 makes two passes over the graph's nodes. The first finds the
 * smallest ratio of usable half extent to side count and turns it into the integer gridScale; the
 * second stores a size GlQ and an offset GlQ for every node that passes YW. Radii come from the
 * provider under GGd.T and margins from the Glk.jiP objects published under Glk.N. The query
 * methods only read the maps a8 fills, and ma passes those maps to the graph's Uj.
 */
using System;

namespace p {
    internal sealed class Gle : GlW {
        private GfR representation;
        private WQ activeNodes;
        private WQ sizeMap;
        private WQ offsetMap;
        private int gridScale;
        private int gridSize;
        
        /// <summary>
        /// size is the grid spacing and also the starting upper bound for the scale searched in a8.
        /// </summary>
        public Gle(int size) {
            gridSize = size;
        }
        
        public void a8(GfR a) {
            Wd.d(this, "Prescribed size model !");
            representation = a;
            WO graph = (WO) a.p();
            activeNodes = graph.Uk();
            sizeMap = graph.Uk();
            offsetMap = graph.Uk();
            // Starts at gridSize and only shrinks inside the loop, so a graph with no active nodes
            // leaves the loop with scale equal to gridSize.
            double scale = gridSize;
            Gt radiusProvider = graph.lm(GGd.T);
            Gt distanceProvider = graph.lm(Glk.N);
            Wu nodes = graph.Ug();
            for (; nodes.e; nodes.V()) {
                Wc node = nodes.h;
                // Failing nodes are marked false and get no size or offset entry, so Jr, JH, Jb
                // and JW should only be asked about nodes for which Jq is true.
                if (!a.YW(node)) {
                    activeNodes.Y(node, false);
                    continue;
                }
                activeNodes.Y(node, true);
                int[][] sides = a.YJ(node);
                int[] extents = new int[4];
                for (int side = 0; side < 4; side++) {
                    int first = sides[side][0];
                    int last = sides[side][2];
                    // When a side row's first and last entries are equal, that value is used as
                    // is. Otherwise the larger of the two, reduced by one minus the middle entry,
                    // goes through Xd.F.
                    if (first == last) {
                        extents[side] = first;
                    } else if (first < last) {
                        extents[side] = Xd.F(0, last - (1 - sides[side][1]), 'ɻ', 'ə');
                    } else {
                        extents[side] = Xd.F(0, first - (1 - sides[side][1]), 'ɻ', 'ə');
                    }
                }
                int radius = 0;
                if (radiusProvider != null) {
                    radius = radiusProvider.U(node);
                }
                int top = 0;
                int bottom = 0;
                int left = 0;
                int right = 0;
                if (distanceProvider != null) {
                    // Margins are read in the order a, h, c, b, which Glk.jiP fills as top,
                    // bottom, left and right.
                    Glk.jiP margins = (Glk.jiP) distanceProvider.g(node);
                    if (margins != null) {
                        top = margins.a();
                        bottom = margins.h();
                        left = margins.c();
                        right = margins.b();
                    }
                }
                // Rows 1 and 3 bound the vertical count and rows 0 and 2 the horizontal one; the
                // larger of each pair wins.
                int vertical;
                if (extents[1] > extents[3]) {
                    vertical = extents[1];
                } else {
                    vertical = extents[3];
                }
                int horizontal;
                if (extents[0] > extents[2]) {
                    horizontal = extents[0];
                } else {
                    horizontal = extents[2];
                }
                double halfWidth = (graph.h(node) - left - right) / 2d;
                double halfHeight = (graph.u(node) - top - bottom) / 2d;
                if (radius > GsV.l(halfWidth, halfHeight, 84, 59)) {
                    radius = We.Wj(bQ.v(GsV.l(halfWidth, halfHeight, 875, 772), 805, 884));
                }
                halfWidth -= radius;
                halfHeight -= radius;
                // Left at int.MaxValue when the matching count is zero, so that direction cannot
                // lower the scale.
                double widthScale = 2147483647;
                double heightScale = 2147483647;
                if (vertical > 0) {
                    // Example: halfHeight 20 after removing the radius and vertical 4 give
                    // heightScale 5, which replaces a gridSize of 10 as the scale.
                    heightScale = halfHeight / vertical;
                }
                if (heightScale < scale) {
                    scale = heightScale;
                }
                if (horizontal > 0) {
                    widthScale = halfWidth / horizontal;
                }
                if (widthScale < scale) {
                    scale = widthScale;
                }
            }
            // A zero scale is forced to 1 before gridSize is divided by it below.
            if (scale == 0) {
                scale = 1;
            }
            if (scale > 1) {
                scale = bQ.v(scale, 405, 452);
            } else {
                scale = 1 / RG.V(1 / scale, 811, 797);
            }
            // Example: gridSize 10 and scale 4 give ceil(2.5) = 3 for gridScale, and the next
            // line, cast to double to avoid integer division, makes the final scale 10/3.
            gridScale = We.Wj(System.Math.Ceiling(gridSize / scale));
            scale = (double) gridSize / gridScale;
            {
                // Unlike the first pass, this pass starts from the full node extent and doubles
                // the per-half grid count, so width and height are always even.
                Wu sizedNodes = graph.Ug();
                for (; sizedNodes.e; sizedNodes.V()) {
                    Wc node = sizedNodes.h;
                    if (!a.YW(node)) {
                        continue;
                    }
                    int radius = 0;
                    if (radiusProvider != null) {
                        radius = radiusProvider.U(node);
                    }
                    int top = 0;
                    int bottom = 0;
                    int left = 0;
                    int right = 0;
                    if (distanceProvider != null) {
                        Glk.jiP margins = (Glk.jiP) distanceProvider.g(node);
                        if (margins != null) {
                            top = margins.a();
                            bottom = margins.h();
                            left = margins.c();
                            right = margins.b();
                        }
                    }
                    double halfWidth = graph.h(node) / 2d;
                    double halfHeight = graph.u(node) / 2d;
                    int width = We.Wj(RG.V(halfWidth / gridSize, 461, 507)) * 2;
                    int height = We.Wj(RG.V(halfHeight / gridSize, 154, 172)) * 2;
                    if (radius > GsV.l((2 * halfWidth - left - right) / 2, (2 * halfHeight - top - bottom) / 2, 419, 460)) {
                        radius = We.Wj(bQ.v(GsV.l((2 * halfWidth - left - right) / 2, (2 * halfHeight - top - bottom) / 2, 984, 951), 302, 383));
                    }
                    // The offset is half the size in scaled units minus the radius-reduced half
                    // extent divided by scale; width * gridScale / 2 is integer division, so an
                    // odd product loses its half.
                    int offsetX = We.Wj(width * gridScale / 2 - bQ.v((halfWidth - radius) / scale, 337, 256));
                    int offsetY = We.Wj(height * gridScale / 2 - bQ.v((halfHeight - radius) / scale, 221, 140));
                    offsetMap.V(node, new GlQ(offsetX, offsetY));
                    sizeMap.V(node, new GlQ(width, height));
                }
            }
        }
        
        public bool a9() {
            return false;
        }
        
        /// <summary>
        /// Offsets and sizes keep their first computed value in n and their second in d, read here
        /// straight from the fields.
        /// </summary>
        public int Jb(Wc node) {
            GlQ offset = (GlQ) offsetMap.g(node);
            return offset.n;
        }
        
        public int JW(Wc node) {
            GlQ offset = (GlQ) offsetMap.g(node);
            return offset.d;
        }
        
        public bool Jq(Wc node) {
            return activeNodes.z(node);
        }
        
        public int Jr(Wc node) {
            GlQ size = (GlQ) sizeMap.g(node);
            return size.n;
        }
        
        public int JH(Wc node) {
            GlQ size = (GlQ) sizeMap.g(node);
            return size.d;
        }
        
        public bool Jm(Wc node) {
            return Jq(node);
        }
        
        public double bg() {
            return gridScale;
        }
        
        public int bh() {
            return 1;
        }
        
        public bool mX() {
            return true;
        }
        
        /// <summary>
        /// Passes the three maps created in a8 to the graph's Uj; a8 must have run first, since
        /// representation is only set there.
        /// </summary>
        public void ma() {
            representation.p().Uj(activeNodes);
            representation.p().Uj(sizeMap);
            representation.p().Uj(offsetMap);
        }
        
        internal static double J(double y, double x, char seed, short key) {
            // Returns Math.Atan2(y, x) only when key XOR seed minus 8 is zero, otherwise a fixed
            // constant.
            if ((key ^ seed) - 8 == 0) {
                return Math.Atan2(y, x);
            }
            return 0.5487275372078823;
        }
    }
}
