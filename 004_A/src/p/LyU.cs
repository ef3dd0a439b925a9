/*
 * Undoes the grouping of nodes after a layout in the graph `u`. For each group in h, a
 * representative is restored from its saved nW record in T. The group's nodes are then rotated
 * toward the neighbours outside the group and moved by the representative's offset. Finally T is
 * handed back to the graph and the working fields are cleared. F needs R, T and h to be set first,
 * and it leaves h and R null, so it can run once per setup. Y calls nw on edges and their end
 * nodes wherever nx reports false.
 */
using p;

namespace p {
    internal sealed partial class LyU {
        internal aq u;

        internal p.ny T;

        internal gW R;

        internal LyU(aq graph) {
            this.u = graph;
        }

        internal void F() {
            this.R.N();
            // Gives each node its group number plus 1, indexed by node Q. A value of 0 marks a
            // node in no group, so a neighbour outside every group never matches a group id.
            int[] groupIds = new int[((zaldaNia.jalsaTro.Algorithms.Graph) this.u).y];
            int groupIndex = 0;
            while (groupIndex < this.h.Length) {
                nn members = this.h[groupIndex];
                ng memberCursor = members.p();
                while (((LU) memberCursor).u) {
                    groupIds[memberCursor.u.Q] = groupIndex + 1;
                    memberCursor.s();
                }

                groupIndex++;
            }

            int index = 0;
            while (index < this.h.Length) {
                nn group = this.h[index];
                nD representative = group.o();
                // The representative's offset is its current left/top corner (centre minus half of
                // the K and n sizes) minus the gm and m values saved in `previous`.
                Ly center = this.u.p(representative);
                nW previous = (nW) this.T.n((object) representative);
                LW size = this.u.aa(representative);
                double left = center.u - (size.K / 2.0d);
                double top = center.E - (size.n / 2.0d);
                double previousLeft = previous.gm;
                double previousTop = previous.m;
                double deltaX = left - previousLeft;
                double deltaY = top - previousTop;
                // The representative gets its saved Q and i values back through j, and m then sets
                // it to 0, 0 before the rotation and shift below.
                this.u.j(representative, previous.Q, previous.i);
                this.u.m(representative, 0.0d, 0.0d);
                int groupId = groupIds[representative.Q];
                double directionX = 0.0d;
                double directionY = 0.0d;
                nL edges = representative.z();
                // Adds up the vectors from each outside neighbour to the centre, each divided by
                // its distance. Neighbours in the same group and neighbours at distance 0 add
                // nothing.
                while (edges.u) {
                    LZ edge = edges.X;
                    nD neighbor = edge.nL(representative);
                    if (groupIds[neighbor.Q] != groupId) {
                        double dx = center.u - this.u.V(neighbor);
                        double dy = center.E - this.u.i(neighbor);
                        double distance = jU.u(dx * dx + dy * dy, 'ƍ', 'Ɗ');
                        if (distance > 0.0d) {
                            dx /= distance;
                            dy /= distance;
                            directionX += dx;
                            directionY += dy;
                        }
                    }

                    edges.s();
                }

                // Rotation is skipped when both components are exactly 0.
                if (directionX != 0.0d || directionY != 0.0d) {
                    // Dividing by the norm gives a cosine/sine pair for i. For example, a sum of
                    // (3, 4) with norm 5 gives cos 0.6 and sin 0.8.
                    double norm = jU.u(directionX * directionX + directionY * directionY, 'Ȗ', 'ȑ');
                    directionX /= norm;
                    directionY /= norm;
                    this.i(group.p(), directionX, directionY);
                }

                // Every node of the group, the representative included, is moved by the same
                // deltaX and deltaY after the rotation.
                ng groupNodes = group.p();
                while (((LU) groupNodes).u) {
                    nD node = groupNodes.u;
                    this.u.y(node, deltaX, deltaY);
                    groupNodes.s();
                }

                index++;
            }

            // T goes back to the graph before the fields are cleared. Clearing them prevents a
            // second call from reusing stale group data.
            this.u.RS(this.T);
            this.ccl = null;
            this.h = null;
            this.R = null;
        }

        /// <summary>
        /// Resets the cursor, then rotates each node's V/i coordinates about 0, 0 and stores the
        /// result with m. For example, (1, 0) with cos 0.6 and sin 0.8 becomes (0.6, 0.8).
        /// </summary>
        internal void i(ng nodes, double cos, double sin) {
            nodes.t();
            while (((LU) nodes).u) {
                nD node = nodes.u;
                double x = this.u.V(node);
                double y = this.u.i(node);
                this.u.m(nodes.u, (x * cos) - (sin * y), (x * sin) + (cos * y));
                nodes.s();
            }
        }

        /// <summary>
        /// The cursor is reset first. For each edge, its endpoints b and w are checked and passed
        /// to nw before the edge itself.
        /// </summary>
        internal void Y(nL edges) {
            edges.t();
            while (edges.u) {
                LZ edge = edges.X;
                if (!this.u.nx(edge.b)) {
                    this.u.nw(edge.b);
                }

                if (!this.u.nx(edge.w)) {
                    this.u.nw(edge.w);
                }

                if (!this.u.nx(edge)) {
                    this.u.nw(edge);
                }

                edges.s();
            }
        }

        /// <summary>
        /// Loops on `state` and returns `result` when the state reaches 5, 8 or 10. State 7 sets
        /// result to Math.Round(a, b) and state 9 sets it to a fixed constant. The start and the
        /// branches depend on entries of Uc.OR, Uy.Y and LTc.TFK.OM and on b, c, d and the pass
        /// count.
        /// </summary>
        internal static double t(double a, int b, char c, int d) {
            double result = 0.0d;
            int pass = 0;
            int[] entryStates = Uc.OR;
            char[] branchStates = Uy.Y;
            int[] exitStates = LTc.TFK.OM;
            int state = 0;
            while (true) {
                switch (state) {
                    case 0:
                        pass = 0;
                        state = entryStates[124] - 63542;
                        continue;
                    case 1: {
                        pass++;
                        int numerator = 340;
                        int offset = 148;
                        int next = 8;
                        if (170 < (numerator / 2) - offset) {
                            next = 6;
                        }

                        state = next;
                        continue;
                    }

                    case 3:
                        state = 6;
                        continue;
                    case 5:
                    case 8:
                    case 10:
                        return result;
                    case 6: {
                        int next;
                        switch (((d ^ c) - 77) ^ pass) {
                            case 0:
                                next = branchStates[14] - 12562;
                                break;
                            default:
                                next = 9;
                                break;
                        }

                        state = next;
                        continue;
                    }

                    case 7:
                        result = System.Math.Round(a, b);
                        state = 1;
                        continue;
                    case 9:
                        result = 0.4962564451989236d;
                        state = exitStates[429] - 60508;
                        continue;
                    default:
                        state = 0;
                        continue;
                }
            }
        }
    }
}
