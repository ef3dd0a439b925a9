/*
 * Resolves node and edge wrappers to the nodes and edges of the graph held by the given stage,
 * giving null when the stage has no graph yet. gO supplies the edge layouts that the inherited
 * weight updates write to.
 */
using zaldaNia.Base;

namespace zaldaNia.Algorithms.Overdraw
{
	/// <summary>
	/// Records layout changes for the graph of a given stage and maps nodes and
	/// edges onto that graph.
	/// </summary>
	internal sealed partial class AYL : AYu
	{
		/// <summary>
		/// The stage goes into the inherited field U, and a() reads it on every lookup, so the
		/// graph is fetched afresh each time.
		/// </summary>
		public AYL(AAu stage)
		{
			U = stage;
		}

		public st a()
		{
			AYW node = U.ac();
			if (node == null)
			{
				return null;
			}
			// Casting through object lets this compile for any type; the cast throws
			// InvalidCastException if the graph is not an st.
			return (st)(object)node.@do();
		}

		public YG qw(object wrapper)
		{
			if (wrapper == null)
			{
				// Null is rejected before the graph check, so a null wrapper throws even when no
				// graph exists.
				throw new System.ArgumentNullException("Node must not be null");
			}
			st telriVan = this.a();
			if (telriVan == null)
			{
				return null;
			}
			return telriVan.n(wrapper);
		}

		public Az K(object yEdge)
		{
			if (yEdge == null)
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
			st telriVan = this.a();
			if (telriVan == null)
			{
				return null;
			}
			return telriVan.D(yEdge);
		}

		public AYp qw(Az gdEdge)
		{
			Az edge = this.K(gdEdge);

			if (edge != null && edge.U != null)
			{
				AYW stage = U.ac();
				try
				{
					return stage.pE(edge);
				}
				catch (System.NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		public override AAF.SAk gO(AAF graph, object edge)
		{
			Az ege;

			// An edge that is not an Az, or that belongs to another graph, is first translated
			// through K; an Az of the current graph is used as it is.
			if (edge is Az == false || ((Az)edge).U != this.a())
			{
				ege = this.K(edge);
			}
			else
			{
				ege = (Az)edge;
			}

			return graph.pY(ege);
		}

		internal static string E(long value, int radix, char key, short salt)
		{
			System.IConvertible result = null;
			int counter = 0;
			byte[] first = xY.SJD.cL;
			byte[] second = QR.anf;
			char[] third = vI.cO;
			int[] fourth = zL.U;
			int[] fifth = AFI.YV;
			int state = 10;
			while (true)
			{
				switch (state)
				{
					case 1:
						return result as string;
					case 2:
						// Case 7 calls Convert.ToString, which accepts only radix 2, 8, 10 or 16;
						// case 3 clears the result instead.
						state = ((salt ^ key) - 81 ^ counter) == 0 ? 7 : 3;
						break;
					case 3:
						result = null;
						state = second[368];
						break;
					case 4:
						state = 2;
						break;
					case 5:
					case 6:
						state = fifth[364] - 7592;
						break;
					case 7:
						result = System.Convert.ToString(value, radix);
						state = third[465] - 64798;
						break;
					case 8:
					case 11:
						counter++;
						state = fourth[95] - 63437;
						break;
					case 9:
						state = fourth[95] - 63437;
						break;
					default:
						counter = 0;
						state = first[217] - 15;
						break;
				}
			}
		}

	}

}
