/*
 * Extends HW with an edge-cost provider (ccz, which gives 1 per key by default) and optional edge
 * maps. FA creates the node map nodeEdgeMap and runs c with either the supplied override edge map
 * or a fresh map from r, then releases the maps it created. g solves on the given graph through
 * bpy.s between the first two terminals. It then uses the resulting integer map to write a text
 * label for each edge, set a value on each edge through bpu.oc, and move extra shift onto node
 * edges for selected edges.
 */
using M;
namespace M
{
    internal class BSa : HW
    {
        protected rS I;
        protected Bx ccz;
        protected bool cda;
        private ra edgeShifts;
        private rS nodeEdgeMap;
        private ra edgeMapOverride;
        private ra selectedEdges;
        public BSa()
        {
            ccz = new BSa.ConstantOneProvider();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(ra value)
        {
            edgeMapOverride = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void b(ra value)
        {
            selectedEdges = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(Bx value)
        {
            ccz = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(rS value)
        {
            I = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void a(bool value)
        {
            cda = value;
        }

        public override void FA()
        {
            c(false);
            // nodeEdgeMap exists only from here until the NC call at the end, and g reads it, so
            // g's lookups depend on running inside FA.
            nodeEdgeMap = r.Mr();

            if (edgeMapOverride != null)
            {
                c(edgeMapOverride);
            }
            else
            {
                // A map made here is passed to c and to bpu.S and then released; an override map
                // is left to its supplier.
                ra edgeMap = r.MN();
                c(edgeMap);
                bpu.S(edgeMap, r.Me().x, BGU.D);
                r.NV(edgeMap);
            }

            r.NC(nodeEdgeMap);
        }

        /// <summary>
        /// terminals needs at least two entries, and only terminals[0] and terminals[1] reach
        /// bpy.s.
        /// </summary>
        protected override double g(zaldaNia.jalsaTro.Algorithms.Graph graph, int count, ra weights, rF[] terminals, rv first, rv second, ra labels, rS nodeData)
        {
            BO timer = new BO();
            ra values = graph.MN();
            double result = -1d;
            result = bpy.s(graph, terminals[0], terminals[1], weights, values, count, first, second, bpw, T);
            timer.T();
            rB edges = r.Me();

            // For each edge, the builder gathers six values from the u, M and C keys of the edge
            // and of its partner bpu.kJ(edge); a missing u or M key reads as 0.
            while (edges.I)
            {
                Bz edge = edges.x;
                Bz partner = bpu.kJ(edges.x);
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                object lowerKey = u.I(edge);
                object upperKey = this.M.I(edge);
                int lowerValue = lowerKey == null ? 0 : values.r(lowerKey);
                int upperValue = upperKey == null ? 0 : values.r(upperKey);

                HW.m(builder, upperValue, '<');
                HW.m(builder, lowerValue, '>');
                int edgeValue = values.r(C.I(edge));
                int partnerValue = values.r(C.I(partner));
                HW.m(builder, partnerValue, '>');
                HW.m(builder, edgeValue, '<');

                lowerKey = u.I(partner);
                upperKey = this.M.I(partner);
                int partnerLower = lowerKey == null ? 0 : values.r(lowerKey);
                int partnerUpper = upperKey == null ? 0 : values.r(upperKey);

                HW.m(builder, partnerLower, '<');
                HW.m(builder, partnerUpper, '>');
                bpx += Gq.IL.Y<System.Text.StringBuilder>(builder, 791, '̆');
                labels.E(edge, Bay.f<object>(builder, 207, 141));
                // The edge value is start - end + 1, with end left at 0 when the edge's target has
                // a special role. For example, start 7 and end 4 give 4, while start 7 at a
                // special target gives 8.
                int start = values.r(bpv.I(edge));
                int end = 0;

                if (!HasSpecialRole(edge.R))
                {
                    end = values.r(v.I(edge));
                }

                bpu.oc(edge, start - end + 1);
                edges.X();
            }

            rG nodes = r.Mg();

            while (nodes.I)
            {
                rF node = nodes.a;

                // For nodes where bpu.kk holds, a selected reverse edge with a positive shift adds
                // that shift to the node's edge value. Its labels then move to the edge from
                // node.U(original): the neighbour gets reverseLabel joined with its own label, the
                // neighbour's reverse gets its own label joined with originalLabel, and both
                // source labels become empty.
                if (bpu.kk(node))
                {
                    rB outEdges = node.m();

                    while (outEdges.I)
                    {
                        Bz reverse = bpu.kJ(outEdges.x);

                        if (selectedEdges.z(reverse))
                        {
                            Bz nodeEdge = (Bz)nodeEdgeMap.I(node);
                            Bz shiftEdge = (Bz)edgeShifts.I(reverse);

                            // With no shift entry, or a shift of 0 or less, values and labels stay
                            // unchanged.
                            if (shiftEdge != null)
                            {
                                int shift = values.r(shiftEdge);

                                if (shift > 0)
                                {
                                    bpu.oc(nodeEdge, bpu.kP(nodeEdge) + shift);
                                    Bz original = bpu.kJ(reverse);
                                    string reverseLabel = (string)labels.I(reverse);
                                    string originalLabel = (string)labels.I(original);
                                    rB adjacent = node.U(original);
                                    adjacent.gP();
                                    Bz neighbor = adjacent.x;
                                    Bz neighborReverse = bpu.kJ(adjacent.x);
                                    string neighborLabel = (string)labels.I(neighbor);
                                    string neighborReverseLabel = (string)labels.I(neighborReverse);
                                    labels.E(neighbor, BrH.Wsc.w<string, string>(reverseLabel, neighborLabel, 981, 903));
                                    labels.E(neighborReverse, BrH.Wsc.w<string, string>(neighborReverseLabel, originalLabel, 4, 86));
                                    labels.E(reverse, string.Empty);
                                    labels.E(original, string.Empty);
                                }
                            }
                        }

                        outEdges.X();
                    }
                }

                nodes.X();
            }

            bpx /= 2;

            // The edge maps are released after their last read; values goes back to graph and the
            // rest go back to r.
            r.NV(bpv);
            r.NV(v);
            r.NV(C);
            r.NV(this.M);
            r.NV(u);
            r.NV(edgeShifts);

            graph.NV(values);
            return result;
        }

        private bool HasSpecialRole(rF node)
        {
            return bpu.kB(node) || bpu.kk(node);
        }

        protected static readonly int? Y = 2;

        /// <summary>
        /// The default ccz returns 1 for any key, so every edge costs 1 unless a(Bx) installs
        /// another provider, as BSr.FA does.
        /// </summary>
        private sealed class ConstantOneProvider : Gr
        {
            public ConstantOneProvider()
            {
            }

            public override int r(object key)
            {
                return 1;
            }
        }
    }
}
