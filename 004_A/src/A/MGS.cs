/*
 * Runs a graph layout as a fixed sequence of pluggable stages, which are stored in fields and set
 * through the S overloads and flag setters before TK runs. TK builds or reuses a working graph and
 * runs routingStage on it. An optional preprocessingStage may then replace that graph. The result
 * is wrapped in a KGS for compactionStage, edge lengths are raised to fit label descriptors, and
 * the KGS goes to placementStage. Afterwards TK undoes the earlier steps in roughly reverse order
 * and stores timer readings in lastStatistics. When L() is true, the private helpers regroup edges
 * around nodes with KE of at least 4, rewrite their symbol strings and add edges that TK removes
 * after placement.
 */
using System;

namespace A
{
	internal class MGS : NO
	{
		protected AGS nodeContext;
		protected bool usePreparedGraph;
		protected bool consider;
		protected bool nodeSwitchingEnabled;
		protected bool additionalOption;
		private bool minimalEdgeLength;
		protected int minimumDistance;
		protected UHS routingStage;
		protected NHS compactionStage;
		protected BHS placementStage;
		protected MYS preprocessingStage;
		protected NUS nodeSwitchPriorityProvider;
		protected JZE context;
		private GUS portPriorityProvider;
		private PGS lastStatistics;
		private PNS timer;
		private SUE edgeLabelingDefaults;
		protected bool scaleViaSourcePorts = true;

