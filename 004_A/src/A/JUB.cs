/*
 * Builds a tree of groups over a layered graph, with this instance as root, and keeps layout nodes
 * assigned to those groups. The constructor reads node ids and parent ids from graph data, makes a
 * ZUB for each marked group node, and hangs every node and group under its parent. Later passes
 * record the layers each group spans and place nodes of several info kinds into a fitting group. A
 * last pass rebuilds each group's per-layer member lists. Lookups go from a node's info entry (its
 * J) through SC.CM to a group, and most placements end by refreshing the group node's order entry.
 */
#region

using System;

#endregion

namespace A
{
	/// <summary>
	/// Root group: it is built with a null node and is what agz maps the null key to.
	/// </summary>
	internal class JUB : ZUB
	{
		/// <summary>
		/// Graph whose nodes and edges every pass walks.
		/// </summary>
		internal OFC agx;
		/// <summary>
		/// Per-node infos; each info's J names the node of the group that holds it.
		/// </summary>
		internal CSC agy;
		/// <summary>
		/// Map from group node to its ZUB, with the null key mapped to the root.
		/// </summary>
		internal OCC agz;
		/// <summary>
		/// Every group, root first, so a count of one means no real group was built.
		/// </summary>
		internal ZCB aha;

		internal JUB(ARC layout, OFC graph, CSC infos)
			: base(layout, null)
		{
			// Stays true only if all three data maps exist and at least one group besides the root
			// is made.
			U = true;
			agx = graph;
			agy = infos;
			aha = new ZCB();
			GCC groupMarks = graph.LC(PFM.I);
			GCC nodeIds = graph.LC(PFM.G);
			GCC parentIds = graph.LC(PFM.M);
			if (groupMarks == null || nodeIds == null || parentIds == null)
			{
				U = false;
				return;
			}
			agz = DNM.I();
			IFM groupInfo = new IFM(graph);
			TSM itemsById = new TSM();
			// The root is added before any other group, so aha index 0 is always this instance.
			aha.K(this);
			agz.T(null, this);
			SCC nodes = graph.AB();
			// All groups are created in this first pass, so the second pass can resolve parent ids
			// whatever the node order.
			while (nodes.J)
			{
				DBC node = nodes.LC;
				object id = nodeIds.F(node);
				// Only nodes with group info whose Q is false become groups; all other nodes are
				// stored under their id as themselves.
				if (groupInfo.O(node) && !groupInfo.F(node).Q)
				{
					ZUB group = new ZUB(layout, node);
					itemsById.O(id, group);
					aha.K(group);
					agz.T(node, group);
				}
				else
				{
					itemsById.O(id, node);
				}
				nodes.Q();
			}
			SCC children = graph.AB();
			while (children.J)
			{
				DBC child = children.LC;
				object childId = nodeIds.F(child);
				object parentId = parentIds.F(child);
				object item = itemsById.K(childId);
				object parentItem = itemsById.K(parentId);
				// An unresolved parent id falls back to the root; a resolved one must be a group,
				// since it is cast to ZUB.
				ZUB parent = parentItem != null ? (ZUB)parentItem : this;
				((ZHC.GLC)infos.P(child)).I(parent.agu);
				this.G(item, parent);
				children.Q();
			}
			if (aha.get_Count() <= 1)
			{
				U = false;
			}
			groupInfo.V();
		}

		internal bool U;

		/// <summary>
		/// Hands each layer's first node cell to the inherited overload, with the root as the
		/// starting group.
		/// </summary>
		internal virtual void G(BSC layers, VHC context)
		{
			int index = 0;
			while (true)
			{
				if (index >= layers.H()) break;
				MSC layer = layers.U(index);
				ABC layerNodes = layer.F;
				this.G(layer, layerNodes.UC, context, this);
				index++;
			}
		}

