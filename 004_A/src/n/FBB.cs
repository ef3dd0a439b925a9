/*
 * Buffers work and per-node or per-edge value changes for a layout so they can be queued at any
 * time and applied later in one pass. The abstract FBB holds queued FBF tasks and ten buffers of
 * pending node values, edge values and nodes to finish. All of these share the one lock on
 * pendingTasks, so setters never interleave with the passes that drain them. ls runs the queued
 * tasks and then calls O on the context's layout. lx looks up each buffered key through the
 * abstract QI or Qg, writes its value to that layout object and clears the buffer. FBI is a
 * separate abstract base holding a replaceable item list and two settable references.
 */
using System;

namespace n
{
    internal abstract class FBB : FBG
    {
        /// <summary>
        /// Queued FBF tasks; also the lock object every public member of FBB takes, so the buffers
        /// below change only while it is held.
        /// </summary>
        private readonly BE pendingTasks;
        protected FFB F;
        /// <summary>
        /// Edge-to-value buffer filled by QQ and written through the edge layout's a during lx.
        /// </summary>
        private Wt edgeValues;
        private Wt firstNodeValues;
        private Wt secondNodeValues;
        private Wt nodeXValues;
        private Wt nodeYValues;
        private Wt thirdNodeValues;
        private Wt fourthNodeValues;
        /// <summary>
        /// Nodes queued by ln; lx calls E on each one's layout and then empties the list.
        /// </summary>
        private BE nodesToFinish;
        private Wt nodePointValues;
        /// <summary>
        /// Pending (x, y) pairs from BR, applied as a unit between the x-only and y-only buffers in
        /// lx.
        /// </summary>
        private Wt nodePositionValues;

        public FBB()
        {
            pendingTasks = new BR();
            edgeValues = new WI();
            firstNodeValues = new WI();
            secondNodeValues = new WI();
            nodeXValues = new WI();
            nodeYValues = new WI();
            thirdNodeValues = new WI();
            fourthNodeValues = new WI();
            nodesToFinish = new BR();
            nodePointValues = new WI();
            nodePositionValues = new WI();
        }

        public abstract FGx.dgK Qg(FGx layout, object edge);

        public abstract FGx.dgJ QI(FGx layout, object node);

        /// <summary>
        /// Only queues the task for the next ls call; nothing runs here.
        /// </summary>
        public virtual void lp(FBF task)
        {
            lock (pendingTasks)
            {
                pendingTasks.Add(task);
            }
        }

        /// <summary>
        /// Runs every queued task in iteration order while holding the lock, so setters called
        /// elsewhere wait until all tasks finish. With no task queued it returns before touching
        /// the context, so O on the layout is called only when at least one task existed.
        /// </summary>
        public virtual void ls(FGD context)
        {
            lock (pendingTasks)
            {
                if (pendingTasks.y)
                {
                    return;
                }
                Bs iterator = ((Bu)pendingTasks).m();
                while (iterator.c)
                {
                    // A failing task ends the loop: its exception is wrapped in a new Exception
                    // whose message comes from Yh.k, and the tasks after it are not run in this
                    // call.
                    try
                    {
                        FBF task = (FBF)iterator.d();
                        iterator.c();
                        task.QV();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(Yh.k<Exception>(ex, 18, 102));
                    }
                }
            }
            // Runs after the lock is released, on the layout returned by context.vi().
            context.vi().O();
        }

        /// <summary>
        /// Records a value for an edge, applied through Qg and the edge layout's a during lx. A
        /// null edge throws ArgumentNullException before the buffer is touched.
        /// </summary>
        public virtual void QQ(Fz edge, double value)
        {
            lock (pendingTasks)
            {
                if (edge == null)
                {
                    throw new ArgumentNullException("Edge must not be null");
                }
                edgeValues.R(edge, value);
            }
        }

