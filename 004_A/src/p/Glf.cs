/*
 * Sets up a grid node model in which every node has the same size and offset. a8 resizes each node
 * that passes YW to 1.5 grid units in both arguments of graph.h, folds the first and last entries
 * of each of the four side rows into maxPorts, and fixes nodeSize at 2. Afterwards Jr and JH
 * return nodeSize, Jb and JW return maxPorts, and bg reports twice maxPorts.
 */
namespace p {
    internal sealed class Glf : GlW {
        private GfR representation;
        private int nodeSize;
        private int gridSize;
        private int maxPorts;
        
        public Glf(int size) {
            gridSize = size;
        }
        
        public bool a9() {
            return false;
        }
        
        public void a8(GfR a) {
            Wd.d(this, "Kandinsky Node Model !");
            representation = a;
            // Reset on every a8 call, so a value from an earlier graph does not carry over.
            maxPorts = 1;
            WO graph = (WO) a.p();
            Wu nodes = a.p().Ug();
            for (; nodes.e; nodes.V()) {
                Wc node = nodes.h;
                if (!a.YW(node)) {
                    continue;
                }
                graph.h(nodes.h, gridSize * 1.5, gridSize * 1.5);
                int[][] sides = a.YJ(node);
                maxPorts = Xd.F(maxPorts, sides[0][0], 'ċ', 'ĩ');
                maxPorts = Xd.F(maxPorts, sides[1][0], '`', 'B');
                maxPorts = Xd.F(maxPorts, sides[2][0], 'ɸ', 'ɚ');
                maxPorts = Xd.F(maxPorts, sides[3][0], 'û', 'Ù');
                maxPorts = Xd.F(maxPorts, sides[0][2], 'Ę', 'ĺ');
                maxPorts = Xd.F(maxPorts, sides[1][2], '0', '\u0012');
                maxPorts = Xd.F(maxPorts, sides[2][2], '\u0005', '\'');
                // The eighth entry is folded in with Math.Max. Example: a final maxPorts of 3
                // makes bg return 6, and Jb and JW return 3 for every node.
                maxPorts = System.Math.Max(maxPorts, sides[3][2]);
            }
            this.nodeSize = 2;
        }
        
        public bool Jq(Wc node) {
            return representation.YW(node);
        }
        
        public int Jr(Wc node) {
            return this.nodeSize;
        }
        
        public int JH(Wc node) {
            return this.nodeSize;
        }
        
        public bool Jm(Wc node) {
            return Jq(node);
        }
        
        public double bg() {
            return 2 * maxPorts;
        }
        
        public int bh() {
            return 2;
        }
        
        public bool mX() {
            return true;
        }
        
        public int Jb(Wc node) {
            return maxPorts;
        }
        
        public int JW(Wc node) {
            return maxPorts;
        }
        
        public void ma() {
        }
        
        internal static int g<T0>(T0 text, short seed, short key) where T0 : class {
            // Parses text only when key XOR seed minus 114 is zero, otherwise returns 14. The cast
            // throws if T0 is not string, and int.Parse throws on non-numeric text.
            if ((key ^ seed) - 114 == 0) {
                return int.Parse((string) (object) text);
            }
            return 14;
        }
    }
}
