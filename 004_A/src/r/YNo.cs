/*
 * Builds a three-dimensional force-directed layout variant, in which each force's kk method reads
 * node positions and adds a vector to the accumulator it is given. dS registers two extra forces
 * and the three stages of one shared qVx object. hg and hb supply the spring and repulsion forces.
 * The qVx object holds the state shared by its stages: its initializer fills Grouping and F from
 * the graph, and its radius updater and GroupChildrenForce read them. Its disposer clears
 * Grouping. When the initializer finds no usable grouping, both fields stay null, so the updater
 * and GroupChildrenForce do nothing.
 */
namespace r
{
	internal sealed partial class YNo:Ytq
	{
		override public void dS(YtG layout) 
		{
			// base.dS runs first, so the forces and stages added below come after whatever the
			// base class registers.
			base.dS(layout);
			layout.B = false;

			// A single qVx is shared by all four registrations below, so the initializer, updater,
			// disposer and GroupChildrenForce all see the same Grouping and F.
			YNo.qVx groups=new YNo.qVx();
			layout.b(groups.InitStage);
			layout.c(groups.UpdateStage);
			layout.m(groups.DisposeStage);
			
			// Both forces are wrapped in Yta with identical arguments. AnchorForce is added before
			// the group force.
			layout.a((YtM)new Yta(new YNo.AnchorForce(), Yta.L, 0d, 200d));
			layout.a((YtM)new Yta(groups.GroupForce, Yta.L, 0d, 200d));
		}

		internal override YtM hg()
		{
			// Each call returns a new instance with the default Exponent of 1.
			return new YNo.SpringForce();
		}

		internal override YtM hb()
		{
			// Each call returns a new instance with the default Exponent of 2.
			return new YNo.RepulsionForce();
		}

		public override int ct()
		{
			// The cast needs S.d() to hold a RepulsionForce. Any other type throws
			// InvalidCastException, and the setter cu has the same requirement.
			return ((YNo.RepulsionForce)(object)S.d()).Exponent;
		}

		public override void cu(int value)
		{
			((YNo.RepulsionForce)(object)S.d()).Exponent = value;
		}

		public override int cv()
		{
			// The cast needs V.d() to hold a SpringForce, as does the setter cw. Otherwise
			// InvalidCastException is thrown.
			return ((YNo.SpringForce)(object)V.d()).Exponent;
		}

		public override void cw(int value)
		{
			((YNo.SpringForce)(object)V.d()).Exponent = value;
		}

		internal sealed partial class qVx
		{
			/// <summary>
			/// Null until GroupInitializer builds it. It is reset to null at the start of every
			/// initialization and again by GroupDisposer.
			/// </summary>
			internal Kx Grouping;

			/// <summary>
			/// The three stage objects are built once in the constructor, and each keeps a back
			/// reference to this instance.
			/// </summary>
			internal Yts updater;

			internal Yts initializer;

			internal YtM groupForce;

			public qVx()
			{
				this.updater = new YNo.qVx.GroupRadiusUpdater(this);
				this.initializer = new YNo.qVx.GroupInitializer(this);
				this.groupForce = new YNo.qVx.GroupChildrenForce(this);
			}

			public Yts UpdateStage
			{
				get
				{
					return this.updater;
				}
			}

			public Yts InitStage
			{
				get
				{
					return this.initializer;
				}
			}

			public YtM GroupForce
			{
				get
				{
					return this.groupForce;
				}
			}

			public Yts DisposeStage
			{
				get
				{
					// A new disposer is created on every read, but each one points at this same
					// owner.
					return new YNo.qVx.GroupDisposer(this);
				}
			}

			private sealed class GroupDisposer:Yts
			{
				public GroupDisposer(YNo.qVx owner)
				{
					this.owner = owner;
				}
				public void OP(YtR context, YtP data)
				{
					// Grouping is nulled after Ca(), so running the disposer a second time does
					// nothing.
					if (owner.Grouping != null)
					{
						owner.Grouping.Ca();
						owner.Grouping = null;
					}
				}
				private readonly YNo.qVx owner;
			}

