/*
 * Walks a node order for greedy insertion, costing each item and then swapping its slot in the
 * order. The order is rebuilt whenever grid.ij() differs from the stored revision, and Mz forces a
 * rebuild. For each item whose gy() is not 1.0, x runs every oy in bhf through W with a cleared
 * itemResult, then bhg.hl and n.TW. After that, Reorder trades the item's slot with another.
 */
using System;
namespace O
{
	/// <summary>
	/// Implements a greedy insertion algorithm using a default cost function that calculates the
	/// cross-count between the specified node and its predecessors.
	/// </summary>
	internal sealed class AAs : Axj
    {
		private ag[] order;	

		/// <summary>
		/// Set to -1 by Mz; JW rebuilds order whenever it differs from grid.ij().
		/// </summary>
		private int revision;
    
		private bool randomize;
    
		private int range;
    
		private AxD baseResult = new Axy();
    
		private AxD itemResult = new Axy();
    
		internal AAs() : this(false)
		{
		}
    
		/// <summary>
		/// Reorder swaps forward when cost exceeds limit × (2 - threshold); with 0.25 that is 1.75
		/// × limit.
		/// </summary>
		private double threshold = 0.25;
    
		internal AAs(bool randomize)
		{
			this.randomize = randomize;
		}
    
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return threshold;
		}
    
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			threshold = value;
		}
    
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return randomize;
		}
    
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			randomize = value;
		}
    
		public override void Mz()
		{
			order = null;
			revision = -1;
		}
    
		public override void JW(oc context)
		{
			oQ grid = context.k();
			if (order == null || revision != grid.ij()) 
			{
				order = CreateOrder(grid);
			}
			// order.Length is read on each pass while Reorder swaps entries. An entry moved to a
			// later slot is visited again in this pass, and the entry swapped into the current
			// slot is not costed.
			for (int index = 0; index < order.Length; index++)
			{
				oQ.VH item = grid.MI(order[index]);
				// Items whose gy() is exactly 1.0 get only the s and e calls and keep their place.
				if (item.gy() == 1.0) 
				{
					item.s();
					item.e(bhg.hl(item, context));
					continue;
				}
				x(item, context);
				Reorder(index, (hM) item, context);

			}
		}
    
		private void Reorder(int index, hM item, oc context)
		{
			double limit = context.d().iu();
			double cost = item.gv();
    
			if (randomize)
			{
				// With limit 10 and threshold 0.25, the swap happens above 17.5; with 9 entries,
				// index 6 and range 4, the partner slot is (6 + 4 + 1) % 9 = 2.
				if (cost > limit * (2 - threshold))
				{
					Swap(index, (index + range + 1) % order.Length);
				}
				// Both slots come from separate context.j().q calls wrapped by order.Length, so
				// they may coincide, and then Swap does nothing.
				if (order.Length > 2)
				{
					if (context.j().q(0, 2) == 1)
					{
						Swap(context.j().q(index + 1, index + range) % order.Length, context.j().q(index + 1, index + range) % order.Length);
					}
				}
			}
			else
			{
				// Without randomize, the item always trades with slot context.j().Tp(index + 1).
				Swap(index, context.j().Tp(index + 1));
			}
		}

		protected void x(oQ.VH item, oc context)
		{
			item.s();
    
			for (int index = 0; index < bhf.S; index++)
			{
				oy handler = (oy) bhf.W(index);
            
				// itemResult is shared by all handlers, so MG clears it before each W, the method
				// AAo.muC implements for oy.
				itemResult.MG();
				a(item);
				item.d(handler.W(item, context, itemResult));
				a(handler);
			}
			item.e(bhg.hl(item, context));
    
			baseResult.MG();
			n.TW(item, context, baseResult);
		}
    
		/// <summary>
		/// Determines the inserion order for the sequence.
		/// </summary>
		/// <param name="grid">the grid to insert to.</param>
		private ag[] CreateOrder(oQ grid)
		{
			revision = grid.ij();
			// Integer division: u = 10 gives range 4, u = 7 gives 3.
			range = grid.it().u / 3 + 1;
			return grid.it().e();
		}
    
		/// <summary>
		/// Called before each individual insertion costing.
		/// </summary>
		protected void a(oQ.VH item)
		{
		}

		/// <summary>
		/// Called after each individual insertion costing.
		/// </summary>
		protected void a(oy handler)
		{
		}
    
		private void Swap(int first, int second)
		{
			// Equal indices leave order untouched, which the wrapped picks in Reorder can produce.
			if (first != second)
			{
				ag temp = order[second];
				order[second] = order[first];
				order[first] = temp;
			}
		}

		/// <summary>
		/// From state 2, when (check ^ code) - 53 differs from counter, which is 0 at that point,
		/// text is set to null. Because 160 &lt; 320 / 2 - 30 = 130 is false, the method then
		/// returns null. Otherwise text becomes first and second concatenated, and the next state
		/// comes from a shared table.
		/// </summary>
		internal static string D<T0, T1>(T0 first, T1 second, int code, char check)
		{
			IComparable<string> text = default(IComparable<string>);
			int counter = 0;
			int state = 2;
			char[] chars = ARt.uf;
			int[] numbers = Es.uD;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 6:
					case 7:
						return text as string;
					case 1:
						state = 5;
						break;
					case 2:
						counter = 0;
						state = 5;
						break;
					case 3:
						counter++;
						int total = 320;
						int offset = 30;
						if (160 < total / 2 - offset)
						{
							state = numbers[223] - 19358;
						}
						else
						{
							state = 6;
						}
						break;
					case 4:
						text = string.Concat(first, second);
						state = chars[1] - 41788;
						break;
					case 5:
						switch ((check ^ code) - 53 ^ counter)
						{
							case 0:
								state = 4;
								break;
							default:
								state = 9;
								break;
						}
						break;
					case 9:
						text = null;
						state = 3;
						break;
					default:
						state = 2;
						break;
				}
			}
		}
    
		/// <summary>
		/// Traced from state 8: if check ^ code equals 53, the result is double.IsNaN(value);
		/// otherwise it is true. Either way, state 10 tests 160 &lt; 130, which fails, so the
		/// method returns after one pass; value 1.5 with a matching key gives false.
		/// </summary>
		internal static bool N(double value, int code, char check)
		{
			bool result = default(bool);
			int total = default(int), offset = default(int);
			int counter = 0;
			int state = 8;
			for (;;)
			{
				switch (state)
				{
					case 0:
					case 2:
						result = double.IsNaN(value);
						state = 10;
						break;
					case 1:
					case 5:
						switch ((check ^ code) - 53 ^ counter)
						{
							case 0:
								state = 0;
								break;
							default:
								state = 9;
								break;
						}
						break;
					case 3:
						state = 5;
						break;
					case 4:
						if (160 < total / 2 - offset)
						{
							state = 5;
						}
						else
						{
							state = 7;
						}
						break;
					case 7:
						return result;
					case 8:
						counter = 0;
						state = 5;
						break;
					case 9:
						result = true;
						state = 10;
						break;
					case 10:
						counter++;
						total = 320;
						offset = 30;
						if (160 < total / 2 - offset)
						{
							state = 5;
						}
						else
						{
							state = 7;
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
