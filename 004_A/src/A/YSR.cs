/*
 * Reorders the nodes inside each layer of a layered graph to lower the edge crossing count. JC
 * drives a run: QC builds the layers, the position array es, the per-edge cells, the comparers
 * and, when the graph supplies constraint data, the port ranks GR, FR, DR and TA. PC fills the
 * layers by a traversal. EC then alternates HC and NC sweeps with RG exchanges, optional group
 * sorting and chain alignment, keeping the best es that BC measures. JC follows with up to LG
 * restarts that reshuffle the order, and YC drops the working state and returns XR. Every step
 * shares es, which must hold each position of a layer exactly once whenever ApplyPositions copies
 * it back into the layer lists.
 */
using System;
using System.Collections;

namespace A {
	/// <summary>
	/// A layer sequencer that orders the nodes within each layer so that
	/// few edges cross.
	/// </summary>
	/// <remarks>
	/// The sequencer alternates downward and upward sweeps, may exchange
	/// adjacent nodes, honors port constraints and groups of nodes within a
	/// layer, and stops when its time limit is reached or after a number of
	/// passes without improvement.
	/// </remarks>
	public class YSR : JSR {

		/// <summary>
		/// The values -2 to 1 match the four rank codes that InitPortConstraints writes into GR and
		/// FR, and the four slots of BA, which are indexed by rank plus 2.
		/// </summary>
		internal const int ek = -2;
		internal const int el = -1;
		internal const int em = 0;
		internal const int en = 1;

		// layer of each node
		private KRR layering;
		// per node: the cell after which its incoming entries were appended
		private GRR[] portLists;
		// position of each node within its layer
		internal int[] es;
		/// <summary>
		/// Scratch array indexed by position; SortLayer and ApplyPositions rebuild a layer's order
		/// in it before writing the nodes back into the existing cells.
		/// </summary>
		private VAR[] nodeBuffer;
		/// <summary>
		/// Per-node sort key read by WeightComparer and the two edge weight comparers. HC, NC, JC's
		/// shuffle and RandomizeEdgeOrder each overwrite it, so a value only means something right
		/// after the step that wrote it.
		/// </summary>
		private float[] nodeWeights;
		/// <summary>
		/// Scratch for MedianWeight, holding one value per edge of the list it walks; QC sizes it
		/// from the largest JR or TR plus 2.
		/// </summary>
		private float[] medianBuffer;
		private IComparer weightComparer;
		/// <summary>
		/// BC uses these only when both GR and FR exist. They compare constraints before es
		/// positions, while FA and DA compare positions first.
		/// </summary>
		private IComparer inEdgeConstraintComparer;
		private IComparer outEdgeConstraintComparer;

		/// <summary>
		/// Graph of the current run, set by QC and cleared by YC, so every member that reads it is
		/// only usable between those two calls.
		/// </summary>
		internal JCR ez;

		/// <summary>
		/// Number of layers as passed to QC.
		/// </summary>
		internal int H;

		/// <summary>
		/// One node list per layer, filled by PC. SortLayer, RG and ApplyPositions keep the cell
		/// order of these lists in step with es.
		/// </summary>
		internal TAR[] XR;

		private FZL random;
		/// <summary>
		/// DOL.U() reading taken at the start of QC; HasTimeLeft measures QO from this point, so
		/// setup time counts against the limit.
		/// </summary>
		private long startTime;
		/// <summary>
		/// Scratch lists that the crossing counters reuse for the entries still open on each side;
		/// they are cleared at the start of every layer pair.
		/// </summary>
		private FXR upperList;
		private FXR lowerList;
		// one list cell per edge
		private GRR[] edgeCells;

		/// <summary>
		/// Result of the last JC run, exposed through FC.
		/// </summary>
		private int crossingCount;
		/// <summary>
		/// Selects the formula in HC and NC: 1 uses MedianWeight and 0 uses BarycenterWeight. Any
		/// other value leaves nodeWeights as it was, apart from the added position term.
		/// </summary>
		private sbyte weightHeuristic;
		private bool alignChains;

		/// <summary>
		/// Constraint data per edge, indexed by edge.Z and filled by InitPortConstraints. GR and DR
		/// come from the TQR.R provider over each node's OR list, FR and TA from TQR.L over KR. GR
		/// and FR hold a rank code from -2 to 1. DR and TA hold 1-based ranks by port coordinate,
		/// or 0 where the constraint is missing or its G flag is false.
		/// </summary>
		internal int[] GR;
		internal int[] FR;
		internal int[] DR;
		internal int[] TA;

		/// <summary>
		/// AG sets this, but QC overwrites it with whether ez has data for OA; every group step
		/// checks it.
		/// </summary>
		private bool useGroups;
		// sorted group ids per layer
		private int[][] layerGroups;
		// group id per node
		private int[] groupIds;

		/// <summary>
		/// Edge comparers passed to each node's RA (FA) and XA (DA). QC uses the constraint-aware
		/// FSR and GSR only when TA or DR exists, and otherwise uses HJA over es.
		/// </summary>
		internal IComparer FA;
		internal IComparer DA;
		private IComparer plainOutEdgeComparer;
		private IComparer plainInEdgeComparer;

		/// <summary>
		/// Obtained from GN.RR(ez) in QC. When its Q() is true, EC returns after its first count
		/// and JC sets QO to 0.
		/// </summary>
		private GN abortHandler;

		internal int PA;

		/// <summary>
		/// Tally for CountConstrainedNodeCrossings: slot rank+2 counts the edges of the current
		/// node already opened with that rank code. It is reset for every node.
		/// </summary>
		internal readonly int[] BA;

		/// <summary>
		/// HasTimeLeft compares against this value. JC sets it to 0 when the abort handler fires,
		/// and the change is visible through QO afterwards.
		/// </summary>
		private long maximumDuration = 1000L;
		private bool useTransposition = true;
		private int maximumIterations = 40;

		/// <summary></summary>
		public YSR()
		{
			// Four slots, one for each rank code from -2 to 1.
			BA = new int[4];
		}

		/// <summary>
		/// Data provider key for the ids of groups of nodes that are kept together within a layer.
		/// </summary>
		public static readonly object OA = "y.layout.hierarchic.ClassicLayerSequencer.GROUP_KEY";

		/// <summary>
		/// Whether adjacent nodes are exchanged to reduce crossings further.
		/// </summary>
		/// <value>true, if adjacent exchange is used. Defaults to <c>true</c>.</value>
		public virtual bool TC
		{
			get
			{
				return useTransposition;
			}
			set
			{
				useTransposition = value;
			}
		}

		/// <summary>
		/// The heuristic used to weight the nodes during a sweep.
		/// </summary>
		/// <value>The <see cref="XUR">weighting</see> of nodes</value>
		public virtual XUR OC
		{
			get
			{
				return (XUR) weightHeuristic;
			}
			set
			{
				weightHeuristic = (sbyte) value;
			}
		}

		/// <summary>
		/// Whether chains of nodes with one incoming and one outgoing edge are aligned in an additional pass.
		/// </summary>
		public virtual bool KC
		{
			get
			{
				return alignChains;
			}
			set
			{
				alignChains = value;
			}
		}

		/// <summary>
		/// The maximum amount of time in milliseconds that the crossing reduction should run.
		/// </summary>
		/// <value>the maximum running time of this algorithm (in milliseconds)</value>
		/// <remarks>Defaults to 1000 milliseconds.</remarks>
		public virtual long QO
		{
			get
			{
				return maximumDuration;
			}
			set
			{
				maximumDuration = value;
			}
		}

		/// <summary>
		/// The number of crossings of the resulting layout.
		/// </summary>
		/// <value>The crossings of the resulting layout</value>
		public virtual int FC
		{
			get
			{
				return crossingCount;
			}
		}

		/// <summary>
		/// Copies the settings of the given sequencer, if it is of this type.
		/// </summary>
		public virtual void DC(JSR R)
		{
			// Only the settings of another YSR are copied; any other JSR leaves this instance
			// unchanged. AG is copied too, although QC recomputes it on the next run.
			YSR other = R as YSR;
			if (other != null)
			{
				KC = other.KC;
				TC = other.TC;
				AG = other.AG;
				QO = other.QO;
				OC = other.OC;
				LG = other.LG;
			}
		}

		/// <summary>
		/// Applies this algorithm.
		/// </summary>
		/// <param name="R">The layered graph.</param>
		/// <param name="L">The layer of each node.</param>
		/// <param name="S">The number of layers.</param>
		/// <returns>the nodes of each layer in their final order</returns>
		public virtual TAR[] JC(JCR R, KRR L, int S)
		{
			// QC must come first because it builds every array and comparer that the later steps
			// read. PC(false) fills the layers in traversal order, ZC reads group ids from the
			// filled layers, and EC does the main sweeps and returns its best crossing count.
			QC(R, L, S);
			PA = 0;
			PC(false);
			ZC();

			int count = EC();

			// Restarts run only while crossings remain and time is left.
			if (HasTimeLeft() && count > 0)
			{
				if (abortHandler.Q())
				{
					// With QO at 0, HasTimeLeft holds only while DOL.U() has not moved past
					// startTime, so the loop below stops as soon as it does.
					maximumDuration = 0L;
				}

				// best holds the es snapshot with the lowest count so far. Each iteration perturbs
				// the order and reruns EC, and only a strictly lower count replaces the snapshot.
				int[] best = CopyPositions();
				for (int i = 0; i < maximumIterations && count > 0 && HasTimeLeft(); i++)
				{
					// (i & 3) < 2 holds for i = 0, 1, 4, 5, and so on. Those iterations refill the
					// layers from a reshuffled edge order. The iterations between them keep the
					// layers and sort each one by fresh values from random.W().
					if ((i & 3) < 2)
					{
						PC(true);
					}
					else
					{
						for (int j = 0; j < nodeWeights.Length; j++)
						{
							nodeWeights[j] = random.W();
						}
						for (int j = 0; j < XR.Length; j++)
						{
							SortLayer(XR[j], weightComparer);
						}
					}

					int current = EC();
					if (current < count)
					{
						SavePositions(best);
						count = current;
					}
				}
				// The last iteration may have been worse, so es is reset to best and
				// ApplyPositions makes the layer lists follow it.
				RestorePositions(best);
				ApplyPositions();
			}

			crossingCount = count;
			// YC drops the working state, so the returned layers and FC are the only results.
			return YC();
		}

