/*
 * Collects layout changes that may arrive from other threads and applies them in batches. Queued
 * tasks run in W. Per-node values, points, pairs, resets and per-edge values wait in their own
 * maps until Z writes them into records from graph.V(). Subclasses supply HC and LC to find those
 * records. J and T report whether either kind of work is waiting.
 */
namespace A {
	internal abstract class RSB : USB {
		/// <summary>
		/// Holds tasks for W and is also the single lock object for every buffer, so setters, J, T,
		/// W and Z never overlap.
		/// </summary>
		private readonly ZGC pendingTasks;
        protected JDB alz;
        /// <summary>
        /// Each map here is keyed by an edge, and the maps below by a node. Z empties each one once
        /// its entries have been applied.
        /// </summary>
        private JHM edgeValues;
        private JHM uValues;
        private JHM pValues;
        private JHM lValues;
        private JHM rValues;
        private JHM mValues;
        private JHM gValues;
        private ZGC nodesToReset;
        private JHM points;
        /// <summary>
        /// Holds the WZ.NZ pairs built by UC.
        /// </summary>
        private JHM valuePairs;



		/// <summary>
		/// Instantiates a new instance of the <see cref="RSB"/> class.
		/// </summary>
        public RSB() {
            pendingTasks = new ZCB();
            edgeValues = new TSM();
            uValues = new TSM();
            pValues = new TSM();
            lValues = new TSM();
            rValues = new TSM();
            mValues = new TSM();
            gValues = new TSM();
            nodesToReset = new ZCB();
            points = new TSM();
            valuePairs = new TSM();
        }



		/// <summary>
		/// May return null for an edge without a record, in which case Z skips that entry.
		/// </summary>
		public abstract GFB.XDB LC(GFB structures, object edge);

		/// <summary>
		/// Same contract for nodes. Every node pass in Z finds its records through this method.
		/// </summary>
		public abstract GFB.VDB HC(GFB structures, object node);



		/// <summary>
		/// Only queues the task; nothing runs until the next W call.
		/// </summary>
		public virtual void O(OAB task) {
			lock (pendingTasks) {
				pendingTasks.K(task);
			}
		}

        /// <summary>
        /// Runs all queued tasks in queue order while holding the lock, then calls R on graph.V()
        /// after the lock is released.
        /// </summary>
        public virtual void W(WSB graph) {
            lock (pendingTasks) {
                // With nothing queued the method returns here, so graph.V().R() is skipped as
                // well.
                if (pendingTasks.Q) {
                    return;
                }
                QQ iterator = pendingTasks.ZC();
                while (iterator.S) {
                    try {
                        OAB task = (OAB)iterator.D();
                        // The task leaves the queue before it runs, so a task that throws is not
                        // retried on the next call. The rethrown exception keeps only the message
                        // text.
                        iterator.F();
                        task.U();
                    }
                    catch (System.Exception e) {
                        throw new System.Exception(e.Message);
                    }
                }
            }
            graph.V().R();
        }

		/// <summary>
		/// Buffers a value that Z later passes to the edge record's G. The null check runs under
		/// the lock and rejects the call before anything is stored.
		/// </summary>
		public virtual void Q(KGC edge, double value) {
			lock (pendingTasks) {
				if (edge == null) {
					throw new System.ArgumentNullException("Edge must not be null");
				}
				edgeValues.O(edge, value);
			}
		}