		/// <summary>
		/// Recomputes layer spans: agw is the first layer seen, L the last, and LC and HC the first
		/// and last layers whose kind is neither GRC.I nor GRC.P. Only a node's direct group is
		/// updated, not its ancestors.
		/// </summary>
		internal virtual void G(BSC layers, OCC skipped)
		{
			QQ groups = aha.ZC();
			while (groups.S)
			{
				ZUB group = (ZUB)groups.D();
				group.agw = null;
				group.L = null;
				group.LC = null;
				group.HC = null;
			}
			for (int index = 0; index < layers.H(); index++)
			{
				MSC layer = layers.U(index);
				ABC layerNodes = layer.F;
				WCC cell = layerNodes.UC;
				while (cell != null)
				{
					DBC node = (DBC)cell.R;
					if (skipped == null || !skipped.K(node))
					{
						ZUB group = this.G((object)node);
						if (group == null)
						{
							QHC info = agy.P(node);
							group = (ZUB)SC.CM(info.J);
						}
						if (group.agw == null)
						{
							group.agw = layer;
						}
						// Layers are scanned in index order, so for nodes on layers 1 (GRC.I), 2
						// and 4, agw is 1, LC is 2, HC and L are 4.
						if (group.LC == null && layer.K != GRC.I && layer.K != GRC.P)
						{
							group.LC = layer;
						}
						if (layer.K != GRC.I && layer.K != GRC.P)
						{
							group.HC = layer;
						}
						group.L = layer;
					}
					cell = cell.P();
				}
			}
			this.M();
		}

		/// <summary>
		/// For each run of CRC.M nodes, sets each node's group to the deepest group shared by both
		/// ends of its edge, then narrows it using the layer spans recorded earlier. A second pass
		/// adds every CRC.M node to its group.
		/// </summary>
		internal virtual void G(CSC infos)
		{
			OCC visited = DNM.G(new bool[agx.CB]);
			SCC nodes = agx.AB();
			while (nodes.J)
			{
				DBC node = nodes.LC;
				ZHC.GLC info = (ZHC.GLC)infos.P(node);
				if (info.YC == CRC.M)
				{
					KGC edge = info.D;
					// A run is handled once, from its head: the node whose first incoming edge
					// starts at the info edge's source.
					if (!visited.K(node) && (object)node.AC.J == (object)edge.J)
					{
						visited.Z(node, true);
						while (info.YC == CRC.M)
						{
							DBC source = edge.J;
							DBC target = edge.Q;
							TGC sourcePath = this.G(source);
							TGC targetPath = this.G(target);
							ZUB common = this;
							// Removes matching groups from both ancestor chains in step; the last
							// one removed is the common group, or the root if none match.
							while (!sourcePath.Q && !targetPath.Q && sourcePath.IC == targetPath.IC)
							{
								common = (ZUB)sourcePath.PC();
								targetPath.PC();
							}
							info.I(common.agu);
							int layer = info.K;
							WCC cell = sourcePath.UC;
							while (cell != null)
							{
								ZUB group = (ZUB)cell.R;
								// The first group on the source chain whose last layer reaches the
								// node's layer replaces the common group.
								if (group.L.D >= layer)
								{
									info.I(group.agu);
									break;
								}
								cell = cell.P();
							}
							cell = targetPath.UC;
							while (cell != null)
							{
								ZUB group = (ZUB)cell.R;
								// Then the first group on the target chain whose first layer is at
								// or above the node's layer wins, if any.
								if (group.agw.D <= layer)
								{
									info.I(group.agu);
									break;
								}
								cell = cell.P();
							}
							// Moves along the run through the node's outgoing edge until a node of
							// another kind is reached.
							node = node.FC.Q;
							info = (ZHC.GLC)infos.P(node);
						}
					}
				}
				nodes.Q();
			}
			bool updateOrder = SC.J();
			SCC cursor = agx.AB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				QHC info = infos.P(node);
				if (info.YC == CRC.M)
				{
					this.G((object)node).M((object)node);
					if (updateOrder)
					{
						this.G(info.J, (ZHC.GLC)info);
					}
				}
				cursor.Q();
			}
		}

