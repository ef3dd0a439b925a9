namespace A
{
	/// <summary>
	/// Public contract of five methods; four take an object, and WZ takes none.
	/// </summary>
	public interface QOK
	{
		YSK AZ(object K);
		VFK DZ(object K);
		GFK[] PZ(object K);
		TSK[] EZ(object K);
		OA WZ();
	}
}
