/*
 * Bundles a layouter with a node map and a wrapped provider for fixed groups, plus a
 * rectangle-based force model. J hands the map back to the layout graph via ww and the provider
 * back to the layouter via b. It nulls each field afterwards, so a repeated call does nothing. TgQ
 * returns one stored provider for any graph. TgT derives a node force from the node's offset
 * against a rectangle and against an inner rectangle shrunk by a margin.
 */
using l;

namespace l
{
	/// <summary>
	/// Processing step for fixed group nodes, managed by <seealso cref="T:l.FAx" />.
	/// </summary>
	internal sealed class FAO : FYu
	{
		/// <summary>
		/// Reference to the layouter that this step is bound to
		/// </summary>
		private readonly FYi layouter;
		private uc groupMap;
		private FAO.TgQ groupProvider;

		internal FAO(FYi layouter)
		{
			this.layouter = layouter;
		}

		/// <summary>
		/// Returns the graph's provider under FAx.d, or Yn.g(true) when the graph has none.
		/// </summary>
		private Fs GetFixedGroupProvider(uM graph)
		{
			Fs provider = graph.xB(FAx.d);
			if (provider == null)
			{
				provider = Yn.g(true);
			}
			return provider;
		}

		/// <summary>
		/// Releases the map and the provider that were registered by this step.
		/// </summary>
		internal void J(FYc layout)
		{
			if (groupMap != null)
			{
				layout.@do().ww(groupMap);
				groupMap = null;
			}
			if (groupProvider != null)
			{
				layouter.b(groupProvider);
				groupProvider = null;
			}
		}

		internal sealed class TgQ : FAF
		{
			private Fs provider;

			internal TgQ(Fs provider)
			{
				this.provider = provider;
			}

			protected override Fs oY(uM graph)
			{
				return provider;
			}
		}

		/// <summary>
		/// Force model that keeps nodes inside a rectangle, pushing them away from its borders.
		/// </summary>
		internal sealed class TgT : FYh
		{
			private double width;
			private double height;
			private double left;
			private double top;
			private double centerX;
			private double centerY;
			/// <summary>
			/// The inner rectangle is the outer one shrunk by this margin on each side, so a width
			/// of 200 gives an inner width of 100.
			/// </summary>
			private double margin = 50;

			public TgT()
			{
				centerX = left + width / 2;
				centerY = top + height / 2;
			}

			public TgT(double x, double y, double w, double h, double border)
			{
				centerX = left + width / 2;
				centerY = top + height / 2;
				i(x, y, w, h);
				margin = border;
			}

			/// <summary>
			/// Each bounds setter recomputes its center coordinate, keeping centerX at left plus
			/// half the width and centerY at top plus half the height.
			/// </summary>
			public void i(double x, double y, double w, double h)
			{
				left = x;
				top = y;
				width = w;
				height = h;
				centerX = left + width / 2;
				centerY = top + height / 2;
			}

			public double e()
			{
				return margin;
			}

			public void d(double value)
			{
				margin = value;
			}

			public double b()
			{
				return height;
			}

			public void b(double value)
			{
				height = value;
				centerY = top + value / 2;
			}

			public double c()
			{
				return width;
			}

			public void e(double value)
			{
				width = value;
				centerX = left + value / 2;
			}

			public double a()
			{
				return left;
			}

			public void a(double value)
			{
				left = value;
				centerX = value + width / 2;
			}

			public double d()
			{
				return top;
			}

			public void c(double value)
			{
				top = value;
				centerY = value + height / 2;
			}

			public FYW YY(FYJ info, FYY context, FYt force)
			{
				FYW position = info.h0();
				// A non-positive width or height leaves force exactly as it was passed in.
				if (width <= 0 || height <= 0)
				{
					return force;
				}
				double innerWidth = width - 2 * margin;
				double innerHeight = height - 2 * margin;
				double dx = position.ex() - centerX;
				double dy = position.ez() - centerY;
				if (FYd.Q(dx, 340, 'ĭ') > width / 2 || FYd.Q(dy, 365, 'Ĕ') > height / 2)
				{
					force.MC();
					return force;
				}
				if (FYd.Q(dx, 891, '̂') <= innerWidth / 2 && FYd.Q(dy, 943, 'ϖ') <= innerHeight / 2)
				{
					force.Yq(dx, dy, 0);
					force.Mj();
					return force;
				}
				double pushX = 0;
				double pushY = 0;
				// Beyond the right inner edge, pushX is the remaining distance to the outer edge:
				// width 200, margin 50 and dx 80 give 100 - 80 = 20, and with dy inside the inner
				// band the x component is 20 / 50 = 0.4.
				if (dx > innerWidth / 2)
				{
					pushX = width / 2 - dx;
					if (FYd.Q(dy, 40, 'Q') <= innerHeight / 2)
					{
						force.Yq(pushX / margin, 0, 0);
						return force;
					}
				}
				else if (dx < -innerWidth / 2)
				{
					pushX = -width / 2 - dx;
					if (FYd.Q(dy, 287, 'Ŧ') <= innerHeight / 2)
					{
						force.Yq(pushX / margin, 0, 0);
						return force;
					}
				}
				if (dy > innerHeight / 2)
				{
					pushY = height / 2 - dy;
					if (FYd.Q(dx, 717, 'ʴ') <= innerWidth / 2)
					{
						force.Yq(0, pushY / margin, 0);
						return force;
					}
				}
				else if (dy < -innerHeight / 2)
				{
					pushY = -height / 2 - dy;
					if (FYd.Q(dx, 922, 'ϣ') <= innerWidth / 2)
					{
						force.Yq(0, pushY / margin, 0);
						return force;
					}
				}
				// Only nodes outside the inner band on both axes reach here, so pushX and pushY
				// are both set.
				double restX = margin - FYd.Q(pushX, 642, '˻');
				double restY = margin - FYd.Q(pushY, 877, '̔');
				double distance = Feg.J(restX * restX + restY * restY, '˱', 658);
				if (distance > margin)
				{
					force.MC();
					return force;
				}
				// scale falls from 1 at distance 0 to 0 at a distance equal to margin; a distance
				// of 25 against a margin of 50 gives 0.5.
				double scale = 1 - distance / margin;
				force.Yq(pushX, pushY, 0);
				force.Mj();
				force.SY(scale);
				return force;
			}
		}
	}
}
