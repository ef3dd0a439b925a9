/*
 * Turns a node-placer direction and an edge into a uS direction. An edge counts as marked when the
 * graph's yM.F data map holds a value for it, and a marked edge swaps each direction for its
 * partner. Items are also sorted into categories 0 to 4 from their Wl flags and a direction. Entry
 * orders items by their d and p flags.
 */
using System;

namespace E
{
	internal sealed class HCT
	{
		private SN root;

		private Sk graph;

		internal HCT(SN root, Sk graph)
		{
			this.root = root;
			this.graph = graph;
		}

		/// <summary>
		/// Placer directions 0 and 2 map to the aco/H pair, and 1 and 3 map to the E/Y pair. A
		/// marked edge takes the other member of the pair. For example, 0 unmarked gives aco and 0
		/// marked gives H. Any other value throws.
		/// </summary>
		private uS GetDirection(HZ edge, sbyte placerDirection)
		{
			bool marked = ((SB)graph.gJ(yM.F)).q(edge) != null;
			switch (placerDirection)
			{
			case 0:
				if (marked)
				{
					return uS.H;
				}
				return uS.aco;
			case 1:
				if (marked)
				{
					return uS.Y;
				}
				return uS.E;
			case 2:
				if (marked)
				{
					return uS.aco;
				}
				return uS.H;
			case 3:
				if (marked)
				{
					return uS.E;
				}
				return uS.Y;
			default:
				throw new InvalidOperationException("Unknown node placer direction " + placerDirection);
			}
		}

		/// <summary>
		/// The checks run in a fixed order: K first, which gives 4, then 3, 2, 0 and 1. The first
		/// match wins, so an item matching several groups gets the earliest one. An item that
		/// matches no group falls back to 4.
		/// </summary>
		private int GetCategory(WC item, uS direction)
		{
			Wl info = item.U;
			if (info.K)
			{
				return 4;
			}
			bool inEGroup = (object)direction == uS.E || (object)direction == uS.Y;
			bool inHGroup = (object)direction == uS.H || (object)direction == uS.aco;
			if ((info.q && (object)direction == uS.H && info.e) || (info.q && (object)direction == uS.aco && info.u) || (info.W && inHGroup && info.e) || (info.B && inHGroup && info.e))
			{
				return 3;
			}
			if ((info.q && (object)direction == uS.H && info.u) || (info.q && (object)direction == uS.aco && info.e) || (info.W && inHGroup && info.u) || (info.B && inHGroup && info.u))
			{
				return 2;
			}
			if ((info.q && (object)direction == uS.E && info.u) || (info.q && (object)direction == uS.Y && info.e) || (info.W && inEGroup && info.e) || (info.B && inEGroup && info.u))
			{
				return 0;
			}
			if ((info.q && (object)direction == uS.E && info.e) || (info.q && (object)direction == uS.Y && info.u) || (info.W && inEGroup && info.u) || (info.B && inEGroup && info.e))
			{
				return 1;
			}
			return 4;
		}

		private sealed class Entry : IComparable
		{
			internal WC item;

			internal int index;

			internal Entry(WC item, int index)
			{
				this.item = item;
				this.index = index;
			}

			public int CompareTo(object obj)
			{
				Entry other = (Entry)obj;
				Wl own = item.U;
				Wl others = other.item.U;
				// Items with d rank -1, then items with p rank 0, then all others rank 1. An
				// ascending sort therefore puts d items first. The difference stays within -2..2.
				int ownRank = own.d ? -1 : (own.p ? 0 : 1);
				int otherRank = others.d ? -1 : (others.p ? 0 : 1);
				return ownRank - otherRank;
			}
		}
	}
}
