namespace A
{
	/// <summary>
	/// Internal contract with one void method, Z, taking a nested FOC.OOC, a KUC and an NFC.
	/// </summary>
	internal interface HUC
	{
		void Z(FOC.OOC K, KUC Z, NFC I);
	}
}
