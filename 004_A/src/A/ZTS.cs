/*
 * Builds IComparer objects that order the edges (ABE) and nodes (KSE) of a layered graph.
 * Per-element arrays of layer, position, accordance code and stop rank are stored by reference in
 * ZTS and in every comparer it creates, so later writes to those arrays change how they compare.
 * One factory fills those arrays by walking a layering and the edge data, then passes them to the
 * array-based factory. That factory picks leaf comparers for accordance and stop by mode. The
 * instance methods P and S then combine the leaf comparers into edge comparers for the outgoing
 * side (keyed on the source end) or the incoming side (keyed on the target end).
 */
using System;
using System.Collections;
namespace A
{
	/// <summary> This is just a holder class for generated comparators.</summary>
	internal sealed class ZTS
	{
		/// <summary>
		/// aes is the accordance code for an edge with no usable RHE (null or W set); aet is the
		/// code written for an RHE with G set.
		/// </summary>
		public const sbyte aes = - 2;
		public const sbyte aet = - 1;
		public const sbyte L = 0;
		public const sbyte T = 1;
		/// <summary>
		/// R, K, F and V are the mode values tested by the accordanceMode and stopMode switches in
		/// the array-based factory.
		/// </summary>
		public const sbyte R = 0;
		public const sbyte K = 1;
		public const sbyte F = 2;
		public const sbyte V = 3;
		public const sbyte I = 0;
		public const sbyte Z = 1;
		public const sbyte Q = 3;
		/// <summary>
		/// The constructor stores the six comparers and the layers array. P and the S(bool)
		/// overloads combine them into edge comparers without copying.
		/// </summary>
		private readonly System.Collections.IComparer mLayerComparer;
		private readonly System.Collections.IComparer mPositionComparer;
		private readonly System.Collections.IComparer mOutAccordanceComparer;
		private readonly System.Collections.IComparer mInAccordanceComparer;
		private readonly System.Collections.IComparer mOutStopComparer;
		private readonly System.Collections.IComparer mInStopComparer;
		private readonly int[] mLayers;

		/// <summary>
		/// The order here is out-accordance, out-stop, in-accordance, in-stop. Both factories must
		/// pass arguments in this order, even though the comparer-based factory takes them in a
		/// different order.
		/// </summary>
		private ZTS(int[] layers, System.Collections.IComparer layerComparer, System.Collections.IComparer positionComparer, System.Collections.IComparer outAccordanceComparer, System.Collections.IComparer outStopComparer, System.Collections.IComparer inAccordanceComparer, System.Collections.IComparer inStopComparer)
		{
			mLayerComparer = layerComparer;
			mLayers = layers;
			mPositionComparer = positionComparer;
			mOutAccordanceComparer = outAccordanceComparer;
			mInAccordanceComparer = inAccordanceComparer;
			mOutStopComparer = outStopComparer;
			mInStopComparer = inStopComparer;
		}

		/// <summary>
		/// Chooses one leaf comparer pair for accordance and one for stop. Each pair has an
		/// out-side and an in-side instance built over the matching array. Layers and positions get
		/// the fixed RTS and BTS comparers.
		/// </summary>
		public static ZTS S(int[] layers, int[] positions, sbyte[] outAccordance, int[] outStops, sbyte[] inAccordance, int[] inStops, sbyte accordanceMode, sbyte stopMode)
		{
			System.Collections.IComparer pSortComperator, rankRightComperator;
			System.Collections.IComparer intervalRightComperator, intervalLeftComperator;
			// F puts aes edges last (CTS), V treats aes as equal to anything (ETS), R treats aes
			// as 0 (NTS), and any other value, K included, puts aes first (STS).
			switch (accordanceMode)
			{
				case F:
					pSortComperator = new CTS(outAccordance);
					rankRightComperator = new CTS(inAccordance);
					break;
				
				case V:
					pSortComperator = new ETS(outAccordance);
					rankRightComperator = new ETS(inAccordance);
					break;
				
				case R:
					pSortComperator = new NTS(outAccordance);
					rankRightComperator = new NTS(inAccordance);
					break;
				
				default: 
					pSortComperator = new STS(outAccordance);
					rankRightComperator = new STS(inAccordance);
					break;
				
			}
			// K puts edges with stop <= 0 after ranked ones (TTS), V compares only when both stops
			// are positive (PTS), and any other value puts unranked edges first (LTS).
			switch (stopMode)
			{
				
				case K: 
					intervalRightComperator = new TTS(outStops);
					intervalLeftComperator = new TTS(inStops);
					break;
				
				case V: 
					intervalRightComperator = new PTS(outStops);
					intervalLeftComperator = new PTS(inStops);
					break;
				
				default:
					intervalRightComperator = new LTS(outStops);
					intervalLeftComperator = new LTS(inStops);
					break;
				
			}
			// The arguments are in the constructor's order: out-accordance, out-stop,
			// in-accordance, in-stop.
			return new ZTS(layers, new RTS(layers), new BTS(positions), pSortComperator, intervalRightComperator, rankRightComperator, intervalLeftComperator);
		}

