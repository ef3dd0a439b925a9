/*
 * Turns an integer program over an auxiliary network into bends and angles for each edge of
 * representation's graph. Orthogonalize lets yT build the network with its node data and two arc
 * maps. SolveNetwork then solves it with YnM and reads the flow through bendArcs and angleArcs, so
 * yT must fill both for every edge. The per-edge bend strings are optionally post-processed
 * through YCn, handed to representation.F, and all temporary maps are released at the end.
 */
using System.Text;

namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Assigns bends and angles to the edges of an orthogonal representation
    /// by solving an integer linear program.
    /// </summary>
    internal sealed partial class IlpOrthogonalizer : YqE
    {
        /// <summary>
        /// Small tolerance added to a flow value before AppendRepeated turns it into a repeat
        /// count.
        /// </summary>
        private static double Epsilon = 0.001;
        private static readonly int? ZeroValue = 0;
        private static readonly int? OneValue = 1;
        private static readonly int? ThreeValue = 3;

        protected zaldaNia.jalsaTro.Algorithms.Graph graph;
        protected Yin representation;
        private Yz bendArcs;
        private Yz angleArcs;
        private int bendCount;
        private bool postProcessing;

        public int BendCount
        {
            get { return bendCount; }
        }

        public Yin Representation
        {
            set
            {
                representation = value;
                graph = representation.p();
            }
        }

        public bool PostProcessing
        {
            get { return postProcessing; }
            set { postProcessing = value; }
        }

        public void Orthogonalize()
        {
            Rf.l(this, 1, "------->>> Entering Layout Phase");
            Ys totalTimer = new Ys();
            Ys timer = new Ys();
            zaldaNia.jalsaTro.Algorithms.Graph network = new zaldaNia.jalsaTro.Algorithms.Graph();
            Rb nodeData = network.fY();
            Yz firstArcData = network.fx();
            Yz secondArcData = network.fx();
            yT(network, nodeData, firstArcData, secondArcData);
            Rf.l(this, 3, jO.G<object, object>("Prof: ---> Constructing network took ", timer, 'ɡ', 608));
            Yz bendStrings = graph.fx();
            SolveNetwork(network, nodeData, firstArcData, secondArcData, bendStrings);
            // Post-processing runs on the bend strings before representation.F reads them, and
            // only on edges that BendOrMarkedEdgeFilter accepts.
            if (postProcessing)
            {
                YCn postProcessor = new YCn();
                Yx marked = graph.yT(YCC.v);
                YRM reversal = representation.o();
                postProcessor.F(representation, new BendOrMarkedEdgeFilter(bendStrings, marked, reversal));
            }
            representation.F(bendStrings, graph.fp().S, Yia.w);
            // The temporary maps are released only after representation.F has used bendStrings.
            graph.kX(bendStrings);
            network.kv(nodeData);
            network.kX(firstArcData);
            network.kX(secondArcData);
            Rf.l(this, 1, jO.G<object, object>("Prof: -> Total running time of layout Phase: ", totalTimer, '̞', 799));
            Rf.l(this, 1, "<<<------- Leaving Layout Phase");
        }

        private void SolveNetwork(zaldaNia.jalsaTro.Algorithms.Graph network,
                                  Rb nodeData,
                                  Yz firstArcData,
                                  Yz secondArcData,
                                  Yz bendStrings)
        {
            Ys timer = new Ys();
            bendCount = 0;
            Yz flow = network.fx();
            YnM ilpSolver = new YnM();
            ilpSolver.y(network, (Yx)null, (Yx)secondArcData, (Yx)firstArcData, (Yx)nodeData, flow, (Rb)null);
            Rf.l(this, 3, jO.G<object, object>("Prof: ---> Solving Network took ", timer, '˧', 742));
            timer.yC();
            Rf.l(this, 5, "Bends of edges: ");
            for (Rq edges = graph.fp(); edges.h; edges.G())
            {
                Yh edge = edges.S;
                StringBuilder bends = new StringBuilder();
                // Flow on the edge's own bend arc becomes '<' symbols, and flow on the arc of
                // representation.TT(edge) becomes '>' symbols written first: forward 1 and
                // backward 2 give ">><".
                int forward = flow.T(bendArcs.j(edge));
                int backward = flow.T(bendArcs.j(representation.TT(edge)));
                AppendRepeated(bends, backward, '>');
                AppendRepeated(bends, forward, '<');
                // The VY.j value of each string is summed over all edges and halved after the
                // loop; integer division drops an odd remainder, so a sum of 7 yields 3.
                bendCount += VY.j<StringBuilder>(bends, 949, 975);
                bendStrings.j(edge, Cs.R<object>(bends, '̉', 879));
                // Edges whose edge.R.k is 4 or more get a fixed angle value of 1; the rest take
                // their angle arc's flow plus one, so a flow of 2 becomes 3.
                if (edge.R.k >= 4)
                {
                    representation.Rn(edge, 1);
                }
                else
                {
                    int angle = flow.T(angleArcs.j(edge));
                    representation.Rn(edge, angle + 1);
                }
            }
            bendCount /= 2;
            Rf.l(this, 1, string.Concat("Stat: Number of bends: ", bendCount));
            Rf.l(this, 3, string.Concat("Prof: ---> Parsing ILP solution took ", timer));
        }

        private static void AppendRepeated(StringBuilder builder, double value, char symbol)
        {
            // A count of zero or less appends nothing.
            int count = RO.HC(YCL.I(value + Epsilon, 'ʯ', 644));
            for (int i = 0; i < count; i++)
            {
                Ef.kT.B<StringBuilder>(builder, symbol, 'ɾ', 'ɷ');
            }
        }

        /// <summary>
        /// Accepts edges that have bends or whose original edge, or its reverse, is marked.
        /// </summary>
        private sealed class BendOrMarkedEdgeFilter : bR
        {
            private readonly Yz bendStrings;
            private readonly Yx marked;
            private readonly YRM reversal;

            public BendOrMarkedEdgeFilter(Yz bendStrings, Yx marked, YRM reversal)
            {
                this.bendStrings = bendStrings;
                this.marked = marked;
                this.reversal = reversal;
            }

            public override bool V(object item)
            {
                Yh edge = (Yh)item;
                // An edge passes when its bend string has a positive hV.D value, or when marked
                // holds reversal.Y of the edge or of reversal.u(edge).
                if (hV.D<string>((string)bendStrings.j(edge), 302, 'ġ') <= 0 && !marked.V(reversal.Y(edge)))
                {
                    return marked.V(reversal.Y(reversal.u(edge)));
                }
                return true;
            }
        }
    }
}
