/*
 * Walks a DRb tree and hands each node to a.Cm: L and K loop over a DX work list, adding children
 * through K or e, while n recurses so children come before their parent; D and X start at b.gy().
 */
namespace S
{
	internal sealed class Due
	{
		public static void L(DRI a, DRb b)
		{
			DX c = new DX();
			c.K(b);
			while (!c.E)
			{
				DRb d = (DRb) c.J();
				a.Cm(d);
				Df e = d.it();
				while (e.L)
				{
					c.K((DRb) e.N);
					e.h();
				}
			}
		}
		
		public static void D(DRI a, DuK b)
		{
			K(a, b.gy());
		}
		
		public static void K(DRI a, DRb b)
		{
			DX c = new DX();
			c.e(b);
			while (!c.E)
			{
				DRb d = (DRb) c.J();
				a.Cm(d);
				Df e = d.it();
				while (e.L)
				{
					c.e((DRb) e.N);
					e.h();
				}
			}
		}
		
		public static void n(DRI a, DRb b)
		{
			Df c = b.it();
			while (c.L)
			{
				DRb d = (DRb) c.N;
				n(a, d);
				c.h();
			}
			a.Cm(b);
		}
		
		public static void X(DRI a, DuK b)
		{
			n(a, b.gy());
		}
	}
}