		/// <summary>
		/// Fills layers and positions for each node and the accordance and stop arrays for each
		/// edge from the layering and data, then hands them to the array-based factory. The layers
		/// and positions arrays must be non-null and large enough for each node U, because they are
		/// written without checks. data.L(edge) must be non-null for every edge, because its J and
		/// O are read directly.
		/// </summary>
		public static ZTS S(FZE graph, WVE layering, GVE data, int[] layers, int[] positions, sbyte[] outAccordance, int[] outStops, sbyte[] inAccordance, int[] inStops, sbyte accordanceMode, sbyte stopMode)
		{
			// This scratch buffer receives each collected edge set before ordering, so graph.ES
			// must be at least the largest set size.
			ABE[] pNodeArray = new ABE[graph.ES];
			// These three sets are reused for every node and side. Each holds the edges with D set
			// for one accordance kind: O, G, or neither.
			IES pUnionsOfStops = new IES(31);
			IES pUnionsOfLeftDownStale = new IES(31);
			IES pUnionsOfRightUpStale = new IES(31);
			
			// The two flags choose the end (DN when true, JN when false) and the coordinate (S
			// when true, P when false). For example, the right-up comparer compares DN(edge).P.
			System.Collections.IComparer pLeftUpStopComparator = new KTS(graph, true, true);
			System.Collections.IComparer pRightUpStopComparator = new KTS(graph, true, false);
			System.Collections.IComparer pLeftDownStopComparator = new KTS(graph, false, true);
			System.Collections.IComparer pRightDownStopComparator = new KTS(graph, false, false);

			// Missing edge arrays are allocated with graph.SS slots, which must exceed every edge
			// U. A stop slot never written keeps its default 0, which the stop comparers treat as
			// unranked.
			if (outAccordance == null)
			{
				outAccordance = new sbyte[graph.SS];
			}
			// The accordance array is passed to JVC.S with aes before any per-edge code is
			// written. Edges not reached by the walk keep whatever that call leaves.
			JVC.S(outAccordance, aes);
			if (outStops == null)
			{
				outStops = new int[graph.SS];
			}
			if (inAccordance == null)
			{
				inAccordance = new sbyte[graph.SS];
			}
			JVC.S(inAccordance, aes);
			if (inStops == null)
			{
				inStops = new int[graph.SS];
			}
			// r is the layer index. y counts nodes within the layer from 0, so positions are dense
			// per layer.
			int r = 0;
			while (r < layering.V())
			{
				XVE l = layering.R(r);
				int y = 0;
				// The layer's nodes form a chain starting at Q.LE and advanced by T(); each
				// element carries its node in K.
				QEE t = l.Q.LE;
				while (t != null)
				{
					KSE n = (KSE) t.K;
					int a = n.U;
					layers[a] = r;
					positions[a] = y;
					pUnionsOfStops.Clear();
					pUnionsOfLeftDownStale.Clear();
					pUnionsOfRightUpStale.Clear();
					// delta is the step between successive stop ranks. With KE = 2 the ranks run
					// 3, 6, 9.
					int delta = n.KE + 1;

					// Outgoing edges are reached from AE and chained through SE. Their accordance
					// comes from the J side of the edge data.
					ABE edge = n.AE;
					while (edge != null)
					{
						int c = edge.U;
						RHE accordance = data.L(edge).J;
						// A null RHE or W set gives aes without joining any set. Otherwise O, then
						// G, then neither decides the code, and only edges with D set are
						// collected for stop ranking.
						if (accordance == null || accordance.W)
						{
							outAccordance[c] = aes;
						}
						else if (accordance.O)
						{
							outAccordance[c] = 1;
							if (accordance.D)
							{
								pUnionsOfStops.M(edge);
							}
						}
						else if (accordance.G)
						{
							outAccordance[c] = aet;
							if (accordance.D)
							{
								pUnionsOfLeftDownStale.M(edge);
							}
						}
						else
						{
							outAccordance[c] = 0;
							if (accordance.D)
							{
								pUnionsOfRightUpStale.M(edge);
							}
						}
						edge = edge.SE;
					}
					// Ranking walks the ordered edges and raises stop by delta each time the
					// coordinate changes, so edges at the same coordinate share a rank. For
					// example, delta 3 and coordinates 5, 5, 8 give stops 3, 3, 6.
					if (pUnionsOfStops.get_Count() > 0)
					{
						pUnionsOfStops.GE(pNodeArray);
						TLE.Z(pNodeArray, 0, pUnionsOfStops.get_Count(), pRightUpStopComparator);
						int stop = 0;
						// Starting at Double.MinValue makes the first edge differ from left, so
						// the first edge gets delta rather than 0 and every collected edge ends up
						// with a positive stop.
						double left = System.Double.MinValue;
						int j = 0;
						while (j < pUnionsOfStops.get_Count())
						{
							ABE pChild = pNodeArray[j];
							double X = graph.DN(pChild).P;
							if (X != left)
							{
								left = X;
								stop += delta;
							}
							outStops[pChild.U] = stop;
							j++;
						}
					}
					// The G-kind set uses the same comparator as the O-kind set but is walked from
					// the last index down, so its ranks rise in the opposite direction.
					if (pUnionsOfLeftDownStale.get_Count() > 0)
					{
						pUnionsOfLeftDownStale.GE(pNodeArray);
						TLE.Z(pNodeArray, 0, pUnionsOfLeftDownStale.get_Count(), pRightUpStopComparator);
						int stop = 0;
						double left = System.Double.MinValue;
						int j = pUnionsOfLeftDownStale.get_Count() - 1;
						while (j >= 0)
						{
							ABE pChild = pNodeArray[j];
							double X = graph.DN(pChild).P;
							if (X != left)
							{
								left = X;
								stop += delta;
							}
							outStops[pChild.U] = stop;
							j--;
						}
					}
					if (pUnionsOfRightUpStale.get_Count() > 0)
					{
						pUnionsOfRightUpStale.GE(pNodeArray);
						// The neither-kind set is ordered and ranked by the S coordinate instead
						// of P, walking from the last index.
						TLE.Z(pNodeArray, 0, pUnionsOfRightUpStale.get_Count(), pLeftUpStopComparator);
						int stop = 0;
						double left = System.Double.MinValue;
						int j = pUnionsOfRightUpStale.get_Count() - 1;
						while (j >= 0)
						{
							ABE pChild = pNodeArray[j];
							double X = graph.DN(pChild).S;
							if (X != left)
							{
								left = X;
								stop += delta;
							}
							outStops[pChild.U] = stop;
							j--;
						}
					}

					// The sets must be emptied again so that outgoing edges are not ranked
					// together with incoming ones.
					pUnionsOfStops.Clear();
					pUnionsOfLeftDownStale.Clear();
					pUnionsOfRightUpStale.Clear();
					// Incoming edges are reached from IE and chained through CE. Their accordance
					// comes from the O side of the edge data, and their coordinates from JN.
					edge = n.IE;
					while (edge != null)
					{
						int c = edge.U;
						RHE accordance = data.L(edge).O;
						if (accordance == null || accordance.W)
						{
							inAccordance[c] = aes;
						}
						else if (accordance.O)
						{
							inAccordance[c] = 1;
							if (accordance.D)
							{
								pUnionsOfStops.M(edge);
							}
						}
						else if (accordance.G)
						{
							inAccordance[c] = aet;
							if (accordance.D)
							{
								pUnionsOfLeftDownStale.M(edge);
							}
						}
						else
						{
							inAccordance[c] = 0;
							if (accordance.D)
							{
								pUnionsOfRightUpStale.M(edge);
							}
						}
						edge = edge.CE;
					}
					if (pUnionsOfStops.get_Count() > 0)
					{
						pUnionsOfStops.GE(pNodeArray);
						TLE.Z(pNodeArray, 0, pUnionsOfStops.get_Count(), pRightDownStopComparator);
						int stop = 0;
						double left = System.Double.MinValue;
						// For incoming edges the walk directions swap relative to the outgoing
						// side: the O-kind set goes from the last index down and the G-kind set
						// goes from index 0 up.
						int j = pUnionsOfStops.get_Count() - 1;
						while (j >= 0)
						{
							ABE pChild = pNodeArray[j];
							double X = graph.JN(pChild).P;
							if (X != left)
							{
								left = X;
								stop += delta;
							}
							inStops[pChild.U] = stop;
							j--;
						}
					}
					if (pUnionsOfLeftDownStale.get_Count() > 0)
					{
						pUnionsOfLeftDownStale.GE(pNodeArray);
						TLE.Z(pNodeArray, 0, pUnionsOfLeftDownStale.get_Count(), pRightDownStopComparator);
						int stop = 0;
						double left = System.Double.MinValue;
						int j = 0;
						while (j < pUnionsOfLeftDownStale.get_Count())
						{
							ABE pChild = pNodeArray[j];
							double X = graph.JN(pChild).P;
							if (X != left)
							{
								left = X;
								stop += delta;
							}
							inStops[pChild.U] = stop;
							j++;
						}
					}
					// The neither-kind incoming set uses the JN S-coordinate comparator and is
					// walked from the last index, as on the outgoing side.
					if (pUnionsOfRightUpStale.get_Count() > 0)
					{
						pUnionsOfRightUpStale.GE(pNodeArray);
						TLE.Z(pNodeArray, 0, pUnionsOfRightUpStale.get_Count(), pLeftDownStopComparator);
						int stop = 0;
						double left = System.Double.MinValue;
						int j = pUnionsOfRightUpStale.get_Count() - 1;
						while (j >= 0)
						{
							ABE pChild = pNodeArray[j];
							double X = graph.JN(pChild).S;
							if (X != left)
							{
								left = X;
								stop += delta;
							}
							inStops[pChild.U] = stop;
							j--;
						}
					}
					t = t.T();
					y++;
				}
				r++;
			}
			// The local references may now point to newly allocated arrays. Those are what the
			// returned comparers read.
			return ZTS.S(layers, positions, outAccordance, outStops, inAccordance, inStops, accordanceMode, stopMode);
		}

