/*
 * Defines five layout output restrictions (none, rectangle, circle, ellipse, aspect ratio) and the
 * helpers that apply them. Each restriction configures a restriction obstacle in a cage through
 * ky, and may pass its own bounds objects to the cage before and after layout through oH and ou.
 * BGB turns graph events into tasks queued on a layouter. The BGr classes move nodes to layouter
 * positions, and BGS scales and shifts node positions into a rectangle. BGG is a do-nothing base
 * for data providers, and BGF rotates node coordinates and re-adds edges.
 */
using System;

namespace M
{
	/// <summary>
	/// <para>
	/// Abstract base class for different output layout restrictions.
	/// </para>
	/// <para>
	/// The restrictions are: 
	/// <ul>
	/// <li>no restriction</li>
	/// <li>restrict layout to specified rectangle</li>
	/// <li>restrict layout to specified circle</li>
	/// <li>restrict the layout to a specified ellipse</li>
	/// <li>restrict the output layout to a given aspect ratio</li>
	/// </ul>
	/// </para>
	/// </summary>
	public abstract class BGa
	{
		/// <summary>
		/// Every subclass implements this by getting the cage's restriction obstacle from m and
		/// passing it its own parameters, so calling it again changes the same obstacle rather than
		/// adding another.
		/// </summary>
		internal abstract void ky(Bat cage);

		/// <summary>
		/// Does nothing by default; NoRestriction and AspectRatioRestriction keep this default, so
		/// only the three shape restrictions act here and in ou.
		/// </summary>
		internal virtual void oH(Bat cage, rH graph)
		{
		}

		internal virtual void ou(Bat cage, rH graph)
		{
		}

		/// <returns> 
		/// The cage's existing restriction obstacle, or a new one that is added to the cage if there is none.
		/// </returns>
		internal virtual BBx m(Bat cage)
		{
			// Returns the first BBx among the cage's obstacles; a new one is created and added
			// only when the scan finds none, so repeated calls share one obstacle.
			rt cursor = ((rW) cage.ab()).g();
			while (cursor.R)
			{
				Baj obstacle = (Baj) cursor.o();
				if ((object) obstacle is BBx)
				{
					return (BBx) (object) obstacle;
				}
			}
			BBx result = new BBx();
			cage.a((Baj) result);
			return result;
		}

		/// <summary>
		/// No restriction for the output layout.
		/// </summary>
		public static readonly BGa cbn = new NoRestriction();

		/// <summary>
		/// Restricts the layout of the represented graph to the specified rectangle.
		/// </summary>
		public static BGa a(double x, double y, double width, double height)
		{
			return new RectangleRestriction(x, y, width, height);
		}

		/// <summary>
		/// Restricts the layout of the represented graph to a circle given by <c>radius</c> and the specified
		/// center.
		/// </summary>
		public static BGa p(double centerX, double centerY, double radius)
		{
			// Passes centerX, radius, centerY in that order, which matches the constructor's
			// parameter order rather than this method's.
			return new CircleRestriction(centerX, radius, centerY);
		}

		/// <summary>
		/// Restricts the layout of the represented graph to an ellipse.
		/// </summary>
		public static BGa G(double x, double y, double width, double height)
		{
			return new EllipseRestriction(x, y, width, height);
		}

		/// <summary>
		/// Restricts the layout to the specified aspect ratio.
		/// </summary>
		public static BGa S(double ratio)
		{
			return new AspectRatioRestriction(ratio);
		}

		/// <summary>
		/// Only the nested classes can call this private constructor, so no type outside BGa can
		/// derive from it and the five nested kinds are the complete set.
		/// </summary>
		private BGa()
		{
		}

		private sealed class NoRestriction : BGa
		{
			public NoRestriction()
			{
			}

			internal override void ky(Bat cage)
			{
				// Sets no bounds; it calls x on the restriction obstacle that m finds or creates.
				m(cage).x();
			}

			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}

