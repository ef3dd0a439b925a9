namespace A
{
	/// <summary>
	/// Internal contract with one void method, K, taking a single bool.
	/// </summary>
	internal interface NMK
	{
		void K(bool K);
	}
}
