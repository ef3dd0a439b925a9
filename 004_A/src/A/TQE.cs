/*
 * Declares read-only AY and TY properties and a settable object property F.
 */
namespace A
{
	public interface TQE
	{
		AY R
		{
			get;
		}
		TY K
		{
			get;
		}
		object F
		{
			get;
			set;
		}
	}
}
