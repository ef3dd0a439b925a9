namespace A
{
	/// <summary>
	/// Internal contract that extends UXZ with a comparer getter, YK, and two methods returning
	/// objects.
	/// </summary>
	internal interface OUZ : UXZ
	{
		System.Collections.IComparer YK();
		object KK();
		object CK();
	}
}
