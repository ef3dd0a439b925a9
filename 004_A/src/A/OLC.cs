/*
 * Makes edges that carry port candidate lists share candidate bends and offsets. When a source or
 * target candidate provider is registered, SE wraps each such edge's list in one ULC per node,
 * domain and side. It also reverses edges whose candidates are given at the target, and puts
 * wrapping providers in place that swap source and target answers for those edges. Per group, CE
 * gathers candidate bends and a common offset, NE and IE register the routed edge's bends, and ZE
 * puts original bends back and aligns paths that start together. ME restores every provider and
 * edge direction.
 */
namespace A
{
	/// <summary>
	/// Handles port candidates of edges during port optimization.
	/// </summary>
	internal class OLC : RO
	{
		/*====================================================================*
         * Fields                                                              *
         *====================================================================*/
		private readonly VAC bendOrigins;
		/// <summary>
		/// Maps a layout path to the copied bends that CollectBends found in it in place of
		/// originals; RestoreBends and FindNeighbour read it back.
		/// </summary>
		private readonly VAC extraBends;
		/// <summary>
		/// Edges reversed by WrapPortCandidates. The wrapping providers consult it to swap source
		/// and target answers, and RestoreProviders reverses exactly these edges again.
		/// </summary>
		private XBE reversedEdges;
		/// <summary>
		/// Wrapper of the group now being processed. NE compares it with the previous one and
		/// clears both bend maps when they differ, so copied bends carry over only between
		/// consecutive groups that use an equal list.
		/// </summary>
		private OLC.ULC currentCandidates;
		private OLC.ULC previousCandidates;
		private bool enabled;
		/// <summary>
		/// Providers saved before being replaced. A null value means none was registered, so
		/// RestoreProviders removes the key instead of registering it again.
		/// </summary>
		private OBE sourceCandidateProvider;
		private OBE targetCandidateProvider;
		private OBE sourcePortProvider;
		private OBE targetPortProvider;
		private OBE sourceGroupProvider;
		private OBE targetGroupProvider;
		private OBE edgeDataProvider;
		/*====================================================================*
         * Constructor                                                         *
         *====================================================================*/

		internal OLC()
		{
			// Maps each copied bend made in AssignBends to the original bend it stands for.
			bendOrigins = new VAC();
			extraBends = new VAC();
		}

		protected internal override void SE(AW context)
		{
			base.SE(context);
			FZE graph = context.K;
			// Only a registered source or target candidate provider turns the rest of the class
			// on; otherwise every per-group hook returns at once.
			enabled = graph.RE(VHE.L) != null || graph.RE(VHE.T)
			    != null;
			if (enabled)
			{
				WrapPortCandidates();
			}
		}

		protected internal override void ME()
		{
			if (enabled)
			{
				RestoreProviders();
				ClearBendMaps();
				// Clearing both lists keeps a later run from comparing against a wrapper from this
				// one.
				previousCandidates = null;
				currentCandidates = null;
			}
			base.ME();
		}

