/*
 * Holds the settings of a compaction pass over a Yin representation and its RW graph, and prints
 * edges, faces and nodes for inspection. The print methods read angle, shape and minimum distance
 * values from representation, so Representation must be assigned before any of them is called.
 * Print(Yh, string) and PrintFace both end in PrintEdge, while Print(RL, string) hands the node to
 * a(node).
 */
namespace zaldaNia.Layout.Organic
{
    internal sealed partial class FaceCompactor : Yqt
    {
        private Yin representation;
        private RW graph;
        internal YOq reversal;
        private short strategy;
        public int gridSize;
        private bool alternativeMode;
        private Yij statistics;
        private int optimizationLevel = 3;

        public Yin Representation
        {
            set
            {
                // The graph is taken from the new representation in the same step, so the two stay
                // paired.
                representation = value;
                graph = (RW)representation.p();
            }
        }

        public int GridSize
        {
            set { gridSize = value; }
        }

        public Yij Statistics
        {
            set { statistics = value; }
        }

        public short Strategy
        {
            set { strategy = value; }
        }

        public int OptimizationLevel
        {
            get { return optimizationLevel; }
            set { optimizationLevel = value; }
        }

        public bool AlternativeMode
        {
            get { return alternativeMode; }
            set { alternativeMode = value; }
        }

        internal Yh Reverse(Yh edge)
        {
            // Depends on reversal having been assigned; with a null field the call throws
            // NullReferenceException.
            return reversal.u(edge);
        }

        internal void Print(Yh edge, string prefix)
        {
            Rf.Y(jO.G<object, object>(prefix, ' ', '\u009D', 156));
            PrintEdge(edge);
        }

        internal void PrintEdge(Yh edge)
        {
            // Seven slots: the edge, then three label and value pairs read from representation
            // through TE, Ta and TU.
            object[] parts = new object[7];
            parts[0] = edge;
            parts[1] = " angle=";
            parts[2] = representation.TE(edge);
            parts[3] = " shape=";
            parts[4] = representation.Ta(edge);
            parts[5] = " minDist=";
            parts[6] = representation.TU(edge);
            Rf.l(EY.t(parts, 676, 667));
        }

        internal void PrintFace(YfR face)
        {
            // Writes the face's edge count from face.Q().l, then one line per edge, then a closing
            // marker.
            Rf.l(jO.G<object, object>(">>>face size=", face.Q().l, 'Ϙ', 985));
            for (Rq edges = face.Q(); edges.h; edges.G())
            {
                PrintEdge(edges.S);
            }
            Rf.l("<<<face");
        }

        internal void Print(RL node, string prefix)
        {
            Rf.Y(jO.G<object, object>(prefix, ' ', 'İ', 305));
            a(node);
        }
    }
}
