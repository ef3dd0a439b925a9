/*
 * Finds a cheapest path between two nodes of an undirected graph with a bidirectional search. The
 * two sides take turns settling one node each. Node labels, distances and predecessor edges live
 * in maps on the instance (XL, BT/ET, GL/WL, ST). When JL is positive, nodes can be split into
 * grouped copies while the search runs, and merged back with their edges once it ends. H, O and U
 * control an optional filter that keeps each side inside coordinate windows taken from the path's
 * two end boxes. NSE and PSE collect edges under a temporary marking mode.
 */
namespace A {
  using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
  public partial class MYE : JG {
    /// <summary>
    /// Returns true when path.R gives no end for this side or the end's G is set. Otherwise it
    /// ANDs, over every item from end.HE(), whether the item has D true for one of three MME
    /// values, so a single failing item gives false. The three values depend on side and axis, and
    /// reversed swaps one of them: at the source on the first axis they are T, P, L, or S, P, L
    /// when reversed.
    /// </summary>
    private bool S(NPC path, bool atSource, bool firstAxis, bool reversed) {
      DES end = path.R(atSource);
      if (end == null) {
        return true;
      }
      else {
        if (!end.G) {
          bool result = true;
          for (HG cursor = end.HE(); cursor.I; ) {
            EHE item = (EHE)cursor.Z();
            if (atSource) {
              if (firstAxis) {
                result &= !reversed ? item.D(MME.T) || item.D(MME.P) || item.D(MME.L) : item.D(MME.S) || item.D(MME.P) || item.D(MME.L);
              }
              else {
                result &= !reversed ? item.D(MME.P) || item.D(MME.S) || item.D(MME.T) : item.D(MME.L) || item.D(MME.S) || item.D(MME.T);
              }
            }
            else {
              if (firstAxis) {
                result &= !reversed ? item.D(MME.S) || item.D(MME.P) || item.D(MME.L) : item.D(MME.T) || item.D(MME.P) || item.D(MME.L);
              }
              else {
                result &= !reversed ? item.D(MME.L) || item.D(MME.S) || item.D(MME.T) : item.D(MME.P) || item.D(MME.S) || item.D(MME.T);
              }
            }
          }
          return result;
        }
      }
      return true;
    }
    /// <summary>
    /// Each outer pass pops at most one node from the source queue and then one from the target
    /// queue. XL labels are 0 for unreached, 64 for queued from the source and 192 once settled
    /// there, and 16 and 144 for the same on the target side. A meeting is recorded when one side
    /// reaches a node labelled by the other. The search stops when the two current distances sum to
    /// more than the best meeting total, or when both queues are empty.
    /// </summary>
    private UBE S(Graph graph, KSE sourceNode, KSE targetNode, bool directed, XBE edgeCosts, NPC path) {
      ABE pathEdge = path.P();
      // flipFirst is true when the source box starts after the target box on the first axis. For
      // example, BN(O)=40 and BN(G)=10 gives true, and the window tests below then mirror their
      // direction. flipSecond does the same for the second axis with XC.
      bool flipFirst = SE.BN(pathEdge.O) > SE.BN(pathEdge.G);
      bool flipSecond = SE.XC(pathEdge.O) > SE.XC(pathEdge.G);
      // Each end gets the window [BN, BN+CN] on the first axis and [XC, XC+SN] on the second. The
      // bound facing toward the other end is always kept. The bound facing away is opened to
      // MinValue or MaxValue when S(path, …) rejects that end. Example: not flipped, BN(O)=10 and
      // CN(O)=5 give sourceFirstMax=15, and sourceFirstMin is 10 or MinValue.
      double sourceFirstMin = flipFirst || this.S(path, true, true, flipFirst) ? SE.BN(pathEdge.O) : double.MinValue;
      double sourceFirstMax = !flipFirst || this.S(path, true, true, flipFirst) ? SE.BN(pathEdge.O) + SE.CN(pathEdge.O) : double.MaxValue;
      double targetFirstMin = !flipFirst || this.S(path, false, true, flipFirst) ? SE.BN(pathEdge.G) : double.MinValue;
      double targetFirstMax = flipFirst || this.S(path, false, true, flipFirst) ? SE.BN(pathEdge.G) + SE.CN(pathEdge.G) : double.MaxValue;
      double sourceSecondMin = flipSecond || this.S(path, true, false, flipSecond) ? SE.XC(pathEdge.O) : double.MinValue;
      double sourceSecondMax = !flipSecond || this.S(path, true, false, flipSecond) ? SE.XC(pathEdge.O) + SE.SN(pathEdge.O) : double.MaxValue;
      double targetSecondMin = !flipSecond || this.S(path, false, false, flipSecond) ? SE.XC(pathEdge.G) : double.MinValue;
      double targetSecondMax = flipSecond || this.S(path, false, false, flipSecond) ? SE.XC(pathEdge.G) + SE.SN(pathEdge.G) : double.MaxValue;
      RDC sourceQueue;
      RDC targetQueue;
      KSE current, neighbor;
      UBE result = null;
      // Every label, both distance maps and the stored extra edge costs are reset here, so nothing
      // from an earlier search carries over.
      XL.VE(0);
      BT.VE(double.PositiveInfinity);
      ET.VE(double.PositiveInfinity);
      ST.VE(0);
      double sourceDistance, targetDistance;
      double positionWeight = 1;
      double sizeWeight = 1;
      // When both the offset term (DP) and the size term (JP) are on, HP splits a total weight of
      // one between them. For example, HP=0.7 gives weights 0.7 and 0.3. With only one term on,
      // that term keeps weight 1.
      if (DP && JP) {
        positionWeight = HP;
        sizeWeight = 1 - positionWeight;
      }
      bool done = false;
      bool stopped = false;
      bool sourceStepDone, targetStepDone;
      double bestCost = double.PositiveInfinity;
      if (directed) {
        throw new System.InvalidOperationException("No logic for directed graphs.");
      }
      // Each queue gets its own node map, so a node can hold a priority in both queues at once.
      IEE sourceMap = TJC.L();
      sourceQueue = new RDC(graph.BS, sourceMap, sourceMap);
      IEE targetMap = TJC.L();
      targetQueue = new RDC(graph.BS, targetMap, targetMap);
      sourceQueue.T(sourceNode, 0);
      XL.G(sourceNode, 64);
      targetQueue.T(targetNode, 0);
      XL.G(targetNode, 16);
      targetDistance = 0;
      sourceDistance = 0;
      if (TT) {
        F();
      }
      RY center = this.S(ME);
      // spreadS and spreadP are the largest distance from the center to either bound on each axis.
      // They scale the offset cost into a value of roughly one or less.
      double spreadS = System.Math.Max(System.Math.Abs(center.S - ZL), System.Math.Abs(center.S - QL));
      double spreadP = System.Math.Max(System.Math.Abs(center.P - ML), System.Math.Abs(center.P - DL));
      double spread = 0;
      new UBE();
      while (!done) {
        sourceStepDone = false;
        // stepDone is set on entry, so this loop settles at most one node per outer pass, and the
        // two sides alternate.
        while (!sourceQueue.M && !sourceStepDone) {
          sourceStepDone = true;
          sourceDistance = sourceQueue.Z;
          // The stop check uses the queue's front priority before popping. Once the two frontier
          // distances exceed the best total, no later meeting can be cheaper.
          if (sourceDistance + targetDistance > bestCost) {
            stopped = true;
            break;
          }
          current = (KSE)sourceQueue.V();
          XL.G(current, 192);
          JKC currentData = (JKC)this.MS.Q(current);
          // The source side's first-axis limit starts at its own window edge. For a node whose
          // data has CE set, it is replaced by W or BE of the nearest ancestor on the GL
          // predecessor chain whose data lacks CE. If no such ancestor exists, the window edge
          // stays.
          double firstLimit = flipFirst ? sourceFirstMax : sourceFirstMin;
          if (O() && currentData != null && currentData.CE()) {
            JKC ancestorData = currentData;
            KSE ancestor = current;
            while (ancestorData != null && ancestorData.CE()) {
              ancestor = GL.Q(ancestor) == null ? null : ((ABE)GL.Q(ancestor)).W(ancestor);
              ancestorData = ancestor == null ? null : (JKC)this.MS.Q(ancestor);
            }
            if (ancestorData != null) {
              firstLimit = flipFirst ? ancestorData.W() : ancestorData.BE();
            }
          }
          // Mirrors the first-axis limit with the roles swapped: here the chain skips ancestors
          // whose data lacks CE.
          double secondLimit = flipSecond ? sourceSecondMax : sourceSecondMin;
          if (U() && currentData != null && !currentData.CE()) {
            JKC ancestorData = currentData;
            KSE ancestor = current;
            while (ancestorData != null && !ancestorData.CE()) {
              ancestor = GL.Q(ancestor) == null ? null : ((ABE)GL.Q(ancestor)).W(ancestor);
              ancestorData = ancestor == null ? null : (JKC)this.MS.Q(ancestor);
            }
            if (ancestorData != null) {
              secondLimit = flipSecond ? ancestorData.W() : ancestorData.BE();
            }
          }
          if (DP && currentData != null) {
            bool vertical = currentData.CE();
            spread = vertical ? spreadP : spreadS;
          }
          double currentExtent = 0;
          if (JP && currentData != null) {
            currentExtent = this.S(current);
          }
          bool outgoing = true;
          // Outgoing edges (AE, SE) are walked first, then incoming edges (IE, CE). The incoming
          // list is only reached when current.FE is positive.
          for (ABE edge = current.AE; ; ) {
            if (edge == null) {
              if (!outgoing || current.FE <= 0) {
                break;
              }
              else {
                outgoing = false;
                edge = current.IE;
              }
            }
            neighbor = edge.W(current);
            int state = XL.J(neighbor);
            JKC neighborData = (JKC)this.MS.Q(neighbor);
            // Nodes without data always pass. With H() on, a neighbor whose data lacks CE is
            // tested against the first-axis limits, and one whose data has CE is tested against
            // the second-axis limits. Each test lets the other kind through only while the other
            // check is off.
            bool allowed = !H() || neighborData == null;
            if (!allowed && O()) {
              allowed = neighborData.CE() && !U() || (!neighborData.CE() && (!flipFirst && neighborData.W() >= firstLimit && neighborData.BE() <= targetFirstMax || flipFirst && neighborData.BE() <= firstLimit && neighborData.W() >= targetFirstMin));
            }
            if (!allowed && U()) {
              allowed = !neighborData.CE() && !O() || neighborData.CE() && (!flipSecond && neighborData.W() >= secondLimit && neighborData.BE() <= targetSecondMax || flipSecond && neighborData.BE() <= secondLimit && neighborData.W() >= targetSecondMin);
            }
            double cost = 0;
            UKC penalty = null;
            // Nodes this side has already settled are never relaxed again.
            if (state != 192) {
              if (allowed) {
                double length = edgeCosts.D(edge);
                cost = sourceDistance + length;
                // The extra cost starts from whatever an earlier relaxation stored for this edge.
                // The offset term overwrites it, and the size and penalty terms add to it.
                double edgeCost = ST.D(edge);
                if (DP && currentData != null && neighborData != null) {
                  bool vertical = currentData.CE();
                  double reference = vertical ? center.P : center.S;
                  double position = vertical ? neighborData.G() : neighborData.O();
                  // Offset example: reference 50, position 45, spread 10, weight 1 gives 5/21,
                  // about 0.24. The +1 keeps the divisor positive when spread is zero.
                  double offsetCost = positionWeight * (System.Math.Abs(reference - position) / (2 * spread + 1));
                  edgeCost = offsetCost;
                }
                if (JP && currentData != null && neighborData != null) {
                  bool vertical = currentData.CE();
                  double extent = vertical ? neighborData.P.P - neighborData.car.P : neighborData.P.S - neighborData.car.S;
                  // sizeCost is negative when the neighbor's extent exceeds the current node's.
                  // For example, extents 10 and 4 give +6/21, and 4 and 10 give −6/9.
                  double sizeCost = sizeWeight * ((currentExtent - extent) / (2 * currentExtent + 1));
                  edgeCost += sizeCost;
                }
                if (TT) {
                  penalty = (UKC)this.MS.Q(neighbor);
                  if (penalty != null) {
                    edgeCost += penalty.V();
                  }
                }
                cost += edgeCost;
                // The computed extra cost is stored on the edge, and the other side starts from it
                // if it relaxes the same edge.
                ST.O(edge, edgeCost);
                switch (state) {
                  case 192:
                    break;
                  // First reach: when splitting is on, CSE may divide the neighbor's edges among
                  // new copies before it is queued, labelled 64 and given this edge as its
                  // predecessor.
                  case 0:
                    if (XEE()) {
                      CSE(neighbor, current, OL, sourceNode, targetNode, edgeCosts);
                    }
                    sourceQueue.T(neighbor, cost);
                    BT.O(neighbor, cost);
                    XL.G(neighbor, 64);
                    GL.H(neighbor, edge);
                    break;
                  // Decrease-key: the distance and predecessor update only on a strictly smaller
                  // cost.
                  case 64:
                    if (cost < sourceQueue.J(neighbor)) {
                      sourceQueue.R(neighbor, cost);
                      BT.O(neighbor, cost);
                      GL.H(neighbor, edge);
                    }
                    break;
                  // Meeting with the target side: the 7-argument S must accept the joint before
                  // the predecessor is overwritten. The total adds the neighbor's target-side
                  // distance, and the result is rebuilt through S only on a strictly better total.
                  case 16:
                  case 144:
                    bool consistent = this.S(current, currentData, neighbor, neighborData, true, flipFirst, flipSecond);
                    if (consistent) {
                      GL.H(neighbor, edge);
                      double total = cost + ET.D(neighbor);
                      if (total < bestCost) {
                        result = this.S(sourceNode, neighbor, targetNode);
                        bestCost = total;
                      }
                    }
                    break;
                }
              }
            }
            edge = outgoing ? edge.SE : edge.CE;
          }
        }
        // If the source side already triggered the stop, the target side is skipped entirely in
        // this pass.
        targetStepDone = stopped;
        while (!targetQueue.M && !targetStepDone) {
          targetStepDone = true;
          targetDistance = targetQueue.Z;
          if (targetDistance + sourceDistance > bestCost) {
            stopped = true;
            break;
          }
          current = (KSE)targetQueue.V();
          XL.G(current, 144);
          JKC currentData = (JKC)this.MS.Q(current);
          // The target side mirrors the source side. Limits start from the target window edges,
          // ancestors follow WL, and the ancestor's BE and W swap roles.
          double firstLimit = flipFirst ? targetFirstMin : targetFirstMax;
          if (O() && currentData != null && currentData.CE()) {
            JKC ancestorData = currentData;
            KSE ancestor = current;
            while (ancestorData != null && ancestorData.CE()) {
              ancestor = WL.Q(ancestor) == null ? null : ((ABE)WL.Q(ancestor)).W(ancestor);
              ancestorData = ancestor == null ? null : (JKC)this.MS.Q(ancestor);
            }
            if (ancestorData != null) {
              firstLimit = flipFirst ? ancestorData.BE() : ancestorData.W();
            }
          }
          double secondLimit = flipSecond ? targetSecondMin : targetSecondMax;
          if (U() && currentData != null && !currentData.CE()) {
            JKC ancestorData = currentData;
            KSE ancestor = current;
            while (ancestorData != null && !ancestorData.CE()) {
              ancestor = WL.Q(ancestor) == null ? null : ((ABE)WL.Q(ancestor)).W(ancestor);
              ancestorData = ancestor == null ? null : (JKC)this.MS.Q(ancestor);
            }
            if (ancestorData != null) {
              secondLimit = flipSecond ? ancestorData.BE() : ancestorData.W();
            }
          }
          if (DP && currentData != null) {
            bool vertical = currentData.CE();
            spread = vertical ? spreadP : spreadS;
          }
          double currentExtent = 0;
          if (JP && currentData != null) {
            currentExtent = this.S(current);
          }
          bool outgoing = true;
          for (ABE edge = current.AE; ; ) {
            if (edge == null) {
              if (!outgoing || current.FE <= 0) {
                break;
              }
              else {
                outgoing = false;
                edge = current.IE;
              }
            }
            neighbor = edge.W(current);
            int state = XL.J(neighbor);
            JKC neighborData = (JKC)this.MS.Q(neighbor);
            bool allowed = !H() || neighborData == null;
            if (!allowed && O()) {
              // Reached nodes must lie between this side's limit and the source window's bound.
              // This is the mirror of the source-side test against the target window.
              allowed = neighborData.CE() && !U() || (!neighborData.CE() && (!flipFirst && neighborData.BE() <= firstLimit && neighborData.W() >= sourceFirstMin || flipFirst && neighborData.W() >= firstLimit && neighborData.BE() <= sourceFirstMax));
            }
            if (!allowed && U()) {
              allowed = !neighborData.CE() && !O() || neighborData.CE() && (!flipSecond && neighborData.BE() <= secondLimit && neighborData.W() >= sourceSecondMin || flipSecond && neighborData.W() >= secondLimit && neighborData.BE() <= sourceSecondMax);
            }
            double cost = 0;
            UKC penalty = null;
            if (state != 144) {
              if (allowed) {
                double length = edgeCosts.D(edge);
                cost = targetDistance + length;
                double edgeCost = ST.D(edge);
                if (DP && currentData != null && neighborData != null) {
                  bool vertical = currentData.CE();
                  double reference = vertical ? center.P : center.S;
                  double position = vertical ? neighborData.G() : neighborData.O();
                  double offsetCost = positionWeight * (System.Math.Abs(reference - position) / (2 * spread + 1));
                  edgeCost = offsetCost;
                }
                if (JP && currentData != null && neighborData != null) {
                  bool vertical = currentData.CE();
                  double extent = vertical ? neighborData.P.P - neighborData.car.P : neighborData.P.S - neighborData.car.S;
                  double sizeCost = sizeWeight * ((currentExtent - extent) / (2 * currentExtent + 1));
                  edgeCost += sizeCost;
                }
                if (TT) {
                  penalty = (UKC)this.MS.Q(neighbor);
                  if (penalty != null) {
                    edgeCost += penalty.V();
                  }
                }
                cost += edgeCost;
                ST.O(edge, edgeCost);
                // The cases mirror the source side with labels 16 and 144, the ET distance map and
                // WL predecessors. A meeting uses BT, the neighbor's source-side distance.
                switch (state) {
                  case 144:
                    break;
                  case 0:
                    if (XEE()) {
                      CSE(neighbor, current, OL, sourceNode, targetNode, edgeCosts);
                    }
                    targetQueue.T(neighbor, cost);
                    ET.O(neighbor, cost);
                    XL.G(neighbor, 16);
                    WL.H(neighbor, edge);
                    break;
                  case 16:
                    if (cost < targetQueue.J(neighbor)) {
                      targetQueue.R(neighbor, cost);
                      ET.O(neighbor, cost);
                      WL.H(neighbor, edge);
                    }
                    break;
                  case 64:
                  case 192:
                    bool consistent = this.S(current, currentData, neighbor, neighborData, false, flipFirst, flipSecond);
                    if (consistent) {
                      WL.H(neighbor, edge);
                      double total = cost + BT.D(neighbor);
                      if (total < bestCost) {
                        result = this.S(sourceNode, neighbor, targetNode);
                        bestCost = total;
                      }
                    }
                    break;
                }
              }
            }
            edge = outgoing ? edge.SE : edge.CE;
          }
        }
        // One empty queue does not end the search while the other still has nodes, unless the stop
        // condition fired.
        done = sourceQueue.M && targetQueue.M || stopped;
      }
      // When the sides never met, an empty UBE is returned rather than null.
      if (result == null) {
        result = new UBE();
      }
      // Edges whose both ends map to the same replacement are dropped from the result before ESE
      // merges the split copies back.
      if (XEE()) {
        SSE(result, OL);
        ESE(graph, OL);
      }
      return result;
    }
    /// <summary>
    /// Checks a joint between a source-tree node and a target-tree node. The GL walk always starts
    /// at the source-side node: first when fromFirst is set, else second. The WL walk starts at the
    /// other node. Per axis, the nearest ancestors outside that axis are compared. Example: not
    /// flipped, source ancestor BE=20 and target ancestor W=25 pass because 25&gt;20, while W=18
    /// returns false. Missing data, H() off or identical ancestors pass.
    /// </summary>
    private bool S(KSE first, JKC firstData, KSE second, JKC secondData, bool fromFirst, bool flipFirst, bool flipSecond) {
      if (!H() || secondData == null || firstData == null) {
        return true;
      }
      if (O()) {
        double limit = double.MaxValue;
        JKC data = fromFirst ? firstData : secondData;
        KSE node = fromFirst ? first : second;
        while (data != null && data.CE()) {
          ABE edge = (ABE)GL.Q(node);
          node = edge == null ? null : edge.W(node);
          JKC parentData = node == null ? null : (JKC)this.MS.Q(node);
          data = parentData;
        }
        if (data != null) {
          limit = flipFirst ? data.W() : data.BE();
        }
        // MaxValue works as a "no ancestor found" sentinel, and the comparison is skipped in that
        // case.
        if (limit != double.MaxValue) {
          JKC otherData = fromFirst ? secondData : firstData;
          KSE other = fromFirst ? second : first;
          while (otherData != null && otherData.CE()) {
            ABE otherEdge = (ABE)WL.Q(other);
            other = otherEdge == null ? null : otherEdge.W(other);
            JKC parentData = other == null ? null : (JKC)this.MS.Q(other);
            otherData = parentData;
          }
          if (otherData != null && (otherData != data)) {
            double value = flipFirst ? otherData.BE() : otherData.W();
            bool ordered = flipFirst ? value < limit : value > limit;
            if (!ordered) {
              return false;
            }
          }
        }
      }
      if (U()) {
        double limit = double.MaxValue;
        JKC data = fromFirst ? firstData : secondData;
        KSE node = fromFirst ? first : second;
        while (data != null && !data.CE()) {
          ABE edge = (ABE)GL.Q(node);
          node = edge == null ? null : edge.W(node);
          JKC parentData = node == null ? null : (JKC)this.MS.Q(node);
          data = parentData;
        }
        if (data != null) {
          limit = flipSecond ? data.W() : data.BE();
        }
        if (limit != double.MaxValue) {
          JKC otherData = fromFirst ? secondData : firstData;
          KSE other = fromFirst ? second : first;
          while (otherData != null && !otherData.CE()) {
            ABE otherEdge = (ABE)WL.Q(other);
            other = otherEdge == null ? null : otherEdge.W(other);
            JKC parentData = other == null ? null : (JKC)this.MS.Q(other);
            otherData = parentData;
          }
          if (otherData != null && (otherData != data)) {
            double value = flipSecond ? otherData.BE() : otherData.W();
            bool ordered = flipSecond ? value < limit : value > limit;
            if (!ordered) {
              return false;
            }
          }
        }
      }
      return true;
    }
    public virtual double KEE {
      get {
        return JL;
      }
      set {
        JL = value;
      }
    }
    public virtual bool QF {
      get {
        return UL;
      }
      set {
        UL = value;
      }
    }
    /// <summary>
    /// Splitting and merging are on only when JL is positive. JL is also the cost given to each
    /// link edge joining consecutive split copies.
    /// </summary>
    internal virtual bool XEE() {
      return JL > 0;
    }
    /// <summary>
    /// Decides whether a given edge would be a loop.
    /// </summary>
    internal virtual bool BSE(ABE edge, OBE replacements) {
      object source = replacements.Q(edge.O);
      object target = replacements.Q(edge.G);
      return source != null && source == target;
    }
    /// <summary>
    /// For each node mapped to a different node, every incident edge is copied into a buffer first,
    /// because reattaching edges changes the node's lists. Non-loop edges are then moved onto the
    /// replacement, and the node is passed to YL.S. At the end, every node's replacement entry is
    /// cleared.
    /// </summary>
    internal virtual void ESE(Graph graph, IEE replacements) {
      ABE[] edges = WEE(2 * SE.ES);
      REE nodes = graph.IS();
      while (nodes.O) {
        KSE node = nodes.RE;
        KSE replacement = (KSE)replacements.Q(node);
        if (replacement != null && replacement != node) {
          int count = 0;
          ABE edge = node.IE;
          while (edge != null) {
            edges[count++] = edge;
            edge = edge.CE;
          }
          edge = node.AE;
          while (edge != null) {
            edges[count++] = edge;
            edge = edge.SE;
          }
          for (int index = 0; index < count; index++) {
            ABE adjacent = edges[index];
            if (BSE(adjacent, replacements)) {
              continue;
            }
            if (adjacent.O != node) {
              graph.HE(adjacent, adjacent.O, replacement);
            }
            else {
              graph.HE(adjacent, replacement, adjacent.G);
            }
          }
          YL.S(node);
        }
        nodes.G();
      }
      REE cursor;
      for (cursor = graph.IS(); cursor.O; cursor.G()) {
        replacements.H(cursor.RE, null);
      }
    }
    /// <summary>
    /// Removes from the list each edge whose two ends map to the same non-null replacement, that
    /// is, each link between copies of one node.
    /// </summary>
    internal virtual void SSE(UBE edges, IEE replacements) {
      QEE cell = edges.LE;
      while (cell != null) {
        ABE edge = (ABE)cell.K;
        KSE source = (KSE)replacements.Q(edge.O);
        KSE target = (KSE)replacements.Q(edge.G);
        if (source != null && source == target) {
          edges.ME(cell);
        }
        cell = cell.T();
      }
    }
    /// <summary>
    /// Runs only for a node with data and no replacement yet. Its incident edges are sorted with
    /// AYE and cut into groups wherever the gap between neighbors exceeds BE, or where the next
    /// neighbor's data, owned by a node other than ZE or QE, falls inside the node's range. The
    /// group holding the predecessor stays on the original node. Every other group moves to a new
    /// copy labelled 0 with infinite distances. Consecutive groups are chained by links of cost JL.
    /// Example: groups {0,1}, {2}, {3,4} with the predecessor in {2} give copy–node–copy.
    /// </summary>
    internal virtual void CSE(KSE node, KSE predecessor, IEE replacements, KSE source, KSE target, XBE costs) {
      JKC nodeData = (JKC)this.MS.Q(node);
      if (nodeData != null && replacements.Q(node) == null) {
        System.Collections.IComparer comparer = new MYE.AYE(this, node, source, nodeData);
        ABE[] edges = WEE(node.KE);
        int count = 0;
        ABE edge = node.IE;
        while (edge != null) {
          edges[count++] = edge;
          edge = edge.CE;
        }
        edge = node.AE;
        while (edge != null) {
          edges[count++] = edge;
          edge = edge.SE;
        }
        TLE.Z(edges, 0, count, comparer);
        KSE previous = null;
        int moved = 0;
        bool containsPredecessor = false;
        for (int index = 0; index < count; index++) {
          KSE neighbor = edges[index].W(node);
          JKC neighborData = (JKC)this.MS.Q(neighbor);
          JKC nextData = null;
          bool groupEnd = index == count - 1;
          if (!groupEnd) {
            KSE next = edges[index + 1].W(node);
            nextData = (JKC)this.MS.Q(next);
            if (nextData != null && neighborData != null && nextData.W() - neighborData.BE() > BE) {
              groupEnd = true;
            }
            if (nextData != null && nextData.K && nodeData.W() < nextData.V && nodeData.BE() > nextData.F) {
              KSE owner = (KSE)FL.M(nextData);
              if (owner != null && owner != ZE && owner != QE) {
                groupEnd = true;
              }
            }
          }
          if (neighbor == predecessor) {
            containsPredecessor = true;
          }
          if (groupEnd) {
            KSE groupNode;
            if (containsPredecessor) {
              groupNode = node;
              replacements.H(groupNode, node);
            }
            else {
              groupNode = YL.S();
              this.MS.H(groupNode, nodeData);
              replacements.H(groupNode, node);
              XL.G(groupNode, 0);
              BT.O(groupNode, double.PositiveInfinity);
              ET.O(groupNode, double.PositiveInfinity);
              while (moved <= index) {
                ABE movedEdge = edges[moved++];
                if (movedEdge.O != node) {
                  AE.HE(movedEdge, movedEdge.O, groupNode);
                }
                else {
                  AE.HE(movedEdge, groupNode, movedEdge.G);
                }
              }
            }
            // moved advances past each group even when its edges stay on the original node, so
            // only the edges of later groups get moved.
            moved = index + 1;
            if (previous != null) {
              ABE link = YL.S(previous, groupNode);
              costs.O(link, JL);
            }
            previous = groupNode;
            containsPredecessor = false;
          }
        }
      }
    }
    /// <summary>
    /// Marks every pending edge, optionally passing unmarked ones in VL to S. It then widens the
    /// mark to all edges at an end accepted by YSE. An edge marked this way that comes later in ZS
    /// order is itself widened, so marks can spread. YEE, UEE, OEE and Z then run under mode 2 with
    /// the mark set registered as FT. The earlier mode and map are put back afterwards.
    /// </summary>
    internal virtual void NSE() {
      UBE pending = LSE();
      if (!pending.G) {
        XBE marked = SE.BC();
        YBE cursor = pending.DS();
        while (cursor.O) {
          ABE edge = cursor.PE;
          marked.U(edge, true);
          if (NL) {
            if (!VL.M(edge)) {
              this.S(edge, SE);
            }
          }
          cursor.G();
        }
        for (YBE edges = SE.ZS(); edges.O; edges.G()) {
          ABE candidate = edges.PE;
          if (!marked.M(candidate)) {
            continue;
          }
          YBE adjacent = null;
          if (this.YSE(candidate.O)) {
            adjacent = candidate.O.ME();
          }
          else if (this.YSE(candidate.G)) {
            adjacent = candidate.G.ME();
          }
          if (adjacent != null) {
            while (adjacent.O) {
              marked.U(adjacent.PE, true);
              adjacent.G();
            }
          }
        }
        object key = FT;
        OBE previousMap = SE.RE(key);
        sbyte previousMode = CE;
        CE = 2;
        SE.LC(key, marked);
        YEE();
        UEE();
        OEE();
        Z();
        CE = previousMode;
        SE.TC(key);
        if (previousMap != null) {
          SE.LC(key, previousMap);
        }
        SE.SC(marked);
      }
    }
    /// <summary>
    /// Adds edges to selection and counts them. Mode 2 takes the edges flagged in the FT map, which
    /// during NSE is its mark set. Mode 4 takes edges with either end flagged in DF that are not
    /// selected yet. Any other mode takes every edge. Only mode 4 skips edges already in selection
    /// when counting.
    /// </summary>
    internal virtual int PSE(XBE selection) {
      int count = 0;
      OBE nodeFlags = SE.RE(DF);
      OBE edgeFlags = SE.RE(FT);
      for (YBE cursor = SE.ZS(); cursor.O; cursor.G()) {
        if (CE == 2) {
          if (edgeFlags.M(cursor.PE)) {
            selection.U(cursor.PE, true);
            count++;
          }
        }
        else {
          if (CE == 4) {
            ABE edge = cursor.PE;
            if (nodeFlags.M(edge.O) || nodeFlags.M(edge.G)) {
              if (!selection.M(edge)) {
                selection.U(edge, true);
                count++;
              }
            }
          }
          else {
            selection.U(cursor.PE, true);
            count++;
          }
        }
      }
      return count;
    }
  }
}