		/*====================================================================*
         * Processing methods                                         *
         *====================================================================*/
		/// <summary>
		/// Wraps the edge port candidate lists to be used by the port optimizer.
		/// </summary>
		private void WrapPortCandidates()
		{
			FZE graph = BE.K;
			OBE portCandidateSource = graph.RE(VHE.L);
			OBE portCandidateTarget = graph.RE(VHE.T);
			// create and register the provider that maps edges to their
			// port candidate list wrappers
			XBE candidateLists = TJC.R();
			VAC livingPortCandidateListWrappers = new VAC();
			// The map is registered before it is filled; it is the same object, so the entries
			// added below become visible through DG.M.
			graph.LC(DG.M, candidateLists);
			// edges whose port candidates are given at their target get
			// reversed during processing
			reversedEdges = TJC.R();
			YBE it = graph.ZS();
			while (it.O)
			{
				ABE edge = it.PE;
				OLC.ULC wrapper = null;
				// Source candidates win: an edge with both kinds gets a source-side wrapper keyed
				// by edge.O and is not reversed.
				if (portCandidateSource != null && portCandidateSource.Q(
						edge) != null)
				{
					System.Object domain = portCandidateSource.Q(edge
					                                             );
					wrapper = new OLC.ULC(edge.O, domain, false);
				}
				else if (portCandidateTarget != null && portCandidateTarget.Q(
						edge) != null)
				{
					System.Object domain = portCandidateTarget.Q(edge)
					                       ;
					wrapper = new OLC.ULC(edge.G, domain, true);
					graph.UE(edge);
					EJE.U(graph.ZC(edge));
					// Recording the edge lets RestoreProviders repeat the same two calls on it
					// later.
					reversedEdges.U(edge, true);
				}
				if (wrapper != null)
				{
					// edges with equal port candidate lists share one wrapper
					if (livingPortCandidateListWrappers.Q(wrapper))
					{
						wrapper = (OLC.ULC)livingPortCandidateListWrappers.M(wrapper);
					}
					else
					{
						livingPortCandidateListWrappers.D(wrapper, wrapper);
					}
					wrapper.T.M(edge);
					candidateLists.H(edge, wrapper);
				}
				it.G();
			}
			// register providers that swap source and target data of
			// reversed edges
			sourcePortProvider = graph.RE(VHE.S);
			targetPortProvider = graph.RE(VHE.P);
			sourceGroupProvider = graph.RE(EHE.V);
			targetGroupProvider = graph.RE(EHE.I);
			sourceCandidateProvider = portCandidateSource;
			targetCandidateProvider = portCandidateTarget;
			graph.LC(VHE.S, new OLC.SourcePortProvider(this));
			graph.LC(VHE.P, new OLC.TargetPortProvider(this));
			graph.LC(EHE.V, new OLC.SourceGroupProvider(this));
			graph.LC(EHE.I, new OLC.TargetGroupProvider(this));
			graph.LC(VHE.L, new OLC.SourceCandidateProvider(this));
			graph.LC(VHE.T, new OLC.TargetCandidateProvider(this));
			// replace the edge data provider with proxies for edges with
			// port candidates
			edgeDataProvider = graph.RE(DG.TE);
			if (edgeDataProvider != null)
			{
				XBE edgeData = TJC.R();
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					// Edges without a wrapper keep their own data. Edges with one get a proxy
					// whose source offset is the wrapper's common value V.
					CG data = BE.V.VF(edge);
					if (candidateLists.Q(edge) != null)
					{
						edgeData.H(edge, new OLC.ProxyEdgeData(this, data, edge, reversedEdges.M(edge)));
					}
					else
					{
						edgeData.H(edge, data);
					}
					edges.G();
				}
				graph.LC(DG.TE, edgeData);
			}
		}

		/// <summary>
		/// Restores the original data providers and edge directions.
		/// </summary>
		private void RestoreProviders()
		{
			FZE graph = BE.K;
			// Each key follows the same rule: re-register the saved provider and drop the
			// reference, or remove the key when nothing was saved.
			if (sourcePortProvider == null)
			{
				graph.TC(VHE.S);
			}
			else
			{
				graph.LC(VHE.S, sourcePortProvider);
				sourcePortProvider = null;
			}
			if (targetPortProvider == null)
			{
				graph.TC(VHE.P);
			}
			else
			{
				graph.LC(VHE.P, targetPortProvider);
				targetPortProvider = null;
			}
			if (sourceGroupProvider == null)
			{
				graph.TC(EHE.V);
			}
			else
			{
				graph.LC(EHE.V, sourceGroupProvider);
				sourceGroupProvider = null;
			}
			if (targetGroupProvider == null)
			{
				graph.TC(EHE.I);
			}
			else
			{
				graph.LC(EHE.I, targetGroupProvider);
				targetGroupProvider = null;
			}
			if (sourceCandidateProvider == null)
			{
				graph.TC(VHE.L);
			}
			else
			{
				graph.LC(VHE.L, sourceCandidateProvider);
				sourceCandidateProvider = null;
			}
			if (targetCandidateProvider == null)
			{
				graph.TC(VHE.T);
			}
			else
			{
				graph.LC(VHE.T, targetCandidateProvider);
				targetCandidateProvider = null;
			}
			if (edgeDataProvider == null)
			{
				graph.TC(DG.TE);
			}
			else
			{
				graph.LC(DG.TE, edgeDataProvider);
				edgeDataProvider = null;
			}
			// restore the original edge directions
			YBE it = graph.ZS();
			while (it.O)
			{
				ABE edge = it.PE;
				if (reversedEdges.M(edge))
				{
					graph.UE(edge);
					EJE.U(graph.ZC(edge));
				}
				it.G();
			}
			// remove the port candidate list provider
			graph.TC(DG.M);
			reversedEdges = null;
		}

