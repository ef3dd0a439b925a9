namespace A
{
	/// <summary>
	/// Internal contract of three methods: ZK takes a CPC, and XK returns an int.
	/// </summary>
	internal interface VLC
	{
		void ZK(CPC K);
		void IK();
		int XK();
	}
}
