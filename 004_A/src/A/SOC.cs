namespace A
{
	/// <summary>
	/// Internal contract in which S and T return doubles and L and H return a TOC.
	/// </summary>
	internal interface SOC
	{
		double S();
		double T();
		TOC L();
		TOC H();
	}
}
