/*
 * Chains its RCR stages the way QCR does, but links the last stage to this object's own IT; SJ
 * always returns true.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class YCR:ZE
	{
		private DXR stages;
		public YCR()
		{
			stages = new KRA();
		}
		public YCR(RCR R, RCR L):this()
		{
			stages.K(R);
			stages.K(L);
		}
		public virtual void JV(RCR R)
		{
			stages.K(0, R);
		}
		public virtual DXR DE
		{
			get
			{
				return stages;
			}
		}
		public virtual void TV(RCR R)
		{
			stages.K(R);
		}
		public override bool SJ(JCR R)
		{
			return true;
		}
		/// <summary>
		/// Needs at least one stage, since it reads the stage at Count - 1, and the default
		/// constructor adds none.
		/// </summary>
		public override void AJ(JCR R)
		{
			for (int index = 0; index < stages.Count - 1; index++)
			{
				StageAt(index).IT = StageAt(index + 1);
			}
			StageAt(stages.Count - 1).IT = IT;
			StageAt(0).AJ(R);
		}
		private RCR StageAt(int index)
		{
			return (RCR) stages.UA(index);
		}
	}
}
