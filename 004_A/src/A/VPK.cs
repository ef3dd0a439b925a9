namespace A
{
	/// <summary>
	/// Public contract with one void method, K, taking a QPK.
	/// </summary>
	public interface VPK
	{
		void K(QPK K);
	}
}
