/*
 * Queues Fct tasks and values for single nodes and edges, then hands them to the layout in two
 * steps. SW runs and removes the queued tasks. SL copies each pending value into the data record
 * returned by the abstract Mk and MG lookups, then empties that store. Every access to the queue
 * and to the stores takes the lock on tasks, so a value submitted while SL runs waits and is
 * applied in the next round. Mk() and MG() report whether either step has work.
 */
using System;

namespace l
{
    internal abstract class Fci : FcJ
    {
        /// <summary>
        /// This list is also the lock object for every pending store below, not only for the task
        /// list.
        /// </summary>
        private readonly uO tasks;
        protected FYi u;
        private us edgeValues;
        private us valuesE;
        private us valuesD;
        private us valuesG;
        private us valuesF;
        private us valuesB;
        private us valuesA;
        /// <summary>
        /// Nodes queued here carry no value; SL only calls N on their data.
        /// </summary>
        private uO markedNodes;
        private us vectors;
        private us points;

        public Fci()
        {
            tasks = new uh();
            edgeValues = new Yg();
            valuesE = new Yg();
            valuesD = new Yg();
            valuesG = new Yg();
            valuesF = new Yg();
            valuesB = new Yg();
            valuesA = new Yg();
            markedNodes = new uh();
            vectors = new Yg();
            points = new Yg();
        }

        public abstract FYc.TVL MG(FYc graph, object item);

        public abstract FYc.TVd Mk(FYc graph, object item);

        virtual public void SF(Fct task)
        {
            // Adding under the lock stops SF from changing the queue while SW is iterating it.
            lock (tasks) {
                tasks.Add(task);
            }
        }

        virtual public void SW(FYY layout)
        {
            lock (tasks) {
                // The method returns here when nothing is queued, so layout.v().w() runs only when
                // tasks were queued and all of them finished without throwing.
                if (tasks.t) {
                    return;
                }
                up iterator = ((un) tasks).x();
                while (iterator.J) {
                    try {
                        Fct task = (Fct) iterator.M();
                        // Each task is removed before it runs, so it never runs twice, and a task
                        // that throws has already left the queue.
                        iterator.e();
                        task.Mh();
                    }
                    catch (System.Exception error) {
                        // The first failure ends the loop here, and the tasks after it stay queued
                        // for the next SW call.
                        throw new System.Exception(FeW.R<System.Exception>(error, 363, 297));
                    }
                }
            }
            // This call is made outside the lock, so submissions are not blocked while it runs.
            layout.v().w();
        }

        /// <summary>
        /// This setter, like the ones after it, only records the value under its element; the
        /// layout data changes later, in SL.
        /// </summary>
        virtual public void MB(Fz edge, double value)
        {
            lock (tasks) {
                if (edge == null) {
                    throw new System.ArgumentNullException("Edge must not be null");
                }
                edgeValues.W(edge, value);
            }
        }

