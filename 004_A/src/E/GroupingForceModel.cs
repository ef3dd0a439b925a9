/*
 * Lays out nested groups of a graph as a force model. The model registers three stages and two
 * extra forces on the engine configuration, and it supplies its own attraction and repulsion
 * forces. A shared GroupingState carries the grouping built by the init stage to the
 * group-centering force, to the radius update stage and to the dispose stage that releases it.
 * Group sizes come from bounding boxes around each group's children and are blended over updates.
 * ContainmentForce pulls a child back once it lies beyond half of its parent's ib() value, and
 * repulsion skips nodes whose hx() is true as well as ancestor-descendant pairs.
 */
namespace E
{
	internal sealed partial class GroupingForceModel : HHS
	{
		public override void vT(HBZ configuration)
		{
			base.vT(configuration);
			configuration.N = false;
			// One GroupingState supplies all three stage delegates and the group force, so they
			// all read and write the same grouping.
			GroupingState state = new GroupingState();
			configuration.b(state.InitStage);
			configuration.c(state.UpdateStage);
			configuration.K(state.DisposeStage);
			// The containment and group forces are added as HHN wrappers with the same arguments,
			// while the attraction and repulsion forces come from FX and FT instead.
			configuration.a((HHW)new HHN(new ContainmentForce(), HHN.F, 0d, 200d));
			configuration.a((HHW)new HHN(state.GroupForce, HHN.F, 0d, 200d));
		}

		internal override HHW FX()
		{
			return new AttractionForce();
		}

		internal override HHW FT()
		{
			return new RepulsionForce();
		}

		public override int ct()
		{
			// The cast throws InvalidCastException unless x.d() returns a RepulsionForce; the
			// exponent read or written here picks the case used in RepulsionForce.HH.
			return ((RepulsionForce)x.d()).Exponent;
		}

		public override void cu(int value)
		{
			((RepulsionForce)x.d()).Exponent = value;
		}

		public override int cv()
		{
			// The cast throws InvalidCastException unless s.d() returns an AttractionForce; the
			// exponent picks the case used in AttractionForce.HH.
			return ((AttractionForce)s.d()).Exponent;
		}

		public override void cw(int value)
		{
			((AttractionForce)s.d()).Exponent = value;
		}

		/// <summary>
		/// The walk starts one step above node, so a node is never its own ancestor, and it returns
		/// false on reaching null. For a child C of group G inside group R, HasAncestor(C, R)
		/// visits G, then R, and returns true.
		/// </summary>
		private static bool HasAncestor(HBk node, HBk ancestor)
		{
			for (HBk current = node.hy(); current != null; current = current.hy())
			{
				if (current == ancestor)
				{
					return true;
				}
			}
			return false;
		}

		internal sealed partial class GroupingState
		{
			/// <summary>
			/// grouping stays null until the init stage finds a grouping in the graph, and the
			/// dispose stage sets it back to null; the force and stages that read it check for null
			/// first.
			/// </summary>
			internal Wq grouping;
			internal HBd updateStage;
			internal HBd initStage;
			internal HHW groupForce;

			public GroupingState()
			{
				updateStage = new GroupRadiusUpdateStage(this);
				initStage = new GroupingInitStage(this);
				groupForce = new GroupCenteringForce(this);
			}

			public HBd UpdateStage
			{
				get { return updateStage; }
			}

			public HBd InitStage
			{
				get { return initStage; }
			}

			public HHW GroupForce
			{
				get { return groupForce; }
			}

			public HBd DisposeStage
			{
				// Each access builds a new DisposeGroupingStage, but every one of them acts on
				// this same state.
				get { return new DisposeGroupingStage(this); }
			}

			private sealed class DisposeGroupingStage : HBd
			{
				private readonly GroupingState state;

				public DisposeGroupingStage(GroupingState state)
				{
					this.state = state;
				}

				public void oe(HBX context, HBe data)
				{
					if (state.grouping != null)
					{
						// The field is nulled right after fR(), so a second dispose of the same
						// grouping does nothing.
						state.grouping.fR();
						state.grouping = null;
					}
				}
			}

			internal sealed class GroupCenteringForce : HHW
			{
				private readonly GroupingState state;

				internal GroupCenteringForce(GroupingState state)
				{
					this.state = state;
				}

