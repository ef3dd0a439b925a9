/*
 * Ties both thresholds of a YUi criterion to a single strength value. The time limit r stays at
 * long.MaxValue, which YUi treats as unlimited. G is a separate switch-driven routine that yields
 * an exception's message.
 */
using System;
namespace b
{
	sealed internal class YUO : YUi
	{
		private double strength;
		public YUO()
		{
			base.a(long.MaxValue);
			this.b(1.0);
		}
		public double a()
		{
			return this.strength;
		}
		public void b(double value)
		{
			this.strength = value;
			this.UpdateThresholds(value);
		}
		/// <summary>
		/// Linear mapping: F = 0.5 - 0.48 * value and S = 0.2 - 0.18 * value. So 0 gives 0.5 and
		/// 0.2, 0.5 gives 0.26 and 0.11, and 1 gives 0.02 for both; lower thresholds make YUi.fE
		/// harder to satisfy.
		/// </summary>
		private void UpdateThresholds(double value)
		{
			double num = 0.02;
			double num2 = 0.5;
			double num3 = num2 - num;
			base.c(num2 - num3 * value);
			double num5 = 0.02;
			double num6 = 0.2;
			double num7 = num6 - num5;
			base.d(num6 - num7 * value);
		}
		internal static string G<T0>(T0 exception, short key, int seed) where T0 : Exception
		{
			string message = null;
			int counter = 0;
			int state = 8;
			byte[] targets = YOL.F;
			byte[] lookup = Ma.pY;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 5:
				case 9:
					state = targets[7];
					break;
				case 1:
				case 7:
					message = null;
					state = 3;
					break;
				case 3:
					counter++;
					state = 9;
					break;
				case 4:
					counter = 0;
					state = 8;
					break;
				case 6:
					state = lookup[36] - lookup[79];
					break;
				case 8:
					// exception.Message is taken only in this zero case; the other paths set
					// message to null.
					switch (((seed ^ key) - 74) ^ counter)
					{
					case 0:
						state = 11;
						break;
					default:
						state = 7;
						break;
					}
					break;
				case 10:
					return message;
				case 11:
					message = exception.Message;
					state = 3;
					break;
				default:
					state = 4;
					break;
				}
			}
		}
	}
}
