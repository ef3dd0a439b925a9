/*
 * Turns group membership, partition sections, stored per-node layer constraints and edge
 * directions into calls on a BJ.KJ constraint collector. For each group, the entry method asks
 * whether the group, a node reached from it through hierarchy.W, or the graph passes hy.F
 * (marked). A marked group uses existing children as its top and bottom and ties same-layer
 * children together. An unmarked group gets two new dummy nodes with every child constrained
 * between them. Either way topMap, bottomMap and layerMap then hold a top and bottom per non-null
 * group, which the partition and memento translations use in place of group nodes.
 */
using System;

namespace A
{

	/// <summary>
	/// Holds the data provider key for the layer constraints memento.
	/// </summary>
	public static class RIT
	{
		/// <summary>
		/// DataProvider key for the layer constraints memento.
		/// </summary>
		public static readonly object S = "y.layout.hierarchic.incremental.LayerConstraintFactory.LAYER_CONSTRAINTS_MEMENTO_DPKEY";
	}

	public partial class HIT : XM
	{
		private partial class GIT
		{
			/// <summary>
			/// Creates the layering constraints for the given group node and its descendants.
			/// </summary>
			protected virtual void S(TWT graph, BJ.KJ constraints, CIT layers, VE group, ZE topMap, ZE bottomMap, TA dummies, ZE layerMap)
			{
				CHZ hierarchy = new CHZ(graph);
				
				// Marked groups take the branch that reuses children; unmarked ones get dummy
				// nodes. The CHZ is released with V once the chosen branch returns.
				if (this.S(group, (zaldaNia.jalsaTro.Algorithms.Graph) graph, hierarchy))
				{
					this.S(graph, constraints, hierarchy, layers, group, topMap, bottomMap, dummies, layerMap);
				}
				else
				{
					this.S(hierarchy, group, graph, constraints, layers, topMap, bottomMap, dummies, layerMap);
				}
				
				hierarchy.V();
			}
			
			/// <summary>
			/// Adds a top and a bottom dummy node for the group node and constrains all children between them.
			/// </summary>
			private void S(CHZ hierarchy, VE group, TWT graph, BJ.KJ constraints, CIT layers, ZE topMap, ZE bottomMap, TA dummies, ZE layerMap)
			{
				// Nested children go through the entry method first, so each makes its own choice
				// and has its top, bottom and layers stored before the loop below reads them. A
				// null group stops after this.
				for (JD ci = hierarchy.K(group).AQ(); ci.L; ci.J())
				{
					VE child = ci.WT;
					if (hierarchy.M(child))
					{
						this.S(graph, constraints, layers, child, topMap, bottomMap, dummies, layerMap);
					}
				}
				
				if (group == null)
				{
					return;
				}
				
				VE top = graph.CT();
				graph.IG(top, 0.0, 0.0);
				VE bottom = graph.CT();
				graph.IG(bottom, 0.0, 0.0);
				
				topMap.R(group, top);
				bottomMap.R(group, bottom);

				dummies.F(top);
				dummies.F(bottom);
				
				// A nested child contributes the layerMap values of its own top and bottom; a
				// plain child contributes its layer from layers to both ends. Example: plain
				// children on 2 and 4 and a nested child spanning 1 to 3 give minLayer 1 and
				// maxLayer 4. With no children they stay Int32.MaxValue and 0.
				int minLayer = System.Int32.MaxValue;
				int maxLayer = 0;
				
				for (JD ci = hierarchy.K(group).AQ(); ci.L; ci.J())
				{
					VE child = ci.WT;
					if (hierarchy.M(child))
					{
						VE childTop = (VE) topMap.K(child);
						constraints.G(this.T.K(top), this.T.K(childTop), 0);
						VE childBottom = (VE) bottomMap.K(child);
						constraints.I(this.T.K(bottom), this.T.K(childBottom), 0);
						minLayer = System.Math.Min(minLayer, layerMap.P(childTop));
						maxLayer = System.Math.Max(maxLayer, layerMap.P(childBottom));
					}
					else
					{
						constraints.G(this.T.K(top), this.T.K(child), 0);
						constraints.I(this.T.K(bottom), this.T.K(child), 0);
						minLayer = System.Math.Min(minLayer, layers.Z(child).F);
						maxLayer = System.Math.Max(maxLayer, layers.Z(child).F);
					}
				}
				
				constraints.G(this.T.K(top), this.T.K(bottom), 0, graph.TQ * 1000);
				// An enclosing group's pass looks these up through layerMap.P as childTop and
				// childBottom.
				layerMap.J(top, minLayer);
				layerMap.J(bottom, maxLayer);
			}
			
