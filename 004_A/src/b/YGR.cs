/*
 * Small helpers for a sweep over edges. YGR and YGi store values under YE and YGU keys through an
 * Rz instance. YGb and YGL are IComparer orderings: YGb sorts UO nodes by an offset from a movable
 * corner, and YGL sorts Yh edges by an angle found through a map. YGU holds one edge event: a
 * position, a low..high extent, an orientation and an id. Two lists on it collect neighbours ahead
 * of and behind the event.
 */
namespace b
{
	/// <summary>
	/// The `by` method accepts only YE candidates. The `e` method stores a pair through
	/// representatives.U, and `j` returns whatever representatives.yv yields for the key.
	/// </summary>
	internal sealed class YGR:bR
	{
		private Rz representatives;

		public YGR()
		{
			representatives = new Rz();
		}

		public override bool by(System.Object candidate)
		{
			return candidate is YE;
		}

		public override System.Object j(System.Object o)
		{
			return representatives.yv(o);
		}

		public void  e(YE key, System.Object value)
		{
			representatives.U(key, value);
		}

		internal static void  U<T0>(T0 target, short first, int second)
		{
			int counter = 0;
			int value = 0;
			int[] table = bW.pB;
			char[] chars = YOE.FeS.M;
			int state = 1;
			while (true)
			{
				switch (state)
				{
					case 0:
						return ;
					case 2:
					case 8:
						counter++;
						value = first * first;
						value = first + value;
						state = chars[132] - 46060;
						break;
					case 3:
						value = first + value;
						state = chars[132] - 46060;
						break;
					case 4:
						System.Threading.Monitor.Exit(target);
						counter++;
						value = first * first;
						value = first + value;
						state = chars[132] - 46060;
						break;
					case 5:
					case 9:
						state = value % 2 != 0 ? 6 : 0;
						break;
					case 6:
						state = ((first ^ second) - 108 ^ counter) == 0 ? 4 : 7;
						break;
					case 7:
						state = chars[327] - 59299;
						break;
					default:
						counter = 0;
						state = table[65] - 25805;
						break;
				}
			}
		}
	}

	internal sealed class YGb : System.Collections.IComparer
	{
		/// <summary>
		/// The `a` method can replace this corner, which shifts the whole order, so it must not be
		/// called while a sort using this comparer is running.
		/// </summary>
		private Yb origin;

		public YGb(Yb topCorner)
		{
			origin = topCorner;
		}

		public void a(Yb corner)
		{
			origin = corner;
		}

		public int Compare(object o1, object o2)
		{
			UO n1 = (UO) o1;
			UO n2 = (UO) o2;

			// Nulls sort first: two nulls compare equal, and a null comes before any non-null
			// node.
			if (n1 == null)
			{
				if (n2 != null)
				{
					return - 1;
				}
				return 0;
			}
			if (n2 == null)
			{
				return 1;
			}

			// The axis is chosen per node by aa(). When aa() is true the offset is s() minus
			// origin.bt, otherwise r() minus origin.Y. Either difference passes through RV.C
			// before the two values are compared.
			double d0;
			if (n1.aa())
			{
				d0 = RV.C(n1.s() - origin.bt, 'Μ', 944);
			}
			else
			{
				d0 = RV.C(n1.r() - origin.Y, 'ǒ', 510);
			}

			double d1;
			if (n2.aa())
			{
				d1 = RV.C(n2.s() - origin.bt, 'ȣ', 527);
			}
			else
			{
				d1 = RV.C(n2.r() - origin.Y, 'ʾ', 658);
			}

			// A NaN value fails both tests below, so it compares equal to every other value.
			if (d0 < d1)
			{
				return - 1;
			}

			if (d0 > d1)
			{
				return 1;
			}

			return 0;
		}

		internal static string L<T0, T1, T2>(T1 text, T0 oldValue, T2 newValue, char selector, int seed) where T0 : class where T1 : class where T2 : class
		{
			System.IComparable result = null;
			int counter = 0;
			int dividend;
			int offset;
			byte[] first = YOL.F;
			byte[] second = bW.JO.pC;
			char[] third = YYj.O;
			int[] fourth = YRp.FSP.pq;
			int[] fifth = aE.pD;
			int state = second[22] - second[152];
			while (true)
			{
				switch (state)
				{
					case 0:
					case 8:
						counter = 0;
						state = second[22] - second[152];
						break;
					case 1:
						return (string) (object) result;
					case 2:
					case 4:
						counter++;
						dividend = 3528;
						offset = 232;
						state = 882 < dividend / 4 - offset ? 9 : fourth[445] - 12530;
						break;
					case 3:
					case 5:
						result = ((string) (object) text).Replace((string) (object) oldValue, (string) (object) newValue);
						state = 4;
						break;
					case 7:
						state = fifth[502] - 10317;
						break;
					case 9:
						RL.pF[135] = (char) ((uint) RL.pF[135] & (uint) RL.pF[34] & 227u);
						state = ((selector ^ seed) - 44 ^ counter) == 0 ? 3 : 10;
						break;
					case 10:
						result = null;
						state = third[406] - 13607;
						break;
					default:
						state = first[66] - first[66];
						break;
				}
			}
		}
	}

