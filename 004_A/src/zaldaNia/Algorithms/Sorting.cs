/*
 * Orders a graph's nodes by an integer key with a counting sort, by default the node degree. It
 * makes three passes over the node cursor: find the largest key, count each key, then place each
 * node. Nodes with equal keys keep their cursor order.
 */
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms
{
	public static class Sorting
	{
		public static Node[] SortNodesByDegree(Graph graph)
		{
		    IDataProvider degrees = new DegreeProvider();
		    return SortNodesByIntKey(graph, degrees);
		}

		public static Node[] SortNodesByIntKey(Graph graph, IDataProvider keys)
		{
			int maxKey = 0;

			Node[] sortedNodeArray = new Node[graph.N];
		    {
		        INodeCursor nc = graph.GetNodeCursor();
		        while (nc.Ok)
		        {
		            Node node = nc.Node;
		            int key = keys.GetInt(node);
		            if (key > maxKey)
		            {
		                maxKey = key;
		            }
		            nc.Next();
		        }
		    }

		    // One counter per key from 0 to maxKey; a negative key would index outside this array.
		    int[] keyTmp = new int[maxKey + 1];

		    {
				INodeCursor nc = graph.GetNodeCursor();
				while (nc.Ok) 
				{
					Node node = nc.Node;
					keyTmp[keys.GetInt(node)]++;
					nc.Next();
				}
			}

		    for (int i = 1; i < keyTmp.Length; i++)
		    {
		        keyTmp[i] += keyTmp[i - 1];
		    }

		    // Shifting the running totals right turns them into start positions, e.g. counts
		    // [1,0,2] become totals [1,1,3], then starts [0,1,1].
		    for (int i = keyTmp.Length - 1; i > 0; i--)
		    {
		        keyTmp[i] = keyTmp[i - 1];
		    }

			keyTmp[0] = 0;

		    {
				INodeCursor nc = graph.GetNodeCursor();
		        while (nc.Ok)
		        {
		            Node node = nc.Node;
		            int key = keys.GetInt(node);
					// Advancing the start position after each placement fills every key's slot
					// range in cursor order.
					sortedNodeArray[keyTmp[key]++] = node;
		            nc.Next();
		        }
		    }

		    return sortedNodeArray;
		}

        // provides the degree of a node as its int value
        private sealed class DegreeProvider : DataProviderAdapter
        {
            public DegreeProvider()
            {
            }

            public override int GetInt(object dataHolder)
            {
                return ((Node) dataHolder).Degree;
            }
        }
    }
}
