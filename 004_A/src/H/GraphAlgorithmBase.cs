/*
 * Base for algorithms over a Graph. SetGraph stores the graph and then calls the subclass's
 * Initialize, so Initialize can read graph. When SetGraph is reached from the graph-taking
 * constructor, Initialize runs before the subclass constructor body. The parameterless constructor
 * does not call Initialize. Subclasses supply item enumeration for one Ya node and for the whole
 * graph.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal abstract class GraphAlgorithmBase
	{
		internal zaldaNia.jalsaTro.Algorithms.Graph graph;
		protected abstract void Initialize();
		internal abstract CU GetItems(Ya node);
		internal abstract CU GetAllItems();
		internal GraphAlgorithmBase()
		{
		}
		internal GraphAlgorithmBase(zaldaNia.jalsaTro.Algorithms.Graph value)
		{
			SetGraph(value);
		}
		internal virtual void SetGraph(zaldaNia.jalsaTro.Algorithms.Graph value)
		{
			graph = value;
			Initialize();
		}
		/// <summary>
		/// The value is cast to string and written only in states 0 and 3. Which states are visited
		/// depends on seed, check, a counter and entries of two shared character tables, and the
		/// loop exits only from state 4 or 7.
		/// </summary>
		internal static void WriteLine<T0, T1>(T1 writer, T0 value, int seed, char check) where T0 : class where T1 : System.IO.TextWriter
		{
			int counter = 0;
			int parity = 0;
			char[] firstTable = CVd.KNb.E;
			char[] secondTable = RE.KKb.NN;
			int state = 6;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 3:
						writer.WriteLine((string)(object)value);
						state = 5;
						break;
					case 1:
						state = 5;
						break;
					case 2:
						state = parity % 2 != 0 ? secondTable[338] - 21433 : 4;
						break;
					case 4:
					case 7:
						return;
					case 5:
						counter++;
						parity = check * check;
						parity = check + parity;
						state = 2;
						break;
					case 9:
						state = ((((check ^ seed) - 106) ^ counter) == 0) ? 3 : 1;
						break;
					default:
						counter = 0;
						state = firstTable[75] - 39052;
						break;
				}
			}
		}
	}
}
