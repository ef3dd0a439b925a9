/*
 * Holds a list of RCR stages that starts with the constructor's stage. Each SJ or AJ call first
 * links every stage's IT to the following stage and the last one to next, then runs only the first
 * stage.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class QCR:PLR
	{
		private DXR stages;
		private PLR next;
		public QCR(RCR R, PLR L)
		{
			stages = new KRA();
			JV(R);
			this.next = L;
		}
		/// <summary>
		/// JV inserts at the front, while TV appends at the end.
		/// </summary>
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
		public virtual bool SJ(JCR R)
		{
			for (int index = 0; index < stages.Count - 1; index++)
			{
				StageAt(index).IT = StageAt(index + 1);
			}
			StageAt(stages.Count - 1).IT = next;
			return StageAt(0).SJ(R);
		}
		public virtual void AJ(JCR R)
		{
			for (int index = 0; index < stages.Count - 1; index++)
			{
				StageAt(index).IT = StageAt(index + 1);
			}
			StageAt(stages.Count - 1).IT = next;
			StageAt(0).AJ(R);
		}
		private RCR StageAt(int index)
		{
			return (RCR) stages.UA(index);
		}
	}
}
