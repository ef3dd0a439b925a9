namespace A
{
	/// <summary>
	/// Internal contract of two methods over a KUC, returning a bool and a double.
	/// </summary>
	internal interface OUC
	{
		bool F(KUC K);
		double S(KUC K);
	}
}
