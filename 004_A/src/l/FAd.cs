/*
 * Configures a layout stage that works in three dimensions and is aware of groups. SS wires one
 * shared Tgy, whose initializer, updater and cleanup run around the layout, and adds two force
 * terms, TgE and the helper's Tgb. Mo and MT supply TgL for edges and Tgd for node pairs, and
 * ct/cu and cv/cw read and write their exponents. The initializer builds a Jg from the graph and
 * sizes each group from its members' bounds, the updater re-blends those sizes when it runs, and
 * the cleanup drops the Jg. The force terms return vectors toward the parent (TgE), toward group
 * members (Tgb), away from other nodes (Tgd) and toward edge neighbours (TgL).
 */
namespace l
{
	internal sealed partial class FAd : FYx
	{
		public override void SS(FYi stage)
		{
			base.SS(stage);
			stage.M = false;

			// The helper's initializer, updater, cleanup and group force share state only through
			// its groups and S fields, so the initializer must run before the others read them.
			Tgy groupForces = new Tgy();
			stage.b(groupForces.Initializer);
			stage.c(groupForces.Updater);
			stage.J(groupForces.Cleanup);
			// TgE is a new instance here, while the second term reuses the helper's single Tgb.
			stage.a((FYh)new FYn(new TgE(), FYn.C, 0d, 200d));
			stage.a((FYh)new FYn(groupForces.Force, FYn.C, 0d, 200d));
		}

		internal override FYh Mo()
		{
			return new TgL();
		}

		internal override FYh MT()
		{
			return new Tgd();
		}

		/// <summary>
		/// The cast expects l.d() to hold the Tgd made by MT, and any other FYh there throws
		/// InvalidCastException; cv and cw do the same for the TgL made by Mo through x.d().
		/// </summary>
		public override int ct()
		{
			return ((Tgd)this.l.d()).Exponent;
		}

		public override void cu(int value)
		{
			((Tgd)this.l.d()).Exponent = value;
		}

		public override int cv()
		{
			return ((TgL)x.d()).Exponent;
		}

		public override void cw(int value)
		{
			((TgL)x.d()).Exponent = value;
		}

		internal sealed partial class Tgy
		{
			/// <summary>
			/// Null until the initializer gets a graph that Jg.t accepts; while it is null Tgb and
			/// Tgg do nothing, and the cleanup calls b() on it before clearing it.
			/// </summary>
			internal Jg groups;
			internal FYu updater;
			internal FYu initializer;
			internal FYh force;

			public Tgy()
			{
				updater = new Tgg(this);
				initializer = new TgU(this);
				force = new Tgb(this);
			}

			public FYu Updater
			{
				get { return updater; }
			}

			public FYu Initializer
			{
				get { return initializer; }
			}

			public FYh Force
			{
				get { return force; }
			}

			public FYu Cleanup
			{
				get { return new TgV(this); }
			}

			private sealed class TgV : FYu
			{
				private readonly Tgy owner;

				public TgV(Tgy owner)
				{
					this.owner = owner;
				}

				public void eA(FYY context, FYc layout)
				{
					if (owner.groups != null)
					{
						owner.groups.b();
						owner.groups = null;
					}
				}
			}

			internal sealed class Tgb : FYh
			{
				private readonly Tgy owner;

				internal Tgb(Tgy owner)
				{
					this.owner = owner;
				}

				/// <summary>
				/// Returns the given force after adding one vector per member of the node's group:
				/// the offset from node to member times 1/radius, where radius is node.ia() with 0
				/// replaced by 0.001. Members closer than 0.001 are skipped. With exponent fixed to
				/// 1, offset (10,0,0) and radius 5 add (2,0,0). When groups is null or groups.i
				/// rejects the node, force comes back untouched.
				/// </summary>
				public FYW YY(FYJ node, FYY context, FYt force)
				{
					Jg groups = owner.groups;
					uA current = node.h8();
					if (groups != null && groups.i(current))
					{
						FYW position = node.h0();
						Fcn graph = context.d();
						double radius = node.ia();
						FJ cell = ((Ft)groups.X(current)).f;
						while (cell != null)
						{
							uA member = (uA)cell.M;
							FYJ memberNode = graph.DL(member);
							FYW memberPosition = memberNode.h0();
							double dx = memberPosition.ex() - position.ex();
							double dy = memberPosition.ez() - position.ez();
							double dz = memberPosition.e1() - position.e1();
							double distance = Feg.J(dx * dx + dy * dy + dz * dz, 'Ś', 313);
							if (!(distance < 0.001))
							{
								int exponent = 1;
								if (radius == 0d)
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
										factor = 1d / radius;
										break;
									default:
										factor = Fcl.H(distance / radius, exponent) / distance;
										break;
								}
								force.Yh(dx * factor, dy * factor, dz * factor);
							}
							cell = cell.J();
						}
					}
					return force;
				}
			}

