/*
 * Sums a per-node list of forces from CE into result: each force writes into one shared scratch
 * vector, reset by CF before every call, and its output goes to result.Wr.
 */
namespace k
{
	internal abstract class cTH : cNi
	{
		private cNA scratch;
		protected abstract TD CE(cNl node, cND context);
		public virtual cNf vv(cNl node, cND context, cNA result)
		{
			TD forces = CE(node, context);
			if (forces == null)
			{
				return result;
			}
			if (!forces.O)
			{
				for (int index = 0; index < forces.X; index++)
				{
					cNi force = (cNi) forces.s(index);
					scratch.CF();
					result.Wr(force.vv(node, context, scratch));
				}
				return result;
			}
			return result;
		}
		public cTH() : base()
		{
			scratch = new cMc();
		}
	}
}
