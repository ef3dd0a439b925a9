/*
 * Sets up a layout for graphs with nested groups, adding a prepare stage, a resize stage, a
 * cleanup stage and two extra force terms to the base FFa setup. One dwM instance holds the shared
 * hierarchy and group order. PrepareStage builds them and gives each group initial sizes,
 * ResizeStage blends each group's size toward its children's extent, dwO yields vectors from a
 * group toward its children, and CleanupStage releases the hierarchy. ParentAttraction yields a
 * vector toward a parent once a node is farther away than half of parent.ib(). RepulsionForce
 * yields vectors away from non-nested nodes, and EdgeForce yields vectors toward edge neighbours,
 * with separate settings for edges that cross groups.
 */
using System;

namespace n
{
	internal sealed class FWY : FFa
	{
		public override void xy(FFB g)
		{
			base.xy(g);
			g.l = false;
			// One dwM is shared by every stage and force below, so the hierarchy that the prepare
			// stage builds is what the resize stage, group force and cleanup stage later see.
			FWY.dwM i = new FWY.dwM();
			g.b(i.GetPrepareStage());
			g.c(i.GetResizeStage());
			g.UJ(i.CreateCleanupStage());
			g.a(new FFo(new FWY.ParentAttraction(), FFo.bxq, 0.0, 200.0));
			g.a(new FFo(i.GetGroupForce(), FFo.bxq, 0.0, 200.0));
		}

		internal override FFh Qk()
		{
			return new FWY.EdgeForce();
		}

		internal override FFh QR()
		{
			return new FWY.RepulsionForce();
		}

		public override int ct()
		{
			// The cast throws InvalidCastException unless this.u.d() holds a RepulsionForce. cv
			// and cw depend in the same way on this.s.d() holding an EdgeForce.
			return ((FWY.RepulsionForce) this.u.d()).GetExponent();
		}

		public override void cu(int g)
		{
			((FWY.RepulsionForce) this.u.d()).SetExponent(g);
		}

		public override int cv()
		{
			return ((FWY.EdgeForce) this.s.d()).GetExponent();
		}

		public override void cw(int g)
		{
			((FWY.EdgeForce) this.s.d()).SetExponent(g);
		}

		/// <summary>
		/// Walks up the hy() chain starting at node's parent, comparing references, so a node is
		/// never its own ancestor. Reaching a null parent returns false.
		/// </summary>
		private static bool IsAncestor(FFG ancestor, FFG node)
		{
			for (FFG current = node.hy(); current != null; current = current.hy())
			{
				if ((object) current == (object) ancestor)
				{
					return true;
				}
			}
			return false;
		}

		internal sealed class dwM
		{
			/// <summary>
			/// This stays null unless IL.ys accepted the graph in the prepare stage, and
			/// CleanupStage sets it back to null. While it is null, the resize stage and group
			/// force do nothing.
			/// </summary>
			internal IL hierarchy;

			internal BW groupOrder;

			internal FGP resizeStage;

			internal FGP prepareStage;

			internal FFh groupForce;

			public dwM()
			{
				this.resizeStage = new FWY.dwM.ResizeStage(this);
				this.prepareStage = new FWY.dwM.PrepareStage(this);
				this.groupForce = new FWY.dwM.dwO(this);
			}

			public FGP GetResizeStage()
			{
				return this.resizeStage;
			}

			public FGP GetPrepareStage()
			{
				return this.prepareStage;
			}

			public FFh GetGroupForce()
			{
				return this.groupForce;
			}

			/// <summary>
			/// Unlike the other stages, this one is created anew on each call, but every instance
			/// still works on the same shared dwM.
			/// </summary>
			public FGP CreateCleanupStage()
			{
				return new FWY.dwM.CleanupStage(this);
			}

