/*
 * Sets edge lengths before a layout run. Each edge whose al value is exactly 0 or 50 gets the
 * owner's q() length, or its positive int from the AAu.bxw map when that map exists.
 */
namespace E
{
	sealed class AjE : AAj
	{
		private AAu owner;
		internal AjE(AAu owner)
		{
			this.owner = owner;
		}
		public void RJ(AAh context, AAF data)
		{
			Ax lengths = data.@do().Mf(AAu.bxw);
			Yo edges = data.@do().SS();
			while (edges.r)
			{
				Az edge = edges.l;
				AAF.SAk info = (AAF.SAk)(object)data.pE(edge);
				if (info.al() == 0.0 || info.al() == 50.0)
				{
					double length = this.owner.q();
					if (lengths != null)
					{
						int preferred = lengths.C(edge);
						// Entries of 0 or below are ignored; for example, an entry of 0 keeps q().
						if (preferred > 0)
						{
							length = preferred;
						}
					}
					info.a(length);
				}
				edges.v();
			}
		}
	}
}
