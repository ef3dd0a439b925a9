/*
 * Prepares a graph for the GVM core stage and restores it afterwards. qV gives each edge its own
 * spacing copy, decides from the counts of source and target group ids whether edges are used as
 * given or passed through M, builds per-edge group-info maps for both edge ends, and runs GVM
 * inside an fA whose direction combines its own choice with the orientation requested on the base
 * class. The M step, the spacing map and the group-info maps are undone after the run, and a Qc is
 * run on the graph last. The label flags behave as in GVA, through the translator in the base
 * member s.
 */
namespace p
{
	using System;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	public partial class GVX:Xh
	{
		private int gridSize;
		private bool useExistingLayout;
		private bool styleOption;
		private bool edgeLabelingEnabled;
		private bool labelPreferenceEnabled;
		private uy labelTranslator;
		private Wt originalLabelModels;
		private GVn spacing;
		/// <summary>
		/// Overridable factory for the default spacing that F returns when none was set.
		/// </summary>
		protected virtual GVn c()
		{
			return new GVn();
		}
		public virtual GVn F
		{
			get
			{
				if(spacing == null)
				{
					spacing = c();
				}
				return spacing;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException();
				}
				spacing = value;
			}
		}
		public virtual bool o
		{
			get
			{
				uy translator = ((Xh) this).s;
				if(translator is hR)
				{
					return ((hR) translator).U;
				}
				if(labelPreferenceEnabled)
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set
			{
				labelPreferenceEnabled = value;
				T = edgeLabelingEnabled;
			}
		}
		public virtual bool T
		{
			get
			{
				uy translator = ((Xh) this).s;
				if(translator is hR)
				{
					if(!((hR) translator).M)
					{
						return false;
					}
					return ((hR) translator).R;
				}
				if(edgeLabelingEnabled)
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set
			{
				edgeLabelingEnabled = value;
				if(edgeLabelingEnabled || labelPreferenceEnabled)
				{
					((Xh) this).s = labelTranslator;
					uy translator = ((Xh) this).s;
					if(translator is hR)
					{
						((hR) translator).M = edgeLabelingEnabled;
						((hR) translator).R = edgeLabelingEnabled;
						((hR) translator).U = labelPreferenceEnabled;
					}
					((Xh) this).x = true;
				}
				else
				{
					((Xh) this).x = false;
				}
			}
		}
		/// <summary>
		/// Unlike GVA, the grid size is stored here without a range check.
		/// </summary>
		public virtual int r
		{
			get
			{
				return gridSize;
			}
			set
			{
				this.gridSize = value;
			}
		}
		public virtual bool n
		{
			get
			{
				return useExistingLayout;
			}
			set
			{
				useExistingLayout = value;
			}
		}
		public virtual bool h
		{
			get
			{
				return styleOption;
			}
			set
			{
				styleOption = value;
			}
		}
		/// <summary>
		/// Falls back to F, which creates the default on first use, when there is no map or the
		/// edge has no entry.
		/// </summary>
		private GVn GetSpacing(Gt spacings, GZ edge)
		{
			if(spacings != null && spacings.g(edge) != null)
			{
				return (GVn) spacings.g(edge);
			}
			return F;
		}
		public override void qV(WO graph)
		{
			WV sourceGroupInfo = graph.UV();
			WV targetGroupInfo = graph.UV();
			Gt originalSpacings = graph.lm(btn);
			// Each edge gets a copy from A(), so the swaps in M and the merges in GVM change only
			// these copies and never the caller's objects; the caller's map is put back at the
			// end.
			WV spacings = ud.Q();
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				spacings.V(edge, GetSpacing(originalSpacings, edge).A());
			}
			graph.I(btn, (Gt) spacings);
			// True when target ids are at least as common as source ids; otherwise M swaps the
			// cX.p and cX.E providers, so in both cases the more common ids sit under cX.E during
			// the layout, and the chosen direction is 2 or 0.
			bool keepDirection = PrefersTargetGroups(graph);
			if(!keepDirection)
			{
				if(edgeLabelingEnabled)
				{
					P(graph);
				}
				M(graph);
			}
			// Group infos are built after any M call, so they read the swapped id providers; t and
			// x then adjust both maps before they are registered under GVh.W and GVh.r.
			AssignGroupInfos(graph, sourceGroupInfo, targetGroupInfo);
			t(graph, sourceGroupInfo, targetGroupInfo);
			x(graph, sourceGroupInfo, targetGroupInfo);
			graph.I(GVh.W, (Gt) sourceGroupInfo);
			graph.I(GVh.r, (Gt) targetGroupInfo);
			sbyte direction = keepDirection ? (sbyte) 2 : (sbyte) 0;
			fA layoutOrientation = new fA((fX) direction);
			layoutOrientation.u = false;
			// Example: with edges kept, direction 2 combined with a requested direction 1 gives 3
			// through CombineDirections.
			fA requestedOrientation = (fA) ((Xh) this).O;
			fA combinedOrientation = CombineOrientations(layoutOrientation, requestedOrientation);
			// GVM receives the shared spacing F, label flags from the kG.n and kG.d providers, a
			// secondary style of 0, an alignment policy of 2 when h is set and 3 otherwise,
			// optimization on, and the sketch and grid settings.
			GVM coreLayouter = new GVM(combinedOrientation);
			coreLayouter.a(F);
			coreLayouter.b(graph.lm(kG.n) != null);
			coreLayouter.a(graph.lm(kG.d) != null);
			coreLayouter.e((short) 0);
			if(styleOption)
			{
				coreLayouter.c((short) 2);
			}
			else
			{
				coreLayouter.c((short) 3);
			}
			coreLayouter.f(true);
			coreLayouter.c(n);
			coreLayouter.b(r);
			layoutOrientation.d = coreLayouter;
			layoutOrientation.ld(graph);
			graph.UQ(GVh.W);
			graph.UY(sourceGroupInfo);
			graph.UQ(GVh.r);
			graph.UY(targetGroupInfo);
			// The second M call swaps the id providers and spacing ends back and applies its edge
			// steps a second time, matching the call made before the layout.
			if(!keepDirection)
			{
				if(edgeLabelingEnabled)
				{
					RestoreEdgeLabelModels(graph);
				}
				M(graph);
			}
			// Without an original map the key is removed instead of being left on the copies.
			if(originalSpacings == null)
			{
				graph.UQ(btn);
			}
			else
			{
				graph.I(btn, originalSpacings);
			}
			new Qc().ld(graph);
		}
		/// <summary>
		/// Directions add modulo 4 and the mirror flags combine by exclusive or; the mask is then
		/// derived from the combined direction and u is cleared.
		/// </summary>
		private fA CombineOrientations(fA first, fA second)
		{
			sbyte firstDirection = (sbyte) first.b;
			sbyte secondDirection = (sbyte) second.b;
			sbyte direction = CombineDirections(firstDirection, secondDirection);
			bool firstMirrored = first.t((fX) firstDirection);
			bool secondMirrored = second.t((fX) secondDirection);
			bool mirrored = IsMirrored(firstMirrored, secondMirrored);
			int mirrorMask = GetMirrorMask(direction, mirrored);
			fA result = new fA((fX) direction);
			result.p = (fR) mirrorMask;
			result.u = false;
			return result;
		}
		private int GetMirrorMask(sbyte direction, bool mirrored)
		{
			// A result that is not mirrored always gets mask 0; a mirrored one gets 1, 8, 4 or 2
			// for directions 0 to 3.
			if(!mirrored)
			{
				return 0;
			}
			switch(direction)
			{
				case 0:
					return 1;
				case 1:
					return 8;
				case 2:
					return 4;
				case 3:
					return 2;
				default:
					throw new ArgumentException(Wc.sL.l(direction, 642, 'ˀ'));
			}
		}
		private bool IsMirrored(bool firstMirrored, bool secondMirrored)
		{
			return firstMirrored ^ secondMirrored;
		}
		private sbyte CombineDirections(sbyte first, sbyte second)
		{
			// The table equals (first + second) mod 4, for example first 3 and second 2 give 1;
			// any direction outside 0 to 3 throws.
			switch(first)
			{
				case 0:
					switch(second)
					{
						case 0:
							return 0;
						case 1:
							return 1;
						case 2:
							return 2;
						case 3:
							return 3;
					}
					throw new ArgumentException(Wc.sL.l(second, 636, 'Ⱦ'));
				case 1:
					switch(second)
					{
						case 0:
							return 1;
						case 1:
							return 2;
						case 2:
							return 3;
						case 3:
							return 0;
					}
					throw new ArgumentException(Wc.sL.l(second, 626, 'Ȱ'));
				case 2:
					switch(second)
					{
						case 0:
							return 2;
						case 1:
							return 3;
						case 2:
							return 0;
						case 3:
							return 1;
					}
					throw new ArgumentException(Wc.sL.l(second, 704, 'ʂ'));
				case 3:
					switch(second)
					{
						case 0:
							return 3;
						case 1:
							return 0;
						case 2:
							return 1;
						case 3:
							return 2;
					}
					throw new ArgumentException(Wc.sL.l(second, 1013, 'η'));
				default:
					throw new ArgumentException(Convert.ToString(first));
			}
		}
		/// <summary>
		/// Sets each label of every edge back to the model stored for it in originalLabelModels,
		/// then empties that map; a graph without a kG.d provider or an edge without labels is
		/// skipped.
		/// </summary>
		internal virtual void RestoreEdgeLabelModels(WO graph)
		{
			Gt edgeLabels = graph.lm(kG.d);
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				if(edgeLabels != null)
				{
					kV[] labels = (kV[]) edgeLabels.g(edge);
					if(labels != null)
					{
						for(int i = 0; i < labels.Length; i++)
						{
							kV label = labels[i];
							kW model = (kW) originalLabelModels.lf((object) label);
							label.U = model;
						}
					}
				}
			}
			originalLabelModels.le();
		}
		/// <summary>
		/// Both provider swap and spacing swap are their own inverse, so qV calls M once before and
		/// once after the layout; the spacing loop needs the map that qV registers under btn before
		/// the first call.
		/// </summary>
		internal virtual void M(WO graph)
		{
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				Gd path = graph.A(edge);
				graph.R(edge);
				path.H();
				graph.f(edge, path);
			}
			Gt sourceGroupIds = graph.lm(cX.p);
			graph.I(cX.p, graph.lm(cX.E));
			graph.I(cX.E, sourceGroupIds);
			Gt spacings = graph.lm(btn);
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GVn edgeSpacing = (GVn) spacings.g(edges.e);
				if(edgeSpacing != null)
				{
					SwapSpacing(edgeSpacing);
				}
			}
		}
		/// <summary>
		/// Exchanges the two end distances of one spacing object; applying it twice restores the
		/// original values.
		/// </summary>
		private static void SwapSpacing(GVn edgeSpacing)
		{
			double sourceDistance = edgeSpacing.X;
			edgeSpacing.X = edgeSpacing.s;
			edgeSpacing.s = sourceDistance;
		}
		/// <summary>
		/// Works in three passes: mark the first edge per target node, copy each info that a later
		/// edge uses, then rebind every edge whose info has a copy. Edges for which neither info's
		/// g() holds are passed to hider.Xl first, and hider.y() is called at the end.
		/// </summary>
		internal virtual void x(WO graph, WV sourceGroupInfo, WV targetGroupInfo)
		{
			ui hider = new ui(graph);
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GVh sourceInfo = (GVh) sourceGroupInfo.g(edges.e);
				GVh targetInfo = (GVh) targetGroupInfo.g(edges.e);
				if(!sourceInfo.g() && !targetInfo.g())
				{
					hider.Xl(edges.e);
				}
			}
			// Marks the first visible edge that enters each target node.
			WV firstEdges = ud.F(new bool[graph.q]);
			WQ markedNodes = ud.h(new bool[graph.l]);
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				if(!markedNodes.z(edge.s))
				{
					firstEdges.Y(edge, true);
					markedNodes.Y(edge.s, true);
				}
			}
			// copies is keyed by info object, so edges sharing one GVh, such as both ends of an
			// edge from AssignGroupInfos or all members of a port group, share one copy with its
			// fourth argument false.
			Wt copies = new uV();
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				if(firstEdges.z(edge))
				{
					continue;
				}
				GVh sourceInfo = (GVh) sourceGroupInfo.g(edges.e);
				GVh copy = (GVh) copies.lf((object) sourceInfo);
				// Infos whose g() is false are never copied.
				if(copy == null && sourceInfo.g())
				{
					copy = new GVh(sourceInfo.h(), sourceInfo.b(), sourceInfo.c(), false, 1);
					copies.S(sourceInfo, copy);
				}
				GVh targetInfo = (GVh) targetGroupInfo.g(edges.e);
				copy = (GVh) copies.lf((object) targetInfo);
				if(copy == null && targetInfo.g())
				{
					copy = new GVh(targetInfo.h(), targetInfo.b(), targetInfo.c(), false, 1);
					copies.S(targetInfo, copy);
				}
			}
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				GVh sourceInfo = (GVh) sourceGroupInfo.g(edge);
				// This pass also rebinds first edges when another edge shared their info, so only
				// infos used by first edges alone keep their original objects.
				if(sourceInfo != null && copies.lO(sourceInfo))
				{
					GVh sourceCopy = (GVh) copies.lf((object) sourceInfo);
					sourceGroupInfo.V(edge, sourceCopy);
				}
				GVh targetInfo = (GVh) targetGroupInfo.g(edge);
				if(targetInfo != null && copies.lO(targetInfo))
				{
					GVh targetCopy = (GVh) copies.lf((object) targetInfo);
					targetGroupInfo.V(edge, targetCopy);
				}
			}
			hider.y();
		}
		/// <summary>
		/// Each edge first gets one info shared by both ends, whose values depend on whether the V
		/// provider marks it; AssignPortGroups then replaces infos on edges that share a group id
		/// at the same end node.
		/// </summary>
		private void AssignGroupInfos(WO graph, WV sourceGroupInfo, WV targetGroupInfo)
		{
			Gt directedEdges = graph.lm(V);
			Gt sourceGroupIds = graph.lm(cX.p);
			Gt targetGroupIds = graph.lm(cX.E);
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				if(directedEdges != null && directedEdges.z(edge))
				{
					GVh directedInfo = new GVh(1, 2, 2, false, 1);
					sourceGroupInfo.V(edge, directedInfo);
					targetGroupInfo.V(edge, directedInfo);
				}
				else
				{
					GVh defaultInfo = new GVh(0, 2, 1, false, 1);
					sourceGroupInfo.V(edge, defaultInfo);
					targetGroupInfo.V(edge, defaultInfo);
				}
			}
			AssignPortGroups((Graph) graph, sourceGroupIds, true, directedEdges, sourceGroupInfo);
			AssignPortGroups((Graph) graph, targetGroupIds, false, directedEdges, targetGroupInfo);
		}
		private bool PrefersTargetGroups(WO graph)
		{
			Gt sourceGroupIds = graph.lm(cX.p);
			Gt targetGroupIds = graph.lm(cX.E);
			// A missing source map prefers targets even when no target map exists; with both
			// present ties prefer targets, so 4 source-id edges against 4 target-id edges give
			// true.
			if(sourceGroupIds == null)
			{
				return true;
			}
			if(targetGroupIds == null)
			{
				return false;
			}
			int targetCount = 0;
			int sourceCount = 0;
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				if(sourceGroupIds.g(edge) != null)
				{
					sourceCount++;
				}
				if(targetGroupIds.g(edge) != null)
				{
					targetCount++;
				}
			}
			return targetCount >= sourceCount;
		}
		private void AssignPortGroups(Graph graph, Gt groupIds, bool atSource, Gt directedEdges, WV groupInfo)
		{
			if(groupIds == null)
			{
				return;
			}
			Gd groups = new Gd();
			Wt groupsByKey = new uV();
			for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
			{
				GZ edge = edges.e;
				if(groupIds.g(edge) != null)
				{
					// Groups are keyed by the id together with the end node, edge.X on the source
					// side and edge.s on the target side, so equal ids at different nodes form
					// separate groups.
					object key = new zaldaNia.jalsaTro.Algorithms.Util.Tuple(groupIds.g(edge), atSource ? edge.X : edge.s);
					Wf group = (Wf) groupsByKey.lf(key);
					if(group == null)
					{
						group = new Wf(edge);
						groupsByKey.S(key, group);
						groups.Add(group);
					}
					else
					{
						group.Add(edge);
					}
				}
			}
			for(GA cursor = groups.S(); cursor.e; cursor.V())
			{
				Wf group = (Wf) cursor.s;
				// A group with one edge keeps the info from AssignGroupInfos; larger groups get
				// one shared info whose first and third arguments depend on whether any member is
				// directed and whose fourth is true only on the target side.
				if(group.w > 1)
				{
					bool containsDirected = false;
					for(WG members = group.I(); ((GA) members).e; members.V())
					{
						if(directedEdges != null && directedEdges.z(members.e))
						{
							containsDirected = true;
							break;
						}
					}
					GVh info = new GVh(containsDirected ? (short) 1 : (short) 0, (short) 1, containsDirected ? (short) 2 : (short) 1, !atSource, 1);
					for(WG members = group.I(); ((GA) members).e; members.V())
					{
						groupInfo.V(members.e, info);
					}
				}
			}
		}
		public override bool qW(WO graph)
		{
			return true;
		}
		/// <summary>
		/// btn reuses GVA's edge-layout key, so both classes read and write the same per-edge
		/// spacing provider.
		/// </summary>
		public static readonly object btn = GVA.S;
		public static readonly object V = "#DIRECTED_EDGE_DPKEY";
	}
}
