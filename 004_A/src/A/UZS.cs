using System;

namespace A
{
	
	internal class UZS : OAS
	{
		

		public UZS() : base()
		{
		}

		public override void K(ZIS layouter)
		{
			base.K(layouter);
			layouter.EF = false;
			UZS.MZS groupSupport = new UZS.MZS();
			// The size updater and the group force do nothing until the initializer has built
			// grouping.
			layouter.P(groupSupport.S());
			layouter.L(groupSupport.T());
			layouter.I(groupSupport.P());
			layouter.S(new MJS(new UZS.DZS(), MJS.auy, 0.0, 200.0));
			layouter.S(new MJS(groupSupport.L(), MJS.auy, 0.0, 200.0));
		}

		internal override GNS I()
		{
			return new UZS.HZS();
		}

		internal override GNS Z()
		{
			return new UZS.JZS();
		}

		public override int U()
		{
			// The cast requires ana.T() to return a JZS; any other type throws
			// InvalidCastException.
			return ((UZS.JZS)this.ana.T()).S();
		}

		public override void O(int value)
		{
			((UZS.JZS)this.ana.T()).S(value);
		}

		public override int G()
		{
			return ((UZS.HZS)this.amz.T()).S();
		}

		public override void W(int value)
		{
			((UZS.HZS)this.amz.T()).S(value);
		}

		/// <summary>
		/// The walk starts at info's EE() rather than info, so a node is never its own ancestor.
		/// </summary>
		private static bool IsAncestor(UIS candidate, UIS info)
		{
			for (UIS current = info.EE(); current != null; current = current.EE())
			{
				if (current == candidate)
				{
					return true;
				}
			}
			return false;
		}

		internal sealed class MZS
		{
			/// <summary>
			/// Set only by QZS; stays null when OIC.EE rejects the graph, and then IZS and ZZS add
			/// nothing.
			/// </summary>
			internal OIC grouping;

			/// <summary>
			/// The list from grouping.M(grouping.Z); only groups in it are sized by QZS and ZZS.
			/// </summary>
			internal VSE rootChildren;

			internal YNS groupSizeUpdater;

			internal YNS initializer;

			internal GNS groupForce;



			public MZS()
			{
				this.groupSizeUpdater = new UZS.MZS.ZZS(this);
				this.initializer = new UZS.MZS.QZS(this);
				this.groupForce = new UZS.MZS.IZS(this);
			}

			public YNS T()
			{
				return this.groupSizeUpdater;
			}

			public YNS S()
			{
				return this.initializer;
			}

			public GNS L()
			{
				return this.groupForce;
			}

			public YNS P()
			{
				return new UZS.MZS.CleanupHandler(this);
			}

			private sealed class CleanupHandler : YNS
			{
				private readonly UZS.MZS owner;

				public CleanupHandler(UZS.MZS owner)
				{
					this.owner = owner;
				}

				public void CE(VAS context, JIS data)
				{
					// Calls W() once and clears the field, so a second call does nothing.
					if (this.owner.grouping != null)
					{
						this.owner.grouping.W();
						this.owner.grouping = null;
					}
				}
			}

			internal sealed class IZS : GNS
			{
				private readonly UZS.MZS owner;

				internal IZS(UZS.MZS owner)
				{
					this.owner = owner;
				}

				public OZS NE(UIS node, VAS context, GZS force)
				{
					OIC grouping = this.owner.grouping;
					KSE current = node.IE();
					// Only a node that grouping.D accepts gets force here; every other node
					// returns force unchanged.
					if (grouping != null && grouping.D(current))
					{
						OZS position = node.PE();
						QIS layoutData = context.D();
						double radius = node.QE();
						for (QEE cell = grouping.Q(current).LE;
							cell != null;
							cell = cell.T())
						{
							KSE child = (KSE)cell.K;
							UIS childInfo = layoutData.U(child);
							OZS childPosition = childInfo.PE();
							double dx = childPosition.Z() - position.Z();
							double dy = childPosition.Q() - position.Q();
							double dz = childPosition.M() - position.M();
							double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
							// Children within 0.001 of the group add nothing.
							if (distance < 0.001)
							{
								continue;
							}
							// exponent is fixed at 1, so only the 1/radius case runs. Example:
							// radius 50 and a child 100 away on x give a pull of 2 on x toward the
							// child.
							int exponent = 1;
							if (radius == 0)
							{
								radius = 0.001;
							}
							double factor;
							switch (exponent)
							{
								case 2:
									factor = distance / (radius * radius);
									break;
								case 1:
									factor = 1 / radius;
									break;
								default:
									factor = JJS.S(distance / radius, exponent) / distance;
									break;
							}
							force.U(dx * factor, dy * factor, dz * factor);
						}
					}
					return force;
				}
			}

