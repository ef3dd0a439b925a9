/*
 * Routes groups of edges that share a target-group id over one extra bus node per group, around
 * the layouter held in AV. PF first looks for an MYE in the AV chain with BCE, and it delegates
 * unchanged when SCE finds neither grouping key. A WYE gives source-grouped edges target-group
 * ids. Incoming edges are then grouped per node, and each group of two or more edges is redirected
 * to a new bus node placed from the bounds of its sources. After LCE compacts the bus positions
 * and AV.PF runs, each edge path is joined with its bus edge path and the saved keys and providers
 * are put back.
 */
namespace A
{
	/// <summary>
	/// Layout stage that routes grouped edges over a shared bus.
	/// </summary>
	public class EOE : JG
	{
		/// <summary>
		/// Gets or sets the minimum distance.
		/// </summary>
		public virtual double WSE
		{
			get
			{
				return this.minimumDistance;
			}
			set
			{
				this.minimumDistance = value;
			}
		}

		/// <summary>
		/// The decision is passed unchanged to the layouter that the constructor stored in AV.
		/// </summary>
		public override bool RF(FZE S)
		{
			return this.AV.RF(S);
		}

		public override void PF(FZE S)
		{
			// BCE walks the AV chain, so a router wrapped several stages deep is still found;
			// without one the stage cannot continue.
			MYE router = this.BCE();
			if (router == null)
			{
				throw new System.InvalidOperationException("No OrthogonalEdgeRouter in coreLayouter");
			}
			// SCE is true only when a VHE.L or VHE.T provider is registered; otherwise the graph
			// is laid out by AV alone.
			if (!this.SCE(S, router))
			{
				this.AV.PF(S);
				return;
			}
			OBE sourceCandidates = S.RE(EHE.V);
			OBE targetCandidates = S.RE(EHE.I);
			// CCE returns a fresh map from graph.BC even when the provider is null, so both maps
			// can be written to below without null checks.
			XBE sourceCandidateMap = this.CCE(S, sourceCandidates);
			XBE targetCandidateMap = this.CCE(S, targetCandidates);
			OBE sourceConstraints = S.RE(VHE.S);
			OBE targetConstraints = S.RE(VHE.P);
			// With no candidate providers but some constraints, each constrained edge gets a
			// one-element candidate list built from its constraint. When the constraint's D is
			// set, the candidate is rebuilt at the edge's current offset (DN for the source end,
			// JN for the target end) while keeping its J value.
			if (sourceCandidates == null && targetCandidates == null && (sourceConstraints != null || targetConstraints != null))
			{
				for (YBE edgeCursor = S.ZS(); edgeCursor.O; edgeCursor.G())
				{
					ABE edge = edgeCursor.PE;
					RHE sourceConstraint = sourceConstraints != null ? (RHE)sourceConstraints.Q(edge) : null;
					if (sourceConstraint != null)
					{
						EHE sourceCandidate = EHE.NE(sourceConstraint);
						if (sourceConstraint.D)
						{
							RY offset = S.DN(edge);
							sourceCandidate = EHE.NE(offset.S, offset.P, sourceCandidate.J);
						}
						MBE candidates = new MBE();
						candidates.M(sourceCandidate);
						sourceCandidateMap.H(edge, candidates);
					}
					RHE targetConstraint = targetConstraints != null ? (RHE)targetConstraints.Q(edge) : null;
					if (targetConstraint != null)
					{
						EHE targetCandidate = EHE.NE(targetConstraint);
						if (targetConstraint.D)
						{
							RY offset = S.JN(edge);
							targetCandidate = EHE.NE(offset.S, offset.P, targetCandidate.J);
						}
						MBE candidates = new MBE();
						candidates.M(targetCandidate);
						targetCandidateMap.H(edge, candidates);
					}
				}
			}

			// After reversal.S every grouped edge carries a VHE.T id, so the grouping below only
			// has to look at incoming edges.
			EOE.WYE reversal = new EOE.WYE(S);
			reversal.S();
			OBE targetGroups = S.RE(VHE.T);
			MBE groups = new MBE();
			IVC groupMap = new VAC();
			for (REE nodeCursor = S.IS(); nodeCursor.O; nodeCursor.G())
			{
				KSE node = nodeCursor.RE;
				// The map is reset for every node, so the same group id at two different nodes
				// yields two separate groups.
				groupMap.U();
				for (YBE inEdges = node.DE(); inEdges.O; inEdges.G())
				{
					ABE edge = inEdges.PE;
					object groupId = targetGroups != null ? targetGroups.Q(edge) : null;
					if (groupId != null && !edge.BE)
					{
						UBE groupEdges = (UBE)groupMap.M(groupId);
						if (groupEdges == null)
						{
							groupEdges = new UBE();
							groupMap.D(groupId, groupEdges);
						}
						groupEdges.M(edge);
					}
				}
				HG values = groupMap.G().HE();
				while (values.I)
				{
					UBE groupEdges = (UBE)values.Z();
					// A group with a single edge has nothing to share, so only groups of at least
					// two edges are kept.
					if (groupEdges.Count > 1)
					{
						groups.M((object)groupEdges);
					}
				}
			}

			if (groups.G)
			{
				// The reversal is undone before delegating, so AV sees the edges as they arrived.
				reversal.P();
				S.SC(sourceCandidateMap);
				S.SC(targetCandidateMap);
				this.AV.PF(S);
				return;
			}

			IEE busDirections = TJC.L();
			IEE busBounds = TJC.L();
			S.LC(EOE.pp, busDirections);
			// Edges in the reversal's T list had their ends swapped, so their source and target
			// candidate entries are exchanged to match.
			reversal.S(sourceCandidateMap, targetCandidateMap);
			S.LC(EHE.V, sourceCandidateMap);
			S.LC(EHE.I, targetCandidateMap);
			// The constraint keys are taken off while the candidate maps are in place; the saved
			// providers are registered again at the end of PF.
			if (S.RE(VHE.S) != null)
			{
				S.TC(VHE.S);
			}
			if (S.RE(VHE.P) != null)
			{
				S.TC(VHE.P);
			}
			AFC preparation = new AFC(S, router);
			preparation.S();
			XBE markedEdges = preparation.P();
			KDC nodeHider = new KDC(S);
			nodeHider.K();
			EOE.GYE sideStage = new EOE.GYE();

			for (JU groupCursor = groups.JE(); groupCursor.O; groupCursor.G())
			{
				UBE groupEdges = (UBE)groupCursor.SE;
				// XSE consumes the cursor it is given, which is why a fresh cursor from DS is used
				// for each pass over the group.
				VSE sources = this.XSE(groupEdges.DS(), true);
				UBE selected = new UBE();
				for (YBE edgeCursor = groupEdges.DS(); edgeCursor.O; edgeCursor.G())
				{
					ABE edge = edgeCursor.PE;
					if (markedEdges != null && markedEdges.M(edge))
					{
						selected.M(edge);
					}
				}
				// When selected.G holds, the group is cleared. Its count is then zero, so the
				// merge loop after AV.PF skips it.
				if (selected.G)
				{
					groupEdges.Clear();
					sources.Clear();
					continue;
				}

				KSE target = groupEdges.JS().G;
				// The direction code decides both the MW side below and whether the bus is
				// horizontal (1 or 2) or vertical (4 or 8).
				sbyte direction = YKC.S(S, target, groupEdges);
				VSE keptSources = YKC.S(S, target, sources, direction, this.minimumDistance);
				for (YBE edgeCursor = groupEdges.DS(); edgeCursor.O; edgeCursor.G())
				{
					ABE edge = edgeCursor.PE;
					// Edges whose source was dropped by the minimumDistance filter leave the group
					// and keep their own route to the target.
					if (!keptSources.Contains(edge.O))
					{
						groupEdges.DE(edgeCursor);
						sources.Remove(edge.O);
					}
				}
				// A group reduced to one edge gets no bus; the merge loop's Count > 1 test skips
				// it as well.
				if (groupEdges.Count <= 1)
				{
					continue;
				}
				KDC.EE(S, groupEdges.DS());
				// A code other than 1, 2, 4 or 8 leaves MW as it was set for the previous group.
				switch (direction)
				{
					case 1:
						sideStage.MW = VME.T;
						break;
					case 2:
						sideStage.MW = VME.S;
						break;
					case 4:
						sideStage.MW = VME.P;
						break;
					case 8:
						sideStage.MW = VME.L;
						break;
				}
				sideStage.HW(S);
				JY bounds = YKC.S(S, target, keptSources, (sbyte)2);
				double x = S.YC(target);
				ABE firstEdge = groupEdges.JS();
				OBE currentTargetCandidates = S.RE(EHE.I);
				if (currentTargetCandidates != null)
				{
					// A target candidate whose H is set moves the bus to the first edge's target
					// YC plus candidate.U; otherwise the target's own YC is used.
					EHE candidate = this.SelectCandidate(PAC.S(currentTargetCandidates.Q(firstEdge)));
					if (candidate != null && candidate.H)
					{
						x = S.YC(firstEdge.G) + candidate.U;
					}
				}
				QY.ZY busPosition = new QY.ZY(x, bounds.PE);
				if (!router.LEE)
				{
					// Example: bounds.BE 40, minimumDistance 15 and ISE 10 give Min(20, 15), so
					// the bus moves 15 from bounds.PE.
					busPosition.P -= System.Math.Min(bounds.BE / 2.0, System.Math.Max(this.minimumDistance, router.ISE));
				}
				else
				{
					// Example: AG 10 and P 100 give a gap of 15, Floor(85 / 10) = 8, so P becomes
					// 80. It is then stepped up by AG until it is at least bounds.CE. Max(1, AG)
					// keeps each step at least 1.
					double gap = System.Math.Max(this.minimumDistance, router.AG);
					int gridLine = MAC.S(System.Math.Floor((busPosition.P - gap) / router.AG));
					busPosition.P = gridLine * router.AG;
					while (busPosition.P < bounds.CE)
					{
						busPosition.P += System.Math.Max(1, router.AG);
					}
				}

				KSE busNode = S.IE();
				if (direction == 1 || direction == 2)
				{
					// The stored objects are compared later with ==, which is a reference
					// comparison on object, so these exact static fields must be used.
					busDirections.H(busNode, EOE.L);
				}
				else
				{
					busDirections.H(busNode, EOE.P);
				}
				double width = router.ISE;
				double height = 0.5 * router.ISE;
				// Example: ISE 3 gives 3 by 1.5, which is raised to the minimum of 4 by 2.
				height = System.Math.Max(height, 2.0);
				width = System.Math.Max(width, 4.0);
				S.TN(busNode, width, height);
				S.LN(busNode, busPosition.S, busPosition.P);
				busBounds.H(busNode, bounds);
				// The new bus edge runs from the bus node to the shared target and copies the
				// first group edge's target candidate and offset, so it reaches the target where
				// that edge did.
				ABE busEdge = S.ZE(busNode, target);
				MBE busSourceCandidates = new MBE();
				busSourceCandidates.M(EHE.NE(RHE.PE(default(DME), true)));
				sourceCandidateMap.H(busEdge, busSourceCandidates);
				EHE busTargetCandidate = this.SelectCandidate(PAC.S(targetCandidateMap.Q(groupEdges.JS())));
				if (busTargetCandidate != null)
				{
					MBE busTargetCandidates = new MBE();
					busTargetCandidates.M(busTargetCandidate);
					targetCandidateMap.H(busEdge, busTargetCandidates);
				}
				RY portOffset = S.ON(groupEdges.JS());
				S.WN(busEdge, portOffset);
				groupEdges.JS();
				if (markedEdges != null)
				{
					markedEdges.U(busEdge, true);
				}

				for (YBE edgeCursor = groupEdges.DS(); edgeCursor.O; edgeCursor.G())
				{
					ABE edge = edgeCursor.PE;
					// Each group edge keeps its source but now ends at the bus node, with target
					// offset RY.L and a single candidate built from RHE.PE(default(DME), true).
					S.HE(edge, edge.O, busNode);
					S.UN(edge, RY.L);
					MBE candidates = new MBE();
					candidates.M(EHE.NE(RHE.PE(default(DME), true)));
					targetCandidateMap.H(edge, candidates);
					if (markedEdges != null)
					{
						markedEdges.U(edge, true);
					}
				}
				// UW is paired with the HW call made for this group before the edges were moved.
				sideStage.UW(S);
				for (YBE inEdges = busNode.DE(); inEdges.O; inEdges.G())
				{
					S.YE(inEdges.PE);
				}
				for (REE sourceCursor = sources.OS(); sourceCursor.O; sourceCursor.G())
				{
					if (S.PS(sourceCursor.RE))
					{
						S.YE(sourceCursor.RE);
					}
				}
				nodeHider.J(busNode);
			}

			nodeHider.Q();
			// Horizontal buses are compacted first, then vertical ones, each in its own compaction
			// graph.
			this.LCE(S, busDirections, busBounds, EOE.L);
			this.LCE(S, busDirections, busBounds, EOE.P);
			EOE.BOE groupingProvider = new EOE.BOE();
			// While AV.PF runs, the GIC.S provider is wrapped so that bus nodes answer with
			// themselves; the next call restores the original provider.
			groupingProvider.S(S, (OBE)busDirections);
			this.AV.PF(S);
			groupingProvider.S(S);

			for (JU groupCursor = groups.JE(); groupCursor.O; groupCursor.G())
			{
				UBE groupEdges = (UBE)groupCursor.SE;
				if (groupEdges.Count > 1)
				{
					// The first edge of the group now ends at the bus node, so its G leads to the
					// bus node and, through AE, to the bus edge.
					KSE busNode = groupEdges.JS().G;
					ABE busEdge = busNode.AE;
					MBE busPath = S.IN(busEdge);
					RY removed = (RY)busPath.BE();
					RY first = (RY)busPath.W;
					// For a horizontal bus the new first point keeps first.S and takes the bus
					// node's OC. For a vertical bus it takes the bus node's YC and keeps first.P.
					if (busDirections.Q(busNode) == EOE.L)
					{
						if (YKC.S(removed, first))
						{
							busPath.BE();
						}
						first = new RY(first.S, S.OC(busNode));
					}
					else
					{
						if (YKC.P(removed, first))
						{
							busPath.BE();
						}
						first = new RY(S.YC(busNode), first.P);
					}
					busPath.V(first);
					for (YBE edgeCursor = groupEdges.DS(); edgeCursor.O; edgeCursor.G())
					{
						ABE edge = edgeCursor.PE;
						MBE path = S.IN(edge);
						RY removedLast = (RY)path.NE();
						busNode = edge.G;
						RY last = (RY)path.CE;
						// The last point of each group edge is aligned with the bus the same way.
						// The bus path is then added through D, and the edge is reconnected to the
						// bus edge's G, which is the original target.
						if (busDirections.Q(busNode) == EOE.L)
						{
							if (YKC.S(removedLast, last))
							{
								path.NE();
							}
							last = new RY(last.S, S.OC(busNode));
						}
						else
						{
							if (YKC.P(removedLast, last))
							{
								path.NE();
							}
							last = new RY(S.YC(busNode), last.P);
						}
						path.I(last);
						path.D((DES)busPath);
						S.HE(edge, edge.O, busEdge.G);
						S.ZN(edge, path);
					}
					S.QE(busNode);
				}
			}

			// Collinear points left by joining the paths are pruned for every edge in the graph.
			EOE.S(S, S.ZS());
			S.TC(EOE.pp);
			// Steps are undone in the reverse of their setup order: reversal, then preparation,
			// then the candidate maps and keys.
			reversal.P();
			preparation.T();
			S.SC(sourceCandidateMap);
			S.SC(targetCandidateMap);
			S.TC(EHE.V);
			S.TC(EHE.I);
			if (sourceCandidates != null)
			{
				S.LC(EHE.V, sourceCandidates);
			}
			if (targetCandidates != null)
			{
				S.LC(EHE.I, targetCandidates);
			}
			if (sourceConstraints != null)
			{
				S.LC(VHE.S, sourceConstraints);
			}
			if (targetConstraints != null)
			{
				S.LC(VHE.P, targetConstraints);
			}
		}