		/// <summary>
		/// The arguments are reordered into the constructor's order: out-accordance, out-stop,
		/// in-accordance, in-stop.
		/// </summary>
		public static ZTS S(int[] layers, System.Collections.IComparer layerComparer, System.Collections.IComparer positionComparer, System.Collections.IComparer outAccordanceComparer, System.Collections.IComparer inAccordanceComparer, System.Collections.IComparer outStopComparer, System.Collections.IComparer inStopComparer)
		{
			return new ZTS(layers, layerComparer, positionComparer, outAccordanceComparer, outStopComparer, inAccordanceComparer, inStopComparer);
		}

		/// <summary>
		/// Returns an edge comparer over the shared arrays. ULS keys on the source node (O) for
		/// outgoing edges; GLS keys on the target node (G) for incoming edges.
		/// </summary>
		public System.Collections.IComparer P(bool outgoing)
		{
			if (outgoing)
			{
				return new ULS(mLayers, mPositionComparer, mOutAccordanceComparer, mOutStopComparer);
			}
			else
			{
				return new GLS(mLayers, mPositionComparer, mInAccordanceComparer, mInStopComparer);
			}
		}

		/// <summary>
		/// Like S(bool), but YLS and WLS first run the gated accordance check and the stop check on
		/// the edges themselves, using data for the gate. The in-side comparers are passed as the
		/// "opposite" pair for outgoing edges, and the reverse for incoming edges.
		/// </summary>
		public System.Collections.IComparer S(bool outgoing, GVE data)
		{
			System.Collections.IComparer pSortComperator;
			if (outgoing)
			{
				pSortComperator = new YLS(mLayers, mLayerComparer, mPositionComparer, mOutAccordanceComparer, mOutStopComparer, mInAccordanceComparer, mInStopComparer, data);
			}
			else
			{
				pSortComperator = new WLS(mLayers, mLayerComparer, mPositionComparer, mInAccordanceComparer, mInStopComparer, mOutAccordanceComparer, mOutStopComparer, data);
			}
			return pSortComperator;
		}

		/// <summary>
		/// The far end node decides first. The opposite side's accordance and stop comparers break
		/// ties, and the edge U breaks the final tie.
		/// </summary>
		public System.Collections.IComparer S(bool outgoing)
		{
			if (outgoing)
			{
				return new OLS(mLayers, mLayerComparer, mPositionComparer, mOutAccordanceComparer, mOutStopComparer, mInAccordanceComparer, mInStopComparer);
			}
			else
			{
				return new XLS(mLayers, mLayerComparer, mPositionComparer, mInAccordanceComparer, mInStopComparer, mOutAccordanceComparer, mOutStopComparer);
			}
		}

		/// <summary>
		/// Returns 0 without consulting comparer when either edge touches a node with a negative
		/// layer and has no fixed accordance. Otherwise it returns the comparer's result, so
		/// callers fall through to their next key on 0.
		/// </summary>
		internal static int S(ABE first, ABE second, System.Collections.IComparer comparer, int[] layers, GVE data)
		{
			if (HasNegativeLayer(first, layers) && !HasFixedAccordance(first, data))
			{
				return 0;
			}
			if (HasNegativeLayer(second, layers) && !HasFixedAccordance(second, data))
			{
				return 0;
			}
			return comparer.Compare(first, second);
		}

		/// <summary>
		/// A negative layer entry marks a node specially. RTS maps such an entry −(k+1) back to k,
		/// so −1 becomes 0.
		/// </summary>
		private static bool HasNegativeLayer(ABE edge, int[] layers)
		{
			return (layers[edge.O.U] < 0) || (layers[edge.G.U] < 0);
		}

		/// <summary>
		/// Returns true when either side's RHE exists with W clear. A null data, a null edge
		/// record, or both RHEs missing or with W set gives false.
		/// </summary>
		private static bool HasFixedAccordance(ABE edge, GVE data)
		{
			if (data == null)
			{
				return false;
			}

			if (data.L(edge) == null)
				return false;

			UVE eAccordanceS = data.L(edge);

			RHE lEAccordance = eAccordanceS.J;
			RHE rEAccordance = eAccordanceS.O;

			if (lEAccordance != null && !lEAccordance.W)
				return true;
			if (rEAccordance == null)
				return false;
			return !rEAccordance.W;
		}

		/// <summary>
		/// Orders edges by their source node (O). Ties at the same source go to accordance and then
		/// stop. Negative-layer sources are placed using a neighbouring edge reached through SE, or
		/// NE when SE is null.
		/// </summary>
		internal sealed class ULS : System.Collections.IComparer, TLE.GPE
		{
			internal readonly int[] mLayers;
			internal readonly System.Collections.IComparer mPositionComparer;
			internal readonly System.Collections.IComparer mAccordanceComparer;
			internal readonly System.Collections.IComparer mStopComparer;

			internal ULS(int[] layers, System.Collections.IComparer positionComparer, System.Collections.IComparer accordanceComparer, System.Collections.IComparer stopComparer)
			{
				mLayers = layers;
				mPositionComparer = positionComparer;
				mAccordanceComparer = accordanceComparer;
				mStopComparer = stopComparer;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				KSE treePixelA = a.O;
				KSE treePixelB = b.O;

				// At a shared source the position comparer cannot separate the edges, so
				// accordance decides, then stop. The result can be 0.
				if (treePixelA == treePixelB)
				{
					int compareSame = mAccordanceComparer.Compare(a, b);
					if (compareSame != 0)
					{
						return compareSame;
					}
					return mStopComparer.Compare(a, b);
				}
				if (mLayers[treePixelA.U] >= 0)
				{
					if (mLayers[treePixelB.U] >= 0)
					{
						return mPositionComparer.Compare(treePixelA, treePixelB);
					}
					// When only b's source has a negative layer, the result compares b's own
					// target with the target of b's neighbouring edge, and a does not take part.
					ABE nextB = b.SE == null ? b.NE : b.SE;
					return mPositionComparer.Compare(b.G, nextB.G);
				}
				ABE analogA = a.SE == null ? a.NE : a.SE;
				KSE treeRightA = analogA.G;
				if (mLayers[treePixelB.U] >= 0)
				{
					return mPositionComparer.Compare(treeRightA, a.G);
				}
				ABE analogB = b.SE == null ? b.NE : b.SE;
				KSE treeRightB = analogB.G;
				// comparison and comparisonB record on which side of its neighbour's target each
				// edge's target lies. Edges on opposite sides are separated at once: the one at or
				// after its neighbour comes first.
				int comparison = mPositionComparer.Compare(a.G, treeRightA);
				int comparisonB = mPositionComparer.Compare(b.G, treeRightB);
				if (comparison >= 0)
				{
					if (comparisonB < 0)
					{
						return - 1;
					}
				}
				else if (comparisonB > 0)
				{
					return 1;
				}
				// Neighbour targets, accordance and stop are each compared with b before a, which
				// reverses their usual direction.
				int compare = mPositionComparer.Compare(treeRightB, treeRightA);
				if (compare != 0)
				{
					return compare;
				}
				compare = mAccordanceComparer.Compare(analogB, analogA);
				if (compare != 0)
				{
					return compare;
				}
				compare = mStopComparer.Compare(analogB, analogA);
				if (compare != 0)
				{
					return compare;
				}
				// The final tie-break is scaled by comparison, so when a's target and its
				// neighbour's target compare equal the result is 0.
				return TLE.I(treePixelA.U, treePixelB.U) * comparison;
			}
		}
		
