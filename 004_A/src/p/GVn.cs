/*
 * Holds three spacing distances that start at 15 each; A returns a new GVn with the same three
 * values, which callers use to give each edge or edge part its own copy.
 */
namespace p
{
	public class GVn
	{
		private double sourceDistance = 15;
		private double targetDistance = 15;
		private double distance = 15;
		public GVn()
		{
		}
		public virtual double X
		{
			get
			{
				return sourceDistance;
			}
			set
			{
				sourceDistance = value;
			}
		}
		public virtual double s
		{
			get
			{
				return targetDistance;
			}
			set
			{
				targetDistance = value;
			}
		}
		public virtual double G
		{
			get
			{
				return distance;
			}
			set
			{
				distance = value;
			}
		}
		public virtual GVn A()
		{
			GVn copy = new GVn();
			copy.X = X;
			copy.s = s;
			copy.G = G;
			return copy;
		}
	}
}