			internal sealed class GroupChildrenForce:YtM
			{
				/// <summary>
				/// Pulls a node toward each child listed for it by grouping.Ca(groupNode). Only
				/// nodes for which grouping.CT returns true are affected, and nothing happens while
				/// Grouping is null.
				/// </summary>
				public YtC kk(Ytw node, YtR context, YtV force)
				{
					Kx grouping = this.owner.Grouping;
					tK groupNode = node.h8();
					if (grouping != null)
					{
						if (grouping.CT(groupNode))
						{
							YtC position = node.h0();
							YEa data = context.d();
							double radius = node.ia();
							for (Ys cell = grouping.Ca(groupNode).v; cell != null; cell = cell.M())
							{
								tK child = (tK)cell.Y;
								Ytw childInfo = data.dO(child);
								YtC childPosition = childInfo.h0();
								double dx = childPosition.ex() - position.ex();
								double dy = childPosition.ez() - position.ez();
								double dz = childPosition.e1() - position.e1();
								// A child whose computed distance is below 0.001 is skipped, so
								// coincident positions add nothing.
								double distance = Vf.g(dx * dx + dy * dy + dz * dz, 907, 1021);
								if (distance < 0.001)
								{
									continue;
								}
								int exponent = 1;
								// A zero node radius is replaced by 0.001 to avoid dividing by
								// zero.
								if (radius == 0d)
								{
									radius = 0.001;
								}
								double factor;
								switch (exponent)
								{
									case 1:
										// Only this branch runs, giving a pull of offset divided
										// by radius. For radius 50 and a child 100 units away
										// along x, the call adds 2 to x.
										factor = 1d / radius;
										break;
									case 2:
										factor = distance / (radius * radius);
										break;
									default:
										factor = YEx.s(distance / radius, exponent) / distance;
										break;
								}
								force.ky(dx * factor, dy * factor, dz * factor);
							}
						}
					}
					return force;
				}

				internal GroupChildrenForce(YNo.qVx owner)
				{
					this.owner = owner;
				}
				private readonly YNo.qVx owner;
			}

			internal sealed class GroupRadiusUpdater:Yts
			{
				/// <summary>
				/// Recomputes the radius of each entry in F from the spread of its children's
				/// current positions.
				/// </summary>
				public void OP(YtR context, YtP data)
				{
					Kx grouping = this.owner.Grouping;
					if (grouping != null)
					{
						for (Ys cell = ((YR)this.owner.F).t; cell != null; cell = cell.W())
						{
							tK groupNode = (tK)cell.Y;
							// Entries without children and entries whose info reports hx() are
							// left unchanged.
							if (!grouping.CT(groupNode) || data.dO(groupNode).hx())
							{
								continue;
							}
							tt children = grouping.Ca(groupNode);
							double minX = double.MaxValue;
							double minY = double.MaxValue;
							double minZ = double.MaxValue;
							double maxX = double.MinValue;
							double maxY = double.MinValue;
							double maxZ = double.MinValue;
							for (Ys childCell = children.v; childCell != null; childCell = childCell.M())
							{
								tK child = (tK)childCell.Y;
								Ytw childInfo = data.dO(child);
								double x = childInfo.h1();
								double y = childInfo.h2();
								double z = childInfo.h3();
								double radius = childInfo.ia();
								// Each child widens the box by its own radius on every side. sq.d
								// folds in the low edges and Vf.d the high edges.
								minX = sq.d(minX, x - radius, 212, 157);
								maxX = Vf.d(maxX, x + radius, 161, 215);
								minY = sq.d(minY, y - radius, 13, 68);
								maxY = Vf.d(maxY, y + radius, 28, 106);
								minZ = sq.d(minZ, z - radius, 331, 258);
								maxZ = Vf.d(maxZ, z + radius, 773, 883);
							}
							YtP.qfR groupInfo = data.dQ(groupNode);
							// The extent starts from half the x span and is then combined with the
							// y and z half spans and with 50 through Vf.d.
							double extent = (maxX - minX) / 2d;
							extent = Vf.d(extent, (maxY - minY) / 2d, 983, 929);
							extent = Vf.d(extent, (maxZ - minZ) / 2d, 973, 955);
							extent = Vf.d(50d, extent, 977, 935);
							// The new radius is 0.4 of the old one plus 0.6 of the extent, so it
							// moves 60% of the way each pass. Old 100 with extent 200 gives 40 +
							// 120 = 160.
							groupInfo.a(groupInfo.ia() * 0.4 + extent * 0.6);
						}
					}
				}