			/// <summary>
			/// Places the children of the group node that share a layer into the same layer
			/// and keeps the layers of the children in their order.
			/// </summary>
			private void S(TWT graph, BJ.KJ constraints, CHZ hierarchy, CIT layers, VE group, ZE topMap, ZE bottomMap, TA dummies, ZE layerMap)
			{
				// No dummy nodes are made on this path, so dummies is left unchanged.
				this.S(graph, group, hierarchy, layers, topMap, bottomMap, layerMap);
				TA children = hierarchy.F(group);
				
				QUZ firstByLayer = new QUZ();
				// The first plain child seen on each layer represents that layer; later ones on
				// the same layer are paired with it through U. Example: a and b on layer 3 and c
				// on 5 give U(a, b) and representatives a and c.
				for (JD ci = children.AQ(); ci.L; ci.J())
				{
					VE child = ci.WT;
					if (hierarchy.M(child))
					{
						continue;
					}
					object layer = layers.Z(child).F;
					VE first = (VE) firstByLayer.F(layer);
					if (first == null)
					{
						firstByLayer.M(layer, child);
					}
					else
					{
						constraints.U(this.T.K(first), this.T.K(child));
					}
				}
				
				if (firstByLayer.H() <= 0)
				{
					return;
				}
				
				WET values = firstByLayer.J();
				VE[] representatives = (VE[]) values.LT(new VE[values.Count]);
				// ZIT compares layer numbers. Consecutive representatives in the resulting order
				// are then passed to G with 1 and with 1000 × graph.TQ capped at Int32.MaxValue −
				// 1.
				LV.O(representatives, new HIT.GIT.ZIT(layers));
				
				if (representatives.Length > 1)
				{
					for (int i = 1; i < representatives.Length; i++)
					{
						VE current = representatives[i];
						constraints.G(this.T.K(representatives[i - 1]), this.T.K(current), 1, System.Math.Min(1000 * graph.TQ, System.Int32.MaxValue - 1));
					}
				}
			}
			
			/// <summary>
			/// Assigns to the group node the child with the lowest layer as top node
			/// and the child with the highest layer as bottom node.
			/// </summary>
			private void S(TWT graph, VE group, CHZ hierarchy, CIT layers, ZE topMap, ZE bottomMap, ZE layerMap)
			{
				// Comparisons below are strict, so on ties the earliest child keeps the role.
				// Example: x and y on layer 2 and z on 4 give top x and bottom z.
				VE top = null;
				VE bottom = null;
				
				int minLayer = System.Int32.MaxValue;
				int maxLayer = -1;
				
				for (JD ci = hierarchy.K(group).AQ(); ci.L; ci.J())
				{
					VE child = ci.WT;
					VE childTop;
					VE childBottom;
					int childMin;
					int childMax;
					if (hierarchy.M(child))
					{
						this.S(graph, child, hierarchy, layers, topMap, bottomMap, layerMap);
						childTop = (VE) topMap.K(child);
						childBottom = (VE) bottomMap.K(child);
						childMin = layerMap.P(childTop);
						childMax = layerMap.P(childBottom);
					}
					else
					{
						childTop = childBottom = child;
						childMin = childMax = layers.Z(child).F;
					}
					
					if (childMax > maxLayer)
					{
						bottom = childBottom;
						maxLayer = childMax;
					}
					if (childMin < minLayer)
					{
						top = childTop;
						minLayer = childMin;
					}
				}
				
				// With no children, top and bottom stay null with layers Int32.MaxValue and -1,
				// and are stored as such.
				if (group == null)
				{
					return;
				}
				
				topMap.R(group, top);
				bottomMap.R(group, bottom);
				
				layerMap.J(top, minLayer);
				layerMap.J(bottom, maxLayer);
			}
			
