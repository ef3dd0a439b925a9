/*
 * Finds the centre of a bounds rectangle and passes it to an object from M or W that acts on the
 * graph; O builds these objects as DPM instances.
 */
namespace A
{
	internal class UPM:FPM
	{
		public UPM(double width,double height):base(width,height)
		{
		}
		public override void K(YF graph,WOL bounds)
		{
			// The centre is the start plus half the extent, so Z=10 and O=40 give 30.
			double centerX=bounds.Z+bounds.O/2;
			double centerY=bounds.P+bounds.K/2;
			this.W(graph,centerX,centerY);
		}
		public override void T(YF graph,WOL bounds)
		{
			double centerX=bounds.Z+bounds.O/2;
			double centerY=bounds.P+bounds.K/2;
			M(centerX,centerY).O(graph);
		}
		public virtual void L(YF graph,double x,double y)
		{
			this.W(x,y).R(graph,x,y);
		}
		public virtual void W(YF graph,double x,double y)
		{
			this.W(x,y).U(graph,x,y);
		}
		public virtual DPM W(double x,double y)
		{
			// The cast needs M to yield a DPM, such as the ones O creates.
			return(DPM)M(x,y);
		}
		protected override SPM O(double x,double y)
		{
			return new DPM(x,y,aqh,P);
		}
	}
}
