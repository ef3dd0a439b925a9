/*
 * Stores one value per graph item directly in a slot of the item's own array L, at the index cby
 * fixed at construction, so it does not depend on graph size. Each setter writes the slot when the
 * array is long enough; otherwise it passes the holder and its current length to the storage Q and
 * calls itself again. Getters return a default (null, false, 0 or 0.0) when the slot is missing or
 * empty. A transient flag can be set by H and is read by b.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace S
{

	/// 
	/// // This key implementation is used to store data directly at the nodes arrays rather then indirectly
	/// // via lists.
	/// // The array index is stored within the key. So this implemenation is independet from the graph size.
	/// 
	internal sealed class DLf : eX
	{
		///
		/// Array index of the nodes arrays.
		///
		internal int cby;

		internal string J;

		internal bool F;

		internal sb Q;

		internal static readonly System.Nullable<int>[] p = zI.p;

		internal static readonly System.Nullable<int>[] O = zI.U;

		/// <summary>
		/// index becomes the slot position cby; name is kept in J and shown only by ToString.
		/// </summary>
		internal DLf(int index, string name, sb storage)
		{
			cby = index;
			J = name;
			Q = storage;
		}

		public void h(object item, object value)
		{
			try
			{
				if (((sT)item).L.Length > cby)
				{
					((sT)item).L[cby] = value;
				}
				else
				{
					sT holder = (sT)item;
					// The recursive retry only ends once Q.h has made index cby reachable in the
					// holder's array.
					Q.h(holder, holder.L.Length, Q.S);
					h(item, value);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				sT holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				h(item, value);
			}
		}

		public object u(object item)
		{
			sT holder;
			try
			{
				return ((sT)item).L.Length > cby ? ((sT)item).L[cby] : null;
			}
			catch (System.IndexOutOfRangeException)
			{
				// Unlike the other getters, an out-of-range slot here yields null after the call
				// to Q, without retrying.
				holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				return null;
			}
		}

		//
		//			 * Implementation of {@link y.algo.graph.DataKey#set(Object,boolean)}.
		//			 
		public void C(object item, bool value)
		{
			try
			{
				if (((sT)item).L.Length > cby)
				{
					((sT)item).L[cby] = value;
				}
				else
				{
					sT holder = (sT)item;
					Q.h(holder, holder.L.Length, Q.S);
					C(item, value);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				sT holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				C(item, value);
			}
		}

		public bool q(object item)
		{
			object stored;
			sT holder;
			try
			{
				if (((sT)item).L.Length > cby)
				{
					stored = ((sT)item).L[cby];
					// A null slot reads as false; any stored value is converted through eC.D.
					return stored != null ? eC.D((System.IConvertible)(System.Nullable<bool>)stored) : false;
				}
				return false;
			}
			catch (System.IndexOutOfRangeException)
			{
				holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				return q(item);
			}
		}

		public void G(object item, int value)
		{
			try
			{
				// Values inside a table's range are stored as that table's entry instead of a
				// fresh box: a non-negative v below p.Length stores p[v], and a negative v above
				// -O.Length stores O[-v], e.g. -3 with O.Length 10 stores O[3]; all others are
				// boxed directly.
				if (((sT)item).L.Length > cby)
				{
					((sT)item).L[cby] = value < 0 ? (value > -O.Length ? (System.Nullable<int>)O[-value] : value) : (value < p.Length ? (System.Nullable<int>)p[value] : value);
				}
				else
				{
					sT holder = (sT)item;
					Q.h(holder, holder.L.Length, Q.S);
					G(item, value);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				sT holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				G(item, value);
			}
		}

		public int m(object item)
		{
			object stored;
			sT holder;
			try
			{
				if (((sT)item).L.Length > cby)
				{
					stored = ((sT)item).L[cby];
					// An unset slot reads as 0.
					return stored != null ? eC.X((System.IConvertible)stored) : 0;
				}
				return 0;
			}
			catch (System.IndexOutOfRangeException)
			{
				holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				return m(item);
			}
		}

		public void y(object item, double value)
		{
			try
			{
				if (((sT)item).L.Length > cby)
				{
					((sT)item).L[cby] = value;
				}
				else
				{
					sT holder = (sT)item;
					Q.h(holder, holder.L.Length, Q.S);
					y(item, value);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				sT holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				y(item, value);
			}
		}

		public double k(object item)
		{
			object stored;
			sT holder;
			try
			{
				if (((sT)item).L.Length > cby)
				{
					stored = ((sT)item).L[cby];
					return stored != null ? eC.K((System.IConvertible)stored) : 0.0;
				}
				return 0.0;
			}
			catch (System.IndexOutOfRangeException)
			{
				holder = (sT)item;
				Q.h(holder, holder.L.Length, Q.S);
				return k(item);
			}
		}

		//
		//		 * (non-Javadoc)
		//		 * 
		//		 * @see java.obj.Object#toString()
		//		 
		public override string ToString()
		{
			return DLP.NXB.M<object>(this, 147, 156) + " : " + J + " : " + cby;
		}

		//
		//		 * (non-Javadoc)
		//		 * 
		//		 * @see y.algo.graph.DataKey#isTransient()
		//		 
		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return F;
		}

		//
		//		 * (non-Javadoc)
		//		 * 
		//		 * @see y.algo.graph.DataKey#setTransient()
		//		 
		public void H()
		{
			// Once set, b reports true from then on; nothing in this class clears the flag.
			F = true;
		}
	}
}
