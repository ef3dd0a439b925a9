namespace A
{
	/// <summary>
	/// Public contract that exposes one read-only object property, named I.
	/// </summary>
	public interface JPK
	{
		object I
		{
			get;
		}

	}
}