		public EOE(YCE S)
		{
			this.AV = S;
		}

		/// <summary>
		/// Returns the first candidate whose H is false, or the first candidate when all have H
		/// set. Example: [H true, H false] yields the second. Returns null for a null list and when
		/// candidates.G holds.
		/// </summary>
		private EHE SelectCandidate(DES candidates)
		{
			if (candidates == null || candidates.G)
			{
				return null;
			}
			EHE result = null;
			HG cursor = candidates.HE();
			while (cursor.I)
			{
				EHE current = (EHE)cursor.Z();
				if (result == null)
				{
					result = current;
				}
				if (!current.H)
				{
					return current;
				}
			}
			return result;
		}

		/// <summary>
		/// Collects the source ends when useSource is true, and the target ends otherwise,
		/// consuming the given cursor. A node reached by several edges is passed to M once per
		/// edge.
		/// </summary>
		internal virtual VSE XSE(YBE edges, bool useSource)
		{
			VSE nodes = new VSE();
			while (edges.O)
			{
				nodes.M(useSource ? edges.PE.O : edges.PE.G);
				edges.G();
			}
			return nodes;
		}

		/// <summary>
		/// The walk goes on only through EZE layouters, so an MYE that sits below a layouter that
		/// is not EZE is not found, and null is returned.
		/// </summary>
		internal virtual MYE BCE()
		{
			YCE layouter = this.AV;
			while (layouter is EZE)
			{
				if (layouter is MYE)
				{
					return (MYE)((object)layouter);
				}
				layouter = ((EZE)((object)layouter)).AV;
			}
			return null;
		}

