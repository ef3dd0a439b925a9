/*
 * Runs the inherited AV layouter, when one is set, and then an inner KZC stage on the same graph;
 * the constructor layouter is stored in that stage.
 */
using A;
using D;
using H;
using JC;
using zB;
namespace A
{
	public class YZC : JG
	{
		private KZC innerStage;
		public YZC() : this((YCE)new JQC())
		{
		}
		public YZC(YCE layouter)
		{
			this.innerStage = new KZC();
			this.BRE = layouter;
		}
		public override bool RF(FZE graph)
		{
			// Needs a graph and an inner-stage layouter; an unset AV does not block this.
			return graph != null && (this.AV == null || this.AV.RF(graph)) && this.BRE != null;
		}
		public override void PF(FZE graph)
		{
			YCE coreLayouter = this.AV;
			if (coreLayouter != null)
			{
				coreLayouter.PF(graph);
			}
			this.innerStage.PF(graph);
		}
		public virtual XIC NM
		{
			get
			{
				return this.innerStage.NM;
			}
			set
			{
				this.innerStage.NM = value;
			}
		}
		/// <summary>
		/// Reads and writes the inner stage's AV.
		/// </summary>
		public virtual YCE BRE
		{
			get
			{
				return this.innerStage.AV;
			}
			set
			{
				this.innerStage.AV = value;
			}
		}
	}
}
