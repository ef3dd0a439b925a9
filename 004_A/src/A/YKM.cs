/*
 * Runs the optional core step on the graph when one is set, then applies FNT.TQG with the stored
 * target; IV refuses graphs with no nodes.
 */
namespace A
{
	using FNT = A.FNT;
	using JBG = A.JBG;

	internal class YKM : KY
	{
		private AX target;

		public YKM(NTG core, AX target) : base(core)
		{
			this.target = target;
		}

		public YKM(AX target)
		{
			this.target = target;
		}

		public override bool IV(JBG graph)
		{
			return !(graph.LG == 0);
		}

		public override void MV(JBG graph)
		{
			if (this.HJ != null)
			{
				this.IF(graph);
			}
			FNT.TQG(graph, this.target);
		}
	}
}
