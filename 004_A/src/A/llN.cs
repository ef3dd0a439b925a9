/*
 * Declares two boolean checks: lPb on a Graph and lPl on an Em item.
 */
namespace A
{
	internal interface llN
	{
		bool lPb(zaldaNia.jalsaTro.Algorithms.Graph graph);
		bool lPl(Em item);
	}
} // namespace A
