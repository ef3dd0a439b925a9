/*
 * Holds an orthogonal representation and a distance through write-only properties; distance stays
 * -1 until Distance is set.
 */
namespace E {
    internal sealed class HWe {
        private Hoj graph;
        private @or helper;
        private double distance = -1d;
        public HWe() {
        }
        public double Distance {
            set {
                distance = value;
            }
        }
        public Hoj OrthogonalRepresentation {
            set {
                graph = value;
            }
        }
    }
}