		/// <summary>
		/// Orders outgoing edges by the gated accordance and then stop on the edges themselves.
		/// After that the target node (G) decides, with negative-layer targets placed through the
		/// CE/PE neighbour's source.
		/// </summary>
		internal sealed class YLS : System.Collections.IComparer, TLE.GPE
		{
			private readonly System.Collections.IComparer mLayerComparer;
			private readonly System.Collections.IComparer mPositionComparer;
			private readonly System.Collections.IComparer mAccordanceComparer;
			private readonly System.Collections.IComparer mStopComparer;
			private readonly System.Collections.IComparer mOppositeAccordanceComparer;
			private System.Collections.IComparer mOppositeStopComparer;
			private readonly int[] mLayers;
			private readonly GVE mData;

			internal YLS(int[] layers, System.Collections.IComparer layerComparer, System.Collections.IComparer positionComparer, System.Collections.IComparer accordanceComparer, System.Collections.IComparer stopComparer, System.Collections.IComparer oppositeAccordanceComparer, System.Collections.IComparer oppositeStopComparer, GVE data)
			{
				mLayers = layers;
				mData = data;
				mLayerComparer = layerComparer;
				mPositionComparer = positionComparer;
				mAccordanceComparer = accordanceComparer;
				mStopComparer = stopComparer;
				mOppositeStopComparer = oppositeStopComparer;
				mOppositeAccordanceComparer = oppositeAccordanceComparer;
			}

			/// <summary>
			/// This pair reads and replaces mOppositeStopComparer, the only non-readonly field, so
			/// the last comparer before the U tie-break can be swapped after construction.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public System.Collections.IComparer S()
			{
				return mOppositeStopComparer;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void S(System.Collections.IComparer comparer)
			{
				mOppositeStopComparer = comparer;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				KSE treePixelA = a.O;
				KSE treePixelB = b.O;
				// When the gate in ZTS.S returns 0 the order falls through to stop, so an unfixed
				// edge touching a negative layer is still ranked by stop.
				int compare = ZTS.S(a, b, mAccordanceComparer, mLayers, mData);
				if (compare != 0)
				{
					return compare;
				}
				int compareStop = mStopComparer.Compare(a, b);
				if (compareStop != 0)
				{
					return compareStop;
				}
				KSE treeRoot = a.G;
				KSE treeRootB = b.G;
				// Both targets have non-negative layers: position, then opposite accordance, then
				// opposite stop, then edge U. The result is 0 only when a and b have the same U.
				if (mLayers[treeRoot.U] >= 0)
				{
					if (mLayers[treeRootB.U] >= 0)
					{
						int comparison = mPositionComparer.Compare(treeRoot, treeRootB);
						if (comparison != 0)
						{
							return comparison;
						}
						int compareOuter = mOppositeAccordanceComparer.Compare(a, b);
						if (compareOuter != 0)
						{
							return compareOuter;
						}
						int compareUnit = mOppositeStopComparer.Compare(a, b);
						if (compareUnit != 0)
						{
							return compareUnit;
						}
						return TLE.I(a.U, b.U);
					}
					// b's target has a negative layer: compares b's source with the source of b's
					// CE neighbour, or PE when CE is null.
					ABE nextB = b.CE == null ? b.PE : b.CE;
					return mPositionComparer.Compare(treePixelB, nextB.O);
				}
				ABE analogA = a.CE == null ? a.PE : a.CE;
				KSE treeLeft = analogA.O;
				if (mLayers[treeRootB.U] >= 0)
				{
					return mPositionComparer.Compare(treeLeft, treePixelA);
				}
				ABE analogB = b.CE == null ? b.PE : b.CE;
				KSE treeLeftB = analogB.O;
				// The same side-of-neighbour split as in ULS, measured on source nodes against the
				// CE/PE neighbour's source.
				int comparison2 = mPositionComparer.Compare(treePixelA, treeLeft);
				int comparison3 = mPositionComparer.Compare(treePixelB, treeLeftB);
				if (comparison2 >= 0)
				{
					if (comparison3 < 0)
					{
						return - 1;
					}
				}
				else if (comparison3 > 0)
				{
					return 1;
				}
				int comparison4 = mPositionComparer.Compare(treeLeftB, treeLeft);
				if (comparison4 != 0)
				{
					return comparison4;
				}
				int compareAccordance = mAccordanceComparer.Compare(analogB, analogA);
				if (compareAccordance != 0)
				{
					return compareAccordance;
				}
				int compareAnalog = mStopComparer.Compare(analogB, analogA);
				if (compareAnalog != 0)
				{
					return compareAnalog;
				}
				// The product is 0 when a's source equals its neighbour's source in position,
				// leaving such pairs unordered.
				return TLE.I(treeRoot.U, treeRootB.U) * comparison2;
			}
		}
		
		/// <summary>
		/// Same target-keyed order as YLS, but without the leading accordance and stop checks on
		/// the edges themselves.
		/// </summary>
		internal sealed class OLS : System.Collections.IComparer, TLE.GPE
		{
			private readonly System.Collections.IComparer mLayerComparer;
			private readonly System.Collections.IComparer mPositionComparer;
			private readonly System.Collections.IComparer mAccordanceComparer;
			private readonly System.Collections.IComparer mStopComparer;
			private readonly System.Collections.IComparer mOppositeAccordanceComparer;
			private System.Collections.IComparer mOppositeStopComparer;
			private readonly int[] mLayers;

			internal OLS(int[] layers, System.Collections.IComparer layerComparer, System.Collections.IComparer positionComparer, System.Collections.IComparer accordanceComparer, System.Collections.IComparer stopComparer, System.Collections.IComparer oppositeAccordanceComparer, System.Collections.IComparer oppositeStopComparer)
			{
				mLayers = layers;
				mLayerComparer = layerComparer;
				mPositionComparer = positionComparer;
				mAccordanceComparer = accordanceComparer;
				mStopComparer = stopComparer;
				mOppositeStopComparer = oppositeStopComparer;
				mOppositeAccordanceComparer = oppositeAccordanceComparer;
			}

