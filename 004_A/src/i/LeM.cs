namespace i
{
	internal sealed class LeM
	{
		internal Lew f = new Lew(null, null, null);
		internal LeM()
		{
			f.FF(f);
			f.E(f);
		}

		internal bool B()
		{
			return f.s() == f;
		}

		public BB s()
		{
			return new NodeCursor(this);
		}

		internal Lew FD(LeD proxy)
		{
			return f.M.FF(proxy);
		}

		internal void FD(Lew entry)
		{
			f.M.w(entry);
		}

		internal Lew FG(LeD proxy)
		{
			return f.FF(proxy);
		}

		internal void FG(Lew entry)
		{
			f.w(entry);
		}

		internal void w(LeM other)
		{
			J().FF(other);
		}

		internal void FD(LeM other)
		{
			f.FF(other);
		}

		internal void FG(LeM other)
		{
			other.gB();
			w(other);
		}

		internal void B(LeM other)
		{
			other.gB();
			this.FD(other);
		}

		internal Lew l()
		{
			return f.D;
		}

		internal Lew J()
		{
			return f.M;
		}

		internal LeD X()
		{
			if (f.D != f)
			{
				LeD result = f.D.B();
				f.D.J();
				return result;
			}
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}

		internal LeD o()
		{
			if (f.M != f)
			{
				LeD result = f.M.B();
				f.M.J();
				return result;
			}
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}

		internal LeD y()
		{
			return f.D.B();
		}

		internal LeD w()
		{
			return f.M.B();
		}

		/// <summary>
		/// Swaps D and M on every entry, the sentinel included, while walking along the old next
		/// links. It stops once the swapped entry's new previous, which was its old next, is f. An
		/// empty list only swaps f's self-links.
		/// </summary>
		internal void gB()
		{
			Lew previous = null;
			Lew current = f;
			while (true)
			{
				previous = current.s();
				current.FF(current.l());
				current.E(previous);
				if (current.l() == f)
				{
					break;
				}
				current = current.l();
			}
		}

		public override string ToString()
		{
			string text = "[";
			BB cursor = s();
			while (cursor.l)
			{
				if (BS.wY.w<string, string>(text, "[", 'ͩ', '̯'))
				{
					text = jP.h<string, string>(text, ", ", 965, 897);
				}
				text = LeQ.YnL.c<string, string, string, string>(text, "(", Sr.i<object>(cursor.u(), 705, 727), ")", 451, 'Ƌ');
			}
			return text + "]";
		}

		private sealed class NodeCursor : BB
		{
			internal Lew current;

			private readonly LeM owner;

			public NodeCursor(LeM list)
			{
				owner = list;
				current = owner.f;
			}

			public bool l
			{
				get
				{
					return current.D != owner.f;
				}
			}

			public object u()
			{
				current = current.D;
				return current.B();
			}

			public void I()
			{
				Lew back = current.M;
				current.J();
				current = back;
			}
		}

	}
}
