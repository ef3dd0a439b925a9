using System;
using System.Collections.Generic;

namespace b
{

	/// <summary>
	/// Composite that checks and runs every registered Lj in the order they were registered.
	/// </summary>
	public class YqY : Lj
	{
		internal IList<Lj> bkh;

		/// <summary>
		/// Default constructor, setting up structures.
		/// </summary>
		public YqY()
		{
			bkh = new List<Lj>();
		}

		public virtual bool bb(RW graph)
		{
			// Stops at the first member that rejects the graph. An empty composite accepts any
			// graph.
			foreach (Lj option in bkh)
			{
				if (!option.bb(graph))
				{
					return false;
				}
			}
			return true;
		}

		public virtual void bL(RW graph)
		{
			if (bkh.Count > 0)
			{
				// Members run in insertion order, so each one sees the graph as the earlier ones
				// left it.
				foreach (Lj option in bkh)
				{
					option.bL(graph);
				}
			}
		}

		/// <summary>
		/// Registers an EdgeRouterOptions instance with this composite. </summary>
		/// <param name="option"> the instance </param>
		public virtual void Y(Lj option)
		{
			// Appends at the end to keep registration order. Duplicates are not filtered, so an
			// instance added twice runs twice.
			bkh.Insert(bkh.Count, option);
		}

		/// <summary>
		/// Registers a group of several EdgeRouterOptions instance with this composite. </summary>
		/// <param name="options"> a collection of instances to register </param>
		public virtual void p(ICollection<Lj> options)
		{
			foreach (Lj option in options)
			{
				bkh.Insert(bkh.Count, option);
			}
		}

		/// <summary>
		/// Returns the set of EdgeRouterOptions instances registered with this
		/// composite. </summary>
		public virtual IList<Lj> l
		{
			get
			{
				return bkh;
			}
			set
			{
				// Replaces the list object itself. Later Y or p calls add to the list that was
				// passed in.
				bkh = value;
			}
		}


		public virtual void H()
		{
			bkh.Clear();
		}

		internal static double P(double value, char key, int seed)
		{
			double result = 0d;
			int numerator = 0;
			int offset = 0;
			int counter = 0;
			int state = 8;
			int[] table = YRp.FSP.pq;
			char[] firstChars = Yq.pk;
			char[] secondChars = YOE.FeS.M;
			while (true)
			{
				switch (state)
				{
					case 0:
						counter++;
						numerator = 2632;
						offset = 605;
						state = 10;
						break;
					case 1:
						state = secondChars[430] - 57502;
						break;
					case 3:
					case 7:
						state = ((seed ^ key) - 114 ^ counter) == 0 ? 6 : 4;
						break;
					case 4:
						result = 322.71550151975686;
						state = 0;
						break;
					case 6:
						result = Math.Exp(value);
						state = 0;
						break;
					case 8:
						counter = 0;
						state = table[275] - 5043;
						break;
					case 9:
						return result;
					case 10:
						if (658 < numerator / 4 - offset)
						{
							state = firstChars[207] - 30756;
						}
						else
						{
							state = firstChars[315] - 42177;
						}
						break;
					default:
						state = 8;
						break;
				}
			}
		}
	}

}
