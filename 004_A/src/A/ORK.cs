namespace A
{
	/// <summary>
	/// Public object collection implementing both ICollection and ICollection&lt;object&gt;; Clear
	/// and Count are re-declared with new, and W, JK, AK and DK each take another ORK.
	/// </summary>
	public interface ORK : System.Collections.ICollection, System.Collections.Generic.ICollection<object>
	{
		bool P(object K);
		bool W(ORK K);
		new void Clear();
		bool Contains(object o);
		bool JK(ORK K);
		bool G
		{
			get;
		}
		FP VK();
		bool Remove(object o);
		bool AK(ORK K);
		bool DK(ORK K);
		new int Count
		{
			get;
		}
		object[] GK();
		System.Array GK(System.Array K);
	}
}
