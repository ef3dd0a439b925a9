/*
 * Lq whose bb accepts every graph by always returning true.
 */
namespace b
{
	internal sealed class YUx : Lq
	{
		public YUx()
		{
		}

		public override bool bb(RW arg)
		{
			return true;
		}
	}
}
