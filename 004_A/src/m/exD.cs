using System;
namespace m
{
    internal sealed class exD
    {
        public Ws k;
        /// <summary>
        /// exL reads H[0] and H[1] directly rather than going through a().
        /// </summary>
        public Wv[] H;

        public int J, I;

        public int o;

        public exD(int value)
        {
            k = new Ws();
            J = value;
        }

        public exD(Wv edge, int value)
        {
            k = new Ws();
            J = value;
            k.Add(edge);
            H = (Wv[]) k.F(new Wv[1]);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int b()
        {
            return J;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int value)
        {
            this.J = value;
        }

        public void b(Wv edge)
        {
            k.Add(edge);
            // Reassigned after every Add, so H reflects k only from the last call to this method
            // or the constructor.
            H = (Wv[]) k.F(new Wv[k.u]);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Wm d()
        {
            return k.m();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Wv[] a()
        {
            return H;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int c()
        {
            return I;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void b(int value)
        {
            this.I = value;
        }

        /// <summary>
        /// Returns H[0] unless edge is H[0], in which case it returns H[1]. An edge matching
        /// neither also gets H[0]. A second entry is needed whenever edge is H[0].
        /// </summary>
        public Wv a(Wv edge)
        {
            if (H[0] != edge)
            {
                return H[0];
            }

            return H[1];
        }
		
		/// <summary>
		/// When seed ^ key is not 31, the result is value unchanged. When it is 31, the next state
		/// is taken from two table entries.
		/// </summary>
		internal static double R(double value, int decimals, int key, short seed)
		{
			double result = default(double);
			int product = 0;
			int counter = 0;
			int state = 5;
			byte[] table = eHf.yV;
			int[] offsets = Bv.V;
			
			while(true)
			{
				switch(state)
				{
					case 5:
					{
						counter = 0;
						state = 7;
						break;
					}
					case 7:
					{
						if(((seed ^ key) - 31 ^ counter) == 0)
						{
							state = table[503] + table[225];
						}
						else
						{
							state = 9;
						}
						break;
					}
					case 9:
					{
						result = value;
						state = 8;
						break;
					}
					case 10:
					{
						result = System.Math.Round(value, decimals);
						state = 8;
						break;
					}
					case 8:
					{
						counter++;
						// product is seed * (seed + 1), a product of two consecutive integers, so
						// it is always even (seed 3 gives 12). State 3 therefore always goes to
						// state 2 and returns. A short seed keeps this within int range.
						product = seed*seed;
						product = seed + product;
						state = 3;
						break;
					}
					case 0:
					case 6:
					{
						state = 3;
						break;
					}
					case 3:
					{
						int odd = product % 2;
						// Each pass also rewrites entry 256 of OK.vU.yb as (entry * seed) & 236.
						OK.vU.yb[256] = (char)(OK.vU.yb[256] * seed & 236);
						if(odd != 0)
						{
							state = offsets[420] - 29808;
						}
						else
						{
							state = 2;
						}
						break;
					}
					case 1:
					case 2:
					{
						return result;
					}
					case 11:
					{
						state = 7;
						break;
					}
					default:
					{
						state = 5;
						break;
					}
				}
			}
		}
    }
}
