/*
 * Applies an aspect-ratio force. a(YYD) takes OJ.V of aspectRatio divided by the width-to-height
 * ratio read from c.d(). xx returns d unchanged when YGD.G or hD.A flags that factor or it is
 * below 1e-7. Otherwise it calls position.JL(c.d().dj(), d) and passes d.xq the x component times
 * the factor minus x, and the y component divided by the factor minus y.
 */
namespace T
{
	internal sealed class Yvx : YfN
	{
		private double aspectRatio;
		internal Yvx(double b)
		{
			this.aspectRatio = b;
		}
		/// <summary>
		/// With no argument, the target ratio defaults to 0.2.
		/// </summary>
		internal Yvx() : this(0.2)
		{
		}
		public YYw xx(YYl b, YYD c, YYZ d)
		{
			YYw position = b.h0();
			double factor = this.a(c);
			if (YGD.G(factor, 497, 483))
			{
				return d;
			}
			if (factor < 1E-07)
			{
				return d;
			}
			if (hD.A(factor, 'ń', 'ı'))
			{
				return d;
			}
			position.JL(c.d().dj(), d);
			d.xq(d.ex() * factor - d.ex(), d.ez() / factor - d.ez(), 0.0);
			return d;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return this.aspectRatio;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double b)
		{
			this.aspectRatio = b;
		}
		internal double a(YYD b)
		{
			double width = b.d().dg();
			double height = b.d().dh();
			double ratio = width / height;
			return OJ.V(this.aspectRatio / ratio, 472, 480);
		}
	}
}
