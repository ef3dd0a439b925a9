/*
 * Configures the engine for graphs with nested groups. VV installs three hooks from one shared jWf
 * and two force terms wrapped in GQe: jWi pulls a node back toward its parent group and jWm pulls
 * a group toward its children. qY and qN supply the edge spring jWT and the pairwise repulsion
 * jWC. jWa builds the fZ hierarchy and sets each group's layout values, jWW updates them from the
 * children's extents, and jWv drops the hierarchy.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal sealed partial class Gfi : GQf
	{
		internal sealed partial class jWf
		{
			/// <summary>
			/// M is the hierarchy built by jWa and read by jWW, jWm and jWv; x, r and n are created
			/// once in the constructor, so repeated calls to d, a and c return those same
			/// instances.
			/// </summary>
			internal fZ M;

			internal Guy x;

			internal Guy r;

			internal GQl n;

			public jWf()
			{
				x = new p.Gfi.jWf.jWW(this);
				r = new p.Gfi.jWf.jWa(this);
				n = new p.Gfi.jWf.jWm(this);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Guy d()
			{
				return (Guy)this.x;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Guy a()
			{
				return (Guy)this.r;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public GQl c()
			{
				return (GQl)this.n;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Guy b()
			{
				return (Guy)new jWv(this);
			}

			private sealed class jWv : Guy
			{
				private readonly Gfi.jWf owner;

				public jWv(Gfi.jWf g)
				{
					this.owner = g;
				}

				/// <summary>
				/// Calls P on the hierarchy and clears M, so jWm and jWW do nothing until jWa
				/// builds a new one; a second call finds M null and does nothing.
				/// </summary>
				public void ia(GuO g, Gut i)
				{
					if (owner.M != null)
					{
						owner.M.P();
						owner.M = null;
					}
				}
			}

			internal sealed class jWm : GQl
			{
				private readonly Gfi.jWf owner;

				/// <summary>
				/// Adds, through l.Xe, (child − node) scaled by factor for every child of a group
				/// node that is no closer than 0.001. Non-group nodes and a missing hierarchy leave
				/// l unchanged.
				/// </summary>
				public GQV XX(GQG g, GuO i, GQW l)
				{
					fZ hierarchy = owner.M;
					Wc node = g.h8();
					if (hierarchy != null && hierarchy.I(node))
					{
						GQV position = g.h0();
						Gce nodeInfos = i.d();
						double radius = g.ia();
						Gk cell = hierarchy.A(node).B;
						while (cell != null)
						{
							Wc child = (Wc)cell.t;
							GQG childInfo = nodeInfos.Wp(child);
							GQV childPosition = childInfo.h0();
							double dx = childPosition.ex() - position.ex();
							double dy = childPosition.ez() - position.ez();
							double dz = childPosition.e1() - position.e1();
							double distance = bQ.v(dx * dx + dy * dy + dz * dz, 436, 507);
							if (!(distance < 0.001))
							{
								// With exponent fixed at 1 the factor is 1/radius, so a child
								// offset of (30, 40, 0) with radius 10 adds (3, 4, 0); a zero
								// radius becomes 0.001 to keep the division finite.
								int exponent = 1;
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
									factor = 1.0 / radius;
									break;
								default:
									factor = Gcs.u(distance / radius, exponent) / distance;
									break;
								}
								l.Xe(dx * factor, dy * factor, dz * factor);
							}
							cell = cell.N();
						}
					}
					return l;
				}

				internal jWm(Gfi.jWf g)
				{
					this.owner = g;
				}
			}

			internal sealed class jWW : Guy
			{
				private readonly Gfi.jWf owner;

				/// <summary>
				/// Walks the nodes listed in v, which jWa sets alongside M. For each group whose
				/// info does not report hx, it gathers the children's extents on each axis, padded
				/// by their radii.
				/// </summary>
				public void ia(GuO g, Gut i)
				{
					fZ hierarchy = owner.M;
					if (hierarchy != null)
					{
						Gk cell = owner.v.l;
						while (cell != null)
						{
							Wc node = (Wc)cell.t;
							if (hierarchy.I(node) && !i.Wp(node).hx())
							{
								WW children = hierarchy.A(node);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								Gk childCell = children.B;
								while (childCell != null)
								{
									Wc child = (Wc)childCell.t;
									GQG childInfo = i.Wp(child);
									double x = childInfo.h1();
									double y = childInfo.h2();
									double z = childInfo.h3();
									double radius = childInfo.ia();
									minX = GsV.l(minX, x - radius, 326, 297);
									maxX = Gfs.jWK.w(maxX, x + radius, 255, 255);
									minY = GsV.l(minY, y - radius, 574, 593);
									maxY = Gfs.jWK.w(maxY, y + radius, 472, 472);
									minZ = GsV.l(minZ, z - radius, 185, 214);
									maxZ = Gfs.jWK.w(maxZ, z + radius, 849, 849);
									childCell = childCell.N();
								}
								Gut.jvC nodeLayout = i.WK(node);
								double extent = (maxX - minX) / 2.0;
								extent = Gfs.jWK.w(extent, (maxY - minY) / 2.0, 714, 714);
								extent = Gfs.jWK.w(extent, (maxZ - minZ) / 2.0, 248, 248);
								extent = Gfs.jWK.w(50.0, extent, 779, 779);
								// The new value is 40% of the old one plus 60% of extent, so it
								// moves gradually: an old value of 100 and an extent of 50 give 40
								// + 30 = 70.
								nodeLayout.a(nodeLayout.ia() * 0.4 + extent * 0.6);
							}
							cell = cell.g();
						}
					}
				}

				internal jWW(Gfi.jWf g)
				{
					this.owner = g;
				}
			}

			internal sealed class jWa : Guy
			{
				private readonly Gfi.jWf owner;

				/// <summary>
				/// M and v are cleared first, so a graph for which fZ.Yt is false leaves both null
				/// and the other hooks inactive.
				/// </summary>
				public void ia(GuO g, Gut i)
				{
					owner.M = null;
					owner.v = null;
					WO graph = i.@do();
					if (fZ.Yt(graph))
					{
						fZ hierarchy = new fZ(graph);
						owner.M = hierarchy;
						Wu nodes = graph.Ug();
						while (nodes.e)
						{
							Wc node = nodes.h;
							Gut.jvC nodeLayout = i.WK(node);
							if (hierarchy.I(node))
							{
								nodeLayout.a(true);
							}
							if (hierarchy.G(node) != hierarchy.N)
							{
								nodeLayout.a(i.Wp(hierarchy.G(node)));
							}
							nodes.V();
						}
						owner.v = hierarchy.P(hierarchy.N);
						double distance = g.i() * 0.5 + g.b() * 0.5;
						Gk cell = owner.v.l;
						while (cell != null)
						{
							Wc group = (Wc)cell.t;
							if (hierarchy.I(group) && !i.Wp(group).hx())
							{
								double area = 0.0;
								WW children = hierarchy.A(group);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								Gk childCell = children.B;
								while (childCell != null)
								{
									Wc child = (Wc)childCell.t;
									GQG childInfo = i.Wp(child);
									double childRadius = childInfo.ia();
									// area sums 3 r² over the children: two children of radius 10
									// give 600, and with children.w equal to 2, size becomes 600 /
									// 3 = 200 before bQ.v and the 0.9 × distance term, where
									// distance is the mean of g.i() and g.b().
									area += childRadius * childRadius * 3.0;
									double x = childInfo.h1();
									double y = childInfo.h2();
									double z = childInfo.h3();
									double radius = childInfo.ia();
									minX = GsV.l(minX, x - radius, 770, 877);
									maxX = Gfs.jWK.w(maxX, x + radius, 847, 847);
									minY = GsV.l(minY, y - radius, 651, 740);
									maxY = Gfs.jWK.w(maxY, y + radius, 644, 644);
									minZ = GsV.l(minZ, z - radius, 987, 948);
									maxZ = Gfs.jWK.w(maxZ, z + radius, 945, 945);
									childCell = childCell.N();
								}
								double size = area / (children.w + 1);
								size = bQ.v(size, 63, 112) + distance * 0.9;
								size *= size;
								// 0.9 of groupRadius goes to groupLayout.c, while groupLayout.a
								// receives the padded extent directly, without the blending jWW
								// applies later.
								double groupRadius = bQ.v(size * children.w, 966, 905) * 0.5 + distance;
								Gut.jvC groupLayout = i.WK(group);
								groupLayout.c(groupRadius * 0.9);
								double extent = (maxX - minX) / 2.0;
								extent = Gfs.jWK.w(extent, (maxY - minY) / 2.0, 674, 674);
								extent = Gfs.jWK.w(extent, (maxZ - minZ) / 2.0, 394, 394);
								extent = Gfs.jWK.w(50.0, extent, 538, 538);
								groupLayout.a(extent);
							}
							cell = cell.g();
						}
					}
				}

				internal jWa(Gfi.jWf g)
				{
					this.owner = g;
				}
			}
		}

		internal sealed class jWi : GQl
		{
			/// <summary>
			/// Pulls a node toward its parent when their distance exceeds half of parent.ib() by at
			/// least 0.001. Nodes with no parent, or whose parent reports hx, are left alone, and
			/// the result goes through l.Xf rather than Xe.
			/// </summary>
			public GQV XX(GQG g, GuO i, GQW l)
			{
				GQG parent = g.hy();
				if (parent != null && !parent.hx())
				{
					GQV position = g.h0();
					GQV parentPosition = parent.h0();
					double dx = parentPosition.ex() - position.ex();
					double dy = parentPosition.ez() - position.ez();
					double dz = parentPosition.e1() - position.e1();
					double distance = bQ.v(dx * dx + dy * dy + dz * dz, 639, 560);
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
							factor = overlap / (halfSize * distance);
							break;
						default:
							factor = Gcs.u(overlap / halfSize, exponent) / distance;
							break;
						}
						if (parent.ia() > parent.ib())
						{
							factor *= bQ.v(parent.ia() / parent.ib(), 97, 46);
						}
						l.Xf(dx * factor, dy * factor, dz * factor);
					}
				}
				return l;
			}
		}

		internal sealed class jWC : GQl
		{
			private int exponent = 2;

			[System.Runtime.CompilerServices.SpecialName]
			public int a()
			{
				return this.exponent;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(int g)
			{
				this.exponent = g;
			}

			/// <summary>
			/// Pushes g away from every other node whose info does not report hx, visiting all
			/// nodes of the graph on each call. Ancestor pairs are skipped: the other node's chain
			/// is searched for g only when g reports hz, and g's chain is searched for the other
			/// node only when that node reports hz.
			/// </summary>
			public GQV XX(GQG g, GuO i, GQW l)
			{
				Wc node = g.h8();
				GQV position = g.h0();
				Gce nodeInfos = i.d();
				double radius = g.ia();
				Wu nodes = nodeInfos.@do().Ug();
				while (nodes.e)
				{
					Wc other = nodes.h;
					if (other != node)
					{
						GQG otherInfo = nodeInfos.Wp(other);
						if (!otherInfo.hx())
						{
							bool nested = false;
							if (g.hz())
							{
								for (GQG ancestor = otherInfo.hy(); ancestor != null && !nested; ancestor = ancestor.hy())
								{
									nested = ancestor == g;
								}
							}
							if (!nested && otherInfo.hz())
							{
								for (GQG ancestor = g.hy(); ancestor != null && !nested; ancestor = ancestor.hy())
								{
									nested = ancestor == otherInfo;
								}
							}
							if (!nested)
							{
								GQV otherPosition = otherInfo.h0();
								double dx = position.ex() - otherPosition.ex();
								double dy = position.ez() - otherPosition.ez();
								double dz = position.e1() - otherPosition.e1();
								double distance = bQ.v(dx * dx + dy * dy + dz * dz, 868, 811);
								if (distance != 0.0)
								{
									double otherRadius = otherInfo.ia();
									// gap is the distance minus both radii, passed with 0.001
									// through Gfs.jWK.w. With the default exponent 2, preferred
									// 40, gap 20 and distance 50 give 1600 / (400 × 50) = 0.08
									// along g minus the other node.
									double gap = Gfs.jWK.w(distance - (radius + otherRadius), 0.001, 6, 6);
									double preferred = i.b();
									double factor;
									switch (exponent)
									{
									case 2:
										factor = preferred * preferred / (gap * gap * distance);
										break;
									case 1:
										factor = preferred / (gap * distance);
										break;
									default:
										factor = Gcs.u(preferred / gap, exponent) / distance;
										break;
									}
									l.Xe(dx * factor, dy * factor, dz * factor);
								}
							}
						}
					}
					nodes.V();
				}
				return l;
			}
		}

		internal sealed class jWT : GQl
		{
			private int exponent = 1;

			private int nestedExponent = 1;

			private double nestedFactor = 1.0;

			[System.Runtime.CompilerServices.SpecialName]
			public int a()
			{
				return this.exponent;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(int g)
			{
				this.exponent = g;
			}

			/// <summary>
			/// After calling l.qH, adds (opposite − node) scaled by factor for every edge of node
			/// that is not a loop. Edges to a node with a different parent use nestedFactor and
			/// nestedExponent, both 1 as initialised, and when either end reports hz they are
			/// skipped if one end is an ancestor of the other.
			/// </summary>
			public GQV XX(GQG g, GuO i, GQW l)
			{
				Wc node = g.h8();
				GQV position = g.h0();
				GQG parent = g.hy();
				l.qH();
				WG edges = node.R();
				while (((GA)edges).e)
				{
					GZ edge = edges.e;
					Wc opposite = edge.c(node);
					if (opposite != node)
					{
						Gce nodeInfos = i.d();
						GQG oppositeInfo = nodeInfos.Wp(opposite);
						double length = nodeInfos.Wg(edge).am();
						int edgeExponent = exponent;
						bool nested = false;
						if (parent != oppositeInfo.hy())
						{
							length *= nestedFactor;
							edgeExponent = nestedExponent;
							if (g.hz() || oppositeInfo.hz())
							{
								for (GQG ancestor = oppositeInfo.hy(); ancestor != null && !nested; ancestor = ancestor.hy())
								{
									nested = ancestor == g;
								}
								for (GQG ancestor = parent; ancestor != null && !nested; ancestor = ancestor.hy())
								{
									nested = ancestor == oppositeInfo;
								}
							}
						}
						if (!nested)
						{
							GQV oppositePosition = oppositeInfo.h0();
							double dx = oppositePosition.ex() - position.ex();
							double dy = oppositePosition.ez() - position.ez();
							double dz = oppositePosition.e1() - position.e1();
							double distance = bQ.v(dx * dx + dy * dy + dz * dz, 507, 436);
							if (distance >= 0.001)
							{
								if (length == 0.0)
								{
									length = 0.001;
								}
								// With the default exponent 1 the factor is 1/length: an edge
								// length of 50 and an offset of (100, 0, 0) add (2, 0, 0). A zero
								// length becomes 0.001, and ends closer than 0.001 add nothing.
								double factor;
								switch (edgeExponent)
								{
								case 2:
									factor = distance / (length * length);
									break;
								case 1:
									factor = 1.0 / length;
									break;
								default:
									factor = Gcs.u(distance / length, edgeExponent) / distance;
									break;
								}
								l.Xe(dx * factor, dy * factor, dz * factor);
							}
						}
					}
					edges.V();
				}
				return l;
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException if W.d() does not return a jWC; the same holds for
		/// F.d() and jWT in cv and cw.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public override int ct()
		{
			return ((jWC)W.d()).a();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void cu(int g)
		{
			((jWC)W.d()).a(g);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override int cv()
		{
			return ((jWT)F.d()).a();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void cw(int g)
		{
			((jWT)F.d()).a(g);
		}

		/// <summary>
		/// Sets G to false on the engine, then registers jWa, jWW and jWv of one jWf through b, c
		/// and o, so all the hooks and the jWm force see the same hierarchy.
		/// </summary>
		public override void VV(GQu g)
		{
			base.VV(g);
			((Xh)g).G = false;
			jWf groupHandler = new jWf();
			g.b(groupHandler.a());
			g.c(groupHandler.d());
			g.o(groupHandler.b());
			g.a((GQl)new GQe(new jWi(), GQe.A, 0.0, 200.0));
			g.a((GQl)new GQe(groupHandler.c(), GQe.A, 0.0, 200.0));
		}

		internal override GQl qY()
		{
			return (GQl)new jWT();
		}

		internal override GQl qN()
		{
			return (GQl)new jWC();
		}
	}
}