				public HBT HH(HBk node, HBX context, HBF force)
				{
					Wq grouping = state.grouping;
					SN graphNode = node.h8();
					// Only group nodes get this force. Each child adds its offset from the group's
					// center, so the group node is drawn toward its children.
					if (grouping != null && grouping.G(graphNode))
					{
						HBT center = node.h0();
						HSN data = context.d();
						double radius = node.ia();
						for (Hu cell = grouping.u(graphNode).q; cell != null; cell = cell.R())
						{
							SN child = (SN)cell.i;
							HBk childState = data.ve(child);
							HBT position = childState.h0();
							double dx = position.ex() - center.ex();
							double dy = position.ez() - center.ez();
							double dz = position.e1() - center.e1();
							double distance = HHM.n(dx * dx + dy * dy + dz * dz, 929, 976);
							// Children lying practically on the center (distance below 0.001) add
							// nothing.
							if (!(distance < 0.001))
							{
								// With exponent fixed at 1, only the 1/radius case runs. A child
								// 10 units right of the center with radius 20 adds (0.5, 0, 0). A
								// radius of 0 becomes 0.001 so the division stays finite.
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
										factor = HSq.p(distance / radius, exponent) / distance;
										break;
								}
								force.HW(dx * factor, dy * factor, dz * factor);
							}
						}
					}
					return force;
				}
			}

			internal sealed class GroupRadiusUpdateStage : HBd
			{
				private readonly GroupingState state;

				internal GroupRadiusUpdateStage(GroupingState state)
				{
					this.state = state;
				}

				public void oe(HBX context, HBe data)
				{
					Wq grouping = state.grouping;
					if (grouping == null)
					{
						return;
					}
					for (Hu cell = state.j.V; cell != null; cell = cell.h())
					{
						SN groupNode = (SN)cell.i;
						// Nodes that are not groups, and group nodes whose hx() is true, keep
						// their radius unchanged.
						if (!grouping.G(groupNode) || data.ve(groupNode).hx())
						{
							continue;
						}
						SS children = grouping.u(groupNode);
						// Each child widens the box by its own radius on both sides of its center
						// in all three axes.
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (Hu childCell = children.q; childCell != null; childCell = childCell.R())
						{
							SN child = (SN)childCell.i;
							HBk childState = data.ve(child);
							double x = childState.h1();
							double y = childState.h2();
							double z = childState.h3();
							double childRadius = childState.ia();
							minX = HHM.d(minX, x - childRadius, 672, 721);
							maxX = HHM.d(maxX, x + childRadius, 40, 90);
							minY = HHM.d(minY, y - childRadius, 182, 199);
							maxY = HHM.d(maxY, y + childRadius, 532, 614);
							minZ = HHM.d(minZ, z - childRadius, 854, 807);
							maxZ = HHM.d(maxZ, z + childRadius, 146, 224);
						}
						HBe.pFR groupData = data.vg(groupNode);
						// The half-extents of the three axes are combined with each other and with
						// 50 through HHM.d.
						double extent = (maxX - minX) / 2d;
						extent = HHM.d(extent, (maxY - minY) / 2d, 953, 971);
						extent = HHM.d(extent, (maxZ - minZ) / 2d, 114, 0);
						extent = HHM.d(50d, extent, 937, 987);
						// The new radius blends 40% of the current ia() with 60% of the measured
						// extent, so it moves gradually. A current value of 100 and an extent of
						// 50 give 40 + 30 = 70.
						groupData.a(groupData.ia() * 0.4 + extent * 0.6);
					}
				}
			}

			internal sealed class GroupingInitStage : HBd
			{
				private readonly GroupingState state;

				internal GroupingInitStage(GroupingState state)
				{
					this.state = state;
				}

