/*
 * Routes edges of the context's graph. When cip is true, a changed edge is handed with its segment
 * to J. Static K routes one edge with cip off through Q. Static X asks a new Ftn for a route cost
 * with BD and accepts the edge only when that cost does not exceed its segment count from
 * context.R. Mr calls Bx on the Ftn when one exists.
 */
namespace l
{
    internal sealed partial class FJd {
        private FJF j;

        private zaldaNia.jalsaTro.Algorithms.Graph cim;

        private FJu u;

        private Ftn cin;

        private Fz cio;

        private Fz v;

        private Fz U;

        private bool cip = true;

        public FJd(FJF context) {
            j = context;
            cim = j.d();
            u = j.e();
        }

        public void Mr() {
            if (cin != null) {
                cin.Bx();
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool b() {
            return cip;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool value) {
            cip = value;
        }

        public static void K(FJF context, Fz edge) {
            FJd router = new FJd(context);
            router.cip = false;
            router.Q(new uW(edge));
            router.Mr();
        }

        public static bool X(FJF context, Fz edge) {
            uW route = new uW();
            uW segments = context.R(edge);
            FJd router = new FJd(context);
            router.cin = new Ftn(context);
            router.cip = false;
            double cost = router.cin.BD(edge, route);
            router.Mr();
            // Example: an edge in 3 segments is accepted at cost 3.0 and rejected at 3.5.
            if (cost > segments.l) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes edge and its partner hf(edge) from the edge list at edge's source node. With cip
        /// on, the segment of the edge that O returns from that list is then handed to J together
        /// with edge.
        /// </summary>
        private void X(Fz edge) {
            uA node = edge.u;
            Fz partner = j.hf(edge);
            uW edges = j.oZ(node);
            edges.j(edge);
            edges.j(partner);
            if (cip) {
                Fz first = edges.O();
                FWd segment = j.X(first);
                J(segment, edge);
            }
        }

        /// <summary>
        /// Picks a replacement according to the type cin.v reports, 0 to 4; any other value throws.
        /// With cip on, every type except 0 hands the segment at the edge's source node to J with
        /// the replacement.
        /// </summary>
        private void K(uW edges) {
            Fz replacement = null;
            for (uF cursor = edges.Q(); cursor.l; cursor.D()) {
                Fz edge = cursor.W;
                int type = cin.v(edge);
                switch (type) {
                case 4:
                    replacement = z(edge);
                    break;
                case 0:
                    replacement = m(edge);
                    break;
                case 3:
                    replacement = i(edge);
                    break;
                case 1:
                    replacement = E(edge);
                    break;
                case 2:
                    replacement = Qr(edge);
                    break;
                default:
                    throw new System.Exception("Bad routing edge type!");
                }
                if (cip && type != 0) {
                    FWd segment = cin.Gp(edge.u);
                    J(segment, replacement);
                }
            }
        }

        /// <summary>
        /// The Tx chain from edge must reach an edge whose source is node, because the loop has no
        /// other exit.
        /// </summary>
        private Fz w(uA node, Fz edge) {
            Fz current = j.Tx(edge);
            while (true) {
                if (current.u == node) {
                    break;
                }
                current = j.Tx(current);
            }
            return current;
        }

        /// <summary>
        /// Returns the first edge in segmentNode's segment whose source is node, or null when there
        /// is none.
        /// </summary>
        private Fz Q(uA node, uA segmentNode) {
            Fz result = null;
            FWd segment = cin.Gp(segmentNode);
            for (uF cursor = segment.l(); cursor.l; cursor.D()) {
                if (cursor.W.u == node) {
                    result = cursor.W;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Edges for which TY holds are passed to cim.N, all others to cim.Z.
        /// </summary>
        private void QQ(Fz edge) {
            if (j.TY(edge)) {
                cim.N(edge);
                return;
            }
            cim.Z(edge);
        }
    }
}
