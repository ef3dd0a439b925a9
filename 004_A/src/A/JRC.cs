using System.Collections;

namespace A
{
	internal class JRC
	{
		// the minimal distance between two interval bounds (to avoid equality)
		private const double Tolerance = 1e-6;

		// the nodes of the layering
		internal readonly DBE bzc;

		// the layer index to compute the intervals for
		internal readonly int bzd;

		// the bounds of all intervals created so far
		internal readonly IAC L;

		internal readonly bool T;

		internal readonly GG R;

		internal JRC(DBE nodes, int layer, GG reference)
		{
			this.L = new IAC();
			bzc = nodes;
			bzd = layer;
			R = reference;

			// Reads the layer's flag from the first node, so the node set must not be empty.
			T = ((NG) nodes.NS(0)).EE(layer).SE;
		}

		/// <summary>
		/// Processes the intervals of the current layer, the one with the least
		/// average position first, and collects the computations for the next layer.
		/// </summary>
		internal virtual MBE P()
		{
			MBE retValue = new MBE();

			// the intervals for the current layer
			MBE ddrIntervals = ComputeIntervals();

			// maps each node to the list cells of the intervals containing it
			VAC map = new VAC();
			// Record, for every node, the list cells of all intervals that hold it, so the
			// intervals sharing a node can be found once one of them is processed.
			QEE iter = ddrIntervals.LE;
			while (iter != null)
			{
				DRC ddrv = (DRC) iter.K;
				// Average positions are computed once here; later only intervals that lose nodes
				// recompute theirs.
				ddrv.P();
				HG it = ddrv.L.HE();
				while (it.I)
				{
					NG d = (NG) it.Z();
					if (map.Q(d))
					{
						DBE set = (DBE) map.M(d);
						set.M((object) iter);
					}
					else
					{
						DBE set = new MBE();
						map.D(d, set);
						set.M((object) iter);
					}
				}
				iter = iter.T();
			}

			// Each pass takes out the interval with the least average. Proceed may also drop other
			// intervals that became empty, so this loop always ends.
			while (ddrIntervals.Count > 0)
			{
				QEE l = FindLeast(ddrIntervals);
				DRC r = (DRC) l.K;
				ddrIntervals.ME(l);

				JRC wcnms = Proceed(r, ddrIntervals, map);
				if (wcnms == null)
				{
					continue;
				}

				retValue.M(wcnms);
			}

			return retValue;
		}

		/// <summary>
		/// Marks the parts of the nodes of the given interval, removes its nodes from the
		/// other active intervals and returns the computation for the next layer, if any.
		/// </summary>
		private JRC Proceed(DRC interval, MBE active, VAC nodeMap)
		{
			// list cells already handled
			IAC visited = new IAC();

			// list cells of other intervals sharing nodes with the current one
			IES touched = new IES();

			// nodes that reach beyond the next layer
			IES next = new IES();

			// the node parts of the current interval
			DBE parts = new IES(5);
			UW container = new UW(interval.R, parts);

			HG it = interval.L.HE();
			while (it.I)
			{
				NG node = (NG) it.Z();
				YW part = node.EE(bzd);
				// A single-node interval gets no container and passes nothing on. Its nodes are
				// still removed from the other intervals below.
				if (interval.L.Count > 1)
				{
					parts.M((object) part);
					part.TE = container;

					HG sections = node.W.HE();
					while (sections.I)
					{
						SG section = (SG) sections.Z();
						if (section.FE != null && section.CE == bzd)
						{
							section.PE = container;
						}

						if (section.VE != null && section.NE == bzd)
						{
							section.LE = container;
						}
					}

					// Only nodes that still reach past the next layer are carried on.
					if (node.NE() > bzd + 1)
					{
						next.M(node);
					}
				}

				DBE cells = (DBE) nodeMap.M(node);
				HG cit = cells.HE();
				while (cit.I)
				{
					QEE cell = (QEE) cit.Z();
					if (cell.K == (object) interval)
					{
						continue;
					}

					// visited.M is true only the first time, so each shared cell goes into touched
					// once.
					if (visited.M(cell))
					{
						touched.M(cell);
					}
				}
			}

			// The container is finished only when it received parts.
			if (container.F.Count > 0)
			{
				container.Z();
			}

			for (int i = 0; i < touched.get_Count(); i++)
			{
				QEE cell = (QEE) touched.NS(i);
				DRC other = (DRC) cell.K;
				// Removes this interval's nodes from the other one. True means nothing is left, so
				// it leaves the active list; otherwise its average is recomputed.
				if (other.S(interval.L))
				{
					active.ME(cell);
				}
			}

			// nothing in the next step
			if (next.get_Count() <= 1)
			{
				return null;
			}

			return new JRC(next, bzd + 1, R);
		}