			internal static System.Type i<T>(T g, System.Type[] l, short o, int p) where T : System.Type
			{
				System.Reflection.IReflect t = null;
				int q = 0;
				int state = su.bbv[73] - 48;
				while (true)
				{
					switch (state)
					{
					case 0:
						state = Fth.Kw[445] - 16700;
						break;
					case 1:
						t = typeof(Dq);
						state = nW.P[12] - 49005;
						break;
					case 2:
					case 3:
					case 4:
						t = g.MakeGenericType(l);
						state = 6;
						break;
					case 6:
					case 7:
						q++;
						state = 8;
						break;
					case 8:
						In.eN.EE[138] = (char) Rs.dOw.KK[56];
						return t as System.Type;
					case 9:
						state = ((o ^ p) - 48 ^ q) == 0 ? 4 : zo.Eh[208] - zo.Eh[120];
						break;
					default:
						q = 0;
						state = su.bbv[73] - 48;
						break;
					}
				}
			}

			private sealed class CleanupStage : FGP
			{
				private readonly FWY.dwM owner;

				public CleanupStage(FWY.dwM g)
				{
					this.owner = g;
				}

				public void tB(FGD g, FGx l)
				{
					if (this.owner.hierarchy != null)
					{
						// f() is called before the field is cleared, and a second cleanup sees
						// null and skips it.
						this.owner.hierarchy.f();
						this.owner.hierarchy = null;
					}
				}
			}

			internal sealed class dwO : FFh
			{
				private readonly FWY.dwM owner;

				public FGz BB(FFG g, FGD l, FFF o)
				{
					IL hierarchy = this.owner.hierarchy;
					BI node = g.h8();
					// Only nodes the hierarchy marks with yg get a pull. Others return o
					// unchanged.
					if (hierarchy != null && hierarchy.yg(node))
					{
						FGz center = g.h0();
						FBo layout = l.d();
						double radius = g.ia();
						for (Fv cell = hierarchy.i(node).K; cell != null; cell = cell.d())
						{
							BI child = (BI) cell.n;
							FFG childInfo = layout.xs(child);
							FGz childCenter = childInfo.h0();
							double dx = childCenter.ex() - center.ex();
							double dy = childCenter.ez() - center.ez();
							double dz = childCenter.e1() - center.e1();
							double distance = FGW.dVw.J(dx * dx + dy * dy + dz * dz, 166, 'Ë');
							if (!(distance < 0.001))
							{
								int exponent = 1;
								// A zero radius is replaced by 0.001, and the replacement stays
								// for the remaining children of this group.
								if (radius == 0.0)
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
									// With the local exponent at 1, factor is 1/radius. For
									// example, radius 50 and a child offset of (10, 0, 0) give
									// (0.2, 0, 0) to o.Ba.
									factor = 1.0 / radius;
									break;
								default:
									factor = FBK.E(distance / radius, exponent) / distance;
									break;
								}
								o.Ba(dx * factor, dy * factor, dz * factor);
							}
						}
					}
					return o;
				}

				internal dwO(FWY.dwM g)
				{
					this.owner = g;
				}

				internal static int H<T0, T1>(T0 g, T1 l, int o, short p, char q) where T0 : class where T1 : class
				{
					int result = 0;
					int t = 0;
					int state = Fth.Kw[354] - 50576;
					while (true)
					{
						switch (state)
						{
						case 0:
							return result;
						case 1:
						case 2:
							t++;
							state = 0;
							break;
						case 3:
							result = ((string) (object) g).IndexOf((string) (object) l, o);
							state = nL.Kx[450] - 30439;
							break;
						case 4:
						case 5:
							result = o;
							state = 1;
							break;
						case 6:
						case 9:
							state = ((p ^ q) - 36 ^ t) == 0 ? nn.BM.KJ[122] - 30749 : 5;
							break;
						case 7:
							state = 6;
							break;
						default:
							t = 0;
							state = Fth.Kw[354] - 50576;
							break;
						}
					}
				}
			}

			internal sealed class ResizeStage : FGP
			{
				private readonly FWY.dwM owner;

