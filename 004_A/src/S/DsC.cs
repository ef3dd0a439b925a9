/*
 * Public sbyte enum; h follows l = 1 implicitly as 2, giving values 1, 2, 4 and 8.
 */
namespace S {
	public enum DsC : sbyte
	{
		l = 1,
		h,
		n = 4,
		i = 8
	}
}