		/// <summary>
		/// Computes the distinct intervals of the current layer.
		/// </summary>
		private MBE ComputeIntervals()
		{
			// the container of the first node
			AQE first = null;

			// nodes sharing the container of the first node, and all others
			IES sameValues = new IES(bzc.Count);
			IES otherValues = new IES(bzc.Count);
			HG it = bzc.HE();
			while (it.I)
			{
				NG node = (NG) it.Z();

				YW part = node.EE(bzd);
				AQE container = part.CE;
				if (first == null)
				{
					first = container;
				}

				// Containers are compared by identity, not by Equals.
				if (!ReferenceEquals(first, container))
				{
					otherValues.M(node);
				}
				else
				{
					sameValues.M(node);
				}
			}

			System.Collections.IComparer comp = new LowerBoundComparer(this);
			PAC.S((DBE) sameValues, comp);
			PAC.S((DBE) otherValues, comp);

			MBE existingIntervals = CreateIntervals(sameValues);
			MBE addedIntervals = CreateIntervals(otherValues);

			return MergeIntervals(existingIntervals, addedIntervals);
		}

		/// <summary>
		/// Creates the intervals for the given sorted nodes and adds the overlaps of
		/// intersecting intervals.
		/// </summary>
		private MBE CreateIntervals(IES nodes)
		{
			// the list of intervals
			MBE retValue = new MBE();

			// the last interval stored
			DRC last = null;

			int i = 0;
			while (i < nodes.get_Count())
			{
				NG node = (NG) nodes.NS(i);
				// Nodes arrive sorted by lower bound with wider ones first on ties. A node starts
				// a new interval unless the last interval's bounds accept it through J.
				if (last == null || !last.R.J(node.EE(bzd).H))
				{
					last = new DRC(this, node);
					retValue.M((object) last);
				}
				else
				{
					last.S(node);
				}
				i++;
			}

			QEE cell = retValue.LE;
			while (cell != null)
			{
				DRC current = (DRC) cell.K;
				XG bound = current.R;

				QEE prev = retValue.LE;
				while (!ReferenceEquals(prev, cell))
				{
					DRC before = (DRC) prev.K;
					XG beforeBound = before.R;
					// An earlier interval enclosed by this one gives its nodes here; a partial
					// overlap gets its own interval instead.
					if (bound.Z(beforeBound))
					{
						current.P(before.L);
					}
					else if (bound.V(beforeBound, Tolerance))
					{
						XG overlap = XG.H(bound, beforeBound);
						bool exists = false;
						QEE pos = cell.T();
						while (pos != null)
						{
							XG posBound = ((DRC) pos.K).R;
							// The list is ordered, so the scan stops once a bound lies outside the
							// overlap by more than Tolerance.
							if (posBound.L > overlap.L + Tolerance || posBound.T < overlap.T - Tolerance)
							{
								break;
							}

							if (posBound.J(overlap))
							{
								exists = true;
								break;
							}

							pos = pos.T();
						}

						if (!exists)
						{
							DRC ddrn = new DRC(this, current, before, overlap);
							// Inserting before pos keeps the list ordered; with no stop point it
							// goes at the end.
							if (pos != null)
							{
								retValue.J(ddrn, pos);
							}
							else
							{
								retValue.I(ddrn);
							}
						}
					}

					prev = prev.T();
				}

				cell = cell.T();
			}

			return retValue;
		}

		/// <summary>
		/// Merges the added intervals into the existing ones.
		/// </summary>
		private MBE MergeIntervals(MBE existing, MBE added)
		{
			MBE retValue = new MBE();

			QEE arb = added.TE;
			while (arb != null)
			{
				DRC piv = (DRC) arb.K;
				XG bound = piv.R;

				QEE arbp = existing.TE;
				while (arbp != null)
				{
					DRC act = (DRC) arbp.K;
					XG r = act.R;

					if (r.J(bound))
					{
						act.S(piv);
						break;
					}

					if (bound.Z(r))
					{
						piv.P(act.L);
						retValue.M((object) piv);
						break;
					}

					// This branch does not break, so an added interval can feed several existing
					// ones.
					if (r.Z(bound))
					{
						act.P(piv.L);
					}
					else if (r.V(bound, Tolerance))
					{
						XG overlap = XG.H(r, bound);
						if (!L.Contains(overlap))
						{
							DRC ddrn = new DRC(this, act, piv, overlap);
							retValue.M((object) ddrn);
						}
					}

					arbp = arbp.R();
					// After the last existing interval is checked, the added interval is kept too.
					// Both break paths skip this.
					if (arbp == null)
					{
						retValue.M((object) piv);
					}
				}
				arb = arb.R();
			}

			// Existing intervals follow the added and overlap ones.
			retValue.BS(existing);

			return retValue;
		}

		/// <summary>
		/// Returns the list cell of the interval with the least average position.
		/// </summary>
		private QEE FindLeast(MBE intervals)
		{
			// Returns null for an empty list. On equal averages the first one wins.
			double best = double.MaxValue;
			QEE retValue = null;

			QEE it = intervals.LE;
			while (it != null)
			{
				DRC curr = (DRC) it.K;
				double m = curr.S();
				if (m < best)
				{
					best = m;
					retValue = it;
				}
				it = it.T();
			}

			return retValue;
		}