				public void tB(FGD g, FGx l)
				{
					IL hierarchy = this.owner.hierarchy;
					if (hierarchy != null)
					{
						// Groups are visited in groupOrder, the list the prepare stage took from
						// hierarchy.f(hierarchy.O), and groups whose info reports hx() are
						// skipped.
						for (Fv cell = this.owner.groupOrder.w; cell != null; cell = cell.O())
						{
							BI group = (BI) cell.n;
							if (hierarchy.yg(group) && !l.xs(group).hx())
							{
								BW children = hierarchy.i(group);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								for (Fv childCell = children.K; childCell != null; childCell = childCell.d())
								{
									BI child = (BI) childCell.n;
									FFG childInfo = l.xs(child);
									double x = childInfo.h1();
									double y = childInfo.h2();
									double z = childInfo.h3();
									double r = childInfo.ia();
									minX = RD.N(minX, x - r, '\u0351', 868);
									maxX = FGa.dVq.X(maxX, x + r, 'Ľ', 'ŀ');
									minY = RD.N(minY, y - r, 'Ƭ', 409);
									maxY = FGa.dVq.X(maxY, y + r, 'Ϡ', 'Ν');
									minZ = RD.N(minZ, z - r, '\u0342', 887);
									maxZ = FGa.dVq.X(maxZ, z + r, 'Ɍ', 'ȱ');
								}
								FGx.dgJ groupInfo = l.xQ(group);
								// The half-extents on the three axes and 50.0 are combined through
								// FGa.dVq.X, and the result is the candidate radius.
								double radius = (maxX - minX) / 2.0;
								radius = FGa.dVq.X(radius, (maxY - minY) / 2.0, 'L', '1');
								radius = FGa.dVq.X(radius, (maxZ - minZ) / 2.0, 'ʻ', 'ˆ');
								radius = FGa.dVq.X(50.0, radius, 'r', '\u000F');
								// Blends 40% of the current ia() with 60% of the new radius. For
								// example, ia 100 and radius 60 give 40 + 36 = 76.
								groupInfo.a(groupInfo.ia() * 0.4 + radius * 0.6);
							}
						}
					}
				}

				internal ResizeStage(FWY.dwM g)
				{
					this.owner = g;
				}
			}

			internal sealed class PrepareStage : FGP
			{
				private readonly FWY.dwM owner;

				public void tB(FGD g, FGx l)
				{
					// Both fields are cleared first, so when IL.ys rejects the graph, no hierarchy
					// from an earlier run is left for the other stages.
					this.owner.hierarchy = null;
					this.owner.groupOrder = null;
					WW graph = l.@do();
					if (IL.ys(graph))
					{
						IL hierarchy = new IL(graph);
						this.owner.hierarchy = hierarchy;
						for (Bt nodes = graph.Ya(); nodes.g; nodes.x())
						{
							BI node = nodes.X;
							FGx.dgJ nodeInfo = l.xQ(node);
							if (hierarchy.yg(node))
							{
								nodeInfo.a(true);
							}
							// Nodes directly under the root O get no parent info, so their hy()
							// link is not set here, and ParentAttraction leaves them out.
							if ((object) hierarchy.L(node) != (object) hierarchy.O)
							{
								nodeInfo.a(l.xs(hierarchy.L(node)));
							}
						}
						this.owner.groupOrder = hierarchy.f(hierarchy.O);
						// baseRadius is the mean of g.i() and g.b(). For example, 20 and 40 give
						// 30.
						double baseRadius = g.i() * 0.5 + g.b() * 0.5;
						for (Fv cell = this.owner.groupOrder.w; cell != null; cell = cell.O())
						{
							BI group = (BI) cell.n;
							if (hierarchy.yg(group) && !l.xs(group).hx())
							{
								double sizeSum = 0.0;
								BW children = hierarchy.i(group);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								for (Fv childCell = children.K; childCell != null; childCell = childCell.d())
								{
									BI child = (BI) childCell.n;
									FFG childInfo = l.xs(child);
									double childRadius = childInfo.ia();
									// Each child adds 3·r². For example, three children of radius
									// 10 give sizeSum 900.
									sizeSum += childRadius * childRadius * 3.0;
									double x = childInfo.h1();
									double y = childInfo.h2();
									double z = childInfo.h3();
									double r = childInfo.ia();
									minX = RD.N(minX, x - r, 'č', 312);
									maxX = FGa.dVq.X(maxX, x + r, 'o', '\u0012');
									minY = RD.N(minY, y - r, '˅', 752);
									maxY = FGa.dVq.X(maxY, y + r, '\u0355', '\u0328');
									minZ = RD.N(minZ, z - r, 'Y', 108);
									maxZ = FGa.dVq.X(maxZ, z + r, '˕', 'ʨ');
								}
								// Dividing by D + 1 keeps an empty group from dividing by zero.
								// The example above gives 900 / 4 = 225 before FGW.dVw.J.
								double size = sizeSum / (children.D + 1);
								size = FGW.dVw.J(size, 64, '-') + baseRadius * 0.9;
								size *= size;
								// outerRadius grows with the child count through size * D, and
								// baseRadius is added on top. The group's c value is set to 90% of
								// it.
								double outerRadius = FGW.dVw.J(size * children.D, 926, 'ϳ') * 0.5 + baseRadius;
								FGx.dgJ groupInfo = l.xQ(group);
								groupInfo.c(outerRadius * 0.9);
								double radius = (maxX - minX) / 2.0;
								radius = FGa.dVq.X(radius, (maxY - minY) / 2.0, 'ɦ', 'ț');
								radius = FGa.dVq.X(radius, (maxZ - minZ) / 2.0, 'Ϲ', '΄');
								radius = FGa.dVq.X(50.0, radius, '\u035B', '\u0326');
								groupInfo.a(radius);
							}
						}
					}
				}