				public void oe(HBX context, HBe data)
				{
					// Both fields are cleared first, so an early return leaves no grouping from an
					// earlier run behind.
					state.grouping = null;
					state.j = null;
					Sk graph = data.@do();
					// If Wq.to reports no grouping, grouping stays null and the update stage and
					// group force do nothing.
					if (!Wq.to(graph))
					{
						return;
					}
					Wq grouping = new Wq(graph);
					state.grouping = grouping;
					for (So cursor = graph.Rt(); cursor.m; cursor.J())
					{
						SN node = cursor.w;
						HBe.pFR nodeData = data.vg(node);
						// Group nodes are flagged, and each node whose B() differs from grouping.l
						// gets that node's state attached.
						if (grouping.G(node))
						{
							nodeData.a(true);
						}
						if (grouping.B(node) != grouping.l)
						{
							nodeData.a(data.ve(grouping.B(node)));
						}
					}
					state.j = grouping.K(grouping.l);
					// spacing is the mean of context.i() and context.b(); for example, 40 and 60
					// give 50.
					double spacing = context.i() * 0.5 + context.b() * 0.5;
					for (Hu cell = state.j.V; cell != null; cell = cell.h())
					{
						SN groupNode = (SN)cell.i;
						if (!grouping.G(groupNode) || data.ve(groupNode).hx())
						{
							continue;
						}
						double area = 0d;
						SS children = grouping.u(groupNode);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (Hu childCell = children.q; childCell != null; childCell = childCell.R())
						{
							SN child = (SN)childCell.i;
							HBk childState = data.ve(child);
							double childRadius = childState.ia();
							// area adds three times each child's squared radius. Two children of
							// radius 10 give 600, which is then divided by the child count plus
							// one to give 200.
							area += childRadius * childRadius * 3d;
							double x = childState.h1();
							double y = childState.h2();
							double z = childState.h3();
							minX = HHM.d(minX, x - childRadius, 256, 369);
							maxX = HHM.d(maxX, x + childRadius, 423, 469);
							minY = HHM.d(minY, y - childRadius, 626, 515);
							maxY = HHM.d(maxY, y + childRadius, 227, 145);
							minZ = HHM.d(minZ, z - childRadius, 61, 76);
							maxZ = HHM.d(maxZ, z + childRadius, 239, 157);
						}
						double average = area / (children.i + 1);
						average = HHM.n(average, 412, 493) + spacing * 0.9;
						average *= average;
						// c() receives 90% of a radius that grows with the child count and with
						// spacing, while a() receives the bounding-box extent. Only the a() value
						// is later blended by the update stage.
						double radius = HHM.n(average * children.i, 822, 839) * 0.5 + spacing;
						HBe.pFR groupData = data.vg(groupNode);
						groupData.c(radius * 0.9);
						double extent = (maxX - minX) / 2d;
						extent = HHM.d(extent, (maxY - minY) / 2d, 51, 65);
						extent = HHM.d(extent, (maxZ - minZ) / 2d, 497, 387);
						extent = HHM.d(50d, extent, 953, 971);
						groupData.a(extent);
					}
				}
			}
		}

		/// <summary>
		/// Pulls a child toward its parent only when it lies outside half of the parent's ib()
		/// value. Nodes without a parent, and children of parents whose hx() is true, get no pull.
		/// </summary>
		internal sealed class ContainmentForce : HHW
		{
			public HBT HH(HBk node, HBX context, HBF force)
			{
				HBk parent = node.hy();
				if (parent == null || parent.hx())
				{
					return force;
				}
				HBT position = node.h0();
				HBT parentPosition = parent.h0();
				double dx = parentPosition.ex() - position.ex();
				double dy = parentPosition.ez() - position.ez();
				double dz = parentPosition.e1() - position.e1();
				double distance = HHM.n(dx * dx + dy * dy + dz * dz, 290, 339);
				// Example: an ib() of 100 gives a limit of 50. At distance 80 the overshoot is 30
				// and the factor is 30 / (50·80), so the pull toward the parent has length 30 / 50
				// = 0.6.
				double overshoot = distance - parent.ib() * 0.5;
				if (overshoot < 0.001)
				{
					return force;
				}
				double scale = parent.ib() * 0.5;
				int exponent = 1;
				if (scale == 0d)
				{
					scale = 0.001;
				}
				double factor;
				switch (exponent)
				{
					case 2:
						factor = overshoot * overshoot / (scale * scale * distance);
						break;
					case 1:
						factor = overshoot / (scale * distance);
						break;
					default:
						factor = HSq.p(overshoot / scale, exponent) / distance;
						break;
				}
				// When the parent's ia() exceeds its ib(), the factor is scaled by HHM.n of
				// ia()/ib().
				if (parent.ia() > parent.ib())
				{
					factor *= HHM.n(parent.ia() / (scale * 2.0), 894, 783);
				}
				force.Hy(dx * factor, dy * factor, dz * factor);
				return force;
			}
		}

