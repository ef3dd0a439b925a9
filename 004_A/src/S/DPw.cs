using DLP;

namespace S
{

	using System.Collections;

	/// <summary>
	/// Orders ports by their offset from the reference boundary. The offset is measured along S
	/// when aa() is true and along J otherwise. Null ports sort first.
	/// </summary>
	internal sealed class DPw:System.Collections.IComparer
	{
		// this boundary is the reference, all other coordinates are computed relative from this position
		private DR m_reference;

		public DPw(DR pReference)
		{
			m_reference = pReference;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(DR pReference)
		{
			this.m_reference = pReference;
		}

		public int Compare(object pObj1, object pObj2) 
		{
			un x_p_a = (un) pObj1;
			un x_p_b = (un) pObj2;

			// Two nulls compare equal, and a null sorts before any port.
			if (x_p_a == null)
			{
				if (x_p_b == null)
				{
					return 0;
				}

				// port a is less than port b without checking any coordinates

				return -1;
			}
			if (x_p_b == null)
			{
				// port b is less than port a
				return 1;
			}

            double x_o_a;
            double x_o_b;
            {
                // calculate coordinates of ports

                if (x_p_a.aa())
                {
                    x_o_a = DLP.NXB.b(x_p_a.s() - m_reference.S, 236, 227);
                }
                else
                {
                    x_o_a = DLP.NXB.b(x_p_a.r() - m_reference.J, 784, 799);
                }

                if (x_p_b.aa())
                {
                    x_o_b = DLP.NXB.b(x_p_b.s() - m_reference.S, 615, 616);
                }
                else
                {
                    x_o_b = DLP.NXB.b(x_p_b.r() - m_reference.J, 939, 932);
                }
            }

			if (x_o_a > x_o_b)
			{
				return 1;
			}
			if (x_o_a < x_o_b)
			{
				return -1;
			}

			return 0;
		}
	}
}