		internal virtual void ZC()
		{
			// Builds layerGroups, holding the distinct ids of each layer after MWR.T, and
			// groupIds, holding one entry per node. Ids that are not IConvertible are skipped. A
			// node whose id QTL.R does not find in its layer's list gets int.MinValue, which
			// IsInGroup never matches.
			if (!useGroups)
			{
				return;
			}

			groupIds = new int[ez.RA];
			layerGroups = new int[XR.Length][];

			// collect the sorted group ids of each layer
			for (int i = 0; i < XR.Length; i++)
			{
				FTL seen = new COL();
				FTL distinct = new COL();
				for (IRR nc = XR[i].EA(); nc.Q; nc.P())
				{
					object value = GetGroupId(nc.IR);
					if (value is IConvertible)
					{
						object id = DOL.L((IConvertible) value);
						if (!seen.K(id))
						{
							distinct.K(id);
						}
					}
				}

				// A layer without any convertible id keeps a null entry, and SortGroups then does
				// nothing for that layer.
				if (distinct.Count > 0)
				{
					DXR sorted = new KRA((DRA) distinct);
					MWR.T(sorted, (IComparer) null);
					layerGroups[i] = new int[sorted.Count];
					for (int j = 0; j < sorted.Count; j++)
					{
						layerGroups[i][j] = DOL.L((IConvertible) sorted.UA(j));
					}
				}
			}

			// assign the group id of each node
			for (int i = 0; i < XR.Length; i++)
			{
				for (IRR nc = XR[i].EA(); nc.Q; nc.P())
				{
					VAR node = nc.IR;
					object value = GetGroupId(node);
					if (!(value is IConvertible))
					{
						continue;
					}
					if (layerGroups[i] == null || QTL.R(layerGroups[i], DOL.L((IConvertible) value)) < 0)
					{
						groupIds[node.Z] = int.MinValue;
					}
					else
					{
						groupIds[node.Z] = DOL.L((IConvertible) value);
					}
				}
			}
		}

		/// <summary>
		/// Each edge gets a rank code from its constraint's flags, checked in order: Q gives 1, P
		/// gives -1, D (source) or Z (target) gives -2, and anything else gives 0. Edges whose
		/// constraint has G set are also sorted into one list per code, and RankEdges numbers each
		/// list into DR or TA; all other edges keep 0 there. Without either provider all four
		/// arrays stay null, and every counter and weight method checks for that.
		/// </summary>
		private void InitPortConstraints()
		{
			// Reset so that a run on a graph without constraint data sees null arrays instead of
			// those left by an earlier run.
			FR = null;
			GR = null;
			TA = null;
			DR = null;

			BXR sourceConstraints = ez.IR(TQR.R);
			BXR targetConstraints = ez.IR(TQR.L);
			if (sourceConstraints == null && targetConstraints == null)
			{
				return;
			}

			// A single buffer, sized by ez.AA, is shared by every RankEdges call; each call uses
			// only its first Count slots.
			OXR[] buffer = new OXR[ez.AA];
			KRA rankOneEdges = new KRA(31);
			KRA rankMinusOneEdges = new KRA(31);
			KRA rankZeroEdges = new KRA(31);
			KRA rankMinusTwoEdges = new KRA(31);
			// Both comparers are created even when only one provider exists; BC uses them only
			// when GR and FR are both present.
			inEdgeConstraintComparer = new ZSR(this);
			outEdgeConstraintComparer = new DSR(this);

			if (sourceConstraints != null)
			{
				IComparer bySecondCoordinate = new QSR(this, true, true);
				IComparer byFirstCoordinate = new QSR(this, true, false);
				GR = new int[ez.LA];
				DR = new int[ez.LA];

				for (IRR nc = ez.CA(); nc.Q; nc.P())
				{
					VAR node = nc.IR;
					rankOneEdges.Clear();
					rankMinusOneEdges.Clear();
					rankZeroEdges.Clear();
					rankMinusTwoEdges.Clear();

					for (OXR edge = node.OR; edge != null; edge = edge.AR)
					{
						IQR constraint = (IQR) sourceConstraints.O(edge);
						if (constraint == null)
						{
							GR[edge.Z] = 0;
						}
						else if (constraint.G)
						{
							if (constraint.Q)
							{
								GR[edge.Z] = 1;
								rankOneEdges.K(edge);
							}
							else if (constraint.P)
							{
								GR[edge.Z] = -1;
								rankMinusOneEdges.K(edge);
							}
							else if (constraint.D)
							{
								GR[edge.Z] = -2;
								rankMinusTwoEdges.K(edge);
							}
							else
							{
								GR[edge.Z] = 0;
								rankZeroEdges.K(edge);
							}
						}
						else if (constraint.Q)
						{
							GR[edge.Z] = 1;
						}
						else if (constraint.P)
						{
							GR[edge.Z] = -1;
						}
						else if (constraint.D)
						{
							GR[edge.Z] = -2;
						}
						else
						{
							GR[edge.Z] = 0;
						}
					}

					// Code 1 and -1 lists are keyed on the L coordinate of ez.FS, code 0 and -2
					// lists on its R coordinate. The last argument picks the walk direction, so
					// here the -1 and 0 lists are numbered from the far end of their sorted order.
					RankEdges(rankOneEdges, buffer, byFirstCoordinate, DR, true, false, false);
					RankEdges(rankMinusOneEdges, buffer, byFirstCoordinate, DR, true, false, true);
					RankEdges(rankZeroEdges, buffer, bySecondCoordinate, DR, true, true, true);
					RankEdges(rankMinusTwoEdges, buffer, bySecondCoordinate, DR, true, true, false);
				}
			}

			if (targetConstraints != null)
			{
				IComparer bySecondCoordinate = new QSR(this, false, true);
				IComparer byFirstCoordinate = new QSR(this, false, false);
				FR = new int[ez.LA];
				TA = new int[ez.LA];

				for (IRR nc = ez.CA(); nc.Q; nc.P())
				{
					VAR node = nc.IR;
					rankOneEdges.Clear();
					rankMinusOneEdges.Clear();
					rankZeroEdges.Clear();
					rankMinusTwoEdges.Clear();

					for (OXR edge = node.KR; edge != null; edge = edge.LR)
					{
						IQR constraint = (IQR) targetConstraints.O(edge);
						if (constraint == null)
						{
							FR[edge.Z] = 0;
						}
						else if (constraint.G)
						{
							if (constraint.Q)
							{
								FR[edge.Z] = 1;
								rankOneEdges.K(edge);
							}
							else if (constraint.P)
							{
								FR[edge.Z] = -1;
								rankMinusOneEdges.K(edge);
							}
							else if (constraint.Z)
							{
								FR[edge.Z] = -2;
								rankMinusTwoEdges.K(edge);
							}
							else
							{
								FR[edge.Z] = 0;
								rankZeroEdges.K(edge);
							}
						}
						else if (constraint.Q)
						{
							FR[edge.Z] = 1;
						}
						else if (constraint.P)
						{
							FR[edge.Z] = -1;
						}
						else if (constraint.Z)
						{
							FR[edge.Z] = -2;
						}
						else
						{
							FR[edge.Z] = 0;
						}
					}

					// The target side mirrors this with ez.DS, but for codes 1 and -1 it chooses
					// the opposite walk directions from the source side.
					RankEdges(rankOneEdges, buffer, byFirstCoordinate, TA, false, false, true);
					RankEdges(rankMinusOneEdges, buffer, byFirstCoordinate, TA, false, false, false);
					RankEdges(rankZeroEdges, buffer, bySecondCoordinate, TA, false, true, true);
					RankEdges(rankMinusTwoEdges, buffer, bySecondCoordinate, TA, false, true, false);
				}
			}
		}

		// sorts the edges and numbers them by distinct port coordinates, starting at 1
		private void RankEdges(KRA edges, OXR[] buffer, IComparer comparer, int[] ranks, bool atSource, bool useSecondCoordinate, bool descending)
		{
			// An empty list leaves the ranks untouched.
			int count = edges.Count;
			if (count <= 0)
			{
				return;
			}

			edges.HR((Array) buffer);
			MWR.T((Array) buffer, 0, count, comparer);

			int rank = 0;
			double last = double.MinValue;
			for (int i = 0; i < count; i++)
			{
				// descending walks the sorted buffer backwards. Equal coordinates share a rank:
				// values 2, 2, 5 met in walk order give ranks 1, 1, 2.
				OXR edge = buffer[descending ? count - 1 - i : i];
				double value;
				if (atSource)
				{
					value = useSecondCoordinate ? ez.FS(edge).R : ez.FS(edge).L;
				}
				else
				{
					value = useSecondCoordinate ? ez.DS(edge).R : ez.DS(edge).L;
				}
				if (value != last)
				{
					last = value;
					rank++;
				}
				ranks[edge.Z] = rank;
			}
		}

