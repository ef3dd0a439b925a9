/*
 * Defines output restrictions for a layout engine: a shared no-restriction instance, plus
 * rectangle, circle, ellipse and aspect-ratio variants built through static factories. Each
 * variant's Tq configures a YUR handler that it finds on the engine or adds to it. The cage
 * variants also hand a bounds object and a shape to engine calls in RG, and pass the same objects
 * to the matching calls in Rh. Yib calls Tq and then RG when it attaches a graph, and Rh when it
 * detaches it.
 */
namespace b {
	public abstract class YiL {
		/// <summary>
		/// Shared default instance; its Tq only calls l() on the engine's YUR handler.
		/// </summary>
		public static readonly YiL C = new YiL.NoRestriction();
		internal abstract void Tq(YbV engine);
		internal virtual void RG(YbV engine, RW graph) {
		}
		internal virtual void Rh(YbV engine, RW graph) {
		}
		/// <summary>
		/// Walks the handlers from the engine's ab() cursor and returns the first one that is a
		/// YUR. When none is found, it creates a new YUR and registers it with engine.a, so every
		/// Tq override has a handler to configure.
		/// </summary>
		internal virtual YUR Tk(YbV engine) {
			Rk cursor = ((RE)engine.ab()).y();
			while(cursor.H) {
				Ybz handler = (Ybz)cursor.M();
				if(handler is YUR)
					return (YUR)handler;
			}
			YUR restriction = new YUR();
			engine.a((Ybz)restriction);
			return restriction;
		}
		/// <summary>
		/// Private, so only the nested variants can derive from this class; instances come from C
		/// and the static factories.
		/// </summary>
		private YiL() {
		}
		public static YiL V(double x, double y, double width, double height) {
			return new YiL.RectangularCage(x, y, width, height);
		}
		/// <summary>
		/// The constructor takes centre x, then radius, then centre y, and the arguments are passed
		/// in that same order.
		/// </summary>
		public static YiL ba(double centerX, double centerY, double radius) {
			return new YiL.CircularCage(centerX, radius, centerY);
		}
		public static YiL F(double x, double y, double width, double height) {
			return new YiL.EllipticalCage(x, y, width, height);
		}
		public static YiL Tf(double ratio) {
			return new YiL.AspectRatio(ratio);
		}
		private sealed class NoRestriction: YiL {
			public NoRestriction() {
			}
			internal override void Tq(YbV engine) {
				Tk(engine).l();
			}
			public override string ToString() {
				return "OutputRestriction.NONE";
			}
		}
		private sealed class RectangularCage: YiL {
			private Ybj bounds;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			public RectangularCage(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				// A rectangular cage uses the same object for both the bounds calls and the shape
				// calls in RG and Rh.
				bounds = new YiO(new Yn.RG(x, y, width, height));
			}
			internal override void Tq(YbV engine) {
				Tk(engine).d(x, y, width, height);
			}
			internal override void RG(YbV engine, RW graph) {
				// Rh passes these same objects to engine.a and engine.fk; Yib calls RG on attach
				// and Rh on detach.
				engine.Y(bounds);
				engine.l(bounds);
			}
			internal override void Rh(YbV engine, RW graph) {
				engine.a(bounds);
				engine.fk(bounds);
			}
			public override string ToString() {
				object[] parts = new object[8];
				parts[0] = "Rectangular Cage OutputRestriction x:";
				parts[1] = x;
				parts[2] = " y:";
				parts[3] = y;
				parts[4] = " w:";
				parts[5] = width;
				parts[6] = " h:";
				parts[7] = height;
				return EY.t(parts, 936, 919);
			}
		}
		private sealed class CircularCage: YiL {
			private Ybj bounds;
			private Ybj shape;
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;
			public CircularCage(double centerX, double radius, double centerY) {
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// Bounds is the square around the circle: centre (10, 20) with radius 5 gives x 5,
				// y 15, width 10 and height 10.
				bounds = new YiO(new Yn.RG(centerX - radius, centerY - radius, radius * 2, radius * 2));
				shape = new YUM(centerX, centerY, radius, radius);
			}
			internal override void Tq(YbV engine) {
				Tk(engine).Q(centerX, centerY, radius);
			}
			internal override void RG(YbV engine, RW graph) {
				engine.Y(bounds);
				engine.l(shape);
			}
			internal override void Rh(YbV engine, RW graph) {
				engine.a(bounds);
				engine.fk(shape);
			}
			public override string ToString() {
				object[] parts = new object[6];
				parts[0] = "Circular Cage OutputRestriction center x:";
				parts[1] = centerX;
				parts[2] = " center y:";
				parts[3] = centerY;
				parts[4] = " radius:";
				parts[5] = radius;
				return EY.t(parts, 869, 858);
			}
		}
		private sealed class EllipticalCage: YiL {
			private Ybj bounds;
			private Ybj shape;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;
			public EllipticalCage(double x, double y, double width, double height) {
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				bounds = new YiO(new Yn.RG(x, y, width, height));
				// The shape takes a centre and half-axes: x 0, y 0, width 40, height 20 gives
				// centre (20, 10) with radii 20 and 10.
				shape = new YUM(x + width * 0.5, y + height * 0.5, width * 0.5, height * 0.5);
			}
			internal override void Tq(YbV engine) {
				Tk(engine).u(x, y, width, height);
			}
			internal override void RG(YbV engine, RW graph) {
				engine.Y(bounds);
				engine.l(shape);
			}
			internal override void Rh(YbV engine, RW graph) {
				engine.a(bounds);
				engine.fk(shape);
			}
			public override string ToString() {
				object[] parts = new object[8];
				parts[0] = "Elliptical Cage OutputRestriction x:";
				parts[1] = x;
				parts[2] = " y:";
				parts[3] = y;
				parts[4] = " width:";
				parts[5] = width;
				parts[6] = " height:";
				parts[7] = height;
				return EY.t(parts, 615, 600);
			}
		}
		private sealed class AspectRatio: YiL {
			private readonly double ratio;
			public AspectRatio(double ratio) {
				this.ratio = ratio;
			}
			internal override void Tq(YbV engine) {
				Tk(engine).a(ratio);
			}
			public override string ToString() {
				return jO.G<object, object>("Aspect Ratio OutputRestriction ", (object)ratio, '˧', 742);
			}
		}
	}
}
