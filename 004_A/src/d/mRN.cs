/*
 * Queues per-node and per-edge layout changes under a lock and applies them later in one batch.
 * Every setter, CG, CT and XW lock the listeners list, which serves both as the listener registry
 * and as the one lock for all ten queues. XW drains the queues, in a fixed order, into the records
 * that the subclass's Wm and WV find in the given graph, then empties each queue; CT tells whether
 * anything is waiting. Xb separately notifies the registered mRJ listeners and then calls j() on
 * the layout's graph.
 */
using System;
namespace d
{
  internal abstract class mRN : mRV
  {
    /// <summary>
    /// Registered mRJ listeners; also the lock object taken by every method here that touches a
    /// queue.
    /// </summary>
    private readonly Im listeners;
    /// <summary>
    /// Layout handed in by subclasses; not read in this class.
    /// </summary>
    protected mmN C;
    /// <summary>
    /// Pending edge values, keyed by edge, applied through WV(...).a in XW.
    /// </summary>
    private IJ edgeValues;
    private IJ firstNodeValues;
    private IJ secondNodeValues;
    private IJ nodeXValues;
    private IJ nodeYValues;
    private IJ thirdNodeValues;
    private IJ fourthNodeValues;
    /// <summary>
    /// Nodes queued by XC; XW calls j() on each one's layout record, then clears this list.
    /// </summary>
    private Im flaggedNodes;
    private IJ nodeVectors;
    /// <summary>
    /// Pending centers stored as IB.DC pairs, applied to both X (g) and Y (f).
    /// </summary>
    private IJ nodeCenters;

    /// <summary>
    /// Subclass hooks that map an edge (WV) or a node (Wm) to its record in the given mmD; null
    /// makes XW skip that entry.
    /// </summary>
    public abstract mmD.fNf WV(mmD p0, object p1);

    public abstract mmD.fNE Wm(mmD p0, object p1);

    public virtual void XG(mRJ listener)
    {
      var listenerList = listeners;
      lock (listenerList)
      {
        listeners.Add((object) listener);
      }
    }

    /// <summary>
    /// Listeners are notified under the lock; an exception from Cb is rethrown wrapped in a new
    /// Exception, which leaves the remaining listeners un-notified, and j() on layout.A() runs only
    /// after the loop, outside the lock.
    /// </summary>
    public virtual void Xb(mmB layout)
    {
      lock (listeners)
      {
        var iterator = listeners.T();
        while (iterator.F)
        {
          try
          {
            var listener = (mRJ) iterator.J();
            // o() is called on the iterator before Cb runs, so it has happened even if Cb then
            // throws.
            iterator.o();
            listener.Cb();
          }
          catch (Exception ex)
          {
            throw new Exception(mBf.p<Exception>(ex, '\u02BB', 747));
          }
        }
      }
      layout.A().j();
    }

    public virtual void WW(RN edge, double value)
    {
      lock (listeners)
      {
        // The null check sits inside the lock, so a null edge throws without queueing anything;
        // the node setters below follow the same pattern.
        if (edge == null)
          throw new ArgumentNullException("Edge must not be null");
        // The value is boxed here and read back in XW through RS.B((double?) ...).
        edgeValues.u(edge, (object) value);
      }
    }

