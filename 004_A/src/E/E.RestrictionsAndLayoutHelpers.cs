/*
 * Holds the layout helpers below. Hol restrictions each describe themselves to the layout through
 * ss, writing into the one HSC annotation object that sJ finds on the layout or adds to it. The
 * cage variants also hand stage objects to the layout in FU and take them back in FX. HoG queues
 * small HHF objects on its layouter that work on the graph when their Fd runs. Hor subclasses move
 * group constraints to positions read from layouter info, Hov fits node positions into a rectangle
 * by scaling and shifting them, and Hoy prepares a graph's components before laying it out.
 */
using System;
namespace E
{
	/// <summary>
	/// Base of the restriction variants; because the constructor is private, only the nested
	/// classes here can derive from it, and callers get instances through the static factories and
	/// A.
	/// </summary>
	public abstract class Hol
	{
		private sealed class NoRestriction : Hol
		{
			public NoRestriction() : base()
			{
			}
			
			/// <summary>
			/// Calls Q on the shared annotation object and passes no geometry.
			/// </summary>
			internal override void  ss(HBZ layout)
			{
				sJ(layout).Q();
			}
			public  override System.String ToString()
			{
				return "OutputRestriction.NONE";
			}
		}
		
		/// <summary>
		/// Holds one Hov stage built from the rectangle in the constructor; that same instance is
		/// passed in FU and in FX, so both calls refer to one object.
		/// </summary>
		private sealed class RectangularCage : Hol
		{
			private HBd stage;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			
			public RectangularCage(double x, double y, double width, double height) : base()
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				
				Hl.Xl bounds = new Hl.Xl(x, y, width, height);
				stage = new Hov(bounds);
			}
			
			internal override void  ss(HBZ layout)
			{
				sJ(layout).w(x, y, width, height);
			}
			/// <summary>
			/// FU passes the stage to i and K, and FX passes it to a and vJ; the two methods work
			/// as a pair around a layout.
			/// </summary>
			internal override void  FU(HBZ layout, Sk graph)
			{
				layout.i(stage);
				layout.K(stage);
			}
			internal override void  FX(HBZ layout, Sk graph)
			{
				layout.a(stage);
				layout.vJ(stage);
			}
			public  override System.String ToString()
			{
				return "Rectangular Cage OutputRestriction x:" + x + " y:" + y + " w:" + width + " h:" + height;
			}
		}
		
		/// <summary>
		/// The constructor takes the radius second, between the two center values; the factory Y
		/// reorders its arguments to match.
		/// </summary>
		private sealed class CircularCage : Hol
		{
			private HBd rectangleStage;
			private HBd ellipseStage;
			
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;
			public CircularCage(double centerX, double radius, double centerY) : base()
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				
				// Builds the square that encloses the circle, for example center (10, 20) and
				// radius 5 give x 5, y 15 and sides 10 by 10.
				rectangleStage = new Hov(new Hl.Xl(centerX - radius, centerY - radius, radius * 2.0, radius * 2.0));
				// Built with both radii equal to the radius, so the ellipse stage describes the
				// circle itself.
				ellipseStage = new HoH(centerX, centerY, radius, radius);
			}
			
