/*
 * Holds the per-algorithm state of a grouping feature and the rectangular constraint it uses. r
 * reads a group provider from the graph under mIl.x and falls back to aO.U(true) when none is
 * registered. fRw wraps one provider, and its XV returns that provider for any graph. B releases E
 * through the layout graph's ET and l through the algorithm's b. It clears each field, so a second
 * call does nothing. fRj describes a rectangle with a margin band and writes a node's force into a
 * result vector.
 */
namespace d
{
	internal sealed partial class mIQ :  mmW
	{
		private readonly mmN L;
		private RT E;
		private mIQ.fRw l;
		internal mIQ(mmN algorithm)
		{
			L = algorithm;
		}
		private RJ r(IV graph)
		{
			RJ provider = graph.il(mIl.x);
			if (provider == null)
			{
				provider = aO.U(true);
			}
			return provider;
		}
		internal void B(mmD layout)
		{
			if (E != null)
			{
				layout.@do().ET(E);
				E = null;
			}
			if (l != null)
			{
				L.b(l);
				l = null;
			}
		}
		internal sealed class fRw :  mIC
		{
			private RJ provider;
			internal fRw(RJ groupProvider)
			{
				provider = groupProvider;
			}
			protected override RJ XV(IV graph)
			{
				return provider;
			}
		}
		/// <summary>
		/// left and top are the corner, and centerX and centerY are cached from them. Each setter
		/// recomputes the matching center coordinate, so size and position must change through the
		/// setters or U for the cache to stay right.
		/// </summary>
		internal sealed class fRj :  mmU
		{
			private double margin = 50;
			private double width;
			private double height;
			private double left;
			private double top;
			private double centerX;
			private double centerY;
			public void U(double newLeft, double newTop, double newWidth, double newHeight)
			{
				left = newLeft;
				top = newTop;
				width = newWidth;
				height = newHeight;
				centerX = left + width / 2;
				centerY = top + height / 2;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double e()
			{
				return margin;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void d(double value)
			{
				margin = value;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double b()
			{
				return height;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void b(double value)
			{
				height = value;
				centerY = top + value / 2;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double c()
			{
				return width;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void e(double value)
			{
				width = value;
				centerX = left + value / 2;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return left;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double value)
			{
				left = value;
				centerX = value + width / 2;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double d()
			{
				return top;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void c(double value)
			{
				top = value;
				centerY = value + height / 2;
			}
			public fRj()
			{
				// All fields are still 0 here, so the center is (0, 0), and TT returns results
				// unchanged until a positive size is set.
				centerX = left + width / 2;
				centerY = top + height / 2;
			}
			public fRj(double newLeft, double newTop, double newWidth, double newHeight, double newMargin)
			{
				// These lines see only zero fields; U then sets the real center.
				centerX = left + width / 2;
				centerY = top + height / 2;
				U(newLeft, newTop, newWidth, newHeight);
				margin = newMargin;
			}
			/// <summary>
			/// Five outcomes are possible. Outside the outer rectangle the result gets Wk(). Inside
			/// the inner rectangle (size minus margin on each side) it gets the offset from the
			/// center and Wa(). In a side strip of the band it gets the distance to the outer edge
			/// divided by margin. Otherwise it gets both push values, Wa() and a strength through
			/// RV, or Wk() when it is too far into a corner.
			/// </summary>
			public mmy TT(mmV node, mmB context, mmJ result)
			{
				mmy position = node.h0();
				// A non-positive width or height returns result as passed in, without Wk(), so
				// whatever the caller left in it stays.
				if (width <= 0 || height <= 0)
				{
					return result;
				}
				double innerWidth = width - 2 * margin;
				double innerHeight = height - 2 * margin;
				double dx = position.ex() - centerX;
				double dy = position.ez() - centerY;
				if (Vg.GL.R(dx, 805, 797) > width / 2 || Vg.GL.R(dy, 453, 509) > height / 2)
				{
					result.Wk();
					return result;
				}
				if (Vg.GL.R(dx, 327, 383) <= innerWidth / 2 && Vg.GL.R(dy, 724, 748) <= innerHeight / 2)
				{
					result.Tl(dx, dy, 0);
					result.Wa();
					return result;
				}
				double pushX = 0;
				double pushY = 0;
				// Example: left 0, width 200 and margin 50 give centerX 100 and innerWidth 100. A
				// node at x 170 has dx 70, which is above 50. pushX is then 100 - 70 = 30, and
				// within the inner height the result is (0.6, 0, 0).
				if (dx > innerWidth / 2)
				{
					pushX = width / 2 - dx;
					if (Vg.GL.R(dy, 551, 543) <= innerHeight / 2)
					{
						result.Tl(pushX / margin, 0, 0);
						return result;
					}
				}
				else if (dx < -innerWidth / 2)
				{
					pushX = -width / 2 - dx;
					if (Vg.GL.R(dy, 584, 624) <= innerHeight / 2)
					{
						result.Tl(pushX / margin, 0, 0);
						return result;
					}
				}
				if (dy > innerHeight / 2)
				{
					pushY = height / 2 - dy;
					if (Vg.GL.R(dx, 768, 824) <= innerWidth / 2)
					{
						result.Tl(0, pushY / margin, 0);
						return result;
					}
				}
				else if (dy < -innerHeight / 2)
				{
					pushY = -height / 2 - dy;
					if (Vg.GL.R(dx, 158, 166) <= innerWidth / 2)
					{
						result.Tl(0, pushY / margin, 0);
						return result;
					}
				}
				// This is reached when none of the single-axis cases returned. The strength is 1
				// at distance 0 and 0 at a distance equal to margin; for example, distance 20 with
				// margin 50 gives 0.6.
				double gapX = margin - Vg.GL.R(pushX, 669, 677);
				double gapY = margin - Vg.GL.R(pushY, 510, 454);
				double distance = Vg.GL.R(gapX * gapX + gapY * gapY, 189, 139);
				if (distance > margin)
				{
					result.Wk();
					return result;
				}
				double strength = 1 - distance / margin;
				result.Tl(pushX, pushY, 0);
				result.Wa();
				result.RV(strength);
				return result;
			}
		}
	}
	internal sealed class mIT : aI
	{
		public mIT()
		{
		}
		/// <summary>
		/// Returns true for any graph, so this check never rejects one.
		/// </summary>
		public override bool TY(IV a)
		{
			return true;
		}

		internal static char t<T0>(T0 text, int index, char key, short salt) where T0 : class
		{
			char result = default(char);
			int counter = 0;
			int state = 3;
			char[] chars = mDE.TS;
			byte[] firstBytes = mWJ.TM;
			byte[] secondBytes = ER.E;
			while (true)
			{
				switch (state)
				{
				case 0:
					RX.Bx.Tf[21] = (char)((RX.Bx.Tf[21] ^ salt) & 199);
					counter++;
					state = (key * key + key) % 2 == 0 ? 6 : 8;
					break;
				case 2:
					result = 'j';
					state = chars[266] - chars[266];
					break;
				case 3:
					counter = 0;
					state = chars[230] - 56354;
					break;
				case 4:
				case 7:
				case 9:
					result = ((string)(object)text)[index];
					state = 0;
					break;
				case 5:
				case 10:
					state = 11;
					break;
				case 6:
					return result;
				case 8:
					state = secondBytes[17];
					break;
				case 11:
					state = ((key ^ salt) - 81 ^ counter) == 0 ? 7 : firstBytes[102] - 201;
					break;
				default:
					state = 3;
					break;
				}
			}
		}
	}
}
