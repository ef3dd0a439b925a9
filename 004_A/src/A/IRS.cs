/*
 * Organises leaf nodes (KSE) and nested child groups (IRS) into a tree in which every group spans
 * the levels from low.Z to high.Z. Each group keeps a membership list filled by addNodeIRS. It
 * also keeps one GRS list per level of its span, holding the leaves and child groups present
 * there. Almost every pass recurses into child groups through these per-level lists, so a parent
 * and its children share leaf objects while each owns its own lists. low and high must be set
 * before assignLeaves builds ranges, and ranges must exist before GetRange and the sort, order,
 * border and constraint passes. Fields such as po, dirty, avgValue, cslIndex and the edge sets are
 * written by one pass and read by later comparisons.
 */
using System;
using System.Collections;
using IComparer = System.Collections.IComparer;

namespace A
{

	class IRS
	{

	  private const int HIGH = 2;
	  private const int LOW = 1;
	  /// <summary>
	  /// Type codes compared with a leaf's SE in sort, and passed to k.ES in insertBorders when
	  /// border nodes are created.
	  /// </summary>
	  private const int LEFT_BORDER = 12;
	  private const int RIGHT_BORDER = 13;

	  internal IRS parent;
	  /// <summary>
	  /// Node standing for this group. Its box sets TE in the constructor, it keys the positions
	  /// table in getPositions, and setSizesOnLeaves writes the computed size into it. When it is
	  /// null, setSizesOnLeaves recurses but sizes nothing.
	  /// </summary>
	  internal KSE root1;

	  /// <summary>
	  /// Membership list of leaves and child groups. Each object is added once through addNodeIRS,
	  /// and assignLeaves derives the per-level ranges from it.
	  /// </summary>
	  private MBE emb;
	  /// <summary>
	  /// Lowest and highest spanned level, compared by Z. When either is null the group spans
	  /// nothing and most passes return at once.
	  /// </summary>
	  internal XVE low;
	  internal XVE high;

	  /// <summary>
	  /// Sums filled by calculate for one level. cv and regularEdgeCount cover connected leaves,
	  /// footcount and outEdgeCount cover leaves accepted by the filter, and avg and allEdgeCount
	  /// cover rejected leaves; each child's sums are added in.
	  /// </summary>
	  internal float cv;
	  internal float avg;
	  internal int regularEdgeCount;
	  internal int allEdgeCount;
	  internal float footcount;
	  internal int outEdgeCount;
	  /// <summary>
	  /// One list per spanned level, stored at index level - low.Z. For example, low 3 and high 5
	  /// give three lists, with level 4 at index 1.
	  /// </summary>
	  internal GRS[] ranges;
	  /// <summary>
	  /// Key used for this group when SpecificComparator sorts it among leaves; calculate sets it.
	  /// </summary>
	  float avgValue;
	  /// <summary>
	  /// Place among the sibling groups of one level list, counted from 0 by assignLevels and
	  /// orderGroups. assignLevels sets it to -1 when the level lies outside the span.
	  /// </summary>
	  internal int po;
	  internal QEE cslParentEdge;
	  /// <summary>
	  /// Set of the cslIndex values of this group's successors in recordOrder's graph;
	  /// compareGroups reads it to force an order before anything else.
	  /// </summary>
	  internal HVC collapsedGroupDescendants;
	  /// <summary>
	  /// Successor and predecessor sibling groups taken from recordOrder's graph;
	  /// min/maxPredecessorOrder read them.
	  /// </summary>
	  internal IES outEdges;
	  internal IES inEdges;
	  /// <summary>
	  /// Number given to a group by its parent's recordOrder in first-seen order, starting at 0.
	  /// </summary>
	  internal int cslIndex;
	  internal int serial;
	  /// <summary>
	  /// Flag used by orderGroups: a set flag means the group is not moved again.
	  /// </summary>
	  internal bool dirty;
	  internal JY fromBarycenterPos;
	  internal double cslX, cslY;
	  public AY TE;
	  /// <summary>
	  /// Lowest and highest levels lifted from descendants by updateLevels. The constraint pass S
	  /// works on a level only when it equals RE (top) or KE (bottom).
	  /// </summary>
	  public XVE RE;
	  public XVE KE;
	  internal VKE vke;
	  /// <summary>
	  /// Guards emb against the same object being added twice; P removes leaves from it as well.
	  /// </summary>
	  internal IAC VisitedKS;
	  internal double calculatedMaxGroupWidth;
	  internal double calculatedMaxGroupHeight;
	  /// <summary>
	  /// Maps a leaf to its signed neighbour average while S(WVE, ...) reorders a level.
	  /// </summary>
	  internal VAC ks2irsMap;

	  /// <summary>
	  /// Without root1 no TE box is made. ks2irsMap, emb and VisitedKS are created in both cases.
	  /// </summary>
	  internal IRS(VKE vke, KSE root1)
	  {
		ks2irsMap = new VAC();
		this.vke = vke;
		if (root1 != null)
		{
		  this.root1 = root1;
		  // root1.H is cast to FZE, so a non-null root1 must carry one or the cast throws.
		  FZE flpev = (FZE) root1.H;
		  FQE box = flpev.IC(root1);
		  TE = new AY(box.R, box.K, box.F, box.V);
		}
		this.emb = new MBE();
		VisitedKS = new IAC();
	  }

