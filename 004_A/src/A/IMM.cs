/*
 * Extends CB with a DLM getter JM and two parameterless methods.
 */
namespace A
{
	public interface IMM : CB
	{
		DLM JM
		{
			get;
		}

		void SM();

		void UM();
	}
}
