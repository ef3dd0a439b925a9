/*
 * A list entry with two undirected links, W (side 0) and f (side 1), that points to an LeN edge. A
 * neighbour is found by naming the entry you came from, as in y(neighbor), so LeL can walk, splice
 * or reverse a chain without caring which link points forward. Removing, inserting next to a
 * neighbour and splicing a whole LeL keep both ends of every touched link in step. The lookups
 * that name a neighbour throw when the named entry is not one.
 */
namespace i
{
	internal sealed class LeB
	{
		internal LeB W;

		internal LeB f;

		internal LeN r;
		internal LeB(LeN edge, LeB first, LeB second)
		{
			r = edge;
			W = first;
			f = second;
		}

		internal LeN w()
		{
			return r;
		}

		/// <summary>
		/// Returns the link that is not neighbor; for a sentinel, whose other link is null, y(null)
		/// yields its one real neighbour.
		/// </summary>
		internal LeB y(LeB neighbor)
		{
			if (neighbor == W)
			{
				return f;
			}
			if (neighbor == f)
			{
				return W;
			}
			throw new System.Exception("Link not known!");
		}

		internal LeB FY(int side)
		{
			if (side == 0)
			{
				return W;
			}
			return f;
		}

		internal void Ia(int side, LeB neighbor)
		{
			if (side != 0)
			{
				f = neighbor;
			}
			else
			{
				W = neighbor;
			}
		}

		internal void IW(LeB oldNeighbor, LeB newNeighbor)
		{
			if (oldNeighbor == W)
			{
				W = newNeighbor;
				return;
			}
			if (oldNeighbor == f)
			{
				f = newNeighbor;
				return;
			}
			throw new System.Exception("Link not known!");
		}

		internal int FY(LeB neighbor)
		{
			if (neighbor == W)
			{
				return 0;
			}
			if (neighbor == f)
			{
				return 1;
			}
			throw new System.Exception("Element not adjacent to this element!");
		}

		/// <summary>
		/// Points each neighbour at the other so the chain stays closed, clears both own links and
		/// returns this entry, which allows chains such as X().s().w().
		/// </summary>
		internal LeB s()
		{
			if (W != null)
			{
				W.IW(this, f);
			}
			if (f != null)
			{
				f.IW(this, W);
			}
			W = null;
			f = null;
			return this;
		}

		/// <summary>
		/// Inserts entry between this and the neighbour away from from; the far neighbour is
		/// relinked first because f or W is overwritten right after.
		/// </summary>
		internal void Ia(LeB from, LeB entry)
		{
			if (from == W)
			{
				f.IW(this, entry);
				entry.Ia(1, f);
				f = entry;
				entry.Ia(0, this);
				return;
			}
			if (from == f)
			{
				W.IW(this, entry);
				entry.Ia(0, W);
				W = entry;
				entry.Ia(1, this);
				return;
			}
			throw new System.Exception("Link not known!");
		}

		/// <summary>
		/// Splices all of list's entries in, in list order, on the side away from from, then resets
		/// list to empty; an empty list is left alone. list.r() and list.X() are read before
		/// list.E() wipes the sentinels.
		/// </summary>
		internal void IW(LeB from, LeL list)
		{
			if (!list.s())
			{
				if (from == W)
				{
					f.IW(this, list.r());
					list.Fx(f);
					f = list.X();
					list.FS(this);
				}
				else if (from == f)
				{
					W.IW(this, list.r());
					list.Fx(W);
					W = list.X();
					list.FS(this);
				}
				else
				{
					throw new System.Exception("Link not known!");
				}
				list.E();
			}
		}

		internal LeB IW(int side, LeB entry)
		{
			LeB neighbor = this.FY(side);
			entry.Ia(side, neighbor);
			entry.Ia(side ^ 1, this);
			neighbor.IW(this, entry);
			this.Ia(side, entry);
			return entry;
		}

		internal LeB IW(int side, LeN edge)
		{
			LeB entry = new LeB(edge, null, null);
			return IW(side, entry);
		}
		internal static object B<T0, T1>(T0 context, T1 serviceType, char left, short right) where T0 : System.ComponentModel.LicenseContext where T1 : System.Type
		{
			object result = null;
			int half = 0;
			int offset = 0;
			int round = 0;
			byte[] bytes = eT.nt.Ne;
			char[] chars = NF.aX.T;
			int[] numbers = aF.G;
			char[] marks = cY.YYi.I;
			int state = 7;
			while (true)
			{
				switch (state)
				{
					case 0:
						return result;
					case 1:
						state = 6;
						break;
					case 2:
						round++;
						half = 838;
						offset = 89;
						state = 9;
						break;
					case 3:
						result = context.GetService(serviceType);
						state = chars[79] - 8706;
						break;
					case 4:
					case 5:
					case 10:
						result = null;
						state = 2;
						break;
					case 6:
						state = (((right ^ left) - 19 ^ round) == 0) ? bytes[58] / 3 : 4;
						break;
					case 7:
						round = 0;
						state = 6;
						break;
					case 9:
						state = (419 < half / 2 - offset) ? marks[0] - 36051 : numbers[367] - 20797;
						break;
					default:
						state = 7;
						break;
				}
			}
		}
	}

}