			internal sealed class ZZS : YNS
			{
				private readonly UZS.MZS owner;

				internal ZZS(UZS.MZS owner)
				{
					this.owner = owner;
				}

				public void CE(VAS context, JIS data)
				{
					OIC grouping = this.owner.grouping;
					if (grouping != null)
					{
						for (QEE cell = this.owner.rootChildren.TE; cell != null; cell = cell.R())
						{
							KSE group = (KSE)cell.K;
							// Groups flagged by BE() keep their size.
							if (grouping.D(group) && !data.U(group).BE())
							{
								VSE children = grouping.Q(group);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								// Each child widens the box by its own QE() on every axis.
								for (QEE childCell = children.LE; childCell != null; childCell = childCell.T())
								{
									KSE child = (KSE)childCell.K;
									UIS childInfo = data.U(child);
									double x = childInfo.LE();
									double y = childInfo.TE();
									double z = childInfo.RE();
									double extent = childInfo.QE();
									minX = Math.Min(minX, x - extent);
									maxX = Math.Max(maxX, x + extent);
									minY = Math.Min(minY, y - extent);
									maxY = Math.Max(maxY, y + extent);
									minZ = Math.Min(minZ, z - extent);
									maxZ = Math.Max(maxZ, z + extent);
								}
								double halfExtent = (maxX - minX) / 2;
								halfExtent = Math.Max(halfExtent, (maxY - minY) / 2);
								halfExtent = Math.Max(halfExtent, (maxZ - minZ) / 2);
								// A group with no children leaves the box at MaxValue and
								// MinValue, so the half-size overflows to negative infinity and
								// this floor turns it into 50.
								halfExtent = Math.Max(50, halfExtent);
								JIS.DIS groupData = data.P(group);
								// Blends 40% of the old size with 60% of the new: old 100 and
								// half-extent 150 give 130.
								groupData.S(groupData.QE() * 0.4 + halfExtent * 0.6);
							}
						}
					}
				}
			}

			internal sealed class QZS : YNS
			{
				private readonly UZS.MZS owner;

				internal QZS(UZS.MZS owner)
				{
					this.owner = owner;
				}