	  /// <summary>
	  /// A second call with the same object does nothing because VisitedKS remembers it.
	  /// </summary>
	  internal virtual void addNodeIRS(object node)
	  {
		if (!VisitedKS.Contains(node))
		{
		  emb.I(node);
		  VisitedKS.M(node);
		}
	  }

	  /// <summary>
	  /// At one level, recurses into child groups and moves this group's GRE.U leaves to the ends
	  /// of the range. Each such leaf is sent to the left end if the average J of its edge
	  /// neighbours is nearer the J of range.W than to that of range.CE, and to the right end
	  /// otherwise. Example: W has J 0, CE has J 10, and the neighbours have J 2 and 4, giving an
	  /// average of 3; since |3-0| &lt; |10-3|, the leaf goes left. Nothing happens at a level
	  /// outside the span.
	  /// </summary>
	  public virtual void S(WVE wve, int level, GVE pee)
	  {
		if (low == null || high == null || low.Z > level || high.Z < level)
		{
		  return;
		}
		bool collected = false;
		GRS range = GetRange(level);
		VSE leftNodes = null;
		VSE rightNodes = null;
		int leftValue = pee.T((KSE)range.W).J;
		int rightValue = pee.T((KSE)range.CE).J;
		for (QEE cell = range.LE; cell != null; cell = cell.T())
		{
		  if (cell.K is KSE)
		  {
			KSE leaf = (KSE) cell.K;
			HVE preference = pee.T(leaf);
			if (preference.SE != GRE.U)
			{
			  continue;
			}
			// The map and both lists are created only when the first GRE.U leaf is found. A level
			// without such leaves leaves ks2irsMap untouched and returns at the check after the
			// loop.
			if (!collected)
			{
			  ks2irsMap.U();
			  leftNodes = new VSE();
			  rightNodes = new VSE();
			}
			collected = true;
			// A leaf with no edges keeps its place, and the division below never sees zero.
			if (preference.W() <= 0)
			{
			  continue;
			}
			double sum = 0d;
			for (QEE edgeCell = preference.G; edgeCell != null; edgeCell = edgeCell.T())
			{
			  ABE edge = (ABE) edgeCell.K;
			  HVE other = pee.T(edge.W(leaf));
			  sum += other.J;
			}
			double average = sum / preference.W();
			// Ties go to the right side, because the test is strictly less than.
			if (Math.Abs(average - leftValue) < Math.Abs(rightValue - average))
			{
			  leftNodes.M(leaf);
			  ks2irsMap.D(leaf, average);
			}
			else
			{
			  rightNodes.M(leaf);
			  // Right-side leaves are keyed by the negated average, so the same comparator built
			  // over ks2irsMap orders both lists.
			  ks2irsMap.D(leaf, -average);
			}
			range.ME(cell);
		  }
		  else
		  {
			IRS child = (IRS) cell.K;
			child.S(wve, level, pee);
		  }
		}
		if (!collected)
		{
		  return;
		}
		IComparer comparer = TLE.K(TJC.T(ks2irsMap));
		leftNodes.XE(comparer);
		rightNodes.XE(comparer);
		// Left leaves are reinserted relative to the head and right leaves relative to the tail,
		// in the order BE returns them from the sorted lists.
		while (!leftNodes.G)
		{
		  range.O(leftNodes.BE(), range.LE);
		}
		while (!rightNodes.G)
		{
		  range.J(rightNodes.BE(), range.TE);
		}
	  }

        /// <summary>
        /// Sets ran.S at firstLevel to the largest V among this level's leaves and the S of its
        /// child ranges. Child groups are processed first, and the child's S is written into the
        /// FQE of that child range's W and CE elements. Example: leaves with V 10 and 20 and a
        /// child with S 30 give S = 30.
        /// </summary>
        internal virtual void setRoot(XVE firstLevel, FZE flpev)
        {
            int i = firstLevel.Z;
            GRS ran = GetRange(i);
            // Reset first, so the value from an earlier call does not carry over into the maximum.
            ran.S = 0d;
            QEE curODtree1Child = ran.LE;
            while (curODtree1Child != null)
            {
                if (!(curODtree1Child.K is KSE))
                {
                    IRS child = (IRS)curODtree1Child.K;
                    child.setRoot(firstLevel, flpev);
                    GRS range2 = child.GetRange(i);
                    FQE info = flpev.IC(range2.W);
                    info.Z(info.F, range2.S);
                    info = flpev.IC(range2.CE);
                    info.Z(info.F, range2.S);
                    ran.S = Math.Max(ran.S, range2.S);
                }
                else
                {
                    FQE xx = flpev.IC(curODtree1Child.K);
                    ran.S = Math.Max(ran.S, xx.V);
                }

                curODtree1Child = curODtree1Child.T();
            }
        }