		/// <summary>
		/// Points the info's order entry at a neighbor when the neighbor's LC lies on the wrong
		/// side of the current one. With current 5, before 7 and after 3, both tests pass and after
		/// is kept. With no neighbors the entry is cleared.
		/// </summary>
		internal virtual void G(DBC node, ZHC.GLC info)
		{
			ADC current = info.H;
			ADC before = SC.UC(node);
			ADC after = SC.RC(node);
			if (current != null)
			{
				int order = current.LC;
				if (before != null && before.LC > order)
				{
					info.P(before);
				}
				if (after != null && after.LC < order)
				{
					info.P(after);
				}
				if (before == null && after == null)
				{
					info.P(null);
				}
			}
		}

		/// <summary>
		/// Lists the node's enclosing groups from innermost outward, ending with the root, whose
		/// lookup returns null.
		/// </summary>
		internal virtual TGC G(DBC node)
		{
			TGC path = new TGC();
			ZUB group = this.G((object)node);
			while (group != null)
			{
				path.K((object)group);
				group = this.G((object)group);
			}
			return path;
		}

		internal virtual void G(DBC node, ZUB group)
		{
			((ZHC.GLC)agy.P(node)).I(group.agu);
		}

		/// <summary>
		/// For a group, looks up its own node's info. A group with no node ends the walk with null,
		/// and a node whose group is not found throws.
		/// </summary>
		internal virtual ZUB G(object item)
		{
			if (item is ZUB)
			{
				item = ((ZUB)item).agu;
				if (item == null) return null;
			}
			if (item is DBC)
			{
				DBC parent = agy.P((DBC)item).J;
				object group = SC.CM(parent);
				if (group != null) return (ZUB)group;
			}
			throw new InvalidOperationException("Item has no parent");
		}