				internal PrepareStage(FWY.dwM g)
				{
					this.owner = g;
				}
			}
		}

		internal sealed class ParentAttraction : FFh
		{
			public FGz BB(FFG g, FGD i, FFF l)
			{
				FFG parent = g.hy();
				// Nodes without a parent, or whose parent reports hx(), get no vector.
				if (parent != null && !parent.hx())
				{
					FGz center = g.h0();
					FGz parentCenter = parent.h0();
					double dx = parentCenter.ex() - center.ex();
					double dy = parentCenter.ez() - center.ez();
					double dz = parentCenter.e1() - center.e1();
					double distance = FGW.dVw.J(dx * dx + dy * dy + dz * dz, 453, 'ƨ');
					// overlap is how far the node is beyond half of parent.ib(). Anything under
					// 0.001 is left alone.
					double overlap = distance - parent.ib() * 0.5;
					if (!(overlap < 0.001))
					{
						double halfSize = parent.ib() * 0.5;
						int exponent = 1;
						if (halfSize == 0.0)
						{
							halfSize = 0.001;
						}
						double factor;
						switch (exponent)
						{
						case 2:
							factor = overlap * overlap / (halfSize * halfSize * distance);
							break;
						case 1:
							// With the local exponent at 1, distance 30 and ib 40 give halfSize
							// 20, overlap 10 and factor 10 / (20·30) = 1/60.
							factor = overlap / (halfSize * distance);
							break;
						default:
							factor = FBK.E(overlap / halfSize, exponent) / distance;
							break;
						}
						// When the parent's ia() exceeds its ib(), the factor is scaled by
						// FGW.dVw.J of their ratio.
						if (parent.ia() > parent.ib())
						{
							factor *= FGW.dVw.J(parent.ia() / parent.ib(), 514, 'ɯ');
						}
						l.Bk(dx * factor, dy * factor, dz * factor);
					}
				}
				return l;
			}
		}

		internal sealed class RepulsionForce : FFh
		{
			/// <summary>
			/// Default 2, changed through FWY.cu.
			/// </summary>
			private int exponent = 2;

			public int GetExponent()
			{
				return this.exponent;
			}

			public void SetExponent(int g)
			{
				this.exponent = g;
			}

