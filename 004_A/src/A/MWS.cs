/*
 * Keeps WOS items in an MBE list, which S(item) adds to and P() returns a cursor over. The static
 * S links two such lists in a KOS graph, and ToString joins the items, each followed by two
 * spaces.
 */
using System.Text;
namespace A
{
	internal class MWS
	{
		private MBE items;
		public MWS()
		{
			items = new MBE();
		}
		public MWS(WOS item):this()
		{
			this.S(item);
		}
		public virtual void  S(WOS item)
		{
			items.M(item);
		}
		public virtual JU P()
		{
			return items.JE();
		}
		virtual public WOS S()
		{
			JU cursor = P();
			WOS first = (WOS) cursor.SE;
			return first;
		}
		/// <summary>
		/// Calls graph.S(source, target, minDistance) for every source and target pair, taking a
		/// fresh target cursor for each source, so 2 sources and 3 targets give 6 calls and an
		/// empty side gives none.
		/// </summary>
		public static void  S(KOS graph, MWS sources, MWS targets, int minDistance)
		{
			JU sourceCursor = sources.P();
			while (true)
			{
				if (sourceCursor.O)
				{
					JU targetCursor = targets.P();
					while (true)
					{
						if (targetCursor.O)
						{
							WOS source = (WOS) sourceCursor.SE;
							WOS target = (WOS) targetCursor.SE;
							graph.S(source, target, minDistance);
							targetCursor.G();
						}
						else
						{
							break;
						}
					}
				}
				else
				{
					break;
				}
				sourceCursor.G();
			}
		}
		public override System.String ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			JU cursor = P();
			while (true)
			{
				if (cursor.O)
				{
					WOS item = (WOS) cursor.SE;
					builder.Append(item.ToString() + "  ");
					cursor.G();
				}
				else
				{
					break;
				}
			}
			return builder.ToString();
		}
	}
}
