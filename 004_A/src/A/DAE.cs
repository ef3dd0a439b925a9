/*
 * Chooses, for each edge end at a node, one of the paths available at that node, and records the
 * choice as a side rule and, when the path's H flag is set, as an end point. NE builds a min-cost
 * flow network per node and stores each node's assigned path set in _nodePaths, or null when the
 * flow could not honor every rule. The per-node PE then does one of three things: it spreads those
 * stored paths over four side groups in edge order, it runs AssignSides (greedy start, Anneal,
 * ImproveBySwaps, all scored by Evaluate) when candidates are ambiguous or incomplete, or it
 * applies each edge's single candidate. The public PE sets _startTime and _withinTimeLimit, which
 * bound the search time through HasTimeLeft.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// Assigns the edges at a node to the paths of the node, first by a min-cost flow and then,
	/// if needed, by a randomized local search that penalizes crossings and overloaded paths.
	/// </summary>
	public class DAE : QTE
	{
		/// <summary>
		/// Cost of the direct edge-to-sink arc in AssignByFlow. Flow takes it only when no path arc
		/// can carry the edge, and the result pass marks the node infeasible when flow crosses an
		/// arc costing this much or more.
		/// </summary>
		const double costForExpansionMetro = 100000.0;

		/// <summary>
		/// Cap applied through Math.Min to every path and arc cost in AssignByFlow, so those costs
		/// stay below costForExpansionMetro.
		/// </summary>
		const double costForExpansion = 1000.0;

		const double spineDistance = 5.0;

		const double temperature = 0.01;

		const bool recurrences = false;

		/// <summary>
		/// Millisecond stamp from MAC.T, taken in the public PE; HasTimeLeft measures elapsed time
		/// against it.
		/// </summary>
		long _startTime;
		/// <summary>
		/// Latched false by HasTimeLeft once the budget is spent; after that, graphs with 10 or
		/// more SS get false without the clock being read again.
		/// </summary>
		bool _withinTimeLimit;
		/// <summary>
		/// Maps each node to the set of paths its flow assigned, or to null when that flow was
		/// infeasible; NE fills it and the per-node PE reads it.
		/// </summary>
		IEE _nodePaths;

		/// <summary>
		/// Added once per crossing pair in Evaluate.
		/// </summary>
		double _crossingCost = 10.0;
		/// <summary>
		/// Weight in GetCost, multiplied by 6 for ends whose path lacks the side mask.
		/// </summary>
		double _directionCost = 1.0;
		/// <summary>
		/// Added in Evaluate per edge above a path node's capacity, e.g. load 3 on capacity 1 adds
		/// 200.
		/// </summary>
		double _overloadCost = 100.0;

		/// <summary>
		/// Rounds and step factor passed to Anneal while time remains; when it has run out, Anneal
		/// gets 1 and 1.
		/// </summary>
		int _iterations = 20;
		int _stepsPerNode = 5;

		/// <summary>
		/// Int64.MaxValue switches the time limit off: HasTimeLeft then returns true without
		/// reading the clock.
		/// </summary>
		long _maxRuntimeInMilliseconds = Int64.MaxValue;

		bool _deterministic = true;

		/// <summary>
		/// S(RHE) compares rules by reference against exactly these eight instances, and GetRule
		/// returns them, so rules from GetRule are recognized by S.
		/// </summary>
		static readonly RHE Side2 = new RHE((DME)2, false);
		static readonly RHE Side1 = new RHE((DME)1, false);
		static readonly RHE Side8 = new RHE((DME)8, false);
		static readonly RHE Side4 = new RHE((DME)4, false);
		static readonly RHE Side2Fixed = new RHE((DME)2, true);
		static readonly RHE Side1Fixed = new RHE((DME)1, true);
		static readonly RHE Side8Fixed = new RHE((DME)8, true);
		static readonly RHE Side4Fixed = new RHE((DME)4, true);

		internal virtual long FE()
		{
			return _maxRuntimeInMilliseconds;
		}

		internal virtual void VE(long value)
		{
			_maxRuntimeInMilliseconds = value;
		}

		/// <summary>
		/// Whether the randomized search uses a fixed seed. Default setting is <see langword="true" />.
		/// </summary>
		public virtual bool AE
		{
			get { return _deterministic; }
			set { _deterministic = value; }
		}

		public virtual double IE
		{
			get { return _directionCost; }
			set { _directionCost = value; }
		}

		public virtual double ZE
		{
			get { return _crossingCost; }
			set { _crossingCost = value; }
		}

		public virtual double QE
		{
			get { return _overloadCost; }
			set { _overloadCost = value; }
		}

		internal virtual int ME()
		{
			return _iterations;
		}

		internal virtual void DE(int value)
		{
			_iterations = value;
		}

		internal virtual int JE()
		{
			return _stepsPerNode;
		}

		internal virtual void HE(int value)
		{
			_stepsPerNode = value;
		}

		/// <summary>
		/// True when both ends of the edge give the same M value in the layout data.
		/// </summary>
		static bool EndsInSameGroup(ABE edge, GVE layoutData)
		{
			return layoutData.T(edge.O).M == layoutData.T(edge.G).M;
		}

		bool IsOrthogonal(EHE path)
		{
			// TE values 0 and 2 test MME.S or MME.T, values 1 and 3 test MME.L or MME.P, and any
			// other value gives false.
			switch ((sbyte)TE)
			{
				case 0:
				case 2:
					return path.D(MME.S) || path.D(MME.T);
				case 1:
				case 3:
					return path.D(MME.L) || path.D(MME.P);
			}
			return false;
		}

		/// <summary>
		/// Tests the side mask of the opposite role: the target mask at a source end and the source
		/// mask at a target end.
		/// </summary>
		bool LacksSideMask(bool atSource, EHE path)
		{
			return !path.D((MME)GetSideMask(!atSource));
		}

		/// <summary>
		/// Maps an orientation to a single direction bit, with a different bit for source and
		/// target ends; for example orientation 1 gives 4 at the source and 8 at the target.
		/// Orientations other than 1 to 3 use the default case.
		/// </summary>
		static int GetPreferredDirection(sbyte orientation, bool atSource)
		{
			if (atSource)
			{
				switch (orientation)
				{
					case 1:
						return 4;
					case 2:
						return 1;
					case 3:
						return 8;
					default:
						return 2;
				}
			}
			switch (orientation)
			{
				case 1:
					return 8;
				case 2:
					return 2;
				case 3:
					return 4;
				default:
					return 1;
			}
		}

		bool HasPreferredDirection(bool atSource, EHE path)
		{
			return path.D((MME)GetPreferredDirection((sbyte)TE, atSource));
		}

		/// <summary>
		/// Returns false at the first pair of mapped paths, reached over node.JE(), whose J values
		/// differ. Nodes with zero or one mapped path count as uniform.
		/// </summary>
		static bool HaveUniformType(KSE node, OBE paths)
		{
			EHE first = null;
			for (YBE it = node.JE(); it.O; it.G())
			{
				EHE path = (EHE)paths.Q(it.PE.G);
				if (path != null)
				{
					if (first != null && first.J != path.J)
					{
						return false;
					}
					first = path;
				}
			}
			return true;
		}

		/// <summary>
		/// Whether more than one path reached from the node shares a direction with the given mask.
		/// </summary>
		bool HasMultipleOfDirection(KSE node, OBE paths, int mask)
		{
			// Matches are counted as they are added, and the scan returns as soon as a second one
			// is found.
			QVC found = new IAC(8);
			for (YBE it = node.JE(); it.O; it.G())
			{
				EHE path = (EHE)paths.Q(it.PE.G);
				if (path != null)
				{
					int direction = (int)path.EE(TE);
					if ((mask & direction) != 0)
					{
						found.M(path);
					}
					if (found.Count > 1)
					{
						return true;
					}
				}
			}
			return false;
		}

		static bool IsSimpleDirection(EHE path)
		{
			// Only the four single-bit values 1, 2, 4 and 8 of J count as simple.
			int i = (int)path.J;
			return i == 4 || i == 8 || i == 1 || i == 2;
		}

		/// <summary>
		/// The cost of attaching an edge end to the given path.
		/// </summary>
		double GetCost(EHE path, bool atSource, bool preferred, bool sameGroup, bool reversed)
		{
			// The base cost is 0.5 when H is set and 0 otherwise; each branch below adds to it.
			double retval = (path.H ? 0.5 : 0.0);
			if (sameGroup)
			{
				// With reversed false, this first tests the source-side preferred direction, so a
				// path matching it costs base+2 and one matching only the target-side direction
				// costs base+4.
				if (HasPreferredDirection(!reversed, path))
				{
					return retval + 2.0;
				}
				if (HasPreferredDirection(reversed, path))
				{
					return retval + 4.0;
				}
				return retval;
			}
			if (LacksSideMask(atSource, path))
			{
				// Example: H set, preferred true, IE 1 gives 0.5 + 3 + 6 = 9.5; with preferred
				// false it gives 11.5.
				return retval + (preferred ? 3 : 5) + 6.0 * IE;
			}
			if (!HasPreferredDirection(atSource, path))
			{
				return retval + 1.0;
			}
			return retval;
		}

		bool IsNearRule(EHE path, RHE rule, RY point)
		{
			if (!rule.W && (int)path.EE(TE) != (int)rule.J)
			{
				return false;
			}
			if (!rule.D)
			{
				return true;
			}
			return path.SE(TE, LE) - point.T < temperature && path.CE(TE, LE) - point.R < temperature;
		}

		/// <summary>
		/// Walks the entries of the node's THE and keeps each entry's path T that matches the rule;
		/// the result is a new, possibly empty, IES.
		/// </summary>
		DES FilterPaths(THE path, RHE rule, RY point)
		{
			IES t = new IES();
			for (HG it = path.V; it.I; )
			{
				EHE curedge = ((THE.PHE)it.Z()).T;
				if (MatchesRule(curedge, rule, point))
				{
					t.M(curedge);
				}
			}
			return t;
		}

		/// <summary>
		/// Gets the point of the given edge end.
		/// </summary>
		static RY GetEndPoint(ABE edge, bool atSource, FZE graph)
		{
			if (atSource)
			{
				return graph.ZC(edge).I;
			}
			else
			{
				return graph.ZC(edge).Z;
			}
		}

		bool MatchesRule(EHE path, RHE rule, RY point)
		{
			// Coordinates are only read when H is set, so 0.0 stands in for paths without it.
			int direction = (int)path.EE(TE);
			double first = path.H ? path.SE(TE, LE) : 0.0;
			double second = path.H ? path.CE(TE, LE) : 0.0;
			// With rule.D set, the path needs H and coordinates exactly equal to the point's S and
			// P, with no tolerance.
			if (rule.D)
			{
				if (!path.H || first != point.S || second != point.P)
				{
					return false;
				}
			}
			// rule.W accepts any direction; otherwise the path's EE direction must equal rule.J.
			if (rule.W)
			{
				return true;
			}
			return direction == (int)rule.J;
		}

		DES FilterPaths(DES paths, RHE rule, RY point)
		{
			IES t = new IES();
			for (HG it = paths.HE(); it.I; )
			{
				EHE curedge = (EHE)it.Z();
				if (MatchesRule(curedge, rule, point))
				{
					t.M(curedge);
				}
			}
			return t;
		}

		/// <summary>
		/// result: all paths that are compatible with the rule of the given edge end
		/// </summary>
		DES GetCandidatePaths(ABE edge, bool atSource, GVE layoutData, FZE graph)
		{
			UVE e = layoutData.L(edge);
			RHE rule = atSource ? e.J : e.O;
			RY point = GetEndPoint(edge, atSource, graph);
			DES t = atSource ? e.H : e.G;
			THE path = GetPath(atSource ? edge.O : edge.G, graph);
			if (rule == null)
			{
				return t;
			}
			if (t != null)
			{
				return FilterPaths(t, rule, point);
			}
			if (path == null)
			{
				return null;
			}
			return FilterPaths(path, rule, point);
		}

		static THE GetPath(KSE node, FZE graph)
		{
			// Looks the node up in the graph map registered under THE.S; gives null when that map
			// or the entry is missing.
			OBE M = graph.RE(THE.S);
			if (M != null)
			{
				return (THE)M.Q(node);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Network: source to one node per edge end (capacity 1, cost 0), then to candidate or
		/// spine path nodes (capacity 1, GetCost), then to sink. Each edge node also has a costly
		/// direct arc to sink. After MEE.S, the first arc with flow out of each edge node decides
		/// that edge's path.
		/// </summary>
		void AssignByFlow(KSE node, FZE graph, GVE layoutData, YVE acceptor)
		{
			zaldaNia.jalsaTro.Algorithms.Graph internalGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			KSE source = internalGraph.IE();
			KSE sink = internalGraph.IE();
			XBE capacities = TJC.R();
			XBE costs = TJC.R();
			IEE nodePaths = TJC.L();
			VSE spineNodes = new VSE();
			THE spinePath = GetPath(node, graph);
			if (spinePath != null)
			{
				for (HG it = spinePath.V; it.I; )
				{
					THE.PHE entry = (THE.PHE)it.Z();
					KSE pathNode = internalGraph.IE();
					// A spine node maps to the entry's path T, and its sink arc has capacity
					// entry.R, so at most that many edges can use it.
					nodePaths.H(pathNode, entry.T);
					spineNodes.M(pathNode);
					ABE toSink = internalGraph.ZE(pathNode, sink);
					capacities.G(toSink, entry.R);
					// The cost grows with BE: BE 2 gives 6 × (1 + 2) = 18, and costs reaching 1000
					// are capped.
					costs.O(toSink, Math.Min(costForExpansion, 6.0 * (1.0 + entry.T.BE)));
				}
			}
			bool feasible = true;
			XBE edgeNodes = TJC.R();
			for (YBE edges = node.ME(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				UVE edgeData = layoutData.L(edge);
				bool preferred = edgeData.EE;
				bool atSource = edge.O.Equals(node);
				bool sameGroup = EndsInSameGroup(edge, layoutData);
				bool reversed = edgeData.CE;
				DES given = atSource ? edgeData.H : edgeData.G;
				// When spineNodes.G holds and the stored set is null or has G set, this end gets
				// no edge node; the result pass then skips it.
				if (spineNodes.G && (given == null || given.G))
				{
					continue;
				}
				DES candidates = GetCandidatePaths(edge, atSource, layoutData, graph);
				bool hasCandidates = candidates != null && !candidates.G;
				bool hasRule = atSource ? edgeData.J != null : edgeData.O != null;
				// An end with a rule but no candidate makes the whole node infeasible, so
				// _nodePaths gets null for it, yet the remaining edges are still built.
				if (hasRule && !hasCandidates)
				{
					feasible = false;
					continue;
				}
				KSE edgeNode = internalGraph.IE();
				edgeNodes.H(edge, edgeNode);
				ABE fromSource = internalGraph.ZE(source, edgeNode);
				capacities.G(fromSource, 1);
				costs.O(fromSource, 0.0);
				ABE flowEdge = internalGraph.ZE(edgeNode, sink);
				capacities.G(flowEdge, 1);
				costs.O(flowEdge, costForExpansionMetro);
				IVC candidateNodes = new VAC();
				if (hasCandidates)
				{
					for (HG it = candidates.HE(); it.I; )
					{
						EHE candidate = (EHE)it.Z();
						// IAE keys compare by reference, so one path reached from several edges
						// shares one candidate node. That node's sink arc has unbounded capacity.
						KSE candidateNode = (KSE)candidateNodes.M(IAE.S(candidate));
						if (candidateNode == null)
						{
							candidateNode = internalGraph.IE();
							candidateNodes.D(IAE.S(candidate), candidateNode);
							nodePaths.H(candidateNode, candidate);
							flowEdge = internalGraph.ZE(candidateNode, sink);
							capacities.G(flowEdge, int.MaxValue);
							costs.O(flowEdge, Math.Min(costForExpansion, 6.0 * (1.0 + candidate.BE)));
						}
						flowEdge = internalGraph.ZE(edgeNode, candidateNode);
						capacities.G(flowEdge, 1);
						costs.O(flowEdge, Math.Min(costForExpansion, GetCost(candidate, atSource, preferred, sameGroup, reversed)));
					}
				}
				if (spineNodes.G)
				{
					continue;
				}
				// Links the edge to every spine node when it has no candidates, or to those spine
				// paths that are also among its candidates; such a duplicate candidate node is
				// handed to internalGraph.QE when PS holds for it.
				for (REE it = spineNodes.OS(); it.O; it.G())
				{
					KSE spineNode = it.RE;
					EHE spineEdge = (EHE)nodePaths.Q(spineNode);
					KSE duplicate = (KSE)candidateNodes.M(IAE.S(spineEdge));
					if (!hasCandidates || duplicate != null)
					{
						flowEdge = internalGraph.ZE(edgeNode, spineNode);
						capacities.G(flowEdge, 1);
						costs.O(flowEdge, Math.Min(costForExpansion, GetCost(spineEdge, atSource, preferred, sameGroup, reversed)));
						if (duplicate != null && internalGraph.PS(duplicate))
						{
							internalGraph.QE(duplicate);
						}
					}
				}
			}
			XBE flow = TJC.R();
			// MEE.S fills flow with the per-arc flow from source to sink over capacities and
			// costs.
			MEE.S(internalGraph, source, sink, capacities, costs, flow, null);
			IES assigned = new IES();
			for (YBE edges = node.ME(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				KSE edgeNode = (KSE)edgeNodes.Q(edge);
				// Edge ends skipped while building have no edge node and get neither a path nor a
				// rule here.
				if (edgeNode == null)
				{
					continue;
				}
				bool atSource = edge.O.Equals(node);
				for (YBE it = edgeNode.JE(); it.O; it.G())
				{
					if (flow.J(it.PE) <= 0)
					{
						continue;
					}
					// Flow over the direct sink arc means no path took the edge, so the node's
					// result is discarded as infeasible.
					if (!(costs.D(it.PE) < costForExpansionMetro))
					{
						feasible = false;
						break;
					}
					EHE path = (EHE)nodePaths.Q(it.PE.G);
					assigned.M(path);
					// The path is always recorded in assigned, but a rule is written only for
					// paths lacking the side mask, for simple-direction paths when all paths
					// around the edge node share one J, or for same-group edges on an IsOrthogonal
					// path.
					if (LacksSideMask(atSource, path)
						|| (IsSimpleDirection(path) && HaveUniformType(edgeNode, nodePaths))
						|| (EndsInSameGroup(edge, layoutData) && IsOrthogonal(path)))
					{
						// Exact means the path has H and no other path around the edge node shares
						// its direction; only then is the end point moved to the path's
						// coordinates and a Fixed rule used.
						bool exact = path.H && !HasMultipleOfDirection(edgeNode, nodePaths, (int)path.EE(TE));
						if (exact)
						{
							double x = path.SE(TE, LE);
							double y = path.CE(TE, LE);
							if (atSource)
							{
								graph.HN(edge, new RY(x, y));
							}
							else
							{
								graph.UN(edge, new RY(x, y));
							}
						}
						acceptor.MS(edge, atSource, GetRule(path, atSource, exact));
					}
					break;
				}
			}
			if (feasible)
			{
				_nodePaths.H(node, assigned);
			}
			else
			{
				_nodePaths.H(node, null);
			}
		}

		public override void NE(FZE internalGraph1, WVE iLayouter, GVE iLayouterData, YVE dataAcceptor)
		{
			// Reset on each run, so results from earlier graphs cannot leak into the per-node PE.
			_nodePaths = TJC.L();
			REE i = internalGraph1.IS();
			while (i.O) 
			{
				AssignByFlow(i.RE, internalGraph1, iLayouterData, dataAcceptor);
				i.G();
			}
		}

		internal static bool S(RHE rule)
		{
			// Null gives false; any other rule gives true only if it is one of the eight static
			// instances, even when another rule has equal content.
			if (rule != null)
			{
				if (ReferenceEquals(rule, Side1Fixed) || ReferenceEquals(rule, Side1) || ReferenceEquals(rule, Side2Fixed)
					|| ReferenceEquals(rule, Side2) || ReferenceEquals(rule, Side8Fixed) || ReferenceEquals(rule, Side8)
					|| ReferenceEquals(rule, Side4Fixed) || ReferenceEquals(rule, Side4))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the graph's THE map for AssignSides; being virtual, a subclass may supply
		/// another map.
		/// </summary>
		protected virtual OBE UE(FZE w)
		{
			return w.RE(THE.S);
		}

		/// <summary>
		/// Gives null when there is no map or the node has no THE, which makes AssignSides skip the
		/// cursor pass.
		/// </summary>
		static THE.SHE GetPathCursor(OBE paths, KSE node)
		{
			if (paths != null)
			{
				THE curpath = (THE)paths.Q(node);
				if (curpath != null)
				{
					return curpath.I();
				}
			}
			return null;
		}

		public override void PE(FZE internalGraph, WVE iLayouter, GVE iLayouterData, YVE dataAcceptor)
		{
			// Starts the clock for HasTimeLeft and clears the time-out latch before base
			// processing, so each run gets a fresh budget.
			_startTime = MAC.T();
			_withinTimeLimit = true;
			base.PE(internalGraph, iLayouter, iLayouterData, dataAcceptor);
		}

		protected override void PE(KSE node, IComparer inComparer, IComparer outComparer, FZE graph, GVE layoutData, YVE acceptor)
		{
			// Nothing is done for a node whose KE is 0.
			if (node.KE == 0)
			{
				return;
			}
			int pathCount = 0;
			int extraPaths = 0;
			// pathCount sums candidate counts over the node's edge ends, and extraPaths counts
			// candidates beyond the first; ends with 1, 0 and 2 candidates give pathCount 3 and
			// extraPaths 1.
			for (YBE it = node.ME(); it.O; it.G())
			{
				ABE edge = it.PE;
				DES paths = GetCandidatePaths(edge, edge.O.Equals(node), layoutData, graph);
				if (paths != null)
				{
					int count = paths.Count;
					pathCount += count;
					if (count > 1)
					{
						extraPaths += count - 1;
					}
				}
			}
			// In edges are sorted by inComparer; out edges by outComparer, followed by WE() on the
			// list.
			ABE[] inEdges = new UBE(node.DE()).YS();
			TLE.Z(inEdges, inComparer);
			UBE outList = new UBE(node.JE());
			outList.XE(outComparer);
			outList.WE();
			ABE[] outEdges = outList.YS();

			// The stored flow result is used only when no end has candidates and the stored set
			// holds exactly node.KE paths.
			if (pathCount == 0 && _nodePaths != null && _nodePaths.Q(node) != null)
			{
				DES assigned = (DES)_nodePaths.Q(node);
				if (assigned.Count != node.KE)
				{
					return;
				}
				// Groups are indexed by S(1, 2, 1, 4, 8, 2, path), which gives direction 1 group
				// 0, direction 4 group 1, direction 2 group 2 and direction 8 group 3; paths
				// without a simple J go to others.
				IES[] groups = new IES[4];
				for (int i = 0; i < 4; i++)
				{
					groups[i] = new IES();
				}
				MBE others = new MBE();
				for (HG it = assigned.HE(); it.I; )
				{
					EHE path = (EHE)it.Z();
					if (IsSimpleDirection(path))
					{
						groups[S(1, 2, 1, 4, 8, 2, path)].M(path);
					}
					else
					{
						others.M(path);
					}
				}
				// Room is made for the in edges not covered by group 0: first by moving others
				// into group 0, then by shrinking the larger of thirdCount and firstCount.
				// Example: 3 in edges, group 0 holding 1, no others, 2 paths in group 1 and 2 in
				// group 3: firstCount drops to 1, then thirdCount to 1.
				int thirdCount = groups[3].Count;
				int firstCount = groups[1].Count;
				int remaining = inEdges.Length - groups[0].Count;
				while (remaining > 0)
				{
					if (!others.G)
					{
						groups[0].M(others.BE());
					}
					else if (thirdCount <= firstCount)
					{
						firstCount--;
					}
					else
					{
						thirdCount--;
					}
					remaining--;
				}
				// Leftover others join group 2.
				if (!others.G)
				{
					groups[2].D(others);
				}
				// Each group is sorted by QAE with its own index, which sets the coordinate and
				// direction of the order.
				for (int i = 0; i < groups.Length; i++)
				{
					PAC.S(groups[i], new QAE(this, i));
				}
				int inIndex = 0;
				// In edges take, in order, the tail of group 3 beyond thirdCount, all of group 0,
				// then group 1 from its start until every in edge has a path.
				for (int i = thirdCount; i < groups[3].Count; i++)
				{
					ApplyPath(graph, inEdges[inIndex++], (EHE)groups[3].NS(i), false, acceptor);
				}
				for (HG it = groups[0].HE(); it.I; )
				{
					ApplyPath(graph, inEdges[inIndex++], (EHE)it.Z(), false, acceptor);
				}
				int firstIndex = 0;
				while (inIndex < inEdges.Length)
				{
					ApplyPath(graph, inEdges[inIndex++], (EHE)groups[1].NS(firstIndex++), false, acceptor);
				}
				int outIndex = 0;
				// Out edges take the rest of group 1, then group 2, then group 3 from its start
				// while out edges remain.
				for (int i = firstIndex; i < groups[1].Count; i++)
				{
					ApplyPath(graph, outEdges[outIndex++], (EHE)groups[1].NS(i), true, acceptor);
				}
				for (HG it = groups[2].HE(); it.I; )
				{
					ApplyPath(graph, outEdges[outIndex++], (EHE)it.Z(), true, acceptor);
				}
				for (HG it = groups[3].HE(); it.I && outIndex < outEdges.Length; )
				{
					ApplyPath(graph, outEdges[outIndex++], (EHE)it.Z(), true, acceptor);
				}
				return;
			}

			// Several candidates for some end, or a total that differs from node.KE, needs the
			// search in AssignSides.
			if (extraPaths > 0 || pathCount != node.KE)
			{
				AssignSides(node, inEdges, outEdges, graph, layoutData, acceptor);
				return;
			}
			if (pathCount <= 0)
			{
				return;
			}
			// From here every counted end has exactly one candidate, so the first candidate is
			// applied directly.
			for (int i = 0; i < inEdges.Length; i++)
			{
				ABE edge = inEdges[i];
				DES paths = GetCandidatePaths(edge, false, layoutData, graph);
				if (paths != null && paths.Count > 0)
				{
					ApplyPath(graph, edge, (EHE)paths.HE().Z(), false, acceptor);
				}
			}
			for (int i = 0; i < outEdges.Length; i++)
			{
				ABE edge = outEdges[i];
				DES paths = GetCandidatePaths(edge, true, layoutData, graph);
				if (paths != null && paths.Count > 0)
				{
					ApplyPath(graph, edge, (EHE)paths.HE().Z(), true, acceptor);
				}
			}
		}

		/// <summary>
		/// Builds a bipartite graph whose arcs run from path nodes to edge nodes, one arc per
		/// allowed choice with cost BE. The cheapest arc per edge is the start, which Anneal and,
		/// time allowing, ImproveBySwaps improve; the chosen paths are then applied. The edges
		/// array holds the in edges first, then the out edges.
		/// </summary>
		void AssignSides(KSE node, ABE[] inEdges, ABE[] outEdges, FZE graph, GVE layoutData, YVE acceptor)
		{
			zaldaNia.jalsaTro.Algorithms.Graph assignment = new zaldaNia.jalsaTro.Algorithms.Graph();
			ABE[] edges = new ABE[inEdges.Length + outEdges.Length];
			Array.Copy(inEdges, 0, edges, 0, inEdges.Length);
			Array.Copy(outEdges, 0, edges, inEdges.Length, outEdges.Length);
			int targetMask = GetSideMask(true);
			int sourceMask = GetSideMask(false);
			XBE costs = assignment.BC();
			ABE[] chosen = new ABE[edges.Length];
			IEE nodePaths = assignment.XS();
			IVC pathNodes = new VAC();
			IES spineEntries = new IES();
			IES pathNodeList = new IES();
			// Spine entries map to their THE.PHE entry rather than to the path, which later gives
			// them capacity entry.R.
			OBE pathData = UE(graph);
			if (pathData != null)
			{
				THE spinePath = (THE)pathData.Q(node);
				if (spinePath != null)
				{
					for (HG it = spinePath.V; it.I; )
					{
						THE.PHE entry = (THE.PHE)it.Z();
						if (pathNodes.M(IAE.S(entry.T)) == null)
						{
							KSE pathNode = assignment.IE();
							pathNodes.D(IAE.S(entry.T), pathNode);
							nodePaths.H(pathNode, entry);
							pathNodeList.M(pathNode);
							spineEntries.M(entry);
						}
					}
				}
			}
			// Edges with a side rule are visited first through SideRuleComparer. The entry
			// cursor.L returns for each edge and direction becomes a path node if its path is new.
			THE.SHE cursor = GetPathCursor(pathData, node);
			if (cursor != null)
			{
				UBE sorted = new UBE(edges);
				sorted.XE(new SideRuleComparer(node, layoutData));
				for (YBE it = sorted.DS(); it.O; it.G())
				{
					ABE edge = it.PE;
					bool atTarget = edge.G.Equals(node);
					UVE edgeData = layoutData.L(edge);
					DES paths = GetCandidatePaths(edge, !atTarget, layoutData, graph);
					if (paths == null || paths.G)
					{
						continue;
					}
					int direction;
					// A side rule's direction is rotated by TE, e.g. with TE 1 a rule direction of
					// 1 becomes 8; without a side rule the end's side mask is used.
					if (atTarget && S(edgeData.O))
					{
						direction = RotateDirection((int)edgeData.O.J);
					}
					else if (!atTarget && S(edgeData.J))
					{
						direction = RotateDirection((int)edgeData.J.J);
					}
					else
					{
						direction = atTarget ? targetMask : sourceMask;
					}
					THE.PHE entry = cursor.L(edge, !atTarget, direction);
					if (pathNodes.M(IAE.S(entry.T)) == null)
					{
						KSE pathNode = assignment.IE();
						pathNodes.D(IAE.S(entry.T), pathNode);
						nodePaths.H(pathNode, entry);
						pathNodeList.M(pathNode);
						spineEntries.M(entry);
					}
				}
			}
			for (int i = 0; i < edges.Length; i++)
			{
				ABE edge = edges[i];
				bool atTarget = edge.G.Equals(node);
				UVE edgeData = layoutData.L(edge);
				int direction;
				if (atTarget && S(edgeData.O))
				{
					direction = RotateDirection((int)edgeData.O.J);
				}
				else if (!atTarget && S(edgeData.J))
				{
					direction = RotateDirection((int)edgeData.J.J);
				}
				else
				{
					direction = atTarget ? targetMask : sourceMask;
				}
				DES paths = GetCandidatePaths(edge, !atTarget, layoutData, graph);
				int matches = 0;
				if (paths != null && paths.Count > 0)
				{
					for (HG it = paths.HE(); it.I; )
					{
						EHE path = (EHE)it.Z();
						if (!path.D((MME)direction))
						{
							continue;
						}
						matches++;
						if (pathNodes.M(IAE.S(path)) == null)
						{
							KSE pathNode = assignment.IE();
							pathNodes.D(IAE.S(path), pathNode);
							nodePaths.H(pathNode, path);
							pathNodeList.M(pathNode);
						}
					}
				}
				// When an end matches no candidate and spineEntries.G holds, it gets its own dummy
				// path node, built by EHE.NE from the side mask, with a cost-0 self-loop as its
				// provisional choice.
				if (matches == 0 && spineEntries.G)
				{
					KSE dummyNode = assignment.IE();
					EHE dummy = EHE.NE((MME)(atTarget ? targetMask : sourceMask));
					pathNodes.D(IAE.S(dummy), dummyNode);
					nodePaths.H(dummyNode, dummy);
					pathNodeList.M(dummyNode);
					ABE selfLoop = assignment.ZE(dummyNode, dummyNode);
					costs.O(selfLoop, 0.0);
					chosen[i] = selfLoop;
				}
			}
			// MAE sorts path nodes by group index, then by coordinate within the group. The rank
			// in this order is what Evaluate compares to count crossings.
			PAC.S(pathNodeList, new MAE(this, nodePaths));
			KSE[] sortedPathNodes = new KSE[pathNodeList.Count];
			pathNodeList.GE(sortedPathNodes);
			KSE[] edgeNodes = new KSE[edges.Length];
			// loads counts the edges currently choosing each path node, indexed by the node's U.
			int[] loads = new int[assignment.XE];
			double total = 0.0;
			ABE[][] options = new ABE[edges.Length][];
			for (int i = 0; i < edges.Length; i++)
			{
				ABE edge = edges[i];
				bool atTarget = edge.G.Equals(node);
				UVE edgeData = layoutData.L(edge);
				int direction;
				if (atTarget && S(edgeData.O))
				{
					direction = RotateDirection((int)edgeData.O.J);
				}
				else if (!atTarget && S(edgeData.J))
				{
					direction = RotateDirection((int)edgeData.J.J);
				}
				else
				{
					direction = atTarget ? targetMask : sourceMask;
				}
				KSE edgeNode = assignment.IE();
				edgeNodes[i] = edgeNode;
				double best = double.MaxValue;
				DES paths = GetCandidatePaths(edge, !atTarget, layoutData, graph);
				bool found = false;
				if (paths != null && paths.Count > 0)
				{
					for (HG it = paths.HE(); it.I; )
					{
						EHE path = (EHE)it.Z();
						if (!path.D((MME)direction))
						{
							continue;
						}
						found = true;
						KSE pathNode = (KSE)pathNodes.M(IAE.S(path));
						ABE option = assignment.ZE(pathNode, edgeNode);
						double cost = path.BE;
						costs.O(option, cost);
						// Keeps the cheapest option. Replacing an earlier choice moves one unit of
						// load from the old path node to the new one; for example, costs 3 then 1
						// end with the second option and a load of 1 on it.
						if (cost < best)
						{
							if (chosen[i] != null)
							{
								loads[chosen[i].O.U]--;
							}
							chosen[i] = option;
							best = cost;
							loads[pathNode.U]++;
						}
					}
				}
				// Only when no candidate matched the direction are spine entries with that
				// direction tried.
				if (!found)
				{
					for (int j = 0; j < spineEntries.Count; j++)
					{
						EHE path = ((THE.PHE)spineEntries.NS(j)).T;
						if (!path.D((MME)direction))
						{
							continue;
						}
						found = true;
						KSE pathNode = (KSE)pathNodes.M(IAE.S(path));
						ABE option = assignment.ZE(pathNode, edgeNode);
						double cost = path.BE;
						costs.O(option, cost);
						if (cost < best)
						{
							if (chosen[i] != null)
							{
								loads[chosen[i].O.U]--;
							}
							chosen[i] = option;
							best = cost;
							loads[pathNode.U]++;
						}
					}
				}
				// With no option at all, the dummy self-loop from the earlier pass is re-attached
				// by HE to run from the dummy node to this edge node, with cost 0 and load 1.
				if (!found)
				{
					KSE dummyNode = chosen[i].O;
					ABE dummyEdge = chosen[i];
					assignment.HE(dummyEdge, dummyNode, edgeNode);
					costs.O(dummyEdge, 0.0);
					best = 0.0;
					loads[dummyNode.U] = 1;
				}
				// options[i] lists the FE arcs at the edge node, starting at IE and following CE;
				// Anneal moves only edges with more than one option.
				options[i] = new ABE[edgeNode.FE];
				ABE current = edgeNode.IE;
				for (int k = 0; k < options[i].Length; k++)
				{
					options[i][k] = current;
					current = current.CE;
				}
				total += best;
			}
			IEE pathsByNode = TJC.S(new object[assignment.BS]);
			IEE capacities = TJC.S(new int[assignment.BS]);
			IEE positions = TJC.S(new int[assignment.BS]);
			for (int i = 0; i < sortedPathNodes.Length; i++)
			{
				KSE pathNode = sortedPathNodes[i];
				object data = nodePaths.Q(pathNode);
				// Spine entries get capacity entry.R; plain candidate paths and dummies are
				// unbounded.
				if (data is THE.PHE)
				{
					THE.PHE entry = (THE.PHE)data;
					pathsByNode.H(pathNode, entry.T);
					capacities.G(pathNode, entry.R);
				}
				else
				{
					pathsByNode.H(pathNode, data);
					capacities.G(pathNode, int.MaxValue);
				}
				// positions stores each path node's rank in the MAE order.
				positions.G(sortedPathNodes[i], i);
			}
			XBE edgeCosts = TJC.P(new double[assignment.SS]);
			for (YBE it = assignment.ZS(); it.O; it.G())
			{
				ABE edge = it.PE;
				edgeCosts.O(edge, costs.D(edge));
			}
			// Even with no time left, one round with step factor 1 still runs, and the swap pass
			// is skipped.
			if (!HasTimeLeft(assignment))
			{
				Anneal(node, assignment, edgeNodes, sortedPathNodes, edges, chosen, edgeCosts, loads, capacities, pathsByNode, positions, total, options, 1, 1);
			}
			else
			{
				Anneal(node, assignment, edgeNodes, sortedPathNodes, edges, chosen, edgeCosts, loads, capacities, pathsByNode, positions, total, options, _iterations, _stepsPerNode);
				if (HasTimeLeft(assignment))
				{
					ImproveBySwaps(node, assignment, edgeNodes, sortedPathNodes, edges, chosen, edgeCosts, loads, capacities, pathsByNode, positions);
				}
			}
			ApplyAssignment(node, edges, chosen, nodePaths, graph, acceptor);
		}

		bool HasTimeLeft(zaldaNia.jalsaTro.Algorithms.Graph u)
		{
			// Graphs with fewer than 10 SS always pass. Otherwise the clock is read until the
			// budget is exceeded, after which the latch keeps returning false.
			if (u.SS < 10)
			{
				return true;
			}
			else if (_maxRuntimeInMilliseconds == long.MaxValue) 
			{
				return true;
			} 
			else if (_withinTimeLimit) 
			{
				long ms = MAC.T();
				_withinTimeLimit = _maxRuntimeInMilliseconds > ms - _startTime; 
				return _withinTimeLimit;
			}
			return false;
		}

		/// <summary>
		/// Swaps the chosen paths of two edges whenever this lowers the cost.
		/// </summary>
		void ImproveBySwaps(KSE node, zaldaNia.jalsaTro.Algorithms.Graph graph, KSE[] edgeNodes, KSE[] pathNodes, ABE[] edges, ABE[] chosen, OBE edgeCosts, int[] loads, OBE capacities, OBE pathsByNode, OBE positions)
		{
			// Every pair (i, j) with j ≥ i is tried. A swap needs different chosen paths and an
			// arc (LS) from each path node to the other edge node. It is kept only when strictly
			// cheaper, and otherwise undone. Swapping keeps each path's load, so loads need no
			// update.
			double cost = Evaluate(node, edgeNodes, pathNodes, edges, chosen, edgeCosts, loads, capacities, pathsByNode, positions);
			for (int i = 0; i < edgeNodes.Length; i++)
			{
				KSE first = edgeNodes[i];
				KSE firstPath = chosen[i].W(first);
				for (int j = i; j < edgeNodes.Length; j++)
				{
					KSE second = edgeNodes[j];
					KSE secondPath = chosen[j].W(second);
					if (ReferenceEquals(firstPath, secondPath) || !graph.LS(firstPath, second) || !graph.LS(secondPath, first))
					{
						continue;
					}
					ABE swap = chosen[i];
					chosen[i] = chosen[j];
					chosen[j] = swap;
					double swappedCost = Evaluate(node, edgeNodes, pathNodes, edges, chosen, edgeCosts, loads, capacities, pathsByNode, positions);
					if (swappedCost < cost)
					{
						cost = swappedCost;
						// Edge i now uses j's former path, so later pairs for i compare against
						// that path.
						firstPath = secondPath;
					}
					else
					{
						chosen[j] = chosen[i];
						chosen[i] = swap;
					}
				}
			}
		}

		int RotateDirection(int direction)
		{
			// TE 0 leaves the direction unchanged, 2 swaps 1 and 2, 1 maps 1→8→2→4→1, and other
			// values map 1→4→2→8→1; any input that is not a single bit gives 255.
			switch ((sbyte)TE)
			{
				case 0:
					return direction;
				case 2:
					switch (direction)
					{
						case 1:
							return 2;
						case 2:
							return 1;
						case 4:
							return 4;
						case 8:
							return 8;
					}
					return 255;
				case 1:
					switch (direction)
					{
						case 1:
							return 8;
						case 2:
							return 4;
						case 4:
							return 1;
						case 8:
							return 2;
					}
					return 255;
				default:
					switch (direction)
					{
						case 1:
							return 4;
						case 2:
							return 8;
						case 4:
							return 2;
						case 8:
							return 1;
					}
					return 255;
			}
		}

		int GetSideMask(bool target)
		{
			// Returns a fixed mask per TE value, with separate tables for target and source ends;
			// values outside 1 to 3 use the default case.
			if (target)
			{
				switch ((sbyte)TE)
				{
					case 1:
						return 235;
					case 2:
						return 238;
					case 3:
						return 231;
					default:
						return 237;
				}
			}
			switch ((sbyte)TE)
			{
				case 1:
					return 215;
				case 2:
					return 221;
				case 3:
					return 219;
				default:
					return 222;
			}
		}

		/// <summary>
		/// Randomized local search that moves single edges to other paths and accepts worse
		/// assignments with a probability that shrinks over the rounds.
		/// </summary>
		void Anneal(KSE node, zaldaNia.jalsaTro.Algorithms.Graph graph, KSE[] edgeNodes, KSE[] pathNodes, ABE[] edges, ABE[] chosen, OBE edgeCosts, int[] loads, OBE capacities, OBE pathsByNode, OBE positions, double bound, ABE[][] options, int rounds, int stepFactor)
		{
			// bound is the greedy total from AssignSides; the search stops as soon as the cost is
			// no longer above it.
			double cost = Evaluate(node, edgeNodes, pathNodes, edges, chosen, edgeCosts, loads, capacities, pathsByNode, positions);
			double bestCost = cost;
			int[] bestLoads = new int[loads.Length];
			Array.Copy(loads, 0, bestLoads, 0, loads.Length);
			ABE[] bestChosen = new ABE[chosen.Length];
			Array.Copy(chosen, 0, bestChosen, 0, chosen.Length);
			int[] previousLoads = new int[loads.Length];
			ABE[] previousChosen = new ABE[chosen.Length];
			// Only edges with at least two options are movable.
			int[] candidates = new int[options.Length];
			int candidateCount = 0;
			for (int i = 0; i < options.Length; i++)
			{
				if (options[i].Length > 1)
				{
					candidates[candidateCount++] = i;
				}
			}
			int[] movable = new int[candidateCount];
			for (int i = 0; i < movable.Length; i++)
			{
				movable[i] = candidates[i];
			}
			// When AE is true the fixed seed makes repeated runs give the same result.
			JJC random = _deterministic ? new JJC(4242L) : new JJC();
			// Both the start temperature and the steps per round scale with ES minus the number of
			// edge nodes; heat shrinks by 0.85 each round.
			double heat = graph.ES - edgeNodes.Length;
			int steps = stepFactor * (graph.ES - edgeNodes.Length);
			for (int round = 0; round < rounds; round++)
			{
				if (!(cost > bound))
				{
					break;
				}
				bool moved = true;
				for (int step = steps; step > 0; step--)
				{
					if (!(cost > bound))
					{
						break;
					}
					double previousCost = cost;
					// Snapshots are retaken only after a real move; after a no-op they still equal
					// the current state.
					if (moved)
					{
						Array.Copy(loads, 0, previousLoads, 0, loads.Length);
						Array.Copy(chosen, 0, previousChosen, 0, chosen.Length);
					}
					moved = TryRandomMove(movable, chosen, options, loads, random);
					if (moved)
					{
						cost = Evaluate(node, edgeNodes, pathNodes, edges, chosen, edgeCosts, loads, capacities, pathsByNode, positions);
						double delta = cost - previousCost;
						if (delta > 0.0)
						{
							// A worse move is kept with probability exp(-delta/heat); delta 10 at
							// heat 20 is kept about 61% of the time.
							double rejectProbability = 1.0 - Math.Exp(-delta / heat);
							if (random.T() < rejectProbability)
							{
								Array.Copy(previousLoads, 0, loads, 0, loads.Length);
								Array.Copy(previousChosen, 0, chosen, 0, chosen.Length);
								cost = previousCost;
							}
						}
						if (cost < bestCost)
						{
							bestCost = cost;
							Array.Copy(loads, 0, bestLoads, 0, loads.Length);
							Array.Copy(chosen, 0, bestChosen, 0, chosen.Length);
						}
					}
				}
				heat *= 0.85;
				if (!HasTimeLeft(graph))
				{
					break;
				}
			}
			// The best assignment seen is restored, so the result is never worse than any state
			// visited.
			if (cost > bestCost)
			{
				cost = bestCost;
				Array.Copy(bestLoads, 0, loads, 0, loads.Length);
				Array.Copy(bestChosen, 0, chosen, 0, chosen.Length);
			}
		}

		void ApplyAssignment(KSE node, ABE[] edges, ABE[] chosen, OBE nodePaths, FZE graph, YVE acceptor)
		{
			for (int i = 0; i < edges.Length; i++)
			{
				ABE edge = edges[i];
				// Path node data may be a THE.PHE entry, in which case its path T is applied.
				object data = nodePaths.Q(chosen[i].O);
				EHE path;
				if (data is THE.PHE)
				{
					path = ((THE.PHE)data).T;
				}
				else
				{
					path = (EHE)data;
				}
				ApplyPath(graph, edge, path, edge.O.Equals(node), acceptor);
			}
		}

		void ApplyPath(FZE graph, ABE edge, EHE path, bool atSource, YVE acceptor)
		{
			// Paths without H whose J equals the opposite side mask, or equals MME.I, get no rule
			// or point.
			if (IsUnpositionedOfType(path, GetSideMask(!atSource)))
			{
				return;
			}
			if (!path.H && path.J == MME.I)
			{
				return;
			}
			acceptor.MS(edge, atSource, CreateRule(path, atSource));
			if (path.H)
			{
				RY point = new RY(path.SE(TE, LE), path.CE(TE, LE));
				if (atSource)
				{
					graph.HN(edge, point);
				}
				else
				{
					graph.UN(edge, point);
				}
			}
		}

		RHE CreateRule(EHE path, bool atSource)
		{
			// S with reference 1 yields 0 to 3, and source and target ends remap 16, 32 and 255
			// differently. For example, EE 16 becomes index 2, i.e. direction 2, at a source, and
			// index 0, i.e. direction 1, at a target. The H flag is passed to RHE.PE.
			int index = atSource ? S(1, 2, 1, 8, 4, 2, path) : S(1, 1, 2, 8, 4, 1, path);
			switch (index)
			{
				case 1:
					return RHE.PE((DME)4, path.H);
				case 2:
					return RHE.PE((DME)2, path.H);
				case 3:
					return RHE.PE((DME)8, path.H);
				default:
					return RHE.PE((DME)1, path.H);
			}
		}

		RHE GetRule(EHE path, bool atSource, bool exact)
		{
			// Same index mapping as CreateRule, but it returns the shared static rules, choosing
			// the Fixed variant when exact is set.
			int index = atSource ? S(1, 2, 1, 8, 4, 2, path) : S(1, 1, 2, 8, 4, 1, path);
			switch (index)
			{
				case 1:
					return exact ? Side4Fixed : Side4;
				case 2:
					return exact ? Side2Fixed : Side2;
				case 3:
					return exact ? Side8Fixed : Side8;
				default:
					return exact ? Side1Fixed : Side1;
			}
		}

		static bool TryRandomMove(int[] movable, ABE[] chosen, ABE[][] options, int[] loads, JJC random)
		{
			// Picks a random movable edge and a random option for it, and moves one unit of load
			// when the option differs from the current one; returns false for a no-op.
			int index = movable[random.L(movable.Length)];
			int count = options[index].Length;
			ABE option = options[index][random.L(count)];
			ABE current = chosen[index];
			if (!ReferenceEquals(current, option))
			{
				loads[current.O.U]--;
				chosen[index] = option;
				loads[option.O.U]++;
				return true;
			}
			return false;
		}

		double Evaluate(KSE node, KSE[] edgeNodes, KSE[] pathNodes, ABE[] edges, ABE[] chosen, OBE edgeCosts, int[] loads, OBE capacities, OBE pathsByNode, OBE positions)
		{
			int targetMask = GetSideMask(true);
			int sourceMask = GetSideMask(false);
			// Cost is the sum of the chosen arc costs, plus _crossingCost per crossing pair, plus
			// _overloadCost per edge above capacity.
			double cost = 0.0;
			for (int i = 0; i < edgeNodes.Length; i++)
			{
				ABE current = chosen[i];
				cost += edgeCosts.D(current);
				bool firstAtTarget = ReferenceEquals(edges[i].G, node);
				EHE firstPath = (EHE)pathsByNode.Q(current.O);
				// A first path without H whose J equals the target mask, or a second one whose J
				// equals the source mask, takes part in no crossing.
				if (IsUnpositionedOfType(firstPath, targetMask))
				{
					continue;
				}
				int crossings = 0;
				for (int j = i + 1; j < edgeNodes.Length; j++)
				{
					bool secondAtTarget = ReferenceEquals(edges[j].G, node);
					EHE secondPath = (EHE)pathsByNode.Q(chosen[j].O);
					if (IsUnpositionedOfType(secondPath, sourceMask))
					{
						continue;
					}
					// order compares the two path nodes' ranks from positions; two source ends
					// cross when i's path ranks after j's.
					int order = TLE.I(positions.J(current.O), positions.J(chosen[j].O));
					if (!firstAtTarget && !secondAtTarget)
					{
						if (order > 0)
						{
							crossings++;
						}
					}
					else if (firstAtTarget && !secondAtTarget)
					{
						// For a target end i and a source end j, D(MME.L) on i's path decides
						// which order counts as a crossing.
						if (firstPath.D(MME.L) ? order < 0 : order > 0)
						{
							crossings++;
						}
					}
					else if (firstPath.D(MME.L) == secondPath.D(MME.L) ? order > 0 : order < 0)
					{
						crossings++;
					}
				}
				cost += _crossingCost * crossings;
			}
			for (int i = 0; i < pathNodes.Length; i++)
			{
				KSE pathNode = pathNodes[i];
				int excess = loads[pathNode.U] - capacities.J(pathNode);
				if (excess > 0)
				{
					cost += excess * _overloadCost;
				}
			}
			return cost;
		}

		static bool IsUnpositionedOfType(EHE path, int type)
		{
			return !path.H && (int)path.J == type;
		}

		/// <summary>
		/// Remaps EE values 16, 32, 64, 128 and 255 through the for-arguments and turns direction
		/// 1, 4, 2 or 8 into index 0, 1, 2 or 3, with anything else giving 0. The reference goes
		/// through the same steps, and the result is (path − reference) mod 4. Example: reference 8
		/// and path 4 give 1 + 4 − 3 = 2.
		/// </summary>
		internal int S(int reference, int for16, int for32, int for128, int for64, int for255, EHE path)
		{
			int pathDirection = (int)path.EE(TE);
			switch (pathDirection)
			{
				case 16:
					pathDirection = for16;
					break;
				case 32:
					pathDirection = for32;
					break;
				case 64:
					pathDirection = for64;
					break;
				case 128:
					pathDirection = for128;
					break;
				case 255:
					pathDirection = for255;
					break;
			}
			int pathIndex = 0;
			switch (pathDirection)
			{
				case 2:
					pathIndex = 2;
					break;
				case 4:
					pathIndex = 1;
					break;
				case 8:
					pathIndex = 3;
					break;
			}
			int referenceDirection = reference;
			switch (referenceDirection)
			{
				case 16:
					referenceDirection = for16;
					break;
				case 32:
					referenceDirection = for32;
					break;
				case 64:
					referenceDirection = for64;
					break;
				case 128:
					referenceDirection = for128;
					break;
				case 255:
					referenceDirection = for255;
					break;
			}
			int referenceIndex = 0;
			switch (referenceDirection)
			{
				case 2:
					referenceIndex = 2;
					break;
				case 4:
					referenceIndex = 1;
					break;
				case 8:
					referenceIndex = 3;
					break;
			}
			if (pathIndex < referenceIndex)
			{
				pathIndex += 4;
			}
			return pathIndex - referenceIndex;
		}

		/// <summary>
		/// Key that compares paths by identity.
		/// </summary>
		internal class IAE
		{
			/// <summary>
			/// Equality is the reference identity of the wrapped path, so distinct paths with equal
			/// content get separate keys.
			/// </summary>
			internal readonly EHE im;
		
			private IAE(EHE e)
			{
				im = e;
			}

			public override bool Equals(object o)
			{
				if (this == o)
				{
					return true;
				}
				if (o == null || GetType() != o.GetType())
				{
					return false;
				}
				IAE other = (IAE) o;
				return ReferenceEquals(im, other.im);
			}

			public override int GetHashCode()
			{
				return im.GetHashCode();
			}

			internal static IAE S(EHE eHE)
			{
				return new IAE(eHE);
			}
		}

		/// <summary>
		/// Orders edges with a side rule at the node before edges without one.
		/// </summary>
		class SideRuleComparer : IComparer
		{
			private readonly KSE _node;
			private readonly GVE _layoutData;

			internal SideRuleComparer(KSE node, GVE layoutData)
			{
				_node = node;
				_layoutData = layoutData;
			}

			/// <summary>
			/// Edges that both have, or both lack, a side rule compare equal, so their relative
			/// order is left to the sort.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				ABE first = (ABE)o1;
				UVE firstData = _layoutData.L(first);
				bool firstHasRule = DAE.S(first.O.Equals(_node) ? firstData.J : firstData.O);
				ABE second = (ABE)o2;
				UVE secondData = _layoutData.L(second);
				bool secondHasRule = DAE.S(second.O.Equals(_node) ? secondData.J : secondData.O);
				if (firstHasRule && !secondHasRule)
				{
					return -1;
				}
				if (!firstHasRule && secondHasRule)
				{
					return 1;
				}
				return 0;
			}
		}

		internal class QAE : IComparer
		{
			private readonly int _group;
			private readonly DAE _owner;

			internal QAE(DAE owner, int group)
			{
				_owner = owner;
				_group = group;
			}

			public virtual int Compare(object o1, object o2)
			{
				return S((EHE)o1, (EHE)o2, _group);
			}

			/// <summary>
			/// When both have H: group 0 sorts ascending by SE, 1 ascending by CE, 3 descending by
			/// CE, and any other group descending by SE. Paths with H precede those without, and
			/// two paths without H compare equal.
			/// </summary>
			internal virtual int S(EHE first, EHE second, int group)
			{
				if (ReferenceEquals(first, second))
				{
					return 0;
				}
				if (first.H && second.H)
				{
					switch (group)
					{
						case 0:
							return TLE.I(first.SE(_owner.TE, _owner.LE), second.SE(_owner.TE, _owner.LE));
						case 1:
							return TLE.I(first.CE(_owner.TE, _owner.LE), second.CE(_owner.TE, _owner.LE));
						case 3:
							return TLE.I(second.CE(_owner.TE, _owner.LE), first.CE(_owner.TE, _owner.LE));
						default:
							return TLE.I(second.SE(_owner.TE, _owner.LE), first.SE(_owner.TE, _owner.LE));
					}
				}
				if (first.H)
				{
					return -1;
				}
				if (second.H)
				{
					return 1;
				}
				return 0;
			}
		}

		internal class MAE : QAE
		{
			private readonly OBE _nodePaths;
			private readonly DAE _owner;

			internal MAE(DAE owner, OBE nodePaths) : base(owner, 0)
			{
				_owner = owner;
				_nodePaths = nodePaths;
			}

			private EHE ResolvePath(KSE node)
			{
				object data = _nodePaths.Q(node);
				if (data is THE.PHE)
				{
					return ((THE.PHE)data).T;
				}
				return (EHE)data;
			}

			/// <summary>
			/// Orders path nodes by group index from S, then within a group by QAE's coordinate
			/// order for that index.
			/// </summary>
			public override int Compare(object o1, object o2)
			{
				EHE first = ResolvePath((KSE)o1);
				EHE second = ResolvePath((KSE)o2);
				if (ReferenceEquals(first, second))
				{
					return 0;
				}
				int firstIndex = _owner.S(1, 2, 1, 4, 8, 2, first);
				int secondIndex = _owner.S(1, 2, 1, 4, 8, 2, second);
				if (firstIndex == secondIndex)
				{
					return S(first, second, firstIndex);
				}
				return TLE.I(firstIndex, secondIndex);
			}
		}
	}
}