        /// <summary>
        /// This method and the five below each buffer one value per node for a different record
        /// setter: U here, then P, L, R, M and G in turn.
        /// </summary>
        public virtual void V(DBC node, double value) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				uValues.O(node, value);
			}
		}

		public virtual void BC(DBC node, double value) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pValues.O(node, value);
			}
		}

		public virtual void MC(DBC node, double value) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				lValues.O(node, value);
			}
		}

		public virtual void YC(DBC node, double value) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				rValues.O(node, value);
			}
		}

		public virtual void IC(DBC node, double value) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				mValues.O(node, value);
			}
		}

		public virtual void PC(DBC node, double value) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				gValues.O(node, value);
			}
		}

		/// <summary>
		/// Marks the node for the argument-free U() call, which Z makes after all other buffered
		/// changes.
		/// </summary>
		public virtual void RC(DBC node) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodesToReset.K(node);
			}
		}

		public virtual void EC(DBC node, YAB point) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				points.O(node, point);
			}
		}

		/// <summary>
		/// Z passes first to L and second to R. Pairs are applied after the single L values and
		/// before the single R values.
		/// </summary>
		public virtual void UC(DBC node, double first, double second) {
			lock (pendingTasks) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				valuePairs.O(node, new WZ.NZ(first, second));
			}
		}

		/// <summary>
		/// True when at least one task waits for W. Buffered values are not counted.
		/// </summary>
		public virtual bool J() {
			bool u;
			lock (pendingTasks) {
				u = pendingTasks.Count > 0;
			}
			return u;
		}

        public virtual bool T() {
            bool u;
            lock (pendingTasks) {
                // True when any value buffer or the reset list holds entries. Queued tasks are not
                // counted, so callers need both J and T to see all pending work.
                u = (!valuePairs.S || lValues.H() > 0 || points.H() > 0 || rValues.H() > 0 || mValues.H() > 0
                    || nodesToReset.Count > 0 || uValues.H() > 0 || gValues.H() > 0 || edgeValues.H() > 0
                    || pValues.H() > 0);
            }
            return u;
        }

        /// <summary>
        /// Applies the buffers in a fixed order: U, P, L, pairs, R, M, G, points, edges, resets.
        /// Order matters when one node has several entries. An L value of 3 plus a pair (5, 7)
        /// leaves L at 5. A pair (5, 7) plus an R value of 9 leaves R at 9.
        /// </summary>
        public virtual void Z(WSB graph) {
            lock (pendingTasks) {
                GFB structures = graph.V();
                if (!uValues.S) {
                    QQ entries = uValues.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        // A node without a record is skipped, yet its entry is still discarded
                        // when the map is cleared below.
                        if (info != null) {
                            info.U(VSM.H((System.IConvertible)entry.H));
                        }
                    }
                    // Clearing after the loop is enough, because the lock keeps setters from
                    // adding entries while Z runs.
                    uValues.Z();
                }
                if (!pValues.S) {
                    QQ entries = pValues.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            info.P(VSM.H((System.IConvertible)entry.H));
                        }
                    }
                    pValues.Z();
                }
                if (!lValues.S) {
                    QQ entries = lValues.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            info.L(VSM.H((System.IConvertible)entry.H));
                        }
                    }
                    lValues.Z();
                }
                if (!valuePairs.S) {
                    QQ entries = valuePairs.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            WZ.NZ pair = (WZ.NZ)entry.H;
                            info.L(pair.G);
                            info.R(pair.M);
                        }
                    }
                    valuePairs.Z();
                }
                if (!rValues.S) {
                    QQ entries = rValues.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            info.R(VSM.H((System.IConvertible)entry.H));
                        }
                    }
                    rValues.Z();
                }
                if (!mValues.S) {
                    QQ entries = mValues.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            info.M(VSM.H((System.IConvertible)entry.H));
                        }
                    }
                    mValues.Z();
                }
                if (!gValues.S) {
                    QQ entries = gValues.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            info.G(VSM.H((System.IConvertible)entry.H));
                        }
                    }
                    gValues.Z();
                }
                if (!points.S) {
                    QQ entries = points.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        DBC node = (DBC)entry.L;
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            info.I((YAB)entry.H);
                        }
                    }
                    points.Z();
                }
                if (!edgeValues.S) {
                    QQ entries = edgeValues.V().ZC();
                    while (entries.S) {
                        ZSM entry = (ZSM)entries.D();
                        KGC edge = (KGC)entry.L;
                        GFB.XDB edgeInfo = LC(structures, edge);
                        if (edgeInfo != null) {
                            edgeInfo.G(VSM.H((System.IConvertible)entry.H));
                        }
                    }
                    edgeValues.Z();
                }
                // Resets run last, so U() acts on records that already hold this call's other
                // updates.
                if (!nodesToReset.Q) {
                    QQ entries = nodesToReset.ZC();
                    while (entries.S) {
                        DBC node = (DBC)entries.D();
                        GFB.VDB info = HC(structures, node);
                        if (info != null) {
                            info.U();
                        }
                    }
                    // The reset list is emptied so the same nodes are not reset again on the next
                    // Z call.
                    nodesToReset.Clear();
                }
            }
        }
	}
}
