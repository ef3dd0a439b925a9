namespace A
{
	/// <summary>
	/// Internal contract with one parameterless method, K, that returns a bool.
	/// </summary>
	internal interface LMK
	{
		bool K();
	}
}