		private sealed class RectangleRestriction : BGa
		{
			/// <summary>
			/// Built once in the constructor and reused on every oH and ou call, so the cage always
			/// gets the same obstacle instance.
			/// </summary>
			private Ban boundsObstacle;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;

			public RectangleRestriction(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsObstacle = new BGS(new Bd.Ws(x, y, width, height));
			}

			internal override void ky(Bat cage)
			{
				m(cage).N(x, y, width, height);
			}

			/// <summary>
			/// The rectangle passes the same bounds obstacle to both G and K, while the circle and
			/// ellipse pass a separate shape obstacle to K.
			/// </summary>
			internal override void oH(Bat cage, rH graph)
			{
				cage.G(boundsObstacle);
				cage.K(boundsObstacle);
			}

			internal override void ou(Bat cage, rH graph)
			{
				// Undoes oH in the mirrored pairing: a takes what G took, and EF takes what K
				// took.
				cage.a(boundsObstacle);
				cage.EF(boundsObstacle);
			}

			public override string ToString()
			{
				object[] parts =
					{
						"Rectangular Cage OutputRestriction x:", x,
						" y:", y,
						" w:", width,
						" h:", height
					};
				return pI.W(parts, 'ϳ', 897);
			}
		}

		private sealed class CircleRestriction : BGa
		{
			private Ban boundsObstacle;
			private Ban shapeObstacle;
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;

			public CircleRestriction(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The bounds box is the square around the circle; for center (10, 20) and radius 5
				// it is x 5, y 15, width 10, height 10.
				boundsObstacle = new BGS(new Bd.Ws(centerX - radius, centerY - radius, radius * 2, radius * 2));
				// Radius is passed twice, as both radii of the Brv shape used for ellipses.
				shapeObstacle = new Brv(centerX, centerY, radius, radius);
			}

			internal override void ky(Bat cage)
			{
				m(cage).O(centerX, centerY, radius);
			}

			internal override void oH(Bat cage, rH graph)
			{
				cage.G(boundsObstacle);
				cage.K(shapeObstacle);
			}

			internal override void ou(Bat cage, rH graph)
			{
				cage.a(boundsObstacle);
				cage.EF(shapeObstacle);
			}

			public override string ToString()
			{
				object[] parts =
					{
						"Circular Cage OutputRestriction center x:", centerX,
						" center y:", centerY,
						" radius:", radius
					};
				return pI.W(parts, 'ŧ', 277);
			}
		}

		private sealed class EllipseRestriction : BGa
		{
			private Ban boundsObstacle;
			private Ban shapeObstacle;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;

			public EllipseRestriction(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsObstacle = new BGS(new Bd.Ws(x, y, width, height));
				// The shape is centered in the given box with half its sizes as radii; for x 0, y
				// 0, width 100, height 40 that is center (50, 20) and radii 50 and 20.
				shapeObstacle = new Brv(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}

			internal override void ky(Bat cage)
			{
				m(cage).V(x, y, width, height);
			}

			internal override void oH(Bat cage, rH graph)
			{
				cage.G(boundsObstacle);
				cage.K(shapeObstacle);
			}

			internal override void ou(Bat cage, rH graph)
			{
				cage.a(boundsObstacle);
				cage.EF(shapeObstacle);
			}

			public override string ToString()
			{
				object[] parts =
					{
						"Elliptical Cage OutputRestriction x:", x,
						" y:", y,
						" width:", width,
						" height:", height
					};
				return pI.W(parts, 'ǔ', 422);
			}
		}

		private sealed class AspectRatioRestriction : BGa
		{
			private readonly double ratio;

			public AspectRatioRestriction(double ratio)
			{
				this.ratio = ratio;
			}

			internal override void ky(Bat cage)
			{
				// Sets only the ratio on the obstacle and adds no bounds objects before or after
				// layout.
				m(cage).a(ratio);
			}

