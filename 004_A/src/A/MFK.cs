namespace A
{
	/// <summary>
	/// Public contract with read-only properties O and F and a settable object property, S.
	/// </summary>
	public interface MFK
	{
		YA O
		{
			get;
		}
		RH F
		{
			get;
		}
		object S
		{
			get;
			set;
		}

	}
}