			internal sealed class Tgg : FYu
			{
				private readonly Tgy owner;

				internal Tgg(Tgy owner)
				{
					this.owner = owner;
				}

				/// <summary>
				/// Walks the groups in owner.S, skipping those that groups.i rejects or whose node
				/// reports hx(). For each group, the box spanned by member centers ± ia() is
				/// reduced through Fxi.K to one half-extent together with 50, and data.ia()·0.4 +
				/// halfExtent·0.6 is passed to data.a: a stored 100 and a half-extent of 200 give
				/// 160.
				/// </summary>
				public void eA(FYY context, FYc layout)
				{
					Jg groups = owner.groups;
					if (groups != null)
					{
						// S has no null check here; the initializer sets it right after groups,
						// and this loop relies on that.
						FJ cell = owner.S.w;
						while (cell != null)
						{
							uA group = (uA)cell.M;
							if (groups.i(group) && !layout.DL(group).hx())
							{
								uu members = groups.X(group);
								double minX = double.MaxValue;
								double minY = double.MaxValue;
								double minZ = double.MaxValue;
								double maxX = double.MinValue;
								double maxY = double.MinValue;
								double maxZ = double.MinValue;
								FJ memberCell = ((Ft)members).f;
								while (memberCell != null)
								{
									uA member = (uA)memberCell.M;
									FYJ memberNode = layout.DL(member);
									double centerX = memberNode.h1();
									double centerY = memberNode.h2();
									double centerZ = memberNode.h3();
									double extent = memberNode.ia();
									minX = Fec.O(minX, centerX - extent, 'ϓ', 971);
									maxX = Fxi.K(maxX, centerX + extent, 69, 'I');
									minY = Fec.O(minY, centerY - extent, 'Ʉ', 604);
									maxY = Fxi.K(maxY, centerY + extent, 546, 'Ȯ');
									minZ = Fec.O(minZ, centerZ - extent, 'k', 115);
									maxZ = Fxi.K(maxZ, centerZ + extent, 415, 'Ɠ');
									memberCell = memberCell.J();
								}
								FYc.TVd data = layout.DF(group);
								double halfExtent = (maxX - minX) / 2d;
								halfExtent = Fxi.K(halfExtent, (maxY - minY) / 2d, 752, '˼');
								halfExtent = Fxi.K(halfExtent, (maxZ - minZ) / 2d, 737, '˭');
								halfExtent = Fxi.K(50d, halfExtent, 885, '\u0379');
								data.a(data.ia() * 0.4 + halfExtent * 0.6);
							}
							cell = cell.i();
						}
					}
				}
			}

			internal sealed class TgU : FYu
			{
				private readonly Tgy owner;

				internal TgU(Tgy owner)
				{
					this.owner = owner;
				}

