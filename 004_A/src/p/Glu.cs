/*
 * Gives each active node a size in grid units derived from its four side counts. a8 stores a GlQ
 * for every node that passes YW and resizes the node on the graph to match. Jr and JH read that
 * GlQ back, and ma passes the map to the graph's Uj. Offsets stay zero, and bg and bh return 1.
 */
namespace p {
    internal sealed class Glu : GlW {
        private GfR representation;
        private WQ sizeMap;
        private int gridSize;
        
        public Glu(int size) {
            gridSize = size;
        }
        
        public void a8(GfR a) {
            Wd.d(this, "Big Node Model !");
            representation = a;
            WO graph = (WO) a.p();
            sizeMap = a.p().Uk();
            Wu nodes = a.p().Ug();
            for (; nodes.e; nodes.V()) {
                Wc node = nodes.h;
                if (!a.YW(node)) {
                    continue;
                }
                GlQ size = null;
                int[] sides = a.YO(node);
                // Only a side count above 1 makes a node bigger than 0 by 0. Example: sides {3, 1,
                // 2, 4} give width max(3, 2) - 1 = 2 and height max(1, 4) - 1 = 3.
                if (sides[0] > 1 || sides[1] > 1 || sides[2] > 1 || sides[3] > 1) {
                    int height = System.Math.Max(sides[1], sides[3]);
                    int width = System.Math.Max(sides[0], sides[2]);
                    if (height > 0) {
                        height--;
                    }
                    if (width > 0) {
                        width--;
                    }
                    size = new GlQ(width, height);
                } else {
                    size = new GlQ(0, 0);
                }
                sizeMap.V(node, size);
                // gridSize / 2 is integer division; with gridSize 10, the sizes above become
                // 2*10+5 = 25 and 3*10+5 = 35.
                graph.h(node, size.n * gridSize + gridSize / 2, size.d * gridSize + gridSize / 2);
            }
        }
        
        public bool a9() {
            return false;
        }
        
        public bool Jq(Wc node) {
            return representation.YW(node);
        }
        
        /// <summary>
        /// Only nodes that passed YW in a8 have an entry, so ask only about nodes for which Jq is
        /// true.
        /// </summary>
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
            return 1;
        }
        
        public int bh() {
            return 1;
        }
        
        public bool mX() {
            return false;
        }
        
        public int Jb(Wc node) {
            return 0;
        }
        
        public int JW(Wc node) {
            return 0;
        }
        
        public void ma() {
            representation.p().Uj(sizeMap);
        }
    }
}
