/*
 * Holds a flag, false by default, and a number, 50 by default, each with getter and setter.
 */
namespace E
{
	internal sealed class HHq : HHW
	{
		private bool flag;
		public bool b()
		{
			return this.flag;
		}
		public void a(bool c)
		{
			this.flag = c;
		}
		public double a()
		{
			return this.number;
		}
		public void a(double c)
		{
			this.number = c;
		}
		private double number = 50.0;
		public HHq()
		{
		}
	}
}