        /// <summary>
        /// Numbers the child groups of this level 0, 1, 2, ... in list order and recurses into
        /// each. A group whose span misses the level gets po -1 instead.
        /// </summary>
        internal virtual void assignLevels(int level)
        {
            if (low.Z <= level && high.Z >= level)
            {
                int post = 0;
                QEE curODtree1Child = GetRange(level).LE;
                while (curODtree1Child != null)
                {
                    if (curODtree1Child.K is IRS)
                    {
                        IRS child = (IRS)curODtree1Child.K;
                        child.po = post++;
                        child.assignLevels(level);
                    }
                    curODtree1Child = curODtree1Child.T();
                }
            }
            else
                po = -1;
        }

        /// <summary>
        /// Builds a graph with one node per child group and an edge from each group to the next
        /// group in every level list of the span. It throws when two groups appear in opposite
        /// order on different levels. For example, A,B on one level and B,A on another give the
        /// edge A-&gt;B and then meet the reverse edge. It also throws when CEE.P returns true for
        /// the finished graph.
        /// </summary>
        internal virtual void verifyGroupOrder()
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph2 = new zaldaNia.jalsaTro.Algorithms.Graph();
            IEE nm = graph2.XS();
            if (low == null || high == null)
            {
                return;
            }
            int lowerLevel = low.Z;
            int upperLevel = high.Z;
            VAC kr2irsD = new VAC();
            for (int i = lowerLevel; i <= upperLevel; i++)
            {
                KSE ksePred = null;
                IRS irsPred = null;
                for (QEE nextObject = GetRange(i).LE; nextObject != null; nextObject = nextObject.T())
                {
                    if (!(nextObject.K is IRS))
                    {
                        continue;
                    }
                    IRS irsSucc = (IRS)nextObject.K;
                    // kr2irsD maps a group to its graph node, so a group found on several levels
                    // gets one node; nm maps the node back to the group.
                    KSE nd = (KSE)kr2irsD.M(irsSucc);
                    if (nd == null)
                    {
                        nd = graph2.IE();
                        kr2irsD.D(irsSucc, nd);
                        nm.H(nd, irsSucc);
                    }
                    // An edge that already exists is not added twice.
                    if (ksePred != null && ksePred.OE(nd) == null)
                    {
                        if (nd.OE(ksePred) != null)
                        {
                            throw new InvalidOperationException("grouping inconsistent " + irsPred + " <-- " + irsSucc);
                        }
                        graph2.ZE(ksePred, nd);
                    }
                    ksePred = nd;
                    irsPred = irsSucc;
                }
            }
            if (CEE.P(graph2))
            {
                throw new InvalidOperationException("grouping inconsistent");
            }
        }

        /// <summary>
        /// Builds the same level-order graph as verifyGroupOrder but never throws. Each group gets
        /// fresh edge sets and a cslIndex in first-seen order. After SCE.L runs on the graph, the
        /// out-edges that remain fill each group's successor set and its outEdges/inEdges. Example:
        /// levels ordered A,B and B,C give the edges A-&gt;B and B-&gt;C, and A's set then holds
        /// B's index. Recursion repeats this inside every child group.
        /// </summary>
        internal virtual void recordOrder()
        {
            if (low == null || high == null)
            {
                return;
            }
            zaldaNia.jalsaTro.Algorithms.Graph graph2 = new zaldaNia.jalsaTro.Algorithms.Graph();
            IEE nm = graph2.XS();
            int lowerLevel = low.Z;
            int upperLevel = high.Z;
            int nodeNumber = 0;
            VAC kr2irsD = new VAC();
            for (int i = lowerLevel; i <= upperLevel; i++)
            {
                KSE ksePred = null;
                for (QEE nextObject = GetRange(i).LE; nextObject != null; nextObject = nextObject.T())
                {
                    if (!(nextObject.K is IRS))
                    {
                        continue;
                    }
                    IRS irsSucc = (IRS)nextObject.K;
                    KSE nd = (KSE)kr2irsD.M(irsSucc);
                    if (nd == null)
                    {
                        nd = graph2.IE();
                        kr2irsD.D(irsSucc, nd);
                        nm.H(nd, irsSucc);
                        // New sets are made here, so edges from an earlier call are dropped before
                        // the graph is read.
                        irsSucc.outEdges = new IES();
                        irsSucc.inEdges = new IES();
                        irsSucc.cslIndex = nodeNumber++;
                    }
                    if (ksePred != null && ksePred.OE(nd) == null)
                    {
                        graph2.ZE(ksePred, nd);
                    }
                    ksePred = nd;
                }
            }

            SCE.L(graph2);
            // Every group reached through the graph is recursed into, so the whole tree below gets
            // its order recorded.
            for (REE cursor = graph2.IS(); cursor.O; cursor.G())
            {
                KSE node = cursor.RE;
                IRS irsNode = (IRS)nm.Q(node);
                irsNode.collapsedGroupDescendants = new HVC(graph2.XE);
                for (ABE outEdge = node.AE; outEdge != null; outEdge = outEdge.SE)
                {
                    IRS ni = (IRS)nm.Q(outEdge.G);
                    irsNode.collapsedGroupDescendants.F(ni.cslIndex);
                    irsNode.outEdges.M(ni);
                    ni.inEdges.M(irsNode);
                }
                irsNode.recordOrder();
            }
        }

