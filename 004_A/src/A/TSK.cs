namespace A
{
	/// <summary>
	/// Public contract that extends MFK with the read-only properties ZSK T and CNK H.
	/// </summary>
	public interface TSK : MFK
	{
		ZSK T
		{
			get;
		}
		CNK H
		{
			get;
		}

	}
}
