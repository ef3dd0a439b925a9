/*
 * Defines four sbyte values j, e, O and u, numbered zero to three; cWM.D returns this type.
 */
namespace k
{
	public enum cWS : sbyte
	{
		j = 0,
		e = 1,
		O = 2,
		u = 3
	}
}