			/// <summary>
			/// Returns the layer of the node, or for a group node the layer of its first child
			/// that is no group node.
			/// </summary>
			private int S(VE node, CHZ hierarchy, CIT layers)
			{
				// A node where hierarchy.M holds is represented by its first child in hierarchy.F
				// order without M, or by itself if there is none. A node missing from layers
				// yields -1.
				VE current = node;
				
				if (hierarchy != null && hierarchy.M(node))
				{
					for (JD ci = hierarchy.F(node).AQ(); ci.L; ci.J())
					{
						VE child = ci.WT;
						if (!hierarchy.M(child))
						{
							current = child;
							break;
						}
					}
				}
				
				NIT info = layers.Z(current);
				if (info != null)
				{
					return info.F;
				}
				else
				{
					return -1;
				}
			}
			
			/// <summary>
			/// Adds separator nodes between the sections of the partition and constrains
			/// every node into its section.
			/// </summary>
			private VE[] S(TWT graph, ZE topMap, ZE bottomMap, BJ.KJ constraints)
			{
				// Without a partition from TL.ZT, nothing is created and null is returned.
				// Otherwise sectionCount − 1 separator nodes are made, and consecutive ones are
				// passed to G.
				TL partition = TL.ZT(graph);
				if (partition != null)
				{
					CHZ hierarchy = new CHZ(graph);
					// nodes is taken before the separators exist, so the loop never visits them.
					VE[] nodes = graph.KQ();
					int sectionCount = partition.D.Count;
					VE[] separators = new VE[sectionCount - 1];
					
					for (int i = 0; i < separators.Length; i++)
					{
						separators[i] = graph.CT();
						if (i > 0)
						{
							constraints.G((object) separators[i - 1], (object) separators[i]);
						}
					}
					
					FD sectionMap = graph.WT(TL.T);
					for (int i = 0; i < nodes.Length; i++)
					{
						VE node = nodes[i];
						
						JA section = (JA) sectionMap.K(node);
						if (null == section)
						{
							continue;
						}
						YQQ range = YQQ.S(node, graph);
						if (range.S() > 0)
						{
							object top = hierarchy.M(node) ? topMap.K(node) : node;
							constraints.I(top, (object) separators[range.S() - 1], 1);
						}
						if (range.T() < sectionCount - 1)
						{
							object bottom = hierarchy.M(node) ? bottomMap.K(node) : node;
							constraints.G(bottom, (object) separators[range.T()], 1);
						}
					}
					hierarchy.V();
					return separators;
				}
				return null;
			}
			