		/// <summary>
		/// Both lists are drained one element at a time through YE, edges before nodes.
		/// </summary>
		internal virtual void ECE(UBE edges, VSE nodes, FZE graph)
		{
			while (!edges.G)
			{
				graph.YE(edges.US());
			}
			while (!nodes.G)
			{
				graph.YE(nodes.XS());
			}
		}

		/// <summary>
		/// The router argument does not affect the result; only the two grouping keys are checked.
		/// </summary>
		internal virtual bool SCE(FZE graph, MYE router)
		{
			if (graph.RE(VHE.L) == null && graph.RE(VHE.T) == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies each edge's Q value through H. NCE below does the same with M and U.
		/// </summary>
		internal virtual XBE CCE(FZE graph, OBE provider)
		{
			XBE map = graph.BC();
			if (provider != null)
			{
				for (YBE edgeCursor = graph.ZS(); edgeCursor.O; edgeCursor.G())
				{
					ABE edge = edgeCursor.PE;
					map.H(edge, provider.Q(edge));
				}
				return map;
			}
			return map;
		}

		internal virtual XBE NCE(FZE graph, OBE provider)
		{
			XBE map = graph.BC();
			if (provider != null)
			{
				for (YBE edgeCursor = graph.ZS(); edgeCursor.O; edgeCursor.G())
				{
					ABE edge = edgeCursor.PE;
					map.U(edge, provider.M(edge));
				}
				return map;
			}
			return map;
		}

		/// <summary>
		/// Node counterpart of NCE, filled from graph.XS.
		/// </summary>
		internal virtual IEE PCE(FZE graph, OBE provider)
		{
			IEE map = graph.XS();
			if (provider != null)
			{
				for (REE nodeCursor = graph.IS(); nodeCursor.O; nodeCursor.G())
				{
					KSE node = nodeCursor.RE;
					map.U(node, provider.M(node));
				}
				return map;
			}
			return map;
		}

		/// <summary>
		/// Scans each edge path in triples of consecutive points. Whenever MU.T(previous, middle,
		/// next) holds, the cell returned by cell.R() is removed and previous is kept for the next
		/// test. ZN is called only for edges whose path changed.
		/// </summary>
		internal static void S(FZE graph, YBE edges)
		{
			while (edges.O)
			{
				ABE edge = edges.PE;
				MBE path = graph.IN(edge);
				QEE cell = path.LE;
				RY previous = (RY)cell.K;
				cell = cell.T();
				RY middle = (RY)cell.K;
				bool changed = false;
				while (true)
				{
					cell = cell.T();
					if (cell != null)
					{
						RY next = (RY)cell.K;
						if (MU.T(previous, middle, next))
						{
							path.ME(cell.R());
							middle = next;
							changed = true;
							continue;
						}
						previous = middle;
						middle = next;
						continue;
					}
					if (changed)
					{
						graph.ZN(edge, path);
						break;
					}
					break;
				}
				edges.G();
			}
		}

		/// <summary>
		/// Key under which PF registers the bus direction map while AV runs.
		/// </summary>
		internal static readonly object pp = "EdgeGroupRouterStage#BUSNODE_DPKEY";

		/// <summary>
		/// Copies each bus node of the given orientation that has bounds into a new VZE, sized and
		/// placed from its bounds box on one axis and its real size and position on the other. The
		/// copies are compacted by JQC, and only one coordinate is written back: BN for horizontal
		/// buses and XC for vertical ones.
		/// </summary>
		internal virtual void LCE(FZE graph, IEE directions, IEE bounds, object orientation)
		{
			FZE compactionGraph = new VZE();
			IEE originals = compactionGraph.XS();
			for (REE nodeCursor = graph.IS(); nodeCursor.O; nodeCursor.G())
			{
				KSE node = nodeCursor.RE;
				if (directions.Q(node) == orientation && bounds.Q(node) != null)
				{
					KSE copy = compactionGraph.IE();
					originals.H(copy, node);
					JY box = (JY)bounds.Q(node);
					if (orientation == EOE.L)
					{
						compactionGraph.TN(copy, box.W, graph.CN(node));
						compactionGraph.RN(copy, box.O, graph.BN(node));
					}
					else
					{
						compactionGraph.TN(copy, graph.SN(node), box.W);
						compactionGraph.RN(copy, graph.XC(node), box.O);
					}
				}
			}
			JQC compactor = new JQC();
			compactor.JRE = true;
			compactor.RI = 5.0;
			compactor.PF(compactionGraph);
			for (REE copyCursor = compactionGraph.IS(); copyCursor.O; copyCursor.G())
			{
				KSE copy = copyCursor.RE;
				KSE node = (KSE)originals.Q(copy);
				if (node != null)
				{
					if (orientation == EOE.L)
					{
						graph.RN(node, graph.XC(node), compactionGraph.BN(copy));
					}
					else
					{
						graph.RN(node, compactionGraph.XC(copy), graph.BN(node));
					}
				}
			}
		}

		internal virtual MBE TCE(FZE graph, UBE edges, object key)
		{
			OBE exclusion = graph.RE(key);
			MBE paths = new MBE();
			for (YBE edgeCursor = edges.DS(); edgeCursor.O; edgeCursor.G())
			{
				// With no provider under key, no path is collected, so the method returns null.
				if (exclusion != null && !exclusion.M(edgeCursor.PE))
				{
					MBE path = graph.IN(edgeCursor.PE);
					if (path.Count > 2)
					{
						path.WE();
						paths.M((object)path);
					}
				}
			}
			// A common run is sought only when at least two paths were collected and not every
			// edge contributed one.
			if (paths.Count <= 1 || paths.Count == edges.Count)
			{
				return null;
			}
			MBE common = new MBE();
			bool done = false;
			while (!done)
			{
				RY shared = null;
				// Each round takes the next point from every path through BE. The point is kept
				// when all paths agree, and the first empty path or mismatch ends the search.
				for (JU pathCursor = paths.JE(); pathCursor.O && !done; pathCursor.G())
				{
					MBE path = (MBE)pathCursor.SE;
					if (path.G)
					{
						done = true;
					}
					else
					{
						RY point = (RY)path.BE();
						if (shared == null)
						{
							shared = point;
						}
						else if (!shared.Equals(point))
						{
							done = true;
						}
					}
				}
				if (!done && shared != null)
				{
					common.M(shared);
				}
			}
			// A single shared point is not a run, so at least two are needed for a result.
			if (common.Count <= 1)
			{
				return null;
			}
			common.WE();
			return common;
		}

		internal class WYE
		{
			/// <summary>
			/// Graph whose group keys are replaced by S and restored by P.
			/// </summary>
			internal FZE pq;

			/// <summary>
			/// VHE.L provider saved by S.
			/// </summary>
			internal OBE pr;

			/// <summary>
			/// VHE.T provider saved by S.
			/// </summary>
			internal OBE L;

			/// <summary>
			/// Edges handled by S that got a generated target group; P and the swap method work on
			/// this list only.
			/// </summary>
			internal UBE T;

			internal XBE R;

			internal XBE K;

			internal WYE(FZE S)
			{
				this.pq = S;
			}

			/// <summary>
			/// Registers two fresh maps under VHE.T and VHE.L. An edge with a VHE.T id keeps it. An
			/// edge with only a VHE.L group gets a target id that pairs the source group with a
			/// running counter, so distinct source groups never share an id. K stays empty, so
			/// VHE.L reads as unset while S is in effect.
			/// </summary>
			internal virtual void S()
			{
				this.T = new UBE();
				this.L = this.pq.RE(VHE.T);
				this.pr = this.pq.RE(VHE.L);
				this.R = this.pq.BC();
				this.K = this.pq.BC();
				this.pq.LC(VHE.T, this.R);
				this.pq.LC(VHE.L, this.K);
				IVC groupIds = new VAC();
				int counter = 0;
				YBE edgeCursor = this.pq.ZS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					if (this.L != null && this.L.Q(edge) != null)
					{
						this.R.H(edge, this.L.Q(edge));
					}
					else
					{
						object sourceGroup = this.pr != null ? this.pr.Q(edge) : null;
						if (sourceGroup != null)
						{
							object targetGroup = groupIds.M(sourceGroup);
							if (targetGroup == null)
							{
								targetGroup = zaldaNia.jalsaTro.Algorithms.Util.Tuple.S(sourceGroup, (object)(string.Empty + counter));
								counter++;
								groupIds.D(sourceGroup, targetGroup);
							}
							this.R.H(edge, targetGroup);
							MBE path = this.pq.IN(edge);
							// WE, UE and ZN are applied to the edge and its path, and P repeats
							// these same steps for every edge in T to undo them.
							path.WE();
							this.pq.UE(edge);
							this.pq.ZN(edge, path);
							this.T.M(edge);
						}
					}
					edgeCursor.G();
				}
			}

			/// <summary>
			/// Must follow S on the same graph, since it reads T and restores the providers that S
			/// saved.
			/// </summary>
			internal virtual void P()
			{
				YBE edgeCursor = this.T.DS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					MBE path = this.pq.IN(edge);
					path.WE();
					this.pq.UE(edge);
					this.pq.ZN(edge, path);
					edgeCursor.G();
				}
				this.pq.TC(VHE.L);
				this.pq.TC(VHE.T);
				if (this.pr != null)
				{
					this.pq.LC(VHE.L, this.pr);
				}
				if (this.L != null)
				{
					this.pq.LC(VHE.T, this.L);
				}
				this.pq.SC(this.K);
				this.pq.SC(this.R);
			}

			/// <summary>
			/// Swaps the two maps' entries for every edge in T.
			/// </summary>
			public virtual void S(XBE S, XBE P)
			{
				YBE edgeCursor = this.T.DS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					object value = S.Q(edge);
					S.H(edge, P.Q(edge));
					P.H(edge, value);
					edgeCursor.G();
				}
			}
		}


