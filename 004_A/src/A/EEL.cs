/*
 * Declares an internal contract whose single method M takes a bool.
 */
namespace A
{
	internal interface EEL
	{
		void M(bool M);
	}
}