			/// <summary>
			/// Translates the stored layer constraints of the nodes into layering constraints.
			/// </summary>
			private void S(TWT graph, ZE topMap, ZE bottomMap, BJ.KJ constraints, CIT layers, int layerCount)
			{
				// Runs only if RIT.S yields a provider whose value for the graph itself is a
				// non-null map of per-node constraint lists.
				FD mementoProvider = graph.WT(RIT.S);
				if (mementoProvider == null)
				{
					return;
				}
				FD constraintMap = (FD) mementoProvider.K(graph);
				if (constraintMap == null)
				{
					return;
				}
				
				FD idMap = graph.WT(ZKT.S);
				// Keys are the idMap id, or the node itself when there is no idMap or no id. The
				// same fallback picks the key into constraintMap below.
				QUZ nodesById = new QUZ();
				if (idMap == null)
				{
					for (JD it = graph.CQ(); it.L; it.J())
					{
						VE node = it.WT;
						nodesById.M(node, node);
					}
				}
				else
				{
					for (JD it = graph.CQ(); it.L; it.J())
					{
						VE node = it.WT;
						object id = idMap.K(node) != null ? idMap.K(node) : node;
						nodesById.M(id, node);
					}
				}
				
				CHZ hierarchy = new CHZ(graph);
				for (JD it = graph.CQ(); it.L; it.J())
				{
					VE node = it.WT;
					object id = (idMap != null && idMap.K(node) != null) ? idMap.K(node) : node;
					UD nodeConstraints = (UD) constraintMap.K(id);
					if (nodeConstraints == null)
					{
						continue;
					}
					
					int nodeLayer = this.S(node, hierarchy, layers);
					for (UB ci = nodeConstraints.XT(); ci.L; ci.J())
					{
						// Non-KZQ entries are skipped. Only Z() values 2 and -2, which never use
						// other, may go on without a resolvable other node.
						KZQ constraint = ci.QT as KZQ;
						if (constraint == null)
						{
							continue;
						}
						VE other = (VE) nodesById.F(constraint.S());
						if (other == null && constraint.Z() != 2 && constraint.Z() != -2)
						{
							continue;
						}
						
						switch (constraint.Z())
						{
							// Applied only when both nodes report the same layer. A side where
							// hierarchy.M holds is replaced by its topMap entry, and nothing is
							// added if that entry is null.
							case 0:
							{
								// same layer
								int otherLayer = this.S(other, hierarchy, layers);
								if (nodeLayer != otherLayer)
								{
									break;
								}
								if (hierarchy.M(node) && hierarchy.M(other))
								{
									VE nodeTop = (VE) topMap.K(node);
									VE otherTop = (VE) topMap.K(other);
									if (nodeTop != null && otherTop != null)
									{
										constraints.U(otherTop, nodeTop);
									}
								}
								else if (hierarchy.M(node))
								{
									VE nodeTop = (VE) topMap.K(node);
									if (nodeTop != null)
									{
										constraints.U(other, nodeTop);
									}
								}
								else if (hierarchy.M(other))
								{
									VE otherTop = (VE) topMap.K(other);
									if (otherTop != null)
									{
										constraints.U(otherTop, node);
									}
								}
								else
								{
									constraints.U(other, node);
								}
								break;
							}
							
							case -1:
							{
								int otherLayer = this.S(other, hierarchy, layers);
								if (otherLayer < nodeLayer)
								{
									break;
								}
								// distance is constraint.T() capped at the layer gap. Example:
								// node on 2 and other on 5 give 1 for T() = 1 and 3 for T() = 4.
								// Sides where hierarchy.M holds use the node's bottom and the
								// other's top.
								int distance = System.Math.Min(constraint.T(), otherLayer - nodeLayer);
								if (hierarchy.M(node) && hierarchy.M(other))
								{
									VE nodeBottom = (VE) bottomMap.K(node);
									VE otherTop = (VE) topMap.K(other);
									if (nodeBottom != null && otherTop != null)
									{
										constraints.I((object) otherTop, (object) nodeBottom, distance, constraint.Q());
									}
								}
								else if (hierarchy.M(node))
								{
									VE nodeBottom = (VE) bottomMap.K(node);
									if (nodeBottom != null)
									{
										constraints.I((object) other, (object) nodeBottom, distance, constraint.Q());
									}
								}
								else if (hierarchy.M(other))
								{
									VE otherTop = (VE) topMap.K(other);
									if (otherTop != null)
									{
										constraints.I((object) otherTop, (object) node, distance, constraint.Q());
									}
								}
								else
								{
									constraints.I((object) other, (object) node, distance, constraint.Q());
								}
								break;
							}
							
							case 1:
							{
								// Mirror of case -1: skipped when other lies higher, the gap is
								// nodeLayer − otherLayer, and G gets other's bottom and node's
								// top.
								int otherLayer = this.S(other, hierarchy, layers);
								if (otherLayer > nodeLayer)
								{
									break;
								}
								int distance = System.Math.Min(constraint.T(), nodeLayer - otherLayer);
								if (hierarchy.M(node) && hierarchy.M(other))
								{
									VE nodeTop = (VE) topMap.K(node);
									VE otherBottom = (VE) bottomMap.K(other);
									if (nodeTop != null && otherBottom != null)
									{
										constraints.G((object) otherBottom, (object) nodeTop, distance, constraint.Q());
									}
								}
								else if (hierarchy.M(node))
								{
									VE nodeTop = (VE) topMap.K(node);
									if (nodeTop != null)
									{
										constraints.G((object) other, (object) nodeTop, distance, constraint.Q());
									}
								}
								else if (hierarchy.M(other))
								{
									VE otherBottom = (VE) bottomMap.K(other);
									if (otherBottom != null)
									{
										constraints.G((object) otherBottom, (object) node, distance, constraint.Q());
									}
								}
								else
								{
									constraints.G((object) other, (object) node, distance, constraint.Q());
								}
								break;
							}
							
							case 2:
							{
								// topmost layer
								if (nodeLayer != 0 || hierarchy.W(node) != null)
								{
									break;
								}
								if (hierarchy.M(node))
								{
									VE nodeTop = (VE) topMap.K(node);
									constraints.H(nodeTop);
								}
								else
								{
									constraints.H(node);
								}
								break;
							}
							
							case -2:
							{
								// bottommost layer
								if (nodeLayer != layerCount - 1 || hierarchy.W(node) != null)
								{
									break;
								}
								if (hierarchy.M(node))
								{
									VE nodeBottom = (VE) bottomMap.K(node);
									constraints.W(nodeBottom);
								}
								else
								{
									constraints.W(node);
								}
								break;
							}
						}
					}
				}
				hierarchy.V();
			}