		protected internal override void CE(IW group)
		{
			base.CE(group);
			if (!enabled)
			{
				return;
			}
			AW context = BE;
			FZE graph = context.K;
			OBE candidateListProvider = graph.RE(DG.M);
			if (candidateListProvider == null)
			{
				return;
			}
			// collect the port candidate lists of the edges
			IAC seen = new IAC();
			// seen.M succeeds only for a wrapper not collected yet, so a list shared by several
			// edges of the group is handled once.
			DBE candidateLists = new IES(2);
			YBE edges = group.G;
			while (edges.O)
			{
				ABE edge = edges.PE;
				OLC.ULC candidates = (OLC.ULC)candidateListProvider
				                     .Q(edge);
				if (candidates != null && seen.M(candidates))
				{
					candidateLists.M((object)candidates);
				}
				edges.G();
			}
			CG defaultData = context.V.FF;
			HG it = candidateLists.HE();
			while (it.I)
			{
				OLC.ULC candidates = (OLC.ULC)it.Z();
				// F marks a list as finished, so a list shared with an earlier group is not filled
				// again.
				if (candidates.F)
				{
					continue;
				}
				if (edgeDataProvider != null)
				{
					// The common offset is the largest offset among the list's edges, read from
					// the other side of the saved data for reversed edges. It starts at 0, so
					// offsets 2 and 5 give V = 5 and only negative offsets give 0. ProxyEdgeData.Q
					// later reports this V.
					double maxOffset = 0.0;
					int i = 0;
					while (i < candidates.T.Count)
					{
						ABE edge = (ABE)candidates.T.NS(i);
						bool reversed = reversedEdges.M(edge);
						CG data = (CG)edgeDataProvider.Q(edge);
						if (data == null)
						{
							data = defaultData;
						}
						double offset;
						if (reversed)
						{
							offset = data.M;
						}
						else
						{
							offset = data.Q;
						}
						maxOffset = System.Math.Max(maxOffset, offset);
						i++;
					}
					candidates.V = maxOffset;
				}
				int j = 0;
				while (j < candidates.T.Count)
				{
					ABE edge = (ABE)candidates.T.NS(j);
					// For each edge not rejected by HF, bends of its neighbourhood become
					// candidates unless their owner port already lists edge.G as a source or
					// target edge. S ignores bends that are already present.
					if (!context.V.HF(edge, graph))
					{
						NG neighbourhood = group.IE.F(edge);
						if (neighbourhood != null && neighbourhood.V != null)
						{
							IES bends = neighbourhood.V.R();
							int k = 0;
							while (k < bends.Count)
							{
								KO bend = (KO)bends.NS(k);
								if (!IsConnected(bend.O, edge.G))
								{
									candidates.S(bend);
								}
								k++;
							}
						}
					}
					j++;
				}
				candidates.F = true;
			}
		}

		protected internal override void NE(IW group)
		{
			base.NE(group);
			if (!enabled)
			{
				return;
			}
			OBE candidateListProvider = BE.K.RE(DG.M);
			currentCandidates = (OLC.ULC)candidateListProvider.Q(group.BE);
			// A missing current or previous wrapper, or a different one, starts the copied-bend
			// bookkeeping from scratch.
			if (currentCandidates == null || previousCandidates == null || !previousCandidates.Equals(currentCandidates))
			{
				ClearBendMaps();
			}
			previousCandidates = currentCandidates;
		}

		private void ClearBendMaps()
		{
			bendOrigins.U();
			extraBends.U();
		}

		protected internal override void IE(IW group)
		{
			if (!enabled)
			{
				return;
			}
			if (currentCandidates != null)
			{
				AssignBends(group);
			}
		}

		protected internal override void ZE(IW group)
		{
			if (!enabled)
			{
				return;
			}
			// Bends must be put back before their styles are copied to the originals and before
			// paths are aligned.
			DBE candidateLists = CollectCandidateLists(group);
			RestoreBends(candidateLists);
			CopyBendStyles(candidateLists);
			AlignBundledPaths(group, candidateLists);
		}