		internal virtual void QC(JCR graph, KRR layers, int layerCount)
		{
			// The clock starts before any setup work, so QO also covers the time spent here.
			startTime = DOL.U();

			ez = graph;
			layering = layers;

			upperList = new FXR();
			lowerList = new FXR();

			H = layerCount;

			weightComparer = new WeightComparer(this);
			// The same constant seed goes to FZL on every QC call.
			random = new FZL(666L);

			XR = new TAR[layerCount];
			for (int i = 0; i < XR.Length; i++)
			{
				XR[i] = new TAR();
			}

			// es, nodeBuffer and nodeWeights are indexed by node.Z, so they are sized by ez.RA.
			es = new int[ez.RA];
			nodeBuffer = new VAR[ez.RA];
			nodeWeights = new float[ez.RA + 1];

			// calculate maximum node degree
			int maxNodeDegree = 0;
			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				maxNodeDegree = Math.Max(maxNodeDegree, Math.Max(node.JR, node.TR));
			}

			// create one detached cell per edge
			edgeCells = new GRR[ez.AA];
			// cellFactory only creates the cells. After V(edge), each cell's M is cleared and
			// cellFactory.XR() is called. The constrained counter treats a null M as an edge not
			// yet opened and sets M back to null when it closes the edge.
			FXR cellFactory = new FXR();
			for (PXR ec = ez.GA(); ec.Q; ec.P())
			{
				OXR edge = ec.UR;
				GRR cell = cellFactory.V(edge);
				cell.M = null;
				edgeCells[edge.Z] = cell;
				cellFactory.XR();
			}

			medianBuffer = new float[maxNodeDegree + 2];
			portLists = new GRR[ez.RA];

			plainOutEdgeComparer = new HJA(es, 3);
			plainInEdgeComparer = new HJA(es, 4);

			useGroups = ez.IR(OA) != null;

			// Edges are ordered with the plain comparers first. DA and FA are chosen only after
			// InitPortConstraints, because that choice depends on DR and TA.
			ez.ZA(plainInEdgeComparer, plainOutEdgeComparer);

			InitPortConstraints();

			if (DR != null)
			{
				DA = new GSR(this);
			}
			else
			{
				DA = new HJA(es, 1);
			}

			if (TA != null)
			{
				FA = new FSR(this);
			}
			else
			{
				FA = new HJA(es, 0);
			}

			abortHandler = GN.RR(ez);
		}

		internal virtual TAR[] YC()
		{
			// clear used stuff
			layering = null;
			portLists = null;
			nodeBuffer = null;
			nodeWeights = null;
			medianBuffer = null;
			weightComparer = null;
			DA = null;
			FA = null;
			ez = null;

			TAR[] result = XR;

			XR = null;
			groupIds = null;
			upperList = null;
			lowerList = null;
			inEdgeConstraintComparer = null;
			outEdgeConstraintComparer = null;

			return result;
		}

		private bool HasTimeLeft()
		{
			// The limit is inclusive: with QO at 1000 the run may continue when exactly 1000 has
			// elapsed.
			return DOL.U() - startTime <= maximumDuration;
		}

		private void RandomizeEdgeOrder()
		{
			// Gives every node a value from random.S(), then passes comparers keyed on those
			// values to ez.ZA: the Q end of each edge for the first comparer and the P end for the
			// second.
			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				nodeWeights[nc.IR.Z] = random.S();
			}