			/// <summary>
			/// Adds layering constraints for the edges between nodes that are no group nodes.
			/// </summary>
			protected virtual void S(TWT graph, BJ.KJ constraints, CIT layers)
			{
				// Edges touching a node absent from layers, or one where hierarchy.M holds, are
				// skipped. The lower-layer end always goes first into G with 1, and equal layers
				// go to U. Example: source on 3 and target on 1 give G(target, source, 1).
				CHZ hierarchy = new CHZ(graph);
				
				for (KD ei = graph.BQ(); ei.L; ei.J())
				{
					TD edge = ei.IT;
					VE source = edge.L;
					VE target = edge.J;
					
					NIT sourceInfo = layers.Z(source);
					NIT targetInfo = layers.Z(target);
					
					if (sourceInfo == null || targetInfo == null)
					{
						continue;
					}
					if (hierarchy.M(source) || hierarchy.M(target))
					{
						continue;
					}
					
					int sourceLayer = sourceInfo.F;
					int targetLayer = targetInfo.F;
					
					VE sourceParent = hierarchy.W(source);
					VE targetParent = hierarchy.W(target);
					
					object sourceElement = this.T.K(source);
					object targetElement = this.T.K(target);
					
					// A shared parent must be unmarked, and only then does the forward case also
					// pass 100 × graph.TQ. With different parents, constraints are added unless
					// both parents are marked.
					if ((object) sourceParent == (object) targetParent)
					{
						if (!this.S(sourceParent, (zaldaNia.jalsaTro.Algorithms.Graph) graph, hierarchy))
						{
							if (sourceLayer < targetLayer)
							{
								constraints.G(sourceElement, targetElement, 1, 100 * graph.TQ);
							}
							else if (sourceLayer == targetLayer)
							{
								constraints.U(sourceElement, targetElement);
							}
							else
							{
								constraints.G(targetElement, sourceElement, 1);
							}
						}
					}
					else if (!this.S(sourceParent, (zaldaNia.jalsaTro.Algorithms.Graph) graph, hierarchy)
						|| !this.S(targetParent, (zaldaNia.jalsaTro.Algorithms.Graph) graph, hierarchy))
					{
						if (sourceLayer < targetLayer)
						{
							constraints.G(sourceElement, targetElement, 1);
						}
						else if (sourceLayer == targetLayer)
						{
							constraints.U(sourceElement, targetElement);
						}
						else
						{
							constraints.G(targetElement, sourceElement, 1);
						}
					}
				}
				
				hierarchy.V();
			}
			
