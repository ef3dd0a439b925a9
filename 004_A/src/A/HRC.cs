/*
 * Pairs two UW values and compares pairs member by member, with a hash code that agrees with that
 * equality.
 */
using System;
namespace A
{
	internal class HRC
	{
		private UW first;
		private UW second;

		/// <summary>
		/// Create a new DualNode.
		/// </summary>
		/// <param name="first"></param>
		/// <param name="second"></param>
		internal HRC(UW first, UW second)
		{
			this.first = first;
			this.second = second;
		}
		
		/// <inheritdoc />
		public override bool Equals(System.Object o)
		{
			if ((object) this == o)
				return true;
			if (!(o is HRC))
				return false;
			
			HRC dn = (HRC) o;
			// A null member on either side makes the pairs unequal, so such a pair equals only
			// itself by reference.
			if (first == null || second == null || dn.first == null || dn.second == null)
				return false;
			if (!first.Equals((System.Object) dn.first))
				return false;
			return second.Equals((System.Object) dn.second);
		}
		
		/// <inheritdoc /> 
		public override int GetHashCode()
		{
			// A null member falls back to the identity hash, which stays consistent with Equals
			// because such pairs equal only themselves.
			int hash = (first != null ? first.GetHashCode() : base.GetHashCode());
			hash = 31*hash + (second != null?second.GetHashCode():base.GetHashCode());
			
			return hash;
		}
	}
}