		internal virtual void G(object item, ZUB group)
		{
			group.M(item);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool G()
		{
			return U;
		}

		/// <summary>
		/// Tries to move a CRC.D target or CRC.S source into the group enclosing the candidate
		/// group, when SC.EM holds for the other end (or its F) and the candidate's node. Returns
		/// false if no such group is found, and nothing is moved.
		/// </summary>
		internal virtual bool G(KGC edge, CSC infos)
		{
			DBC source = edge.J;
			DBC target = edge.Q;
			QHC sourceInfo = infos.P(source);
			QHC targetInfo = infos.P(target);
			ZUB group = null;
			if (targetInfo.YC == CRC.D)
			{
				DBC targetParent = targetInfo.F;
				QHC targetParentInfo = infos.P(targetParent);
				if (targetParentInfo.YC == CRC.Z)
				{
					ZUB candidate = this.G((object)targetParent);
					DBC anchor = source;
					if (sourceInfo.YC == CRC.S)
					{
						anchor = sourceInfo.F;
					}
					if (SC.EM(anchor, candidate.agu))
					{
						group = this.G((object)candidate);
					}
				}
			}
			if (group == null && sourceInfo.YC == CRC.S)
			{
				DBC sourceParent = sourceInfo.F;
				QHC sourceParentInfo = infos.P(sourceParent);
				if (sourceParentInfo.YC == CRC.Z)
				{
					ZUB candidate = this.G((object)sourceParent);
					DBC anchor = target;
					if (targetInfo.YC == CRC.D)
					{
						anchor = targetInfo.F;
					}
					if (SC.EM(anchor, candidate.agu))
					{
						group = this.G((object)candidate);
					}
				}
			}
			if (group == null)
			{
				return false;
			}
			if (targetInfo.YC == CRC.D)
			{
				this.G(target, group);
				group.M((object)target);
				this.G(group.agu, (ZHC.GLC)targetInfo);
			}
			if (sourceInfo.YC == CRC.S)
			{
				this.G(source, group);
				group.M((object)source);
				this.G(group.agu, (ZHC.GLC)sourceInfo);
			}
			return true;
		}

		/// <summary>
		/// For edges the previous method could not place, puts the CRC.D or CRC.S end nodes into
		/// groups chosen by comparing layer numbers with recorded spans.
		/// </summary>
		public virtual void P(BSC layers, CSC infos)
		{
			VGC edges = agx.KB();
			while (edges.J)
			{
				KGC edge = edges.EC;
				if (!this.G(edge, infos))
				{
					DBC source = edge.J;
					DBC target = edge.Q;
					QHC sourceInfo = infos.P(source);
					QHC targetInfo = infos.P(target);
					if (targetInfo.YC == CRC.D)
					{
						DBC targetParent = targetInfo.F;
						QHC targetParentInfo = infos.P(targetParent);
						// shared is the group two levels above targetParent; it is null when
						// targetParent sits directly in the root.
						ZUB shared = this.G((object)this.G((object)targetParent));
						if (targetParentInfo.YC == CRC.Z && sourceInfo.YC == CRC.S && shared != null
							&& sourceInfo.K >= shared.agw.D && sourceInfo.K <= shared.L.D)
						{
							this.G(target, shared);
							this.G(source, shared);
							shared.M((object)target);
							this.G(shared.agu, (ZHC.GLC)sourceInfo);
							shared.M((object)source);
							this.G(shared.agu, (ZHC.GLC)targetInfo);
						}
						else
						{
							ZUB sourceGroup = null;
							if (sourceInfo.YC != CRC.S)
							{
								sourceGroup = this.G((object)source);
							}
							else
							{
								DBC sourceParent = sourceInfo.F;
								QHC sourceParentInfo = infos.P(sourceParent);
								if (sourceParentInfo.YC == CRC.Z)
								{
									sourceGroup = this.G((object)this.G((object)sourceParent));
								}
								else
								{
									sourceGroup = this.G((object)sourceInfo.F);
								}
								this.G(source, sourceGroup);
								sourceGroup.M((object)source);
								this.G(sourceGroup.agu, (ZHC.GLC)sourceInfo);
							}
							int layer = targetInfo.K;
							ZUB group = sourceGroup;
							// Climbs from the source's group until a group whose last layer
							// reaches the target's layer, stopping at the root.
							while ((object)group != (object)this && group.L.D < layer)
							{
								group = this.G((object)group);
							}
							this.G(target, group);
							group.M((object)target);
							this.G(group.agu, (ZHC.GLC)targetInfo);
						}
					}
					else if (sourceInfo.YC == CRC.S)
					{
						// Mirror case: climbs from the target's group while the group starts below
						// the source's layer.
						ZUB group = this.G((object)target);
						int layer = sourceInfo.K;
						while ((object)group != (object)this && group.agw.D > layer)
						{
							group = this.G((object)group);
						}
						this.G(source, group);
						group.M((object)source);
						this.G(group.agu, (ZHC.GLC)sourceInfo);
					}
				}
				edges.Q();
			}
		}

		/// <summary>
		/// Puts each CRC.F node into a group chosen from its first predecessor and first successor.
		/// It defaults to the source's group and switches when either or both ends are CRC.Z, using
		/// SC.EM to pick between them.
		/// </summary>
		public virtual void G(BSC layers, CSC infos)
		{
			SCC nodes = agx.AB();
			while (nodes.J)
			{
				DBC node = nodes.LC;
				QHC info = infos.P(node);
				if (info.YC == CRC.F)
				{
					DBC source = node.AC.J;
					QHC sourceInfo = infos.P(source);
					DBC target = node.FC.Q;
					QHC targetInfo = infos.P(target);
					ZUB group = this.G((object)source);
					if (sourceInfo.YC == CRC.Z && targetInfo.YC == CRC.Z)
					{
						if (SC.EM(sourceInfo.J, targetInfo.J))
						{
							group = this.G((object)targetInfo.J);
						}
						else if (SC.EM(targetInfo.J, sourceInfo.J))
						{
							group = this.G((object)sourceInfo.J);
						}
						else if ((object)targetInfo.J == (object)sourceInfo.J)
						{
							group = this.G((object)sourceInfo.J);
						}
					}
					else if (sourceInfo.YC == CRC.Z)
					{
						group = this.G((object)sourceInfo.J);
					}
					else if (targetInfo.YC == CRC.Z)
					{
						group = this.G((object)targetInfo.J);
					}
					this.G(node, group);
					group.M((object)node);
					this.G(group.agu, (ZHC.GLC)info);
				}
				nodes.Q();
			}
		}

		/// <summary>
		/// Passes each layer index to every child group listed in the root's member list for that
		/// layer.
		/// </summary>
		public virtual void I(BSC layers, CSC infos)
		{
			for (int index = 0; index < layers.H(); index++)
			{
				IRB members = ((ZUB)this).G(index);
				WCC cell = members.UC;
				while (cell != null)
				{
					if (cell.R is ZUB)
					{
						ZUB child = (ZUB)cell.R;
						child.G(layers, index, infos);
					}
					cell = cell.P();
				}
			}
		}

		/// <summary>
		/// Picks a group for a node in the given layer from the groups of its nearest real
		/// neighbors. It returns a group that directly holds every neighbor on the searched side,
		/// else the deepest group reached from both sides, else the deepest group reached at all,
		/// or null.
		/// </summary>
		private ZUB G(int layer, DBC node, bool upward)
		{
			// A group qualifies if the layer lies within its span widened by one on one side: a
			// group on layers 2 to 4 accepts layer 5 when upward and layer 1 when not.
			int topOffset = upward ? 0 : 1;
			int bottomOffset = upward ? 1 : 0;
			TSM distances = new TSM();
			JSM collected = new JSM();
			ABC neighbors = this.G(node, true);
			TSM hits = new TSM();
			TGC candidates = new TGC();
			SCC neighborCursor = neighbors.XB();
			while (neighborCursor.J)
			{
				DBC neighbor = neighborCursor.LC;
				ZUB neighborGroup = this.G((object)neighbor);
				if (neighborGroup != null)
				{
					if (!hits.F(neighborGroup))
					{
						hits.O(neighborGroup, 1);
					}
					else
					{
						int count = VSM.M((IConvertible)hits.K(neighborGroup));
						hits.O(neighborGroup, count + 1);
					}
				}
				TGC path = this.G(neighbor);
				// Distance counts down along the chain, so the innermost group gets the highest
				// value and the root gets 1.
				int distance = path.Count;
				WCC cell = path.UC;
				while (cell != null)
				{
					ZUB group = (ZUB)cell.R;
					if (group.L.D + bottomOffset >= layer && group.agw.D - topOffset <= layer && !collected.Contains(group))
					{
						candidates.K((object)group);
						collected.K(group);
						distances.O(group, distance);
					}
					distance--;
					cell = cell.P();
				}
				neighborCursor.Q();
			}
			if (upward)
			{
				JT cursor = candidates.TC();
				while (cursor.J)
				{
					ZUB candidate = (ZUB)cursor.YC;
					// A hit count equal to the neighbor count means every neighbor's direct group
					// is this candidate.
					if (hits.F(candidate) && VSM.M((IConvertible)hits.K(candidate)) == neighbors.Count)
					{
						return candidate;
					}
					cursor.Q();
				}
			}
			ABC otherNeighbors = this.G(node, false);
			TGC otherCandidates = new TGC();
			TGC reachedAgain = new ABC();
			collected.Clear();
			hits.Z();
			SCC otherCursor = otherNeighbors.XB();
			while (otherCursor.J)
			{
				DBC neighbor = otherCursor.LC;
				ZUB neighborGroup = this.G((object)neighbor);
				if (neighborGroup != null)
				{
					if (!hits.F(neighborGroup))
					{
						hits.O(neighborGroup, 1);
					}
					else
					{
						int count = VSM.M((IConvertible)hits.K(neighborGroup));
						hits.O(neighborGroup, count + 1);
					}
				}
				TGC path = this.G(neighbor);
				int distance = path.Count;
				WCC cell = path.UC;
				while (cell != null)
				{
					ZUB group = (ZUB)cell.R;
					if (group.L.D + bottomOffset >= layer && group.agw.D - topOffset <= layer)
					{
						if (!collected.Contains(group))
						{
							otherCandidates.K((object)group);
							collected.K(group);
							// Groups reached from both sides keep the distance recorded on the
							// first side.
							if (!distances.F(group))
							{
								candidates.K((object)group);
								distances.O(group, distance);
							}
							else
							{
								reachedAgain.K((object)group);
							}
						}
					}
					distance--;
					cell = cell.P();
				}
				otherCursor.Q();
			}
			if (!upward)
			{
				JT cursor = otherCandidates.TC();
				while (cursor.J)
				{
					ZUB candidate = (ZUB)cursor.YC;
					if (hits.F(candidate) && VSM.M((IConvertible)hits.K(candidate)) == otherNeighbors.Count)
					{
						return candidate;
					}
					cursor.Q();
				}
			}
			TGC pool = reachedAgain.Q ? candidates : reachedAgain;
			if (pool.Q)
			{
				return null;
			}
			// Strict comparison keeps the earliest group when distances tie.
			ZUB best = (ZUB)pool.V;
			int bestDistance = VSM.M((IConvertible)distances.K(best));
			JT poolCursor = pool.TC();
			while (poolCursor.J)
			{
				ZUB other = (ZUB)poolCursor.YC;
				int otherDistance = VSM.M((IConvertible)distances.K(other));
				if (bestDistance < otherDistance)
				{
					best = other;
					bestDistance = otherDistance;
				}
				poolCursor.Q();
			}
			return best;
		}

		/// <summary>
		/// Gathers the nearest nodes in one direction, passing through CRC.L and CRC.H nodes and
		/// collecting the first node of any other kind.
		/// </summary>
		private ABC G(DBC node, bool reverse)
		{
			ABC result = new ABC();
			ABC pending = new ABC();
			if (!reverse)
			{
				pending.O((JT)(node.QC()));
			}
			else
			{
				pending.O((JT)(node.JC()));
			}
			while (!pending.Q)
			{
				DBC next = pending.CM();
				QHC info = agy.P(next);
				if (info.YC == CRC.L || info.YC == CRC.H)
				{
					if (!reverse)
					{
						pending.O((JT)(next.QC()));
					}
					else
					{
						pending.O((JT)(next.JC()));
					}
				}
				else
				{
					result.K((object)next);
				}
			}
			return result;
		}

		/// <summary>
		/// Walks layers in order and assigns each CRC.L node by upward search and each CRC.H node
		/// by downward search.
		/// </summary>
		internal virtual void G(BSC layers)
		{
			int index = 0;
			while (index < layers.H())
			{
				MSC layer = layers.U(index);
				WCC cell = layer.F.UC;
				while (cell != null)
				{
					DBC node = (DBC)cell.R;
					QHC info = agy.P(node);
					if (info.YC == CRC.L)
					{
						ZUB group = this.G(index, node, true);
						((ZHC.GLC)info).I(group.agu);
						this.G((object)node, group);
						this.G(group.agu, (ZHC.GLC)info);
					}
					else
					{
						if (info.YC == CRC.H)
						{
							ZUB group = this.G(index, node, false);
							((ZHC.GLC)info).I(group.agu);
							this.G((object)node, group);
							this.G(group.agu, (ZHC.GLC)info);
						}
					}
					cell = cell.P();
				}
				index++;
			}
		}

		/// <summary>
		/// Clears all groups, then refills each group's per-layer list with its nodes. A group is
		/// also listed in its parent's list on layers where it has a CRC.O node.
		/// </summary>
		public virtual void M(BSC layers, CSC infos)
		{
			int index = 0;
			while (index < aha.get_Count())
			{
				ZUB group = (ZUB)(aha.PB(index));
				group.R();
				index++;
			}
			for (int layerIndex = 0; layerIndex < layers.H(); layerIndex++)
			{
				MSC layer = layers.U(layerIndex);
				WCC cell = layer.F.UC;
				while (cell != null)
				{
					DBC node = (DBC)cell.R;
					ZUB group = this.G((object)node);
					IRB members = group.G(layerIndex);
					members.K((object)node);
					QHC info = infos.P(node);
					if (info.YC == CRC.O)
					{
						ZUB parent = this.G((object)group);
						parent.G(layerIndex).K((object)group);
					}
					cell = cell.P();
				}
			}
		}
	}
}