		internal sealed class RepulsionForce : HHW
		{
			private int exponent = 2;

			public int Exponent
			{
				get { return exponent; }
				set { exponent = value; }
			}

			/// <summary>
			/// Every other node in the graph pushes this one away. Nodes whose hx() is true are
			/// skipped, and so are ancestor-descendant pairs (checked only on the side whose hz()
			/// is true), so a group does not repel its own members.
			/// </summary>
			public HBT HH(HBk node, HBX context, HBF force)
			{
				SN graphNode = node.h8();
				HBT position = node.h0();
				HSN data = context.d();
				double radius = node.ia();
				for (So cursor = data.@do().Rt(); cursor.m; cursor.J())
				{
					SN other = cursor.w;
					if (other == graphNode)
					{
						continue;
					}
					HBk otherState = data.ve(other);
					if (otherState.hx())
					{
						continue;
					}
					if ((node.hz() && HasAncestor(otherState, node)) || (otherState.hz() && HasAncestor(node, otherState)))
					{
						continue;
					}
					HBT otherPosition = otherState.h0();
					double dx = position.ex() - otherPosition.ex();
					double dy = position.ez() - otherPosition.ez();
					double dz = position.e1() - otherPosition.e1();
					double distance = HHM.n(dx * dx + dy * dy + dz * dz, 796, 877);
					// Coincident nodes give no direction and are skipped instead of dividing by
					// zero.
					if (distance == 0d)
					{
						continue;
					}
					double otherRadius = otherState.ia();
					double gap = HHM.d(distance - (radius + otherRadius), 0.001, 339, 289);
					double strength = context.b();
					double factor;
					switch (exponent)
					{
						case 2:
							// With the default exponent 2, the push has length strength² / gap²;
							// strength 10 and gap 5 give 4. gap is the distance minus both radii,
							// passed through HHM.d with 0.001.
							factor = strength * strength / (gap * gap * distance);
							break;
						case 1:
							factor = strength / (gap * distance);
							break;
						default:
							factor = HSq.p(strength / gap, exponent) / distance;
							break;
					}
					force.HW(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}

		internal sealed class AttractionForce : HHW
		{
			private int exponent = 1;
			private int crossGroupExponent = 1;
			private double crossGroupFactor = 1d;

			public int Exponent
			{
				get { return exponent; }
				set { exponent = value; }
			}

			public HBT HH(HBk node, HBX context, HBF force)
			{
				SN graphNode = node.h8();
				HBT position = node.h0();
				HBk parent = node.hy();
				force.Fk();
				for (SH cursor = graphNode.pe(); cursor.m; cursor.J())
				{
					HZ edge = cursor.s;
					SN opposite = edge.G(graphNode);
					if (opposite == graphNode)
					{
						continue;
					}
					HSN data = context.d();
					HBk otherState = data.ve(opposite);
					double length = data.vo(edge).am();
					int power = exponent;
					// Edges whose ends have different parents use crossGroupFactor and
					// crossGroupExponent, both 1 here. Such an edge is ignored when one end is an
					// ancestor of the other and either end has hz() true.
					if (parent != otherState.hy())
					{
						length *= crossGroupFactor;
						power = crossGroupExponent;
						if ((node.hz() || otherState.hz()) && (HasAncestor(otherState, node) || HasAncestor(node, otherState)))
						{
							continue;
						}
					}
					HBT otherPosition = otherState.h0();
					double dx = otherPosition.ex() - position.ex();
					double dy = otherPosition.ez() - position.ez();
					double dz = otherPosition.e1() - position.e1();
					double distance = HHM.n(dx * dx + dy * dy + dz * dz, 846, 831);
					if (distance < 0.001)
					{
						continue;
					}
					// A length of 0 becomes 0.001 so the division stays finite. With exponent 1,
					// the pull equals distance / length, so 30 units over a length of 10 gives 3
					// toward the neighbor.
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
							factor = HSq.p(distance / length, power) / distance;
							break;
					}
					force.HW(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}
		}
	}
}