				public void eA(FYY context, FYc layout)
				{
					// Both fields are reset first, so a graph that Jg.t rejects leaves them null
					// and the group force and updater idle.
					owner.groups = null;
					owner.S = null;
					uM graph = layout.@do();
					if (!Jg.t(graph))
					{
						return;
					}
					Jg groups = new Jg(graph);
					owner.groups = groups;
					for (uY cursor = graph.OF(); cursor.l; cursor.D())
					{
						uA current = cursor.t;
						FYc.TVd nodeData = layout.DF(current);
						if (groups.i(current))
						{
							nodeData.a(true);
						}
						// Each node's data also gets the layout node of groups.s(current), unless
						// that value equals groups.x.
						if (groups.s(current) != groups.x)
						{
							nodeData.a(layout.DL(groups.s(current)));
						}
					}
					owner.S = groups.E(groups.x);
					// spacing is the mean of context.i() and context.b(): 20 and 40 give 30.
					double spacing = context.i() * 0.5 + context.b() * 0.5;
					FJ cell = owner.S.w;
					while (cell != null)
					{
						uA group = (uA)cell.M;
						if (groups.i(group) && !layout.DL(group).hx())
						{
							double area = 0d;
							uu members = groups.X(group);
							double minX = double.MaxValue;
							double minY = double.MaxValue;
							double minZ = double.MaxValue;
							double maxX = double.MinValue;
							double maxY = double.MinValue;
							double maxZ = double.MinValue;
							FJ memberCell = ((Ft)members).f;
							while (memberCell != null)
							{
								uA member = (uA)memberCell.M;
								FYJ memberNode = layout.DL(member);
								double size = memberNode.ia();
								area += size * size * 3d;
								double centerX = memberNode.h1();
								double centerY = memberNode.h2();
								double centerZ = memberNode.h3();
								double extent = memberNode.ia();
								minX = Fec.O(minX, centerX - extent, '2', 42);
								maxX = Fxi.K(maxX, centerX + extent, 389, 'Ɖ');
								minY = Fec.O(minY, centerY - extent, 'Ĉ', 272);
								maxY = Fxi.K(maxY, centerY + extent, 715, 'ˇ');
								minZ = Fec.O(minZ, centerZ - extent, '0', 40);
								maxZ = Fxi.K(maxZ, centerZ + extent, 186, '¶');
								memberCell = memberCell.J();
							}
							// area sums 3·size² per member and is divided by count+1: two members
							// of size 10 give 600/3 = 200 before Feg.J, and an empty group gives 0
							// instead of a division by zero.
							double radius = area / (members.l + 1);
							radius = Feg.J(radius, 'ħ', 324) + spacing * 0.9;
							radius *= radius;
							// The squared value is scaled by the member count and passed through
							// Feg.J; half of that plus spacing is the target, which goes to
							// groupData.c at 90%.
							double target = Feg.J(radius * members.l, 'φ', 933) * 0.5 + spacing;
							FYc.TVd groupData = layout.DF(group);
							groupData.c(target * 0.9);
							double halfExtent = (maxX - minX) / 2d;
							halfExtent = Fxi.K(halfExtent, (maxY - minY) / 2d, 564, 'ȸ');
							halfExtent = Fxi.K(halfExtent, (maxZ - minZ) / 2d, 142, '\u0082');
							halfExtent = Fxi.K(50d, halfExtent, 307, 'Ŀ');
							groupData.a(halfExtent);
						}
						cell = cell.i();
					}
				}
			}
		}

		internal sealed class TgE : FYh
		{
			/// <summary>
			/// Adds, through force.Yq, a vector from the node toward its parent. This happens only
			/// when the parent exists, its hx() is false, and the node lies at least 0.001 beyond
			/// half the parent's ib(). With exponent 1 the factor is overshoot/(half·distance):
			/// distance 30 and ib 40 give half 20, overshoot 10 and factor 1/60, so offset (30,0,0)
			/// adds (0.5,0,0).
			/// </summary>
			public FYW YY(FYJ node, FYY context, FYt force)
			{
				FYJ parent = node.hy();
				if (parent != null && !parent.hx())
				{
					FYW position = node.h0();
					FYW parentPosition = parent.h0();
					double dx = parentPosition.ex() - position.ex();
					double dy = parentPosition.ez() - position.ez();
					double dz = parentPosition.e1() - position.e1();
					double distance = Feg.J(dx * dx + dy * dy + dz * dz, 'Ϻ', 921);
					double overshoot = distance - parent.ib() * 0.5;
					if (!(overshoot < 0.001))
					{
						double halfSize = parent.ib() * 0.5;
						int exponent = 1;
						if (halfSize == 0d)
						{
							halfSize = 0.001;
						}
						double factor;
						switch (exponent)
						{
							case 2:
								factor = overshoot * overshoot / (halfSize * halfSize * distance);
								break;
							case 1:
								factor = overshoot / (halfSize * distance);
								break;
							default:
								factor = Fcl.H(overshoot / halfSize, exponent) / distance;
								break;
						}
						// When the parent's ia() exceeds its ib(), the factor is also scaled by
						// Feg.J of that ratio.
						if (parent.ia() > parent.ib())
						{
							factor *= Feg.J(parent.ia() / parent.ib(), 'Ǒ', 434);
						}
						force.Yq(dx * factor, dy * factor, dz * factor);
					}
				}
				return force;
			}
		}

		internal sealed class Tgd : FYh
		{
			private int exponent = 2;

			public int Exponent
			{
				get { return exponent; }
				set { exponent = value; }
			}

