namespace A
{
	/// <summary>
	/// Internal contract with one method, IK, that returns an LFC given a TOC, a KUC and an NFC.
	/// </summary>
	internal interface NGK
	{
		LFC IK(TOC K, KUC Z, NFC I);
	}
}