		/// <summary>
		/// Returns the distinct port candidate lists of the edges of the given group.
		/// </summary>
		private DBE CollectCandidateLists(IW group)
		{
			QVC seen = new IAC();
			DBE candidateLists = new IES(2);
			OBE candidateListProvider = BE.K.RE(DG.M);
			YBE edges = group.G;
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (candidateListProvider != null && candidateListProvider.Q(edge) !=
				    null && seen.M(candidateListProvider.Q(edge)))
				{
					candidateLists.M(candidateListProvider.Q(edge));
				}
				edges.G();
			}
			return candidateLists;
		}

		/// <summary>
		/// Puts the original bends back in place of the inserted ones.
		/// </summary>
		private void RestoreBends(DBE candidateLists)
		{
			HG it = candidateLists.HE();
			while (it.I)
			{
				OLC.ULC wrapper = (OLC.ULC)it.Z();
				int i = 0;
				while (i < wrapper.T.Count)
				{
					ABE userEdge = (ABE)wrapper.T.NS(i);
					LW path = EE.U.FE(userEdge);
					// Paths into which CollectBends recorded no copied bends are skipped.
					if (path == null || !extraBends.Q(path))
					{
						i++;
						continue;
					}
					DBE insertedBends = (DBE)extraBends.M(path);
					HG bendIt = insertedBends.HE();
					while (bendIt.I)
					{
						KO bend = (KO)bendIt.Z();
						KO origBend = (KO)bendOrigins.M(bend);
						int idx = path.I(bend);
						// Each copy is swapped back for its original at the same index. The
						// following point's G is then set to the original so it no longer refers
						// to the copy.
						path.V(idx, origBend);
						if (path.Z() > idx + 1)
						{
							KO next = path.F(idx + 1);
							next.G = origBend;
						}
					}
					i++;
				}
			}
		}

		/// <summary>
		/// Copies the data of inserted bends to their original bends.
		/// </summary>
		private void CopyBendStyles(DBE candidateLists)
		{
			HG it = candidateLists.HE();
			while (it.I)
			{
				OLC.ULC wrapper = (OLC.ULC)it.Z();
				DBE bendsList = wrapper.K;
				// Lists without any bends have nothing to copy.
				if (bendsList.G)
				{
					continue;
				}
				HG check = bendsList.HE();
				while (check.I)
				{
					KO bend = (KO)check.Z();
					if (bendOrigins.Q(bend))
					{
						KO origBend = (KO)bendOrigins.M(bend);
						// Only copies appear as keys in bendOrigins; their style W is written back
						// to the bend they replaced.
						origBend.W = bend.W;
					}
				}
			}
		}

		/// <summary>
		/// Aligns the paths of edges that start at the same point.
		/// </summary>
		private void AlignBundledPaths(IW group, DBE candidateLists)
		{
			GG depth = BE.V.OF;
			HG it = candidateLists.HE();
			while (it.I)
			{
				OLC.ULC wrapper = (OLC.ULC)it.Z();
				DBE paths = new IES(wrapper.T.Count);
				int i = 0;
				while (i < wrapper.T.Count)
				{
					ABE userEdge = (ABE)wrapper.T.NS(i);
					// The path is taken from group.U when it has one and from group.IE.I
					// otherwise; edges with neither are left out.
					LW layoutPath = group.U.FE(userEdge);
					if (layoutPath == null)
					{
						layoutPath = group.IE.I(userEdge);
					}
					if (layoutPath != null)
					{
						paths.M((object)layoutPath);
					}
					i++;
				}
				// The first remaining path seeds a bundle. A path joins it when its start equals
				// the seed's start, or shares the same owner O and the same BE and, when BE is
				// set, passes W.G. The seed is always bundled, so each pass removes at least one
				// path and the loop ends.
				while (!paths.G)
				{
					KO first = null;
					DBE neighbourhoods = new IES(paths.Count);
					DBE bundle = new IES(paths.Count);
					int n = 0;
					while (n < paths.Count)
					{
						LW layoutPath = (LW)paths.NS(n);
						KO start = layoutPath.F(0);
						if (first == null)
						{
							first = start;
							bundle.M((object)layoutPath);
							neighbourhoods.M((object)group.IE.F(layoutPath));
						}
						else if (first.Equals(start)
						         || first.O.Equals(start.O) && (object)first.BE == (object)start.BE
						         && (first.BE == null || first.W.G(start.W)))
						{
							neighbourhoods.M((object)group.IE.F(layoutPath));
							bundle.M((object)layoutPath);
						}
						n++;
					}
					// A lone path has nothing to align with. For two or more, contexts are taken
					// from a work list until it is empty, and each context's P may add further
					// contexts.
					if (neighbourhoods.Count > 1)
					{
						MBE pending = new MBE();
						pending.M((object)new JRC(neighbourhoods, 0, depth));
						while (!pending.G)
						{
							JRC context = (JRC)pending.CS(0);
							MBE toBeAdjusted = context.P();
							if (toBeAdjusted.Count > 0)
							{
								pending.BS(toBeAdjusted);
							}
						}
					}
					if (paths.Count != bundle.Count)
					{
						paths.ZE(bundle);
					}
					else
					{
						paths.Clear();
					}
				}
			}
		}

		protected internal override double LE(KO bend)
		{
			// With a non-empty current list, bends registered in it cost 0 and every other bend
			// costs the setting KS. For example, with KS = 10 an unregistered bend costs 10.
			// Without a list, or with an empty one, every bend costs 0.
			if (currentCandidates != null && !currentCandidates.K.G)
			{
				if (currentCandidates.R.Contains(bend))
				{
					return 0.0;
				}
				return EE.EE.U.KS;
			}
			return 0.0;
		}

		protected internal override void PE(DBE bends)
		{
			if (enabled && currentCandidates != null)
			{
				// The current list's bends are handed to the given collection only while this
				// class is active and a group has a wrapper.
				bends.D((DES)currentCandidates.K);
			}
		}

		/// <summary>
		/// Registers the bends of the current edge at the current port candidate list.
		/// </summary>
		private void AssignBends(IW group)
		{
			LW layoutPath = group.U.FE(group.BE);
			if (layoutPath == null)
			{
				return;
			}
			IES origBends = new IES(layoutPath.Z());
			VAC layoutBends = new VAC();
			// origBends keeps the path order of the original bends, and layoutBends maps each of
			// them to the point that actually sits in the path, which may be a copy.
			CollectBends(group, (DBE)origBends, layoutBends);
			int i = 0;
			while (i < origBends.Count)
			{
				KO origBend = (KO)origBends.NS(i);
				KO layoutBend = (KO)layoutBends.M(origBend);
				SG neighbour = FindNeighbour(layoutPath, layoutBend);
				CW style = neighbour.FE;
				// When the neighbour's style FE does not match the bend's style W, a copy carrying
				// FE replaces the layout bend in the list, and bendOrigins records the copy's
				// original for RestoreBends and CopyBendStyles.
				if (!style.G(layoutBend.W))
				{
					KO copy = new KO(origBend);
					copy.W = style;
					bendOrigins.D(copy, origBend);
					currentCandidates.P(layoutBend);
					currentCandidates.S(copy);
				}
				else
				{
					currentCandidates.S(layoutBend);
				}
				i++;
			}
		}

		/// <summary>
		/// Returns the neighbour of the given bend of the given path.
		/// </summary>
		private SG FindNeighbour(LW path, KO bend)
		{
			NG eint = EE.IE.F(path);
			SG firstNeighbour = eint.BE(bend);
			// A bend without its own neighbour is looked up through the copies recorded for the
			// path: the neighbour of the copy whose original is this bend is returned.
			if (firstNeighbour == null)
			{
				DBE allNeighbours = (DBE)extraBends.M(path);
				HG neighbourIt = allNeighbours.HE();
				while (neighbourIt.I)
				{
					KO other = (KO)neighbourIt.Z();
					if (bendOrigins.M(other).Equals(bend))
					{
						return eint.BE(other);
					}
				}
				return null;
			}
			return firstNeighbour;
		}

		/// <summary>
		/// Collects the bends of the current edge that are not owned by its end ports.
		/// </summary>
		private void CollectBends(IW group, DBE origBends, VAC layoutBends)
		{
			LW layoutPath = group.U.FE(group.BE);
			if (layoutPath == null)
			{
				return;
			}
			int i = 0;
			int l = layoutPath.Z();
			while (i < l)
			{
				KO origBend;
				KO layoutBend = layoutPath.F(i);
				// CE is reset to 0 on every point of the path, including points owned by the end
				// ports.
				layoutBend.CE = 0.0;
				PW owner = layoutBend.O;
				// Points owned by the group's end ports, as tested by PE and FE, are not
				// collected.
				if (!group.PE(owner) && !group.FE(owner))
				{
					if (bendOrigins.Q(layoutBend))
					{
						origBend = (KO)bendOrigins.M(layoutBend);
					}
					else
					{
						origBend = layoutBend;
					}
					// A point that is itself a copy is added to this path's list of copies. The
					// list is created on first use.
					if ((object)layoutBend != (object)origBend)
					{
						DBE insertedBends = (DBE)extraBends.M(layoutPath)
						                    ;
						if (insertedBends == null)
						{
							insertedBends = new IES(3);
							extraBends.D(layoutPath, insertedBends);
						}
						insertedBends.M((object)layoutBend);
					}
					layoutBends.D(origBend, layoutBend);
					origBends.M((object)origBend);
				}
				i++;
			}
		}

		/// <summary>
		/// Checks whether the given edge is registered at the given port.
		/// </summary>
		private bool IsConnected(PW port, KSE edge)
		{
			DBE sourceList = GetSourceEdges(port);
			if (sourceList != null && sourceList.Contains(edge))
			{
				return true;
			}
			// The edge counts as connected when it appears in either the source or the target edge
			// list stored on the port.
			DBE targetList = GetTargetEdges(port);
			if (targetList != null)
			{
				return targetList.Contains(edge);
			}
			return false;
		}

		/// <summary>
		/// Returns the edges connected to the given port at their target node.
		/// </summary>
		private DBE GetTargetEdges(PW port)
		{
			return (DBE)port.I(EW.P);
		}

		/// <summary>
		/// Returns the edges connected to the given port at their source node.
		/// </summary>
		private DBE GetSourceEdges(PW port)
		{
			return (DBE)port.I(EW.S);
		}

		/*====================================================================*
         * Callbacks for wrapped data providers from the user graph *
         *====================================================================*/
		private sealed class SourcePortProvider : PO
		{
			private readonly OLC owner;

			public SourcePortProvider(OLC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Reversed edges are answered by the saved target provider and all others by the saved
			/// source provider. The result is null when the chosen provider was not registered.
			/// </summary>
			public override object Q(object key)
			{
				if (owner.reversedEdges.M(key))
				{
					if (owner.targetPortProvider != null)
					{
						return owner.targetPortProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (owner.sourcePortProvider != null)
					{
						return owner.sourcePortProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
			}
		}

		private sealed class TargetPortProvider : PO
		{
			private readonly OLC owner;

			public TargetPortProvider(OLC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Mirror of SourcePortProvider: reversed edges read the saved source provider.
			/// </summary>
			public override object Q(object key)
			{
				if (owner.reversedEdges.M(key))
				{
					if (owner.sourcePortProvider != null)
					{
						return owner.sourcePortProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (owner.targetPortProvider != null)
					{
						return owner.targetPortProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
			}
		}

		private sealed class SourceGroupProvider : PO
		{
			private readonly OLC owner;

			public SourceGroupProvider(OLC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Reversed edges read the saved target group provider; all others read the saved
			/// source group provider.
			/// </summary>
			public override object Q(object key)
			{
				if (owner.reversedEdges.M(key))
				{
					if (owner.targetGroupProvider != null)
					{
						return owner.targetGroupProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (owner.sourceGroupProvider != null)
					{
						return owner.sourceGroupProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
			}
		}

		private sealed class TargetGroupProvider : PO
		{
			private readonly OLC owner;

			public TargetGroupProvider(OLC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Reversed edges read the saved source group provider; all others read the saved
			/// target group provider.
			/// </summary>
			public override object Q(object key)
			{
				if (owner.reversedEdges.M(key))
				{
					if (owner.sourceGroupProvider != null)
					{
						return owner.sourceGroupProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (owner.targetGroupProvider != null)
					{
						return owner.targetGroupProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
			}
		}

		private sealed class SourceCandidateProvider : PO
		{
			private readonly OLC owner;

			public SourceCandidateProvider(OLC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Reversed edges were wrapped from target candidates, so they read the saved target
			/// candidate provider.
			/// </summary>
			public override object Q(object key)
			{
				if (owner.reversedEdges.M(key))
				{
					if (owner.targetCandidateProvider != null)
					{
						return owner.targetCandidateProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (owner.sourceCandidateProvider != null)
					{
						return owner.sourceCandidateProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
			}
		}

		private sealed class TargetCandidateProvider : PO
		{
			private readonly OLC owner;

			public TargetCandidateProvider(OLC owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Reversed edges read the saved source candidate provider; all others read the saved
			/// target one.
			/// </summary>
			public override object Q(object key)
			{
				if (owner.reversedEdges.M(key))
				{
					if (owner.sourceCandidateProvider != null)
					{
						return owner.sourceCandidateProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
				else
				{
					if (owner.targetCandidateProvider != null)
					{
						return owner.targetCandidateProvider.Q(key);
					}
					else
					{
						return null;
					}
				}
			}
		}

		/*====================================================================*
         * Helper class for port candidate lists                              *
         *====================================================================*/
		internal sealed class ULC
		{
			private readonly KSE node;
			private readonly object domain;
			private readonly bool atTarget;
			/// <summary>
			/// T holds the edges sharing the list, R the bend set for fast membership tests, and K
			/// the same bends in insertion order. F marks the list as finished by CE, and V holds
			/// the common offset.
			/// </summary>
			internal readonly IES T;
			internal readonly IAC R;
			internal readonly DBE K;
			internal bool F;
			internal double V;

			internal ULC(KSE node, object domain, bool atTarget)
			{
				this.node = node;
				this.domain = domain;
				this.atTarget = atTarget;
				T = new IES(5);
				R = new IAC();
				K = new MBE();
			}

			public bool S(KO bend)
			{
				// A bend enters K only when R accepts it, so K never holds a duplicate.
				bool result = R.M(bend);
				if (result)
				{
					K.M((object)bend);
				}
				return result;
			}

			public bool P(KO bend)
			{
				// The bend leaves K only when it was in R, which keeps the two collections in
				// step.
				bool res = R.Remove(bend);
				if (res)
				{
					K.Remove(bend);
				}
				return res;
			}

			public IES S()
			{
				return T;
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
				OLC.ULC that = (OLC.ULC
				                )o;
				// Identity rests only on side, node and domain. T, R, K, F and V are ignored,
				// which is what lets WrapPortCandidates share one wrapper between edges.
				if (atTarget != that.atTarget)
				{
					return false;
				}
				if (node != null ? !node.Equals(that.node
				                              ) : that.node != null)
				{
					return false;
				}
				if (domain != null ? !domain.Equals(that.domain
				                              ) : that.domain != null)
				{
					return false;
				}
				return true;
			}

			public override int GetHashCode()
			{
				int result = node != null ? node.GetHashCode() : 0;
				// Null parts count as 0. For example, node hash 7, domain hash 3 and atTarget true
				// give (7·31 + 3)·31 + 1 = 6821.
				result = 31 * result + (domain != null ? domain.GetHashCode() : 0);
				result = 31 * result + (atTarget ? 1 : 0);
				return result;
			}
		}

		/*
         * Proxy for edge data that reports the common offset of a port
         * candidate list.
         */
		private class ProxyEdgeData : CG
		{
			private readonly CG data;
			private readonly bool reversed;
			private readonly OLC.ULC candidates;
			private readonly OLC owner;

			internal ProxyEdgeData(OLC owner, CG data, ABE edge, bool reversed)
			{
				this.owner = owner;
				this.data = data;
				this.reversed = reversed;
				OBE candidateListProvider = this.owner.BE.K.RE(DG.M);
				// The wrapper is looked up once here. This works because WrapPortCandidates
				// registers DG.M before it builds the proxies.
				this.candidates = (OLC.ULC)candidateListProvider.Q(edge);
			}

			public override double Q
			{
				get
				{
					// V is read on each access, so the maximum set later in CE is seen without
					// rebuilding the proxy.
					return candidates.V;
				}
			}

			public override double M
			{
				get
				{
					// Reversed edges report the wrapped data's Q here, the counterpart of the swap
					// CE makes when it computes V.
					if (reversed)
					{
						return data.Q;
					}
					else
					{
						return data.M;
					}
				}
			}

			public override double D
			{
				// The remaining properties, setters included, pass straight through to the wrapped
				// data.
				get
				{
					return data.D;
				}
				set
				{
					data.D = value;
				}
			}

			public override double J
			{
				get
				{
					return data.J;
				}
				set
				{
					data.J = value;
				}
			}

			public override NOE H
			{
				get
				{
					return data.H;
				}
				set
				{
					data.H = value;
				}
			}

			public override QW U
			{
				get
				{
					return data.U;
				}
				set
				{
					data.U = value;
				}
			}
		}
	}
}
