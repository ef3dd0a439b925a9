/*
 * Builds a tree of groups over the nodes of graph agx and keeps each node's parent-group entry in
 * agy in step with that tree as new nodes are placed. The constructor matches each node's id with
 * its parent id and hangs nodes and groups under their parent group, with this object as the root;
 * W reports whether any real grouping exists. R(HTR, KRR) records for every group the first and
 * last layer cells it covers, and the placement passes for chain nodes, edge ends and I/V nodes
 * read those spans, so they need the spans filled first. L then rebuilds the per-layer child lists
 * from the parent entries.
 */
namespace A
{
	internal class CIA : KIA
	{
		/// <summary>
		/// Graph whose nodes and edges every pass iterates.
		/// </summary>
		internal JCR agx;
		/// <summary>
		/// Per-node data read through U(node); R(object) takes a node's parent group node from its
		/// Q.
		/// </summary>
		internal ETR agy;
		/// <summary>
		/// Map filled by D from a group's node to its KIA, with the root stored under the null key.
		/// </summary>
		internal KRR agz;
		/// <summary>
		/// Every group the constructor built, with the root first.
		/// </summary>
		internal KRA aha;
		internal CIA(TVR owner, JCR graph, ETR nodeData) : base(owner, null)
		{
			// Set before the provider check so it stays true only if grouping is possible.
			W = true;
			agx = graph;
			agy = nodeData;
			aha = new KRA();
			BXR groupProvider = graph.IR(HKL.S);
			BXR idProvider = graph.IR(HKL.R);
			BXR parentIdProvider = graph.IR(HKL.L);
			// Without all three providers the constructor stops early: W is false, agz stays unset
			// and aha stays empty.
			if (groupProvider == null || idProvider == null || parentIdProvider == null)
			{
				W = false;
				return;
			}
			agz = UZL.S();
			EKL grouping = new EKL(graph);
			OOL idToItem = new OOL();
			aha.K(this);
			agz.D(null, this);
			// This first pass only fills the id table, so a parent id can refer to a node that
			// comes later in the iteration.
			for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				object id = idProvider.O(node);
				// A node becomes a group only if grouping.G accepts it and grouping.O(node).P is
				// false; otherwise its id maps to the node itself.
				if (grouping.G(node) && !grouping.O(node).P)
				{
					KIA group = new KIA(owner, node);
					idToItem.G(id, group);
					aha.K(group);
					agz.D(node, group);
				}
				else
				{
					idToItem.G(id, node);
				}
			}
			// Second pass: each item goes under the group its parent id maps to, or under the root
			// when the parent id maps to nothing, and that group's node is written into the node's
			// data.
			for (IRR nodes = graph.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				object id = idProvider.O(node);
				object parentId = parentIdProvider.O(node);
				object item = idToItem.K(id);
				object parentItem = idToItem.K(parentId);
				KIA parent = parentItem == null ? this : (KIA)parentItem;
				DTR.BVR data = (DTR.BVR)(object)nodeData.U(node);
				data.S(parent.agu);
				this.R(item, parent);
			}
			// If aha holds only the root, no groups were found, so W turns false even though the
			// tree was built.
			if (aha.Count <= 1)
			{
				W = false;
			}
			grouping.H();
		}
		/// <summary>
		/// True while grouping is in effect; R() returns it.
		/// </summary>
		internal bool W;
		internal virtual void R(HTR cells, PTR data)
		{
			for (int i = 0; i < cells.V(); i++)
			{
				NTR cell = cells.W(i);
				TAR cellNodes = cell.O;
				this.R(cell, cellNodes.WR, data, this);
			}
		}
		internal virtual void R(HTR cells, KRR excluded)
		{
			QE groups = aha.YR();
			while (groups.J)
			{
				KIA group = (KIA)groups.T();
				group.agw = null;
				group.I = null;
				group.IR = null;
				group.VR = null;
			}
			for (int i = 0; i < cells.V(); i++)
			{
				NTR cell = cells.W(i);
				TAR cellNodes = cell.O;
				for (GRR item = cellNodes.WR; item != null; item = item.U())
				{
					VAR node = (VAR)item.M;
					if (excluded != null && excluded.K(node))
					{
						continue;
					}
					KIA group = this.R((object)node);
					if (group == null)
					{
						QTR nodeData = agy.U(node);
						group = JR.XL(nodeData.Q);
					}
					if (group.agw == null)
					{
						group.agw = cell;
					}
					if (group.IR == null && cell.K != BIR.S && cell.K != BIR.U)
					{
						group.IR = cell;
					}
					if (cell.K != BIR.S && cell.K != BIR.U)
					{
						group.VR = cell;
					}
					group.I = cell;
				}
			}
			this.L();
		}
		internal virtual void R(ETR data)
		{
			// Marks the first node of each chain, so each chain is walked only once.
			KRR visited = UZL.R(new bool[agx.XA]);
			for (IRR nodes = agx.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				DTR.BVR nodeData = (DTR.BVR)(object)data.U(node);
				if (nodeData.AR != EIR.L)
				{
					continue;
				}
				OXR edge = nodeData.T;
				// A chain is started only from the node whose incoming edge begins at the original
				// edge's source; the other nodes of the chain are reached by the walk below.
				if (visited.K(node) || (object)node.KR.Q != (object)edge.Q)
				{
					continue;
				}
				visited.Z(node, true);
				// Follows outgoing edges while the nodes are still of kind EIR.L.
				while (nodeData.AR == EIR.L)
				{
					VAR source = edge.Q;
					VAR target = edge.P;
					FXR sourcePath = this.R(source);
					FXR targetPath = this.R(target);
					KIA common = this;
					// Removes matching LR entries from both paths. The last entry removed is the
					// deepest group holding both ends, and the default is the root. Example: [G1,
					// G0] and [G2, G0] give G0 and leave [G1] and [G2].
					while (!sourcePath.P && !targetPath.P && sourcePath.LR == targetPath.LR)
					{
						common = (KIA)sourcePath.SR();
						targetPath.SR();
					}
					nodeData.S(common.agu);
					// At this node's layer K, a source-side group that still reaches K (I.T >= K)
					// overrides the common group. A target-side group that already started (agw.T
					// <= K) then overrides that. In each path the first match wins.
					int layer = nodeData.K;
					for (GRR item = sourcePath.WR; item != null; item = item.U())
					{
						KIA group = (KIA)item.M;
						if (group.I.T >= layer)
						{
							nodeData.S(group.agu);
							break;
						}
					}
					for (GRR item = targetPath.WR; item != null; item = item.U())
					{
						KIA group = (KIA)item.M;
						if (group.agw.T <= layer)
						{
							nodeData.S(group.agu);
							break;
						}
					}
					node = node.OR.P;
					nodeData = (DTR.BVR)(object)data.U(node);
				}
			}
			// Chain nodes join their groups only after all parents are set; JR.Q decides whether
			// group bounds are also clamped.
			bool updateBounds = JR.Q();
			for (IRR nodes = agx.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				QTR nodeData = data.U(node);
				if (nodeData.AR != EIR.L)
				{
					continue;
				}
				this.R((object)node).L((object)node);
				if (updateBounds)
				{
					this.R(nodeData.Q, (DTR.BVR)(object)nodeData);
				}
			}
		}
		internal virtual void R(VAR node, DTR.BVR nodeData)
		{
			// Clamps V against JR.WR and JR.MR, both compared with the original value, with lower
			// applied last; with neither present, V is cleared. Example: V.IR 5, upper.IR 7 and
			// lower.IR 3 set upper and then lower, so V ends at lower. A null V is left alone.
			VKR current = nodeData.V;
			VKR upper = JR.WR(node);
			VKR lower = JR.MR(node);
			if (current != null)
			{
				int value = current.IR;
				if (upper != null && upper.IR > value)
				{
					nodeData.U(upper);
				}
				if (lower != null && lower.IR < value)
				{
					nodeData.U(lower);
				}
				if (upper == null && lower == null)
				{
					nodeData.U(null);
				}
			}
		}
		internal virtual FXR R(VAR node)
		{
			// Collects the enclosing groups, starting at the node's own parent group and moving
			// outward, until R returns null for a group without an agu.
			FXR path = new FXR();
			KIA group = this.R((object)node);
			while (group != null)
			{
				path.K((object)group);
				group = this.R((object)group);
			}
			return path;
		}
		internal virtual void R(VAR node, KIA group)
		{
			((DTR.BVR)(object)agy.U(node)).S(group.agu);
		}
		internal virtual KIA R(object item)
		{
			// A group is resolved through its own node agu; a group without one has no parent and
			// gives null.
			if (item is KIA)
			{
				item = ((KIA)item).agu;
				if (item == null)
				{
					return null;
				}
			}
			if (!(item is VAR))
			{
				throw new System.InvalidOperationException("Item has no parent");
			}
			// Non-node items, and nodes whose Q does not resolve through JR.XL, throw.
			VAR parentNode = agy.U((VAR)item).Q;
			object parent = JR.XL(parentNode);
			if (parent == null)
			{
				throw new System.InvalidOperationException("Item has no parent");
			}
			return (KIA)parent;
		}
		internal virtual void R(object item, KIA group)
		{
			group.L(item);
		}
		/// <summary>
		/// Exposes W.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool R()
		{
			return W;
		}
		/// <summary>
		/// Looks for a shared group for an edge's inserted ends. A target of kind EIR.T whose group
		/// node O is EIR.Z is tried first: if JR.WL holds for the source side (the source's O when
		/// it is EIR.J, else the source) and the holder of O, the ends go to that holder's parent.
		/// The source side is tried the same way only if this finds nothing. Returns false when no
		/// group qualifies.
		/// </summary>
		internal virtual bool R(OXR edge, ETR data)
		{
			VAR source = edge.Q;
			VAR target = edge.P;
			QTR sourceData = data.U(source);
			QTR targetData = data.U(target);
			KIA group = null;
			if (targetData.AR == EIR.T)
			{
				VAR targetGroupNode = targetData.O;
				QTR targetGroupData = data.U(targetGroupNode);
				if (targetGroupData.AR == EIR.Z)
				{
					KIA targetParent = this.R((object)targetGroupNode);
					VAR other = sourceData.AR == EIR.J ? sourceData.O : source;
					if (JR.WL(other, targetParent.agu))
					{
						group = this.R((object)targetParent);
					}
				}
			}
			if (group == null && sourceData.AR == EIR.J)
			{
				VAR sourceGroupNode = sourceData.O;
				QTR sourceGroupData = data.U(sourceGroupNode);
				if (sourceGroupData.AR == EIR.Z)
				{
					KIA sourceParent = this.R((object)sourceGroupNode);
					VAR other = targetData.AR == EIR.T ? targetData.O : target;
					if (JR.WL(other, sourceParent.agu))
					{
						group = this.R((object)sourceParent);
					}
				}
			}
			if (group == null)
			{
				return false;
			}
			// Moves only ends of the inserted kinds: the parent entry is set, the node joins the
			// group, and the group's bound is clamped.
			if (targetData.AR == EIR.T)
			{
				this.R(target, group);
				group.L((object)target);
				this.R(group.agu, (DTR.BVR)(object)targetData);
			}
			if (sourceData.AR == EIR.J)
			{
				this.R(source, group);
				group.L((object)source);
				this.R(group.agu, (DTR.BVR)(object)sourceData);
			}
			return true;
		}
		public virtual void U(HTR cells, ETR data)
		{
			// Edges that R(edge, data) places are skipped; the rest are placed by layer spans.
			for (PXR edges = agx.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				if (this.R(edge, data))
				{
					continue;
				}
				VAR source = edge.Q;
				VAR target = edge.P;
				QTR sourceData = data.U(source);
				QTR targetData = data.U(target);
				if (targetData.AR == EIR.T)
				{
					VAR targetGroupNode = targetData.O;
					QTR targetGroupData = data.U(targetGroupNode);
					// The group two levels above the target's group node.
					KIA targetGroup = this.R((object)this.R((object)targetGroupNode));
					// Both ends join targetGroup when the source is EIR.J on a layer inside the
					// span agw.T..I.T. Example: span 3..6 accepts a source on layer 4 but not one
					// on layer 7.
					if (targetGroupData.AR == EIR.Z && sourceData.AR == EIR.J && sourceData.K >= targetGroup.agw.T && sourceData.K <= targetGroup.I.T)
					{
						this.R(target, targetGroup);
						this.R(source, targetGroup);
						targetGroup.L((object)target);
						this.R(targetGroup.agu, (DTR.BVR)(object)sourceData);
						targetGroup.L((object)source);
						this.R(targetGroup.agu, (DTR.BVR)(object)targetData);
						continue;
					}
					KIA sourceGroup;
					if (sourceData.AR == EIR.J)
					{
						VAR sourceGroupNode = sourceData.O;
						QTR sourceGroupData = data.U(sourceGroupNode);
						if (sourceGroupData.AR == EIR.Z)
						{
							sourceGroup = this.R((object)this.R((object)sourceGroupNode));
						}
						else
						{
							sourceGroup = this.R((object)sourceData.O);
						}
						this.R(source, sourceGroup);
						sourceGroup.L((object)source);
						this.R(sourceGroup.agu, (DTR.BVR)(object)sourceData);
					}
					else
					{
						sourceGroup = this.R((object)source);
					}
					int layer = targetData.K;
					KIA group = sourceGroup;
					// Climbs outward from the source's group until a group reaches the target's
					// layer or the root is hit.
					while ((object)group != (object)this && group.I.T < layer)
					{
						group = this.R((object)group);
					}
					this.R(target, group);
					group.L((object)target);
					this.R(group.agu, (DTR.BVR)(object)targetData);
				}
				else if (sourceData.AR == EIR.J)
				{
					// Mirror case: climbs from the target's group until a group starts at or
					// before the source's layer.
					int layer = sourceData.K;
					KIA group = this.R((object)target);
					while ((object)group != (object)this && group.agw.T > layer)
					{
						group = this.R((object)group);
					}
					this.R(source, group);
					group.L((object)source);
					this.R(group.agu, (DTR.BVR)(object)sourceData);
				}
			}
		}
		public virtual void R(HTR cells, ETR data)
		{
			for (IRR nodes = agx.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				QTR nodeData = data.U(node);
				// Only EIR.O nodes, which lie between their incoming edge's source and their
				// outgoing edge's target, are placed here.
				if (nodeData.AR != EIR.O)
				{
					continue;
				}
				VAR source = node.KR.Q;
				QTR sourceData = data.U(source);
				VAR target = node.OR.P;
				QTR targetData = data.U(target);
				// Defaults to the source's group. When a neighbor is EIR.Z, the holder of that
				// neighbor's Q is used instead; when both are, JR.WL between their Q nodes, or
				// their being the same node, decides which one.
				KIA group = this.R((object)source);
				if (sourceData.AR == EIR.Z && targetData.AR == EIR.Z)
				{
					if (JR.WL(sourceData.Q, targetData.Q))
					{
						group = this.R((object)targetData.Q);
					}
					else if (JR.WL(targetData.Q, sourceData.Q))
					{
						group = this.R((object)sourceData.Q);
					}
					else if ((object)targetData.Q == (object)sourceData.Q)
					{
						group = this.R((object)sourceData.Q);
					}
				}
				else if (sourceData.AR == EIR.Z)
				{
					group = this.R((object)sourceData.Q);
				}
				else if (targetData.AR == EIR.Z)
				{
					group = this.R((object)targetData.Q);
				}
				this.R(node, group);
				group.L((object)node);
				this.R(group.agu, (DTR.BVR)(object)nodeData);
			}
		}
		public virtual void S(HTR cells, ETR data)
		{
			for (int i = 0; i < cells.V(); i++)
			{
				// Gives each root child group, at each layer index, to that group's own R(cells,
				// i, data).
				EIA children = ((KIA)this).R(i);
				for (GRR item = children.WR; item != null; item = item.U())
				{
					if (item.M is KIA)
					{
						KIA child = (KIA)item.M;
						child.R(cells, i, data);
					}
				}
			}
		}
		private KIA FindGroup(int layer, VAR node, bool forward)
		{
			// Slack widens a span by one layer. Example: span 2..4 accepts layers 2..5 when
			// forward and 1..4 when backward.
			int startSlack = forward ? 0 : 1;
			int endSlack = forward ? 1 : 0;
			OOL depths = new OOL();
			COL seen = new COL();
			// counts records how many neighbors each group holds directly. depths records each
			// candidate's depth: a path of three groups gives 3, 2, 1 from the neighbor's own
			// group outward.
			TAR neighbors = this.CollectNeighbors(node, true);
			OOL counts = new OOL();
			FXR candidates = new FXR();
			for (IRR cursor = neighbors.EA(); cursor.Q; cursor.P())
			{
				VAR neighbor = cursor.IR;
				KIA parent = this.R((object)neighbor);
				if (parent != null)
				{
					if (!counts.O(parent))
					{
						counts.G(parent, (object)1);
					}
					else
					{
						int count = DOL.L((System.IConvertible)counts.K(parent));
						counts.G(parent, (object)(count + 1));
					}
				}
				FXR path = this.R(neighbor);
				int depth = path.Count;
				for (GRR item = path.WR; item != null; item = item.U())
				{
					KIA group = (KIA)item.M;
					if (group.I.T + endSlack >= layer && group.agw.T - startSlack <= layer && !seen.Contains(group))
					{
						candidates.K((object)group);
						seen.K(group);
						depths.G(group, (object)depth);
					}
					depth--;
				}
			}
			// Forward: a candidate that directly holds every forward neighbor wins at once.
			if (forward)
			{
				for (ZY cursor = candidates.QR(); cursor.Q; cursor.P())
				{
					KIA group = (KIA)cursor.AR;
					if (counts.O(group) && DOL.L((System.IConvertible)counts.K(group)) == neighbors.Count)
					{
						return group;
					}
				}
			}
			TAR otherNeighbors = this.CollectNeighbors(node, false);
			FXR otherCandidates = new FXR();
			// Groups already found on the forward side go to sharedCandidates; groups new on this
			// side join candidates with their depth.
			FXR sharedCandidates = new TAR();
			seen.Clear();
			counts.Z();
			for (IRR cursor = otherNeighbors.EA(); cursor.Q; cursor.P())
			{
				VAR neighbor = cursor.IR;
				KIA parent = this.R((object)neighbor);
				if (parent != null)
				{
					if (!counts.O(parent))
					{
						counts.G(parent, (object)1);
					}
					else
					{
						int count = DOL.L((System.IConvertible)counts.K(parent));
						counts.G(parent, (object)(count + 1));
					}
				}
				FXR path = this.R(neighbor);
				int depth = path.Count;
				for (GRR item = path.WR; item != null; item = item.U())
				{
					KIA group = (KIA)item.M;
					if (group.I.T + endSlack < layer || group.agw.T - startSlack > layer)
					{
						depth--;
						continue;
					}
					if (!seen.Contains(group))
					{
						otherCandidates.K((object)group);
						seen.K(group);
						if (!depths.O(group))
						{
							candidates.K((object)group);
							depths.G(group, (object)depth);
						}
						else
						{
							sharedCandidates.K((object)group);
						}
					}
					depth--;
				}
			}
			// Backward: the same shortcut, checked against the backward neighbors.
			if (!forward)
			{
				for (ZY cursor = otherCandidates.QR(); cursor.Q; cursor.P())
				{
					KIA group = (KIA)cursor.AR;
					if (counts.O(group) && DOL.L((System.IConvertible)counts.K(group)) == otherNeighbors.Count)
					{
						return group;
					}
				}
			}
			// Groups seen from both sides are preferred. The highest depth wins, the first listed
			// wins ties, and with no choices at all null is returned.
			FXR choices = sharedCandidates.P ? candidates : sharedCandidates;
			if (choices.P)
			{
				return null;
			}
			KIA best = (KIA)choices.H;
			int bestDepth = DOL.L((System.IConvertible)depths.K(best));
			for (ZY cursor = choices.QR(); cursor.Q; cursor.P())
			{
				KIA group = (KIA)cursor.AR;
				int groupDepth = DOL.L((System.IConvertible)depths.K(group));
				if (bestDepth < groupDepth)
				{
					best = group;
					bestDepth = groupDepth;
				}
			}
			return best;
		}
		private TAR CollectNeighbors(VAR node, bool forward)
		{
			// Expands from the node's PR (forward) or BR neighbors, passes through EIR.I and EIR.V
			// nodes, and keeps the first other nodes it reaches.
			TAR result = new TAR();
			TAR pending = new TAR();
			if (!forward)
			{
				pending.G((ZY)node.BR());
			}
			else
			{
				pending.G((ZY)node.PR());
			}
			while (!pending.P)
			{
				VAR current = pending.XL();
				QTR currentData = agy.U(current);
				if (currentData.AR == EIR.I || currentData.AR == EIR.V)
				{
					if (!forward)
					{
						pending.G((ZY)current.BR());
					}
					else
					{
						pending.G((ZY)current.PR());
					}
				}
				else
				{
					result.K((object)current);
				}
			}
			return result;
		}
		internal virtual void R(HTR cells)
		{
			for (int i = 0; i < cells.V(); i++)
			{
				NTR cell = cells.W(i);
				for (GRR item = cell.O.WR; item != null; item = item.U())
				{
					VAR node = (VAR)item.M;
					QTR nodeData = agy.U(node);
					// EIR.I nodes use the forward rules and EIR.V nodes the backward rules, with
					// the cell index i as the layer.
					if (nodeData.AR == EIR.I)
					{
						KIA group = this.FindGroup(i, node, true);
						((DTR.BVR)(object)nodeData).S(group.agu);
						this.R((object)node, group);
						this.R(group.agu, (DTR.BVR)(object)nodeData);
					}
					else if (nodeData.AR == EIR.V)
					{
						KIA group = this.FindGroup(i, node, false);
						((DTR.BVR)(object)nodeData).S(group.agu);
						this.R((object)node, group);
						this.R(group.agu, (DTR.BVR)(object)nodeData);
					}
				}
			}
		}
		public virtual void L(HTR cells, ETR data)
		{
			// Clears every group's per-layer lists, the root's included, before rebuilding them.
			for (int i = 0; i < aha.Count; i++)
			{
				KIA group = (KIA)aha.UA(i);
				group.M();
			}
			for (int layer = 0; layer < cells.V(); layer++)
			{
				NTR cell = cells.W(layer);
				for (GRR item = cell.O.WR; item != null; item = item.U())
				{
					VAR node = (VAR)item.M;
					KIA group = this.R((object)node);
					EIA children = group.R(layer);
					children.K((object)node);
					QTR nodeData = data.U(node);
					// An EIR.G node also lists its group as a child of the parent group at this
					// layer.
					if (nodeData.AR == EIR.G)
					{
						KIA parent = this.R((object)group);
						parent.R(layer).K((object)group);
					}
				}
			}
		}
	}
}
