/*
 * Compacts the representation directly, without splitting nodes, and writes grid-scaled node
 * positions into graph. Compact first calls representation.yw on each edge for which yo fails, and
 * sets both Ra values of every edge to one. When strategy is 1, it adds two Yix constraints for
 * each marked face. It then configures a Yik with the compactor chosen by compactorType and a YYL
 * placement. The grid positions are multiplied by gridSize and stored through graph.W, and
 * statistics must be set before Compact runs.
 */
namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Compacts an orthogonal representation and scales the resulting positions to the grid.
    /// </summary>
    internal sealed class StepFourRE : Yqt
    {
        private Yin representation;
        private RW graph;
        private short strategy;
        private short compactorType;
        public int gridSize;
        private bool alternativeMode;
        private Yij statistics;
        private int optimizationLevel = 3;

        public Yin Representation
        {
            set
            {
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

        public short CompactorType
        {
            set { compactorType = value; }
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

        public void Compact()
        {
            Rf.K(this, "------->>> Entering Compaction Phase");
            Ys timer = new Ys();

            // The edges are read into an array before the loop, so calls to yw do not happen while
            // a live cursor walks the graph.
            Yh[] edges = graph.fA();
            for (int i = 0; i < edges.Length; i++)
            {
                Yh edge = edges[i];
                if (!representation.yo(edge))
                {
                    representation.yw(edge);
                }
            }

            for (Rq cursor = representation.p().fp(); cursor.h; cursor.G())
            {
                representation.Ra(cursor.S, 1);
                representation.Ra(cursor.S, 1d);
            }

            Yx marked = graph.yT(YCC.v);
            if (strategy == 1)
            {
                // Only strategy 1 adds face constraints, and only for faces in the marked set.
                for (Yk faces = representation.A(); faces.h; faces.G())
                {
                    YfR face = (YfR)faces.U;
                    if (marked.V(face))
                    {
                        // Slots are indexed by yu(faceEdge).A(), which must lie in 0 to 3. Only
                        // edges whose TE value is 1 fill a slot, and a slot no such edge reaches
                        // stays null.
                        RL[] corners = new RL[4];
                        for (Rq faceEdges = face.Q(); faceEdges.h; faceEdges.G())
                        {
                            Yh faceEdge = faceEdges.S;
                            if (representation.TE(faceEdge) == 1)
                            {
                                corners[representation.yu(faceEdge).A()] = faceEdge.R;
                            }
                        }
                        // The first constraint links corners 1 and 0 and the second links corners
                        // 2 and 1, each with its own Yia value.
                        Yix firstConstraint = new Yix(corners[1], corners[0], 2, 1, Yia.X);
                        representation.a(firstConstraint);
                        Yix secondConstraint = new Yix(corners[2], corners[1], 2, 1, Yia.G);
                        representation.a(secondConstraint);
                    }
                }
            }

            statistics.J = (int)timer.c();
            timer.yC();

            Yik compactor = new Yik();
            compactor.a(optimizationLevel);
            // An unknown type only writes a message, and compaction then runs without a compactor
            // or placement set here.
            switch (compactorType)
            {
                case 2:
                    compactor.a((YiE)new Yip());
                    compactor.a((YYU)new YYL());
                    break;
                case 1:
                    compactor.a((YiE)new Yis());
                    compactor.a((YYU)new YYL());
                    break;
                case 0:
                    compactor.a((YiE)new YiV());
                    compactor.a((YYU)new YYL());
                    break;
                default:
                    Rf.l("Unknown Compactor !");
                    break;
            }

            Rb positions = graph.fY();
            compactor.a(representation);
            compactor.a(alternativeMode);
            compactor.a(positions);
            statistics.L = (int)timer.c();
            timer.yC();

            int scaleX = gridSize;
            int scaleY = gridSize;
            for (RR nodes = graph.fu(); nodes.h; nodes.G())
            {
                RL node = nodes.d;
                Yb gridPosition = (Yb)positions.j(node);
                // Both axes use gridSize: with gridSize 50, grid point (3, 2) becomes (150, 100).
                Yb position = new Yb(gridPosition.D * scaleX, gridPosition.i * scaleY);
                positions.j(node, position);
                graph.W(node, position.D, position.i);
            }
            // The scaled points were also stored in positions, but the map is handed to graph.kv
            // here, and the node coordinates set through graph.W carry the result.
            graph.kv(positions);

            statistics.W = compactor.c();
            statistics.P = compactor.e();
            statistics.v = compactor.f();
            statistics.A = compactor.a();
            Rf.K(this, jO.G<object, object>("Prof: -> Total running time of compaction Phase: ", timer, 'Π', 929));
            Rf.K(this, "<<<------- Leaving Compaction Phase");
        }
    }
}
