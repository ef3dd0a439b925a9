using System;

namespace S
{
	/// <summary>
	/// <code>DPX</code> entries hold the <code>DPP</code>s of a <see cref="DPn"/>. They provide the links to the previous and successor entry.
	/// </summary>
	/// <seealso cref="DPn"/>
	internal sealed class DPX
	{
		internal DPX u;
		internal DPX e;
		internal DPP E;

		internal DPX(DPP Object, DPX Used, DPX Before) {
			E = Object;
			u = Used;
			e = Before;
		}

		internal DPP L() {
			return E;
		}

		/// <summary>
		/// Stores the <code>DPX</code> as successor of this object.
		/// </summary>
		internal void Vh(DPX entry) {
			u = entry;
		}

		/// <summary>
		/// Stores the <code>DPX</code> as predecessor of this object.
		/// </summary>
		internal void L(DPX entry) {
			e = entry;
		}

		/// <summary>
		/// Returns the successor of this object.
		/// </summary>
		/// <returns>the successor of this object.</returns>
		internal DPX W() {
			return u;
		}

		/// <summary>
		/// Returns the predecessor of this object.
		/// </summary>
		/// <returns>the predecessor of this object.</returns>
		internal DPX B() {
			return e;
		}

		/// <summary>
		/// Unlinks this entry from its neighbours.
		/// </summary>
		internal void X() {
			// Unlinks the entry; its own links are left in place.
			u.L(e);
			e.Vh(u);
		}

		/// <summary>
		/// Inserts the given entry directly after this one.
		/// </summary>
		internal void D(DPX entry) {
			entry.Vh(u);
			entry.L(this);
			u.L(entry);
			Vh(entry);
		}

		internal void Vh(DPn list)
		{
			// An empty list adds nothing; otherwise its entries are placed after this entry in
			// order.
			if (!list.n()) {
				u.L(list.I());
				list.I().Vh(u);
				Vh(list.J());
				list.J().L(this);
			}
		}

		/// <summary>
		/// Inserts a new entry for the given object after this entry.
		/// </summary>
		internal DPX Vh(DPP item) {
			DPX entry = new DPX(item, u, this);
			u.L(entry);
			Vh(entry);
			return entry;
		}
	}
}
