namespace l
{
	internal sealed class nHf : nHp
	{
		internal int[] Y;

		public nHf()
		{
		}

		internal override bool OC()
		{
			bool result = base.OC();
			this.Y = new int[this.S.Length];
			for (int i = 0; i < this.Y.Length; i++)
			{
				this.Y[i] = -1;
			}
			return result;
		}

		internal int I(nHa a)
		{
			if (this.Y[a.OQ()] == -1)
			{
				int count = 0;
				if (a.J() != null)
				{
					DV cursor = a.J().n();
					while (cursor.J)
					{
						nHX start = (nHX)cursor.i();
						nHQ link = start.I();
						nHe current = link.gM(start);
						for (count += link.OX(); current != start; current = link.gM(current))
						{
							count += this.I((nHa)current);
							link = current.az(link);
							count += link.OX();
						}
					}
				}
				this.Y[a.OQ()] = count;
			}
			return this.Y[a.OQ()];
		}

		protected override void Dj(nHa a, int b, int c)
		{
			while (a.gf(c))
			{
				nHV view = (nHV)a.Dz(a.x().L(), b ^ 1, b);
				view.gM(2 + this.I(a));
			}
		}

		public override bool aB(niK a)
		{
			this.X = new nHB();
			if (base.aB(a))
			{
				// The second base.aB runs with nHl in place, and only its result is returned.
				this.X = new nHl(a);
				return base.aB(a);
			}
			return false;
		}

		internal override void al(zaldaNia.jalsaTro.Algorithms.Graph a)
		{
			this.Q = a;
			this.X = new nHB();
			niK wrapper = new niK(a);
			if (base.aB(wrapper))
			{
				this.X = new nHl(wrapper);
				this.OC();
			}
			else
			{
				base.al(a);
			}
			// The wrapper is released through iD on both branches.
			wrapper.iD();
		}
	}
}