			/// <summary>
			/// This pair reads and replaces mOppositeStopComparer, the last comparer used before
			/// the edge U tie-break.
			/// </summary>
			internal System.Collections.IComparer S()
			{
				return mOppositeStopComparer;
			}

			internal void S(System.Collections.IComparer comparer)
			{
				mOppositeStopComparer = comparer;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				KSE treePixelA = a.O;
				KSE treePixelB = b.O;
				KSE treeLeftA = a.G;
				KSE treeLeftB = b.G;

				// Both targets have non-negative layers: position, then opposite accordance, then
				// opposite stop, then edge U.
				if (mLayers[treeLeftA.U] >= 0)
				{
					if (mLayers[treeLeftB.U] >= 0)
					{
						int comparison = mPositionComparer.Compare(treeLeftA, treeLeftB);
						if (comparison != 0)
						{
							return comparison;
						}
						int compareOuter = mOppositeAccordanceComparer.Compare(a, b);
						if (compareOuter != 0)
						{
							return compareOuter;
						}
						int compareUnit = mOppositeStopComparer.Compare(a, b);
						if (compareUnit != 0)
						{
							return compareUnit;
						}
						return TLE.I(a.U, b.U);
					}
					ABE nextB = b.CE == null ? b.PE : b.CE;
					return mPositionComparer.Compare(treePixelB, nextB.O);
				}
				ABE analogA = a.CE == null ? a.PE : a.CE;
				KSE treeLeft = analogA.O;
				if (mLayers[treeLeftB.U] >= 0)
				{
					return mPositionComparer.Compare(treeLeft, treePixelA);
				}
				ABE analogB = b.CE == null ? b.PE : b.CE;
				KSE treeLeftOfB = analogB.O;
				int comparison2 = mPositionComparer.Compare(treePixelA, treeLeft);
				int comparison3 = mPositionComparer.Compare(treePixelB, treeLeftOfB);
				// These branches give the same outcomes as YLS's check written the other way
				// round: a before its neighbour and b after gives 1, the reverse gives −1.
				if (comparison2 < 0)
				{
					if (comparison3 > 0)
					{
						return 1;
					}
				}
				else if (comparison3 < 0)
				{
					return - 1;
				}
				int comparison4 = mPositionComparer.Compare(treeLeftOfB, treeLeft);
				if (comparison4 != 0)
				{
					return comparison4;
				}
				int compare = mAccordanceComparer.Compare(analogB, analogA);
				if (compare != 0)
				{
					return compare;
				}
				int compareStop = mStopComparer.Compare(analogB, analogA);
				if (compareStop != 0)
				{
					return compareStop;
				}
				return TLE.I(treeLeftA.U, treeLeftB.U) * comparison2;
			}
		}
		
		/// <summary>
		/// Mirror of ULS for incoming edges. It keys on the target node (G), and negative-layer
		/// targets are placed using the CE neighbour, or PE when CE is null, and its source.
		/// </summary>
		internal sealed class GLS : System.Collections.IComparer, TLE.GPE
		{
			internal readonly System.Collections.IComparer mPositionComparer;
			internal readonly System.Collections.IComparer mAccordanceComparer;
			internal readonly System.Collections.IComparer mStopComparer;
			internal readonly int[] mLayers;

			internal GLS(int[] layers, System.Collections.IComparer positionComparer, System.Collections.IComparer accordanceComparer, System.Collections.IComparer stopComparer)
			{
				mLayers = layers;
				mPositionComparer = positionComparer;
				mAccordanceComparer = accordanceComparer;
				mStopComparer = stopComparer;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				KSE treePixelA = a.G;
				KSE treePixelB = b.G;

				// At a shared target, accordance and then stop decide; the result can be 0.
				if (treePixelA == treePixelB)
				{
					int compareSame = mAccordanceComparer.Compare(a, b);
					if (compareSame != 0)
					{
						return compareSame;
					}
					return mStopComparer.Compare(a, b);
				}
				if (mLayers[treePixelA.U] >= 0)
				{
					if (mLayers[treePixelB.U] >= 0)
					{
						return mPositionComparer.Compare(treePixelA, treePixelB);
					}
					ABE nextB = b.CE == null ? b.PE : b.CE;
					return mPositionComparer.Compare(b.O, nextB.O);
				}
				// a's target has a negative layer: its neighbour's source is used as the reference
				// point for a's own source.
				ABE analogA = a.CE == null ? a.PE : a.CE;
				KSE treeLeftA = analogA.O;
				if (mLayers[treePixelB.U] >= 0)
				{
					return mPositionComparer.Compare(treeLeftA, a.O);
				}
				ABE analogB = b.CE == null ? b.PE : b.CE;
				KSE treeLeftB = analogB.O;
				int comparison = mPositionComparer.Compare(a.O, treeLeftA);
				int comparisonB = mPositionComparer.Compare(b.O, treeLeftB);
				if (comparison >= 0)
				{
					if (comparisonB < 0)
					{
						return - 1;
					}
				}
				else if (comparisonB > 0)
				{
					return 1;
				}
				int compare = mPositionComparer.Compare(treeLeftB, treeLeftA);
				if (compare != 0)
				{
					return compare;
				}
				compare = mAccordanceComparer.Compare(analogB, analogA);
				if (compare != 0)
				{
					return compare;
				}
				compare = mStopComparer.Compare(analogB, analogA);
				if (compare != 0)
				{
					return compare;
				}
				return TLE.I(treePixelA.U, treePixelB.U) * comparison;
			}
		}

		/// <summary>
		/// Mirror of YLS for incoming edges. It gates accordance and stop on the edges, then keys
		/// on the source node (O), with negative-layer sources placed through the SE/NE neighbour's
		/// target.
		/// </summary>
		internal sealed class WLS : System.Collections.IComparer, TLE.GPE
		{
			private readonly System.Collections.IComparer mLayerComparer;
			private readonly System.Collections.IComparer mPositionComparer;
			private readonly System.Collections.IComparer mAccordanceComparer;
			private readonly System.Collections.IComparer mStopComparer;
			private readonly System.Collections.IComparer mOppositeAccordanceComparer;
			private System.Collections.IComparer mOppositeStopComparer;
			private readonly int[] mLayers;
			private readonly GVE mData;

