/*
 * Implements cKj with two spacing properties that both default to 30 and with a comparer factory.
 * cq delegates to the virtual W, which returns a new cje on each call, and Nq always returns null.
 */
using System.Collections;

namespace k
{

	public class ctW : cKj
	{

		public virtual double S
		{
			get
			{
				return primarySpacing;
			}
			set
			{
				primarySpacing = value;
			}
		}


		public virtual double h
		{
			get
			{
				return secondarySpacing;
			}
			set
			{
				secondarySpacing = value;
			}
		}

		private double secondarySpacing = 30.0;

		private double primarySpacing = 30.0;

		/// <summary>
		/// A subclass that overrides W also changes what cq returns.
		/// </summary>
		public virtual System.Collections.IComparer W()
		{
			return new cje();
		}

		public virtual rK Nq(rV layout, Xa graph, Hg node)
		{
			return null;
		}

		public virtual System.Collections.IComparer cq()
		{
			return W();
		}
	}

}