    public virtual void WC(RX node, double value)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        firstNodeValues.u(node, (object) value);
      }
    }

    public virtual void WY(RX node, double value)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        secondNodeValues.u(node, (object) value);
      }
    }

    public virtual void Wn(RX node, double value)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        nodeXValues.u(node, (object) value);
      }
    }

    public virtual void Wo(RX node, double value)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        nodeYValues.u(node, (object) value);
      }
    }

    public virtual void WJ(RX node, double value)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        thirdNodeValues.u(node, (object) value);
      }
    }

    public virtual void WR(RX node, double value)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        fourthNodeValues.u(node, (object) value);
      }
    }

    public virtual void XC(RX node)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        flaggedNodes.Add((object) node);
      }
    }

    public virtual void WX(RX node, mmy vector)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        nodeVectors.u(node, vector);
      }
    }

    public virtual void Tu(RX node, double x, double y)
    {
      lock (listeners)
      {
        if (node == null)
          throw new ArgumentNullException("Node must not be null");
        // x and y are kept together as one IB.DC so XW can write both coordinates of a center in a
        // single pass.
        nodeCenters.u(node, new IB.DC(x, y));
      }
    }

    /// <summary>
    /// True while at least one listener is registered.
    /// </summary>
    public virtual bool CG()
    {
      lock (listeners)
        return listeners.R > 0;
    }

    /// <summary>
    /// True when any queue holds work: the centers queue is tested by its P flag, the valued queues
    /// by TT(), and the flagged nodes by R.
    /// </summary>
    public virtual bool CT()
    {
      lock (listeners)
        return !nodeCenters.P || nodeXValues.TT() > 0 || nodeVectors.TT() > 0 || nodeYValues.TT() > 0 ||
               firstNodeValues.TT() > 0 || thirdNodeValues.TT() > 0 || edgeValues.TT() > 0 ||
               secondNodeValues.TT() > 0 || flaggedNodes.R > 0 || fourthNodeValues.TT() > 0;
    }

    /// <summary>
    /// Each queue is drained only when not P; entries whose element has no record are dropped
    /// silently, and each drained queue is cleared anyway, so nothing is retried on the next call.
    /// </summary>
    public virtual void XW(mmB layout)
    {
      lock (listeners)
      {
        var graph = layout.A();
        if (!firstNodeValues.P)
        {
          var iterator = firstNodeValues.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var node = (RX) entry.f;
            // Wm resolves the node against the graph passed in, so a node absent from it has no
            // record and its value is discarded.
            var nodeLayout = Wm(graph, node);
            if (nodeLayout != null)
              nodeLayout.e(RS.B((double?) entry.A));
          }
          firstNodeValues.Tb();
        }

        if (!secondNodeValues.P)
        {
          var iterator = secondNodeValues.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var node = (RX) entry.f;
            var nodeLayout = Wm(graph, node);
            if (nodeLayout != null)
              nodeLayout.d(RS.B((double?) entry.A));
          }
          secondNodeValues.Tb();
        }

        if (!nodeXValues.P)
        {
          var iterator = nodeXValues.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var nodeLayout = Wm(graph, (RX) entry.f);
            if (nodeLayout != null)
              nodeLayout.g(RS.B((double?) entry.A));
          }
          nodeXValues.Tb();
        }

        // Centers are applied after the X values and before the Y values, so a queued center
        // overrides a separately queued X for the same node, and a queued Y overrides its Y.
        if (!nodeCenters.P)
        {
          var iterator = nodeCenters.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var node = (RX) entry.f;
            var nodeLayout = Wm(graph, node);
            if (nodeLayout != null)
            {
              var center = (IB.DC) entry.A;
              nodeLayout.g(center.P);
              nodeLayout.f(center.Q);
            }
          }
          nodeCenters.Tb();
        }

        // Example: Wn(n, 5), Tu(n, 1, 2) and Wo(n, 9) queued before one call give g(5), g(1),
        // f(2), f(9), leaving n at X 1 and Y 9.
        if (!nodeYValues.P)
        {
          var iterator = nodeYValues.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var nodeLayout = Wm(graph, (RX) entry.f);
            if (nodeLayout != null)
              nodeLayout.f(RS.B((double?) entry.A));
          }
          nodeYValues.Tb();
        }

        if (!thirdNodeValues.P)
        {
          var iterator = thirdNodeValues.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var nodeLayout = Wm(graph, (RX) entry.f);
            if (nodeLayout != null)
              nodeLayout.b(RS.B((double?) entry.A));
          }
          thirdNodeValues.Tb();
        }

        if (!fourthNodeValues.P)
        {
          var iterator = fourthNodeValues.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var nodeLayout = Wm(graph, (RX) entry.f);
            if (nodeLayout != null)
              nodeLayout.a(RS.B((double?) entry.A));
          }
          fourthNodeValues.Tb();
        }

        if (!nodeVectors.P)
        {
          var iterator = nodeVectors.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var nodeLayout = Wm(graph, (RX) entry.f);
            if (nodeLayout != null)
              nodeLayout.c((mmy) entry.A);
          }
          nodeVectors.Tb();
        }

        if (!edgeValues.P)
        {
          var iterator = edgeValues.TY().T();
          while (iterator.F)
          {
            var entry = (QD) iterator.J();
            var edge = (RN) entry.f;
            var edgeLayout = WV(graph, edge);
            if (edgeLayout != null)
              edgeLayout.a(RS.B((double?) entry.A));
          }
          edgeValues.Tb();
        }

        // Flagged nodes come last, after every value above has been written to their records.
        if (!flaggedNodes.Y)
        {
          var iterator = flaggedNodes.T();
          while (iterator.F)
          {
            var node = (RX) iterator.J();
            var nodeLayout = Wm(graph, node);
            if (nodeLayout != null)
              nodeLayout.j();
          }
          flaggedNodes.Clear();
        }
      }
    }

    /// <summary>
    /// listeners and flaggedNodes are Ia lists; the keyed queues are Ip instances.
    /// </summary>
    public mRN()
    {
      listeners = new Ia();
      edgeValues = new Ip();
      firstNodeValues = new Ip();
      secondNodeValues = new Ip();
      nodeXValues = new Ip();
      nodeYValues = new Ip();
      thirdNodeValues = new Ip();
      fourthNodeValues = new Ip();
      flaggedNodes = new Ia();
      nodeVectors = new Ip();
      nodeCenters = new Ip();
    }
  }
}
