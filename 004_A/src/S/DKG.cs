/*
 * Supplies the forces and preparation stages for an organic layout in which some nodes act as
 * groups of other nodes. hh wires one NFc instance into the layout. Its preparer (passed to
 * layout.b) builds a jH hierarchy and sizes each group. Its bounds updater (passed to layout.c)
 * re-sizes groups from their children's extents. The handler passed to layout.M calls X() on the
 * hierarchy and drops it. These objects share the hierarchy through their owner's fields, and the
 * bounds updater and group force do nothing while it is null, so they act only after the preparer
 * has built it.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Geometry;
using zaldaNia.jalsaTro.Layout;
using zaldaNia.jalsaTro.Layout.Organic;
using zaldaNia.jalsaTro.Util;
namespace S
{
	internal sealed partial class DKG : DDs
	{
		/// <summary>
		/// Base setup runs first; the two DDf wrappers get the same DDf.E, 0 and 200 arguments and
		/// differ only in the force they wrap, the stateless NFa or the group force of the same
		/// NFc.
		/// </summary>
		public override void hh(DDX layout) {
			base.hh(layout);
			((Oq)layout).t = false;

			NFc callbacks = new NFc();
			layout.b(callbacks.a());
			layout.c(callbacks.d());
			layout.M(callbacks.b());
			layout.a((DDH)new DDf(new NFa(), DDf.E, 0d, 200d));
			layout.a((DDH)new DDf(callbacks.c(), DDf.E, 0d, 200d));
		}

		internal override DDH eC() {
			return new NiL();
		}

		internal override DDH ey() {
			return new NFz();
		}

		/// <summary>
		/// The casts throw InvalidCastException unless N.d() holds an NFz and Q.d() holds an NiL.
		/// </summary>
		public override int ct() {
			NFz repulsion = (NFz)(object)N.d();
			return repulsion.a();
		}

		public override void cu(int grade) {
			NFz repulsion = (NFz)(object)N.d();
			repulsion.a(grade);
		}

		public override int cv() {
			return ((NiL)(object)Q.d()).a();
		}

		public override void cw(int grade) {
			NiL attraction = (NiL)(object)Q.d();
			attraction.a(grade);
		}

		internal sealed partial class NFc
		{
			/// <summary>
			/// Cleared and rebuilt by the preparer on each run and dropped by the release handler;
			/// the readers check it for null first.
			/// </summary>
			internal jH hierarchy;
			internal DDD boundsUpdater;
			internal DDD preparer;
			internal DDH groupForce;

			public NFc() {
				boundsUpdater = new NFK(this);
				preparer = new NFj(this);
				groupForce = new NFS(this);
			}

			public DDD d() {
				return boundsUpdater;
			}

			public DDD a() {
				return preparer;
			}

			public DDH c() {
				return groupForce;
			}

			/// <summary>
			/// Unlike the other getters, this creates a new handler per call, though each acts on
			/// the same owner.
			/// </summary>
			public DDD b() {
				return new ReleaseHandler(this);
			}

			/// <summary>
			/// Class to free memory for layout data structures.
			/// </summary>
			private sealed class ReleaseHandler : DDD
			{
				private readonly NFc owner;

				public ReleaseHandler(NFc owner) {
					this.owner = owner;
				}

				/// <summary>
				/// The null check makes a repeated call, or one after a graph with no hierarchy, do
				/// nothing.
				/// </summary>
				public void wR(DDe context, DDK graph) {
					if (owner.hierarchy != null) {
						owner.hierarchy.X();
						owner.hierarchy = null;
					}
				}
			}

			internal sealed class NFS : DDH
			{
				private readonly NFc owner;

				/// <summary>
				/// Only a node that hierarchy.P accepts is pulled toward each of its children; with
				/// grade fixed at 1 the weight is 1/radius, so a child offset by (30, 40, 0) from a
				/// group whose ia() is 10 yields (3, 4, 0) for force.ST.
				/// </summary>
				public DDu SS(DDj node, DDe context, DDn force) {
					jH hierarchy = owner.hierarchy;
					eP v = node.h8();
					if (hierarchy != null) {
						if (hierarchy.P(v)) {
							DDu position = node.h0();
							Def graph = context.d();
							double radius = node.ia();

							for (Dn cell = ((DX)hierarchy.n(v)).L; cell != null; cell = cell.c()) {
								eP child = (eP)cell.a;
								DDj childInfo = graph.Al(child);
								DDu childPosition = childInfo.h0();
								double dx = childPosition.ex() - position.ex();
								double dy = childPosition.ez() - position.ez();
								double dz = childPosition.e1() - position.e1();
								double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);

								// protect against division by zero below
								if (distance < 0.001) {
									continue;
								}

								int grade = 1;
								// The 0.001 replacement keeps the weight finite and stays in
								// effect for the remaining children.
								if (radius == 0d) {
									radius = 0.001;
								}

								double weight;
								switch (grade) {
									case 2:
										weight = distance / (radius * radius);
										break;
									case 1:
										weight = 1d / radius;
										break;
									default:
										weight = Math.Pow(distance / radius, grade) / distance;
										break;
								}

								force.ST(dx * weight, dy * weight, dz * weight);
							}
						}
					}
					return force;
				}

				internal NFS(NFc owner) {
					this.owner = owner;
				}
			}

			internal sealed class NFK : DDD
			{
				private readonly NFc owner;

				/// <summary>
				/// For each group in owner.ciz whose hx() is false, the extent is half the widest
				/// span of the children's boxes (coordinate plus or minus ia()), floored at 50.
				/// pos.a then receives 40% of pos.ia() plus 60% of that extent; for example, ia()
				/// 200 and extent 50 give 80 + 30 = 110.
				/// </summary>
				public void wR(DDe context, DDK graph) {
					jH hierarchy = owner.hierarchy;
					if (hierarchy != null) {
						for (Dn cell = owner.ciz.D; cell != null; cell = cell.b()) {
							eP groupNode = (eP)cell.a;
							if (!hierarchy.P(groupNode)) {
								continue;
							}
							if (graph.Al(groupNode).hx()) {
								continue;
							}

							eK children = hierarchy.n(groupNode);
							// With no children these extremes remain, the spans turn negative and
							// the floor of 50 sets the extent.
							double nodeMinX = double.MaxValue;
							double nodeMinY = double.MaxValue;
							double nodeMinZ = double.MaxValue;
							double nodeMaxX = double.MinValue;
							double nodeMaxY = double.MinValue;
							double nodeMaxZ = double.MinValue;

							for (Dn childCell = ((DX)children).L; childCell != null; childCell = childCell.c()) {
								eP child = (eP)childCell.a;
								DDj childInfo = graph.Al(child);
								double x = childInfo.h1();
								double y = childInfo.h2();
								double z = childInfo.h3();
								double radius = childInfo.ia();
								nodeMinX = Math.Min(nodeMinX, x - radius);
								nodeMaxX = Math.Max(nodeMaxX, x + radius);
								nodeMinY = Math.Min(nodeMinY, y - radius);
								nodeMaxY = Math.Max(nodeMaxY, y + radius);
								nodeMinZ = Math.Min(nodeMinZ, z - radius);
								nodeMaxZ = Math.Max(nodeMaxZ, z + radius);
							}

							DDK.NXz pos = graph.Aj(groupNode);
							double extent = (nodeMaxX - nodeMinX) / 2d;
							extent = Math.Max(extent, (nodeMaxY - nodeMinY) / 2d);
							extent = Math.Max(extent, (nodeMaxZ - nodeMinZ) / 2d);
							extent = Math.Max(50d, extent);
							pos.a(pos.ia() * 0.4 + extent * 0.6);
						}
					}
				}

				internal NFK(NFc owner) {
					this.owner = owner;
				}
			}

			internal sealed class NFj : DDD
			{
				private readonly NFc owner;

				/// <summary>
				/// Both shared fields are cleared first, so when jH.I rejects the graph they stay
				/// null and the other stages stay idle.
				/// </summary>
				public void wR(DDe context, DDK graph) {
					// reset in case we are called multiple times
					owner.hierarchy = null;
					owner.ciz = null;
					KX layoutGraph = graph.@do();
					if (!jH.I(layoutGraph)) {
						return;
					}

					jH hierarchy = new jH(layoutGraph);
					owner.hierarchy = hierarchy;
					for (eR nodes = layoutGraph.pL(); nodes.L; nodes.h()) {
						eP node = nodes.A;
						DDK.NXz info = graph.Aj(node);
						if (hierarchy.P(node)) {
							info.a(true);
						}
						if (hierarchy.K(node) != hierarchy.o) {
							info.a(graph.Al(hierarchy.K(node)));
						}
					}

					owner.ciz = hierarchy.X(hierarchy.o);
					// For example, context.i() of 20 and context.b() of 40 give a spacing of 30.
					double spacing = context.i() * 0.5 + context.b() * 0.5;
					for (Dn cell = owner.ciz.D; cell != null; cell = cell.b()) {
						eP groupNode = (eP)cell.a;
						if (!hierarchy.P(groupNode)) {
							continue;
						}
						if (graph.Al(groupNode).hx()) {
							continue;
						}

						double area = 0d;
						eK children = hierarchy.n(groupNode);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (Dn childCell = ((DX)children).L; childCell != null; childCell = childCell.c()) {
							eP child = (eP)childCell.a;
							DDj childInfo = graph.Al(child);
							double childRadius = childInfo.ia();
							area += childRadius * childRadius * 3d;
							double x = childInfo.h1();
							double y = childInfo.h2();
							double z = childInfo.h3();
							double radius = childInfo.ia();
							minX = Math.Min(minX, x - radius);
							maxX = Math.Max(maxX, x + radius);
							minY = Math.Min(minY, y - radius);
							maxY = Math.Max(maxY, y + radius);
							minZ = Math.Min(minZ, z - radius);
							maxZ = Math.Max(maxZ, z + radius);
						}

						// Two children of ia() 10, children.c of 2 and spacing 30 give area 600,
						// size 200, then (√200 + 27)² ≈ 1692.6, diameter ≈ 59.1 and info.c ≈ 53.2;
						// the +1 keeps the divisor nonzero.
						double size = area / (children.c + 1);
						size = Math.Sqrt(size) + spacing * 0.9;
						size *= size;

						double diameter = Math.Sqrt(size * children.c) * 0.5 + spacing;
						DDK.NXz info = graph.Aj(groupNode);
						info.c(diameter * 0.9);
						// This is the same half-widest-span rule as the bounds updater, but
						// unblended.
						double halfSize = (maxX - minX) / 2d;
						halfSize = Math.Max(halfSize, (maxY - minY) / 2d);
						halfSize = Math.Max(halfSize, (maxZ - minZ) / 2d);
						halfSize = Math.Max(50d, halfSize);
						info.a(halfSize);
					}
				}

				internal NFj(NFc owner) {
					this.owner = owner;
				}
			}
		}

		internal sealed class NFa : DDH
		{
			/// <summary>
			/// Applies only when the parent's hx() is false and the node lies beyond half the
			/// parent's ib(). With grade 1 the pull passed to force.Sx has length overlap /
			/// halfSize; distance 100 and ib() 80 give 60 / 40 = 1.5, and an ia() of 320 doubles
			/// this to 3 through √(ia/ib).
			/// </summary>
			public DDu SS(DDj node, DDe context, DDn force) {
				DDj parent = node.hy();
				if (parent != null) {
					if (!parent.hx()) {
						DDu position = node.h0();
						DDu parentPosition = parent.h0();
						double dx = parentPosition.ex() - position.ex();
						double dy = parentPosition.ez() - position.ez();
						double dz = parentPosition.e1() - position.e1();
						double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);

						double overlap = distance - parent.ib() * 0.5;
						// protect against division by zero below
						if (overlap < 0.001) {
							return force;
						}

						double halfSize = parent.ib() * 0.5;
						int grade = 1;
						if (halfSize == 0d) {
							halfSize = 0.001;
						}

						double weight;
						switch (grade) {
							case 2:
								weight = overlap * overlap / (halfSize * halfSize * distance);
								break;
							case 1:
								weight = overlap / (halfSize * distance);
								break;
							default:
								weight = Math.Pow(overlap / halfSize, grade) / distance;
								break;
						}
						if (parent.ia() > parent.ib()) {
							weight *= Math.Sqrt(parent.ia() / parent.ib());
						}

						force.Sx(dx * weight, dy * weight, dz * weight);
					}
				}
				return force;
			}
		}

		internal sealed class NFz : DDH
		{
			/// <summary>
			/// Any value other than 1 or 2 takes the Math.Pow branch.
			/// </summary>
			private int repulsionGrade = 2;

			public int a() {
				return repulsionGrade;
			}

			public void a(int value) {
				repulsionGrade = value;
			}

			/// <summary>
			/// Pushes away from every node of graph.@do() except itself, nodes with hx() true, and
			/// nodes linked to it through hy() chains (checked from whichever side has hz() true).
			/// At grade 2 the length is (preferred / gap)²; radii 10 and 10 at distance 50 give a
			/// gap of 30, and context.b() of 60 gives 4.
			/// </summary>
			public DDu SS(DDj node, DDe context, DDn force) {
				eP self = node.h8();
				DDu position = node.h0();
				Def graph = context.d();
				double radius = node.ia();

				for (eR nodes = graph.@do().pL(); nodes.L; nodes.h()) {
					eP other = nodes.A;
					if (other == self) {
						continue;
					}
					DDj otherInfo = graph.Al(other);
					if (otherInfo.hx()) {
						continue;
					}

					bool related = false;
					if (node.hz()) {
						for (DDj ancestor = otherInfo.hy(); ancestor != null; ancestor = ancestor.hy()) {
							if (ancestor == node) {
								related = true;
								break;
							}
						}
					}
					if (!related && otherInfo.hz()) {
						for (DDj ancestor = node.hy(); ancestor != null; ancestor = ancestor.hy()) {
							if (ancestor == otherInfo) {
								related = true;
								break;
							}
						}
					}
					if (related) {
						continue;
					}

					DDu otherPosition = otherInfo.h0();
					double dx = position.ex() - otherPosition.ex();
					double dy = position.ez() - otherPosition.ez();
					double dz = position.e1() - otherPosition.e1();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (distance == 0d) {
						continue;
					}

					double otherRadius = otherInfo.ia();
					// Flooring the gap at 0.001 gives overlapping nodes a large but finite push.
					double gap = Math.Max(distance - (radius + otherRadius), 0.001);
					double preferred = context.b();
					double weight;
					switch (repulsionGrade) {
						case 2:
							weight = preferred * preferred / (gap * gap * distance);
							break;
						case 1:
							weight = preferred / (gap * distance);
							break;
						default:
							weight = Math.Pow(preferred / gap, repulsionGrade) / distance;
							break;
					}
					force.ST(dx * weight, dy * weight, dz * weight);
				}
				return force;
			}
		}

		internal sealed class NiL : DDH
		{
			/// <summary>
			/// Nothing in this class changes groupGrade or groupFactor, so cross-parent edges use
			/// grade 1 and unscaled lengths whatever attractionGrade is.
			/// </summary>
			private int attractionGrade = 1;

			private int groupGrade = 1;

			private double groupFactor = 1d;

			public int a() {
				return attractionGrade;
			}

			public void a(int value) {
				attractionGrade = value;
			}

			/// <summary>
			/// Pulls toward each edge's other end, skipping self-loops and related group pairs. At
			/// grade 1 the length is distance / edgeLength, so a distance of 200 on an edge of 100
			/// gives 2; at grade 2 the result is squared, giving 4.
			/// </summary>
			public DDu SS(DDj node, DDe context, DDn force) {
				eP self = node.h8();
				DDu position = node.h0();
				DDj parent = node.hy();
				force.ei();

				for (eD edges = self.a(); edges.L; ((Df)edges).h()) {
					Dz edge = edges.h;
					eP other = edge.L(self);
					if (other == self) {
						continue;
					}

					Def graph = context.d();
					DDj otherInfo = graph.Al(other);
					double edgeLength = graph.Au(edge).am();
					int grade = attractionGrade;
					DDj otherParent = otherInfo.hy();
					if (parent != otherParent) {
						edgeLength *= groupFactor;
						grade = groupGrade;
						if (node.hz() || otherInfo.hz()) {
							bool related = false;
							for (DDj ancestor = otherInfo.hy(); ancestor != null; ancestor = ancestor.hy()) {
								if (ancestor == node) {
									related = true;
									break;
								}
							}
							if (!related) {
								for (DDj ancestor = parent; ancestor != null; ancestor = ancestor.hy()) {
									if (ancestor == otherInfo) {
										related = true;
										break;
									}
								}
							}
							if (related) {
								continue;
							}
						}
					}

					DDu otherPosition = otherInfo.h0();
					double dx = otherPosition.ex() - position.ex();
					double dy = otherPosition.ez() - position.ez();
					double dz = otherPosition.e1() - position.e1();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);

					if (distance < 0.001) {
						// protect against division by zero below
						continue;
					}

					if (edgeLength == 0d) {
						edgeLength = 0.001;
					}

					double weight;
					switch (grade) {
						case 2:
							weight = distance / (edgeLength * edgeLength);
							break;
						case 1:
							weight = 1d / edgeLength;
							break;
						default:
							weight = Math.Pow(distance / edgeLength, attractionGrade) / distance;
							break;
					}

					force.ST(dx * weight, dy * weight, dz * weight);
				}

				return force;
			}
		}

	}
}
