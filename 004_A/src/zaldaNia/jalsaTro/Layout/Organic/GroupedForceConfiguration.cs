/*
 * Configures a particle layout engine so that nodes nested in group nodes are kept near and inside
 * their groups. Configure runs the base setup, switches off the engine's default forces, and
 * registers one shared GroupForces instance's initializer, updater and finalizer together with a
 * containment force and a group attraction force. The initializer builds a Grouping from the
 * graph, flags group particles, links each nested particle to its parent group particle, and sizes
 * every unpinned group's radius and extent from its children. During the run the updater blends
 * group radii towards their children's bounds, and the finalizer disposes the grouping. The
 * containment, repulsion and edge attraction forces all read the parent links, radii and extents
 * these handlers set up.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Layout;

namespace zaldaNia.jalsaTro.Layout.Organic {
	/// <summary> Force configuration that keeps the children of group nodes inside
	/// their groups.</summary>
	internal sealed partial class GroupedForceConfiguration : ForceConfiguration {
		public override void Configure(ParticleLayoutEngine engine) {
			base.Configure(engine);
			((IForceSettings) engine).DefaultForcesEnabled = false;
			// One GroupForces instance backs the initializer, updater, finalizer and attraction
			// force, so they all see the same grouping that the initializer creates.
			GroupForces groupForces = new GroupForces();
			engine.AddInitializer(groupForces.Initializer);
			engine.AddUpdater(groupForces.Updater);
			engine.AddFinalizer(groupForces.Finalizer);
			// The containment force keeps no state; it only reads the parent links and extents
			// that the group initializer writes into the particles.
			engine.AddForce(new ScaledForce(new GroupContainmentForce(), ScaledForce.DefaultMode, 0d, 200d));
			engine.AddForce(new ScaledForce(groupForces.GroupAttraction, ScaledForce.DefaultMode, 0d, 200d));
		}

		internal override IForce CreateAttractionForce() {
			return new EdgeAttractionForce();
		}

		internal override IForce CreateRepulsionForce() {
			return new NodeRepulsionForce();
		}

		public override int RepulsionExponent {
			get {
				// The cast expects the wrapped inner force to be the NodeRepulsionForce that
				// CreateRepulsionForce creates; any other type throws InvalidCastException.
				return ((NodeRepulsionForce) repulsionForce.GetInnerForce()).Exponent;
			}
			set {
				((NodeRepulsionForce) repulsionForce.GetInnerForce()).Exponent = value;
			}
		}

		public override int AttractionExponent {
			get {
				// Same pattern as RepulsionExponent: the inner force must be the
				// EdgeAttractionForce from CreateAttractionForce, or the cast throws.
				return ((EdgeAttractionForce) attractionForce.GetInnerForce()).Exponent;
			}
			set {
				((EdgeAttractionForce) attractionForce.GetInnerForce()).Exponent = value;
			}
		}

		public GroupedForceConfiguration() {
		}

		/// <summary> Returns whether <paramref name="ancestor"/> is one of the parents of
		/// <paramref name="particle"/>.</summary>
		private static bool IsAncestor(Particle ancestor, Particle particle) {
			// The walk starts at the particle's own parent, so a particle is never its own
			// ancestor, and it stops at the first particle without a parent. Example: for the
			// chain c, g1, g2, IsAncestor(g2, c) checks g1 and then g2, and returns true.
			for (Particle parent = particle.GetParent(); parent != null; parent = parent.GetParent()) {
				if (parent == ancestor) {
					return true;
				}
			}
			return false;
		}

		internal sealed partial class GroupForces {
			/// <summary>
			/// This stays null until the initializer finds a grouped graph, and the finalizer sets
			/// it back to null; the updater and the attraction force skip their work while it is
			/// null.
			/// </summary>
			internal Grouping grouping;
			internal IParticleHandler updater;
			internal IParticleHandler initializer;
			internal IForce groupAttraction;

			public GroupForces() {
				updater = new GroupSizeUpdater(this);
				initializer = new GroupInitializer(this);
				groupAttraction = new GroupAttractionForce(this);
			}

			public IParticleHandler Updater {
				get {
					return updater;
				}
			}

			public IParticleHandler Initializer {
				get {
					return initializer;
				}
			}

			public IForce GroupAttraction {
				get {
					return groupAttraction;
				}
			}

			public IParticleHandler Finalizer {
				get {
					// Each read returns a new disposer, but all of them share this owner, so
					// whichever one runs clears the grouping for every handler.
					return new GroupDisposer(this);
				}
			}

			private sealed class GroupDisposer : IParticleHandler {
				private readonly GroupForces owner;

				public GroupDisposer(GroupForces owner) {
					this.owner = owner;
				}

				public void Handle(ForceContext context, MutableParticleSystem system) {
					// The null check makes a second finalize, or a finalize after an ungrouped
					// run, do nothing.
					if (owner.grouping != null) {
						owner.grouping.Dispose();
						owner.grouping = null;
					}
				}
			}

			/// <summary> Pulls the children of a group node towards the group.</summary>
			internal sealed class GroupAttractionForce : IForce {
				private readonly GroupForces owner;

				/// <summary>
				/// Only a group particle gets a contribution: a vector towards each child, added to
				/// the incoming force. A non-group particle, or any particle when no grouping
				/// exists, gets the force back unchanged.
				/// </summary>
				public Vector Calculate(Particle particle, ForceContext context, ForceVector force) {
					Grouping grouping = owner.grouping;
					Node node = particle.GetNode();
					if (grouping != null && grouping.IsGroupNode(node)) {
						Vector position = particle.GetPosition();
						ParticleSystem system = context.GetParticleSystem();
						double radius = particle.GetRadius();
						for (ListCell cell = grouping.GetChildren(node).FirstCell; cell != null; cell = cell.Succ()) {
							Node child = (Node) cell.Info;
							Vector childPosition = system.GetParticle(child).GetPosition();
							double dx = childPosition.X() - position.X();
							double dy = childPosition.Y() - position.Y();
							double dz = childPosition.Z() - position.Z();
							double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
							// A child that sits on the group's centre has no direction, so it adds
							// nothing.
							if (distance < 0.001) {
								continue;
							}
							// With exponent 1 the factor is 1/radius, so each child adds its
							// offset scaled by 1/radius. Example: radius 50 and a child 100 units
							// away along x add (2, 0, 0). A zero radius is replaced by 0.001 to
							// avoid dividing by zero.
							int exponent = 1;
							if (radius == 0d) {
								radius = 0.001;
							}
							double factor;
							switch (exponent) {
							case 2:
								factor = distance / (radius * radius);
								break;
							case 1:
								factor = 1d / radius;
								break;
							default:
								factor = Math.Pow(distance / radius, exponent) / distance;
								break;
							}
							force.Add(dx * factor, dy * factor, dz * factor);
						}
					}
					return force;
				}

				internal GroupAttractionForce(GroupForces owner) {
					this.owner = owner;
				}
			}

			/// <summary> Adapts the radius of each group node to the extent of its children.</summary>
			internal sealed class GroupSizeUpdater : IParticleHandler {
				private readonly GroupForces owner;

				/// <summary>
				/// Each unpinned group moves its radius 60% of the way towards half the largest
				/// side of its children's bounding box, with a floor of 50. Example: old radius 100
				/// and children spanning 0 to 300 on x give a size of 150 and a new radius of
				/// 0.4*100 + 0.6*150 = 130.
				/// </summary>
				public void Handle(ForceContext context, MutableParticleSystem system) {
					Grouping grouping = owner.grouping;
					if (grouping == null) {
						return;
					}
					for (ListCell cell = owner.groupDescendants.LastCell; cell != null; cell = cell.Pred()) {
						Node node = (Node) cell.Info;
						// Plain nodes in the descendant list are skipped, and pinned groups keep
						// their radius.
						if (!grouping.IsGroupNode(node) || system.GetParticle(node).IsPinned()) {
							continue;
						}
						NodeList children = grouping.GetChildren(node);
						// The extremes start at the opposite limits so the first child sets them.
						// A group with no children gets MinValue - MaxValue, which is negative
						// infinity, and the floor of 50 then makes its size 50.
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (ListCell childCell = children.FirstCell; childCell != null; childCell = childCell.Succ()) {
							Particle child = system.GetParticle((Node) childCell.Info);
							double x = child.GetX();
							double y = child.GetY();
							double z = child.GetZ();
							double childRadius = child.GetRadius();
							minX = Math.Min(minX, x - childRadius);
							maxX = Math.Max(maxX, x + childRadius);
							minY = Math.Min(minY, y - childRadius);
							maxY = Math.Max(maxY, y + childRadius);
							minZ = Math.Min(minZ, z - childRadius);
							maxZ = Math.Max(maxZ, z + childRadius);
						}
						MutableParticleSystem.WritableParticle group = system.GetWritableParticle(node);
						double size = (maxX - minX) / 2d;
						size = Math.Max(size, (maxY - minY) / 2d);
						size = Math.Max(size, (maxZ - minZ) / 2d);
						size = Math.Max(50d, size);
						group.SetRadius(group.GetRadius() * 0.4 + size * 0.6);
					}
				}

				internal GroupSizeUpdater(GroupForces owner) {
					this.owner = owner;
				}
			}

			/// <summary> Sets up the group structure and the initial group sizes.</summary>
			internal sealed class GroupInitializer : IParticleHandler {
				private readonly GroupForces owner;

				/// <summary>
				/// Both fields are cleared first, so an ungrouped graph never keeps the grouping of
				/// an earlier run.
				/// </summary>
				public void Handle(ForceContext context, MutableParticleSystem system) {
					owner.grouping = null;
					owner.groupDescendants = null;
					LayoutGraph graph = system.GetGraph();
					if (!Grouping.IsGrouped(graph)) {
						return;
					}
					Grouping grouping = new Grouping(graph);
					owner.grouping = grouping;
					for (INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next()) {
						Node node = nc.Node;
						MutableParticleSystem.WritableParticle particle = system.GetWritableParticle(node);
						if (grouping.IsGroupNode(node)) {
							particle.SetGroup(true);
						}
						// Children of the grouping root get no parent particle, so top-level nodes
						// are never pulled by the containment force.
						if (grouping.GetParentNode(node) != grouping.Root) {
							particle.SetParent(system.GetParticle(grouping.GetParentNode(node)));
						}
					}
					owner.groupDescendants = grouping.GetDescendants(grouping.Root);
					// This is the mean of the preferred edge length and node distance. Example: 40
					// and 20 give 30.
					double distance = context.GetPreferredEdgeLength() * 0.5 + context.GetPreferredNodeDistance() * 0.5;
					for (ListCell cell = owner.groupDescendants.LastCell; cell != null; cell = cell.Pred()) {
						Node node = (Node) cell.Info;
						if (!grouping.IsGroupNode(node) || system.GetParticle(node).IsPinned()) {
							continue;
						}
						double area = 0d;
						NodeList children = grouping.GetChildren(node);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (ListCell childCell = children.FirstCell; childCell != null; childCell = childCell.Succ()) {
							Particle child = system.GetParticle((Node) childCell.Info);
							double childRadius = child.GetRadius();
							// Each child adds 3r² to the area estimate.
							area += childRadius * childRadius * 3d;
							double x = child.GetX();
							double y = child.GetY();
							double z = child.GetZ();
							minX = Math.Min(minX, x - childRadius);
							maxX = Math.Max(maxX, x + childRadius);
							minY = Math.Min(minY, y - childRadius);
							maxY = Math.Max(maxY, y + childRadius);
							minZ = Math.Min(minZ, z - childRadius);
							maxZ = Math.Max(maxZ, z + childRadius);
						}
						// Dividing by count + 1 keeps a childless group from dividing by zero: its
						// area is 0, so its extent comes out as exactly distance before the 0.9
						// factor. Example with two children of radius 10 and distance 30: area
						// 600, 600/3 = 200, (14.14 + 27)² = 1692.7, sqrt(1692.7*2)*0.5 + 30 =
						// 59.09, so the stored extent is 53.18.
						double averageSize = area / (children.Count + 1);
						averageSize = Math.Sqrt(averageSize) + distance * 0.9;
						averageSize *= averageSize;
						double extent = Math.Sqrt(averageSize * children.Count) * 0.5 + distance;
						MutableParticleSystem.WritableParticle group = system.GetWritableParticle(node);
						group.SetExtent(extent * 0.9);
						double size = (maxX - minX) / 2d;
						size = Math.Max(size, (maxY - minY) / 2d);
						size = Math.Max(size, (maxZ - minZ) / 2d);
						size = Math.Max(50d, size);
						// Unlike the updater, this sets the radius directly to the bounding size
						// without blending with the old value.
						group.SetRadius(size);
					}
				}

				internal GroupInitializer(GroupForces owner) {
					this.owner = owner;
				}
			}
		}

		/// <summary> Pulls a node back into its parent group when it leaves it.</summary>
		internal sealed class GroupContainmentForce : IForce {
			/// <summary>
			/// A particle with an unpinned parent that lies more than half the parent's extent from
			/// the parent's centre is pulled towards that centre. With exponent 1 the strength is
			/// overlap/halfExtent. Example: extent 100 and distance 70 give an overlap of 20 and a
			/// strength of 20/50 = 0.4.
			/// </summary>
			public Vector Calculate(Particle particle, ForceContext context, ForceVector force) {
				Particle parent = particle.GetParent();
				if (parent != null) {
					// A pinned parent exerts no containment, so its children can move freely.
					if (parent.IsPinned()) {
						return force;
					}
					Vector position = particle.GetPosition();
					Vector parentPosition = parent.GetPosition();
					double dx = parentPosition.X() - position.X();
					double dy = parentPosition.Y() - position.Y();
					double dz = parentPosition.Z() - position.Z();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					double overlap = distance - parent.GetExtent() * 0.5;
					if (overlap < 0.001) {
						return force;
					}
					double halfExtent = parent.GetExtent() * 0.5;
					int exponent = 1;
					if (halfExtent == 0d) {
						halfExtent = 0.001;
					}
					double factor;
					switch (exponent) {
					case 2:
						factor = overlap * overlap / (halfExtent * halfExtent * distance);
						break;
					case 1:
						factor = overlap / (halfExtent * distance);
						break;
					default:
						factor = Math.Pow(overlap / halfExtent, exponent) / distance;
						break;
					}
					// Groups whose radius exceeds their extent pull harder by sqrt(radius/extent).
					// Example: radius 200 and extent 50 double the factor.
					if (parent.GetRadius() > parent.GetExtent()) {
						factor *= Math.Sqrt(parent.GetRadius() / parent.GetExtent());
					}
					force.Append(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}

			public GroupContainmentForce() {
			}
		}

		/// <summary> Pushes nodes apart that are not nested in each other.</summary>
		internal sealed class NodeRepulsionForce : IForce {
			public int Exponent {
				get {
					return exponent;
				}
				set {
					exponent = value;
				}
			}

			/// <summary>
			/// Every other node of the graph is visited, so one call costs time linear in the node
			/// count. The push runs from the other node towards this one, which drives them apart.
			/// Pinned nodes, coincident nodes and nodes nested in one another are skipped, so a
			/// group never pushes out its own members.
			/// </summary>
			public Vector Calculate(Particle particle, ForceContext context, ForceVector force) {
				Node node = particle.GetNode();
				Vector position = particle.GetPosition();
				ParticleSystem system = context.GetParticleSystem();
				double radius = particle.GetRadius();
				for (INodeCursor nc = system.GetGraph().GetNodeCursor(); nc.Ok; nc.Next()) {
					Node otherNode = nc.Node;
					if (otherNode == node) {
						continue;
					}
					Particle other = system.GetParticle(otherNode);
					if (other.IsPinned()) {
						continue;
					}
					if (IsAncestor(particle, other)) {
						continue;
					}
					if (IsAncestor(other, particle)) {
						continue;
					}
					Vector otherPosition = other.GetPosition();
					double dx = position.X() - otherPosition.X();
					double dy = position.Y() - otherPosition.Y();
					double dz = position.Z() - otherPosition.Z();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (distance == 0d) {
						continue;
					}
					double otherRadius = other.GetRadius();
					// The gap is the free space between the two circles, with a floor of 0.001 so
					// that overlapping nodes get a large but finite push.
					double gap = Math.Max(distance - (radius + otherRadius), 0.001);
					double preferredDistance = context.GetPreferredNodeDistance();
					double factor;
					switch (exponent) {
					case 2:
						// With the default exponent 2 the strength is p²/gap². Example: preferred
						// distance 20, radii 10 and 10, and distance 30 give a gap of 10 and a
						// strength of 400/100 = 4.
						factor = preferredDistance * preferredDistance / (gap * gap * distance);
						break;
					case 1:
						factor = preferredDistance / (gap * distance);
						break;
					default:
						factor = Math.Pow(preferredDistance / gap, exponent) / distance;
						break;
					}
					force.Add(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}

			/// <summary>
			/// This is the exponent the RepulsionExponent property reads and writes.
			/// </summary>
			private int exponent = 2;

			public NodeRepulsionForce() {
			}
		}

		/// <summary> Pulls the end nodes of each edge towards each other.</summary>
		internal sealed class EdgeAttractionForce : IForce {
			public int Exponent {
				get {
					return exponent;
				}
				set {
					exponent = value;
				}
			}

			/// <summary>
			/// The incoming vector is reset first, so the result holds only this particle's edge
			/// pulls. Each edge pulls towards its other end with strength distance/length at
			/// exponent 1. Example: a spring length of 40 and a distance of 80 give 2.
			/// </summary>
			public Vector Calculate(Particle particle, ForceContext context, ForceVector force) {
				Node node = particle.GetNode();
				Vector position = particle.GetPosition();
				Particle parent = particle.GetParent();
				force.Reset();
				for (IEdgeCursor ec = node.Edges; ec.Ok; ec.Next()) {
					Edge edge = ec.Edge;
					Node otherNode = edge.Opposite(node);
					// Self-loops give no direction and are skipped.
					if (otherNode == node) {
						continue;
					}
					ParticleSystem system = context.GetParticleSystem();
					Particle other = system.GetParticle(otherNode);
					double length = system.GetSpring(edge).GetLength();
					int currentExponent = exponent;
					// When the end nodes have different parents, the spring length is scaled by
					// interGroupLengthFactor and interGroupExponent is used instead. An edge
					// between a node and one of its own ancestors is ignored entirely.
					if (parent != other.GetParent()) {
						length *= interGroupLengthFactor;
						currentExponent = interGroupExponent;
						if (particle.HasParent() || other.HasParent()) {
							if (IsAncestor(particle, other) || IsAncestor(other, particle)) {
								continue;
							}
						}
					}
					Vector otherPosition = other.GetPosition();
					double dx = otherPosition.X() - position.X();
					double dy = otherPosition.Y() - position.Y();
					double dz = otherPosition.Z() - position.Z();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (distance < 0.001) {
						continue;
					}
					if (length == 0d) {
						length = 0.001;
					}
					double factor;
					switch (currentExponent) {
					case 2:
						// At exponent 2 the strength is distance²/length², so a pull at twice the
						// spring length is 4.
						factor = distance / (length * length);
						break;
					case 1:
						factor = 1d / length;
						break;
					default:
						factor = Math.Pow(distance / length, currentExponent) / distance;
						break;
					}
					force.Add(dx * factor, dy * factor, dz * factor);
				}
				return force;
			}

			private int exponent = 1;
			private int interGroupExponent = 1;
			private double interGroupLengthFactor = 1d;

			public EdgeAttractionForce() {
			}
		}
	}
}