			internal WLS(int[] layers, System.Collections.IComparer layerComparer, System.Collections.IComparer positionComparer, System.Collections.IComparer accordanceComparer, System.Collections.IComparer stopComparer, System.Collections.IComparer oppositeAccordanceComparer, System.Collections.IComparer oppositeStopComparer, GVE data)
			{
				mLayers = layers;
				mData = data;
				mLayerComparer = layerComparer;
				mPositionComparer = positionComparer;
				mAccordanceComparer = accordanceComparer;
				mStopComparer = stopComparer;
				mOppositeStopComparer = oppositeStopComparer;
				mOppositeAccordanceComparer = oppositeAccordanceComparer;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public System.Collections.IComparer S()
			{
				return mOppositeStopComparer;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void S(System.Collections.IComparer comparer)
			{
				mOppositeStopComparer = comparer;
			}

			/// <summary>
			/// The step order matches YLS, with O and G swapped and SE/NE used instead of CE/PE.
			/// </summary>
			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				KSE treePixelA = a.G;
				KSE treePixelB = b.G;
				// A 0 here, from the gate or from equal accordance, passes the decision to stop.
				int compare = ZTS.S(a, b, mAccordanceComparer, mLayers, mData);
				if (compare != 0)
				{
					return compare;
				}
				int compareStop = mStopComparer.Compare(a, b);
				if (compareStop != 0)
				{
					return compareStop;
				}
				KSE treeRoot = a.O;
				KSE treeRootB = b.O;
				if (mLayers[treeRoot.U] >= 0)
				{
					if (mLayers[treeRootB.U] >= 0)
					{
						int comparison = mPositionComparer.Compare(treeRoot, treeRootB);
						if (comparison != 0)
						{
							return comparison;
						}
						int compareOuter = mOppositeAccordanceComparer.Compare(a, b);
						if (compareOuter != 0)
						{
							return compareOuter;
						}
						int compareUnit = mOppositeStopComparer.Compare(a, b);
						if (compareUnit != 0)
						{
							return compareUnit;
						}
						return TLE.I(a.U, b.U);
					}
					ABE nextB = b.SE == null ? b.NE : b.SE;
					return mPositionComparer.Compare(treePixelB, nextB.G);
				}
				ABE analogA = a.SE == null ? a.NE : a.SE;
				KSE treeRight = analogA.G;
				if (mLayers[treeRootB.U] >= 0)
				{
					return mPositionComparer.Compare(treeRight, treePixelA);
				}
				ABE analogB = b.SE == null ? b.NE : b.SE;
				KSE treeRightB = analogB.G;
				int comparison2 = mPositionComparer.Compare(treePixelA, treeRight);
				int comparison3 = mPositionComparer.Compare(treePixelB, treeRightB);
				if (comparison2 >= 0)
				{
					if (comparison3 < 0)
					{
						return - 1;
					}
				}
				else if (comparison3 > 0)
				{
					return 1;
				}
				int comparison4 = mPositionComparer.Compare(treeRightB, treeRight);
				if (comparison4 != 0)
				{
					return comparison4;
				}
				int compareAccordance = mAccordanceComparer.Compare(analogB, analogA);
				if (compareAccordance != 0)
				{
					return compareAccordance;
				}
				int compareAnalog = mStopComparer.Compare(analogB, analogA);
				if (compareAnalog != 0)
				{
					return compareAnalog;
				}
				return TLE.I(treeRoot.U, treeRootB.U) * comparison2;
			}
		}

		/// <summary>
		/// Mirror of OLS for incoming edges. It keys on the source node (O), with the SE/NE
		/// neighbour's target as the reference for negative-layer sources.
		/// </summary>
		internal sealed class XLS : System.Collections.IComparer, TLE.GPE
		{
			private readonly System.Collections.IComparer mLayerComparer;
			private readonly System.Collections.IComparer mPositionComparer;
			private readonly System.Collections.IComparer mAccordanceComparer;
			private readonly System.Collections.IComparer mStopComparer;
			private readonly System.Collections.IComparer mOppositeAccordanceComparer;
			private System.Collections.IComparer mOppositeStopComparer;
			private readonly int[] mLayers;

			internal XLS(int[] layers, System.Collections.IComparer layerComparer, System.Collections.IComparer positionComparer, System.Collections.IComparer accordanceComparer, System.Collections.IComparer stopComparer, System.Collections.IComparer oppositeAccordanceComparer, System.Collections.IComparer oppositeStopComparer)
			{
				mLayers = layers;
				mLayerComparer = layerComparer;
				mPositionComparer = positionComparer;
				mAccordanceComparer = accordanceComparer;
				mStopComparer = stopComparer;
				mOppositeStopComparer = oppositeStopComparer;
				mOppositeAccordanceComparer = oppositeAccordanceComparer;
			}

			internal System.Collections.IComparer S()
			{
				return mOppositeStopComparer;
			}

			internal void S(System.Collections.IComparer comparer)
			{
				mOppositeStopComparer = comparer;
			}

			/// <summary>
			/// treePixel holds the target (G), and treeRight holds the source (O) that decides
			/// first.
			/// </summary>
			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				KSE treePixelA = a.G;
				KSE treePixelB = b.G;
				
				KSE treeRightA = a.O;
				KSE treeRightB = b.O;

				if (mLayers[treeRightA.U] >= 0)
				{
					if (mLayers[treeRightB.U] >= 0)
					{
						int comparison = mPositionComparer.Compare(treeRightA, treeRightB);
						if (comparison != 0)
						{
							return comparison;
						}
						int compareOuter = mOppositeAccordanceComparer.Compare(a, b);
						if (compareOuter != 0)
						{
							return compareOuter;
						}
						int compareUnit = mOppositeStopComparer.Compare(a, b);
						if (compareUnit != 0)
						{
							return compareUnit;
						}
						return TLE.I(a.U, b.U);
					}
					ABE nextB = b.SE == null ? b.NE : b.SE;
					return mPositionComparer.Compare(treePixelB, nextB.G);
				}
				ABE analogA = a.SE == null ? a.NE : a.SE;
				KSE treeLeft = analogA.G;
				if (mLayers[treeRightB.U] >= 0)
				{
					return mPositionComparer.Compare(treeLeft, treePixelA);
				}
				ABE analogB = b.SE == null ? b.NE : b.SE;
				KSE treeLeftB = analogB.G;
				int comparison2 = mPositionComparer.Compare(treePixelA, treeLeft);
				int comparison3 = mPositionComparer.Compare(treePixelB, treeLeftB);
				// These branches give the same outcomes as OLS: a before its neighbour and b after
				// gives 1, the reverse gives −1.
				if (comparison2 < 0)
				{
					if (comparison3 > 0)
					{
						return 1;
					}
				}
				else if (comparison3 < 0)
				{
					return - 1;
				}
				int comparison4 = mPositionComparer.Compare(treeLeftB, treeLeft);
				if (comparison4 != 0)
				{
					return comparison4;
				}
				int compare = mAccordanceComparer.Compare(analogB, analogA);
				if (compare != 0)
				{
					return compare;
				}
				int compareStop = mStopComparer.Compare(analogB, analogA);
				if (compareStop != 0)
				{
					return compareStop;
				}
				return TLE.I(treeRightA.U, treeRightB.U) * comparison2;
			}
		}

		/// <summary>
		/// Compares nodes by their index within their layer, read from the positions array at node
		/// U.
		/// </summary>
		internal sealed class BTS : System.Collections.IComparer
		{
			internal readonly int[] mPositions;

			internal BTS(int[] positions)
			{
				mPositions = positions;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				return TLE.I(mPositions[((KSE) o1).U], mPositions[((KSE) o2).U]);
			}
		}