			internal override void  ss(HBZ layout)
			{
				sJ(layout).O(centerX, centerY, radius);
			}
			internal override void  FU(HBZ layout, Sk graph)
			{
				// The square goes to i and the circle to K; FX releases them in the same split,
				// square to a and circle to vJ.
				layout.i(rectangleStage);
				layout.K(ellipseStage);
			}
			internal override void  FX(HBZ layout, Sk graph)
			{
				layout.a(rectangleStage);
				layout.vJ(ellipseStage);
			}
			public  override System.String ToString()
			{
				return "Circular Cage OutputRestriction center x:" + centerX + " center y:" + centerY + " radius:" + radius;
			}
		}
		
		private sealed class EllipticalCage : Hol
		{
			private HBd rectangleStage;
			private HBd ellipseStage;
			
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			public EllipticalCage(double x, double y, double width, double height) : base()
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				rectangleStage = new Hov(new Hl.Xl(x, y, width, height));
				// Center and radii come from the rectangle, for example x 0, y 0, width 40, height
				// 20 give center (20, 10) with radii 20 and 10.
				ellipseStage = new HoH(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}
			
			internal override void  ss(HBZ layout)
			{
				sJ(layout).L(x, y, width, height);
			}
			internal override void  FU(HBZ layout, Sk graph)
			{
				layout.i(rectangleStage);
				layout.K(ellipseStage);
			}
			internal override void  FX(HBZ layout, Sk graph)
			{
				layout.a(rectangleStage);
				layout.vJ(ellipseStage);
			}
			
			public override string ToString()
			{
				return "Elliptical Cage OutputRestriction x:" + x + " y:" + y + " width:" + width + " height:" + height;
			}
		}
		
		/// <summary>
		/// Adds no stages and only passes the ratio on to the annotation object through its a
		/// method.
		/// </summary>
		private sealed class AspectRatio : Hol
		{
			private readonly double ratio;
			public AspectRatio(double ratio) : base()
			{
				this.ratio = ratio;
			}
			
			internal override void  ss(HBZ layout)
			{
				sJ(layout).a(ratio);
			}
			public  override System.String ToString()
			{
				return "Aspect Ratio OutputRestriction " + ratio;
			}
		}
		/// <summary>
		/// Creates a restriction that keeps the output of the layout inside the given rectangle.
		/// </summary>
		public static Hol K(double x, double y, double width, double height)
		{
			return new Hol.RectangularCage(x, y, width, height);
		}
		
		/// <summary>
		/// Arguments arrive as center x, center y, radius but are passed on as center x, radius,
		/// center y, the order the CircularCage constructor expects.
		/// </summary>
		public static Hol Y(double centerX, double centerY, double radius)
		{
			return new Hol.CircularCage(centerX, radius, centerY);
		}
		
		public static Hol j(double x, double y, double width, double height)
		{
			return new Hol.EllipticalCage(x, y, width, height);
		}
		
		public static Hol sR(double ratio)
		{
			return new Hol.AspectRatio(ratio);
		}
		
		/// <summary>
		/// One shared NoRestriction instance; it keeps no state, so one instance is enough.
		/// </summary>
		public static readonly Hol A = new NoRestriction();
		internal abstract void  ss(HBZ layout);
		
		private Hol()
		{
		}
		/// <summary>
		/// Default is a no-op; only the three cage variants override FU and FX.
		/// </summary>
		internal virtual void  FU(HBZ layout, Sk graph)
		{
		}
		internal virtual void  FX(HBZ layout, Sk graph)
		{
		}
		/// <summary>
		/// Walks layout.ab().g() and returns the first element that is an HSC. Only if there is
		/// none does it create one and register it with layout.a, so repeated calls on one layout
		/// return the same object. Each element is cast to HHW before the test, so an element of
		/// another type throws InvalidCastException.
		/// </summary>
		internal virtual HSC sJ(HBZ layout)
		{
			SI cursor = layout.ab().g();
			while (cursor.HasNext)
			{
				HHW next = (HHW) cursor.F();
				if (next is HSC)
				{
					return (HSC) next;
				}
			}
			HSC annotations = new HSC();
			layout.a(annotations);
			return annotations;
		}
	}

	sealed class HoG : GB
	{
		private HSI layouter;
		
		/// <summary>
		/// The graph every queued HHF object works on when its Fd runs.
		/// </summary>
		private Xl graph;
		public HoG(HSI layouter, Xl graph)
		{
			if (layouter == null)
			{
				throw new ArgumentNullException("layouter must not be null");
			}
			if (graph == null)
			{
				throw new ArgumentNullException("graph must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}
		
		/// <summary>
		/// Queues an EdgeTransfer; nothing is done to the graph until its Fd runs.
		/// </summary>
		protected void sJ(HZ edge)
		{
			layouter.a(new EdgeTransfer(this, edge));
		}
		/// <summary>
		/// Passes the layouted edge to Q on the graph cast to the algorithms Graph type, then calls
		/// sJ with the original edge's j and L members.
		/// </summary>
		protected void FT(HZ layoutedEdge, HZ edge)
		{
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).Q(layoutedEdge);
			sJ(edge.j);
			sJ(edge.L);
		}
		protected void sR(SN node)
		{
			layouter.a(new NodeTransfer(this, node));
		}
		/// <summary>
		/// Passes the layouted node to graph.f, then updates the layouter data of the original
		/// node's neighbours through sJ.
		/// </summary>
		protected void FT(SN layoutedNode, SN node)
		{
			graph.f(layoutedNode);
			sJ(node);
		}
		protected void sR(HZ edge)
		{
			layouter.a(new EdgeAction(this, edge));
		}
		protected void Q(SN node)
		{
			layouter.a(new NodeAction(this, node));
		}
		/// <summary>
		/// For each node that node.pO() yields, reads h6 from its layouter info, or uses 0 if it
		/// has none, and passes HHM.d(1, dist + 0.5) to FM. For example, an h6 of 2 gives a second
		/// argument of 2.5, and a missing info gives 0.5.
		/// </summary>
		protected void sJ(SN node)
		{
			So it = node.pO();
			while (it.m)
			{
				SN oppNode = it.w;
				double dist = 0;
				HBk oppNodeInfo = layouter.a((object) oppNode);
				if (oppNodeInfo != null)
				{
					dist = oppNodeInfo.h6();
				}
				layouter.h().FM(oppNode, HHM.d(1d, dist + 0.5, 240, 129));
				it.J();
			}
		}

		private sealed class EdgeTransfer : HHF
		{
			private readonly HZ edge;
			private readonly HoG owner;
			public EdgeTransfer(HoG owner, HZ edge)
			{
				this.owner = owner;
				this.edge = edge;
			}
			/// <summary>
			/// Looks up the edge in the graph when Fd runs. It stops if Lc returns null or if ga
			/// reports the edge as not belonging to the graph, so FT only receives edges the graph
			/// holds.
			/// </summary>
			public void Fd()
			{
				HZ layoutedEdge = owner.graph.Lc(edge);
				if (layoutedEdge == null)
				{
					return;
				}
				if (!owner.graph.ga(layoutedEdge))
				{
					return;
				}
				owner.FT(layoutedEdge, edge);
			}
		}

		private sealed class NodeTransfer : HHF
		{
			private readonly SN node;
			private readonly HoG owner;
			public NodeTransfer(HoG owner, SN node)
			{
				this.owner = owner;
				this.node = node;
			}
			/// <summary>
			/// Does nothing if Lx finds no counterpart for the node; otherwise hands both nodes to
			/// FT.
			/// </summary>
			public void Fd()
			{
				SN layoutedNode = owner.graph.Lx(node);
				if (layoutedNode == null)
				{
					return;
				}
				owner.FT(layoutedNode, node);
			}
		}

		private sealed class EdgeAction : HHF
		{
			private readonly HZ edge;
			private readonly HoG owner;
			public EdgeAction(HoG owner, HZ edge)
			{
				this.owner = owner;
				this.edge = edge;
			}
			/// <summary>
			/// Reads nothing beforehand; passes the stored edge straight to graph.K when Fd runs.
			/// </summary>
			public void Fd()
			{
				owner.graph.K(edge);
			}
		}

		private sealed class NodeAction : HHF
		{
			private readonly SN node;
			private readonly HoG owner;
			public NodeAction(HoG owner, SN node)
			{
				this.owner = owner;
				this.node = node;
			}
			public void Fd()
			{
				// The cast to object selects the object overload of Q on the graph.
				owner.graph.Q((object) node);
			}
		}
	}

	abstract class Hor
	{
		/// <summary>
		/// Takes node centers from the layouter info and moves each group constraint so that it is
		/// centered there.
		/// </summary>
		public sealed class pOQ : Hor
		{
			public pOQ(HSI a, Sk b) : base(a, b)
			{
			}
			

			public void G()
			{
				SI nit;
				NB groupConstraints;
				// A graph of type Xl takes its nodes from P.P and its constraints from t; any
				// other graph serves as both node source and constraint holder.
				if (P is Xl)
				{
					aZ dupInfo = ((Xl) P).P;
					groupConstraints = ((Xl) P).t;
					nit = dupInfo.gv();
				}
				else
				{
					nit = P.gv();
					groupConstraints = P;
				}
				
				while (nit.HasNext)
				{
					object node = nit.F();
					HBk info = s.a(node);
					// Nodes that have no layouter info are skipped and keep their constraint
					// position.
					if (info == null)
					{
						continue;
					}
					oX g = groupConstraints.gU(node);
					
					double h = g.V;
					double w = g.P;
					// Turns the center into a corner by subtracting half of g.P and g.V; for
					// example center x 100 with g.P 20 gives 90.
					g.d(info.h1() - w / 2, info.h2() - h / 2);
				}
			}
		}


		/// <summary>
		/// Moves each constraint's center toward its node's layouter position by a distance that
		/// comes from the limit and factor, and returns a value folded from the distances used.
		/// </summary>
		public sealed class pOp : Hor
		{
			public pOp(HSI a, Sk b) : base(a, b)
			{
			}
			public double j(double limit, double factor)
			{
				SI nit;
				NB groupConstraints;
				if (P is Xl)
				{
					aZ dupInfo = ((Xl) P).P;
					groupConstraints = ((Xl) P).t;
					nit = dupInfo.gv();
				}
				else
				{
					nit = P.gv();
					groupConstraints = P;
				}
				
				var result = 0d;
				while (nit.HasNext)
				{
					object node = nit.F();
					HBk info = s.a(node);
					if (info == null)
					{
						continue;
					}
					oX g = groupConstraints.gU(node);
					
					// g.G and g.j are the corner, so adding half of g.P and g.V gives the
					// constraint's current center.
					double cx_node = g.G + g.P / 2;
					double cy_node = g.j + g.V / 2;
					
					double cx_out = info.h1();
					double cy_out = info.h2();
					
					double diffx = cx_out - cx_node;
					double diffy = cy_out - cy_node;
					
					double _len = HHM.n(diffx * diffx + diffy * diffy, 250, 139);
					
					// do not take line smaller then 1.5, because numbers get odd if dividing too big
					if (_len > 1.5)
					{
						double newlen;
						// The distance used is HHM.d of the limit and the current distance times
						// factor; result folds each of these distances in through HHM.d, starting
						// from 0, and stays 0 if no node passes the test.
						newlen = HHM.d(limit, _len * factor, 842, 827);
						
						result = HHM.d(result, newlen, 562, 576);
						// Moves the center along (diffx, diffy) scaled by newlen / _len, then
						// converts it back to a corner. For example, center (0, 0), target (30,
						// 40), _len 50 and newlen 25 give the center (15, 20).
						double newx = cx_node + newlen * diffx / _len - g.P / 2;
						double newy = cy_node + newlen * diffy / _len - g.V / 2;
						
						g.d(newx, newy);
					}
				}
				return result;
			}
			internal static double B(double value, char first, short second)
			{
				double result = 0;
				int square = 0;
				int counter = 0;
				byte[] table0 = oq.YB.tK;
				int[] table1 = Ta.tY;
				int[] table2 = HCy.tQ;
				char[] table3 = Hlr.H;
				char[] table4 = jF.tA;
				int state = 4;
				while (true)
				{
					switch (state)
					{
						case 0:
						case 6:
							result = Math.Sin(value);
							state = 9;
							break;

						case 1:
							state = table4[166] - 55099;
							break;

						case 2:
							result = 0.14623237548410536;
							state = table2[551] - 52966;
							break;

						case 3:
							Gj.Iz.Bt[323] = (Gj.Iz.Bt[323] ^ vj.tI[88]) & 252;
							return result;

						case 4:
							counter = 0;
							state = table1[375] - 32960;
							break;

						case 5:
							state = square % 2 == 0 ? table3[347] - 52758 : 12;
							break;

						case 7:
						case 8:
							result = Math.Floor(value);
							state = 9;
							break;

						case 9:
							counter++;
							square = first * first;
							square = first + square;
							state = 5;
							break;

						case 10:
							square = first + square;
							state = 5;
							break;

						case 12:
							switch ((second ^ first) - 109 ^ counter)
							{
								case 0:
									state = 6;
									break;
								case 1:
									state = 7;
									break;
								default:
									state = 2;
									break;
							}
							break;

						default:
							state = table0[70] - 43;
							break;
					}
				}
			}
			internal static int H(int a, int b, char first, short second)
			{
				int result = 0;
				int square = 0;
				int counter = 0;
				byte[] table0 = Hoo.tl;
				int[] table1 = Ta.tY;
				int[] table2 = ud.I;
				char[] table3 = jX.zO.zA.tJ;
				char[] table4 = HCv.pKJ.R;
				byte[] table5 = oq.YB.tK;
				int state = 2;
				while (true)
				{
					switch (state)
					{
						case 0:
							result = 4;
							state = 1;
							break;

						case 1:
							counter++;
							square = second * second;
							square = second + square;
							state = table2[39] - 7797;
							break;

						case 2:
							counter = 0;
							state = 11;
							break;

						case 3:
						case 8:
							square = second * second;
							square = second + square;
							state = table2[39] - 7797;
							break;

						case 4:
						case 10:
							state = square % 2 == 0 ? table3[179] - 28865 : table4[106] - 7130;
							break;

						case 6:
							result = Math.Max(a, b);
							state = table1[279] - 23728;
							break;

						case 7:
							return result;

						case 9:
							state = table5[40] - 149;
							break;

						case 11:
							switch ((second ^ first) - 109 ^ counter)
							{
								case 0:
									state = table0[302] - 44;
									break;
								default:
									state = table0[72];
									break;
							}
							break;

						default:
							state = 2;
							break;
					}
				}
			}
		}
		protected HSI s;
		protected Sk P;
		/// <summary>
		/// The graph is checked before the layouter, so if both are null the message names the
		/// graph.
		/// </summary>
		protected Hor(HSI a, Sk b)
		{
			if (b == null)
			{
				throw new System.ArgumentException("LayoutGraph must not be null");
			}
			if (a == null)
			{
				throw new System.ArgumentException("Layouter must not be null");
			}
			s = a;
			P = b;
		}
	}

	/// <summary>
	/// Every setter ignores its value and every getter returns null, false or 0, so a subclass
	/// overrides only the key types it stores.
	/// </summary>
	abstract public class HoI : Sa
	{
		public virtual void q(System.Object key, System.Object value)
		{
		}
		public virtual System.Object q(System.Object key)
		{
			return null;
		}
		
		public virtual void V(System.Object key, bool value)
		{
		}
		public virtual bool V(System.Object key)
		{
			return false;
		}
		
		public virtual void r(System.Object key, double value)
		{
		}
		public virtual double r(System.Object key)
		{
			return 0;
		}
		
		public virtual void y(System.Object key, int value)
		{
		}
		public virtual int y(System.Object key)
		{
			return 0;
		}
		
		protected HoI()
		{
		}
	}
	/// <summary>
	/// Keeps a layout inside the stored bounds by first scaling node positions about the middle of
	/// their box and then shifting them.
	/// </summary>
	internal sealed class Hov : HBd
	{
		private Hl.Xl bounds;
		public Hov(Hl.Xl bounds)
		{
			this.bounds = bounds;
		}
		
		/// <summary>
		/// Collects the nodes for which b holds and passes them to hider.Hq before C runs, then
		/// calls hider.jX afterwards; this pairing around C has to be kept.
		/// </summary>
		public void  oe(HBX curController, HBe data)
		{
			Sk graph = data.@do();
			@or hider = new @or(graph);
			SS hidden = new SS();
			So it = graph.Rt();
			while (it.m)
			{
				SN n = it.w;
				if (b(data, n))
				{
					hidden.Add(n);
				}
				it.J();
			}
			hider.Hq(hidden);
			C(curController, data);
			hider.jX();
		}
		
		private static bool b(HBe data, SN node)
		{
			// Exact double equality, so only an h9 of exactly 1 selects a node.
			return data.vg(node).h9() == 1d;
		}
		
		internal void C(HBX curController, HBe data)
		{
			Sk graph = data.@do();
			// A graph whose F is zero is left unchanged.
			if (graph.F == 0)
			{
				return ;
			}
			// If any single node is wider or taller than the bounds (h5 against R, h4 against S),
			// no scale can fit it, and the method returns without moving anything.
			So it = graph.Rt();
			while (it.m)
			{
				HBe.pFR info = data.vg(it.w);
				if (info.h5() > bounds.R)
				{
					return ;
				}
				if (info.h4() > bounds.S)
				{
					return ;
				}
				it.J();
			}
			
			// The box spans node positions only, so the middle computed here is the middle of the
			// node positions.
			Hl box = t(curController, data);
			double halfWidth = bounds.R / 2;
			double halfHeight = bounds.S / 2;
			double centerX = box.B + ((Hl.Xl) box).R / 2;
			double centerY = box.h + ((Hl.Xl) box).S / 2;
			double scaleX = 1;
			double scaleY = 1;
			it = graph.Rt();
			while (it.m)
			{
				HBe.pFR info = data.vg(it.w);
				double dx = HNu.pRD.J(centerX - info.h1(), '\u01D9', 443);
				double dy = HNu.pRD.J(centerY - info.h2(), '\u015A', 312);
				// The room left for this node is half the bounds minus half the node; dividing by
				// its distance from the box middle gives the scale that keeps it inside.
				double spaceX = halfWidth - info.h5() / 2;
				double spaceY = halfHeight - info.h4() / 2;
				// Each axis factor starts at 1 and is folded with every node's spaceX / dx through
				// HHM.d.
				scaleX = HHM.d(scaleX, spaceX / dx, 117, 4);
				scaleY = HHM.d(scaleY, spaceY / dy, 811, 858);
				it.J();
			}
			// The scaling step is skipped when neither factor is below 1.
			if (scaleX < 1 || scaleY < 1)
			{
				d(curController, data, centerX, centerY, scaleX, scaleY);
			}
			
			// The box is measured again after scaling, because scaling about the old middle
			// changes its size.
			box = t(curController, data);
			// The shift moves the box middle onto the bounds middle. For example, bounds x 0 and
			// width 100 give 50, a box at B 70 with width 20 has its middle at 80, and shiftX is
			// -30.
			double shiftX = ((Hl) bounds).B + halfWidth - (box.B + ((Hl.Xl) box).R / 2);
			double shiftY = bounds.h + halfHeight - (box.h + ((Hl.Xl) box).S / 2);
			// If the bounds already contain the box, nodes are not shifted; otherwise every node
			// moves by the same offset so the box's middle lands on the bounds' middle.
			if (bounds.gP(box))
			{
				return ;
			}
			it = graph.Rt();
			while (it.m)
			{
				HBe.pFR info = data.vg(it.w);
				info.g(info.h1() + shiftX);
				info.f(info.h2() + shiftY);
				it.J();
			}
		}

		/// <summary>
		/// Returns the rectangle spanned by the positions of all nodes of the layout.
		/// </summary>
		internal Hl t(HBX curController, HBe data)
		{
			// Starting at the extreme values makes the first node set all four limits. With no
			// nodes the loop never runs, and the width is MinValue minus MaxValue, which overflows
			// to negative infinity.
			double minX = System.Double.MaxValue;
			double minY = System.Double.MaxValue;
			double maxX = System.Double.MinValue;
			double maxY = System.Double.MinValue;
			So it = data.@do().Rt();
			while (it.m)
			{
				HBe.pFR info = data.vg(it.w);
				minX = HHM.d(minX, info.h1(), 485, 404);
				minY = HHM.d(minY, info.h2(), 306, 323);
				maxX = HHM.d(maxX, info.h1(), 464, 418);
				maxY = HHM.d(maxY, info.h2(), 692, 710);
				it.J();
			}
			return new Hl.Xl(minX, minY, maxX - minX, maxY - minY);
		}
		/// <summary>
		/// Builds one transform from l with the center, R with the scale factors and l with the
		/// negated center, in that order, and applies it to every node position. The single SX
		/// point is reused for input and output of h.
		/// </summary>
		internal void d(HBX curController, HBe data, double centerX, double centerY, double scaleX, double scaleY)
		{
			Sk curGraph = data.@do();
			HG shiftrot = new HG();
			SX p = new SX.VT();
			shiftrot.l(centerX, centerY);
			shiftrot.R(scaleX, scaleY);
			shiftrot.l(-centerX, -centerY);
			So gin = curGraph.Rt();
			while (gin.m)
			{
				SN n = gin.w;
				HBe.pFR info = data.vg(n);
				p.R(info.h1(), info.h2());
				shiftrot.h(p, p);
				info.g(p.V);
				info.f(p.k);
				gin.J();
			}
		}
		internal static int O(ref System.TimeSpan span, char first, char second)
		{
			int result = 0;
			int counter = 0;
			int half;
			int offset;
			int[] table0 = ud.I;
			byte[] table1 = Hoo.tl;
			int[] table2 = Gj.Iz.Bt;
			int state = 10;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 9:
						counter++;
						half = 1292;
						offset = 639;
						state = 646 < half / 2 - offset ? 1 : 6;
						break;

					case 1:
						switch ((second ^ first) - 57 ^ counter)
						{
							case 0:
								state = 2;
								break;
							default:
								state = table1[381] - 228;
								break;
						}
						break;

					case 2:
						result = span.Days;
						state = 0;
						break;

					case 3:
						result = 12;
						state = 0;
						break;

					case 4:
						state = 0;
						break;

					case 5:
						state = table2[7] - 62735;
						break;

					case 6:
						return result;

					case 8:
						half = 1292;
						offset = 639;
						state = 646 < half / 2 - offset ? 1 : 6;
						break;

					case 10:
						counter = 0;
						state = 1;
						break;

					default:
						state = table0[130] - 20299;
						break;
				}
			}
		}
		internal static void l<T0, T1, T2>(T1 context, T2 type, T0 key, short first, int second) where T0 : class where T1 : System.ComponentModel.LicenseContext where T2 : System.Type
		{
			int counter = 0;
			int square = 0;
			char[] table0 = jX.zO.zA.tJ;
			char[] table1 = vj.tI;
			byte[] table2 = Hoo.tl;
			int state = 8;
			while (true)
			{
				switch (state)
				{
					case 0:
						context.SetSavedLicenseKey(type, (System.String) (object) key);
						counter++;
						square = first * first;
						square = first + square;
						state = 3;
						break;

					case 1:
					case 4:
						counter++;
						square = first * first;
						square = first + square;
						state = 3;
						break;

					case 2:
					case 5:
						switch ((second ^ first) - 88 ^ counter)
						{
							case 0:
								state = table0[296] - 48901;
								break;
							default:
								state = 9;
								break;
						}
						break;

					case 3:
						state = square % 2 == 0 ? table2[183] - 112 : table1[56] - 4540;
						break;

					case 6:
						return;

					case 7:
						square = first + square;
						state = 3;
						break;

					case 9:
						state = table1[98] - 33428;
						break;

					default:
						counter = 0;
						state = 5;
						break;
				}
			}
		}
	}
	internal sealed partial class Hoy
	{
		internal Sk m;
		internal Sa s;
		internal @or bvq;
		/// <summary>
		/// Only stores the graph; i must be called before the other fields are set.
		/// </summary>
		internal Hoy(Sk a)
		{
			m = a;
		}
		/// <summary>
		/// Fills s, bvq, l and P. It indexes l with the same j that runs over P, so l must have at
		/// least as many entries as P.
		/// </summary>
		internal void i()
		{
			s = m.RY();
			bvq = new @or(m);
			l = Gu.Q((zaldaNia.jalsaTro.Algorithms.Graph) m);
			P = Gu.O((zaldaNia.jalsaTro.Algorithms.Graph) m, l);
			eI rad_init = new eI();
			if (l.Length == 1 && l[0].i == m.T)
			{
				rad_init.u = 360;
			}
			else
			{
				rad_init.u = 360;
			}
			// bvq.w runs before the per-component work and bvq.jX after it; the loop body relies
			// on this pairing.
			bvq.w();
			int j;
			for (j = 0; j < P.Length; j++)
			{
				SW next = P[j];
				// D puts the component's edges, and their missing ends, back into m before
				// rad_init.FU runs on it.
				D(next.u());
				rad_init.FU(m);
				SN node = l[j].B();
				He old = m.wk(node);
				Se aux = m.gT();
				// Passes aux.fe and aux.P to m.n for the node taken from l[j]. aux receives the
				// node's old B and H through SC.Eb and is stored in s under that node.
				m.n(node, aux.fe, aux.P);
				aux.j(SC.Eb(old.B), SC.Eb(old.H));
				s.q((object) node, (object) aux);
				// Calls gI with m.j until m.G becomes true, so each iteration ends by emptying m
				// through gI.
				while (!m.G)
				{
					m.gI(m.j);
				}
			}
			bvq.jX();
			
			for (int index = 0; index < l.Length; index++)
			{
				SS comp = l[index];
				So it = comp.D();
				// Empty components are skipped; the first node of each component is passed over,
				// and every other node goes to bvq.Hq.
				if (!it.m)
				{
					continue;
				}
				it.J();
				while (it.m)
				{
					bvq.Hq(it.w);
					it.J();
				}
			}
		}
		/// <summary>
		/// Rotates each node position by the angle whose cosine and sine are given. For example,
		/// cos 0 and sin 1 turn (1, 0) into (0, 1).
		/// </summary>
		internal void A(So nodes, double cos, double sin)
		{
			nodes.y();
			while (nodes.m)
			{
				SN n = nodes.w;
				double tx = m.w(n);
				double ty = m.D(n);
				m.A(nodes.w, tx * cos - sin * ty, tx * sin + cos * ty);
				nodes.J();
			}
		}
		/// <summary>
		/// For each edge, the j and L ends are checked and added through gM before the edge itself,
		/// and nothing that ga already reports is added twice.
		/// </summary>
		internal void D(SH edges)
		{
			edges.y();
			while (edges.m)
			{
				HZ e = edges.s;
				if (!m.ga(e.j))
				{
					m.gM(e.j);
				}
				if (!m.ga(e.L))
				{
					m.gM(e.L);
				}
				if (!m.ga(e))
				{
					m.gM(e);
				}
				edges.J();
			}
		}
	}
}
