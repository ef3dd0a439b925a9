/*
 * Unlike the sbyte enums in these files, YRC uses the default int.
 */
namespace A
{
	public enum YRC
	{
		G = 0, M = 1
	}
}
