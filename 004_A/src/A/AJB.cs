/*
 * Runs a two- or three-stage computation over a layered graph and stores an integer pair per node
 * in a result map. The graph, an optional first stage and a required second stage are set through
 * the G overloads before G(OCC) is called. Each stage that runs fills the same two OJB objects,
 * whose per-node values become the pairs, and per-stage durations are kept for the getters.
 */
namespace A {
    internal class AJB {
        public const int bbb = 0;
        public const int bbc = 1;
        public const int bbd = 2;
        public const int bbe = 3;
        private OQB layeredGraph;
        private XJB firstStage;
        private TJB secondStage;
        private bool option;
        private int initTime;
        private int firstStageTime;
        private int secondStageTime;
        private int thirdStageTime;
        private int mode = bbe;

        public AJB() {
        }


        public virtual void G(OQB graph) {
            layeredGraph = graph;
        }

        public virtual void G(TJB stage) {
            secondStage = stage;
        }

        public virtual void G(XJB stage) {
            firstStage = stage;
        }


        public virtual int P() {
            return mode;
        }

        public virtual void G(int value) {
            mode = value;
        }


        public virtual bool M() {
            return option;
        }

        public virtual void G(bool value) {
            option = value;
        }


        public virtual void G(OCC result) {
            DYB timer = new DYB();
            // Built with 0 and 1 over the same graph and shared by all stages; first supplies each
            // pair's first component, second supplies its second.
            OJB first = new OJB(0, layeredGraph);
            OJB second = new OJB(1, layeredGraph);
            initTime = (int) timer.I();
            timer.H();
            if (firstStage != null) {
                firstStage.U(layeredGraph, first, second);
                firstStageTime = (int) timer.I();
                timer.H();
            }

            // There is no null check here, so G(TJB) must be called before running.
            secondStage.U(layeredGraph, first, second);
            secondStageTime = (int) timer.I();
            timer.H();
            // In the default mode bbe the third stage is skipped, and a skipped stage leaves its
            // time field at its earlier value, which is 0 before any run.
            if (mode != bbe) {
                YQB y = new YQB();
                y.G(mode);
                y.U(layeredGraph, first, second);
                thirdStageTime = (int) timer.I();
            }

            SCC nodes = layeredGraph.F().AB();
            while (nodes.J) {
                DBC node = nodes.LC;
                int secondValue = second.G(node).F();
                int firstValue = first.G(node).F();
                // For example, values 2 from first and 5 from second give SZ(2, 5).
                result.T(node, new SZ(firstValue, secondValue));
                nodes.Q();
            }

            second.L();
            first.L();
        }

        public static void G(OJB values, string label) {}


        public virtual int I() {
            return initTime;
        }

        public virtual int U() {
            return firstStageTime;
        }

        public virtual int R() {
            return secondStageTime;
        }

        public virtual int G() {
            return thirdStageTime;
        }
    }
}
