/*
 * Wraps a YNE engine so that a tx graph can be laid out either synchronously (kL) or on a new
 * thread (SS). Most setters and getters forward to the engine, its h() queue, or the YNN
 * criterion. Attach and Detach bracket each run: they choose an engine helper by graph type, may
 * register a listener on the original graph, and apply the current YKL output restriction through
 * CC, hA and then hy. SR and q place YEV objects on the engine queue, and SR can block until its
 * CommitRequest reports Done. YKL supplies the restriction variants, and each one adjusts a shared
 * YEo force found or added on the layout.
 */
using System;
using System.Threading;

namespace r
{
	public class YNz:Ez
	{
		private readonly YNE engine;

		private YNN criterion;

		/// <summary>
		/// Read only in Attach. It must be set before a run for the original graph to be listened
		/// to.
		/// </summary>
		private bool observeOriginalGraph;

		private YKL restriction;

		private tx graph;

		private YKY graphListener;

		/// <summary>
		/// The synchronizer and evaluator are created lazily by w and H and are dropped on every
		/// Attach, so they never outlive their graph.
		/// </summary>
		private YKt.qPD synchronizer;

		private YKt.qPU evaluator;

		public YNz()
		{
			// Starts with no restriction. The criterion and a Ytq are registered on the engine
			// before t() runs.
			this.restriction = YKL.R;
			this.engine = new YNE(false);
			this.criterion = new YNN();
			((YtG)this.engine).a((Ytf)this.criterion);
			((YtG)this.engine).a((Yth)new Ytq());
			this.t();
		}

		virtual public void t() 
		{
			this.engine.GC();
		}

		virtual public bool a
		{
			get
			{
				return this.observeOriginalGraph;
			}
			set
			{
				this.observeOriginalGraph = value;
			}
		}

		virtual public bool kh(tx graph)
		{
			return this.engine.kh(graph);
		}

		virtual public void kL(tx graph) 
		{
			// Attach must precede the run. The finally block detaches even when engine.kL throws,
			// using the field Attach set.
			this.Attach(graph);
			try 
			{
				this.engine.kL(graph);
			}
			finally 
			{
				this.Detach(this.graph);
			}
		}

		private void Attach(tx graph) 
		{
			this.graph = graph;
			this.graphListener = null;
			this.synchronizer = null;
			this.evaluator = null;

			// Only ax graphs get a YNY helper and may get a listener. Every other graph gets a
			// YNw.
			ax copiedGraph = graph as ax;
			if (copiedGraph != null) 
			{
				NG original = copiedGraph.B;
				// The listener is added only when the flag is set and the original B is a Graph.
				if (this.observeOriginalGraph && (object)original is zaldaNia.jalsaTro.Algorithms.Graph)
				{
					this.graphListener = new YKY(this.engine, copiedGraph);
					((zaldaNia.jalsaTro.Algorithms.Graph)(object)original).Py(this.graphListener);
				}
				this.engine.a((YEw)new YNY(this.engine));
			}
			else 
			{
				this.engine.a((YEw)new YNw());
			}
			
			// CC runs before hA, so hA sees whatever CC did to the engine.
			this.restriction.CC(this.engine);
			this.restriction.hA(this.engine, graph);
		}

