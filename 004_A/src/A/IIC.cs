/*
 * Six sbyte codes, 0 to 5; default(IIC) is G.
 */
namespace A
{
	public enum IIC : sbyte
	{
		G = 0, M = 1, I = 2, P = 3, U = 4, R = 5
	}
}
