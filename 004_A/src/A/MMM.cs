/*
 * Extends CB with a PNM getter TM and two parameterless methods.
 */
namespace A
{
	public interface MMM : CB
	{
		PNM TM
		{
			get;
		}

		void SM();

		void UM();
	}
}