		private void Detach(tx graph) 
		{
			this.restriction.hy(this.engine, graph);
			// A listener exists only when Attach saw an ax graph, so this cast matches the graph
			// passed in from the field.
			if (this.graphListener != null) 
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)(object)((ax)graph).B).Pl(this.graphListener);
				this.graphListener = null;
			}
			
			// Release memory.
			this.graph = null;
		}

		virtual public Thread SS(tx graph) 
		{
			YNz.LayoutStarter starter=new YNz.LayoutStarter();
			starter.Graph = graph;
			starter.Layout = this;

			// engine.b(true) is called before the thread exists. The thread then runs kL through
			// LayoutStarter.
			this.engine.b(true);
			Thread result;
			result = new Thread(new ThreadStart(starter.Run));
			Mf.o<Thread>(result, true, 69, 8);
			result.Start();
			return result;
		}

		virtual public YNz.qPG Sv(tx graph) 
		{
			// Any previous graph is detached first, so its restriction hooks and listener are
			// removed before the new graph is attached.
			this.Detach(this.graph);
			this.Attach(graph);
			return this.engine.a(graph);
		}

		/// <summary>
		/// Does nothing unless the engine is running and a graph is attached. The synchronizer is
		/// created once per attached graph and reused across calls.
		/// </summary>
		virtual public void w() 
		{
			if (!this.engine.r()) 
			{
				return;
			}
			if (this.graph != null) 
			{
				if (this.synchronizer == null)
				{
					this.synchronizer = new YKt.qPD(this.engine, this.graph);
				}
				this.synchronizer.V();
			}
		}

		virtual public double H(double x, double y) 
		{
			if (!this.engine.r()) 
			{
				return 0.0;
			}
			if (this.graph != null) 
			{
				// The evaluator is built once per attached graph. The method returns 0 when the
				// engine is not running or no graph is attached.
				if (this.evaluator == null)
				{
					this.evaluator = new YKt.qPU(this.engine, this.graph);
				}
				return this.evaluator.l(x, y);
			}
			return 0.0;
		}

		virtual public void l() 
		{
			this.engine.to();
		}

		virtual public long Counter
		{
			get
			{
				return this.engine.k();
			}
		}

		virtual public void q(System.EventHandler handler, System.EventArgs args) 
		{
			// The handler and args are captured in an EventDispatch and queued on the engine
			// rather than called here.
			this.engine.h().CQ(new YNz.EventDispatch(handler, args));
		}

		virtual public void q() 
		{
			this.engine.tr();
		}

		virtual public bool C
		{
			get
			{
				return this.engine.i();
			}
		}

		virtual public bool T
		{
			get
			{
				return this.engine.f();
			}
		}

		virtual public bool J
		{
			get
			{
				return this.engine.r();
			}
		}

		virtual public double Factor
		{
			get
			{
				return this.engine.m();
			}
			set
			{
				this.engine.a(value);
			}
		}

		virtual public double E
		{
			set
			{
				this.engine.c(value);
			}
		}

		virtual public double BaseFactor
		{
			set
			{
				((YtG)this.engine).b(value);
			}
		}

		virtual public void j(Yz edge, double value) 
		{
			this.engine.h().hT(edge, value);
		}

		virtual public void m(tK node, double value) 
		{
			this.engine.h().hh(node, value);
		}

		virtual public void Y(tK node, double x, double y) 
		{
			this.engine.h().kF(node, x, y);
		}

		virtual public void e(tK node, double value) 
		{
			this.engine.h().hI(node, value);
		}

		virtual public void s(tK node, double value) 
		{
			this.engine.h().hO(node, value);
		}

		virtual public double SP(tK node) 
		{
			// A node without engine info yields 0 instead of failing.
			Ytw info = this.engine.a((object)node);
			if (info == null)
			{
				return 0.0;
			}
			return info.h6();
		}

		virtual public void D(tK node, double value) 
		{
			this.engine.h().hL(node, value);
		}

		virtual public void G(tK node, double value) 
		{
			this.engine.h().hE(node, value);
		}

		virtual public YN Si(tK node) 
		{
			return this.engine.a(node);
		}

		virtual public double St(tK node) 
		{
			// Unlike SP, St and Sk do not check for a missing node.
			return this.engine.a(node).V;
		}

		virtual public double Sk(tK node) 
		{
			return this.engine.a(node).S;
		}

		virtual public long Limit
		{
			get
			{
				return this.criterion.d();
			}
			set
			{
				this.criterion.a(value);
			}
		}

		virtual public double S
		{
			get
			{
				return this.criterion.a();
			}
			set
			{
				this.criterion.b(value);
			}
		}

		virtual public void tr() 
		{
			this.SR(false);
		}

		virtual public void SR(bool wait) 
		{
			// Returns quietly when the engine is not running or no graph is attached. It throws
			// only when the attached graph is not an ax.
			if (!this.J) 
			{
				return;
			}
			if (this.graph == null) 
			{
				return;
			}
			if (!(this.graph is ax)) 
			{
				throw new InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
			}

			YNz.CommitRequest request = new YNz.CommitRequest(this);
			if (wait) 
			{
				// When waiting, the request object itself serves as the object passed to Ud.x,
				// YCo.k and Ywt.C around the queueing and polling.
				Ud.x<object>(request, '\u014F', '\u011D');
				try 
				{
					this.engine.h().CQ(request);
					// Each pass calls engine.to() and then YCo.k with 100. The loop ends once the
					// queued request sets Done or the engine stops running, so a stopped engine
					// cannot leave the caller stuck.
					do
					{
						this.engine.to();
						YCo.k<object>(request, 100, 645, 736);
					}
					while (!request.Done && this.J);
				}
				finally 
				{
					Ywt.C<object>(request, '\u0082', 214);
				}
			}
			else 
			{
				// Without waiting, the request is queued and the method returns at once.
				this.engine.h().CQ(request);
			}
		}

		virtual public YKL OutputRestriction
		{
			get
			{
				return this.restriction;
			}
			set
			{
				this.restriction = value;
			}
		}

		virtual public void tp() 
		{
			this.engine.tg();
		}

		private sealed class EventDispatch:YEV
		{
			public EventDispatch(System.EventHandler handler, System.EventArgs args)
			{
				this.handler = handler;
				this.args = args;
			}

			public void LQ()
			{
				// The stored handler and args are passed to YCN.qTM.C with null between them.
				YCN.qTM.C<System.EventHandler, object, System.EventArgs>(this.handler, null, this.args, 258, 294);
			}

			private readonly System.EventHandler handler;

			private readonly System.EventArgs args;
		}

		private sealed class CommitRequest:YEV
		{
			public CommitRequest(YNz owner)
			{
				this.owner = owner;
			}

			public void LQ()
			{
				// Done is set in the finally block, so a waiting SR caller is released even if s()
				// throws.
				try
				{
					((ax)this.owner.graph).s();
				}
				finally
				{
					Ud.x<object>(this, '\u0357', '\u0305');
					try
					{
						this.Done = true;
						Ysw.L<object>(this, 468, 405);
					}
					finally
					{
						// Monitor.Exit(this) throws SynchronizationLockException unless the
						// current thread holds the lock on this request.
						Monitor.Exit(this);
					}
				}
			}

			/// <summary>
			/// Volatile, so the polling loop in SR sees the write made by the thread running LQ.
			/// </summary>
			internal volatile bool Done;

			private readonly YNz owner;
		}

		private sealed class LayoutStarter
		{
			public void Run()
			{
				this.Layout.kL(this.Graph);
			}
			
			public YNz Layout;

			public tx Graph;
		}

		public interface qPG
		{
			void Cn(long p0);
			void LT();
		}
	}

	/// <summary>
	/// Specifies an output restriction for the layout. 
	/// </summary>
	public abstract class YKL
	{
		/// <summary>
		/// Class constructor. </summary>
		private YKL()
		{
		}

		/// <summary>
		/// Returns an output restriction that bounds the output to the given rectangle. </summary>
		public static YKL t(double x, double y, double width, double height) 
		{
			// YKL's constructor is private, so only its nested types can derive from it. These
			// factories are the only way to obtain a restriction besides R.
			return new YKL.RectangularCage(x, y, width, height);
		}

		/// <summary>
		/// Returns an output restriction that restricts the layout space to an enclosing circle. </summary>
		public static YKL e(double centerX, double centerY, double radius) 
		{
			// The arguments are reordered because the CircularCage constructor takes radius
			// second.
			return new YKL.CircularCage(centerX, radius, centerY);
		}

		/// <summary>
		/// Returns an output restriction that restricts the layout space to an enclosing 
		/// ellipse specified by the enclosing rectangle's <c> x</c> and 
		/// <c> y</c> position and the <c> width</c>  and the <c> height</c> of the rectangle. </summary>
		public static YKL U(double x, double y, double width, double height) 
		{
			return new YKL.EllipticalCage(x, y, width, height);
		}

		/// <summary>
		/// Returns an output restriction that bounds the output to the given aspect ratio. </summary>
		public static YKL r(double ratio) 
		{
			return new YKL.AspectRatio(ratio);
		}

		internal abstract void CC(YtG layout);

		/// <summary>
		/// hA and hy do nothing by default. Attach calls hA and Detach calls hy.
		/// </summary>
		internal virtual void hA(YtG layout, tx graph) 
		{
		}

		internal virtual void hy(YtG layout, tx graph) 
		{
		}

		internal virtual YEo m(YtG layout) 
		{
			// Returns the first YEo among the layout's forces. Only when none exists is a new one
			// created and added, so repeated calls reuse a single instance.
			tG forces = ((tf)layout.ab()).O();
			while (forces.C) 
			{
				YtM force = (YtM)forces.d();
				if (force is YEo) 
				{
					return (YEo)force;
				}
			}
			YEo result = new YEo();
			layout.a((YtM)result);
			return result;
		}

		/// <summary>
		/// No restriction. </summary>
		public static readonly YKL R = new YKL.NoRestriction();

		/// <summary>
		/// No restriction.
		/// </summary>
		private sealed class NoRestriction:YKL 
		{
			internal override void CC(YtG layout) 
			{
				// Calling w() with no arguments leaves the shared YEo without bounds.
				this.m(layout).w();
			}

			public override string ToString() 
			{
				return "OutputRestriction.NONE";
			}
		}

		/// <summary>
		/// Bounds the output to a rectangle.
		/// </summary>
		private sealed class RectangularCage:YKL 
		{
			private Yts bounds;

			internal override void CC(YtG layout) 
			{
				this.m(layout).w(this.x, this.y, this.width, this.height);
			}

			internal override void hA(YtG layout, tx graph) 
			{
				// The same bounds object is passed to both l and m on attach, and to both a and dv
				// on detach.
				layout.l(this.bounds);
				layout.m(this.bounds);
			}

			internal override void hy(YtG layout, tx graph) 
			{
				layout.a(this.bounds);
				layout.dv(this.bounds);
			}

			public override string ToString() 
			{
				return Vf.L(new object[]
				{
					"Rectangular Cage OutputRestriction x:",
					this.x,
					" y:",
					this.y,
					" w:",
					this.width,
					" h:",
					this.height
				}, 1020, 906);
			}

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			public RectangularCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				// The bounds are built once in the constructor, so every run reuses the same Yts
				// object.
				this.bounds = new YKN(new YC.Gc(x, y, width, height));
			}
		}

		/// <summary>
		/// Restricts the layout space to an enclosing circle.
		/// </summary>
		private sealed class CircularCage:YKL 
		{
			private Yts bounds;

			private Yts shape;

			internal override void CC(YtG layout) 
			{
				this.m(layout).B(this.centerX, this.centerY, this.radius);
			}

			internal override void hA(YtG layout, tx graph) 
			{
				layout.l(this.bounds);
				layout.m(this.shape);
			}

			internal override void hy(YtG layout, tx graph) 
			{
				layout.a(this.bounds);
				layout.dv(this.shape);
			}

			public override string ToString() 
			{
				return Vf.L(new object[]
				{
					"Circular Cage OutputRestriction center x:",
					this.centerX,
					" center y:",
					this.centerY,
					" radius:",
					this.radius
				}, 968, 958);
			}

			private readonly double centerX;

			private readonly double radius;

			private readonly double centerY;

			public CircularCage(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The square bounding box encloses the circle. Center (0, 0) with radius 10 gives
				// x −10, y −10, width 20, height 20.
				this.bounds = new YKN(new YC.Gc(centerX - radius, centerY - radius, radius * 2.0, radius * 2.0));
				// The shape takes the center followed by two equal radii.
				this.shape = new YNB(centerX, centerY, radius, radius);
			}
		}

		/// <summary>
		/// Restricts the layout space to an enclosing ellipse specified by the enclosing
		/// rectangle's <c> x</c>  and <c> y</c>  position and the <c> width</c>  and
		/// the <c> height</c>  of the rectangle.
		/// </summary>
		private sealed class EllipticalCage: YKL
		{
			private Yts bounds;

			private Yts shape;

			internal override void CC(YtG layout) 
			{
				this.m(layout).x(this.x, this.y, this.width, this.height);
			}

			internal override void hA(YtG layout, tx graph) 
			{
				layout.l(this.bounds);
				layout.m(this.shape);
			}

			internal override void hy(YtG layout, tx graph) 
			{
				layout.a(this.bounds);
				layout.dv(this.shape);
			}

			public override string ToString() 
			{
				return Vf.L(new object[]
				{
					"Elliptical Cage OutputRestriction x:",
					this.x,
					" y:",
					this.y,
					" width:",
					this.width,
					" height:",
					this.height
				}, 654, 760);
			}

			private readonly double x;

			private readonly double y;

			private readonly double width;

			private readonly double height;

			public EllipticalCage(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.bounds = new YKN(new YC.Gc(x, y, width, height));
				// The ellipse centre is the rectangle's centre and its radii are half the sides.
				// The rectangle (0, 0, 100, 40) gives centre (50, 20) with radii 50 and 20.
				this.shape = new YNB(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}
		}

		/// <summary>
		/// Bounds the output to the given aspect ratio.
		/// </summary>
		private sealed class AspectRatio: YKL 
		{
			internal override void CC(YtG layout) 
			{
				// Only CC is overridden, so attaching and detaching use the empty base hooks.
				this.m(layout).a(this.ratio);
			}

			public override string ToString() 
			{
				return YiY.W<object, object>("Aspect Ratio OutputRestriction ", (object)this.ratio, ' ', 55);
			}

			private readonly double ratio;

			public AspectRatio(double ratio)
			{
				this.ratio = ratio;
			}
		}
	}
}
