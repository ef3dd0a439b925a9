/*
 * Output restrictions that FAq applies around each run: oA configures the stage's Fcd, which Q
 * finds or adds. The three cage variants also hand bounds and cage stages to the stage in MF and
 * take them back in MW. The private constructor limits subclasses to the nested ones, reached
 * through the static factories and the J instance for no restriction.
 */
namespace l
{
	/// Specifies an output restriction for the layout result.
	abstract public class FAr
	{
		internal abstract void oA(FYi stage);

		internal virtual void MF(FYi stage, uM graph)
		{
		}

		internal virtual void MW(FYi stage, uM graph)
		{
		}

		/// <summary>
		/// Walks stage.ab() for an Fcd and returns it; when none turns up, a new Fcd is added to
		/// the stage and returned, so oA never gets null.
		/// </summary>
		internal virtual Fcd Q(FYi stage)
		{
			up cursor = ((un) stage.ab()).x();
			while (cursor.J)
			{
				FYh current = (FYh) cursor.M();
				if (current is Fcd)
				{
					return (Fcd) current;
				}
			}

			Fcd fcd = new Fcd();
			stage.a((FYh) fcd);
			return fcd;
		}

		private FAr()
		{
		}

		/// Creates a rectangular cage restriction.
		public static FAr Q(double x, double y, double width, double height)
		{
			return new Tga(x, y, width, height);
		}

		/// Creates a circular cage restriction.
		public static FAr R(double centerX, double centerY, double radius)
		{
			// Tgc takes radius before centerY, so the arguments are reordered here.
			return new Tgc(centerX, radius, centerY);
		}

		/// Creates an elliptical cage restriction.
		public static FAr i(double x, double y, double width, double height)
		{
			return new TgN(x, y, width, height);
		}

		/// Creates an aspect ratio restriction.
		public static FAr i(double ratio)
		{
			return new TgI(ratio);
		}

		/// Specifies that no output restriction should be performed.
		public static readonly FAr J = new TgM();

		sealed class TgM : FAr
		{
			public TgM()
			{
			}

			/// <summary>
			/// Even with no restriction, the stage's Fcd is reached and f() is called on it.
			/// </summary>
			internal override void oA(FYi stage)
			{
				Q(stage).f();
			}

			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}

		sealed class Tga : FAr
		{
			/// <summary>
			/// Built once in the constructor and reused for every run, so MF and MW pass the same
			/// instance.
			/// </summary>
			private FYu boundsStage;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;

			public Tga(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsStage = new FAz(new Fv.Tb(x, y, width, height));
			}

			internal override void oA(FYi stage)
			{
				Q(stage).w(x, y, width, height);
			}

			/// <summary>
			/// The rectangle passes its bounds stage to both calls, while the circular and
			/// elliptical variants pass a separate FAv cage to J and Se.
			/// </summary>
			internal override void MF(FYi stage, uM graph)
			{
				stage.l(boundsStage);
				stage.J(boundsStage);
			}

			internal override void MW(FYi stage, uM graph)
			{
				stage.a(boundsStage);
				stage.Se(boundsStage);
			}

			public override string ToString()
			{
				object[] objs = new object[8];
				objs[0] = "Rectangular Cage OutputRestriction x:"; 
				objs[1] = x; 
				objs[2] = " y:"; 
				objs[3] = y; 
				objs[4] = " w:"; 
				objs[5] = width; 
				objs[6] = " h:"; 
				objs[7] = height; 
				return Fcu.t(objs, 'ǹ', 439);
			}
		}

		sealed class Tgc : FAr
		{
			private FYu boundsStage;
			private FYu cageStage;
			private readonly double centerX;
			private readonly double radius;
			private readonly double centerY;

			public Tgc(double centerX, double radius, double centerY)
			{
				this.centerX = centerX;
				this.radius = radius;
				this.centerY = centerY;
				// The bounds are the square around the circle: center (100,50) and radius 20 give
				// x 80, y 30, width and height 40; the FAv cage gets the radius for both of its
				// last two arguments.
				boundsStage = new FAz(new Fv.Tb(centerX - radius, centerY - radius, radius*2, radius*2));
				cageStage = new FAv(centerX, centerY, radius, radius);
			}

			internal override void oA(FYi stage)
			{
				Q(stage).l(centerX, centerY, radius);
			}

			internal override void MF(FYi stage, uM graph)
			{
				stage.l(boundsStage);
				stage.J(cageStage);
			}

			internal override void MW(FYi stage, uM graph)
			{
				stage.a(boundsStage);
				stage.Se(cageStage);
			}

			public override string ToString()
			{
				object[] objs = new object[6];
				objs[0] = "Circular Cage OutputRestriction center x:"; 
				objs[1] = centerX; 
				objs[2] = " center y:"; 
				objs[3] = centerY; 
				objs[4] = " radius:"; 
				objs[5] = radius; 
				return Fcu.t(objs, 'ę', 343);
			}
		}

		sealed class TgN : FAr
		{
			private FYu boundsStage;
			private FYu cageStage;
			private readonly double x;
			private readonly double y;
			private readonly double width;
			private readonly double height;

			public TgN(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				boundsStage = new FAz(new Fv.Tb(x, y, width, height));
				// The cage is centered in the box, with half the width and half the height as its
				// last two arguments: x 0, y 0, width 200, height 100 give center (100,50) and
				// values 100 and 50.
				cageStage = new FAv(x + width*0.5, y + height*0.5, width*0.5, height*0.5);
			}

			internal override void oA(FYi stage)
			{
				Q(stage).v(x, y, width, height);
			}

			internal override void MF(FYi stage, uM graph)
			{
				stage.l(boundsStage);
				stage.J(cageStage);
			}

			internal override void MW(FYi stage, uM graph)
			{
				stage.a(boundsStage);
				stage.Se(cageStage);
			}

			public override string ToString()
			{
				object[] objs = new object[8];
				objs[0] = "Elliptical Cage OutputRestriction x:"; 
				objs[1] = x; 
				objs[2] = " y:"; 
				objs[3] = y; 
				objs[4] = " width:"; 
				objs[5] = width; 
				objs[6] = " height:"; 
				objs[7] = height; 
				return Fcu.t(objs, 'ʀ', 718);
			}
		}

		sealed class TgI : FAr
		{
			readonly double ratio;

			public TgI(double ratio)
			{
				this.ratio = ratio;
			}

			/// <summary>
			/// The aspect-ratio restriction only configures Fcd; it inherits the empty MF and MW,
			/// so it adds no stages.
			/// </summary>
			internal override void oA(FYi stage)
			{
				Q(stage).a(ratio);
			}

			public override string ToString()
			{
				return zA.I<object, object>("Aspect Ratio OutputRestriction ", ratio, 839, 847);
			}
		}
	}
}