			/// <summary>
			/// Determines whether the node or one of its ancestors is marked,
			/// or for no node, whether the graph is marked.
			/// </summary>
			private bool S(VE node, zaldaNia.jalsaTro.Algorithms.Graph graph, CHZ hierarchy)
			{
				// False whenever hy is null. Otherwise node is tested with hy.F, then
				// hierarchy.W(node) if that fails, until W yields null and the graph itself is
				// tested. A graph passing hy.F therefore marks every node.
				if (hy == null)
				{
					return false;
				}
				else
				{
					if (node != null)
					{
						if (hy.F(node))
						{
							return true;
						}
						else
						{
							return this.S(hierarchy.W(node), graph, hierarchy);
						}
					}
					else
					{
						return hy.F(graph);
					}
				}
			}

			private sealed class JGT : RM
			{
				public JGT()
				{
				}

				public override object K(object key)
				{
					if (key is VE)
					{
						return key;
					}
					return null;
				}
			}

			private sealed class VGT : RM
			{
				private readonly FD map;

				public VGT(FD map)
				{
					this.map = map;
				}

				/// <summary>
				/// Answers the map's value when map is set and holds a non-null one for key, and
				/// the key itself otherwise.
				/// </summary>
				public override object K(object key)
				{
					if (map != null && map.K(key) != null)
					{
						return map.K(key);
					}
					return key;
				}
			}

			private sealed class SIT : System.Collections.IComparer
			{
				private readonly ZE values;

				public SIT(ZE values)
				{
					this.values = values;
				}

				public int Compare(object o1, object o2)
				{
					return LV.W(values.P(o1), values.P(o2));
				}
			}

			private sealed class TIT : System.Collections.IComparer
			{
				private readonly MD values;

				public TIT(MD values)
				{
					this.values = values;
				}

				public int Compare(object o1, object o2)
				{
					return LV.W(values.P(o1), values.P(o2));
				}
			}

			private sealed class QIT : System.Collections.IComparer
			{
				private readonly MD values;

				public QIT(MD values)
				{
					this.values = values;
				}

				public int Compare(object o1, object o2)
				{
					return LV.W(values.P(o1), values.P(o2));
				}
			}

			private sealed class ZIT : System.Collections.IComparer
			{
				private readonly CIT layers;

				public ZIT(CIT layers)
				{
					this.layers = layers;
				}

				/// <summary>
				/// Both arguments must be VE nodes with an entry in layers, or the cast or the F
				/// access throws.
				/// </summary>
				public int Compare(object o1, object o2)
				{
					return LV.W(layers.Z((VE) o1).F, layers.Z((VE) o2).F);
				}
			}
		}

		/// <summary>
		/// Provides access to the hyper nodes of a layer constrained graph.
		/// </summary>
		private sealed class IIT
		{
			private readonly FD infoMap;
			
			internal readonly ZE ia;
			
			private readonly FD markerMap;
			
			private readonly TA markedNodes;
			
			/// <summary>
			/// Obtained from the graph in the constructor and handed back by S(TWT).
			/// </summary>
			private readonly ZE membersMap;
			