				internal GroupRadiusUpdater(YNo.qVx owner)
				{
					this.owner = owner;
				}
				private readonly YNo.qVx owner;
			}

			internal sealed class GroupInitializer:Yts
			{
				public void OP(YtR context, YtP data)
				{
					// Both fields are cleared first. If Kx.CR rejects the graph, they stay null
					// and the updater and GroupChildrenForce become no-ops.
					this.owner.Grouping = null;
					this.owner.F = null;

					tx graph = data.@do();
					if (!Kx.CR(graph))
					{
						return;
					}

					Kx grouping = new Kx(graph);
					this.owner.Grouping = grouping;

					for (tE nodes = graph.xh(); nodes.I; nodes.X())
					{
						tK node = nodes.J;
						YtP.qfR info = data.dQ(node);
						if (grouping.CT(node))
						{
							// Nodes for which CT holds are flagged through info.a(true).
							info.a(true);
						}
						// A node whose grouping.z value is not grouping.C is linked to that node's
						// info. This is the chain that hy() later walks.
						if (grouping.z(node) != grouping.C)
						{
							info.a(data.dO(grouping.z(node)));
						}
					}

					this.owner.F = grouping.CC(grouping.C);
					// spacing is the mean of context.i() and context.b(). For example, 20 and 40
					// give 30.
					double spacing = context.i() * 0.5 + context.b() * 0.5;
					for (Ys cell = ((YR)this.owner.F).t; cell != null; cell = cell.W())
					{
						tK groupNode = (tK)cell.Y;
						if (!grouping.CT(groupNode) || data.dO(groupNode).hx())
						{
							continue;
						}
						double area = 0d;
						tt children = grouping.Ca(groupNode);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (Ys childCell = children.v; childCell != null; childCell = childCell.M())
						{
							tK child = (tK)childCell.Y;
							Ytw childInfo = data.dO(child);
							double radius = childInfo.ia();
							// Each child adds 3·r² to the area. Radii 10 and 20 give 300 + 1200 =
							// 1500.
							area += radius * radius * 3d;
							double x = childInfo.h1();
							double y = childInfo.h2();
							double z = childInfo.h3();
							minX = sq.d(minX, x - radius, 987, 914);
							maxX = Vf.d(maxX, x + radius, 231, 145);
							minY = sq.d(minY, y - radius, 937, 992);
							maxY = Vf.d(maxY, y + radius, 461, 443);
							minZ = sq.d(minZ, z - radius, 65, 8);
							maxZ = Vf.d(maxZ, z + radius, 437, 451);
						}
						// The divisor is children.y + 1, so it is never zero. With children.y = 2,
						// 1500 becomes 500.
						double average = area / (children.y + 1);
						average = Vf.g(average, 468, 418) + spacing * 0.9;
						average *= average;
						double groupRadius = Vf.g(average * children.y, 848, 806) * 0.5 + spacing;
						YtP.qfR groupInfo = data.dQ(groupNode);
						// The value passed to c is scaled by 0.9, while the bounding extent below
						// is stored through a. That stored value is what the updater later reads
						// back through ia() and blends.
						groupInfo.c(groupRadius * 0.9);
						double extent = (maxX - minX) / 2d;
						extent = Vf.d(extent, (maxY - minY) / 2d, 527, 633);
						extent = Vf.d(extent, (maxZ - minZ) / 2d, 621, 539);
						extent = Vf.d(50d, extent, 914, 996);
						groupInfo.a(extent);
					}
				}

