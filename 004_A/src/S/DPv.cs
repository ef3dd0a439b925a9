/*
 * Records a coordinate, a from..to range, a type byte and a long key, together with a settable
 * data slot and two lists, s and w, that dm fills. Equals and GetHashCode use only the key, so two
 * instances with the same key count as equal whatever their other fields hold.
 */
namespace S
{
	internal sealed partial class DPv
	{
		private double m_coord;
		private double m_from;
		private double m_to;
		private sbyte m_type;
		private long m_key;

		private object m_data;

		public DPv(double pX, double pY, double pW, sbyte pPB, long pKey)
		{
			this.m_coord = pX;
			this.m_from = pY;
			this.m_to = pW;
			this.m_type = pPB;
			this.m_key = pKey;

			s = new DX();
			w = new DX();
		}

		public override bool Equals(object pObj)
		{
			return pObj is DPv && ((DPv) pObj).m_key == m_key;
		}

		public override int GetHashCode()
		{
			// Folds the 64-bit key into 32 bits by XOR of its high and low halves. For example,
			// key 0x100000002 gives 1 ^ 2 = 3.
			return (int)(m_key ^ (long)((ulong)m_key >> 32));
		}

		/// <summary>
		/// A true flag appends to s and false appends to w; the un overload does the same.
		/// </summary>
		public void dm(bool o2_h2v, DPv pPair)
		{
			if (o2_h2v)
			{
				s.Add(pPair);
			}
			else
			{
				w.Add(pPair);
			}
		}

		public void dm(bool o2_h2v, un pPort)
		{
			if (o2_h2v)
			{
				s.Add(pPort);
			}
			else
			{
				w.Add(pPort);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public object c()
		{
			return m_data;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(object pVal)
		{
			m_data = pVal;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return m_coord;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return m_from;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return m_to;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public sbyte a()
		{
			return m_type;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long e()
		{
			return m_key;
		}

		/// <summary>
		/// Type 8 prints as OPEN, and any other value prints as CLOSE.
		/// </summary>
		public override string ToString()
		{
			return (m_type == 8 ? "OPEN;" : "CLOSE;") + m_coord + ";[" + m_from + ".." + m_to + "];#" + m_key;
		}
	}
}
