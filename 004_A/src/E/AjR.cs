namespace E
{
	using yF = zaldaNia.jalsaTro;
	using yA = zaldaNia.jalsaTro.Algorithms;

	/// <summary> Specifies how objects may expand themselves and therefore, affect  the drawing's final
	/// 						size.
	/// 
	/// </summary>
	public abstract class AjR
	{
		/// <summary>
		/// Shared instance that places no restriction; it only resets the bound object in the
		/// postprocessing phase.
		/// </summary>
		public static readonly AjR cdk = new SVF();

		/// <summary> Creates an OutputRestriction that may inscribe objects in a hypothetical
		/// 	rectangle in which it shall remain. That means, if the algorithm that uses
		/// 	this output restriction must expand objects (size) <code>getSizeValue</code>
		/// 	created by this restriction is called with the new bounds and it  should be
		/// 	ensured a reasonable arrangement of these objects.
		/// 	The rectangle has its upper left corner in <code>(x,y)</code> and its width
		/// 	and height are <code>width</code> and <code>height</code>.
		/// 
		/// </summary>
		public static AjR F(double a, double b, double c, double d)
		{
			// Arguments are passed in order as x, y, width and height of the rectangle.
			return new SVw(a, b, c, d);
		}

		/// <summary> Creates an OutputRestriction that may inscribe objects in a hypothetical
		/// 	circle in which it shall remain. That means, if the algorithm that uses
		/// 	this output restriction must expand objects (size) <code>getSizeValue</code>
		/// 	created by this restriction is called with the new bounds and it  should be
		/// 	ensured a reasonable arrangement of these objects.
		/// 	The circle is centered in <code>(centerx,centery)</code> and has the radius
		/// 	<code>radius</code>.
		/// 
		/// </summary>
		public static AjR K(double a, double b, double c)
		{
			// Parameters arrive as (centerx, centery, radius) but SVA expects (centerx, radius,
			// centery), so the second and third are swapped here on purpose.
			return new SVA(a, c, b);
		}

		/// <summary> Creates an OutputRestriction that may inscribe objects in a hypothetical
		/// 	ellipsis in which it shall remain. That means, if the algorithm that uses
		/// 	this output restriction must expand objects (size) <code>getSizeValue</code>
		/// 	  created by this restriction is called with the new bounds and it  should be
		/// 	ensured a reasonable arrangement of these objects.
		/// 	The ellipsis is inscribed in the rectangle with the upper left corner
		/// 	<code>(x,y)</code> and the size <code>(width,height)</code>.
		/// 
		/// </summary>
		public static AjR A(double a, double b, double c, double d)
		{
			// Arguments give the bounding rectangle of the ellipse, not its center and radii.
			return new SVm(a, b, c, d);
		}

		/// <summary> Creates an OutputRestriction that may specify the desired aspect
		/// 	ratio of a drawing. That means, if the algorithm that uses this
		/// 	output restriction must expand objects (size) <code>getSizeValue</code>
		/// 	created by this restriction is called with a root rectangle calculated by
		/// 	using the previously set aspect ratio.
		/// 
		/// </summary>
		public static AjR P(double a)
		{
			return new SVB(a);
		}

		/// <summary>
		/// Private constructor, so only the nested classes in this file can extend the type.
		/// </summary>
		private AjR()
		{
		}
		/// <summary> In the postprocessing phase the actual bounds of the layout are calculated.
		/// 	Using these bounds OutputRestrictions are called.
		/// </summary>
		internal abstract void qJ(AAu p0);


		/// <summary> In the phase before layout the AutoBounds are inserted as an object into
		/// 	the LayoutGraph to constraint the layout.
		/// </summary>
		internal virtual void gY(AAu a, hY b)
		{
		}

		/// <summary> The sizes of the graph elements may have been changed by the layouter.
		/// 	As AutoBounds have to be fixed some have to change their sizes or be
		/// 	completely replaced by smaller ones to ensure a steady layout.
		/// </summary>
		internal virtual void gu(AAu a, hY b)
		{
		}

		/// <summary> If the AutoBounds Mixins are not already provided the standard
		/// 	AutoBounds are inserted.
		/// </summary>
		internal virtual AYs r(AAu a)
		{
			// Scans the existing mixins of the layout for one that is already an AYs and reuses
			// the first match, so repeated calls never stack several bound objects.
			jM b = ((jE)a.ab()).M();
			while (b.P)
			{
				AAk c = (AAk)b.g();
				if (c is AYs)
				{
					return (AYs)c;
				}
			}
			// No AYs was found, so a fresh one is created and registered with the layout before
			// being returned; the caller always gets a non-null instance.
			AYs d = new AYs();
			a.a(d);
			return d;
		}

		/// <seealso cref="OutputRestriction.create(double,double,double,double)">
		/// </seealso>
		private sealed class SVw : AjR
		{
			private AAj n;
			private readonly double S;
			private readonly double h;
			private readonly double T;
			private readonly double P;

			public SVw(double a, double b, double c, double d)
			{
				S = a;
				h = b;
				T = c;
				P = d;
				// The cage rectangle is built once and the same instance is added before layout
				// and removed afterwards, so add and remove act on one object.
				n = new Ahc(new AE.SV(a, b, c, d));
			}

			internal override void qJ(AAu a)
			{
				r(a).G(S, h, T, P);
			}

			internal override void gY(AAu a, hY b)
			{
				// Both calls use the same cage object; gu undoes them with the matching a and vR
				// calls, so every gY call should be paired with a gu call.
				a.W(n);
				a.j(n);
			}

			internal override void gu(AAu a, hY b)
			{
				a.a(n);
				a.vR(n);
			}

			public override string ToString()
			{
				return "Rectangular Cage OutputRestriction " + "x:" + S + " y:" + h + " w:" + T + " h:" + P;
			}
		}

		/// <seealso cref="OutputRestriction.create(double,double,double)">
		/// </seealso>
		private sealed class SVA : AjR
		{
			private AAj W;
			private AAj O;
			private readonly double cdl;
			private readonly double cdm;
			private readonly double M;

			public SVA(double a, double b, double c)
			{
				cdl = a;
				cdm = b;
				M = c;
				// Bounding square of the circle, e.g. center (10, 20) with radius 5 gives x 5, y
				// 15 and side 10.
				W = new Ahc(new AE.SV(a - b, c - b, b * 2, b * 2));
				// Circular cage given as center plus equal horizontal and vertical radii.
				O = new Ajd(a, c, b, b);
			}

			internal override void qJ(AAu a)
			{
				// Argument order is center x, center y, radius, which differs from the constructor
				// order.
				r(a).s(cdl, M, cdm);
			}

			internal override void gY(AAu a, hY b)
			{
				// The rectangle cage goes through W and the elliptical cage through j; gu removes
				// them through the matching a and vR calls.
				a.W(W);
				a.j(O);
			}

			internal override void gu(AAu a, hY b)
			{
				a.a(W);
				a.vR(O);
			}

			public override string ToString()
			{
				return "Circular Cage OutputRestriction " + "center x:" + cdl + " center y:" + M + " radius:" + cdm;
			}
		}

		/// <seealso cref="OutputRestriction.create(double,double,double,double)">
		/// </seealso>
		private sealed class SVm : AjR
		{
			private AAj W;
			private AAj O;
			private readonly double T;
			private readonly double w;
			private readonly double p;
			private readonly double U;

			public SVm(double a, double b, double c, double d)
			{
				T = a;
				w = b;
				p = c;
				U = d;
				W = new Ahc(new AE.SV(a, b, c, d));
				// Converts the bounding rectangle to center and half-axes, e.g. x 0, y 0, width
				// 40, height 20 gives center (20, 10) and radii 20 and 10.
				O = new Ajd(a + c * 0.5, b + d * 0.5, c * 0.5, d * 0.5);
			}

			internal override void qJ(AAu a)
			{
				r(a).B(T, w, p, U);
			}

			internal override void gY(AAu a, hY b)
			{
				a.W(W);
				a.j(O);
			}

			internal override void gu(AAu a, hY b)
			{
				a.a(W);
				a.vR(O);
			}

			public override string ToString()
			{
				return "Elliptical Cage OutputRestriction " + "x:" + T + " y:" + w + " width:" + p + " height:" + U;
			}
		}

		/// <seealso cref="OutputRestriction.create(double)">
		/// </seealso>
		private sealed class SVB : AjR
		{
			private readonly double W;

			public SVB(double a)
			{
				W = a;
			}

			internal override void qJ(AAu a)
			{
				// The aspect ratio variant adds no cage objects before layout and only hands the
				// ratio to the bound object afterwards.
				r(a).a(W);
			}

			public override string ToString()
			{
				return "Aspect Ratio OutputRestriction " + W;
			}
		}

		/// <summary> This class represents OutputRestriction that places no restrictions on the
		/// 							output and are ignored by the layouter responsible for the corresponding
		/// 							task.
		/// 
		/// 
		/// </summary>
		private sealed class SVF : AjR
		{
			public SVF()
			{
			}

			internal override void qJ(AAu a)
			{
				// Even the unrestricted case calls r, so an AYs is still ensured on the layout.
				r(a).j();
			}

			/// <returns> the class name.
			/// </returns>
			public override string ToString()
			{
				return "OutputRestriction.NONE";
			}
		}
	}
}