        /// <summary>
        /// Flattens this group's leaves at a level into the cells that follow q, descending into
        /// child groups where they sit. It returns the cell after the last one written. The chain
        /// from q must have at least as many cells as there are leaves, or q.K is reached on null.
        /// </summary>
        internal virtual QEE addVector(int level, QEE q)
        {
            QEE qTmp = GetRange(level).LE;
            for (; qTmp != null; qTmp = qTmp.T())
            {
                object data = qTmp.K;
                if (data is IRS)
                {
                    q = ((IRS)data).addVector(level, q);
                }
                else
                {
                    q.K = data;
                    q = q.T();
                }
            }
            return q;
        }

        /// <summary>
        /// Orders two groups by positions[0].RE and then by positions[1].RE of their root1 entries.
        /// Example: (3,5) against (3,2) gives 0 on the first part and 3 on the second, so the
        /// result is 3. It returns 0 when either group has no complete entry.
        /// </summary>
        private int compareByPosition(IRS first, IRS second, IVC positions)
        {
            KIE[] firstPositions = getPositions(first, positions);
            KIE[] secondPositions = getPositions(second, positions);
            if (firstPositions == null || secondPositions == null)
            {
                return 0;
            }
            int result = getFirstPosition(firstPositions) - getFirstPosition(secondPositions);
            if (result != 0)
            {
                return result;
            }
            return getSecondPosition(firstPositions) - getSecondPosition(secondPositions);
        }

        private static int getFirstPosition(KIE[] positions)
        {
            return positions[0].RE;
        }

        private static int getSecondPosition(KIE[] positions)
        {
            return positions[1].RE;
        }