			/// <summary>
			/// Sums, over every other node in the graph, a vector from that node toward this one.
			/// It skips nodes whose hx() is true, coincident nodes, and pairs where an end with
			/// hz() true appears on the other end's hy() chain.
			/// </summary>
			public FYW YY(FYJ node, FYY context, FYt force)
			{
				uA current = node.h8();
				FYW position = node.h0();
				Fcn graph = context.d();
				double radius = node.ia();
				for (uY cursor = graph.@do().OF(); cursor.l; cursor.D())
				{
					uA other = cursor.t;
					if (other == current)
					{
						continue;
					}
					FYJ otherNode = graph.DL(other);
					if (otherNode.hx())
					{
						continue;
					}
					if (node.hz())
					{
						bool containsOther = false;
						for (FYJ ancestor = otherNode.hy(); ancestor != null; ancestor = ancestor.hy())
						{
							if (ancestor == node)
							{
								containsOther = true;
								break;
							}
						}
						if (containsOther)
						{
							continue;
						}
					}
					if (otherNode.hz())
					{
						bool containedByOther = false;
						for (FYJ ancestor = node.hy(); ancestor != null; ancestor = ancestor.hy())
						{
							if (ancestor == otherNode)
							{
								containedByOther = true;
								break;
							}
						}
						if (containedByOther)
						{
							continue;
						}
					}
					FYW otherPosition = otherNode.h0();
					double dx = position.ex() - otherPosition.ex();
					double dy = position.ez() - otherPosition.ez();
					double dz = position.e1() - otherPosition.e1();
					double distance = Feg.J(dx * dx + dy * dy + dz * dz, '«', 200);
					if (distance == 0d)
					{
						continue;
					}
					double otherRadius = otherNode.ia();
					// gap is distance minus both ia() values, passed to Fxi.K with 0.001. With
					// exponent 2, strength 10, gap 5 and distance 20, the factor is 100/(25·20) =
					// 0.2, so offset (20,0,0) adds (4,0,0).
					double gap = Fxi.K(distance - (radius + otherRadius), 0.001, 505, 'ǵ');
					double strength = context.b();
					double factor;
					switch (exponent)
					{
						case 2:
							factor = strength * strength / (gap * gap * distance);
							break;
						case 1:
							factor = strength / (gap * distance);
							break;
						default:
							factor = Fcl.H(strength / gap, exponent) / distance;
							break;
					}
					force.Yh(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}

		internal sealed class TgL : FYh
		{
			/// <summary>
			/// exponent applies to edges whose ends share a parent; when the parents differ,
			/// nestedExponent replaces it and nestedFactor scales the edge length.
			/// </summary>
			private int exponent = 1;
			private int nestedExponent = 1;
			private double nestedFactor = 1d;

			public int Exponent
			{
				get { return exponent; }
				set { exponent = value; }
			}

			/// <summary>
			/// Calls force.MC() first, then adds, for each edge of the node, a vector toward its
			/// opposite end. It skips self-loops and ends closer than 0.001. When the parents
			/// differ and either end's hz() is true, it also skips edges joining a node to its own
			/// ancestor or descendant. With edge length 50 and offset (100,0,0), power 1 adds
			/// (2,0,0) and power 2 (factor 100/2500) adds (4,0,0).
			/// </summary>
			public FYW YY(FYJ node, FYY context, FYt force)
			{
				uA current = node.h8();
				FYW position = node.h0();
				FYJ parent = node.hy();
				force.MC();
				for (uF edges = current.g(); edges.l; edges.D())
				{
					Fz edge = edges.W;
					uA opposite = edge.Q(current);
					if (opposite == current)
					{
						continue;
					}
					Fcn graph = context.d();
					FYJ oppositeNode = graph.DL(opposite);
					// The length comes from the graph's DU data for the edge; a 0 is replaced by
					// 0.001 only after the nested scaling, just before the factor is taken.
					double length = graph.DU(edge).am();
					int power = exponent;
					if (parent != oppositeNode.hy())
					{
						length *= nestedFactor;
						power = nestedExponent;
						if (node.hz() || oppositeNode.hz())
						{
							bool nested = false;
							for (FYJ ancestor = oppositeNode.hy(); ancestor != null; ancestor = ancestor.hy())
							{
								if (ancestor == node)
								{
									nested = true;
									break;
								}
							}
							if (!nested)
							{
								for (FYJ ancestor = parent; ancestor != null; ancestor = ancestor.hy())
								{
									if (ancestor == oppositeNode)
									{
										nested = true;
										break;
									}
								}
							}
							if (nested)
							{
								continue;
							}
						}
					}
					FYW oppositePosition = oppositeNode.h0();
					double dx = oppositePosition.ex() - position.ex();
					double dy = oppositePosition.ez() - position.ez();
					double dz = oppositePosition.e1() - position.e1();
					double distance = Feg.J(dx * dx + dy * dy + dz * dz, 'ϒ', 945);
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
						case 2:
							factor = distance / (length * length);
							break;
						case 1:
							factor = 1d / length;
							break;
						default:
							factor = Fcl.H(distance / length, power) / distance;
							break;
					}
					force.Yh(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}
	}
}
