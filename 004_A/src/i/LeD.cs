namespace i
{
	internal sealed class LeD : Leg
	{
		private LeO origin;

		private LeO partner;

		private Lew entry;

		private bool hidden;

		internal LeD(LeO owner, LeO other)
		{
			origin = owner;
			partner = other;
		}

		public override string ToString()
		{
			if (cfu != null)
			{
				object[] parts = new object[5]
				{
					this.IT(),
					"^",
					partner.IT(),
					": ",
					Sr.i<object>(cfu, 659, 645)
				};
				return LMF.YLb.R(parts, 'Ⱥ', 530);
			}
			return string.Concat(this.IT(), "^", partner.IT());
		}

		internal override string IL()
		{
			return cO.YYQ.O<object, object, object>(this.IT(), "^", partner.IT(), 242, '¹');
		}

		internal override LeO IZ()
		{
			return origin;
		}

		internal LeO E()
		{
			return partner;
		}

		/// <summary>
		/// Reversing the adjacency list also reverses the partner's edge orientation.
		/// </summary>
		internal void o()
		{
			cfu.C();
			if (partner != null)
			{
				partner.y().w();
			}
		}

		/// <summary>
		/// Hidden proxies are redirected by LeN.Fn. The queue entry is unlinked only once, because
		/// it is cleared after use.
		/// </summary>
		internal void U()
		{
			hidden = true;
			if (entry != null)
			{
				entry.J();
			}
			entry = null;
		}

		internal void y()
		{
			hidden = false;
		}

		internal void FO(Lew listEntry)
		{
			entry = listEntry;
		}

		internal override int IT()
		{
			return origin.IT();
		}

		/// <summary>
		/// Compares the partner's minimum level with the given level.
		/// </summary>
		internal bool FO(int level)
		{
			return partner.GG() < level;
		}

		internal bool w(int level)
		{
			return partner.GG() == level;
		}

		internal override bool Ie()
		{
			return hidden;
		}

	}
}
