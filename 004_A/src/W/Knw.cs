/*
 * Circular doubly linked list of Knf faces kept as KnY entries around sentinel l, which points to
 * itself when empty. Entries can be added at either end, whole lists spliced in, optionally
 * reversed first, and z reverses all entries in place.
 */
namespace W
{
	internal sealed class Knw
	{
		internal KnY l;
		internal Knw()
		{
			l = new KnY(null, null, null);
			l.RV(l);
			l.J(l);
		}
		internal bool K()
		{
			return ((l.S()) == l);
		}
		
		private sealed class EntryCursor:sB
		{
			internal KnY current;
			private readonly Knw owner;

			public EntryCursor(Knw list)
			{
				owner = list;
				current = owner.l;
			}

			public bool g
			{
				get
				{
					return !(current.D == owner.l);
				}
			}
			public object Y()
			{
				current = current.D;
				return current.y();
			}
			/// <summary>
			/// Unlinks the entry Y last returned and steps back to its predecessor, so the next Y
			/// returns the following face.
			/// </summary>
			public void X()
			{
				KnY before = current.clq;
				current.N();
				current = before;
			}
		}

		public sB w()
		{
			return new EntryCursor(this);
		}
		internal KnY RE(Knf face)
		{
			return ((l.clq).RV(face));
		}
		internal void RE(KnY entry)
		{
			(l.clq).M(entry);
		}
		internal KnY Rb(Knf face)
		{
			return (l.RV(face));
		}
		internal void Rb(KnY entry)
		{
			l.M(entry);
		}
		internal void w(Knw list)
		{
			(B()).RV(list);
		}
		internal void RE(Knw list)
		{
			l.RV(list);
		}
		internal void Rb(Knw list)
		{
			list.z();
			w(list);
		}
		internal void u(Knw list)
		{
			list.z();
			RE(list);
		}
		internal KnY M()
		{
			return l.D;
		}
		internal KnY B()
		{
			return l.clq;
		}
		/// <summary>
		/// Removes the first entry and returns its face; o does the same at the back, and both
		/// throw on an empty list.
		/// </summary>
		internal Knf r()
		{
			KnY entry;
			if ((entry = l.D) != l)
			{
				Knf face = entry.y();
				entry.N();
				return face;
			}
			else
			{
				throw new System.Exception("List is empty! Cannot remove any elements!");
			}
		}
		internal Knf o()
		{
			KnY entry;
			if ((entry = l.clq) != l)
			{
				Knf face = entry.y();
				entry.N();
				return face;
			}
			else
			{
				throw new System.Exception("List is empty! Cannot remove any elements!");
			}
		}
		/// <summary>
		/// On an empty list this reads the sentinel, whose face is null.
		/// </summary>
		internal Knf J()
		{
			return l.D.y();
		}
		internal Knf v()
		{
			return l.clq.y();
		}
		/// <summary>
		/// Swaps D and clq in every entry, sentinel included, following the old next pointers: l,
		/// A, B, l becomes l, B, A, l.
		/// </summary>
		internal void z()
		{
			KnY next = null;
			KnY entry = l;
			do
			{
				next = entry.S();
				entry.RV(entry.J());
				entry.J(next);
				entry = entry.J();
			}
			while (entry != l);
		}
		public override string ToString()
		{
			string text = "[";
			sB cursor = w();
			while (cursor.g)
			{
				if (text != "[")
				{
					text = text + ", ";
				}
				text = text + "(" + cursor.Y() + ")";
			}
			return text + "]";
		}
	}
}
