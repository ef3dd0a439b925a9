/*
 * Computes integer x and y positions for the nodes of a graph and stores them as points in a
 * result map. Yik runs an optional first stage, a required second stage and, unless the mode is 3,
 * a third YCY step. All of these stages work on the same pair of x and y coordinate holders, and
 * Yik records how long each part takes. Yit is a Yin graph view whose items carry a marked flag in
 * FAl data, and whose nodes count as marked when their stored value is 3.
 */
namespace b
{
	using zaldaNia.jalsaTro.Algorithms;

	internal sealed class Yik
	{
		private Yin layoutGraph;
		private YYU firstStage;
		private YiE secondStage;
		private bool flag;
		private int initTime;
		private int firstStageTime;
		private int secondStageTime;
		private int thirdStageTime;
		/// <summary>
		/// Mode 3 skips the third step; any other value is passed to YCY before it runs.
		/// </summary>
		private int mode = 3;
		public Yik()
		{
		}
		public void a(Yin graph)
		{
			layoutGraph = graph;
		}
		public void a(YiE stage)
		{
			secondStage = stage;
		}
		public void a(YYU stage)
		{
			firstStage = stage;
		}
		public int d()
		{
			return mode;
		}
		public void a(int value)
		{
			mode = value;
		}
		public bool b()
		{
			return flag;
		}
		public void a(bool value)
		{
			flag = value;
		}
		/// <summary>
		/// The graph and the second stage must be set first, because both are used without a null
		/// check. The first stage may stay null; it is then skipped and its time is left unchanged.
		/// </summary>
		public void a(Rb result)
		{
			Ys timer = new Ys();
			// Axis 0 holds x values and axis 1 holds y values; every stage receives both, so later
			// stages work on what earlier ones produced.
			YCq xCoordinates = new YCq(0, layoutGraph);
			YCq yCoordinates = new YCq(1, layoutGraph);
			// Each time is read from the timer as an int just before the timer is restarted with
			// yC, so each value covers only the step before it.
			initTime = (int) timer.c();
			timer.yC();
			if (firstStage != null)
			{
				firstStage.bM(layoutGraph, xCoordinates, yCoordinates);
				firstStageTime = (int) timer.c();
				timer.yC();
			}
			secondStage.ba(layoutGraph, xCoordinates, yCoordinates);
			secondStageTime = (int) timer.c();
			timer.yC();
			if (mode != 3)
			{
				YCY step = new YCY();
				step.a(mode);
				step.ba(layoutGraph, xCoordinates, yCoordinates);
				thirdStageTime = (int) timer.c();
			}
			// Walks all nodes of the graph and copies each node's final x and y into the result as
			// a Yb point.
			RR cursor = layoutGraph.p().fu();
			while (cursor.h)
			{
				RL node = cursor.d;
				int y = yCoordinates.jD(node).k();
				int x = xCoordinates.jD(node).k();
				result.j(node, new Yb(x, y));
				cursor.G();
			}
			yCoordinates.p();
			xCoordinates.p();
		}
		public int c()
		{
			return initTime;
		}
		public int e()
		{
			return firstStageTime;
		}
		public int f()
		{
			return secondStageTime;
		}
		public int a()
		{
			return thirdStageTime;
		}
	}

	internal sealed class Yit:Yin
	{
		public Yit(Graph graph):base(graph)
		{
		}
		public bool a(Yh item)
		{
			return ((FAl) Th(item)).a();
		}
		public void TI(Yh item)
		{
			((FAl) Th(item)).a(true);
		}
		/// <summary>
		/// Supplies FAl as the per-item data returned by Th, which the casts in a and TI rely on.
		/// </summary>
		protected override Yin.FYO PL()
		{
			return new FAl(this);
		}
		public bool a(RL node)
		{
			// A node counts as marked when its Tj value is 3, the value that TI stores through Ra.
			return Tj(node) == 3;
		}
		public void TI(RL node)
		{
			base.Ra(node,3);
		}
		internal static void l<T0, T1, T2>(T1 context,T2 type,T0 key, int first, int second) where T0 : class where T1 : System.ComponentModel.LicenseContext where T2 : System.Type
		{
			int step = 0;
			int state = 4;
			while (true)
			{
				// States 0 and 5 save key, cast to string, as the license key for type and then
				// return. States 1, 2, 6 and 7 return without saving.
				switch (state)
				{
					case 0:
					case 5:
						context.SetSavedLicenseKey(type,(string) (object) key);
						return;
					case 1:
					case 2:
					case 6:
					case 7:
						return;
					case 3:
						state = YOL.F[28] - 35;
						break;
					case 8:
						state = 2;
						break;
					case 9:
						if (((first ^ second) - 80 ^ step) == 0)
						{
							state = Ma.pY[296] - 173;
						}
						else
						{
							state = aE.pD[16] - 40786;
						}
						break;
					default:
						step = 0;
						state = YYj.O[268];
						break;
				}
			}
		}
		public sealed class FAl:Yin.FYO
		{
			internal static double F(double value, short first, char second)
			{
				double result = 0;
				int limit = 0;
				int offset = 0;
				int counter = 0;
				int state = 10;
				while (true)
				{
					switch (state)
					{
						case 0:
							if (((first ^ second) - 16 ^ counter) == 0)
							{
								state = 6;
							}
							else
							{
								state = Mp.Fll.lW[104] - 241;
							}
							break;
						case 2:
							state = 676 < limit / 4 - offset ? 0 : YYj.O[457] - 48835;
							break;
						case 3:
							offset = 619;
							state = 676 < limit / 4 - offset ? 0 : YYj.O[457] - 48835;
							break;
						case 4:
							counter++;
							limit = 2704;
							offset = 619;
							state = 676 < limit / 4 - offset ? 0 : YYj.O[457] - 48835;
							break;
						case 5:
							state = 0;
							break;
						case 6:
						case 8:
							// States 6 and 8 store the arctangent of value, state 7 stores value
							// unchanged, and state 9 returns whatever result holds.
							result = System.Math.Atan(value);
							state = Mq.Y[163] - 33861;
							break;
						case 7:
							result = value;
							state = 4;
							break;
						case 9:
							return result;
						default:
							counter = 0;
							state = 0;
							break;
					}
				}
			}
			/// <summary>
			/// Per-item flag, read by Yit.a and set to true by Yit.TI; it starts false.
			/// </summary>
			private bool marked;
			private readonly Yit owner;
			[System.Runtime.CompilerServices.SpecialName]
			public bool a()
			{
				return marked;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(bool value)
			{
				marked = value;
			}
			internal FAl(Yit owner):base(owner)
			{
				this.owner=owner;
			}
		}
	}
}
