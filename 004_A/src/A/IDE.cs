/*
 * Declares one member that computes a double from a DQE.
 */
namespace A
{
	public interface IDE
	{
		double SE(DQE S);
	}
}