				internal GroupInitializer(YNo.qVx owner)
				{
					this.owner = owner;
				}
				private readonly YNo.qVx owner;
			}
		}

		internal sealed class AnchorForce:YtM
		{
			public YtC kk(Ytw node, YtR context, YtV force)
			{
				// Acts only when the node has an hy() anchor that does not report hx(). The force
				// pulls toward that anchor.
				Ytw anchor = node.hy();
				if (anchor != null && !anchor.hx())
				{
					YtC position = node.h0();
					YtC anchorPosition = anchor.h0();
					double dx = anchorPosition.ex() - position.ex();
					double dy = anchorPosition.ez() - position.ez();
					double dz = anchorPosition.e1() - position.e1();
					double distance = Vf.g(dx * dx + dy * dy + dz * dz, 815, 857);
					// Inside half of anchor.ib() the force returns unchanged. With ib 100 and
					// distance 80, excess is 80 − 50 = 30.
					double excess = distance - anchor.ib() * 0.5;
					if (excess < 0.001)
					{
						return force;
					}
					double halfSize = anchor.ib() * 0.5;
					int exponent = 1;
					if (halfSize == 0d)
					{
						halfSize = 0.001;
					}
					double factor;
					switch (exponent)
					{
						case 1:
							// Only this branch runs. Continuing the example, the factor is 30 /
							// (50·80) = 0.0075, so dx 80 yields 0.6.
							factor = excess / (halfSize * distance);
							break;
						case 2:
							factor = excess * excess / (halfSize * halfSize * distance);
							break;
						default:
							factor = YEx.s(excess / halfSize, exponent) / distance;
							break;
					}
					if (anchor.ia() > anchor.ib())
					{
						// When ia() exceeds ib(), the pull is scaled by a factor derived through
						// Vf.g from their ratio.
						factor *= Vf.g(anchor.ia() / anchor.ib(), 1000, 926);
					}
					// This force is applied through kX, not the ky used by the other forces.
					force.kX(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}

		internal sealed class RepulsionForce:YtM
		{
			public int Exponent
			{
				get
				{
					return this.exponent;
				}
				set
				{
					this.exponent = value;
				}
			}

			/// <summary>
			/// Pushes the node away from every other graph node. Each call scans all nodes, so a
			/// full pass costs quadratic time.
			/// </summary>
			public YtC kk(Ytw node, YtR context, YtV force)
			{
				tK self = node.h8();
				YtC position = node.h0();
				YEa data = context.d();
				double radius = node.ia();
				for (tE nodes = data.@do().xh(); nodes.I; nodes.X())
				{
					tK other = nodes.J;
					if (other == self)
					{
						continue;
					}
					Ytw otherInfo = data.dO(other);
					if (otherInfo.hx())
					{
						continue;
					}
					bool linked = false;
					// Nodes joined through an hy() chain in either direction do not repel each
					// other. Each direction is checked only when that side's hz() is true.
					if (node.hz())
					{
						for (Ytw chained = otherInfo.hy(); chained != null; chained = chained.hy())
						{
							if (chained == node)
							{
								linked = true;
								break;
							}
						}
					}
					if (!linked && otherInfo.hz())
					{
						for (Ytw chained = node.hy(); chained != null; chained = chained.hy())
						{
							if (chained == otherInfo)
							{
								linked = true;
								break;
							}
						}
					}
					if (linked)
					{
						continue;
					}
					YtC otherPosition = otherInfo.h0();
					// The offset runs from the other node to this one, so a positive factor pushes
					// the nodes apart.
					double dx = position.ex() - otherPosition.ex();
					double dy = position.ez() - otherPosition.ez();
					double dz = position.e1() - otherPosition.e1();
					double distance = Vf.g(dx * dx + dy * dy + dz * dz, 826, 844);
					// Exactly coincident nodes are skipped, which avoids dividing by a zero
					// distance.
					if (distance == 0d)
					{
						continue;
					}
					double otherRadius = otherInfo.ia();
					// The gap subtracts both radii, so the push grows as the surfaces approach.
					// The result is combined with 0.001 through Vf.d.
					double gap = Vf.d(distance - (radius + otherRadius), 0.001, 930, 980);
					double strength = context.b();
					double factor;
					switch (this.exponent)
					{
						case 1:
							factor = strength / (gap * distance);
							break;
						case 2:
							// This is the default branch. Strength 10, gap 5 and distance 20 give
							// 100 / (25·20) = 0.2, so dx 20 adds 4.
							factor = strength * strength / (gap * gap * distance);
							break;
						default:
							factor = YEx.s(strength / gap, this.exponent) / distance;
							break;
					}
					force.ky(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}

			private int exponent = 2;
		}

		internal sealed class SpringForce:YtM
		{
			public int Exponent
			{
				get
				{
					return this.exponent;
				}
				set
				{
					this.exponent = value;
				}
			}

			public YtC kk(Ytw node, YtR context, YtV force)
			{
				// Pulls the node along each incident edge toward the edge's other end, aiming for
				// the length read from data.dL(edge).
				tK self = node.h8();
				YtC position = node.h0();
				Ytw next = node.hy();
				force.hJ();
				for (tY edges = self.SB(); edges.I; edges.X())
				{
					Yz edge = edges.C;
					tK other = edge.t(self);
					// Self-loops are skipped.
					if (other == self)
					{
						continue;
					}
					YEa data = context.d();
					Ytw otherInfo = data.dO(other);
					double length = data.dL(edge).am();
					int power = this.exponent;
					// When the two endpoints have different hy() anchors, the length is scaled by
					// linkedScale and linkedExponent is used. If either side reports hz(), edges
					// between nodes on each other's anchor chain are then ignored.
					if (next != otherInfo.hy())
					{
						length *= this.linkedScale;
						power = this.linkedExponent;
						if (node.hz() || otherInfo.hz())
						{
							bool linked = false;
							for (Ytw chained = otherInfo.hy(); chained != null; chained = chained.hy())
							{
								if (chained == node)
								{
									linked = true;
									break;
								}
							}
							if (!linked)
							{
								for (Ytw chained = next; chained != null; chained = chained.hy())
								{
									if (chained == otherInfo)
									{
										linked = true;
										break;
									}
								}
							}
							if (linked)
							{
								continue;
							}
						}
					}
					YtC otherPosition = otherInfo.h0();
					double dx = otherPosition.ex() - position.ex();
					double dy = otherPosition.ez() - position.ez();
					double dz = otherPosition.e1() - position.e1();
					double distance = Vf.g(dx * dx + dy * dy + dz * dz, 505, 399);
					// Endpoints closer than 0.001 add nothing, and a zero target length is
					// replaced by 0.001.
					if (distance < 0.001)
					{
						continue;
					}
					if (length == 0d)
					{
						length = 0.001;
					}
					double factor;
					switch (power)
					{
						case 1:
							// This is the default branch. For length 10 and dx 30, the call adds
							// 3.
							factor = 1d / length;
							break;
						case 2:
							// With power 2, length 10, distance 20 and dx 20, the factor is 20/100
							// = 0.2, so the call adds 4.
							factor = distance / (length * length);
							break;
						default:
							factor = YEx.s(distance / length, power) / distance;
							break;
					}
					force.ky(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}

			private int exponent = 1;

			private int linkedExponent = 1;

			private double linkedScale = 1d;
		}
	}
}