			internal IIT(TWT graph, FD infos, FD markers)
			{
				infoMap = infos;
				ia = EKZ.Q();
				markerMap = markers;
				markedNodes = new TA();
				membersMap = graph.VQ();
			}
			
			internal SHT S(VE node)
			{
				return (SHT) infoMap.K(node);
			}
			
			internal void T(VE node, SHT info)
			{
				ia.R(node, info);
			}
			
			internal JD S()
			{
				return markedNodes.AQ();
			}
			
			/// <summary>
			/// Dereferences the stored list directly, so it works only for nodes given one by the
			/// build step: those named by another node's parent id and those where T holds.
			/// </summary>
			internal JD Q(VE node)
			{
				return ((TA) membersMap.K(node)).AQ();
			}
			
			internal bool T(VE node)
			{
				return markerMap.F(node);
			}
			
			internal void S(TWT graph, FD idMap, FD parentIdMap)
			{
				GIZ nodesById = new QUZ();
				
				for (JD it = graph.CQ(); it.L; it.J())
				{
					nodesById.M(idMap.K(it.WT), it.WT);
				}
				
				for (JD it = graph.CQ(); it.L; it.J())
				{
					VE node = it.WT;
					
					object parentId = parentIdMap.K(node);
					VE parent = (VE) nodesById.F(parentId);
					// A node with a resolvable parent joins that parent's list, which is created
					// on first use; a parentless node enters markedNodes only when T holds. Nodes
					// where T holds always get at least an empty list, and the others have their
					// infoMap value copied into ia.
					if (parent != null)
					{
						TA members = (TA) membersMap.K(parent);
						if (members == null)
						{
							members = new TA();
							membersMap.R(parent, members);
						}
						members.F(node);
					}
					else if (this.T(node))
					{
						markedNodes.F(node);
					}
					
					if (this.T(node))
					{
						if (membersMap.K(node) == null)
						{
							membersMap.R(node, new TA());
						}
					}
					else
					{
						ia.R(node, infoMap.K(node));
					}
				}
			}
				
			internal void S(TWT graph)
			{
				graph.TZ(membersMap);
			}
			
			internal void S(VE node, SHT info)
			{
				// When members.ZT is 0, the node itself gets info. Otherwise members where T holds
				// recurse and the others are stored, each with its own infoMap value or, lacking
				// one, the inherited info. Example: g with info i, member a with its own info and
				// member h without one gives a its own info and passes i down to h's members.
				JD members = Q(node);
				if (members.ZT == 0)
				{
					this.T(node, info);
					return;
				}
				for (; members.L; members.J())
				{
					VE member = members.WT;
					SHT memberInfo = this.S(member);
					if (memberInfo == null)
					{
						memberInfo = info;
					}
					if (this.T(member))
					{
						this.S(member, memberInfo);
					}
					else
					{
						this.T(member, memberInfo);
					}
				}
			}
		}

		internal sealed class UIT : RM
		{
			private FD fallback;
			
			private BD overrides;
			
			internal UIT(FD map)
			{
				fallback = map;
				overrides = EKZ.U();
			}
			
			public void G(object key, object value)
			{
				overrides.R(key, value);
			}
			
			/// <summary>
			/// A null override falls back to the map. The result is returned only if it is a
			/// HIT.OZT, so a non-null override of another type hides the fallback and yields null.
			/// </summary>
			public override object K(object key)
			{
				object value;
				if (overrides.K(key) != null)
				{
					value = overrides.K(key);
				}
				else
				{
					value = fallback.K(key);
				}
				if (value is HIT.OZT)
				{
					return value;
				}
				return null;
			}
		}

		internal interface CZT : OIT
		{
			void H(bool reversed);
			
			OIT W(bool reversed, VFT result);
		}

		internal interface FZT : NIT
		{
			void S(MIT value);
			
			void T(int value);
			
			void Q(VE node);
			
			void Z(SHT info);
			
			IE I(TD edge);
			
			void G(IE value);
		}
	}

}