		/// <summary>
		/// Creates one JZE and assigns it to both this.context and the base member JK, so the
		/// distance that S(int) writes to context.AG is seen through JK as well.
		/// </summary>
		public MGS()
		{
            this.nodeContext = null;
            this.context = null;
            this.lastStatistics = null;
            this.timer = new PNS();
            this.edgeLabelingDefaults = new SUE();
            SF = false;
            XK = false;
            this.context = new JZE();
            JK = this.context;
            PK = true;
            if (nodeSwitchingEnabled)
            {
                this.nodeSwitchPriorityProvider = new NUS();
            }
            BF = false;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(SUE defaults)
		{
			this.edgeLabelingDefaults = defaults;
		}

		/// <summary>
		/// TK reads this only when P(true) has selected prepared mode; it is then used as the
		/// working graph instead of a new AGS built from the input.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(AGS provider)
		{
            this.nodeContext = provider;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(GUS provider)
		{
			this.portPriorityProvider = provider;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int J()
		{
			return this.minimumDistance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(int distance)
		{
            this.context.AG = distance;
            this.minimumDistance = distance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool L()
		{
			return this.minimalEdgeLength;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(bool value)
		{
			this.minimalEdgeLength = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool P()
		{
			return consider;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void T(bool b)
		{
			this.consider = b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool T()
		{
			return this.scaleViaSourcePorts;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(bool value)
		{
			this.scaleViaSourcePorts = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool D()
		{
			return this.nodeSwitchingEnabled;
		}

		/// <summary>
		/// When true, TK calls nodeSwitchPriorityProvider after compaction and after placement
		/// without a null check, so a provider must be set through S(NUS) first.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(bool value)
		{
			this.nodeSwitchingEnabled = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool F()
		{
			return this.additionalOption;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void K(bool value)
		{
			this.additionalOption = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(bool value)
		{
			// Sets whether the prepared-graph mode is used.
			this.usePreparedGraph = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual UHS Q()
		{
			return routingStage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(UHS stage)
		{
			this.routingStage = stage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual NHS Z()
		{
			return compactionStage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(NHS stage)
		{
			this.compactionStage = stage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual BHS I()
		{
			return placementStage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(BHS stage)
		{
			this.placementStage = stage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual MYS R()
		{
			return preprocessingStage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(MYS stage)
		{
			this.preprocessingStage = stage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual NUS K()
		{
			return nodeSwitchPriorityProvider;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(NUS value)
		{
			this.nodeSwitchPriorityProvider = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual PGS M()
		{
			return lastStatistics;
		}

		/// <summary>
		/// Accepts every graph; TK handles graphs without edges or nodes itself.
		/// </summary>
		public override bool LK(FZE graph)
		{
			return true;
		}

		/// <summary>
		/// True only when the placement stage is an EHS whose T() returns 0; TK then sets up
		/// labelPlacer before routing and calls labelPlacer.S() near the end.
		/// </summary>
		private bool IsLabeler() {
			bool result = false;
			if(this.I() is EHS) {
				EHS style = (EHS) this.I();
				if (style.T() == 0) {
					result = true;
				}
			}
			return result;
		}

		protected override void FK(KZE reader, object qualifier) {
		}

		protected override void VK(KZE reader, object qualifier) {
		}

		/// <summary>
		/// Maps an edge of the result graph back to the AGS copy: it goes through U first when W
		/// reports the edge, then R. It returns the SUE that the graph's LUE.TE provider holds for
		/// that edge, and edgeLabelingDefaults if there is no original edge, no graph, no provider
		/// or no entry.
		/// </summary>
		private SUE ReadAdditionalData(ABE v, KGS resultGraph)
		{
			AGS graphCopy = (AGS) resultGraph.M();
			ABE original = graphCopy.W(v) ? graphCopy.R(graphCopy.U(v)) : graphCopy.R(v);
			if (original != null && v.H != null)
			{
				OBE descriptors = v.H.RE(LUE.TE);
				if (descriptors != null && descriptors.Q(original) != null)
				{
					return (SUE) descriptors.Q(original);
				}
			}
			return edgeLabelingDefaults;
		}

		/// <summary>
		/// Lays out graph in place. lastStatistics is replaced on every call, and abortHandler.O()
		/// runs between the major phases.
		/// </summary>
		public override void TK(FZE graph)
		{
            HDC.T(this, 1, "---->> Starting Layout algorithm:");
            this.lastStatistics = new PGS();
			PNS totalTimer = new PNS();
			DebugOutput(graph);
			QX abortHandler = QX.EE(graph);

			// A graph without edges only gets its first node at the origin, a graph without nodes
			// nothing, and both skip every stage.
			if (graph.SS == 0)
			{
				if (graph.BS > 0)
				{
					graph.LN(graph.IS().RE, 0.0, 0.0);
				}
				return;
			}

			// Captured before any stage changes the graph; a TUS provider receives this list after
			// preprocessing.
			UBE originalEdges = new UBE(graph.ZS());
			// In prepared mode, routing, the compactor and the optimizer are all skipped, and
			// orthogonalGraph.Z() runs at the end instead of routingStage.SE().
			AGS workingGraph = usePreparedGraph ? nodeContext : new AGS(graph);
			UWS labelPlacer = new UWS();
			if (IsLabeler())
			{
				labelPlacer.S(graph, minimumDistance);
			}
			if (D())
			{
				OBE switchData = graph.RE(JDE.S);
				if (switchData != null)
				{
					nodeSwitchPriorityProvider.NE(workingGraph, switchData, minimumDistance);
				}
			}

			abortHandler.O();
			IGS optimizer = new IGS();
			ZGS compactor = new ZGS();
			compactor.S((double) minimumDistance);
			// The optimizer and compactor get the input graph here and the KGS after compaction,
			// gated by the same flags, so each half only runs together with the other.
			if (!usePreparedGraph)
			{
				if (scaleViaSourcePorts)
				{
					optimizer.S(graph);
				}
				if (consider)
				{
					compactor.S(graph);
				}
				timer.V();
				routingStage.BE(workingGraph);
				// EE is skipped if routingStage.BE left the graph without edges.
				if (graph.SS != 0)
				{
					routingStage.EE();
				}
				lastStatistics.P = (int) timer.L();
				lastStatistics.H = workingGraph.K();
				DebugOutput(graph);
			}

			abortHandler.O();
			if (preprocessingStage != null)
			{
				preprocessingStage.EE(minimumDistance);
				preprocessingStage.BE(workingGraph);
				preprocessingStage.SE();
				// Every later step uses the graph returned by CE, and preprocessingStage.NE() near
				// the end is the matching call after placement.
				workingGraph = preprocessingStage.CE();
				if (nodeSwitchPriorityProvider is TUS)
				{
					OBE switchData = graph.RE(JDE.S);
					if (switchData != null)
					{
						((TUS) nodeSwitchPriorityProvider).S(portPriorityProvider, workingGraph, switchData, originalEdges);
					}
				}
			}
			KGS orthogonalGraph = new KGS(workingGraph);

			timer.V();
			compactionStage.CE(orthogonalGraph);
			UBE createdEdges = new UBE();
			// Compaction and the optional edge regrouping only run when the KGS graph has edges;
			// createdEdges stays empty otherwise.
			if (orthogonalGraph.Q().SS != 0)
			{
				compactionStage.NE();
				if (L())
				{
					createdEdges.BS(CreateTopBottomLeftRightLists(orthogonalGraph));
				}
			}
			lastStatistics.K = (int) timer.L();

			if (!usePreparedGraph)
			{
				if (consider)
				{
					compactor.S(orthogonalGraph);
					compactor.S();
				}
				if (scaleViaSourcePorts)
				{
					optimizer.S(orthogonalGraph);
					optimizer.S();
				}
			}

			lastStatistics.U = compactionStage.PE();
			DebugOutput(graph);
			abortHandler.O();

			// Passes EE every edge for which Q returns false, before descriptors are looked up, so
			// those edges are set up before the loops below.
			ABE[] edges = orthogonalGraph.Q().AS();
			for (int i = 0; i < edges.Length; i++)
			{
				ABE edge = edges[i];
				if (!orthogonalGraph.Q(edge))
				{
					orthogonalGraph.EE(edge);
				}
			}

			FZE resultGraph = (FZE) orthogonalGraph.Q();
			// Descriptor values from descriptor.F() are stored per edge, so the node-switch
			// provider and the length loop read the same values.
			XBE descriptors = TJC.R();
			YBE edgeCursor = resultGraph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (!orthogonalGraph.Q(edge))
				{
					SUE descriptor = ReadAdditionalData(edge, orthogonalGraph);
					if (descriptor != null)
					{
						descriptors.H(edge, descriptor.F());
					}
				}
				edgeCursor.G();
			}

			if (D())
			{
				nodeSwitchPriorityProvider.S(descriptors);
				nodeSwitchPriorityProvider.S(orthogonalGraph);
				nodeSwitchPriorityProvider.PE();
			}

			// Raises edge lengths so that labels fit. Example with minimumDistance 5, segments 10,
			// K 5, T 10 and R 5: minLength 3, sourceLength 4, targetLength 3 and bothLength 5. If
			// F(edge) is 2, length starts at 3, and when both end nodes are regular it becomes 5.
			edgeCursor = resultGraph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				if (!orthogonalGraph.Q(edge))
				{
					SUE descriptor = (SUE) descriptors.Q(edge);
					if (descriptor != null)
					{
						int segments = SegmentsEvaluation(edge, resultGraph, orthogonalGraph);
						int minLength = MAC.S(Math.Ceiling((segments + descriptor.K) / minimumDistance));
						int sourceLength = MAC.S(Math.Ceiling((segments + descriptor.T) / minimumDistance));
						int targetLength = MAC.S(Math.Ceiling((segments + descriptor.R) / minimumDistance));
						int bothLength = MAC.S(Math.Ceiling((segments + descriptor.R + descriptor.T) / minimumDistance));
						int length = Math.Max(minLength, orthogonalGraph.F(edge));
						bool sourceRegular = LabelIsNSRegular(edge.O, orthogonalGraph);
						bool targetRegular = LabelIsNSRegular(edge.G, orthogonalGraph);
						// Only one branch applies: the two-sided length when both ends are
						// regular, otherwise the length for whichever single end is regular. The
						// length never decreases.
						if (sourceRegular && targetRegular && length < bothLength)
						{
							length = bothLength;
						}
						else if (sourceRegular && length < sourceLength)
						{
							length = sourceLength;
						}
						else if (targetRegular && length < targetLength)
						{
							length = targetLength;
						}
						orthogonalGraph.S(edge, length);
						// The edge returned by D for this edge gets the same length, so the two
						// stay equal.
						orthogonalGraph.S(orthogonalGraph.D(edge), length);
					}
				}
				edgeCursor.G();
			}

			abortHandler.O();
			timer.V();
			// Placement gets the distance, the KGS and lastStatistics before M() runs it; its
			// elapsed time goes into lastStatistics.F.
			EJE.O(graph);
			placementStage.J(minimumDistance);
			placementStage.D(orthogonalGraph);
			placementStage.H(lastStatistics);
			placementStage.M();
			lastStatistics.F = (int) timer.L();

			if (D())
			{
				nodeSwitchPriorityProvider.S(labelPlacer);
				orthogonalGraph.T();
				nodeSwitchPriorityProvider.L();
			}

			// Edges added by the regrouping helpers during compaction are removed from the working
			// graph once placement is done.
			YBE createdCursor = createdEdges.DS();
			while (createdCursor.O)
			{
				ABE created = createdCursor.PE;
				workingGraph.F(created);
				createdCursor.G();
			}

			if (preprocessingStage != null)
			{
				preprocessingStage.NE();
			}
			if (nodeSwitchingEnabled)
			{
				nodeSwitchPriorityProvider.P();
			}
			if (usePreparedGraph)
			{
				orthogonalGraph.Z();
			}
			if (!usePreparedGraph)
			{
				routingStage.SE();
			}

			orthogonalGraph.S();
			DebugOutput(graph);
			if (IsLabeler())
			{
				labelPlacer.S();
			}

			// Only an ESC routing stage supplies the extra counters; for any other stage those
			// fields keep their defaults.
			if (routingStage is ESC)
			{
				ESC routingStatistics = (ESC) routingStage;
				lastStatistics.L = routingStatistics.P();
				lastStatistics.T = routingStatistics.F();
				lastStatistics.R = routingStatistics.V();
			}
			lastStatistics.bdn = (int) totalTimer.L();
            HDC.T(this, 1, "---> Total running time of the algorithm: " + totalTimer);
            HDC.T(this, 1, "<<---- Leaving algorithm");
		}

        /// <summary>
        /// Only nodes for which R holds and whose KE is at least 4 are split into four side lists.
        /// Each side is passed to SetTopBottom, then all sides are joined in order and passed to
        /// SplitStringBySymbol. The returned list holds every replacement edge created, for TK to
        /// remove later.
        /// </summary>
        private UBE CreateTopBottomLeftRightLists(KGS context)
        {
            MBE sets = new MBE();
            REE it = context.Q().IS();
            while (it.O)
            {
                KSE node = it.RE;
                if (context.R(node) && node.KE >= 4)
                {
                    sets.M(SetUpRightLists(node, context));
                }
                it.G();
            }

            UBE lists = new UBE();
            JU setCursor = sets.JE();
            while (setCursor.O)
            {
                UBE[] sides = (UBE[]) setCursor.SE;
                UBE joined = new UBE();
                for (int i = 0; i < sides.Length; i++)
                {
                    this.SetTopBottom(sides[i], context);
                    joined.BS(sides[i]);
                }
                UBE replacements = this.SplitStringBySymbol(joined, context);
                lists.BS(replacements);
                setCursor.G();
            }
            return lists;
        }

        /// <summary>
        /// Compares each chain with the next one and finally the last with the first, so the list
        /// is treated as a ring. With two entries, both (a,b) and (b,a) are tested. Fewer than two
        /// entries return an empty list.
        /// </summary>
        private UBE SplitStringBySymbol(UBE list, KGS context)
        {
            UBE result = new UBE();
            if (list.Count < 2)
            {
                return result;
            }

            MGS.SymbolChain last = null;
            MGS.SymbolChain first = null;
            YBE it = list.DS();
            while (it.O)
            {
                MGS.SymbolChain current = new MGS.SymbolChain(it.PE, context);
                if (last == null)
                {
                    first = current;
                }
                else if (MGS.CheckReplacementAllowed(last, current, context))
                {
                    result.M(MGS.CreateReplacement(last, current, context));
                }
                last = current;
                it.G();
            }
            // This closes the ring.
            if (MGS.CheckReplacementAllowed(last, first, context))
            {
                result.M(MGS.CreateReplacement(last, first, context));
            }
            return result;
        }

        /// <summary>
        /// Allows a replacement only when both chains are single, when V of the second chain's edge
        /// is at most 1, and when P returns true for the two chains' successor values.
        /// </summary>
        private static bool CheckReplacementAllowed(MGS.SymbolChain start, MGS.SymbolChain qualifier, KGS context)
        {
            if (!start.IsSingle() || !qualifier.IsSingle())
            {
                return false;
            }
            if (context.V(qualifier.GetItem()) > 1)
            {
                return false;
            }
            return qualifier.GetSuccessor().P(start.GetSuccessor());
        }

        /// <summary>
        /// Creates an edge from the second chain's end node to the first chain's end node and
        /// registers it in the AGS copy under the item of the second chain. It labels the edge with
        /// one of four symbols, chosen by which SGS constant matches that chain's successor. If
        /// none matches, no symbol is set.
        /// </summary>
        private static ABE CreateReplacement(MGS.SymbolChain start, MGS.SymbolChain qualifier, KGS context)
        {
            ABE newQual = context.Q().ZE(qualifier.GetEndNode(), start.GetEndNode());

            AGS graphCopy = (AGS)context.M();
            graphCopy.S(graphCopy.G(qualifier.GetItem()), newQual);

            SGS direction = qualifier.GetSuccessor();
            if (SGS.bda.P(direction))
            {
                context.S(newQual, "<");
            }
            else if (SGS.bdc.P(direction))
            {
                context.S(newQual, ">");
            }
            else if (SGS.bdb.P(direction))
            {
                context.S(newQual, "^");
            }
            else if (SGS.bdd.P(direction))
            {
                context.S(newQual, "_");
            }
            // T is applied to the new edge and to both of its end nodes.
            context.T(newQual);
            context.T(newQual.O);
            context.T(newQual.G);
            return newQual;
        }

        /// <summary>
        /// Leaves the list unchanged if it has fewer than three edges, or if any target fails R,
        /// has a label longer than 2 or has KE other than 2.
        /// </summary>
        private void SetTopBottom(UBE list, KGS context)
        {
            if (list.Count < 3)
            {
                return;
            }
            bool ok = true;
            YBE it = list.DS();

            for (; it.O; it.G())
            {
                ABE edge = it.PE;
                if (!context.R(edge.G) || context.L(edge).Length > 2 || edge.G.KE != 2)
                {
                    ok = false;
                    break;
                }
            }
            if (!ok)
            {
                return;
            }

            // Each edge's offset is its index minus Count/2. Four edges get -2, -1, 0 and 1; three
            // get -1, 0 and 1. The edge at offset 0 keeps only the first character of its label.
            int mid = list.Count / 2;
            int count = 0;
            it = list.DS();
            while (it.O)
            {
                ABE found = it.PE;
                string newstr = ShiftSymbol(found, count - mid, context);
                context.S(found, newstr);
                context.T(found);
                it.G();
                count++;
            }
        }

        /// <summary>
        /// Keeps the first character of the label and, for a nonzero offset, appends a
        /// perpendicular symbol whose choice depends on the sign. For example, "&lt;" with offset
        /// -1 becomes "&lt;_", and "^" with offset 2 becomes "^&gt;".
        /// </summary>
        private static string ShiftSymbol(ABE item, int dislocation, KGS context)
        {
            String symbol = MAC.S(context.L(item), 0, 1);
            if (0 == dislocation)
            {
                return symbol;
            }
            if ("<".Equals(symbol))
            {
                return symbol + (dislocation < 0 ? "_" : "^");
            }
            if (">".Equals(symbol))
            {
                return symbol + (dislocation < 0 ? "^" : "_");
            }
            if ("^".Equals(symbol))
            {
                return symbol + (dislocation < 0 ? "<" : ">");
            }
            return symbol + (dislocation < 0 ? ">" : "<");
        }

        /// <summary>
        /// Walks VE edges around the node, starting at the first edge whose V is positive. A new
        /// group starts at each later edge with a nonzero V. For example, V values 1,0,2,0,1 give
        /// the groups [e0,e1], [e2,e3], [e4] and an empty fourth group.
        /// </summary>
        private static UBE[] SetUpRightLists(KSE node, KGS context)
        {
            UBE[] res = new UBE[4];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = new UBE();
            }
            int cmp = 0;
            ABE start = FindFirstString(node, context);
            YBE it = node.JE(start);
            int number = 0;
            while (number < node.VE)
            {
                ABE current = it.PE;
                if (number > 0 && context.V(current) != 0)
                {
                    cmp++;
                }
                res[cmp].M(current);
                it.LE();
                number++;
            }
            return res;
        }

        /// <summary>
        /// Returns the first edge with V greater than 0, or null if none has one.
        /// </summary>
        private static ABE FindFirstString(KSE node, KGS context)
        {
            YBE it = node.JE();
            while (it.O)
            {
                ABE start = it.PE;
                if (context.V(start) > 0)
                {
                    return start;
                }
                it.G();
            }
            return null;
        }

        /// <summary>
        /// A node counts as regular when R holds for it. Otherwise a YHS routing stage decides
        /// through T().RE, and for any other routing stage the node is not regular.
        /// </summary>
        private bool LabelIsNSRegular(KSE node, KGS context)
        {
            if (context.R(node))
            {
                return true;
            }
            else if (Q() is YHS)
            {
                return ((YHS)this.Q()).T().RE(node);
            }
            return false;
        }

        /// <summary>
        /// Adds half of SN or CN for each neighbour that satisfies R, reached through JE of the
        /// source or DE of the target, excluding root. SN is used when the edge's SE matches bda or
        /// bdc. The sum is truncated after each addition: 0 + 2.5 gives 2, then 2 + 1.5 gives 3.
        /// </summary>
        private int SegmentsEvaluation(ABE root, FZE graph, KGS context)
        {
            int result = 0;
            if (context.F(root.O))
            {
                YBE it = root.O.JE();
                while (it.O)
                {
                    ABE item = it.PE;
                    KSE node = item.G;
                    if (item != root && context.R(node))
                    {
                        SGS pred = context.SE(item);
                        bool qual = (SGS.bda.P(pred) || SGS.bdc.P(pred));
                        result = (int)(result + (qual ? graph.SN(node) * .5 : graph.CN(node) * .5));
                    }
                    it.G();
                }
            }
            if (context.F(root.G))
            {
                YBE it = root.G.DE();
                while (it.O)
                {
                    ABE item = it.PE;
                    KSE node = item.O;
                    if (item != root && context.R(node))
                    {
                        SGS pred = context.SE(item);
                        bool qual = (SGS.bda.P(pred) || SGS.bdc.P(pred));
                        result = (int)(result + (qual ? graph.SN(node) * .5 : graph.CN(node) * .5));
                    }
                    it.G();
                }
            }
            return result;
        }

        private void DebugOutput(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            HDC.T(this, "Node Map Count: " + graph.NC.Length);
            HDC.T(this, "Edge Map Count: " + graph.PC.Length);
        }

        /// <summary>
        /// Holds the concatenated labels of a path that starts at an edge and passes through nodes
        /// for which F holds, together with the direction values read from its first and last
        /// characters.
        /// </summary>
        private class SymbolChain
        {
            private readonly KSE endNode;
            private readonly string symbol;
            private readonly bool isSingle;
            private readonly SGS successor;
            private readonly SGS predecessor;
            private readonly ABE item;

            internal SymbolChain(ABE item, KGS context)
            {
                this.item = item;
                this.symbol = context.L(item);
                ABE currentArcEnd = item;
                // At each node for which F holds, the walk continues on whichever of AE and ZE is
                // not the edge returned by D, and appends that edge's label.
                while (context.F(currentArcEnd.G))
                {
                    ABE next = context.D(currentArcEnd);
                    currentArcEnd = (currentArcEnd.G.AE == next)
                                   ? currentArcEnd.G.ZE
                                   : currentArcEnd.G.AE;
                    symbol += context.L(currentArcEnd);
                }
                endNode = currentArcEnd.G;
                // A chain is single when it ends at a node with KE 2 and its symbol is shorter
                // than three characters, or is three characters whose first and last match, such
                // as "<^<".
                isSingle = endNode.KE == 2 && (symbol.Length < 3
                            || symbol.Length == 3 && symbol[0] == symbol[2]);
                predecessor = SGS.S(symbol[0]);
                successor = SGS.S(symbol[symbol.Length - 1]);
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual ABE GetItem()
            {
                return item;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual SGS GetPredecessor()
            {
                return predecessor;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual SGS GetSuccessor()
            {
                return successor;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual bool IsSingle()
            {
                return isSingle;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual string GetSymbol()
            {
                return symbol;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public virtual KSE GetEndNode()
            {
                return endNode;
            }
        }
    }
}