				public void CE(VAS context, JIS data)
				{
					// Cleared first, so a graph that OIC.EE rejects leaves the other handlers
					// inert.
					this.owner.grouping = null;
					this.owner.rootChildren = null;
					FZE graph = data.KE();
					if (OIC.EE(graph))
					{
						OIC grouping = new OIC(graph);
						this.owner.grouping = grouping;
						for (REE cursor = graph.IS(); cursor.O; cursor.G())
						{
							KSE node = cursor.RE;
							JIS.DIS nodeData = data.P(node);
							// Flags each group node in its layout data and links every node whose
							// parent is not grouping.Z to that parent's UIS.
							if (grouping.D(node))
							{
								nodeData.S(true);
							}
							if (grouping.I(node) != grouping.Z)
							{
								nodeData.S(data.U(grouping.I(node)));
							}
						}
						this.owner.rootChildren = grouping.M(grouping.Z);
						double spacing = context.EE() * 0.5 + context.BE() * 0.5;
						for (QEE cell = this.owner.rootChildren.TE; cell != null; cell = cell.R())
						{
							KSE group = (KSE)cell.K;
							if (grouping.D(group) && !data.U(group).BE())
							{
								double squaredSum = 0;
								VSE children = grouping.Q(group);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								for (QEE childCell = children.LE; childCell != null; childCell = childCell.T())
								{
									KSE child = (KSE)childCell.K;
									UIS childInfo = data.U(child);
									double childRadius = childInfo.QE();
									squaredSum += childRadius * childRadius * 3;
									double x = childInfo.LE();
									double y = childInfo.TE();
									double z = childInfo.RE();
									double extent = childInfo.QE();
									minX = Math.Min(minX, x - extent);
									maxX = Math.Max(maxX, x + extent);
									minY = Math.Min(minY, y - extent);
									maxY = Math.Max(maxY, y + extent);
									minZ = Math.Min(minZ, z - extent);
									maxZ = Math.Max(maxZ, z + extent);
								}
								// Example: 4 children of radius 10 and spacing 20 give squaredSum
								// 1200, size (sqrt(240)+18)² ≈ 1121.7, radius sqrt(4486.9)·0.5+20
								// ≈ 53.5, and L gets about 48.1.
								double size = squaredSum / (children.Count + 1);
								size = Math.Sqrt(size) + spacing * 0.9;
								size *= size;
								double radius = Math.Sqrt(size * children.Count) * 0.5 + spacing;
								JIS.DIS groupData = data.P(group);
								// Unlike ZZS, S below takes the bounding half-size directly,
								// floored at 50 and unblended.
								groupData.L(radius * 0.9);
								double halfExtent = (maxX - minX) / 2;
								halfExtent = Math.Max(halfExtent, (maxY - minY) / 2);
								halfExtent = Math.Max(halfExtent, (maxZ - minZ) / 2);
								halfExtent = Math.Max(50, halfExtent);
								groupData.S(halfExtent);
							}
						}
					}
				}
			}
		}

		internal sealed class DZS : GNS
		{
			public DZS() : base()
			{
			}

			public OZS NE(UIS node, VAS context, GZS force)
			{
				UIS parent = node.EE();
				// Nodes without a parent, or whose parent is flagged by BE(), get no pull.
				if (parent != null && !parent.BE())
				{
					OZS position = node.PE();
					OZS parentPosition = parent.PE();
					double dx = parentPosition.Z() - position.Z();
					double dy = parentPosition.Q() - position.Q();
					double dz = parentPosition.M() - position.M();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					double overlap = distance - parent.ME() * 0.5;
					// A node within half of parent.ME() of the parent's centre gets no pull.
					if (!(overlap < 0.001))
					{
						double radius = parent.ME() * 0.5;
						int exponent = 1;
						if (radius == 0)
						{
							radius = 0.001;
						}
						double factor;
						switch (exponent)
						{
							case 2:
								factor = overlap * overlap / (radius * radius * distance);
								break;
							case 1:
								// The pull along the unit vector is overlap/radius: ME 100 and
								// distance 80 give radius 50, overlap 30 and a pull of 0.6.
								factor = overlap / (radius * distance);
								break;
							default:
								factor = JJS.S(overlap / radius, exponent) / distance;
								break;
						}
						// QE 400 and ME 100 scale the pull by sqrt(400/100), doubling it.
						if (parent.QE() > parent.ME())
						{
							factor = factor * Math.Sqrt(parent.QE() / (radius * 2.0));
						}
						// This force passes its result through force.CE, where the others use
						// force.U.
						force.CE(dx * factor, dy * factor, dz * factor);
					}
				}
				return force;
			}
		}

		internal sealed class JZS : GNS
		{
			private int exponent;

			public JZS() : base()
			{
				this.exponent = 2;
			}

			public int S()
			{
				return this.exponent;
			}

			public void S(int value)
			{
				this.exponent = value;
			}

