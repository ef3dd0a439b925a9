/*
 * Maps slot D of each ID node's N object array to typed values, reading and writing it as object,
 * bool, int or double through NP conversions. Each accessor first checks that N is long enough.
 * When it is not, or an IndexOutOfRangeException escapes, the accessor asks graph i to grow the
 * node through Y, passing the current length and i.A. Setters then retry, while getters return a
 * default or retry. J sets the r flag and b reads it; no member shown clears it.
 */
using System;

namespace i
{

	sealed internal class LLI : Nw
	{
		internal int D;
		internal String bsj;
		internal bool r;

		internal Ix i;
		internal LLI( int index, String name, Ix graph )
		{
			D = index;
			bsj = name;
			this.i = graph;
		}
		/// <summary>
		/// Each setter calls itself again after Y, so it ends only once Y has made N longer than D;
		/// until then it keeps calling Y.
		/// </summary>
		public void N( Object x, Object val )
		{
			try
			{
				if(((ID)x).N.Length <= D)
				{
					ID gnode = (ID)x;
					this.i.Y(gnode, gnode.N.Length, this.i.A);
					N(x,val);
				}
				else
					((ID)x).N[D] = val;
			}
			catch(IndexOutOfRangeException exc)
			{
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				N(x,val);
			}
		}

		public Object N( Object x )
		{
			try
			{
				return ((ID)x).N.Length > D ? ((ID)x).N[D] : null;
			}
			catch( IndexOutOfRangeException e )
			{
				// Unlike the other getters, this one does not retry after Y has run, so it returns
				// null even if room was just made.
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				return null;
			}
		}

		public void m( Object x, bool b )
		{
			try
			{
				if (((ID)x).N.Length > D)
				{
					((ID)x).N[D] = b;
				}
				else
				{
					ID gnode = (ID)x;
					this.i.Y(gnode, gnode.N.Length, this.i.A);
					m(x, b);
				}
			}
			catch( IndexOutOfRangeException e )
			{
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				m( x, b );
			}
		}

		public bool m( Object x )
		{
			try
			{
				if(((ID)x).N.Length > D)
				{
					Object value = ((ID)x).N[D];
					// A null slot reads as false here, and as 0 or 0.0 in the int and double
					// getters; any other stored value must implement IConvertible for the cast to
					// succeed.
					return value == null ? false : NP.s( (IConvertible) value );
				}
				return false;
			}
			catch( IndexOutOfRangeException e )
			{
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				return m( x );
			}
		}

		internal static readonly int?[] bsk = Lgj.y;
		internal static readonly int?[] G = Lgj.u;

		public void k( Object x, int val )
		{
			try
			{
				// Small values are stored as entries of the shared tables instead of val itself.
				// For example, 3 with bsk.Length above 3 stores bsk[3], and -2 stores G[2]. Values
				// outside the table ranges are stored as is, and the val <= -G.Length test runs
				// before -val is taken.
				if(((ID)x).N.Length > D)
				{
					((ID)x).N[D] = val < 0 ? ( val <= -G.Length ? val : G[-val] ) : (
						val < bsk.Length ? bsk[val] : val
						);
				}
				else
				{
					ID gnode = (ID)x;
					this.i.Y(gnode, gnode.N.Length, this.i.A);
					k(x, val);
				}
			}
			catch( IndexOutOfRangeException e )
			{
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				k(x, val);
			}
		}

		public int k( Object x )
		{
			try
			{
				if(((ID)x).N.Length > D)
				{
					Object val = ((ID)x).N[D];
					return val == null ? 0 : NP.C( (IConvertible) val );
				}
				return 0;
			}
			catch( IndexOutOfRangeException e )
			{
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				return k( x );
			}
		}

		public void p( Object x, double val )
		{
			try
			{
				if( ((ID)x).N.Length > D )
				{
					((ID)x).N[D] = val;
				}
				else
				{
					ID gnode = (ID)x;
					this.i.Y(gnode, gnode.N.Length, this.i.A);
					p(x, val);
				}
			}
			catch( IndexOutOfRangeException e )
			{
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				p( x, val );
			}
		}

		public double p( Object x )
		{
			try
			{
				if(((ID)x).N.Length > D)
				{
					Object val = ((ID)x).N[D];
					return val == null ? 0 : NP.U( (IConvertible) val );
				}
				return 0.0;
			}
			catch( IndexOutOfRangeException e )
			{
				ID gnode = (ID)x;
				this.i.Y(gnode, gnode.N.Length, this.i.A);
				return p( x );
			}
		}
		
		public override String ToString()
		{
			return vx.a<object>( this, 'ů', 'Ŭ' ) + " : " + bsj + " : " + D;
		}

		public bool b()
		{
			return r;
		}
		public void J()
		{
			r = true;
		}
	}
}