        /// <summary>
        /// Buffers a node value that lx passes to the node layout's e; like the other node setters
        /// it rejects a null node inside the lock.
        /// </summary>
        public virtual void Qp(BI node, double value)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                firstNodeValues.R(node, value);
            }
        }

        /// <summary>
        /// Buffers a value that lx later writes with the node layout's d.
        /// </summary>
        public virtual void Qs(BI node, double value)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                secondNodeValues.R(node, value);
            }
        }

        /// <summary>
        /// Buffers a value later written with g, the same setter the x part of BR uses; positions
        /// are applied after this buffer, so a BR entry for the same node wins.
        /// </summary>
        public virtual void QW(BI node, double value)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodeXValues.R(node, value);
            }
        }

        /// <summary>
        /// Buffers a value later written with f; this buffer is applied after positions, so it
        /// overrides the y from BR for the same node.
        /// </summary>
        public virtual void Qo(BI node, double value)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodeYValues.R(node, value);
            }
        }

        /// <summary>
        /// Buffers a value later written with the node layout's b.
        /// </summary>
        public virtual void QF(BI node, double value)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                thirdNodeValues.R(node, value);
            }
        }

        /// <summary>
        /// Buffers a value later written with the node layout's a.
        /// </summary>
        public virtual void Qx(BI node, double value)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                fourthNodeValues.R(node, value);
            }
        }

        /// <summary>
        /// Queues a node whose layout gets E called at the very end of lx, after all value buffers
        /// have been applied.
        /// </summary>
        public virtual void ln(BI node)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodesToFinish.Add(node);
            }
        }

        /// <summary>
        /// Buffers an FGz that lx hands to the node layout's c without converting it.
        /// </summary>
        public virtual void Ql(BI node, FGz point)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodePointValues.R(node, point);
            }
        }

        /// <summary>
        /// Stores x and y together as a Bz.MY so both reach the node layout in one step of lx.
        /// </summary>
        public virtual void BR(BI node, double x, double y)
        {
            lock (pendingTasks)
            {
                if (node == null)
                {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodePositionValues.R(node, new Bz.MY(x, y));
            }
        }

        /// <summary>
        /// Reports whether any FBF task is queued, read under the lock so it agrees with lp and ls.
        /// </summary>
        public virtual bool QU()
        {
            bool result;
            lock (pendingTasks)
            {
                result = pendingTasks.D > 0;
            }
            return result;
        }

        /// <summary>
        /// Reports whether lx has anything to apply: true when any of the nine value buffers has
        /// entries or any node waits to be finished.
        /// </summary>
        public virtual bool QH()
        {
            bool result;
            lock (pendingTasks)
            {
                result = !nodePositionValues.S
                    || thirdNodeValues.dH() > 0
                    || nodeYValues.dH() > 0
                    || nodeXValues.dH() > 0
                    || secondNodeValues.dH() > 0
                    || firstNodeValues.dH() > 0
                    || edgeValues.dH() > 0
                    || nodesToFinish.D > 0
                    || fourthNodeValues.dH() > 0
                    || nodePointValues.dH() > 0;
            }
            return result;
        }

        /// <summary>
        /// Drains every buffer into the layout from context.vi() in a fixed order. Each key is
        /// looked up through QI or Qg, and keys for which they return null are skipped but still
        /// dropped when the buffer is cleared. The order settles conflicts: x values, then
        /// positions, then y values. Example: QW(n, 5), BR(n, 1, 2) and Qo(n, 9) before one lx
        /// leave g at 1 and f at 9.
        /// </summary>
        public virtual void lx(FGD context)
        {
            lock (pendingTasks)
            {
                FGx layout = context.vi();
                if (!firstNodeValues.S)
                {
                    Bs iterator = ((Bu)firstNodeValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            // Values were stored boxed, so they go through IConvertible and Bn.u
                            // before reaching the double setter.
                            nodeLayout.e(Bn.u((IConvertible)entry.d));
                        }
                    }
                    // Cleared only after the loop, so the buffer is not changed while its entries
                    // are being iterated.
                    firstNodeValues.dV();
                }
                if (!secondNodeValues.S)
                {
                    Bs iterator = ((Bu)secondNodeValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            nodeLayout.d(Bn.u((IConvertible)entry.d));
                        }
                    }
                    secondNodeValues.dV();
                }
                if (!nodeXValues.S)
                {
                    Bs iterator = ((Bu)nodeXValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            nodeLayout.g(Bn.u((IConvertible)entry.d));
                        }
                    }
                    nodeXValues.dV();
                }
                if (!nodePositionValues.S)
                {
                    Bs iterator = ((Bu)nodePositionValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            Bz.MY position = (Bz.MY)entry.d;
                            nodeLayout.g(position.C);
                            nodeLayout.f(position.H);
                        }
                    }
                    nodePositionValues.dV();
                }
                if (!nodeYValues.S)
                {
                    Bs iterator = ((Bu)nodeYValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            nodeLayout.f(Bn.u((IConvertible)entry.d));
                        }
                    }
                    nodeYValues.dV();
                }
                if (!thirdNodeValues.S)
                {
                    Bs iterator = ((Bu)thirdNodeValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            nodeLayout.b(Bn.u((IConvertible)entry.d));
                        }
                    }
                    thirdNodeValues.dV();
                }
                if (!fourthNodeValues.S)
                {
                    Bs iterator = ((Bu)fourthNodeValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            nodeLayout.a(Bn.u((IConvertible)entry.d));
                        }
                    }
                    fourthNodeValues.dV();
                }
                if (!nodePointValues.S)
                {
                    Bs iterator = ((Bu)nodePointValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgJ nodeLayout = QI(layout, entry.S);
                        if (nodeLayout != null)
                        {
                            nodeLayout.c((FGz)entry.d);
                        }
                    }
                    nodePointValues.dV();
                }
                if (!edgeValues.S)
                {
                    Bs iterator = ((Bu)edgeValues.dy()).m();
                    while (iterator.c)
                    {
                        un entry = (un)iterator.d();
                        FGx.dgK edgeLayout = Qg(layout, entry.S);
                        if (edgeLayout != null)
                        {
                            edgeLayout.a(Bn.u((IConvertible)entry.d));
                        }
                    }
                    edgeValues.dV();
                }
                if (!nodesToFinish.y)
                {
                    Bs iterator = ((Bu)nodesToFinish).m();
                    while (iterator.c)
                    {
                        // Entries here are the nodes themselves rather than key-value pairs, so
                        // the iterator's item goes straight to QI.
                        FGx.dgJ nodeLayout = QI(layout, iterator.d());
                        if (nodeLayout != null)
                        {
                            nodeLayout.E();
                        }
                    }
                    nodesToFinish.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Base for types that run la against an FGD context and carry an item list plus settable FBt
    /// and FBa references.
    /// </summary>
    internal abstract class FBI : FBW
    {
        protected BE bzj;
        protected FBt bzk;
        protected FBa J;

        public FBI()
        {
            bzj = new BR();
        }

        public abstract void la(FGD context);

        [System.Runtime.CompilerServices.SpecialName]
        public virtual BE e()
        {
            // Hands out the list through Wq.C rather than returning the field itself.
            return Wq.C(bzj);
        }

        /// <summary>
        /// Replaces the contents of the existing list, keeping the same BE instance that e reads
        /// from.
        /// </summary>
        public virtual void lH(BE items)
        {
            bzj.Clear();
            bzj.B(items);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual FBt c()
        {
            return bzk;
        }

        public virtual void lk(FBt value)
        {
            bzk = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual FBa d()
        {
            return J;
        }

        public virtual void lV(FBa value)
        {
            J = value;
        }

        /// <summary>
        /// Empty hook that subclasses may override.
        /// </summary>
        public virtual void Qj()
        {
        }
    }
}
