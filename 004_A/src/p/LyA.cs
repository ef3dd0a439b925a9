/*
 * Keeps the graph `graph` in step with changes to another graph by turning incoming graph events
 * into deferred tasks. Gc picks a task type from the event kind and hands the task to the layouter
 * through `layouter.a`. Each task does its work only when its mr method is run. Sync tasks look up
 * the counterpart element in `graph`, apply it there, and then refresh the neighbours of the
 * affected nodes through the layouter. Cleanup tasks pass the element straight to a `graph` call.
 */
using p;

namespace p {
    internal sealed class LyA : p.Qg {
        /// <summary>
        /// Receives every scheduled task and supplies the per-node info read in UpdateNeighbors.
        /// </summary>
        private p.Lgv layouter;

        private WA graph;

        /// <summary>
        /// Both arguments are checked before either field is set, so a failed construction assigns
        /// nothing.
        /// </summary>
        public LyA(p.Lgv layouter, WA graph) {
            if (layouter == null) {
                throw new System.ArgumentNullException("layouter must not be null");
            }
            if (graph == null) {
                throw new System.ArgumentNullException("graph must not be null");
            }
            this.layouter = layouter;
            this.graph = graph;
        }

        /// <summary>
        /// Event kind r schedules node cleanup, p and M schedule edge cleanup, D schedules node
        /// sync and j schedules edge sync; any other kind is ignored. The payload `y` is cast to
        /// the type the chosen kind expects.
        /// </summary>
        public void Gc(p.QT graphEvent) {
            if (graphEvent.P == p.QL.r) {
                this.ScheduleNodeCleanup((nD) graphEvent.y);
            } else if (graphEvent.P == p.QL.p || graphEvent.P == p.QL.M) {
                this.ScheduleEdgeCleanup((p.LZ) graphEvent.y);
            } else if (graphEvent.P == p.QL.D) {
                this.ScheduleNodeSync((nD) graphEvent.y);
            } else if (graphEvent.P == p.QL.j) {
                this.ScheduleEdgeSync((p.LZ) graphEvent.y);
            }
        }

        protected void ScheduleEdgeSync(p.LZ edge) {
            this.layouter.a((p.LnE) new LyA.EdgeSyncTask(this, edge));
        }

        /// <summary>
        /// Applies the counterpart through `graph.e`, then refreshes the neighbours of both
        /// endpoints `b` and `w` of the original edge.
        /// </summary>
        protected void SyncEdge(p.LZ counterpart, p.LZ edge) {
            this.graph.e(counterpart);
            this.UpdateNeighbors(edge.b);
            this.UpdateNeighbors(edge.w);
        }

        protected void ScheduleNodeSync(nD node) {
            this.layouter.a((p.LnE) new LyA.NodeSyncTask(this, node));
        }

        /// <summary>
        /// The counterpart is passed to the `p` method of the Graph base type, then the neighbours
        /// of the original node are refreshed.
        /// </summary>
        protected void SyncNode(nD counterpart, nD node) {
            ((zaldaNia.jalsaTro.Algorithms.Graph) this.graph).p(counterpart);
            this.UpdateNeighbors(node);
        }

        protected void ScheduleEdgeCleanup(p.LZ edge) {
            this.layouter.a((p.LnE) new LyA.EdgeCleanupTask(this, edge));
        }

        protected void ScheduleNodeCleanup(nD node) {
            this.layouter.a((p.LnE) new LyA.NodeCleanupTask(this, node));
        }

        /// <summary>
        /// For each neighbour, reads h6 from the layouter's info for that node and passes 1.0 and
        /// that value plus 0.5 through vE.oU.n to `layouter.h().GD`. A neighbour with no info
        /// counts as 0.
        /// </summary>
        protected void UpdateNeighbors(nD node) {
            ng neighbors = node.so();
            while (((LU) neighbors).u) {
                nD neighbor = neighbors.u;
                p.LLB info = this.layouter.a((object) neighbor);
                double value = 0.0d;
                if (info != null) {
                    value = info.h6();
                }
                // Example: h6 of 0.25 gives a second argument of 0.75; a neighbour with no info
                // gives 0.5.
                this.layouter.h().GD(neighbor, vE.oU.n(1.0d, value + 0.5d, 'Š', 293));
                neighbors.s();
            }
        }

        private sealed class EdgeSyncTask : p.LnE {
            private readonly p.LZ edge;

            private readonly p.LyA owner;

            public EdgeSyncTask(p.LyA owner, p.LZ edge) {
                this.owner = owner;
                this.edge = edge;
            }

            /// <summary>
            /// Does nothing if `graph` has no counterpart for the edge, or if `nx` reports false
            /// for that counterpart.
            /// </summary>
            public void mr() {
                p.LZ counterpart = this.owner.graph.Qu(this.edge);
                if ((counterpart == null)) {
                    return;
                }
                if (!this.owner.graph.nx(counterpart)) {
                    return;
                }
                this.owner.SyncEdge(counterpart, this.edge);
            }
        }

        private sealed class NodeSyncTask : p.LnE {
            private readonly nD node;

            private readonly p.LyA owner;

            public NodeSyncTask(p.LyA owner, nD node) {
                this.owner = owner;
                this.node = node;
            }

            /// <summary>
            /// Unlike the edge task, only a null counterpart stops the sync; no nx check is made.
            /// </summary>
            public void mr() {
                nD counterpart = this.owner.graph.QV(this.node);
                if ((counterpart == null)) {
                    return;
                }
                this.owner.SyncNode(counterpart, this.node);
            }
        }

        private sealed class EdgeCleanupTask : p.LnE {
            private readonly p.LZ edge;

            private readonly p.LyA owner;

            public EdgeCleanupTask(p.LyA owner, p.LZ edge) {
                this.owner = owner;
                this.edge = edge;
            }

            /// <summary>
            /// The edge object from the event is passed unchanged to `graph.Y`.
            /// </summary>
            public void mr() {
                this.owner.graph.Y(this.edge);
            }
        }

        private sealed class NodeCleanupTask : p.LnE {
            private readonly nD node;

            private readonly p.LyA owner;

            public NodeCleanupTask(p.LyA owner, nD node) {
                this.owner = owner;
                this.node = node;
            }

            /// <summary>
            /// The node is passed to `graph.o` as a plain object.
            /// </summary>
            public void mr() {
                this.owner.graph.o((object) this.node);
            }
        }
    }
}
