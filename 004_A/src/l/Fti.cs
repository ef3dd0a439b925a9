/*
 * Single-method contract: De maps one Fz item to another Fz.
 */
namespace l
{
	internal interface Fti
	{
		Fz De(Fz item);
	}
}