	/// <summary> Orders edges by the angle stored for their counterpart in the given graph.
	/// </summary>
	internal sealed class YGL:System.Collections.IComparer
	{
		/// <summary>
		/// The map is keyed by the counterpart of each edge in this graph, not by the edge itself.
		/// </summary>
		private RL graph;
		private Yx angles;

		public YGL(RL graph, Yx map)
		{
			this.graph = graph;
			this.angles = map;
		}

		public int Compare(System.Object o1, System.Object o2)
		{
			Yh n1 = (Yh) o1;
			Yh n2 = (Yh) o2;
			RL g1 = n1.H(graph);
			RL g2 = n2.H(graph);

			// The counterpart of every compared edge needs an entry in angles; a missing entry
			// leaves ed1 or ed2 null, and the call to e() then throws.
			Us.YF ed1 = (Us.YF) angles.j(g1);
			Us.YF ed2 = (Us.YF) angles.j(g2);

			double angle1 = ((Us.YR) ed1.e()).u;
			double angle2 = ((Us.YR) ed2.e()).u;

			if (angle1 < angle2)
			{
				return - 1;
			}
			else if (angle1 > angle2)
			{
				return 1;
			}

			return 0;
		}
	}

	internal sealed partial class YGU
	{
		/// <summary>
		/// The event position, with low and high bounding its extent along the other axis.
		/// </summary>
		private double position;
		private double low;
		private double high;
		private sbyte orientation;
		private long id;
		private System.Object payload;

		public YGU(double position, double low, double high, sbyte orientation, long edgeId)
		{
			this.position = position;
			this.low = low;
			this.high = high;
			this.orientation = orientation;
			id = edgeId;
			// Both neighbour lists exist from construction on, so the Pn overloads add to them
			// without null checks.
			C = new Yf();
			u = new Yf();
		}

		/// <summary>
		/// Identity rests on the id alone, so two events with different positions but the same id
		/// are equal.
		/// </summary>
		public override bool Equals(System.Object obj)
		{
			return obj is YGU && ((YGU)obj).id == id;
		}

		public override int GetHashCode()
		{
			// The upper 32 bits are folded into the lower ones before truncation. For example, id
			// = 2^32 + 5 gives (2^32 + 5) ^ 1 = 2^32 + 4, which casts to 4.
			return (int)(id ^ (long)((ulong)id >> 32));
		}

		/// <summary>
		/// If ahead is true the item goes to C, otherwise to u. Both overloads share these lists,
		/// so a list may hold YGU and UO items mixed.
		/// </summary>
		public void Pn(bool ahead, YGU paintStop)
		{
			if (ahead)
			{
				C.Add(paintStop);
			}
			else
			{
				u.Add(paintStop);
			}
		}

		public void Pn(bool ahead, UO paintStop)
		{
			if (ahead)
			{
				C.Add(paintStop);
			}
			else
			{
				u.Add(paintStop);
			}
		}

		public System.Object c()
		{
			return payload;
		}

		public void a(System.Object value)
		{
			payload = value;
		}

		public double d()
		{
			return position;
		}

		public double b()
		{
			return low;
		}

		public double f()
		{
			return high;
		}

		public sbyte a()
		{
			return orientation;
		}

		public long e()
		{
			return id;
		}

		public override System.String ToString()
		{
			// An orientation of 8 prints OPEN; any other value prints CLOSE.
			return (orientation == 8
				? "OPEN;"
				: "CLOSE;") + position + ";[" + low + ".." + high + "];#" + id;
		}
	}

	/// <summary>
	/// Works like YGR but accepts only YGU keys, stored through `Y` instead of `e`.
	/// </summary>
	internal sealed class YGi : bR
	{
		private Rz representatives;

		public YGi()
		{
			representatives = new Rz();
		}

		public override bool by(System.Object candidate)
		{
			return candidate is YGU;
		}

		public override System.Object j(System.Object key)
		{
			return representatives.yv(key);
		}

		public void Y(YGU key, System.Object value)
		{
			representatives.U(key, value);
		}
	}
}