        private static KIE[] getPositions(IRS group, IVC positions)
        {
            KIE[] result = (KIE[])positions.M(group.root1);
            // An entry counts only if both slots are filled; otherwise callers treat the pair as
            // equal.
            if (result == null || result[0] == null || result[1] == null)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// When moving downward, asks whether the group reaches below the level; otherwise, whether
        /// it reaches above it.
        /// </summary>
        private static bool spansBeyond(IRS group, int level, bool downward)
        {
            if (downward)
            {
                return group.low.Z < level;
            }
            return group.high.Z > level;
        }

        /// <summary>
        /// Reorders the child groups of one level. Groups with allEdgeCount &gt; 0 start flagged
        /// and stay in place. Each unflagged group is placed once and then flagged. It moves before
        /// the furthest earlier group it must precede, stopping at the first group it must follow.
        /// If there is no such group, it moves after the furthest later group it must follow. A
        /// comparison uses compareGroups only against flagged groups, and positions as a fallback.
        /// Afterwards the groups are renumbered and each child is ordered the same way.
        /// </summary>
        internal virtual void orderGroups(int level, bool downward, IVC positions)
        {
            MBE rto = GetRange(level);
            for (QEE cell = rto.LE; cell != null; cell = cell.T())
            {
                if (cell.K is IRS)
                {
                    IRS child = (IRS)cell.K;
                    child.dirty = child.allEdgeCount > 0;
                }
            }
            QEE nextObject = rto.LE;
            while (nextObject != null)
            {
                if (!(nextObject.K is IRS))
                {
                    nextObject = nextObject.T();
                    continue;
                }
                IRS group = (IRS)nextObject.K;
                if (group.dirty)
                {
                    nextObject = nextObject.T();
                    continue;
                }
                QEE anchor = null;
                // Scans backward; a zero result skips the other group, a positive result stops the
                // scan, and a negative result pushes the anchor further back.
                for (QEE other = nextObject.R(); other != null; other = other.R())
                {
                    if (!(other.K is IRS))
                    {
                        continue;
                    }
                    IRS otherGroup = (IRS)other.K;
                    int result = otherGroup.dirty ? group.compareGroups(otherGroup, level, downward) : 0;
                    if (result == 0)
                    {
                        result = compareByPosition(group, otherGroup, positions);
                    }
                    if (result == 0)
                    {
                        continue;
                    }
                    if (result > 0)
                    {
                        break;
                    }
                    anchor = other;
                }
                if (anchor != null)
                {
                    // The next cell is saved before the move, because the move relinks nextObject.
                    QEE following = nextObject.T();
                    rto.ME(nextObject);
                    rto.H(nextObject, anchor);
                    nextObject = following;
                    group.dirty = true;
                    continue;
                }
                // Scans forward with the signs swapped, so the anchor becomes the furthest later
                // group this one must follow.
                for (QEE other = nextObject.T(); other != null; other = other.T())
                {
                    if (!(other.K is IRS))
                    {
                        continue;
                    }
                    IRS otherGroup = (IRS)other.K;
                    int result = otherGroup.dirty ? group.compareGroups(otherGroup, level, downward) : 0;
                    if (result == 0)
                    {
                        result = compareByPosition(group, otherGroup, positions);
                    }
                    if (result == 0)
                    {
                        continue;
                    }
                    if (result < 0)
                    {
                        break;
                    }
                    anchor = other;
                }
                if (anchor == null)
                {
                    group.dirty = true;
                    nextObject = nextObject.T();
                    continue;
                }
                QEE next = nextObject.T();
                rto.ME(nextObject);
                rto.U(nextObject, anchor);
                nextObject = next;
                group.dirty = true;
            }
            // Renumbering after all moves gives po the final order that compareGroups reads in
            // deeper calls.
            int post = 0;
            for (QEE cell = rto.LE; cell != null; cell = cell.T())
            {
                if (cell.K is IRS)
                {
                    IRS child = (IRS)cell.K;
                    child.po = post++;
                    child.orderGroups(level, downward, positions);
                }
            }
        }

        /// <summary>
        /// Returns -1 if this group must come first, 1 if the other must, and 0 if no rule decides.
        /// The successor sets from recordOrder are checked first. Then this group must precede the
        /// other if its earliest successor comes before the other's latest predecessor. Example:
        /// this group's minSucc of 2 and the other's maxPred of 4 give -1.
        /// </summary>
        internal virtual int compareGroups(IRS other, int level, bool downward)
        {
            if (collapsedGroupDescendants != null && other.collapsedGroupDescendants != null)
            {
                if (collapsedGroupDescendants.K(other.cslIndex))
                {
                    return -1;
                }
                if (other.collapsedGroupDescendants.K(cslIndex))
                {
                    return 1;
                }
            }
            int maxPred = maxPredecessorOrder(this, level, downward);
            int otherMaxPred = maxPredecessorOrder(other, level, downward);
            int minSucc = minSuccessorOrder(this, level, downward);
            int otherMinSucc = minSuccessorOrder(other, level, downward);
            if (minSucc < otherMaxPred)
            {
                return -1;
            }
            if (otherMinSucc < maxPred)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the group's own po if it extends past the level in the given direction.
        /// Otherwise it returns the largest po among its predecessors that do, or -1 when none
        /// does.
        /// </summary>
        private static int maxPredecessorOrder(IRS group, int level, bool downward)
        {
            if (spansBeyond(group, level, downward))
            {
                return group.po;
            }
            int result = -1;
            if (group.inEdges != null)
            {
                HG cursor = group.inEdges.HE();
                while (cursor.I)
                {
                    IRS predecessor = (IRS)cursor.Z();
                    if (spansBeyond(predecessor, level, downward))
                    {
                        result = Math.Max(result, predecessor.po);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of maxPredecessorOrder. With no qualifying successor it returns int.MaxValue,
        /// which can never be less than another group's maxPred.
        /// </summary>
        private static int minSuccessorOrder(IRS group, int level, bool downward)
        {
            if (spansBeyond(group, level, downward))
            {
                return group.po;
            }
            int result = int.MaxValue;
            if (group.outEdges != null)
            {
                HG cursor = group.outEdges.HE();
                while (cursor.I)
                {
                    IRS successor = (IRS)cursor.Z();
                    if (spansBeyond(successor, level, downward))
                    {
                        result = Math.Min(result, successor.po);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Widens low/RE downward and high/KE upward to cover every child's values, recursing
        /// first. A value is only replaced when the child's value extends it, so a span is never
        /// narrowed. Leaves contribute nothing.
        /// </summary>
        internal virtual void updateLevels()
        {
            HG nec = emb.HE();
            while (nec.I)
            {
                object nodeOrGroup = nec.Z();
                if (!(nodeOrGroup is IRS))
                {
                    continue;
                }
                IRS child = (IRS)nodeOrGroup;
                child.updateLevels();
                if (child.low != null && (low == null || child.low.Z < low.Z))
                {
                    low = child.low;
                }
                if (child.RE != null && (RE == null || child.RE.Z < RE.Z))
                {
                    RE = child.RE;
                }
                if (child.high != null && (high == null || child.high.Z > high.Z))
                {
                    high = child.high;
                }
                if (child.KE != null && (KE == null || child.KE.Z > KE.Z))
                {
                    KE = child.KE;
                }
            }
        }

        /// <summary>
        /// Sizes groups bottom-up. Children are sized first, and then this group's root1 gets the
        /// rectangle EJE.PE computes over this group's leaves and its children's root1 nodes.
        /// </summary>
        internal virtual void setSizesOnLeaves(FZE flpev)
        {
            VSE un = new VSE();
            HG nec = emb.HE();
            while (nec.I)
            {
                object nodeOrGroup = nec.Z();
                if (nodeOrGroup is KSE)
                {
                    un.M(nodeOrGroup);
                }
                else
                {
                    IRS child = (IRS)nodeOrGroup;
                    child.setSizesOnLeaves(flpev);
                    un.M(child.root1);
                }
            }
            if (root1 == null)
            {
                return;
            }
            JY rect = EJE.PE(flpev, un.OS());
            flpev.TN(root1, rect.W, rect.BE);
            flpev.RN(root1, rect.O, rect.G);
        }

        private void createRanges()
        {
            int minL = low.Z;
            int maxR = high.Z;
            this.ranges = new GRS[maxR - minL + 1];
            for (int i = minL; i <= maxR; i++)
                ranges[i - minL] = new GRS();
        }

        /// <summary>
        /// Allocates one empty list per spanned level and discards any earlier ranges; low and high
        /// must be set.
        /// </summary>
        internal virtual void createRangesOnly()
        {
            int minL = low.Z;
            int maxR = high.Z;
            ranges = new GRS[maxR - minL + 1];
            for (int i = minL; i <= maxR; i++)
                ranges[i - minL] = new GRS();
        }

        /// <summary>
        /// Rebuilds ranges from emb. A child group with a span is handled first and then added to
        /// every level list it covers; for example, a child spanning 2 to 4 appears in lists 2, 3
        /// and 4. A leaf is added only if it has H, data1.S maps it to this group, and its level
        /// pee.T(leaf).M lies in the span. Child groups without a span are skipped with their whole
        /// subtree.
        /// </summary>
        internal virtual void assignLeaves(WVE wve, GVE pee, ZRS data1)
        {
            if (low == null || high == null) return;
            int min = low.Z;
            int max = high.Z;
            ranges = new GRS[max - min + 1];
            for (int k = min; k <= max; k++)
                ranges[k - min] = new GRS();
            HG nec = emb.HE();
            while (nec.I)
            {
                object nodeOrGroup = nec.Z();
                if (nodeOrGroup is IRS)
                {
                    IRS child = (IRS)nodeOrGroup;
                    if (child.low == null || child.high == null)
                    {
                        continue;
                    }
                    child.assignLeaves(wve, pee, data1);
                    int min1 = child.low.Z;
                    int max1 = child.high.Z;
                    for (int j = min1; j <= max1; j++)
                    {
                        GetRange(j).M(child);
                    }
                }
                else
                {
                    KSE leaf = (KSE)nodeOrGroup;
                    if (leaf.H == null || data1.S(leaf) != this)
                    {
                        continue;
                    }
                    int level = pee.T(leaf).M;
                    if (low.Z <= level && high.Z >= level)
                    {
                        GetRange(level).M(leaf);
                    }
                }
            }
        }

        /// <summary>
        /// Computes the level sums with calculate, then sorts that level and every nested level
        /// list at v. Leaves are sorted by o[U] and groups by avgValue. onlyDirty chooses which
        /// edge count decides whether a leaf counts as connected.
        /// </summary>
        internal virtual void setRanges(int v, float[] o, OBE t, GVE pee, bool onlyDirty)
        {
            calculate(v, o, t, onlyDirty);
            SpecificComparator c
              = new SpecificComparator(o);
            sort(v, c, pee);
        }

        /// <summary>
        /// Sorts the list with the comparator and recurses into each child group. Then it moves the
        /// last LEFT_BORDER leaf found to the head and the last RIGHT_BORDER leaf found to the
        /// tail, so the borders stay outermost whatever the sort did.
        /// </summary>
        private void sort(int v, IComparer c, GVE pee)
        {
            MBE list = GetRange(v);
            list.XE(c);
            QEE leftBorder = null;
            QEE rightBorder = null;
            QEE ble = list.LE;
            while (ble != null)
            {
                if (ble.K is IRS)
                {
                    ((IRS)(ble.K)).sort(v, c, pee); //recursively sort children
                }
                else
                {
                    KSE leaf = (KSE)ble.K;
                    sbyte roughType = (sbyte)pee.T(leaf).SE;
                    if (roughType == LEFT_BORDER)
                    {
                        leftBorder = ble;
                    }
                    else if (roughType == RIGHT_BORDER)
                    {
                        rightBorder = ble;
                    }
                }
                ble = ble.T();
            }
            if (leftBorder != null && leftBorder != list.LE)
            {
                list.ME(leftBorder);
                list.H(leftBorder, list.LE);
            }
            if (rightBorder != null && rightBorder != list.TE)
            {
                list.ME(rightBorder);
                list.U(rightBorder, list.TE);
            }
        }

        /// <summary>
        /// Has no range check: a level outside the span, or ranges that were never built, makes the
        /// array access throw.
        /// </summary>
        internal virtual GRS GetRange(int v)
        {
            return ranges[v - low.Z];
        }

        /// <summary>
        /// Rebuilds the sums for one level, adding in child sums after recursing. avgValue comes
        /// from the first non-empty bucket, in this order: rejected leaves, connected leaves, then
        /// all accepted leaves. Example: two accepted, connected leaves valued 1 and 3 with no
        /// rejected ones give cv = 4 and regularEdgeCount = 2, so avgValue = 2.
        /// </summary>
        private void calculate(int v, float[] o, OBE t, bool d)
        {
            cv = avg = footcount = 0F;
            regularEdgeCount = allEdgeCount = outEdgeCount = 0;
            HG tbm
              = GetRange(v).HE();
            while (tbm.I)
            {
                object nodeOrGroup = tbm.Z();
                if (nodeOrGroup is IRS)
                {
                    IRS child = (IRS)nodeOrGroup;
                    child.calculate(v, o, t, d);
                    cv += child.cv;
                    regularEdgeCount += child.regularEdgeCount;
                    avg += child.avg;
                    allEdgeCount += child.allEdgeCount;
                    footcount += child.footcount;
                    outEdgeCount += child.outEdgeCount;
                }
                else
                {
                    KSE node = (KSE)nodeOrGroup;
                    // Leaves rejected by the filter t only feed avg/allEdgeCount. That count is
                    // also what orderGroups reads to decide which groups stay fixed.
                    if ((t != null) && (!t.M(node)))
                    {
                        allEdgeCount++;
                        avg += o[node.U];
                        continue;
                    }
                    bool connected = d ? node.FE > 0 : node.VE > 0;
                    if (connected)
                    {
                        regularEdgeCount++;
                        cv += o[node.U];
                    }
                    outEdgeCount++;
                    footcount += o[node.U];
                }
            }
            if (allEdgeCount > 0)
            {
                avgValue = avg / allEdgeCount;
            }
            else if (regularEdgeCount > 0)
            {
                avgValue = cv / regularEdgeCount;
            }
            else if (outEdgeCount > 0)
            {
                avgValue = footcount / outEdgeCount;
            }
            else
            {
                avgValue = 0f;
            }
        }

        /// <summary>
        /// Walks this group's list at level i while q walks the level's full list i.Q, advancing
        /// one cell per leaf. For each child group it creates left and right border nodes with k.ES
        /// and inserts them into i.Q around the child's leaves. It also puts them at the head and
        /// tail of the child's own range and maps them to the child in data1. It returns the
        /// position after this group.
        /// </summary>
        internal virtual QEE insertBorders(XVE i, QEE q, YVE k, ZRS data1)
        {
            if (low == null || low.Z > i.Z || high == null || high.Z < i.Z) return q;
            MBE rtoI = i.Q;
            MBE rto = GetRange(i.Z);
            bool withBorders = true;
            // When this range already starts with a GRE.D leaf and ends with a GRE.J leaf,
            // children are descended without new borders.
            if (rto.Count > 1 && rto.W is KSE && rto.CE is KSE)
            {
                HVE first = data1.agy.T((KSE)(rto.W));
                HVE last = data1.agy.T((KSE)(rto.CE));
                if (first.SE == GRE.D && last.SE == GRE.J)
                {
                    withBorders = false;
                }
            }
            for (QEE childODtree1 = rto.LE; childODtree1 != null; childODtree1 = childODtree1.T())
            {
                object element = childODtree1.K;
                if (!(element is IRS))
                {
                    q = q.T();
                    continue;
                }
                IRS grandIrs = (IRS)element;
                if (!withBorders)
                {
                    q = grandIrs.insertBorders(i, q, k, data1);
                    continue;
                }
                KSE grand1 = k.ES(grandIrs.root1, i, LEFT_BORDER);
                rtoI.J(grand1, q);
                q = grandIrs.insertBorders(i, q, k, data1);
                KSE grand2 = k.ES(grandIrs.root1, i, RIGHT_BORDER);
                if (q == null)
                {
                    rtoI.I(grand2);
                }
                else
                {
                    rtoI.J(grand2, q);
                }
                grandIrs.GetRange(i.Z).V(grand1);
                grandIrs.GetRange(i.Z).I(grand2);
                data1.S(grand1, grandIrs);
                data1.S(grand2, grandIrs);
            }
            return q;
        }

        /// <summary>
        /// Removes every GRE.D or GRE.J leaf from emb and VisitedKS, recursing into child groups,
        /// and then from each of this group's range lists.
        /// </summary>
        public virtual void P(GVE locate)
        {
            HG nec = emb.HE();
            while (nec.I)
            {
                object nodeOrGroup = nec.Z();
                if (nodeOrGroup is KSE)
                {
                    KSE leaf = (KSE)nodeOrGroup;
                    HVE ein = locate.T(leaf);
                    if (ein.SE == GRE.D || ein.SE == GRE.J)
                    {
                        nec.Q();
                        VisitedKS.Remove(nodeOrGroup);
                    }
                }
                else
                {
                    IRS child = (IRS)nodeOrGroup;
                    child.P(locate);
                }
            }

            if (ranges == null)
            {
                return;
            }
            for (int j = 0; j < ranges.Length; j++)
            {
                MBE range2 = ranges[j];
                for (QEE q2 = range2.LE; q2 != null; q2 = q2.T())
                {
                    if (!(q2.K is KSE))
                    {
                        continue;
                    }
                    KSE leaf = (KSE)q2.K;
                    HVE ein = locate.T(leaf);
                    if (ein.SE == GRE.D || ein.SE == GRE.J)
                    {
                        range2.ME(q2);
                    }
                }
            }
        }

        /// <summary>
        /// Adds constraints for level i to the bitmap during the top or bottom pass, recursing into
        /// child groups. Only when the level equals RE (top) or KE (bottom) does it link child
        /// groups with kind 2 and link GRE.U leaves' edges with kind 1. A GRE.D leaf is remembered,
        /// and at the following GRE.J leaf one constraint is built for the gap between them. Only
        /// child constraints collected before that GRE.J leaf is reached are folded in.
        /// </summary>
        public virtual void S(KKS bitmap, XVE i, bool top, double isep)
        {
            GVE pnes = vke.T;
            FZE flpev = vke.L;
            // Chooses between the longer bitmap.S overload, which takes margins, and the shorter
            // one.
            bool withInsets = CJE.I(flpev);
            GRS rangeI = GetRange(i.Z);
            KSE left1 = null;
            MBE MBE1 = new MBE();

            for (QEE q = rangeI.LE; q != null; q = q.T())
            {
                object element = q.K;
                if (element is IRS)
                {
                    IRS child = (IRS)element;
                    child.S(bitmap, i, top, isep);
                    if (top)
                    {
                        if (RE == i)
                        {
                            bitmap.S(this, child, 2);
                            MBE1.M(bitmap.F(child));
                        }
                    }
                    else if (KE == i)
                    {
                        bitmap.S(child, this, 2);
                        MBE1.M(bitmap.F(child));
                    }
                    continue;
                }

                KSE leaf = (KSE)element;
                HVE pe = pnes.T(leaf);
                if (top ? RE != i : KE != i)
                {
                    continue;
                }
                if (pe.SE == GRE.D)
                {
                    left1 = leaf;
                    continue;
                }
                if (pe.SE == GRE.J)
                {
                    // leftX is the right end of the remembered GRE.D leaf (XC plus SN), and rightX
                    // is the XC of this GRE.J leaf.
                    double leftX = flpev.XC(left1) + flpev.SN(left1);
                    double rightX = flpev.XC(leaf);
                    KSE groupNode = pe.Q;
                    MY insets = vke.XE(groupNode);
                    RAE minSize = pnes.T(groupNode).I;
                    double minValue = minSize != null ? minSize.M : 0d;
                    // The minimum is the larger of the group node's minimum size (0 when unset)
                    // and vke.SS.
                    double minimum = Math.Max(minValue, vke.SS);
                    CJE margins = CJE.Z(flpev, groupNode);
                    KKS.RKS constraint;
                    if (top)
                    {
                        if (withInsets)
                        {
                            constraint = bitmap.S(this, 0d, minimum, 0d, margins.L, insets.S, leftX - margins.T, !top, rightX + margins.K, !top, false, 0d);
                        }
                        else
                        {
                            constraint = bitmap.S(this, 0d, minimum, insets.S, leftX, !top, rightX, !top);
                        }
                        // In the top pass G starts at the smaller BN of the two border leaves plus
                        // isep, and is then lowered by the bitmap bound and by each child
                        // constraint's G minus the larger of its Z and insets.S. Example: BN 50
                        // and 40 with isep 5 give 45; a child with G 30, Z 2 and insets.S 4 lowers
                        // this to 26.
                        constraint.G = Math.Min(flpev.BN(left1), flpev.BN(leaf)) + isep;
                        constraint.G = Math.Min(constraint.G, bitmap.J().AE(leftX, rightX) - insets.S);
                        for (QEE c = MBE1.LE; c != null; c = c.T())
                        {
                            KKS.RKS childConstraint = (KKS.RKS)c.K;
                            double limit = childConstraint.G - Math.Max(childConstraint.Z, insets.S);
                            constraint.G = Math.Min(constraint.G, limit);
                        }
                    }
                    else
                    {
                        if (withInsets)
                        {
                            constraint = bitmap.S(this, 0d, 0d, minimum, insets.L, margins.R, leftX - margins.T, !top, rightX + margins.K, !top, false, 0d);
                        }
                        else
                        {
                            constraint = bitmap.S(this, 0d, insets.L, minimum, leftX, !top, rightX, !top);
                        }
                        // In the bottom pass O starts at calculatedMaxGroupWidth, plus extra.P
                        // when the GIC.R data holds an LY entry for root1. It is then raised by
                        // the bitmap bound and by each child constraint's O plus the larger of its
                        // Q and insets.L.
                        OBE extraSpace = flpev.RE(GIC.R);
                        if (extraSpace == null)
                        {
                            constraint.O = calculatedMaxGroupWidth;
                        }
                        else
                        {
                            LY extra = (LY)extraSpace.Q(root1);
                            if (extra == null)
                            {
                                constraint.O = calculatedMaxGroupWidth;
                            }
                            else
                            {
                                constraint.O = calculatedMaxGroupWidth + extra.P;
                            }
                        }
                        constraint.O = Math.Max(constraint.O, bitmap.Z().VE(leftX, rightX) + insets.L);
                        for (QEE c = MBE1.LE; c != null; c = c.T())
                        {
                            KKS.RKS childConstraint = (KKS.RKS)c.K;
                            double limit = childConstraint.O + Math.Max(childConstraint.Q, insets.L);
                            constraint.O = Math.Max(constraint.O, limit);
                        }
                    }
                    continue;
                }
                if (pe.SE == GRE.U)
                {
                    for (QEE e = pe.G; e != null; e = e.T())
                    {
                        ABE edge = (ABE)e.K;
                        if (top)
                        {
                            bitmap.S(edge, this, 1);
                        }
                        else
                        {
                            bitmap.S(this, edge, 1);
                        }
                    }
                }
            }
        }

        public virtual DES R()
        {
            return emb;
        }

        /// <summary>
        /// Orders leaves by values[U] and groups by avgValue, so both kinds can be sorted in one
        /// level list. Example: a leaf with value 2.5 sorts before a group whose avgValue is 3.
        /// Equal keys give 0, and so does NaN, because both tests are then false.
        /// </summary>
        private sealed class SpecificComparator : System.Collections.IComparer
        {
            private readonly float[] values;
            public SpecificComparator(float[] values)
            {
                this.values = values;
            }
            public int Compare(object o1, object o2)
            {
                float first = o1 is IRS ? ((IRS)o1).avgValue : values[((KSE)o1).U];
                float second = o2 is IRS ? ((IRS)o2).avgValue : values[((KSE)o2).U];
                if (first < second)
                {
                    return -1;
                }
                if (first > second)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
