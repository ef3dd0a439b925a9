/*
 * Wraps an LY cursor taken from an LF so callers can step through an edge list without touching
 * its structure; every member forwards to that cursor.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// EdgeList iterator used to hide ordering structure representation.
	/// </summary>
	internal sealed class LDD : LMT
	{
		// The internal list.
		internal LY F;

		internal LDD(LF l) 
		{
			F = l.p();
		}

		public LMv hd() 
		{
			return (LMv)F.X;
		}

		/// <summary>
		/// When PP leaves the cursor invalid, PV repositions it, so repeated calls cycle instead of
		/// running off the list; N does the same with Ph and Pk.
		/// </summary>
		public void y() 
		{
			this.PP();
			if (!Ok)
				PV();
		}

		public void N() 
		{
			this.Ph();
			if (!Ok)
				this.Pk();
		}

		public bool Ok 
        {
			get
            {
                return F.D;
            }
		}

		public void Ph() 
		{
			F.Ph();
		}

		public void PP() 
		{
			F.PP();
		}

		public void Pk() 
		{
			F.Pk();
		}

		public void PV() 
		{
			F.PV();
		}

        public object Current {
			get
            {
                return F.X;
            }
		}

		public int Size 
        {
			get
            {
                return F.o;
            }
		}
	}
}
