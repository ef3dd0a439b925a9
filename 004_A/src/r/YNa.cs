/*
 * Runs one pass of force updates over a cached array of the graph's nodes and reorders that array
 * as it goes. Ch rebuilds the array through CollectNodes when the array is missing or model.de()
 * differs from the stored revision. Lk clears the array and sets revision to -1 to force a
 * rebuild. Nodes with h9() not equal to 1 go through Y, which applies every kernel in v and then
 * bwh.kJ, and then through Shuffle. All other nodes only get z() and e(V.hv(...)).
 */
using zaldaNia.jalsaTro.Layout.Organic;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;

namespace r {
    sealed class YNa : YEh {
        private tK[] nodes;
        private int revision;
        private bool adaptive;
        private int stride;
        private YtV forceBuffer;
        private YtV kernelBuffer;

        internal YNa() : this(false) {
        }

        private double tolerance = 0.25;

        internal YNa(bool adaptive) {
            forceBuffer = new Yto();
            kernelBuffer = new Yto();
            this.adaptive = adaptive;
        }

        [System.Runtime.CompilerServices.SpecialName] public double b()
        {
            return tolerance;
        }

        [System.Runtime.CompilerServices.SpecialName] public void a(double value)
        {
            tolerance = value;
        }

        [System.Runtime.CompilerServices.SpecialName] public bool a()
        {
            return adaptive;
        }

        [System.Runtime.CompilerServices.SpecialName] public void a(bool value)
        {
            adaptive = value;
        }

        public override void Lk() {
            nodes = null;
            revision = -1;
        }

        public override void Ch(YtR context) {
            YtP model = context.t();
            bool isEmpty = nodes == null;
            if (isEmpty || revision != model.de()) {
                nodes = this.CollectNodes(model);
            }
            for (int index = 0; index < nodes.Length; index++) {
                YtP.qfR nodeData = model.dQ(nodes[index]);
                if (nodeData.h9() != 1d) {
                    this.Y(nodeData, context);
                    this.Shuffle(index, nodeData, context);
                } else {
                    nodeData.z();
                    nodeData.e(V.hv(nodeData, context));
                }
            }
        }

        private void Shuffle(int index, Ytw node, YtR context) {
            double threshold = context.d().dp();
            double movement = node.h6();
            if (adaptive) {
                // Adaptive mode swaps when h6() exceeds threshold * (2.0 - tolerance). With
                // threshold 10 and the default tolerance 0.25, the limit is 10 * 1.75 = 17.5.
                if (movement > (threshold * (2.0d - tolerance))) {
                    // Swapping while Ch's loop is still running changes which node sits at the
                    // positions not yet visited in this pass and in later passes. The target
                    // position wraps with modulo nodes.Length.
                    this.Swap(index, (index + stride + 1) % nodes.Length);
                }
                if ((nodes.Length > 2) && (context.j().o(0, 2) == 1)) {
                    // Each o call draws its own value, so the two positions can differ. Swap does
                    // nothing when they are equal.
                    this.Swap((context.j().o(index + 1, index + stride)) % nodes.Length, (context.j().o(index + 1, index + stride)) % nodes.Length);
                }
            } else {
                // Without adaptive mode, every processed node is swapped with the position given
                // by Tk(index + 1).
                this.Swap(index, context.j().Tk(index + 1));
            }
        }

        protected void Y(YtP.qfR f, YtR g) {
            f.z();
            int index = 0;
            while (index < v.y) {
                YtM kernel = (YtM) v.A(index);
                // kernelBuffer is reset before each kernel so one kernel's output does not carry
                // into the next. The empty hooks a(f) and a(kernel) run just before and just after
                // the kernel call.
                kernelBuffer.hJ();
                this.a(f);
                f.d(kernel.kk(f, g, kernelBuffer));
                this.a(kernel);
                index++;
            }
            f.e(V.hv(f, g));
            forceBuffer.hJ();
            bwh.kJ(f, g, forceBuffer);
        }

        private tK[] CollectNodes(YtP model) {
            // The revision is stored here so the next Ch compares model.de() against it. The
            // stride uses integer division, so with l equal to 10 it is 10 / 3 + 1 = 4.
            revision = model.de();
            stride = (((zaldaNia.jalsaTro.Algorithms.Graph) model.@do()).l / 3) + 1;
            return model.@do().xs();
        }

        protected void a(YtP.qfR f) {
        }

        protected void a(YtM f) {
        }

        private void Swap(int first, int second) {
            if (first != second) {
                tK swapped = nodes[second];
                nodes[second] = nodes[first];
                nodes[first] = swapped;
            }
        }
    }
}