		internal class BOE
		{
			internal OBE ps;

			public BOE()
			{
			}

			/// <summary>
			/// The wrapper is installed only when a GIC.S provider exists, so the restore call
			/// below does nothing otherwise.
			/// </summary>
			internal virtual void S(FZE S, OBE P)
			{
				this.ps = S.RE(GIC.S);
				if (this.ps != null)
				{
					OBE poe = new BOE.XYE(this, P);
					S.LC(GIC.S, poe);
				}
			}

			internal virtual void S(FZE S)
			{
				if (this.ps != null)
				{
					S.LC(GIC.S, this.ps);
				}
			}

			private sealed class XYE : PO
			{
				private readonly OBE R;
				private readonly BOE K;

				public XYE(BOE owner, OBE provider)
				{
					this.K = owner;
					this.R = provider;
				}

				/// <summary>
				/// Any object for which the bus provider has a value is returned as itself; every
				/// other query goes to the saved provider.
				/// </summary>
				public override object Q(object S)
				{
					if (this.R.Q(S) != null)
					{
						return S;
					}
					return this.K.ps.Q(S);
				}
			}


		}


		/// <summary>
		/// Forwards both calls to AJE; PF sets MW before each HW call.
		/// </summary>
		internal class GYE : AJE
		{
			protected internal override void HW(FZE S)
			{
				base.HW(S);
			}

			protected internal override void UW(FZE S)
			{
				base.UW(S);
			}

			public GYE()
			{
			}
		}


		internal static readonly object P = "VERTICAL_BUS";

		internal static readonly object L = "HORIZONTAL_BUS";

		/// <summary>
		/// Minimum gap used for the source filter and the bus offset; 15 unless WSE is set.
		/// </summary>
		private double minimumDistance = 15.0;
	}
}