		private sealed class LowerBoundComparer : System.Collections.IComparer
		{
			private readonly JRC owner;

			public LowerBoundComparer(JRC owner)
			{
				this.owner = owner;
			}

			public int Compare(object o1, object o2)
			{
				XG v1 = ((NG) o1).EE(owner.bzd).H;
				double l1 = v1.L;
				XG v2 = ((NG) o2).EE(owner.bzd).H;
				double l2 = v2.L;
				// Ascending by lower bound and descending by upper bound, so an enclosing range
				// sorts before the ranges it holds.
				if (l1 < l2)
				{
					return -1;
				}
				
				if (l1 > l2)
				{
					return 1;
				}
				
				double r1 = v1.T;
				double r2 = v2.T;
				if (r1 > r2)
				{
					return -1;
				}
				
				if (r1 < r2)
				{
					return 1;
				}
				
				return 0;
			}
		}

		/// <summary>
		/// A set of nodes whose coordinate intervals overlap in the current layer.
		/// </summary>
		internal class DRC
		{
			private const double UnitBias = 1;
			private const double SpreadFactor = 5;
			
			/// <summary> The node set.</summary>
			internal MBE L;
			
			/// <summary> The nodes as a lookup set.</summary>
			internal QVC T;
			
			/// <summary> The position of all the nodes.</summary>
			internal XG R;
			
			/// <summary> Cached average position.</summary>
			internal double K;

			private readonly JRC owner;

			internal DRC(JRC owner, NG node)
			{
				this.owner = owner;

				L = new MBE();
				T = new IAC();

				L.M((object) node);
				T.M(node);

				R = node.EE(this.owner.bzd).H;
				this.owner.L.M(R);
			}
			
			/// <summary>
			/// Creates the interval with the nodes of both given intervals and the given bounds.
			/// </summary>
			internal DRC(JRC owner, JRC.DRC first, JRC.DRC second, XG bounds)
			{
				this.owner = owner;

				this.L = new MBE((DES) first.L);
				this.T = new IAC((DES) first.T);
				this.P(second.L);
				
				R = bounds;
				this.owner.L.M(R);
			}

			/// <summary>
			/// Adds the specified node to this DRC.
			/// </summary>
			public virtual void S(NG node)
			{
				if (T.M(node))
				{
					L.M((object) node);
				}
			}

			/// <summary>
			/// Adds the specified nodes to this DRC.
			/// </summary>
			public virtual void P(MBE nodes)
			{
				HG nit = nodes.HE();
				while (true)
				{
					if (!nit.I)
					{
						break;
					}

					NG nd = (NG) nit.Z();
					S(nd);
				}
			}
			
			/// <summary>
			/// Adds the specified DRC to this DRC.
			/// </summary>
			public virtual void S(JRC.DRC other)
			{
				P(other.L);
			}

			/// <summary>
			/// Returns the average position.
			/// </summary>
			/// <returns>The calculated average position of this node.</returns>
			public virtual double S()
			{
				return K;
			}
			
			/// <summary>
			/// Computes the average position from the node count, the reference
			/// positions and the positions of the node parts.
			/// </summary>
			internal void P()
			{
				// count all nodes
				double nodeCount = L.Count;

				// Smaller intervals are pushed back. With 10 layer nodes and 2 here: (10/2 − 1) ×
				// 5 = 20. An interval holding the whole layer gets 0.
				double spread = (owner.bzc.Count/nodeCount - 1)*SpreadFactor;

				double sBias;
				// One extra unit when the reference rejects these bounds.
				if (owner.R != null && !owner.R.P(R, owner.T))
				{
					sBias = UnitBias;
				}
				else
				{
					sBias = 0;
				}

				double total = 0;
				HG it = L.HE();
				while (it.I)
				{
					NG node = (NG) it.Z();
					YW par = node.EE(owner.bzd);

					XG pos = par.H;
					
					// Skips zero-width parts, which avoids dividing by zero. They still count in
					// the divisor below.
					if (pos.F == 0)
					{
						continue;
					}
					
					sbyte type = (sbyte) par.O;
					if (type == -1)
					{
						total += R.I(pos.L)/pos.F;
					}
					else if (type == 1)
					{
						total += R.I(pos.T)/pos.F;
					}
				}
				
				// L always holds at least one node from construction, so the divisor is never
				// zero.
				total /= L.Count;
				
				K = spread + sBias + total;
			}
			
			public virtual bool S(MBE nodes)
			{
				L.ZE(nodes);
				// An emptied interval is reported without recomputing its average.
				if (L.Count == 0)
				{
					return true;
				}
				
				T.ZE(nodes);
				P();
				return false;
			}
		}
	}
}