			public FGz BB(FFG g, FGD i, FFF l)
			{
				BI node = g.h8();
				FGz center = g.h0();
				FBo layout = i.d();
				double radius = g.ia();
				for (Bt nodes = layout.@do().Ya(); nodes.g; nodes.x())
				{
					BI other = nodes.X;
					// Skips the node itself, hx() nodes and any ancestor–descendant pair where the
					// ancestor side reports hz(), so groups do not push their own members.
					if ((object) other == (object) node)
					{
						continue;
					}
					FFG otherInfo = layout.xs(other);
					if (otherInfo.hx())
					{
						continue;
					}
					if (g.hz() && FWY.IsAncestor(g, otherInfo))
					{
						continue;
					}
					if (otherInfo.hz() && FWY.IsAncestor(otherInfo, g))
					{
						continue;
					}
					FGz otherCenter = otherInfo.h0();
					double dx = center.ex() - otherCenter.ex();
					double dy = center.ez() - otherCenter.ez();
					double dz = center.e1() - otherCenter.e1();
					double distance = FGW.dVw.J(dx * dx + dy * dy + dz * dz, 10, 'g');
					// Coincident nodes are skipped, so the later division by distance never meets
					// zero.
					if (distance == 0.0)
					{
						continue;
					}
					double otherRadius = otherInfo.ia();
					double gap = FGa.dVq.X(distance - (radius + otherRadius), 0.001, 'ˢ', 'ʟ');
					double strength = i.b();
					double factor;
					switch (this.exponent)
					{
					case 2:
						// For example, strength 10, gap 5 and distance 20 give 100 / (25·20) = 0.2
						// per unit of offset. The offset runs from the other node to this one.
						factor = strength * strength / (gap * gap * distance);
						break;
					case 1:
						factor = strength / (gap * distance);
						break;
					default:
						factor = FBK.E(strength / gap, this.exponent) / distance;
						break;
					}
					l.Ba(dx * factor, dy * factor, dz * factor);
				}
				return l;
			}
		}

		internal sealed class EdgeForce : FFh
		{
			private int exponent = 1;

			/// <summary>
			/// crossExponent and crossFactor apply only to edges whose end nodes have different
			/// hy() parents.
			/// </summary>
			private int crossExponent = 1;

			private double crossFactor = 1.0;

			public int GetExponent()
			{
				return this.exponent;
			}

			public void SetExponent(int g)
			{
				this.exponent = g;
			}

			public FGz BB(FFG g, FGD i, FFF l)
			{
				BI node = g.h8();
				FGz center = g.h0();
				FFG parent = g.hy();
				l.Qg();
				for (BF edges = node.QM(); edges.g; edges.x())
				{
					Fz edge = edges.J;
					BI other = edge.O(node);
					if ((object) other == (object) node)
					{
						continue;
					}
					FBo layout = i.d();
					FFG otherInfo = layout.xs(other);
					double length = layout.xW(edge).am();
					int power = this.exponent;
					// When the parents differ, length is scaled by crossFactor and power becomes
					// crossExponent whatever exponent is set. Such an edge is dropped when it
					// links an hz() node to one nested in it.
					if ((object) parent != (object) otherInfo.hy())
					{
						length *= this.crossFactor;
						power = this.crossExponent;
						if ((g.hz() || otherInfo.hz()) && (FWY.IsAncestor(g, otherInfo) || FWY.IsAncestor(otherInfo, g)))
						{
							continue;
						}
					}
					FGz otherCenter = otherInfo.h0();
					double dx = otherCenter.ex() - center.ex();
					double dy = otherCenter.ez() - center.ez();
					double dz = otherCenter.e1() - center.e1();
					double distance = FGW.dVw.J(dx * dx + dy * dy + dz * dz, 532, 'ɹ');
					if (distance < 0.001)
					{
						continue;
					}
					// A zero length becomes 0.001, so the factors below never divide by zero.
					if (length == 0.0)
					{
						length = 0.001;
					}
					double factor;
					switch (power)
					{
					case 2:
						factor = distance / (length * length);
						break;
					case 1:
						// For example, exponent 2 on a same-parent edge with distance 40 and
						// length 20 gives 40 / 400 = 0.1. A cross-group edge on power 1 gives 1/20
						// instead.
						factor = 1.0 / length;
						break;
					default:
						factor = FBK.E(distance / length, this.exponent) / distance;
						break;
					}
					l.Ba(dx * factor, dy * factor, dz * factor);
				}
				return l;
			}
		}
	}
}
