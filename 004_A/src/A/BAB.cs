/*
 * Sets up a layout for grouped nodes. R hands the layout an initializer, a radius updater, a
 * cleanup hook and two extra forces, and these hooks share one XFB instance. QFB builds the IFM
 * grouping and the list of top-level nodes and sizes each top-level group. JFB later resizes those
 * groups from their children's bounding boxes, ZFB pulls each group node toward its children, and
 * TFB releases the grouping. VFB pulls a node back toward its parent once it leaves the parent's
 * extent, GAB repels unrelated nodes and CAB attracts edge endpoints.
 */
using System;

namespace A
{
	internal class BAB : YDB
	{
		public BAB()
		{
		}
		public override void R(JDB layout)
		{
			base.R(layout);
			layout.GL = false;
			// One XFB backs every hook registered below, so the grouping built by its initializer
			// (to layout.M) is what the radius updater (layout.I), the containment force and the
			// fresh cleanup hook (layout.S) read and release.
			BAB.XFB groupSupport = new BAB.XFB();
			layout.M(groupSupport.G());
			layout.I(groupSupport.P());
			layout.S(groupSupport.M());
			// Both extra forces get XNB.auy with the same 0.0 and 200.0 arguments; VFB keeps no
			// state, while the containment force reads the shared XFB grouping.
			layout.G(new XNB(new BAB.VFB(), XNB.auy, 0.0, 200.0));
			layout.G(new XNB(groupSupport.I(), XNB.auy, 0.0, 200.0));
		}
		internal override IIB S()
		{
			return new BAB.CAB();
		}
		internal override IIB D()
		{
			return new BAB.GAB();
		}
		/// <summary>
		/// Z and J cast ana.P() to GAB, so they expect the object stored there to be the one D
		/// created; any other type throws InvalidCastException, and Q and V have the same
		/// dependency on amz.P() holding a CAB.
		/// </summary>
		public override int Z()
		{
			return ((BAB.GAB)this.ana.P()).G();
		}
		public override void J(int exponent)
		{
			((BAB.GAB)this.ana.P()).G(exponent);
		}
		public override int Q()
		{
			return ((BAB.CAB)this.amz.P()).G();
		}
		public override void V(int exponent)
		{
			((BAB.CAB)this.amz.P()).G(exponent);
		}
		internal sealed class XFB
		{
			/// <summary>
			/// Null until QFB finds a grouped graph, and null again after TFB runs; while it is
			/// null, ZFB and JFB do nothing.
			/// </summary>
			internal IFM grouping;
			/// <summary>
			/// Holds the children of the grouping root grouping.D, filled by QFB; JFB resizes only
			/// group nodes in this list, so nested groups are not revisited.
			/// </summary>
			internal ABC topLevelNodes;
			internal MIB radiusUpdater;
			internal MIB initializer;
			internal IIB containmentForce;
			/// <summary>
			/// The three hooks are created once and reused, whereas M() returns a new TFB on each
			/// call.
			/// </summary>
			public XFB()
			{
				this.radiusUpdater = new BAB.XFB.JFB(this);
				this.initializer = new BAB.XFB.QFB(this);
				this.containmentForce = new BAB.XFB.ZFB(this);
			}
			public MIB P()
			{
				return this.radiusUpdater;
			}
			public MIB G()
			{
				return this.initializer;
			}
			public IIB I()
			{
				return this.containmentForce;
			}
			public MIB M()
			{
				return new BAB.XFB.TFB(this);
			}
			private sealed class TFB : MIB
			{
				private readonly BAB.XFB owner;
				public TFB(BAB.XFB owner)
				{
					this.owner = owner;
				}
				/// <summary>
				/// Calls V() on the grouping and then nulls it, so a second call, or a force run
				/// afterwards, finds nothing to release or read.
				/// </summary>
				public void IC(WSB context, GFB data)
				{
					if (this.owner.grouping != null)
					{
						this.owner.grouping.V();
						this.owner.grouping = null;
					}
				}
			}
			internal sealed class ZFB : IIB
			{
				private readonly BAB.XFB owner;
				internal ZFB(BAB.XFB owner)
				{
					this.owner = owner;
				}
				/// <summary>
				/// Only group nodes get a pull. Each child adds the vector from the group to the
				/// child divided by the group's radius, so the pull grows with distance; a zero
				/// radius becomes 0.001, and children within 0.001 add nothing. Example: a child 30
				/// units away along x with radius 60 adds (0.5, 0, 0).
				/// </summary>
				public YAB PC(BFB node, WSB context, IAB force)
				{
					IFM grouping = this.owner.grouping;
					DBC graphNode = node.AC();
					if (grouping != null && grouping.O(graphNode))
					{
						YAB position = node.EC();
						QDB data = context.O();
						double radius = node.OC();
						WCC cell = grouping.F(graphNode).UC;
						while (cell != null)
						{
							DBC child = (DBC)cell.R;
							BFB childInfo = data.Z(child);
							YAB childPosition = childInfo.EC();
							double dx = childPosition.D() - position.D();
							double dy = childPosition.F() - position.F();
							double dz = childPosition.K() - position.K();
							double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
							if (distance >= 0.001)
							{
								int exponent = 1;
								if (radius == 0.0)
								{
									radius = 0.001;
								}
								double factor;
								switch (exponent)
								{
								case 1:
									factor = 1.0 / radius;
									break;
								case 2:
									factor = distance / (radius * radius);
									break;
								default:
									factor = GWB.G(distance / radius, exponent) / distance;
									break;
								}
								force.Z(dx * factor, dy * factor, dz * factor);
							}
							cell = cell.P();
						}
					}
					return force;
				}
			}
			internal sealed class JFB : MIB
			{
				private readonly BAB.XFB owner;
				internal JFB(BAB.XFB owner)
				{
					this.owner = owner;
				}
				public void IC(WSB context, GFB data)
				{
					IFM grouping = this.owner.grouping;
					if (grouping != null)
					{
						WCC cell = this.owner.topLevelNodes.RC;
						while (cell != null)
						{
							DBC node = (DBC)cell.R;
							// Only top-level groups whose data.Z(node).BC() is false are resized.
							if (grouping.O(node) && !data.Z(node).BC())
							{
								ABC children = grouping.F(node);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								WCC childCell = children.UC;
								while (childCell != null)
								{
									DBC child = (DBC)childCell.R;
									BFB childInfo = data.Z(child);
									double x = childInfo.UC();
									double y = childInfo.RC();
									double z = childInfo.LC();
									double r = childInfo.OC();
									// Each child's box grows by its radius OC(). With no children
									// the bounds stay at MaxValue and MinValue, their difference
									// becomes negative infinity, and the 50 floor below takes
									// over.
									minX = Math.Min(minX, x - r);
									maxX = Math.Max(maxX, x + r);
									minY = Math.Min(minY, y - r);
									maxY = Math.Max(maxY, y + r);
									minZ = Math.Min(minZ, z - r);
									maxZ = Math.Max(maxZ, z + r);
									childCell = childCell.P();
								}
								GFB.VDB nodeData = data.M(node);
								double halfExtent = (maxX - minX) / 2.0;
								halfExtent = Math.Max(halfExtent, (maxY - minY) / 2.0);
								halfExtent = Math.Max(halfExtent, (maxZ - minZ) / 2.0);
								halfExtent = Math.Max(50.0, halfExtent);
								// Passes 40% of the current OC() plus 60% of the new half extent,
								// so the size moves only part way each iteration. Example: OC()
								// 100 and a widest side of 300 give a half extent of 150, and
								// 0.4·100 + 0.6·150 = 130.
								nodeData.G(nodeData.OC() * 0.4 + halfExtent * 0.6);
							}
							cell = cell.U();
						}
					}
				}
			}
			internal sealed class QFB : MIB
			{
				private readonly BAB.XFB owner;
				internal QFB(BAB.XFB owner)
				{
					this.owner = owner;
				}
				public void IC(WSB context, GFB data)
				{
					// The shared state is cleared first, so a graph for which IFM.MC is false
					// leaves grouping and topLevelNodes null and the other hooks inactive.
					this.owner.grouping = null;
					this.owner.topLevelNodes = null;
					OFC graph = data.HC();
					if (!IFM.MC(graph))
					{
						return;
					}
					IFM grouping = new IFM(graph);
					this.owner.grouping = grouping;
					SCC nodes = graph.AB();
					while (nodes.J)
					{
						DBC node = nodes.LC;
						GFB.VDB nodeData = data.M(node);
						// Group nodes are flagged with G(true), and nodes whose parent is not the
						// root grouping.D receive their parent's info object.
						if (grouping.O(node))
						{
							nodeData.G(true);
						}
						if (grouping.S(node) != grouping.D)
						{
							nodeData.G(data.Z(grouping.S(node)));
						}
						nodes.Q();
					}
					this.owner.topLevelNodes = grouping.K(grouping.D);
					double spacing = context.MC() * 0.5 + context.BC() * 0.5;
					WCC cell = this.owner.topLevelNodes.RC;
					while (cell != null)
					{
						DBC groupNode = (DBC)cell.R;
						if (grouping.O(groupNode) && !data.Z(groupNode).BC())
						{
							double squaredSum = 0.0;
							ABC children = grouping.F(groupNode);
							double minX = double.MaxValue;
							double minY = double.MaxValue;
							double minZ = double.MaxValue;
							double maxX = double.MinValue;
							double maxY = double.MinValue;
							double maxZ = double.MinValue;
							WCC childCell = children.UC;
							while (childCell != null)
							{
								DBC child = (DBC)childCell.R;
								BFB childInfo = data.Z(child);
								double childRadius = childInfo.OC();
								squaredSum += childRadius * childRadius * 3.0;
								double x = childInfo.UC();
								double y = childInfo.RC();
								double z = childInfo.LC();
								double r = childInfo.OC();
								minX = Math.Min(minX, x - r);
								maxX = Math.Max(maxX, x + r);
								minY = Math.Min(minY, y - r);
								maxY = Math.Max(maxY, y + r);
								minZ = Math.Min(minZ, z - r);
								maxZ = Math.Max(maxZ, z + r);
								childCell = childCell.P();
							}
							double size = squaredSum / (double)(children.Count + 1);
							size = Math.Sqrt(size) + spacing * 0.9;
							size *= size;
							double groupRadius = Math.Sqrt(size * (double)children.Count) * 0.5 + spacing;
							GFB.VDB groupData = data.M(groupNode);
							groupData.I(groupRadius * 0.9);
							double halfExtent = (maxX - minX) / 2.0;
							halfExtent = Math.Max(halfExtent, (maxY - minY) / 2.0);
							halfExtent = Math.Max(halfExtent, (maxZ - minZ) / 2.0);
							halfExtent = Math.Max(50.0, halfExtent);
							// Unlike JFB, the first half extent, floored at 50, goes to G without
							// blending.
							groupData.G(halfExtent);
						}
						cell = cell.U();
					}
				}
			}
		}
		internal sealed class VFB : IIB
		{
			public VFB()
			{
			}
			/// <summary>
			/// Returns the force unchanged for a node without a parent or with a parent whose BC()
			/// is true. Inside half the parent's NC() there is no pull; beyond it the node is drawn
			/// toward the parent with strength excess/halfSize.
			/// </summary>
			public YAB PC(BFB node, WSB context, IAB force)
			{
				BFB parent = node.MC();
				if (parent != null && !parent.BC())
				{
					YAB position = node.EC();
					YAB parentPosition = parent.EC();
					double dx = parentPosition.D() - position.D();
					double dy = parentPosition.F() - position.F();
					double dz = parentPosition.K() - position.K();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					double excess = distance - parent.NC() * 0.5;
					if (excess < 0.001)
					{
						return force;
					}
					double halfSize = parent.NC() * 0.5;
					int exponent = 1;
					if (halfSize == 0.0)
					{
						halfSize = 0.001;
					}
					double factor;
					switch (exponent)
					{
					case 1:
						factor = excess / (halfSize * distance);
						break;
					case 2:
						factor = excess * excess / (halfSize * halfSize * distance);
						break;
					default:
						factor = GWB.G(excess / halfSize, exponent) / distance;
						break;
					}
					// Parents whose OC() exceeds NC() pull harder by √(OC/NC). Example: NC 100 at
					// distance 80 gives excess 30 and a pull of length 30/50 = 0.6; with OC 400 it
					// doubles to 1.2.
					if (parent.OC() > parent.NC())
					{
						factor *= Math.Sqrt(parent.OC() / (halfSize * 2.0));
					}
					force.IC(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}
		internal sealed class GAB : IIB
		{
			/// <summary>
			/// Defaults to 2, so the push falls off with the square of the gap.
			/// </summary>
			private int exponent = 2;
			public GAB()
			{
			}
			public int G()
			{
				return this.exponent;
			}
			public void G(int value)
			{
				this.exponent = value;
			}
			/// <summary>
			/// Compares the node with every other node in the graph, so each call is linear in the
			/// node count. Nodes with BC() true, coincident nodes and ancestors or descendants of
			/// this node are skipped, and the ancestry walk starts only from a side whose YC() is
			/// true.
			/// </summary>
			public YAB PC(BFB node, WSB context, IAB force)
			{
				DBC graphNode = node.AC();
				YAB position = node.EC();
				QDB data = context.O();
				double radius = node.OC();
				SCC nodes = data.HC().AB();
				while (nodes.J)
				{
					DBC other = nodes.LC;
					if (other != graphNode)
					{
						BFB otherInfo = data.Z(other);
						if (!otherInfo.BC())
						{
							bool related = false;
							if (node.YC())
							{
								for (BFB ancestor = otherInfo.MC(); ancestor != null; ancestor = ancestor.MC())
								{
									if (ancestor == node)
									{
										related = true;
										break;
									}
								}
							}
							if (!related && otherInfo.YC())
							{
								for (BFB ancestor = node.MC(); ancestor != null; ancestor = ancestor.MC())
								{
									if (ancestor == otherInfo)
									{
										related = true;
										break;
									}
								}
							}
							if (!related)
							{
								YAB otherPosition = otherInfo.EC();
								double dx = position.D() - otherPosition.D();
								double dy = position.F() - otherPosition.F();
								double dz = position.K() - otherPosition.K();
								double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
								if (distance != 0.0)
								{
									double otherRadius = otherInfo.OC();
									// The gap is the clearance between the two radii, floored at
									// 0.001 so overlapping nodes get a large but finite push away
									// from each other. Example with exponent 2, strength 20 and
									// radii of 10: distance 40 gives gap 20 and a push of length
									// 1, and distance 30 gives gap 10 and 4.
									double gap = Math.Max(distance - (radius + otherRadius), 0.001);
									double strength = context.BC();
									double factor;
									switch (this.exponent)
									{
									case 1:
										factor = strength / (gap * distance);
										break;
									case 2:
										factor = strength * strength / (gap * gap * distance);
										break;
									default:
										factor = GWB.G(strength / gap, this.exponent) / distance;
										break;
									}
									force.Z(dx * factor, dy * factor, dz * factor);
								}
							}
						}
					}
					nodes.Q();
				}
				return force;
			}
		}
		internal sealed class CAB : IIB
		{
			private int exponent = 1;
			/// <summary>
			/// Replace exponent and scale the edge length when the two endpoints have different
			/// parents (MC()).
			/// </summary>
			private int crossGroupExponent = 1;
			private double crossGroupLengthFactor = 1.0;
			public CAB()
			{
			}
			public int G()
			{
				return this.exponent;
			}
			public void G(int value)
			{
				this.exponent = value;
			}
			public int I()
			{
				return this.crossGroupExponent;
			}
			public void M(int value)
			{
				this.crossGroupExponent = value;
			}
			public double M()
			{
				return this.crossGroupLengthFactor;
			}
			public void G(double value)
			{
				this.crossGroupLengthFactor = value;
			}
			/// <summary>
			/// Walks the node's edges and pulls it toward each other endpoint, skipping self-loops.
			/// </summary>
			public YAB PC(BFB node, WSB context, IAB force)
			{
				DBC graphNode = node.AC();
				YAB position = node.EC();
				BFB parent = node.MC();
				force.W();
				VGC edges = graphNode.NC();
				while (edges.J)
				{
					KGC edge = edges.EC;
					DBC other = edge.V(graphNode);
					if (other != graphNode)
					{
						QDB data = context.O();
						BFB otherInfo = data.Z(other);
						double length = data.J(edge).H();
						int edgeExponent = this.exponent;
						bool related = false;
						// Endpoints with different parents use the cross-group factor and
						// exponent, and an edge between a node and its own ancestor or descendant
						// pulls nothing; the ancestry walk runs only when either side has YC()
						// set.
						if (parent != otherInfo.MC())
						{
							length *= this.crossGroupLengthFactor;
							edgeExponent = this.crossGroupExponent;
							if (node.YC() || otherInfo.YC())
							{
								for (BFB ancestor = otherInfo.MC(); ancestor != null; ancestor = ancestor.MC())
								{
									if (ancestor == node)
									{
										related = true;
										break;
									}
								}
								if (!related)
								{
									// Starting at parent rather than at node, this checks whether
									// the other endpoint is one of the node's ancestors.
									for (BFB ancestor = parent; ancestor != null; ancestor = ancestor.MC())
									{
										if (ancestor == otherInfo)
										{
											related = true;
											break;
										}
									}
								}
							}
						}
						if (!related)
						{
							YAB otherPosition = otherInfo.EC();
							double dx = otherPosition.D() - position.D();
							double dy = otherPosition.F() - position.F();
							double dz = otherPosition.K() - position.K();
							double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
							if (distance >= 0.001)
							{
								if (length == 0.0)
								{
									length = 0.001;
								}
								double factor;
								// With exponent 1 the pull's length is distance/length, and with 2
								// it is (distance/length)²; a zero edge length becomes 0.001.
								// Example: edge length 50 at distance 100 pulls with length 2 or
								// 4.
								switch (edgeExponent)
								{
								case 1:
									factor = 1.0 / length;
									break;
								case 2:
									factor = distance / (length * length);
									break;
								default:
									factor = GWB.G(distance / length, edgeExponent) / distance;
									break;
								}
								force.Z(dx * factor, dy * factor, dz * factor);
							}
						}
					}
					edges.Q();
				}
				return force;
			}
		}
	}
}
