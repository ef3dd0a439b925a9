/*
 * Two-member enum stored as a 16-bit short, with values zero and one.
 */
namespace A
{
	internal enum QUM : short
	{
		W,
		L
	}
}