			public OZS NE(UIS node, VAS context, GZS force)
			{
				KSE current = node.IE();
				OZS position = node.PE();
				QIS layoutData = context.D();
				double radius = node.QE();
				// Every node visits every other node, so one pass over all nodes costs quadratic
				// work.
				for (REE cursor = layoutData.KE().IS(); cursor.O; cursor.G())
				{
					KSE other = cursor.RE;
					if (other == current)
					{
						continue;
					}
					UIS otherInfo = layoutData.U(other);
					if (otherInfo.BE())
					{
						continue;
					}
					// A group flagged by SE() and its descendants do not repel each other, in
					// either direction.
					if (node.SE() && UZS.IsAncestor(node, otherInfo))
					{
						continue;
					}
					if (otherInfo.SE() && UZS.IsAncestor(otherInfo, node))
					{
						continue;
					}
					OZS otherPosition = otherInfo.PE();
					double dx = position.Z() - otherPosition.Z();
					double dy = position.Q() - otherPosition.Q();
					double dz = position.M() - otherPosition.M();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (distance == 0)
					{
						continue;
					}
					double otherRadius = otherInfo.QE();
					// The floor of 0.001 keeps overlapping nodes at a large but finite push.
					double gap = Math.Max(distance - (radius + otherRadius), 0.001);
					double strength = context.BE();
					double factor;
					switch (this.exponent)
					{
						case 2:
							// With exponent 2 the push along the unit vector is strength²/gap²:
							// strength 10, radii 5 and 5 and distance 20 give gap 10 and a push of
							// 1 away from the other node.
							factor = strength * strength / (gap * gap * distance);
							break;
						case 1:
							factor = strength / (gap * distance);
							break;
						default:
							factor = JJS.S(strength / gap, this.exponent) / distance;
							break;
					}
					force.U(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}

		internal sealed class HZS : GNS
		{
			private int exponent;

			private int crossGroupExponent;

			/// <summary>
			/// Applied to the edge length when the two ends have different EE() parents.
			/// </summary>
			private double crossGroupLengthFactor;

			public HZS() : base()
			{
				this.exponent = 1;
				this.crossGroupExponent = 1;
				this.crossGroupLengthFactor = 1;
			}

			public int S()
			{
				return this.exponent;
			}

			public void S(int value)
			{
				this.exponent = value;
			}

			public int L()
			{
				return this.crossGroupExponent;
			}

			public void P(int value)
			{
				this.crossGroupExponent = value;
			}

			public double P()
			{
				return this.crossGroupLengthFactor;
			}

			public void S(double value)
			{
				this.crossGroupLengthFactor = value;
			}

			public OZS NE(UIS node, VAS context, GZS force)
			{
				KSE current = node.IE();
				OZS position = node.PE();
				UIS parent = node.EE();
				// force.J() is called before any edge adds to force.
				force.J();
				for (YBE cursor = current.ME(); cursor.O; cursor.G())
				{
					ABE edge = cursor.PE;
					KSE opposite = edge.W(current);
					// Self-loops add nothing.
					if (opposite == current)
					{
						continue;
					}
					QIS layoutData = context.D();
					UIS oppositeInfo = layoutData.U(opposite);
					double length = layoutData.O(edge).V();
					int usedExponent = this.exponent;
					// Ends with different parents use the cross-group length and exponent, and an
					// edge between a group and its own descendant is skipped.
					if (parent != oppositeInfo.EE())
					{
						length *= this.crossGroupLengthFactor;
						usedExponent = this.crossGroupExponent;
						if (node.SE() || oppositeInfo.SE())
						{
							if (UZS.IsAncestor(node, oppositeInfo) || UZS.IsAncestor(oppositeInfo, node))
							{
								continue;
							}
						}
					}
					OZS oppositePosition = oppositeInfo.PE();
					double dx = oppositePosition.Z() - position.Z();
					double dy = oppositePosition.Q() - position.Q();
					double dz = oppositePosition.M() - position.M();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (distance < 0.001)
					{
						continue;
					}
					if (length == 0)
					{
						length = 0.001;
					}
					double factor;
					switch (usedExponent)
					{
						case 2:
							// For length 50 and distance 100, exponent 1 gives a pull of 2 and
							// exponent 2 a pull of 4, both toward the opposite node.
							factor = distance / (length * length);
							break;
						case 1:
							factor = 1d / length;
							break;
						default:
							// The default branch raises to the selected exponent.
							factor = JJS.S(distance / length, usedExponent) / distance;
							break;
					}
					force.U(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}
		



	}
}
