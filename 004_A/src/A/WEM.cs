/*
 * Z takes a DJ, an OX and an sbyte and returns nothing.
 */
namespace A
{
	internal interface WEM
	{
		void Z(DJ G, OX M, sbyte I);
	}
}
