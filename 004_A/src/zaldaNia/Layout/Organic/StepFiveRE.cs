/*
 * Runs compaction in three timed stages. YiG splits the representation's nodes, Yik compacts the
 * split representation into a positions map, and the splitter maps those positions back onto graph
 * before the map is released. Timings and counts from splitter and compactor are copied into
 * statistics, so Representation and Statistics must both be set before Compact.
 */
namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Compacts an orthogonal representation by splitting its nodes and running a compactor.
    /// </summary>
    internal class StepFiveRE : Yqt
    {
        public static readonly object BorderDpKey = "y.layout.orthogonal.kandinsky.KanCompactor.BORDER_DPKEY";

        protected Yin representation;
        protected RW graph;
        private YYU placementStrategy;
        private short strategy;
        protected short compactorType;
        private bool splitOption;
        private Yij statistics;
        private bool alternativeMode;
        protected int optimizationLevel = 3;
        protected int gridSize = 50;

        public StepFiveRE()
        {
            placementStrategy = new Yid();
        }

        public virtual Yin Representation
        {
            set
            {
                graph = (RW)value.p();
                representation = value;
            }
        }

        public virtual bool AlternativeMode
        {
            get { return alternativeMode; }
            set { alternativeMode = value; }
        }

        public virtual int GridSize
        {
            set { gridSize = value; }
        }

        public virtual Yij Statistics
        {
            set { statistics = value; }
        }

        public virtual short Strategy
        {
            get { return strategy; }
            set { strategy = value; }
        }

        public virtual short CompactorType
        {
            set { compactorType = value; }
        }

        public virtual int OptimizationLevel
        {
            get { return optimizationLevel; }
            set { optimizationLevel = value; }
        }

        public virtual bool SplitOption
        {
            set { splitOption = value; }
        }

        public virtual YYU PlacementStrategy
        {
            set { placementStrategy = value; }
        }

        public virtual void Compact()
        {
            Rf.l(this, 1, "------->>> Entering Compaction Phase");
            Ys timer = new Ys();
            Rf.l(this, 2, "-----> Introduce dummy nodes for labels");
            Rf.l(this, 2, "-----> Split nodes");
            YiG splitter = new YiG(representation, strategy, gridSize);
            // splitOption is passed through a member called on the YiG type, not on the splitter
            // instance.
            YiG.a(splitOption);
            splitter.b(AlternativeMode);
            splitter.Y();
            statistics.J = (int)timer.c();
            timer.yC();

            Rf.l(this, 2, "-----> Do compaction");
            Yik compactor = new Yik();
            compactor.a(Compactor);
            compactor.a((Yin)splitter.g());
            // The positions map belongs to the split representation's graph, not to graph, and
            // splitter.X reads it later.
            Rb positions = splitter.g().p().fY();
            Yf splitNodes = splitter.h();
            // Only a Yid strategy receives the split nodes; another strategy set through
            // PlacementStrategy is used without them.
            if (placementStrategy is Yid)
            {
                ((Yid)placementStrategy).a(splitNodes);
            }
            compactor.a(placementStrategy);
            compactor.a(optimizationLevel);
            compactor.a(positions);
            statistics.L = (int)timer.c();
            timer.yC();

            // Positions are mapped back onto graph before the map is released on the next line.
            splitter.X(positions, graph);
            splitter.g().p().kv(positions);
            statistics.N = (int)timer.c();
            statistics.S = splitter.l();
            statistics.bY = splitter.m();
            statistics.Z = splitter.k();
            statistics.W = compactor.c();
            statistics.P = compactor.e();
            statistics.v = compactor.f();
            statistics.A = compactor.a();
            Rf.l(this, 3, jO.G<object, object>("-> Total running time of compaction Phase: ", timer, '»', 186));
            Rf.l(this, 1, "<<<------- Leaving Compaction Phase");
        }

        protected virtual YiE Compactor
        {
            get
            {
                // Types 0, 1 and 2 each get a new compactor. Any other value writes a message and
                // returns null, which Compact still passes to compactor.a.
                switch (compactorType)
                {
                    case 1:
                        return new Yis();
                    case 0:
                        return new YiV();
                    case 2:
                        return new Yip();
                }
                Rf.l("Unknown Compactor !");
                return null;
            }
        }
    }
}