			ez.ZA(new SourceWeightComparer(this), new TargetWeightComparer(this));
		}

		internal virtual void PC(bool randomize)
		{
			for (int i = 0; i < XR.Length; i++)
			{
				XR[i].Clear();
			}

			// Only JC's restarts pass true; the first call keeps the edge order set up in QC.
			if (randomize)
			{
				RandomizeEdgeOrder();
				QTL.L(es, 0);
				ez.ZA((IComparer) null, plainOutEdgeComparer);
			}

			// start at a node in the lowest layer
			VAR start = ez.IA;
			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				if (layering.F(start) > layering.F(nc.IR))
				{
					start = nc.IR;
					if (layering.F(start) == 0)
					{
						break;
					}
				}
			}

			// LayerFiller appends each node that YN visits to its layer, so the initial in-layer
			// order is the visit order; AssignPositions then numbers each layer from 0.
			YN traversal = new LayerFiller(this);
			traversal.AR = false;
			traversal.LR = true;
			traversal.SR(ez, start);

			AssignPositions();
		}

		private void SortEdgesWithPortConstraints()
		{
			ez.ZA(DA, FA);
		}

		internal virtual int BC()
		{
			// With constraints on both sides, the constrained counter replaces everything below,
			// including the side crossings.
			if (GR != null && FR != null)
			{
				return CountConstrainedCrossings();
			}

			// The counters read the OR and KR lists, so those are reordered with DA and FA for the
			// current es first.
			SortEdgesWithPortConstraints();

			// crossings between adjacent layers
			int result = 0;
			for (int i = 1; i < XR.Length; i++)
			{
				result += CountCrossings(XR[i - 1], XR[i]);
			}

			// crossings at nodes caused by the sides of the ports
			int sideCrossings = 0;
			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;

				if (GR != null)
				{
					// Walking the OR list, a code-0 edge adds one for each code-1 edge seen before
					// it, and a code -1 or -2 edge adds every code-0 and code-1 edge seen before
					// it. For example, codes 1, 0, -1 give 1 + 2 = 3.
					int rankOneCount = 0;
					int rankZeroCount = 0;
					for (OXR edge = node.OR; edge != null; edge = edge.AR)
					{
						switch (GR[edge.Z])
						{
							case 0:
								rankZeroCount++;
								sideCrossings += rankOneCount;
								break;
							case -2:
							case -1:
								sideCrossings += rankZeroCount + rankOneCount;
								break;
							case 1:
								rankOneCount++;
								break;
						}
					}
				}

				if (FR != null)
				{
					int rankOneCount = 0;
					int rankZeroCount = 0;
					for (OXR edge = node.KR; edge != null; edge = edge.LR)
					{
						switch (FR[edge.Z])
						{
							case 1:
								rankOneCount++;
								break;
							case 0:
								rankZeroCount++;
								sideCrossings += rankOneCount;
								break;
							case -2:
							case -1:
								sideCrossings += rankZeroCount + rankOneCount;
								break;
						}
					}
				}
			}

			return result + sideCrossings;
		}

		private int CountCrossings(FXR upper, FXR lower)
		{
			// Steps through both layers together, taking the upper node and then the lower node at
			// each index; once one layer ends, the rest of the other is handled alone.
			GRR upperCell = upper.WR;
			GRR lowerCell = lower.WR;

			upperList.Clear();
			lowerList.Clear();
			int count = 0;

			while (upperCell != null && lowerCell != null)
			{
				count += CountNodeCrossings((VAR) upperCell.M, upperList, lowerList, true);
				count += CountNodeCrossings((VAR) lowerCell.M, lowerList, upperList, false);
				upperCell = upperCell.U();
				lowerCell = lowerCell.U();
			}
			while (upperCell != null)
			{
				count += CountNodeCrossings((VAR) upperCell.M, upperList, lowerList, true);
				upperCell = upperCell.U();
			}
			while (lowerCell != null)
			{
				count += CountNodeCrossings((VAR) lowerCell.M, lowerList, upperList, false);
				lowerCell = lowerCell.U();
			}
			return count;
		}

		private int CountNodeCrossings(VAR node, FXR own, FXR other, bool downward)
		{
			// Each edge is entered once, into the opposite list, when its first end is visited.
			// Downward entries need es of the P end to be at least position; upward entries need
			// es of the Q end to be greater. An edge between equal positions is therefore entered
			// only from the upper node, which comes first at that index.
			int matches = 0;
			int skipped = 0;
			int crossings = 0;

			int id = node.Z;
			int position = es[id];

			// portLists[id] marks this node's last entry in own. Entries up to it are scanned:
			// each entry of another node adds one to skipped, and each entry of this node is
			// removed and adds the current skipped count to crossings.
			if (portLists[id] != null)
			{
				GRR end = portLists[id].U();
				GRR cell = own.WR;
				while (!ReferenceEquals(cell, end))
				{
					if (cell.M != (object) node)
					{
						skipped++;
					}
					else
					{
						matches++;
						crossings += skipped;
						own.DR(cell);
					}
					cell = cell.U();
				}
				portLists[id] = null;
			}

			// Each closed entry also crosses every entry still open in other. With own holding x,
			// node, y, node and other holding 3 entries, the result is 2*3 + (1 + 2) = 9.
			int result = matches * other.Count + crossings;

			if (downward)
			{
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					VAR target = edge.P;
					if (es[target.Z] >= position)
					{
						// The mark is overwritten for every edge, so it ends on the last entry
						// appended for that node.
						portLists[target.Z] = other.J(target);
					}
				}
			}
			else
			{
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					VAR source = edge.Q;
					if (es[source.Z] > position)
					{
						portLists[source.Z] = other.J(source);
					}
				}
			}

			return result;
		}

		private int CountConstrainedCrossings()
		{
			// Orders every edge list with ZSR and DSR, which compare constraint ranks before es,
			// then sums the crossings of each layer pair.
			ez.ZA(inEdgeConstraintComparer, outEdgeConstraintComparer);

			int count = 0;
			for (int i = XR.Length - 1; i > 0; i--)
			{
				count += CountConstrainedCrossings(XR[i - 1], XR[i]);
			}
			return count;
		}

		private int CountConstrainedCrossings(FXR upper, FXR lower)
		{
			GRR upperCell = upper.WR;
			GRR lowerCell = lower.WR;

			upperList.Clear();
			lowerList.Clear();
			int count = 0;

			while (upperCell != null && lowerCell != null)
			{
				count += CountConstrainedNodeCrossings((VAR) upperCell.M, upperList, lowerList, true);
				count += CountConstrainedNodeCrossings((VAR) lowerCell.M, lowerList, upperList, false);
				upperCell = upperCell.U();
				lowerCell = lowerCell.U();
			}
			while (upperCell != null)
			{
				count += CountConstrainedNodeCrossings((VAR) upperCell.M, upperList, lowerList, true);
				upperCell = upperCell.U();
			}
			while (lowerCell != null)
			{
				count += CountConstrainedNodeCrossings((VAR) lowerCell.M, lowerList, upperList, false);
				lowerCell = lowerCell.U();
			}
			return count;
		}

		private int CountConstrainedNodeCrossings(VAR node, FXR own, FXR other, bool downward)
		{
			int position = es[node.Z];
			// BA is reset for each node, so it counts only the edges this node has opened in the
			// current call.
			int crossings = BA[0] = BA[1] = BA[2] = BA[3] = 0;

			if (downward)
			{
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					int id = edge.Z;
					GRR cell = edgeCells[id];
					// A null M means the edge is not open yet. Its own cell goes into the opposite
					// list, M is set to the edge, and its code is tallied in BA at GR+2.
					if (cell.M == null)
					{
						other.T(cell);
						cell.M = edge;
						BA[GR[id] + 2]++;
						continue;
					}

					// This is the second end: the cell leaves own and M goes back to null, so the
					// next layer pair can open the edge again.
					own.DR(cell);
					cell.M = null;

					// An edge with a positive DR adds one for each W() step from its cell and then
					// all of other.Count, without any rank test.
					if (DR[id] > 0)
					{
						for (GRR previous = cell; previous.W() != null; previous = previous.W())
						{
							crossings++;
						}
						crossings += other.Count;
						continue;
					}

					// Otherwise a preceding entry counts when its Q end lies right of this node or
					// its GR code is higher. Then every open entry in other counts, except those
					// this node opened with the same code: other.Count 5 with 2 same-code entries
					// in BA adds 3.
					int rank = GR[id];
					for (GRR previous = cell.W(); previous != null; previous = previous.W())
					{
						OXR seen = (OXR) previous.M;
						if (es[seen.Q.Z] > position || GR[seen.Z] > rank)
						{
							crossings++;
						}
					}
					if (rank >= -2 && rank <= 1)
					{
						crossings += other.Count - BA[rank + 2];
					}
				}
			}
			else
			{
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					int id = edge.Z;
					GRR cell = edgeCells[id];
					if (cell.M == null)
					{
						other.T(cell);
						cell.M = edge;
						BA[FR[id] + 2]++;
						continue;
					}

					own.DR(cell);
					cell.M = null;

					if (TA[id] > 0)
					{
						for (GRR previous = cell; previous.W() != null; previous = previous.W())
						{
							crossings++;
						}
						crossings += other.Count;
						continue;
					}

					int rank = FR[id];
					for (GRR previous = cell.W(); previous != null; previous = previous.W())
					{
						OXR seen = (OXR) previous.M;
						if (es[seen.P.Z] > position || FR[seen.Z] > rank)
						{
							crossings++;
						}
					}
					if (rank >= -2 && rank <= 1)
					{
						crossings += other.Count - BA[rank + 2];
					}
				}
			}

			return crossings;
		}

		internal virtual int EC()
		{
			// Groups are sorted before the first count, so the baseline already has group members
			// gathered.
			if (useGroups)
			{
				SortGroupsInAllLayers();
			}

			int[] best = CopyPositions();
			int count = BC();
			bool downward = true;
			// failures is never reset, so at most four non-improving sweeps happen in total,
			// alternating direction each time.
			int failures = 0;

			// When the abort handler's Q() is true, the initial count is returned with the layers
			// as PC and the group sort left them.
			if (abortHandler.Q())
			{
				return count;
			}

			while (failures < 4 && HasTimeLeft() && count > 0)
			{
				int current = SweepLayers(downward);
				if (current >= count)
				{
					failures++;
				}
				else
				{
					SavePositions(best);
					count = current;
				}
				downward = !downward;
			}

			RestorePositions(best);
			ApplyPositions();

			// Chain alignment repeats a downward and an upward round while each round strictly
			// lowers BC. The first round without a gain ends the loop and es returns to the best
			// snapshot; direction serves only as the loop flag.
			if (alignChains && count > 0)
			{
				int direction = 1;
				while (direction == 1 && count > 0)
				{
					AlignChainsDownward();
					AlignChainsUpward();
					int current = BC();
					if (current >= count)
					{
						direction = -1;
					}
					else
					{
						SavePositions(best);
						count = current;
					}
				}

				RestorePositions(best);
				ApplyPositions();
			}

			return count;
		}

		private void AlignChainsDownward()
		{
			// Aligns chains of nodes with JR and TR both 1 below an owner found by
			// CollectChainsDownward. The first pass sizes a column array per owner. The second
			// fills column j with the KR edges of nodes in layer F(owner)+j+1, in layer order. The
			// third moves chain nodes onto slots taken from the positions snapshot. Moves change
			// only es, through MovePosition.
			NXR chainOwners = CollectChainsDownward();
			int[] positions = CopyPositions();
			FXR[][] columns = new FXR[ez.RA][];

			// Layers are scanned from the last index down, so the first chain node seen for an
			// owner is its deepest one and fixes the column count. An owner in layer 2 with its
			// deepest chain node in layer 5 gets 5 - 2 + 1 = 4 columns.
			for (int i = XR.Length - 1; i >= 0; i--)
			{
				for (ZY it = XR[i].QR(); it.Q; it.P())
				{
					VAR node = (VAR) it.AR;
					if (node.JR != 1 || node.TR != 1)
					{
						continue;
					}
					if (useGroups && groupIds[node.Z] != int.MinValue)
					{
						continue;
					}
					VAR owner = (VAR) chainOwners.O(node.OR);
					if (owner == null || columns[owner.Z] != null)
					{
						continue;
					}
					FXR[] ownerColumns = columns[owner.Z] = new FXR[LayerDistance(node, owner) + 1];
					for (int j = ownerColumns.Length - 1; j >= 0; j--)
					{
						ownerColumns[j] = new FXR();
					}
				}
			}

			// Scanning from layer 0 up, a chain node adds its single KR edge, and any other node
			// adds each KR edge mapped to an owner, which is the edge leaving the end of a chain.
			for (int i = 0; i < XR.Length; i++)
			{
				for (ZY it = XR[i].QR(); it.Q; it.P())
				{
					VAR node = (VAR) it.AR;
					if (node.JR == 1 && node.TR == 1)
					{
						VAR owner = (VAR) chainOwners.O(node.OR);
						if (owner != null)
						{
							columns[owner.Z][LayerDistance(node, owner) - 1].J(node.KR);
						}
					}
					else
					{
						for (OXR edge = node.KR; edge != null; edge = edge.LR)
						{
							VAR owner = (VAR) chainOwners.O(edge);
							if (owner != null)
							{
								columns[owner.Z][LayerDistance(node, owner) - 1].J(edge);
							}
						}
					}
				}
			}

			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (columns[node.Z] == null)
				{
					continue;
				}
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					VAR owner = (VAR) chainOwners.O(edge);
					if (owner == null)
					{
						continue;
					}
					FXR[] ownerColumns = columns[owner.Z];
					// Each round follows column heads from column 0 while their P end is a chain
					// node, to find the column where the chain ends. It then works back toward
					// column 0. In each column it moves the current Q-side chain node to the
					// snapshot slot of the P end of the entry taken through XR(), and skips the
					// move when the slots already match.
					while (ownerColumns[0].Count > 0)
					{
						int column = 0;
						OXR chainEdge = (OXR) ownerColumns[column].H;
						VAR reference = chainEdge.P;
						while (reference.JR == 1 && reference.TR == 1)
						{
							column++;
							chainEdge = (OXR) ownerColumns[column].H;
							reference = chainEdge.P;
						}

						ownerColumns[column].XR();
						column--;
						VAR current = chainEdge.Q;
						chainEdge = (OXR) ownerColumns[column].XR();
						reference = chainEdge.P;

						while (column >= 0)
						{
							if (positions[current.Z] != positions[reference.Z])
							{
								MovePosition(current, positions[reference.Z]);
							}
							current = current.KR.Q;
							column--;
							if (column >= 0)
							{
								chainEdge = (OXR) ownerColumns[column].XR();
								reference = chainEdge.P;
							}
						}
					}
				}
			}

			// Until here only es has changed; this syncs the layer lists.
			ApplyPositions();
			ez.LL(chainOwners);
		}

		private void AlignChainsUpward()
		{
			// Mirrors AlignChainsDownward with OR and KR, P and Q, and the scan directions
			// swapped. Owners come from CollectChainsUpward, and the distance is counted from the
			// owner's layer down to the node's.
			NXR chainOwners = CollectChainsUpward();
			int[] positions = CopyPositions();
			FXR[][] columns = new FXR[ez.RA][];

			for (int i = 0; i < XR.Length; i++)
			{
				for (ZY it = XR[i].QR(); it.Q; it.P())
				{
					VAR node = (VAR) it.AR;
					if (node.JR != 1 || node.TR != 1)
					{
						continue;
					}
					if (useGroups && groupIds[node.Z] != int.MinValue)
					{
						continue;
					}
					VAR owner = (VAR) chainOwners.O(node.KR);
					if (owner == null || columns[owner.Z] != null)
					{
						continue;
					}
					FXR[] ownerColumns = columns[owner.Z] = new FXR[LayerDistance(owner, node) + 1];
					for (int j = ownerColumns.Length - 1; j >= 0; j--)
					{
						ownerColumns[j] = new FXR();
					}
				}
			}

			for (int i = XR.Length - 1; i >= 0; i--)
			{
				for (ZY it = XR[i].QR(); it.Q; it.P())
				{
					VAR node = (VAR) it.AR;
					if (node.JR == 1 && node.TR == 1)
					{
						VAR owner = (VAR) chainOwners.O(node.KR);
						if (owner != null)
						{
							columns[owner.Z][LayerDistance(owner, node) - 1].J(node.OR);
						}
					}
					else
					{
						for (OXR edge = node.OR; edge != null; edge = edge.AR)
						{
							VAR owner = (VAR) chainOwners.O(edge);
							if (owner != null)
							{
								columns[owner.Z][LayerDistance(owner, node) - 1].J(edge);
							}
						}
					}
				}
			}

			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (columns[node.Z] == null)
				{
					continue;
				}
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					VAR owner = (VAR) chainOwners.O(edge);
					if (owner == null)
					{
						continue;
					}
					FXR[] ownerColumns = columns[owner.Z];
					while (ownerColumns[0].Count > 0)
					{
						int column = 0;
						OXR chainEdge = (OXR) ownerColumns[column].H;
						VAR reference = chainEdge.Q;
						while (reference.JR == 1 && reference.TR == 1)
						{
							column++;
							chainEdge = (OXR) ownerColumns[column].H;
							reference = chainEdge.Q;
						}

						ownerColumns[column].XR();
						column--;
						VAR current = chainEdge.P;
						chainEdge = (OXR) ownerColumns[column].XR();
						reference = chainEdge.Q;

						while (column >= 0)
						{
							if (positions[current.Z] != positions[reference.Z])
							{
								MovePosition(current, positions[reference.Z]);
							}
							current = current.OR.P;
							column--;
							if (column >= 0)
							{
								chainEdge = (OXR) ownerColumns[column].XR();
								reference = chainEdge.Q;
							}
						}
					}
				}
			}

			ApplyPositions();
		}

		private int LayerDistance(VAR first, VAR second)
		{
			// First node's layer index minus the second's; layers 5 and 2 give 3.
			return layering.F(first) - layering.F(second);
		}

		// exchanges the position of the node with the node at the given position in its layer
		private void MovePosition(VAR node, int position)
		{
			FXR layer = XR[layering.F(node)];
			// Out-of-range positions are ignored. Swapping with whichever node holds the position
			// keeps es a permutation, and the layer list follows at the next ApplyPositions.
			if (position < 0 || position >= layer.Count)
			{
				return;
			}
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR other = (VAR) cell.M;
				if (es[other.Z] == position)
				{
					es[other.Z] = es[node.Z];
					es[node.Z] = position;
					return;
				}
			}
		}

		// maps the edges of chains leaving a node with more than one free chain to that node
		private NXR CollectChainsDownward()
		{
			NXR owners = UZL.L((object[]) new VAR[ez.LA]);
			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				// A node becomes an owner only if its TR is above 1 and at least two OR neighbours
				// are chain nodes outside any group.
				if (node.TR <= 1)
				{
					continue;
				}

				int chains = 0;
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					VAR target = edge.P;
					if (target.JR == 1 && target.TR == 1 && (!useGroups || groupIds[target.Z] == int.MinValue))
					{
						chains++;
					}
				}
				if (chains <= 1)
				{
					continue;
				}

				// Each chain of the owner is then mapped whether grouped or not, edge by edge,
				// down to and including the edge whose P end is not a chain node.
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					OXR chainEdge = edge;
					VAR target = chainEdge.P;
					if (target.JR != 1 || target.TR != 1)
					{
						continue;
					}
					while (target.JR == 1 && target.TR == 1)
					{
						owners.D(chainEdge, node);
						chainEdge = target.OR;
						target = chainEdge.P;
					}
					owners.D(chainEdge, node);
				}
			}
			return owners;
		}

		// maps the edges of chains entering a node with more than one free chain to that node
		private NXR CollectChainsUpward()
		{
			NXR owners = UZL.L((object[]) new VAR[ez.LA]);
			for (IRR nc = ez.CA(); nc.Q; nc.P())
			{
				VAR node = nc.IR;
				if (node.JR <= 1)
				{
					continue;
				}

				int chains = 0;
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					VAR source = edge.Q;
					if (source.JR == 1 && source.TR == 1 && (!useGroups || groupIds[source.Z] == int.MinValue))
					{
						chains++;
					}
				}
				if (chains <= 1)
				{
					continue;
				}

				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					OXR chainEdge = edge;
					VAR source = chainEdge.Q;
					if (source.JR != 1 || source.TR != 1)
					{
						continue;
					}
					while (source.JR == 1 && source.TR == 1)
					{
						owners.D(chainEdge, node);
						chainEdge = source.KR;
						source = chainEdge.Q;
					}
					owners.D(chainEdge, node);
				}
			}
			return owners;
		}

		private int SweepLayers(bool downward)
		{
			// A downward sweep reorders layers 1 to last against the layer before each, and an
			// upward sweep reorders layers last-1 to 0 against the layer after. The count returned
			// covers the whole graph after the optional transposition.
			if (downward)
			{
				for (int i = 1; i < XR.Length; i++)
				{
					HC(i);
				}
			}
			else
			{
				for (int i = XR.Length - 2; i >= 0; i--)
				{
					NC(i);
				}
			}

			if (useTransposition)
			{
				TransposeAllLayers();
			}

			return BC();
		}

		internal virtual void HC(int layerIndex)
		{
			// Each node gets its weight from the KR branch of MedianWeight or BarycenterWeight,
			// plus es/(fixedCount*200), so equal weights resolve in the old order. Position 3
			// beside a fixed layer of 5 nodes adds 0.003.
			TAR fixedLayer = XR[layerIndex - 1];
			TAR layer = XR[layerIndex];
			int fixedCount = fixedLayer.Count;
			int count = layer.Count;

			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				int id = node.Z;
				switch (weightHeuristic)
				{
					case 1:
						nodeWeights[id] = MedianWeight(node, count, false, fixedCount);
						break;
					case 0:
						nodeWeights[id] = BarycenterWeight(node, count, false, fixedCount);
						break;
				}
				nodeWeights[id] += (float) es[id] / (float) (fixedCount * 200);
			}

			SortLayer(layer, weightComparer);

			// With transposition on, this layer's XA lists are reordered with DA, RG exchanges
			// neighbours counting KR crossings only, and the fixed layer's RA lists are reordered
			// with FA.
			if (useTransposition)
			{
				SortLayerEdges(layer, true, false);
				RG(layer, true, false);
				SortLayerEdges(fixedLayer, false, true);
			}

			// Group sorting comes last in the step, with costs from KR edges only.
			if (useGroups)
			{
				SortGroups(layerIndex, true, false);
			}
		}

		internal virtual void NC(int layerIndex)
		{
			// Same as HC, but against the layer after this one, with weights taken from the OR
			// branch.
			TAR fixedLayer = XR[layerIndex + 1];
			TAR layer = XR[layerIndex];
			int fixedCount = fixedLayer.Count;
			int count = layer.Count;

			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				int id = node.Z;
				switch (weightHeuristic)
				{
					case 1:
						nodeWeights[id] = MedianWeight(node, count, true, fixedCount);
						break;
					case 0:
						nodeWeights[id] = BarycenterWeight(node, count, true, fixedCount);
						break;
				}
				nodeWeights[id] += (float) es[id] / (float) (fixedCount * 200);
			}

			SortLayer(layer, weightComparer);

			if (useTransposition)
			{
				SortLayerEdges(layer, false, true);
				RG(layer, false, true);
				SortLayerEdges(fixedLayer, true, false);
			}

			if (useGroups)
			{
				SortGroups(layerIndex, false, true);
			}
		}

		private float MedianWeight(VAR node, int layerSize, bool downward, int neighborLayerSize)
		{
			// Under constraints, each neighbour position is shifted by the edge's rank code (+0.3
			// for 1, -0.3 for -1, -0.31 for -2) and by 0.01 per TA or DR rank. Position 4 with
			// code 1 and rank 2 gives 4.32.
			int count = 0;
			if (downward)
			{
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					float value = es[edge.P.Z];
					if (FR != null)
					{
						int id = edge.Z;
						switch (FR[id])
						{
							case -2:
								value -= 0.31f;
								break;
							case -1:
								value -= 0.3f;
								break;
							case 1:
								value += 0.3f;
								break;
						}
						value += TA[id] * 0.01f;
					}
					medianBuffer[count++] = value;
				}
			}
			else
			{
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					float value = es[edge.Q.Z];
					if (GR != null)
					{
						int id = edge.Z;
						switch (GR[id])
						{
							case -2:
								value -= 0.31f;
								break;
							case -1:
								value -= 0.3f;
								break;
							case 1:
								value += 0.3f;
								break;
						}
						value += DR[id] * 0.01f;
					}
					medianBuffer[count++] = value;
				}
			}

			QTL.R(medianBuffer, 0, count);

			// With no edges, the node's own position is scaled to the neighbour layer: position 2
			// in a layer of 5 with a neighbour layer of 9 gives 8*2/4 = 4.
			int middle = count >> 1;
			if (count == 0)
			{
				return (float) ((neighborLayerSize - 1) * es[node.Z]) / (float) (layerSize - 1);
			}
			// An odd count takes the middle entry; for 3 entries that is index 1.
			if (count % 2 == 1)
			{
				return medianBuffer[middle];
			}
			if (count == 2)
			{
				return (medianBuffer[0] + medianBuffer[1]) * 0.5f;
			}

			// Even counts above 2 blend the two middle entries, each weighted by the spread of the
			// opposite half. Entries 0, 1, 2, 9 give left 1 and right 7, so (1*7 + 2*1)/8 = 1.125.
			// When both spreads are 0, the plain mean is used.
			float left = medianBuffer[middle - 1] - medianBuffer[0];
			float right = medianBuffer[count - 1] - medianBuffer[middle];
			if (left == 0f && right == 0f)
			{
				return (medianBuffer[middle - 1] + medianBuffer[middle]) * 0.5f;
			}
			return (medianBuffer[middle - 1] * right + medianBuffer[middle] * left) / (left + right);
		}

		private float BarycenterWeight(VAR node, int layerSize, bool downward, int neighborLayerSize)
		{
			// The divisor is TR or JR, while the sum walks the OR or KR list. The result is the
			// mean adjusted neighbour position, so positions 1 and 4 give 2.5. With a divisor of 0
			// it uses the same fallback as MedianWeight.
			int degree = downward ? node.TR : node.JR;
			if (degree == 0)
			{
				return (float) ((neighborLayerSize - 1) * es[node.Z]) / (float) (layerSize - 1);
			}

			float sum = 0f;
			if (downward)
			{
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					sum += es[edge.P.Z];
					if (FR != null)
					{
						int id = edge.Z;
						switch (FR[id])
						{
							case -2:
								sum -= 0.31f;
								break;
							case -1:
								sum -= 0.3f;
								break;
							case 1:
								sum += 0.3f;
								break;
						}
						sum += TA[id] * 0.01f;
					}
				}
			}
			else
			{
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					sum += es[edge.Q.Z];
					if (GR != null)
					{
						int id = edge.Z;
						switch (GR[id])
						{
							case -2:
								sum -= 0.31f;
								break;
							case -1:
								sum -= 0.3f;
								break;
							case 1:
								sum += 0.3f;
								break;
						}
						sum += DR[id] * 0.01f;
					}
				}
			}

			return sum / degree;
		}

		private void SavePositions(int[] target)
		{
			// Copies target.Length entries, so target must not be longer than es.
			Array.Copy(es, 0, target, 0, target.Length);
		}

		private void RestorePositions(int[] source)
		{
			Array.Copy(source, 0, es, 0, source.Length);
		}

		private int[] CopyPositions()
		{
			int[] positions = new int[es.Length];
			SavePositions(positions);
			return positions;
		}

		private void AssignPositions()
		{
			// Numbers every layer 0, 1, 2 and onward in list order, making es consistent with
			// freshly filled layers.
			for (int i = 0; i < XR.Length; i++)
			{
				int position = 0;
				for (GRR cell = XR[i].WR; cell != null; cell = cell.U())
				{
					es[((VAR) cell.M).Z] = position;
					position++;
				}
			}
		}

		// reorders the layer lists according to the stored positions
		private void ApplyPositions()
		{
			// Requires es to hold each position from 0 to Count-1 exactly once per layer. Nodes
			// are first placed in nodeBuffer by es and then written back into the existing cells,
			// so no cell is created or removed.
			for (int i = 0; i < XR.Length; i++)
			{
				FXR layer = XR[i];

				for (GRR cell = layer.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					nodeBuffer[es[node.Z]] = node;
				}

				int position = 0;
				for (GRR cell = layer.WR; cell != null; cell = cell.U())
				{
					cell.M = nodeBuffer[position];
					position++;
				}
			}
		}

		private void SortLayer(FXR layer, IComparer comparer)
		{
			// Copies the layer into nodeBuffer, sorts the first Count entries with MWR.T and the
			// comparer, then writes them back and renumbers es, so the list and es agree
			// afterwards.
			ZY it = layer.QR();
			for (int i = 0; i < layer.Count; i++)
			{
				nodeBuffer[i] = (VAR) it.AR;
				it.P();
			}

			MWR.T((Array) nodeBuffer, 0, layer.Count, comparer);

			int position = 0;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				cell.M = nodeBuffer[position];
				es[nodeBuffer[position].Z] = position;
				position++;
			}
		}

		private void TransposeAllLayers()
		{
			XG(0, XR.Length - 1);
		}

		internal virtual void XG(int from, int to)
		{
			// Repeats passes of edge sorting and RG over layers from..to, descending when from is
			// greater than to, while RG reports a strict gain.
			bool improved = true;
			if (from > to)
			{
				while (improved)
				{
					for (int i = from; i >= to; i--)
					{
						TAR layer = XR[i];
						SortLayerEdges(layer);
						improved = RG(layer, true, true);
					}
				}
			}
			else
			{
				while (improved)
				{
					improved = false;
					for (int i = from; i <= to; i++)
					{
						TAR layer = XR[i];
						SortLayerEdges(layer);
						improved = RG(layer, true, true);
					}
				}
			}
		}

		private void SortLayerEdges(TAR layer)
		{
			// Reorders each node's RA list with FA and its XA list with DA for the current es,
			// before RG counts crossings in list order.
			for (IRR nc = layer.EA(); nc.Q; nc.P())
			{
				nc.IR.RA(FA);
				nc.IR.XA(DA);
			}
		}

		private void SortLayerEdges(TAR layer, bool inEdges, bool outEdges)
		{
			for (IRR nc = layer.EA(); nc.Q; nc.P())
			{
				if (outEdges)
				{
					nc.IR.RA(FA);
				}
				if (inEdges)
				{
					nc.IR.XA(DA);
				}
			}
		}

		/// <summary>
		/// Exchanges adjacent nodes of the layer where this reduces crossings,
		/// first from left to right, then from right to left.
		/// </summary>
		internal virtual bool RG(TAR layer, bool useInEdges, bool useOutEdges)
		{
			// In the forward pass, each adjacent pair is counted in its current order (before) and
			// swapped (after); pairs from different groups are skipped. A swap happens when before
			// is greater than after, or on a tie when both edge sides are counted, but only strict
			// gains set the result. Cells and es are swapped together, so a node can keep moving
			// right within one pass.
			bool improved = false;

			GRR next = layer.WR;
			for (int i = 0; i < layer.Count - 1; i++)
			{
				GRR current = next;
				next = current.U();
				VAR first = (VAR) current.M;
				VAR second = (VAR) next.M;

				if (useGroups && groupIds[first.Z] != groupIds[second.Z])
				{
					continue;
				}

				int before = 0;
				int after = 0;
				if (useInEdges)
				{
					before = CountInEdgeCrossings(first, first.KR, second, second.KR);
					// With only one side counted, a before of 0 cannot lose to a swap, so the
					// second count is skipped and after stays 0.
					if (useOutEdges || before > 0)
					{
						after = CountInEdgeCrossings(second, second.KR, first, first.KR);
					}
				}
				if (useOutEdges)
				{
					before += CountOutEdgeCrossings(first, first.OR, second, second.OR);
					if (useInEdges || before > 0)
					{
						after += CountOutEdgeCrossings(second, second.OR, first, first.OR);
					}
				}

				if (before > after || (useInEdges && useOutEdges && before == after))
				{
					if (before > after)
					{
						improved = true;
					}
					int position = es[first.Z];
					es[first.Z] = es[second.Z];
					es[second.Z] = position;
					next.M = first;
					current.M = second;
				}
			}

			// The backward pass starts from layer.MR and steps with W(), always counting both
			// orders.
			GRR previous = layer.MR;
			for (int remaining = layer.Count - 1; remaining > 0; remaining--)
			{
				GRR current = previous;
				previous = current.W();
				VAR first = (VAR) previous.M;
				VAR second = (VAR) current.M;

				if (useGroups && groupIds[first.Z] != groupIds[second.Z])
				{
					continue;
				}

				int before = 0;
				int after = 0;
				if (useInEdges)
				{
					before = CountInEdgeCrossings(first, first.KR, second, second.KR);
					after = CountInEdgeCrossings(second, second.KR, first, first.KR);
				}
				if (useOutEdges)
				{
					before += CountOutEdgeCrossings(first, first.OR, second, second.OR);
					after += CountOutEdgeCrossings(second, second.OR, first, first.OR);
				}

				if (before > after || (useInEdges && useOutEdges && before == after))
				{
					if (before > after)
					{
						improved = true;
					}
					int position = es[first.Z];
					es[first.Z] = es[second.Z];
					es[second.Z] = position;
					current.M = first;
					previous.M = second;
				}
			}

			return improved;
		}

		private void SortGroupsInAllLayers()
		{
			for (int i = 0; i < XR.Length; i++)
			{
				SortGroups(i, false, false);
			}
		}

		// moves nodes that lie between members of a group before or after the group
		private void SortGroups(int layerIndex, bool useInEdges, bool useOutEdges)
		{
			int[] groups = layerGroups[layerIndex];
			if (groups == null)
			{
				return;
			}

			FXR layer = XR[layerIndex];
			FXR members = new FXR();
			FXR strangers = new FXR();

			for (int g = 0; g < groups.Length; g++)
			{
				int group = groups[g];
				GRR first = null;
				GRR last = null;
				members.Clear();
				strangers.Clear();

				// first and last become the outermost members. With at most one member they are
				// equal, and the group is skipped.
				GRR cell = layer.WR;
				for (; cell != null; cell = cell.U())
				{
					if (IsInGroup(group, (VAR) cell.M))
					{
						first = last = cell;
						cell = cell.U();
						break;
					}
				}
				for (; cell != null; cell = cell.U())
				{
					if (IsInGroup(group, (VAR) cell.M))
					{
						last = cell;
					}
				}

				if (first == last)
				{
					continue;
				}

				// members receives every member cell from first to last, and strangers every other
				// cell between them; the entries are the layer's own cells.
				GRR inner = first;
				members.V(inner);
				for (inner = inner.U(); inner != last; inner = inner.U())
				{
					if (IsInGroup(group, (VAR) inner.M))
					{
						members.J(inner);
					}
					else
					{
						strangers.J(inner);
					}
				}
				members.J(inner);

				if (strangers.Count <= 0)
				{
					continue;
				}

				GRR[] cells = new GRR[strangers.Count];
				strangers.HR((Array) cells);
				int[] costs = new int[cells.Length];
				QTL.L(costs, int.MaxValue);

				// cost is EvaluateMove's before minus after, so a negative value favours the side
				// of first. split counts the strangers, in layer order, that go next to first; the
				// rest go next to last.
				int cost = EvaluateMove(group, layer, members, cells[cells.Length - 1], useInEdges, useOutEdges);
				bool negative = cost < 0;
				costs[cells.Length - 1] = cost;

				int split;
				bool adjust = true;
				// A single stranger goes by its sign. A negative cost for the last stranger sends
				// all strangers toward first. A non-negative first cost without both ends at zero
				// sends all toward last. Both ends at zero split evenly, so 4 strangers give 2 and
				// 2. Any other case is bisected.
				if (cells.Length == 1)
				{
					split = negative ? 1 : 0;
					adjust = false;
				}
				else if (negative)
				{
					split = cells.Length;
					adjust = false;
				}
				else
				{
					cost = EvaluateMove(group, layer, members, cells[0], useInEdges, useOutEdges);
					negative = cost < 0;
					costs[0] = cost;
					bool balanced = costs[0] == 0 && costs[cells.Length - 1] == 0;

					if (!negative && !balanced)
					{
						split = 0;
						adjust = false;
					}
					else if (balanced)
					{
						split = cells.Length / 2;
					}
					else
					{
						// Bisection for the boundary between negative and non-negative costs,
						// where a zero cost counts as negative in the left half; split becomes the
						// first index judged non-negative.
						int high = cells.Length - 1;
						int low = 0;
						while (high - low > 1)
						{
							int middle = low + (high - low) / 2;
							cost = EvaluateMove(group, layer, members, cells[middle], useInEdges, useOutEdges);
							costs[middle] = cost;
							bool moveLow = cost != 0 ? cost < 0 : middle < cells.Length / 2;
							if (moveLow)
							{
								low = middle;
							}
							else
							{
								high = middle;
							}
						}
						split = high;
					}
				}

				// If the stranger at split belongs to another group with a smaller id, split moves
				// to an edge of that group's run so the run stays on one side. When cost is at
				// most 0, split moves past the run, and goes back to the run's start only if the
				// run's costs sum above 0. Otherwise split moves to the run's start and goes past
				// it only if the run's costs sum below 0.
				if (adjust)
				{
					// keep nodes of another group together
					VAR pivot = (VAR) cells[split].M;
					int pivotGroup = groupIds[pivot.Z];
					if (pivotGroup != int.MinValue && pivotGroup < group)
					{
						if (cost <= 0)
						{
							while (split < cells.Length && IsInGroup(pivotGroup, (VAR) cells[split].M))
							{
								split++;
							}
							// int.MaxValue marks a cost not yet computed, so costs are evaluated
							// only when needed.
							if (costs[split - 1] == int.MaxValue)
							{
								costs[split - 1] = EvaluateMove(group, layer, members, cells[split - 1], useInEdges, useOutEdges);
							}
							if (costs[split - 1] >= 0)
							{
								int sum = 0;
								int k = split - 1;
								while (k >= 0 && IsInGroup(pivotGroup, (VAR) cells[k].M))
								{
									if (costs[k] == int.MaxValue)
									{
										costs[k] = EvaluateMove(group, layer, members, cells[k], useInEdges, useOutEdges);
									}
									sum += costs[k];
									k--;
								}
								if (sum > 0)
								{
									split = k + 1;
								}
							}
						}
						else
						{
							while (split > 0 && IsInGroup(pivotGroup, (VAR) cells[split - 1].M))
							{
								split--;
							}
							if (costs[split] == int.MaxValue)
							{
								costs[split] = EvaluateMove(group, layer, members, cells[split], useInEdges, useOutEdges);
							}
							if (costs[split] < 0)
							{
								int sum = 0;
								int k = split;
								while (k < cells.Length && IsInGroup(pivotGroup, (VAR) cells[k].M))
								{
									if (costs[k] == int.MaxValue)
									{
										costs[k] = EvaluateMove(group, layer, members, cells[k], useInEdges, useOutEdges);
									}
									sum += costs[k];
									k++;
								}
								if (sum < 0)
								{
									split = k;
								}
							}
						}
					}
				}

				// Strangers before split are reinserted against first via D, and the others
				// against last via Z, starting from the end.
				for (int k = 0; k < split; k++)
				{
					layer.DR(cells[k]);
					layer.D(cells[k], first);
				}
				for (int k = cells.Length - 1; k >= split; k--)
				{
					layer.DR(cells[k]);
					layer.Z(cells[k], last);
				}

				// es is renumbered so the next group of this layer sees the new order.
				UpdatePositions(layer);
			}
		}

		// crossings with the group members if the node is placed before the group
		// minus those if it is placed after the group
		private int EvaluateMove(int group, FXR layer, FXR members, GRR cell, bool useInEdges, bool useOutEdges)
		{
			// With neither side counted, every stranger costs 0; this is the case in
			// SortGroupsInAllLayers, whose calls therefore split strangers evenly.
			if (!useInEdges && !useOutEdges)
			{
				return 0;
			}

			int before = 0;
			int after = 0;

			VAR node = (VAR) cell.M;
			cell.W();
			GRR next = cell.U();
			// limit is the node's original position plus one. After the first move, the members
			// with es below it are the ones counted in the first phase.
			int limit = es[node.Z] + 1;

			// The node is moved against members.H via D, es and the neighbour lists are refreshed,
			// and crossings with group members are counted with the node first.
			layer.DR(cell);
			layer.D(cell, (GRR) members.H);
			UpdatePositions(layer);
			SortAdjacentEdges(node, useInEdges, useOutEdges);

			GRR member = members.WR;
			for (; es[((VAR) ((GRR) member.M).M).Z] < limit; member = member.U())
			{
				VAR other = (VAR) ((GRR) member.M).M;
				if (IsInGroup(group, other))
				{
					if (useInEdges)
					{
						before += CountInEdgeCrossings(node, node.KR, other, other.KR);
					}
					if (useOutEdges)
					{
						before += CountOutEdgeCrossings(node, node.OR, other, other.OR);
					}
				}
			}

			// Next it goes against members.LR via Z, and the remaining members are counted with
			// the node second.
			layer.DR(cell);
			layer.Z(cell, (GRR) members.LR);
			UpdatePositions(layer);
			SortAdjacentEdges(node, useInEdges, useOutEdges);

			for (; member != null; member = member.U())
			{
				VAR other = (VAR) ((GRR) member.M).M;
				if (IsInGroup(group, other))
				{
					if (useInEdges)
					{
						after += CountInEdgeCrossings(other, other.KR, node, node.KR);
					}
					if (useOutEdges)
					{
						after += CountOutEdgeCrossings(other, other.OR, node, node.OR);
					}
				}
			}

			// Finally it goes back via D against next. A stranger always lies strictly between two
			// members, so next is never null here.
			layer.DR(cell);
			layer.D(cell, next);
			UpdatePositions(layer);
			SortAdjacentEdges(node, useInEdges, useOutEdges);

			return before - after;
		}

		private void SortAdjacentEdges(VAR node, bool inEdges, bool outEdges)
		{
			// After the node moves, the neighbour lists that hold its edges are re-sorted: RA of
			// the Q end for ZR edges, and XA of the P end for QR edges.
			if (inEdges)
			{
				for (PXR ec = node.ZR(); ec.Q; ec.P())
				{
					ec.UR.Q.RA(FA);
				}
			}
			if (outEdges)
			{
				for (PXR ec = node.QR(); ec.Q; ec.P())
				{
					ec.UR.P.XA(DA);
				}
			}
		}

		private void UpdatePositions(FXR layer)
		{
			// Renumbers es from 0 upward in list order.
			int position = 0;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				es[((VAR) cell.M).Z] = position++;
			}
		}

		private bool IsInGroup(int group, VAR node)
		{
			// int.MinValue never matches, so a node marked with it belongs to no group.
			return group != int.MinValue && groupIds[node.Z] == group;
		}

		private object GetGroupId(VAR node)
		{
			// Looks up OA on every call and returns null when ez has no data for it.
			BXR provider = ez.IR(OA);
			if (provider != null)
			{
				return provider.O(node);
			}
			return null;
		}

		private int CountOutEdgeCrossings(VAR first, OXR firstEdges, VAR second, OXR secondEdges)
		{
			// Merge count with first as the left node. When first's current P end lies right of
			// second's, second's edge is passed; otherwise first's edge crosses every passed edge.
			// For P positions 2, 5 against 1, 3, this gives 1 + 2 = 3 crossings.
			int passed = 0;
			int crossings = 0;

			while (firstEdges != null && secondEdges != null)
			{
				int firstPosition = es[firstEdges.P.Z];
				int secondPosition = es[secondEdges.P.Z];

				// At equal P positions, a higher FR code on first's edge adds a crossing. On equal
				// codes, the TA ranks add one only when both are nonzero and first's is larger.
				if (FR != null && firstPosition == secondPosition)
				{
					int firstRank = FR[firstEdges.Z];
					int secondRank = FR[secondEdges.Z];
					if (firstRank > secondRank)
					{
						crossings++;
					}
					else if (firstRank == secondRank)
					{
						int firstWeight = TA[firstEdges.Z];
						int secondWeight = TA[secondEdges.Z];
						if (firstWeight != 0 && secondWeight != 0 && firstWeight > secondWeight)
						{
							crossings++;
						}
					}
				}

				if (firstPosition > secondPosition)
				{
					passed++;
					secondEdges = secondEdges.AR;
				}
				else
				{
					crossings += passed;
					firstEdges = firstEdges.AR;
				}
			}

			// Each of first's remaining edges crosses every passed edge of second.
			while (firstEdges != null)
			{
				crossings += passed;
				firstEdges = firstEdges.AR;
			}

			return crossings;
		}

		private int CountInEdgeCrossings(VAR first, OXR firstEdges, VAR second, OXR secondEdges)
		{
			// Same merge over the KR lists, using the Q ends, with GR and DR breaking ties.
			int passed = 0;
			int crossings = 0;

			while (firstEdges != null && secondEdges != null)
			{
				int firstPosition = es[firstEdges.Q.Z];
				int secondPosition = es[secondEdges.Q.Z];

				if (GR != null && firstPosition == secondPosition)
				{
					int firstRank = GR[firstEdges.Z];
					int secondRank = GR[secondEdges.Z];
					if (firstRank > secondRank)
					{
						crossings++;
					}
					else if (firstRank == secondRank)
					{
						int firstWeight = DR[firstEdges.Z];
						int secondWeight = DR[secondEdges.Z];
						if (firstWeight != 0 && secondWeight != 0 && firstWeight > secondWeight)
						{
							crossings++;
						}
					}
				}

				if (firstPosition > secondPosition)
				{
					passed++;
					secondEdges = secondEdges.LR;
				}
				else
				{
					crossings += passed;
					firstEdges = firstEdges.LR;
				}
			}

			while (firstEdges != null)
			{
				crossings += passed;
				firstEdges = firstEdges.LR;
			}

			return crossings;
		}

		/// <summary>
		/// Whether groups of nodes within a layer are kept together.
		/// </summary>
		/// <remarks>The value is determined anew from the graph each time the algorithm runs.</remarks>
		public virtual bool AG
		{
			get
			{
				return useGroups;
			}
			set
			{
				useGroups = value;
			}
		}

		/// <summary>
		/// The number of additional passes that are run to find a better sequence.
		/// </summary>
		/// <value>The maximum number of additional passes</value>
		/// <remarks>Defaults to <c>40</c>.</remarks>
		public virtual int LG
		{
			// JC reads this as the cap on restart iterations; 0 or less turns restarts off.
			get
			{
				return maximumIterations;
			}
			set
			{
				maximumIterations = value;
			}
		}

		// compares constraint ranks, then constraint weights; 0 if undecided
		private static int CompareConstraints(int[] ranks, int[] weights, int first, int second)
		{
			// A positive weight sorts before a zero weight. Weights 3 and 0 give -1, 2 and 5 go
			// through MWR.J, and two zeros give 0.
			int result = MWR.J(ranks[first], ranks[second]);
			if (result != 0)
			{
				return result;
			}

			int firstWeight = weights[first];
			int secondWeight = weights[second];
			if (firstWeight > 0)
			{
				return secondWeight > 0 ? MWR.J(firstWeight, secondWeight) : -1;
			}
			return secondWeight > 0 ? 1 : 0;
		}

		private sealed class WeightComparer : IComparer
		{
			private readonly YSR owner;

			public WeightComparer(YSR owner)
			{
				this.owner = owner;
			}

			public int Compare(object a, object b)
			{
				// Orders nodes by their nodeWeights entry, the key that HC, NC and JC's shuffle
				// write.
				return MWR.J(owner.nodeWeights[((VAR) a).Z], owner.nodeWeights[((VAR) b).Z]);
			}
		}

		private sealed class SourceWeightComparer : IComparer
		{
			private readonly YSR owner;

			public SourceWeightComparer(YSR owner)
			{
				this.owner = owner;
			}

			public int Compare(object a, object b)
			{
				// Uses DOL.R of the weights of the Q ends; RandomizeEdgeOrder writes those weights
				// right before this comparer is used.
				return MWR.J(DOL.R(owner.nodeWeights[((OXR) a).Q.Z]), DOL.R(owner.nodeWeights[((OXR) b).Q.Z]));
			}
		}

		private sealed class TargetWeightComparer : IComparer
		{
			private readonly YSR owner;

			public TargetWeightComparer(YSR owner)
			{
				this.owner = owner;
			}

			public int Compare(object a, object b)
			{
				return MWR.J(DOL.R(owner.nodeWeights[((OXR) a).P.Z]), DOL.R(owner.nodeWeights[((OXR) b).P.Z]));
			}
		}

		private sealed class LayerFiller : YN
		{
			private readonly YSR owner;

			public LayerFiller(YSR owner)
			{
				this.owner = owner;
			}

			protected override void XR(VAR node, int number)
			{
				// put the node into its layer
				int layer = owner.layering.F(node);
				// Appends in visit order; number is not used.
				owner.XR[layer].J(node);
			}
		}

		internal class GSR : IComparer
		{
			private readonly YSR R;

			internal GSR(YSR R)
			{
				this.R = R;
			}

			public virtual int Compare(object o1, object o2)
			{
				OXR e1 = (OXR) o1;
				OXR e2 = (OXR) o2;

				// Keys are checked in turn until one differs: es of the Q ends, GR/DR constraints,
				// es of the P ends, then FR/TA constraints.
				int result = MWR.J(R.es[e1.Q.Z], R.es[e2.Q.Z]);
				if (result != 0)
				{
					return result;
				}

				result = CompareConstraints(R.GR, R.DR, e1.Z, e2.Z);
				if (result != 0)
				{
					return result;
				}

				result = MWR.J(R.es[e1.P.Z], R.es[e2.P.Z]);
				if (result != 0)
				{
					return result;
				}

				return CompareConstraints(R.FR, R.TA, e1.Z, e2.Z);
			}
		}

		internal class FSR : IComparer
		{
			private readonly YSR R;

			internal FSR(YSR R)
			{
				this.R = R;
			}

			public virtual int Compare(object o1, object o2)
			{
				OXR e1 = (OXR) o1;
				OXR e2 = (OXR) o2;

				// Like GSR with the ends swapped: es of the P ends, FR/TA, es of the Q ends, then
				// GR/DR.
				int result = MWR.J(R.es[e1.P.Z], R.es[e2.P.Z]);
				if (result != 0)
				{
					return result;
				}

				result = CompareConstraints(R.FR, R.TA, e1.Z, e2.Z);
				if (result != 0)
				{
					return result;
				}

				result = MWR.J(R.es[e1.Q.Z], R.es[e2.Q.Z]);
				if (result != 0)
				{
					return result;
				}

				return CompareConstraints(R.GR, R.DR, e1.Z, e2.Z);
			}
		}

		internal class DSR : IComparer
		{
			private readonly YSR R;

			internal DSR(YSR R)
			{
				this.R = R;
			}

			public virtual int Compare(object o1, object o2)
			{
				OXR e1 = (OXR) o1;
				OXR e2 = (OXR) o2;

				// Constraint ranks come before es here: GR/DR, es of the P ends, then FR/TA, with
				// no Q-end key.
				int result = CompareConstraints(R.GR, R.DR, e1.Z, e2.Z);
				if (result != 0)
				{
					return result;
				}

				result = MWR.J(R.es[e1.P.Z], R.es[e2.P.Z]);
				if (result != 0)
				{
					return result;
				}

				return CompareConstraints(R.FR, R.TA, e1.Z, e2.Z);
			}
		}

		internal class ZSR : IComparer
		{
			private readonly YSR R;

			internal ZSR(YSR R)
			{
				this.R = R;
			}

			public virtual int Compare(object o1, object o2)
			{
				OXR e1 = (OXR) o1;
				OXR e2 = (OXR) o2;

				// FR/TA first, then es of the Q ends, then GR/DR.
				int result = CompareConstraints(R.FR, R.TA, e1.Z, e2.Z);
				if (result != 0)
				{
					return result;
				}

				result = MWR.J(R.es[e1.Q.Z], R.es[e2.Q.Z]);
				if (result != 0)
				{
					return result;
				}

				return CompareConstraints(R.GR, R.DR, e1.Z, e2.Z);
			}
		}

		internal class QSR : IComparer
		{
			/// <summary>
			/// R chooses ez.FS over ez.DS, and L the R coordinate over the L coordinate; they come
			/// from the constructor's second and third arguments.
			/// </summary>
			internal bool R;
			internal bool L;

			private readonly YSR S;

			internal QSR(YSR R, bool L, bool S)
			{
				this.S = R;
				this.R = L;
				this.L = S;
			}

			public virtual int Compare(object o1, object o2)
			{
				// The arguments are taken in swapped order, which reverses the order MWR.J alone
				// would give.
				OXR e1 = (OXR) o2;
				OXR e2 = (OXR) o1;

				if (R)
				{
					if (L)
					{
						return MWR.J(S.ez.FS(e1).R, S.ez.FS(e2).R);
					}
					else
					{
						return MWR.J(S.ez.FS(e1).L, S.ez.FS(e2).L);
					}
				}
				else
				{
					if (L)
					{
						return MWR.J(S.ez.DS(e1).R, S.ez.DS(e2).R);
					}
					else
					{
						return MWR.J(S.ez.DS(e1).L, S.ez.DS(e2).L);
					}
				}
			}
		}
	}
}