		/// <summary>
		/// Any edge coded aes compares equal to every other edge. Otherwise the codes compare, for
		/// example aet (−1) before 1.
		/// </summary>
		internal sealed class ETS : System.Collections.IComparer, TLE.GPE
		{
			internal readonly sbyte[] mAccordance;

			internal ETS(sbyte[] accordance)
			{
				mAccordance = accordance;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				sbyte index = mAccordance[((ABE) o1).U];
				sbyte indexB = mAccordance[((ABE) o2).U];
				
				if (index == aes || indexB == aes)
				{
					return 0;
				}
				return TLE.I(index, indexB);
			}
		}
		
		/// <summary>
		/// aes edges sort before all coded edges. Two aes edges tie.
		/// </summary>
		internal sealed class STS : System.Collections.IComparer
		{
			internal readonly sbyte[] mAccordance;

			internal STS(sbyte[] accordance)
			{
				mAccordance = accordance;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				sbyte index = mAccordance[((ABE) o1).U];
				sbyte indexB = mAccordance[((ABE) o2).U];
				
				if (index == aes)
				{
					if (indexB != aes)
					{
						return - 1;
					}
					return 0;
				}
				else if (indexB == aes)
				{
					return 1;
				}
				return TLE.I(index, indexB);
			}
		}

		/// <summary>
		/// aes edges sort after all coded edges, the opposite of STS.
		/// </summary>
		internal sealed class CTS : System.Collections.IComparer
		{
			internal readonly sbyte[] mAccordance;

			internal CTS(sbyte[] accordance)
			{
				mAccordance = accordance;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				sbyte index = mAccordance[((ABE) o1).U];
				sbyte indexB = mAccordance[((ABE) o2).U];
				
				if (index == aes)
				{
					if (indexB != aes)
					{
						return 1;
					}
					return 0;
				}
				else if (indexB == aes)
				{
					return - 1;
				}
				return TLE.I(index, indexB);
			}
		}

		/// <summary>
		/// An aes code is compared as if it were 0. For example, aes against 1 compares 0 with 1,
		/// and aes against aet compares 0 with −1.
		/// </summary>
		internal sealed class NTS : System.Collections.IComparer
		{
			internal readonly sbyte[] mAccordance;

			internal NTS(sbyte[] accordance)
			{
				mAccordance = accordance;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				sbyte index = mAccordance[((ABE) o1).U];
				sbyte indexB = mAccordance[((ABE) o2).U];
				
				// Two aes edges tie at 0.
				if (index == aes)
				{
					if (indexB != aes)
					{
						return TLE.I(0, indexB);
					}
					return 0;
				}
				else if (indexB == aes)
				{
					return TLE.I(index, 0);
				}
				return TLE.I(index, indexB);
			}
		}

		/// <summary>
		/// Stops are compared only when both are positive. Any unranked edge (stop &lt;= 0) ties
		/// with everything.
		/// </summary>
		internal sealed class PTS : System.Collections.IComparer
		{
			internal readonly int[] mStops;

