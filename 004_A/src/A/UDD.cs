/*
 * For each element visited, stores through Q.V the reciprocal of the largest value TMQ produces
 * for it; when no value exceeds zero, the stored value is positive infinity.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class UDD
	{
		public UDD()
		{}

		/// <summary>
		/// The D.Z values are gathered in cursor order before TMQ.K fills the square matrix, whose
		/// rows are then scanned in OD() order.
		/// </summary>
		protected internal static void I(Graph I, CQQ Q, MQQ D, bool M)
		{
			double[] array = new double[I.MD];
			int num = 0;
			DQQ dQQ = I.LD();
			while (dQQ.V)
			{
				array[num] = D.Z(dQQ.BQ);
				num++;
				dQQ.J();
			}

			int num2 = I.QD;
			double[][] array2 = (double[][]) YEM.I(typeof(double), num2, num2);
			TMQ.K(I, M, array, array2);
			LQQ lQQ = I.OD();
			for (int i = 0; i < num2; i++)
			{
				double num3 = 0.0;
				for (int j = 0; j < num2; j++)
				{
					if (array2[i][j] > num3)
					{
						num3 = array2[i][j];
					}
				}

				Q.V(lQQ.SQ, 1.0 / num3);
			    lQQ.J();
			}
		}

		protected internal static void I(Graph I, CQQ Q, bool D)
		{
			double[] array = new double[I.QD];
			LQQ lQQ = I.OD();
			while (lQQ.V)
			{
				ADQ aDQ = lQQ.SQ;
                double num = 0.0;
				TMQ.I(I, aDQ, D, array);

				for (int i = 0; i < I.QD; i++)
				{
				    if (array[i] > num)
						num = array[i];
				}

				Q.V(aDQ, 1.0 / num);
			    lQQ.J();
			}
		}
	}
}
