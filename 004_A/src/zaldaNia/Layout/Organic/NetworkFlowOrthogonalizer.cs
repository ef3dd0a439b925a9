/*
 * Computes bends and angles for each edge of representation's graph from a flow in an auxiliary
 * network. Orthogonalize(Yz) lets R build the network, the two arc lists, the terminals and the
 * arc maps held in the fields. SolveNetwork then runs the solver, Yiz unless Solver replaced it,
 * and turns the flow into one bend string and one angle per edge. SolveNetwork hands the arc-map
 * fields to graph.kX at its end, so each run needs R to fill them anew. The parameterless
 * Orthogonalize also writes the strings into representation.
 */
using System.Text;

namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Assigns bends and angles to the edges of an orthogonal representation
    /// by solving a network flow problem.
    /// </summary>
    internal partial class NetworkFlowOrthogonalizer : YqE
    {
        protected static readonly int? ZeroValue = 0;
        protected static readonly int? OneValue = 1;
        protected static readonly int? ThreeValue = 3;

        /// <summary>
        /// The graph to work on.
        /// </summary>
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        protected Yin representation;

        protected Yz faceArcs;
        protected Yz leftArcs;
        protected Yz rightArcs;
        protected Yz angleIncreaseArcs;
        protected Yz angleDecreaseArcs;
        protected Yz arcCosts;
        protected Yz arcCapacities;

        /// <summary>
        /// The total number of bends of the orthogonal layout.
        /// </summary>
        protected int bendCount;
        protected bool extended;
        protected Yih solver;
        private bool postProcessing;

        public NetworkFlowOrthogonalizer()
        {
            solver = new Yiz();
        }

        public virtual Yin Representation
        {
            set
            {
                representation = value;
                graph = value.p();
            }
        }

        public virtual bool Extended
        {
            get { return extended; }
            set { extended = value; }
        }

        public virtual bool PostProcessing
        {
            get { return postProcessing; }
            set { postProcessing = value; }
        }

        public virtual Yih Solver
        {
            set { solver = value; }
        }

        public virtual int BendCount
        {
            get { return bendCount; }
        }

        public virtual void Orthogonalize()
        {
            Yz bendStrings = graph.fx();
            Orthogonalize(bendStrings);
            representation.F(bendStrings, graph.fp().S, Yia.w);
            graph.kX(bendStrings);
        }

        public virtual void Orthogonalize(Yz bendStrings)
        {
            zaldaNia.jalsaTro.Algorithms.Graph network = new zaldaNia.jalsaTro.Algorithms.Graph();
            Yz networkArcMap = network.fx();
            Rt firstArcList = new Rt();
            Rt secondArcList = new Rt();
            Rb networkNodeMap = network.fY();
            // R fills both slots, and SolveNetwork passes terminals[0] and terminals[1] to the
            // solver.
            RL[] terminals = new RL[2];
            int flowValue = R(network, networkArcMap, firstArcList, terminals, networkNodeMap, secondArcList);
            SolveNetwork(network, flowValue, networkArcMap, terminals, firstArcList, secondArcList, bendStrings, networkNodeMap);
            if (postProcessing)
            {
                // Post-processing reads the finished bend strings before the network maps are
                // released below.
                Y(representation, bendStrings);
            }
            network.kX(networkArcMap);
            network.kv(networkNodeMap);
        }

        protected virtual double SolveNetwork(zaldaNia.jalsaTro.Algorithms.Graph network,
                                              int flowValue,
                                              Yz networkArcMap,
                                              RL[] terminals,
                                              Rt firstArcList,
                                              Rt secondArcList,
                                              Yz bendStrings,
                                              Rb networkNodeMap)
        {
            Ys timer = new Ys();
            Yz flow = network.fx();
            double cost = solver.x(network, terminals[0], terminals[1], networkArcMap, flow, flowValue,
                                   firstArcList, secondArcList, arcCosts, arcCapacities);
            Rf.K(this, jO.G<object, object>("---> Solving Network took ", timer, 'ˮ', 751));
            timer.yC();
            bendCount = 0;

            // One builder is shared by all edges, and YC.a is applied to it at the top of each
            // pass before new symbols are added.
            StringBuilder bends = new StringBuilder(12);
            Rq edges = graph.fp();
            while (edges.h)
            {
                Yh edge = edges.S;
                Yh reverse = representation.TT(edges.S);
                YC.a<StringBuilder>(bends, 0, 'h', 3);

                object arc = rightArcs.j(edge);
                // Left, right and angle arcs may be absent for an edge and then count as zero
                // flow; face arcs are looked up without that check, so every edge and its reverse
                // need one.
                int rightOfEdge = arc != null ? flow.T(arc) : 0;
                arc = leftArcs.j(edge);
                int leftOfEdge = arc != null ? flow.T(arc) : 0;
                // The string has a fixed order: left and right of the edge, the two face flows,
                // then right and left of the reverse. With left 1 and face-of-edge 2 and all else
                // 0 it reads "<<<".
                AppendRepeated(bends, leftOfEdge, '<');
                AppendRepeated(bends, rightOfEdge, '>');

                int faceOfEdge = flow.T(faceArcs.j(edge));
                int faceOfReverse = flow.T(faceArcs.j(reverse));
                AppendRepeated(bends, faceOfReverse, '>');
                AppendRepeated(bends, faceOfEdge, '<');

                arc = rightArcs.j(reverse);
                int rightOfReverse = arc != null ? flow.T(arc) : 0;
                arc = leftArcs.j(reverse);
                int leftOfReverse = arc != null ? flow.T(arc) : 0;
                AppendRepeated(bends, rightOfReverse, '<');
                AppendRepeated(bends, leftOfReverse, '>');

                bendCount += VY.j<StringBuilder>(bends, 928, 986);
                bendStrings.j(edge, Cs.R<object>(bends, 'Ǎ', 427));

                arc = angleIncreaseArcs.j(edge);
                int increase = arc != null ? flow.T(arc) : 0;
                arc = angleDecreaseArcs.j(edge);
                int decrease = arc != null ? flow.T(arc) : 0;
                // The angle is increase minus decrease plus one: no flow gives 1, increase 2 gives
                // 3, decrease 1 gives 0.
                representation.Rn(edge, increase - decrease + 1);
                edges.G();
            }

            // Logs bendCount / 2 before the halving on the next line, so the logged number equals
            // the stored one.
            Rf.l(this, 1, jO.G<object, object>("Number of bends: ", bendCount / 2, '\u0004', 5));
            bendCount /= 2;
            Rf.l(this, 3, jO.G<object, object>("---> Parsing Network solution took ", timer, 'ϕ', 980));
            graph.kX(angleIncreaseArcs);
            graph.kX(angleDecreaseArcs);
            graph.kX(faceArcs);
            graph.kX(leftArcs);
            graph.kX(rightArcs);
            // Returns the cost reported by the solver, which Orthogonalize does not use.
            return cost;
        }

        protected static void AppendRepeated(StringBuilder builder, int count, char symbol)
        {
            // A count of zero or less appends nothing.
            for (int i = 0; i < count; i++)
            {
                Ef.kT.B<StringBuilder>(builder, symbol, '%', ',');
            }
        }
    }
}