			public override string ToString()
			{
				return zx.R<object, object>("Aspect Ratio OutputRestriction ", ratio, 'ɳ', 'Ȃ');
			}
		}
	}

	internal sealed class BGB : qS
	{
		private BrG layouter;
		private LS graph;

		public BGB(BrG layouter, LS graph)
		{
			// Both arguments are checked here, so every queued task can use layouter and graph
			// without null checks.
			if (layouter == null)
			{
				throw new System.ArgumentNullException("layouter must not be null");
			}
			if (graph == null)
			{
				throw new System.ArgumentNullException("graph must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}

		public void FI(dL graphEvent)
		{
			// The default event type is handled like dH.e. Types not listed here are ignored.
			if (graphEvent.F == default(dH) || graphEvent.F == dH.e)
			{
				j((rF) graphEvent.w);
			}
			else if (graphEvent.F == dH.t || graphEvent.F == dH.b)
			{
				ko((Bz) graphEvent.w);
			}
			else if (graphEvent.F == dH.O)
			{
				ko((rF) graphEvent.w);
			}
			else if (graphEvent.F == dH.v)
			{
				kF((Bz) graphEvent.w);
			}
		}

		protected void kF(Bz edge)
		{
			// Every handler in this class only queues a BBI on the layouter; the graph is changed
			// later, when the layouter calls the task's ow.
			layouter.a((BBI) new EdgeSeparationTask(this, edge));
		}

		/// <summary>
		/// Calls V on the graph with the found edge, then runs kF on both ends of the original edge
		/// so their neighbors are passed on again.
		/// </summary>
		protected void ol(Bz other, Bz edge)
		{
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).V(other);
			kF(edge.R);
			kF(edge.m);
		}

		protected void ko(rF node)
		{
			layouter.a((BBI) new NodeSeparationTask(this, node));
		}

		protected void ol(rF other, rF node)
		{
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).N(other);
			// After N is called on the graph with the found node, only the original node's
			// neighbors are processed.
			kF(node);
		}

		protected void ko(Bz edge)
		{
			layouter.a((BBI) new EdgeUpdateTask(this, edge));
		}

		protected void j(rF node)
		{
			layouter.a((BBI) new NodeUpdateTask(this, node));
		}

		/// <summary>
		/// Walks the neighbors of the node and passes each one to the layouter's h() object with a
		/// value computed by v.
		/// </summary>
		protected void kF(rF node)
		{
			rG cursor = node.x();
			while (cursor.I)
			{
				rF neighbor = cursor.a;
				// Size stays 0 when the layouter holds no info for the neighbor, so that
				// neighbor's call becomes v(1, 0.5, ...).
				double size = 0;
				Baq info = layouter.a((object) neighbor);
				if (info != null)
				{
					size = info.h6();
				}
				layouter.h().oB(neighbor, v(1, size + 0.5, 693, 690));
				cursor.X();
			}
		}

		/// <summary>
		/// A table-driven state loop whose path depends on keyA, keyB and an attempt counter; its
		/// reachable results are Math.Log(value), Math.Cos(value) or a fixed constant, and it
		/// leaves only through state 9.
		/// </summary>
		internal static double h(double value, int keyA, int keyB)
		{
			double result = 0;
			int attempt = 0;
			byte[] startStates = vv.qt;
			char[] caseStates = zr.qH;
			char[] resumeStates = BSU.D;
			int[] retryStates = FF.sz.qA;
			int state = 3;
			while (true)
			{
				switch (state)
				{
					case 1:
						state = 11;
						break;
					case 2:
						state = retryStates[75] - 4251;
						break;
					case 3:
						switch (((keyB ^ keyA) - 7) ^ attempt)
						{
							case 0:
								state = caseStates[202] - 16633;
								break;
							case 1:
								state = 5;
								break;
							default:
								state = 10;
								break;
						}
						break;
					case 4:
						attempt = 0;
						state = 3;
						break;
					case 5:
						result = Math.Log(value);
						state = 11;
						break;
					case 6:
						state = 3;
						break;
					case 7:
						result = Math.Cos(value);
						state = 11;
						break;
					case 8:
						state = resumeStates[317] - 61666;
						break;
					case 9:
						return result;
					case 10:
						result = 6.996063513532553;
						state = resumeStates[317] - 61666;
						break;
					case 11:
						attempt++;
						state = retryStates[75] - 4251;
						break;
					default:
						state = startStates[538] - 241;
						break;
				}
			}
		}

		/// <summary>
		/// Same table-driven loop style as h; its reachable results are Math.Pow(first, second),
		/// Math.Min(first, second) or a fixed constant, and it leaves only through state 4.
		/// </summary>
		internal static double v(double first, double second, int keyA, int keyB)
		{
			double result = 0;
			int attempt = 0;
			byte[] startStates = BGq.WfT.qv;
			byte[] fallbackStates = UM.qO;
			byte[] alternateStates = vv.qt;
			int[] resumeStates = Mz.G;
			int state = startStates[26];
			while (true)
			{
				switch (state)
				{
					case 0:
						attempt = 0;
						state = startStates[26];
						break;
					case 1:
					case 3:
						result = 6.996063513532553;
						state = 2;
						break;
					case 2:
					case 8:
						LB.qY[12] = (char) (LB.qY[12] & keyA & 4);
						state = 4;
						break;
					case 4:
						return result;
					case 6:
						result = Math.Pow(first, second);
						state = 2;
						break;
					case 7:
						state = resumeStates[255] - 54644;
						break;
					case 9:
						state = 4;
						break;
					case 10:
						switch (((keyB ^ keyA) - 7) ^ attempt)
						{
							case 0:
								state = startStates[140];
								break;
							case 1:
								state = alternateStates[107] / 8;
								break;
							default:
								state = fallbackStates[23] - 6;
								break;
						}
						break;
					case 11:
						result = Math.Min(first, second);
						state = resumeStates[214] - 62738;
						break;
					default:
						state = 0;
						break;
				}
			}
		}

		private sealed class EdgeSeparationTask : BBI
		{
			private readonly Bz edge;
			private readonly BGB owner;

			public EdgeSeparationTask(BGB owner, Bz edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void ow()
			{
				// Nothing happens when graph.m gives no counterpart edge, or when graph.gy rejects
				// the counterpart.
				Bz other = owner.graph.m(edge);
				if (other == null)
				{
					return;
				}
				if (owner.graph.gy(other))
				{
					owner.ol(other, edge);
				}
			}
		}

		private sealed class NodeSeparationTask : BBI
		{
			private readonly rF node;
			private readonly BGB owner;

			public NodeSeparationTask(BGB owner, rF node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void ow()
			{
				// A missing counterpart node ends the task with no change.
				rF other = owner.graph.L(node);
				if (other == null)
				{
					return;
				}
				owner.ol(other, node);
			}
		}

		private sealed class EdgeUpdateTask : BBI
		{
			private readonly Bz edge;
			private readonly BGB owner;

			public EdgeUpdateTask(BGB owner, Bz edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void ow()
			{
				// Passes the edge to the graph's S when the task runs, not when the event arrives.
				owner.graph.S(edge);
			}
		}

		private sealed class NodeUpdateTask : BBI
		{
			private readonly rF node;
			private readonly BGB owner;

			public NodeUpdateTask(BGB owner, rF node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void ow()
			{
				// Passes the node to the graph's G when the task runs.
				owner.graph.G(node);
			}
		}
	}

	/// <summary>
	/// Base class for operations that move the nodes of a layout graph according to the positions
	/// held by a layouter.
	/// </summary>
	internal abstract class BGr
	{
		/// <summary>The layouter that provides the node positions.</summary>
		protected BrG r;

		/// <summary>The layout graph whose nodes are moved.</summary>
		protected rH M;

		protected BGr(BrG layouter, rH graph)
		{
			// The graph is checked before the layouter, so when both are null the message names
			// the graph. Both checks throw ArgumentException rather than ArgumentNullException.
			if (graph == null)
			{
				throw new System.ArgumentException("LayoutGraph must not be null");
			}
			if (layouter == null)
			{
				throw new System.ArgumentException("Layouter must not be null");
			}
			r = layouter;
			M = graph;
		}

		/// <summary>Centers each node that has a position in the layouter on that position.</summary>
		public sealed class Wff : BGr
		{
			public Wff(BrG layouter, rH graph) : base(layouter, graph)
			{
			}

			public void O()
			{
				rt cursor;
				SW layout;
				// For an LS, nodes come from its S collection and sizes from its m layout; any
				// other graph supplies both itself.
				if ((object) M is LS)
				{
					St nodes = ((LS) (object) M).S;
					layout = ((LS) (object) M).m;
					cursor = nodes.gF();
				}
				else
				{
					cursor = M.gF();
					layout = M;
				}
				while (cursor.R)
				{
					object node = cursor.o();
					// Nodes the layouter has no position for keep their place.
					Baq position = r.a(node);
					if (position == null)
					{
						continue;
					}
					GL shape = layout.gE(node);
					double height = shape.h;
					double width = shape.B;
					// Converts the target center to a top-left corner; a 20 by 10 node at position
					// (100, 50) is placed at (90, 45).
					shape.r(position.h1() - width / 2, position.h2() - height / 2);
				}
			}
		}

		/// <summary>
		/// Moves each node that has a position in the layouter toward that position and
		/// returns the largest distance a node was moved.
		/// </summary>
		public sealed class Wfq : BGr
		{
			public Wfq(BrG layouter, rH graph) : base(layouter, graph)
			{
			}

			/// <param name="maxStep">the largest distance a node may be moved.</param>
			/// <param name="factor">the fraction of the remaining distance a node is moved.</param>
			public double R(double maxStep, double factor)
			{
				// Uses the same node and layout selection as Wff.O.
				rt cursor;
				SW layout;
				if ((object) M is LS)
				{
					St nodes = ((LS) (object) M).S;
					layout = ((LS) (object) M).m;
					cursor = nodes.gF();
				}
				else
				{
					cursor = M.gF();
					layout = M;
				}
				// Starts at 0, so 0 is returned when no node moves.
				double largestMove = 0;
				while (cursor.R)
				{
					object node = cursor.o();
					Baq target = r.a(node);
					if (target == null)
					{
						continue;
					}
					GL shape = layout.gE(node);
					double centerX = shape.c + shape.B / 2;
					double centerY = shape.f + shape.h / 2;
					double targetX = target.h1();
					double targetY = target.h2();
					double dx = targetX - centerX;
					double dy = targetY - centerY;
					double distance = pI.B(dx * dx + dy * dy, 'Ü', 174);
					// Nodes whose computed distance is 1.5 or less, or NaN, stay put and do not
					// affect the returned value.
					if (!(distance > 1.5))
					{
						continue;
					}
					// The step is derived from maxStep and the fraction factor of the distance,
					// through BGB.v.
					double move = BGB.v(maxStep, distance * factor, 79, 72);
					largestMove = rF.ur.ux.M(largestMove, move, 540, 'Ɏ');
					// Moves the center along the unit direction toward the target, then subtracts
					// half the size to get the corner. With center (0, 0), target (30, 40),
					// distance 50 and a step of 10, the new center is (6, 8).
					double newX = centerX + move * dx / distance - shape.B / 2;
					double newY = centerY + move * dy / distance - shape.h / 2;
					shape.r(newX, newY);
				}
				return largestMove;
			}
		}
	}

	/// <summary>
	/// Do-nothing implementation of rS: setters discard their values and getters return null, false
	/// or 0, so subclasses override only what they use.
	/// </summary>
	public abstract class BGG : rS
	{
		public virtual void E(object key, object value)
		{
		}

		public virtual object I(object key)
		{
			return null;
		}

		public virtual void k(object node, bool value)
		{
		}

		public virtual bool z(object node)
		{
			return false;
		}

		public virtual void A(object node, double value)
		{
		}

		public virtual double v(object node)
		{
			return 0;
		}

		public virtual void D(object node, int value)
		{
		}

		public virtual int r(object node)
		{
			return 0;
		}

		protected BGG()
		{
		}
	}

	/// <summary>
	/// Obstacle that scales and shifts the nodes of a layout into a rectangular area.
	/// </summary>
	internal sealed class BGS : Ban
	{
		private Bd.Ws bounds;

		public BGS(Bd.Ws bounds)
		{
			this.bounds = bounds;
		}

		public void Fy(BaM context, Bae layout)
		{
			rH graph = layout.@do();
			// Nodes whose layout reports h9() == 1 are collected from the full graph first. G then
			// runs between the GI calls Mg and S, so whatever Mg changes is in effect only while G
			// runs.
			GI hider = new GI(graph);
			rr hidden = new rr();
			rG cursor = graph.Mg();
			while (cursor.I)
			{
				rF node = cursor.a;
				if (layout.XH(node).h9() == 1)
				{
					hidden.Add(node);
				}
				cursor.X();
			}
			hider.Mg(hidden);
			G(context, layout);
			hider.S();
		}

		internal void G(BaM context, Bae layout)
		{
			rH graph = layout.@do();
			// An empty graph returns here, which also keeps K from building a box from its
			// unchanged start values.
			if (((zaldaNia.jalsaTro.Algorithms.Graph) graph).l == 0)
			{
				return;
			}
			rG sizeCursor = graph.Mg();
			while (sizeCursor.I)
			{
				Bae.WVT node = layout.XH(sizeCursor.a);
				// If any single node is wider or taller than the bounds, the layout is left
				// untouched entirely, with no scaling and no shift.
				if (node.h5() > bounds.R || node.h4() > bounds.Y)
				{
					return;
				}
				sizeCursor.X();
			}
			// The box and its center are measured before scaling, and scaling in p is anchored at
			// that center.
			Bd box = K(context, layout);
			double halfWidth = bounds.R / 2;
			double halfHeight = bounds.Y / 2;
			double centerX = box.h + ((Bd.Ws) box).R / 2;
			double centerY = box.I + ((Bd.Ws) box).Y / 2;
			double scaleX = 1;
			double scaleY = 1;
			rG scaleCursor = graph.Mg();
			while (scaleCursor.I)
			{
				Bae.WVT node = layout.XH(scaleCursor.a);
				double distanceX = pI.B(centerX - node.h1(), 'ɩ', 538);
				double distanceY = pI.B(centerY - node.h2(), 'Ƙ', 491);
				// Room is the half-extent of the bounds less half the node's size; the scale
				// factors are built through BGB.v from each ratio of room to distance.
				double roomX = halfWidth - node.h5() / 2;
				double roomY = halfHeight - node.h4() / 2;
				scaleX = BGB.v(scaleX, roomX / distanceX, 590, 585);
				scaleY = BGB.v(scaleY, roomY / distanceY, 892, 891);
				scaleCursor.X();
			}
			// Positions are rescaled only when a factor dropped below its start value of 1.
			if (scaleX < 1 || scaleY < 1)
			{
				p(context, layout, centerX, centerY, scaleX, scaleY);
			}
			box = K(context, layout);
			// The box is measured again after scaling, and the shift moves its center onto the
			// center of the bounds. For bounds x 0, width 100 and a box center at 70, shiftX is 50
			// - 70 = -20.
			double shiftX = bounds.h + halfWidth - (box.h + ((Bd.Ws) box).R / 2);
			double shiftY = ((Bd) bounds).I + halfHeight - (box.I + ((Bd.Ws) box).Y / 2);
			// When bounds.D accepts the new box, no shift is applied.
			if (bounds.D(box))
			{
				return;
			}
			rG shiftCursor = graph.Mg();
			while (shiftCursor.I)
			{
				Bae.WVT node = layout.XH(shiftCursor.a);
				node.g(node.h1() + shiftX);
				node.f(node.h2() + shiftY);
				shiftCursor.X();
			}
		}

		internal Bd K(BaM context, Bae layout)
		{
			// Starts at the extreme double values so that the first node replaces them through the
			// BGB.v and M calls.
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			rG cursor = layout.@do().Mg();
			while (cursor.I)
			{
				Bae.WVT node = layout.XH(cursor.a);
				minX = BGB.v(minX, node.h1(), 162, 165);
				minY = BGB.v(minY, node.h2(), 63, 56);
				maxX = rF.ur.ux.M(maxX, node.h1(), 79, '\u001D');
				maxY = rF.ur.ux.M(maxY, node.h2(), 641, '˓');
				cursor.X();
			}
			// Position is (minX, minY) and size is the span to (maxX, maxY). With no nodes the
			// start values stay, and the width and height overflow to negative infinity.
			return new Bd.Ws(minX, minY, maxX - minX, maxY - minY);
		}

		internal void p(BaM context, Bae layout, double originX, double originY, double scaleX, double scaleY)
		{
			rH graph = layout.@do();
			Bq transform = new Bq();
			rL point = new rL.eJ();
			// The transform is a translate by the origin, a scale, then a translate by the negated
			// origin, so the scaling is anchored at the box center passed in.
			transform.W(originX, originY);
			transform.q(scaleX, scaleY);
			transform.W(-originX, -originY);
			rG cursor = graph.Mg();
			while (cursor.I)
			{
				rF node = cursor.a;
				Bae.WVT nodeLayout = layout.XH(node);
				// One point object is reused for every node and transformed in place. With origin
				// (50, 50) and scale 0.5, a node at (70, 30) ends at (60, 40).
				point.w(nodeLayout.h1(), nodeLayout.h2());
				transform.v(point, point);
				nodeLayout.g(point.l);
				nodeLayout.f(point.x);
				cursor.X();
			}
		}
	}

	/// <summary>
	/// Holds a graph in p; U and D are not used by the methods shown here.
	/// </summary>
	internal sealed class BGF
	{
		internal rH p;
		internal rS U;
		internal GI D;

		internal BGF(rH graph)
		{
			p = graph;
		}

		/// <summary>
		/// Calls k on the cursor before walking it, then rotates each node's coordinates about the
		/// origin by the angle given as cosine and sine. With cosine 0 and sine 1, a node at (1, 0)
		/// moves to (0, 1).
		/// </summary>
		internal void i(rG nodes, double cosine, double sine)
		{
			nodes.k();
			while (nodes.I)
			{
				rF node = nodes.a;
				double e = p.N(node);
				double g = p.S(node);
				// Both old coordinates are read before x writes, so the second formula still uses
				// the original first coordinate.
				p.x(nodes.a, e * cosine - sine * g, e * sine + cosine * g);
				nodes.X();
			}
		}

		/// <summary>
		/// For each edge, gs is called on the edge's two ends and then on the edge itself, each
		/// only where gy returns false, so items that gy accepts are not added again.
		/// </summary>
		internal void W(rB edges)
		{
			edges.k();
			while (edges.I)
			{
				Bz edge = edges.x;
				if (!p.gy(edge.R))
				{
					p.gs(edge.R);
				}
				if (!p.gy(edge.m))
				{
					p.gs(edge.m);
				}
				if (!p.gy(edge))
				{
					p.gs(edge);
				}
				edges.X();
			}
		}
	}
}
