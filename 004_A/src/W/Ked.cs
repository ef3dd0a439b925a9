/*
 * Keeps a layout in step with graph changes, and moves or confines node positions. Ked turns each
 * graph event into a command that it hands to the layouter; when those commands run they update or
 * synchronize the copy graph and raise a value for the neighbors of the changed elements. The Kea
 * subclasses move each node's center toward a target read from the layouter's info object, either
 * in one jump (Ogp) or in capped steps (Ogn). Keg scales and shifts node centers so that they fit
 * a rectangle, and Kez.x puts components back from stored data, turning each toward its neighbors
 * outside it.
 */
using System;


namespace W {
	/// <summary>
	/// Work is deferred: XD never touches the graph itself but queues a KHw command on the
	/// layouter, and each command's Ya does the change later.
	/// </summary>
	internal sealed class Ked : Bp {
		private KHv layouter;
		private aB graph;
		
		/// <summary>
		/// Both arguments must be non-null; layouter is checked first.
		/// </summary>
		public Ked(KHv layouter, aB graph) {
			if (layouter == null) {
				throw new ArgumentNullException("layouter must not be null");
			}
			if (graph == null) {
				throw new ArgumentNullException(
					"graph must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}

		public void XD(lT graphEvent) {
			switch (graphEvent.a) {
			case lJ.U:
				QueueNodeUpdate((sH) graphEvent.t);
				break;
			case lJ.W:
			case lJ.I:
				QueueEdgeUpdate((Kz) graphEvent.t);
				break;
			case lJ.T:
				QueueNodeSync((sH) graphEvent.t);
				break;
			case lJ.r:
				QueueEdgeSync((Kz) graphEvent.t);
				break;
			}
		}
		
		protected void QueueEdgeSync(Kz edge) {
			layouter.a(new Ked.EdgeSyncCommand(this, edge));
		}
		
		/// <summary>
		/// Both endpoints of the original edge get their neighbors raised, so the neighbors of
		/// either end feel the change.
		/// </summary>
		protected void SyncEdge(Kz copy, Kz original) {
			graph.g(copy);
			UpdateNeighbors(original.F);
			UpdateNeighbors(original.j);
		}
		
		protected void QueueNodeSync(sH node) {
			layouter.a(new Ked.NodeSyncCommand(this, node));
		}
		
		/// <summary>
		/// Only the neighbors of the original node are raised, not the node itself.
		/// </summary>
		protected void SyncNode(sH copy, sH original) {
			graph.q(copy);
			UpdateNeighbors(original);
		}

		protected void QueueEdgeUpdate(Kz edge) {
			layouter.a(new Ked.EdgeUpdateCommand(this, edge));
		}
		
		protected void QueueNodeUpdate(sH node) {
			layouter.a(new Ked.NodeUpdateCommand(this, node));
		}

		/// <summary>
		/// Each neighbor's new value is its current h6 plus 0.5, capped at 1. For example, 0.3
		/// becomes 0.8 and 0.7 becomes 1.0; a neighbor without info starts from 0 and gets 0.5.
		/// </summary>
		protected void UpdateNeighbors(sH node) {
			sc neighbors = node.JC();
			while (neighbors.W) {
				sH neighbor = neighbors.I;
				double value = 0d;
				Kie info = layouter.a((object) neighbor);
				if (info != null) {
					value = info.h6();
				}
				layouter.h().Ys(neighbor, Math.Min(1d, value + 0.5));
				neighbors.V();
			}
		}

		private sealed class EdgeSyncCommand : KHw {
			private readonly Kz edge;
			private readonly Ked owner;
			public EdgeSyncCommand(Ked owner, Kz edge) {
				this.owner = owner;
				this.edge = edge;
			}
			
			/// <summary>
			/// Nothing is synced when graph.r finds no copy, or when graph.Hn(copy) is false.
			/// </summary>
			public void Ya() {
				Kz copy = owner.graph.r(edge);
				if (copy == null) {
					return;
				}
				if (!owner.graph.Hn(copy)) {
					return;
				}
				owner.SyncEdge(copy, edge);
			}
		}
		private sealed class NodeSyncCommand : KHw {
			private readonly sH node;
			private readonly Ked owner;
			public NodeSyncCommand(Ked owner, sH node) {
				this.owner = owner;
				this.node = node;
			}
			
			/// <summary>
			/// A node with no copy in graph.y is skipped without any error.
			/// </summary>
			public void Ya() {
				sH copy = owner.graph.y((object) node);
				if (copy == null) {
					return;
				}
				owner.SyncNode(copy, node);
			}
		}
		private sealed class EdgeUpdateCommand : KHw {
			private readonly Kz edge;
			private readonly Ked owner;
			public EdgeUpdateCommand(Ked owner, Kz edge) {
				this.owner = owner;
				this.edge = edge;
			}
			
			public void Ya() {
				owner.graph.o((object) edge);
			}
		}
		private sealed class NodeUpdateCommand : KHw {
			private readonly sH node;
			private readonly Ked owner;
			public NodeUpdateCommand(Ked owner, sH node) {
				this.owner = owner;
				this.node = node;
			}
			
			public void Ya() {
				owner.graph.P(node);
			}
		}
	}
	/// <summary>
	/// Holds the layouter and graph that both subclasses read; the constructor rejects a null graph
	/// before it checks the layouter.
	/// </summary>
	internal abstract class Kea {
		protected KHv y;
		protected sv cet;
		internal static byte[] on;
		protected Kea(KHv layouter, sv graph) {
			if (graph == null) {
				throw new ArgumentException("LayoutGraph must not be null");
			}
			if (layouter == null) {
				throw new ArgumentException("Layouter must not be null");
			}
			y = layouter;
			cet = graph;
		}

		public sealed class Ogp : Kea {
			public Ogp(KHv layouter, sv graph) : base(layouter, graph) {
			}
			
			public void d() {
				sB cursor;
				HJ layout;
				// For an aB, nodes are walked in its original graph a while positions are written
				// to its layout k; any other graph serves as both.
				if (cet is aB) {
					Ho original = ((aB) cet).a;
					layout = ((aB) cet).k;
					cursor = original.HX();
				} else {
					cursor = cet.HX();
					layout = cet;
				}
				while (cursor.g) {
					object node = cursor.Y();
					Kie info = y.a(node);
					if (info != null) {
						iJ layoutInfo = layout.HV(node);
						double height = layoutInfo.c;
						double width = layoutInfo.I;
						layoutInfo.a(info.h1() - width / 2d, info.h2() - height / 2d);
					}
				}
			}
		}
		public sealed class Ogn : Kea {
			public Ogn(KHv layouter, sv graph) : base(layouter, graph) {
			}
			
			/// <summary>
			/// Moves each node's center along the straight line to its target by min(maxDistance,
			/// distance * factor) and returns the largest such step, or 0 if no node moved. For
			/// example, distance 10, factor 0.3 and maxDistance 2 give a step of 2.
			/// </summary>
			public double d(double maxDistance, double factor) {
				double maxMove = 0d;
				sB cursor;
				HJ layout;
				if (cet is aB) {
					Ho original = ((aB) cet).a;
					layout = ((aB) cet).k;
					cursor = original.HX();
				} else {
					cursor = cet.HX();
					layout = cet;
				}
				while (cursor.g) {
					object node = cursor.Y();
					Kie info = y.a(node);
					if (info == null) {
						continue;
					}
					iJ layoutInfo = layout.HV(node);
					double centerX = layoutInfo.d + layoutInfo.I / 2d;
					double centerY = layoutInfo.V + layoutInfo.c / 2d;
					double targetX = info.h1();
					double targetY = info.h2();
					double dx = targetX - centerX;
					double dy = targetY - centerY;
					double distance = Convert.ToDouble(Math.Sqrt(dx * dx + dy * dy));
					// Nodes within 1.5 of their target are left alone and do not count toward the
					// returned value.
					if (distance > 1.5) {
						double step = Math.Min(maxDistance, distance * factor);
						maxMove = Math.Max(maxMove, step);
						// The step is split along the unit direction (dx and dy over distance),
						// and half the size is subtracted again to turn the new center into a
						// corner position.
						double newX = centerX + step * dx / distance - layoutInfo.I / 2d;
						double newY = centerY + step * dy / distance - layoutInfo.c / 2d;
						layoutInfo.a(newX, newY);
					}
				}
				return maxMove;
			}
		}
	}
	/// <summary>
	/// Every setter ignores its value and every getter returns the default (null, false or 0), so a
	/// subclass overrides just the keys it needs.
	/// </summary>
	public abstract class Kev : si {
		public virtual void V(object key, object value) {
		}

		public virtual object D(object key) {
			return null;
		}
		
		public virtual void i(object key, bool value) {
		}
		
		public virtual bool C(object key) {
			return false;
		}

		public virtual void k(object key, double value) {
		}
		
		public virtual double f(object key) {
			return 0d;
		}
		
		public virtual void T(object key, int value) {
		}
		
		public virtual int U(object key) {
			return 0;
		}
		protected Kev() {
		}
	}
	/// <summary>
	/// Fits node centers into the bounds rectangle by shrinking them toward their own middle and
	/// then shifting them.
	/// </summary>
	internal sealed class Keg : KiK {
		private KM.OX bounds;
		public Keg(KM.OX bounds) {
			this.bounds = bounds;
		}
		
		/// <summary>
		/// Nodes whose h9 equals exactly 1.0 are handed to the iw instance through pH before w
		/// runs, and hider.x() is called after it; the two calls must stay paired around w.
		/// </summary>
		public void Xn(Kis context, Kic layout) {
			sv graph = layout.@do();
			iw hider = new iw(graph);
			ss selected = new ss();
			sc nodes = graph.S();
			while (nodes.W) {
				sH node = nodes.I;
				if (layout.bO(node).h9() == 1.0) {
					selected.Add(node);
				}
				nodes.V();
			}
			hider.pH(selected);
			w(context, layout);
			hider.x();
		}
		
		internal void w(Kis context, Kic layout) {
			sv graph = layout.@do();
			// Returns at once when graph.l is 0, so u is never reached through w for an empty
			// graph.
			if (graph.l == 0) {
				return;
			}
			sc nodes = graph.S();
			while (nodes.W) {
				Kic.OnT nodeLayout = layout.bO(nodes.I);
				// If any single node is wider or taller than the bounds, nothing is changed at
				// all.
				if (nodeLayout.h5() > bounds.Q || nodeLayout.h4() > bounds.p) {
					return;
				}
				nodes.V();
			}
			// The box spans node centers only, so node sizes play no part in its width or height.
			KM box = u(context, layout);
			double halfWidth = bounds.Q / 2d;
			double halfHeight = bounds.p / 2d;
			double centerX = box.k + ((KM.OX) box).Q / 2d;
			double centerY = box.F + ((KM.OX) box).p / 2d;
			double scaleX = 1d;
			double scaleY = 1d;
			sc scaled = graph.S();
			while (scaled.W) {
				Kic.OnT nodeLayout = layout.bO(scaled.I);
				double distanceX = Convert.ToDouble(Math.Abs(centerX - nodeLayout.h1()));
				double distanceY = Convert.ToDouble(Math.Abs(centerY - nodeLayout.h2()));
				double spaceX = halfWidth - nodeLayout.h5() / 2d;
				double spaceY = halfHeight - nodeLayout.h4() / 2d;
				// The factor is the space left for the node's half size divided by its distance
				// from the middle. With bounds width 100, a node 20 wide and 80 away gives 40 / 80
				// = 0.5. A distance of 0 yields infinity when space is positive, which leaves the
				// factor as it is. The factor never rises above 1.
				scaleX = Math.Min(scaleX, spaceX / distanceX);
				scaleY = Math.Min(scaleY, spaceY / distanceY);
				scaled.V();
			}
			if (scaleX < 1d || scaleY < 1d) {
				f(context, layout, centerX, centerY, scaleX, scaleY);
			}
			KM moved = u(context, layout);
			// The shift moves the middle of the new center box onto the middle of the bounds.
			double dx = bounds.k + halfWidth - (moved.k + ((KM.OX) moved).Q / 2d);
			double dy = bounds.F + halfHeight - (moved.F + ((KM.OX) moved).p / 2d);
			// When bounds.T(moved) is true the nodes stay as scaled; otherwise every node is
			// shifted by dx and dy.
			if (bounds.T(moved)) {
				return;
			}
			sc translated = graph.S();
			while (translated.W) {
				sH node = translated.I;
				Kic.OnT nodeLayout = layout.bO(node);
				nodeLayout.g(nodeLayout.h1() + dx);
				nodeLayout.f(nodeLayout.h2() + dy);
				translated.V();
			}
		}
		
		/// <summary>
		/// With no nodes the min and max values stay at their start values, giving a box with a
		/// negative size.
		/// </summary>
		internal KM u(Kis context, Kic layout) {
			 double 
			minX = double.MaxValue,
			minY = double.MaxValue,
			maxX = double.MinValue,
			maxY = double.MinValue;
			sc nodes = layout.@do().S();
			while (nodes.W) {
				Kic.OnT nodeLayout = layout.bO(nodes.I);
				minX = Math.Min(minX, nodeLayout.h1());
				minY = Math.Min(minY, nodeLayout.h2());
				maxX = Math.Max(maxX, nodeLayout.h1());
				maxY = Math.Max(maxY, nodeLayout.h2());
				nodes.V();
			}
			return new KM.OX(minX, minY, maxX - minX, maxY - minY);
		}
		
		/// <summary>
		/// Each node's (h1, h2) point goes through a Kn built from J(center), R(scale) and J(minus
		/// center), and the result is written back with g and f.
		/// </summary>
		internal void f(Kis context, Kic layout, double centerX, double centerY, double scaleX, double scaleY) {
			sv graph = layout.@do();
			Kn transform = new Kn();
			sJ point = new sJ.JS();
			transform.J(centerX, centerY);
			transform.R(scaleX, scaleY);
			transform.J(-centerX, -centerY);
			sc nodes = graph.S();
			while (nodes.W) {
				sH node = nodes.I;
				Kic.OnT nodeLayout = layout.bO(node);
				point.G(nodeLayout.h1(), nodeLayout.h2());
				transform.U(point, point);
				nodeLayout.g(point.g);
				nodeLayout.f(point.d);
				nodes.V();
			}
		}
	}
	internal sealed partial class Kez {
		internal sv A;
		internal si ceu;
		internal iw cew;
		internal Kez(sv graph) {
			A = graph;
		}

		/// <summary>
		/// Component ids are index plus 1, so 0 in componentIds marks a node that belongs to no
		/// component.
		/// </summary>
		internal void x() {
			cew.x();
			int[] componentIds = new int[A.J];
			int index = 0;
			while (index < cev.Length) {
				ss component = cev[index];
				sc nodes = component.F();
				while (nodes.W) {
					sH node = nodes.I;
					componentIds[node.X] = index + 1;
					nodes.V();
				}
				index++;
			}
			int current = 0;
			while (current < cev.Length) {
				ss component = cev[current];
				sH representative = component.P();
				Ki center = A.L(representative);
				sQ original = (sQ) ceu.D(representative);
				KQ size = A.w(representative);
				 // The representative's corner and its offset from the stored position are taken
				 // before A.A and A.l below change that node.
				 double 
				left = center.w - size.J / 2d,
				top = center.u - size.R / 2d,
				originalX = original.ge,
				originalY = original.X,
				offsetX = left - originalX,
				offsetY = top - originalY;
				A.A(representative, original.gh, original.gf);
				A.l(representative, 0d, 0d);
				int componentId = componentIds[representative.X];
				double directionX = 0d;
				double directionY = 0d;
				sK edges = representative.K();
				while (edges.W) {
					Kz edge = edges.D;
					sH opposite = edge.g(representative);
					// Only edges to nodes of a different component, including ids of 0, add to the
					// direction; each adds a unit vector from that neighbor toward the center, and
					// zero-length vectors are skipped.
					if (componentIds[opposite.X] != componentId) {
						double vectorX = center.w - A.t(opposite);
						double vectorY = center.u - A.B(opposite);
						double length = Convert.ToDouble(Math.Sqrt(vectorX * vectorX + vectorY * vectorY));
						if (length > 0d) {
							vectorX /= length;
							vectorY /= length;
							directionX += vectorX;
							directionY += vectorY;
						}
					}
					edges.V();
				}
				// Rotation is skipped only when both direction components are zero.
				if (directionX != 0d || directionY != 0d) {
					double length = Convert.ToDouble(Math.Sqrt(directionX * directionX + directionY * directionY));
					directionX /= length;
					directionY /= length;
					// The normalized sum serves as cosine and sine, turning the component so that
					// it faces away from its outside neighbors.
					y(component.F(), directionX, directionY);
				}
				sc members = component.F();
				while (members.W) {
					sH member = members.I;
					// Every member, the representative included, is moved by the same offset after
					// the turn.
					A.t(member, offsetX, offsetY);
					members.V();
				}
				current++;
			}
			// The stored map is passed to A.OJ, and the working fields are cleared, so x is meant
			// to run once per set of components.
			A.OJ(ceu);
			l = null;
			cev = null;
			cew = null;
		}

		/// <summary>
		/// Turns each position about the origin: x' = x cos - y sin and y' = x sin + y cos. For
		/// example, cos 0 and sin 1 turn (2, 0) into (0, 2).
		/// </summary>
		internal void y(sc nodes, double cos, double sin) {
			nodes.k();
			while (nodes.W) {
				sH node = nodes.I;
				double px = A.t(node);
				double py = A.B(node);
				A.l(nodes.I, px * cos - sin * py, px * sin + cos * py);
				nodes.V();
			}
		}

		/// <summary>
		/// Each edge's endpoints are handled before the edge itself, and every element is passed to
		/// A.HW only when A.Hn is false for it, so an endpoint shared by several edges is passed
		/// once.
		/// </summary>
		internal void J(sK edges) {
			edges.k();
			while (edges.W) {
				Kz edge = edges.D;
				if (!A.Hn(edge.F)) {
					A.HW(edge.F);
				}
				if (!A.Hn(edge.j)) {
					A.HW(edge.j);
				}
				if (!A.Hn(edge)) {
					A.HW(edge);
				}
				edges.V();
			}
		}
	}
}
