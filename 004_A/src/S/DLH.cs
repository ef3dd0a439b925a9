using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// <summary>
	/// Priority queue of nodes ordered by integer value, kept in a search tree; ties are broken by
	/// node index so distinct nodes never compare equal.
	/// </summary>
	public class DLH : nj
	{
		private eX values;

		private bool ownsKey;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		private DLv tree;

		//
		//		 * Create a fresh empty BucketQueue.
		//		 * 
		//		 * @param g
		//		 *           the graph we work with.
		//		 
		public DLH(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			values = null;
			tree = null;
			this.graph = graph;
			// The first two constructors allocate their own node key and release it in SG; the
			// key-taking constructor leaves release to the caller.
			values = this.graph.pN();
			Setup(values);
			ownsKey = true;
		}

		//
		//		 * Initialize the BucketQueue with the initial mapping. The Map is mapping
		//		 * nodes to their values.
		//		 * 
		//		 * @param g
		//		 * @param values
		//		 
		public DLH(zaldaNia.jalsaTro.Algorithms.Graph graph, Db initialValues)
		{
			values = null;
			tree = null;
			this.graph = graph;
			values = this.graph.pN();
			Setup(values);
			eR nodes = this.graph.pL();
			while (nodes.L)
			{
				OA(nodes.A, initialValues.m(nodes.A));
				nodes.h();
			}
			ownsKey = true;
		}

		//
		//		 * Create a fresh empty BucketQueue based on a NodeDataKey containint values.
		//		 
		public DLH(eX valueKey)
		{
			values = null;
			tree = null;
			Setup(valueKey);
			graph = null;
			ownsKey = false;
		}

		//
		//		 * Setups the whole data structure.
		//		 * 
		//		 * @param values
		//		 
		private void Setup(eX valueKey)
		{
			values = valueKey;
			// The comparer reads values live from the key, so a value must not change while its
			// node is in the tree.
			tree = new DLv(new DLH.ValueComparer(valueKey));
		}

		//
		//		 * Returns whether the queue is empty.
		//		 * 
		//		 * @return
		//		 
		public virtual bool A
		{
			[System.Runtime.CompilerServices.SpecialName]
			get
			{
				return tree.b();
			}
		}

		//
		//		 * Checks if the queue contains a certain node.
		//		 * 
		//		 * @param node
		//		 *           the node to look for.
		//		 * @return
		//		 
		public virtual bool Sl(eP node)
		{
			// Lookup goes through the comparer, so it finds the node only if its stored value
			// matches the one used at insertion.
			return ((DLw)tree).Ab(node);
		}

		//
		//		 * Sets the value of a node
		//		 * 
		//		 * @param n
		//		 *           the node to be modified
		//		 * @param value
		//		 *           the value to be set
		//		 
		public virtual void OA(eP node, int value)
		{
			// The value is written before insertion because the tree positions the node by reading
			// it.
			values.G(node, value); // this is a NodeDataKey like the corresponding
			// minimal node key from the discrete minimum queue
			tree.Ah(node);
		}

		//
		//		 * Removes a node from the queue.
		//		 * 
		//		 * @param n
		//		 *           the node to be removed.
		//		 
		public virtual void X(eP node)
		{
			tree.AA(node);
		}

		//
		//		 * Returns the minimum element within the queue.
		//		 * 
		//		 * @return
		//		 
		public virtual eP h
		{
			[System.Runtime.CompilerServices.SpecialName]
			get
			{
				return (eP)tree.i();
			}
		}

		public virtual eP SC()
		{
			// On an empty queue h is null and the null is passed on to X.
			eP minimum = h;
			X(minimum);
			return minimum;
		}

		//
		//		 * Removes the node from the queue and inserts it again with the new
		//		 * value.
		//		 * 
		//		 * @param value
		//		 
		public virtual void Oh(eP node, int value)
		{
			// Order matters: the node is removed under its old value, then re-inserted under the
			// new one; writing first would make the removal search the wrong branch.
			tree.AA(node);
			values.G(node, value);
			tree.Ah(node);
		}

		//
		//		 * Clears the data structure.
		//		 
		public virtual void Sy()
		{
			tree.L();
		}

		//
		//		 * Returns the value of a node.
		//		 * 
		//		 * @param node
		//		 * @return
		//		 
		public virtual int Su(eP node)
		{
			return values.m(node);
		}

		//
		//		 * Releases the NodeKey.
		//		 
		public virtual void SG()
		{
			// The tree is emptied before the key is handed back, so no comparison can run against
			// a released key.
			tree.L();
			if (ownsKey)
			{
				graph.DX(values);
			}
		}

		//
		//		 * Orders nodes by their values and, for equal values, by their index.
		//		 
		private sealed class ValueComparer : System.Collections.IComparer
		{
			private readonly eX values;

			public ValueComparer(eX values)
			{
				this.values = values;
			}

			public int Compare(object first, object second)
			{
				eP firstNode = (eP)first;
				eP secondNode = (eP)second;
				int firstValue = values.m(firstNode);
				int secondValue = values.m(secondNode);
				// Equal values fall back to node index, e.g. values 3 and 3 on nodes 5 and 2 put
				// node 2 first.
				return firstValue < secondValue ? -1 : (firstValue > secondValue ? 1 : Dv.L(firstNode.K, secondNode.K));
			}
		}
	}
}
