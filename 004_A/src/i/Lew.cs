namespace i
{
	internal sealed class Lew
	{
		internal LeD S;

		internal Lew D;

		internal Lew M;

		internal Lew(LeD proxy, Lew next, Lew previous)
		{
			S = proxy;
			D = next;
			M = previous;
		}

		internal LeD B()
		{
			return S;
		}

		internal void FF(Lew next)
		{
			D = next;
		}

		internal void E(Lew previous)
		{
			M = previous;
		}

		internal Lew s()
		{
			return D;
		}

		internal Lew l()
		{
			return M;
		}

		/// <summary>
		/// Unlinks this entry from its neighbours but keeps its own links.
		/// </summary>
		internal void J()
		{
			D.E(M);
			M.FF(D);
		}

		internal void w(Lew entry)
		{
			entry.FF(D);
			entry.E(this);
			D.E(entry);
			this.FF(entry);
		}

		/// <summary>
		/// Splices all of list's entries in order after this one; an empty list changes nothing.
		/// </summary>
		internal void FF(LeM list)
		{
			if (!list.B())
			{
				D.E(list.J());
				list.J().FF(D);
				this.FF(list.l());
				list.l().E(this);
			}
		}

		internal Lew FF(LeD proxy)
		{
			Lew entry = new Lew(proxy, D, this);
			D.E(entry);
			this.FF(entry);
			return entry;
		}
	}
}
