/*
 * Declares an internal contract whose OM takes a Graph plus nine further arguments and returns an
 * int.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal interface WXL
	{
		int OM(Graph M, DLM L, DLM O, TMM T, TMM S, int U, BML J, BML Z, TMM Q, TMM F);
	}
}