        virtual public void MI(uA node, double value)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                valuesE.W(node, value);
            }
        }

        virtual public void MC(uA node, double value)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                valuesD.W(node, value);
            }
        }

        virtual public void Mj(uA node, double value)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                valuesG.W(node, value);
            }
        }

        virtual public void MD(uA node, double value)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                valuesF.W(node, value);
            }
        }

        virtual public void MS(uA node, double value)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                valuesB.W(node, value);
            }
        }

        virtual public void Mo(uA node, double value)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                valuesA.W(node, value);
            }
        }

        virtual public void SU(uA node)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                markedNodes.Add(node);
            }
        }

        virtual public void MT(uA node, FYW vector)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                vectors.W(node, vector);
            }
        }

        virtual public void YF(uA node, double x, double y)
        {
            lock (tasks) {
                if (node == null) {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                // Both coordinates are stored as one ud.hL entry, so SL applies them together
                // through its o and w members.
                points.W(node, new ud.hL(x, y));
            }
        }

        /// <summary>
        /// True while at least one task is waiting for SW.
        /// </summary>
        virtual public bool Mk()
        {
            bool result;
            lock (tasks) {
                result = tasks.l > 0;
            }
            return result;
        }

        /// <summary>
        /// True when SL has anything to apply. The points store is checked with the same !l test
        /// that SL uses to find stores with entries; the other stores are checked by their xG()
        /// count.
        /// </summary>
        virtual public bool MG()
        {
            bool result;
            lock (tasks) {
                if (!points.l || valuesB.xG() > 0 || valuesF.xG() > 0 || valuesG.xG() > 0 || valuesD.xG() > 0 || valuesE.xG() > 0 || edgeValues.xG() > 0 || markedNodes.l > 0 || valuesA.xG() > 0 || vectors.xG() > 0) {
                    result = true;
                }
                else {
                    result = false;
                }
            }
            return result;
        }

        virtual public void SL(FYY layout)
        {
            lock (tasks) {
                // The graph is fetched once and shared by every lookup below.
                FYc graph = layout.v();
                if (!valuesE.l) {
                    up iterator = ((un) valuesE.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        // A null from Mk means the graph has no data record for that node. The
                        // entry is skipped but still discarded by xh below, so it is never
                        // retried.
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            data.e((double) entry.l);
                        }
                    }
                    // The store is cleared after the loop while the lock is still held, so no
                    // value submitted during this pass can be lost between applying and clearing.
                    valuesE.xh();
                }
                if (!valuesD.l) {
                    up iterator = ((un) valuesD.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            data.d((double) entry.l);
                        }
                    }
                    valuesD.xh();
                }
                if (!valuesG.l) {
                    up iterator = ((un) valuesG.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            data.g((double) entry.l);
                        }
                    }
                    valuesG.xh();
                }
                // Points are applied after valuesG and before valuesF. For the same node, a queued
                // point therefore overrides a valuesG entry through g, and a valuesF entry then
                // overrides the point's w through f.
                if (!points.l) {
                    up iterator = ((un) points.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            // This cast matches what YF stores in points.
                            ud.hL point = (ud.hL) entry.l;
                            data.g(point.o);
                            data.f(point.w);
                        }
                    }
                    points.xh();
                }
                if (!valuesF.l) {
                    up iterator = ((un) valuesF.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            data.f((double) entry.l);
                        }
                    }
                    valuesF.xh();
                }
                if (!valuesB.l) {
                    up iterator = ((un) valuesB.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            data.b((double) entry.l);
                        }
                    }
                    valuesB.xh();
                }
                if (!valuesA.l) {
                    up iterator = ((un) valuesA.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            data.a((double) entry.l);
                        }
                    }
                    valuesA.xh();
                }
                if (!vectors.l) {
                    up iterator = ((un) vectors.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        FYc.TVd data = Mk(graph, (uA) entry.f);
                        if (data != null) {
                            data.c((FYW) entry.l);
                        }
                    }
                    vectors.xh();
                }
                if (!edgeValues.l) {
                    up iterator = ((un) edgeValues.xW()).x();
                    while (iterator.J) {
                        qb entry = (qb) iterator.M();
                        // Edges use the MG lookup instead of Mk, and a null result skips the edge
                        // just as it skips a node.
                        FYc.TVL edgeData = MG(graph, (Fz) entry.f);
                        if (edgeData != null) {
                            edgeData.a((double) entry.l);
                        }
                    }
                    edgeValues.xh();
                }
                // Marked nodes are handled last, so N runs after every other pending value for
                // those nodes has been applied in this call.
                if (!markedNodes.t) {
                    up iterator = ((un) markedNodes).x();
                    while (iterator.J) {
                        FYc.TVd data = Mk(graph, (uA) iterator.M());
                        if (data != null) {
                            data.N();
                        }
                    }
                    markedNodes.Clear();
                }
            }
        }
    }
}
