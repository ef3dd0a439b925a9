/*
 * Keeps selected item points fixed across the inherited Xi step. For items whose flag F is set in
 * the cX.O or cX.d map, ld saves graph.fO or graph.ff first and writes the value back through
 * graph.d or graph.c afterwards. lU accepts any graph.
 */
namespace p
{
	public class GVd : uA
	{
		public override bool lU(WO graph)
		{
			return true;
		}
		public override void ld(WO graph)
		{
			Gt firstMarks = graph.lm(cX.O);
			Gt secondMarks = graph.lm(cX.d);
			WV firstPoints = ud.Q();
			WV secondPoints = ud.Q();
			WG cursor = graph.Ue();
			while (((GA)cursor).e)
			{
				GZ item = cursor.e;
				// A missing map or mark only skips that item.
				if (firstMarks != null)
				{
					Qh firstMark = (Qh)firstMarks.g(item);
					if (firstMark != null)
					{
						if (firstMark.F) firstPoints.V(item, graph.fO(item));
					}
				}
				if (secondMarks != null)
				{
					Qh secondMark = (Qh)secondMarks.g(item);
					if (secondMark != null)
					{
						if (secondMark.F) secondPoints.V(item, graph.ff(item));
					}
				}
				cursor.V();
			}
			this.Xi(graph);
			GZ current;
			for (cursor = graph.Ue(); ((GA)cursor).e; cursor.V())
			{
				current = cursor.e;
				GQ point = (GQ)firstPoints.g(current);
				if (point != null) graph.d(current, point);
				point = (GQ)secondPoints.g(current);
				if (point != null) graph.c(current, point);
			}
		}
	}
}