			internal PTS(int[] stops)
			{
				mStops = stops;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				int index = mStops[((ABE) o1).U];
				int indexB = mStops[((ABE) o2).U];
				
				if (index > 0)
				{
					if (indexB > 0)
					{
						return TLE.I(index, indexB);
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// Unranked edges (stop &lt;= 0) sort before ranked ones and tie with each other. Ranked
		/// edges compare by stop.
		/// </summary>
		internal sealed class LTS : System.Collections.IComparer
		{
			internal readonly int[] mStops;

			internal LTS(int[] stops)
			{
				mStops = stops;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				int index = mStops[((ABE) o1).U];
				int indexB = mStops[((ABE) o2).U];
				
				if (index <= 0)
				{
					if (indexB > 0)
					{
						return - 1;
					}
					return 0;
				}
				else if (indexB <= 0)
				{
					return 1;
				}
				return TLE.I(index, indexB);
			}
		}

		/// <summary>
		/// Unranked edges sort after ranked ones, the opposite of LTS. Ranked edges compare by
		/// stop.
		/// </summary>
		internal sealed class TTS : System.Collections.IComparer
		{
			internal readonly int[] mStops;

			internal TTS(int[] stops)
			{
				mStops = stops;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				int index = mStops[((ABE) o1).U];
				int indexB = mStops[((ABE) o2).U];
				
				if (index <= 0)
				{
					if (indexB > 0)
					{
						return 1;
					}
					return 0;
				}
				else if (indexB <= 0)
				{
					return - 1;
				}
				return TLE.I(index, indexB);
			}
		}

		/// <summary>
		/// Compares nodes by layer, mapping a negative entry −(k+1) to k first. So layers −1 and 0
		/// compare equal, and −3 equals 2.
		/// </summary>
		internal sealed class RTS : System.Collections.IComparer
		{
			internal readonly int[] mLayers;

			internal RTS(int[] layers)
			{
				mLayers = layers;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				int index = mLayers[((KSE) o1).U];
				int indexB = mLayers[((KSE) o2).U];
				
				if (index < 0)
				{
					index = - (index + 1);
				}
				if (indexB < 0)
				{
					indexB = - (indexB + 1);
				}
				return TLE.I(index, indexB);
			}
		}

		/// <summary>
		/// Compares edges by one coordinate at one end. mSourceEnd chooses DN (true) or JN (false),
		/// and mFirstCoordinate chooses S (true) or P (false).
		/// </summary>
		internal sealed class KTS : System.Collections.IComparer
		{
			internal bool mSourceEnd;
			internal bool mFirstCoordinate;
			internal FZE mGraph;

			internal KTS(FZE graph, bool sourceEnd, bool firstCoordinate)
			{
				mSourceEnd = sourceEnd;
				mGraph = graph;
				mFirstCoordinate = firstCoordinate;
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				// o1 and o2 are swapped on purpose, so the result is the reverse of TLE.I on the
				// coordinate.
				ABE a = (ABE) o2;
				ABE b = (ABE) o1;
				if (mSourceEnd)
				{
					if (mFirstCoordinate)
					{
						return TLE.I(mGraph.DN(a).S, mGraph.DN(b).S);
					}
					return TLE.I(mGraph.DN(a).P, mGraph.DN(b).P);
				}
				if (mFirstCoordinate)
				{
					return TLE.I(mGraph.JN(a).S, mGraph.JN(b).S);
				}
				return TLE.I(mGraph.JN(a).P, mGraph.JN(b).P);
			}
		}

		/// <summary>
		/// Precomputes one float key for each outgoing edge: the source node's index in its layer
		/// plus a shift taken from the edge's J-side data and DN. Compare then only reads the
		/// stored keys.
		/// </summary>
		internal sealed class FTS : System.Collections.IComparer
		{
			private readonly float[] mValues;

			public FTS(FZE graph, WVE layering, GVE data)
			{
				// The array is sized by graph.SS and indexed by edge U. Edges not reached through
				// any layer keep the key 0.
				mValues = new float[graph.SS];
				
				int u = 0;
				while (u < layering.V())
				{
					XVE l = layering.R(u);
					int v = 0;
					QEE t = l.Q.LE;
					while (t != null)
					{
						KSE node = (KSE) t.K;
						ABE x = node.AE;
						while (x != null)
						{
							RHE ertp = data.L(x).J;
							RY isotp = graph.DN(x);
							float val;
							// With no usable RHE, the shift is DN.S / 10000. For example, S = 2500
							// at index 2 gives the key 2.25.
							if (ertp == null || ertp.W)
							{
								val = (float) (isotp.S / 10000d);
							}
							else
							{
								// J values 4 and 8 give shifts of 0.3 − P/10000 and −0.3 +
								// P/10000. For example, case 4 with P = 500 at index 2 gives 2 +
								// 0.3 − 0.05 = 2.25.
								switch ((sbyte) ertp.J)
								{
									case 4: 
										val = 0.3f - (float) (isotp.P / 10000d);
										break;
									
									case 8: 
										val = -0.3f + (float) (isotp.P / 10000d);
										break;
									
									default: 
										val = (float) (isotp.S / 10000d);
										break;
								}
							}
							// v counts nodes within the layer, so keys from different layers are
							// not offset from one another.
							mValues[x.U] = v + val;
							x = x.SE;
						}
						t = t.T();
						v++;
					}
					u++;
				}
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				return TLE.I(mValues[((ABE) o1).U], mValues[((ABE) o2).U]);
			}
		}

		/// <summary>
		/// Computes an outgoing edge's key when it is compared, rather than storing it: the source
		/// node's T().J plus the same shift FTS uses.
		/// </summary>
		internal sealed class VTS : System.Collections.IComparer
		{
			private readonly GVE mData;
			private readonly FZE mGraph;
			private readonly WVE mLayering;

			public VTS(FZE graph, WVE layering, GVE data)
			{
				mGraph = graph;
				mData = data;
				mLayering = layering;
			}

			/// <summary>
			/// Returns mData.T(edge.O).J plus the shift: DN.S/10000 by default, or ±0.3 adjusted by
			/// DN.P/10000 for J values 4 and 8.
			/// </summary>
			internal float S(ABE edge)
			{
				RHE eAccordance = mData.L(edge).J;
				float eShift;
				RY isopt = mGraph.DN(edge);
				if (eAccordance == null || eAccordance.W)
				{
					eShift = (float) (isopt.S / 10000d);
				}
				else
				{
					switch ((sbyte) eAccordance.J)
					{
						case 4:
							eShift = 0.3f - (float) (isopt.P / 10000d);
							break;

						case 8:
							eShift = -0.3f + (float) (isopt.P / 10000d);
							break;

						default:
							eShift = (float) (isopt.S / 10000d);
							break;
					}
				}
				return mData.T(edge.O).J + eShift;
			}

			/// <summary>
			/// When a's target kind is 12 or 13, an edge whose source shares that kind goes first
			/// for 12 and last for 13, if the other edge's source does not. Otherwise the computed
			/// keys decide.
			/// </summary>
			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				// Only a's target kind is read; b's target is not checked.
				sbyte kind = (sbyte) mData.T(a.G).SE;
				if (kind == 12 || kind == 13)
				{
					bool first = kind == 12;
					bool sameA = kind == (sbyte) mData.T(a.O).SE;
					bool sameB = kind == (sbyte) mData.T(b.O).SE;
					if (sameA && !sameB)
					{
						return first ? - 1 : 1;
					}
					if (!sameA && sameB)
					{
						return first ? 1 : - 1;
					}
				}
				return TLE.I(S(a), S(b));
			}
		}

		/// <summary>
		/// Incoming-edge counterpart of FTS. It keys each edge by its target node's index in its
		/// layer plus a shift from the O-side data and JN, with the P term's sign flipped.
		/// </summary>
		internal sealed class ATS : System.Collections.IComparer
		{
			private readonly float[] mValues;

			public ATS(FZE graph, WVE layering, GVE data)
			{
				mValues = new float[graph.SS];
				
				int u = 0;
				while (u < layering.V())
				{
					XVE l = layering.R(u);
					int v = 0;
					QEE t = l.Q.LE;
					while (t != null)
					{
						KSE node = (KSE) t.K;
						ABE x = node.IE;
						while (x != null)
						{
							RHE ertp = data.L(x).O;
							RY isotp = graph.JN(x);
							float val;
							if (ertp == null || ertp.W)
							{
								val = (float) (isotp.S / 10000d);
							}
							else
							{
								// For J value 4 the shift is 0.3 + P/10000, and for 8 it is −0.3 −
								// P/10000. For example, 4 with P = 500 at index 1 gives 1.35.
								switch ((sbyte) ertp.J)
								{
									case 4: 
										val = 0.3f + (float) (isotp.P / 10000d);
										break;
									
									case 8: 
										val = -0.3f - (float) (isotp.P / 10000d);
										break;
									
									default: 
										val = (float) (isotp.S / 10000d);
										break;
								}
							}
							mValues[x.U] = v + val;
							x = x.CE;
						}
						t = t.T();
						v++;
					}
					u++;
				}
			}

			public int Compare(System.Object o1, System.Object o2)
			{
				return TLE.I(mValues[((ABE) o1).U], mValues[((ABE) o2).U]);
			}
		}

		/// <summary>
		/// Incoming-edge counterpart of VTS. It keys on the target node's T().J and uses the O-side
		/// data with JN coordinates.
		/// </summary>
		internal sealed class ITS : System.Collections.IComparer
		{
			private readonly GVE mData;
			private readonly FZE mGraph;
			private readonly WVE mLayering;

			public ITS(FZE graph, WVE layering, GVE data)
			{
				mGraph = graph;
				mData = data;
				mLayering = layering;
			}

			internal float S(ABE edge)
			{
				RHE eAccordance = mData.L(edge).O;
				float eShift;
				RY isopt = mGraph.JN(edge);
				if (eAccordance == null || eAccordance.W)
				{
					eShift = (float) (isopt.S / 10000d);
				}
				else
				{
					switch ((sbyte) eAccordance.J)
					{
						case 4: 
							eShift = 0.3f + (float) (isopt.P / 10000d);
							break;
						
						case 8: 
							eShift = -0.3f - (float) (isopt.P / 10000d);
							break;
						
						default: 
							eShift = (float) (isopt.S / 10000d);
							break;
					}
				}
				// The base is the target node's J, and the shift follows ATS's signs.
				return mData.T(edge.G).J + eShift;
			}

			/// <summary>
			/// Mirrors VTS with the ends swapped and the placement inverted: for kind 12 an edge
			/// whose target shares the source's kind goes last, and for 13 it goes first.
			/// </summary>
			public int Compare(System.Object o1, System.Object o2)
			{
				ABE a = (ABE) o1;
				ABE b = (ABE) o2;
				sbyte kind = (sbyte) mData.T(a.O).SE;
				if (kind == 12 || kind == 13)
				{
					bool first = kind == 12;
					bool sameA = kind == (sbyte) mData.T(a.G).SE;
					bool sameB = kind == (sbyte) mData.T(b.G).SE;
					if (sameA && !sameB)
					{
						return first ? 1 : - 1;
					}
					if (!sameA && sameB)
					{
						return first ? - 1 : 1;
					}
				}
				return TLE.I(S(a), S(b));
			}
		}
	}
}
