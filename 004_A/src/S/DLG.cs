using System;

using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// 
	/// // This queue ensures the order of the insertion of elements where this goes in
	/// // the sense of increasing values.
	/// 
	public partial class DLG : nj
	{
		private eX valueKey;

		private bool ownsKey;

		private DLG.NXy[] entries;

		private eP minNode; // the pointer to the current smallest element

		private int minValue; // the value of the current smallest element, undefined in case of an empty list

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		///
		/// Initialize this OrderedMinimumQueue so that it work on specified Graph g and
		/// all number values are in the interval [0..maxval]
		/// 
		public DLG(zaldaNia.jalsaTro.Algorithms.Graph graph, int maxValue)
		{
			valueKey = null;
			ccd = null;
			cce = null;
			entries = null;
			minNode = null;
			eX key = graph.pN();
			J(graph, key, maxValue);
			ownsKey = true;
		}

		///
		/// Initialize this OrderedMinimumQueue so that it start with the mapping
		/// specified in Map values
		/// 
		public DLG(zaldaNia.jalsaTro.Algorithms.Graph graph, Db initialValues)
		{
			valueKey = null;
			ccd = null;
			cce = null;
			entries = null;
			minNode = null;
			valueKey = graph.pN();
			int maxValue = 0;
			eR nodes = graph.pL();
			while (nodes.L)
			{
				int value = initialValues.m(((eP)nodes.A));
				// maxValue sizes the bucket array, so it has to cover every initial value.
				maxValue = Tv.Nqr.s(value, maxValue, '̖', 881);
				nodes.h();
			}
			J(graph, valueKey, maxValue);
			// This second pass reads this.graph, which J has just set.
			nodes = this.graph.pL();
			while (nodes.L)
			{
				OA(((eP)nodes.A), initialValues.m(((eP)nodes.A)));
				nodes.h();
			}
			ownsKey = true;
		}

		///
		/// Initialize this OrderedMinimumQueue to work on the values of DataKey and with
		/// the maximum integer value specified in maxValue.
		/// 
		public DLG(zaldaNia.jalsaTro.Algorithms.Graph graph, eX key, int maxValue)
		{
			valueKey = null;
			ccd = null;
			cce = null;
			entries = null;
			minNode = null;
			J(graph, key, maxValue);
			ownsKey = false;
		}

		//
		//		 * Initialize all internal arrays etc.
		//		 
		private void J(zaldaNia.jalsaTro.Algorithms.Graph graph, eX key, int maxValue)
		{
			this.graph = graph;
			valueKey = key;
			ccd = new DX[maxValue + 1];
			minNode = null;
			cce = new DX();
			// entries is indexed by node.K, so node indices must lie below the node count at
			// construction.
			entries = new DLG.NXy[this.graph.H];
			int index = 0;
			DX scratch = new DX();
			eR nodes = this.graph.pL();
			while (nodes.L)
			{
				entries[index] = new DLG.NXy(((eP)nodes.A), scratch);
				index++;
				nodes.h();
			}
		}

		///
		/// Reset Queue, so that it is empty. NOTE: this is not the nodekey defined!
		/// 
		public virtual void Sy()
		{
			Df cursor = cce.H();
			while (cursor.L)
			{
				eP node = ((eP)cursor.N);
				// The whole bucket is cleared, which also drops its other nodes; they are reset
				// when the cursor reaches them.
				ccd[valueKey.m(node)].Clear();
				entries[node.K].e = false;
				cursor.h();
			}
			cce.Clear();
			minNode = null;
		}

		///
		/// True if Queue is empty
		/// 
		public virtual bool A
		{
			[System.Runtime.CompilerServices.SpecialName]
			get
			{
				return cce.c == 0;
			}
		}

		///
		/// True if node n is in the Queue.
		/// 
		public virtual bool Sl(eP node)
		{
			return entries[node.K].e;
		}

		///
		/// Insert node n in the Queue and associate value with it. If n is already in
		/// the queue now new node is inserted, but the value associated with n is
		/// updated to now value.
		/// 
		public virtual void OA(eP node, int value)
		{
			int index = node.K;
			// A node that is already queued is removed first, so its entries are not added twice.
			if (entries[index].e)
			{
				Y(node);
			}
			valueKey.G(node, value);
			entries[index].e = true;
			DX bucket = L(value);
			bucket.u(entries[index].A);
			cce.u(entries[index].H);
			// minValue only moves down on insertion; removal scans upward from it.
			if (minNode == null || value < minValue)
			{
				minNode = node;
				minValue = value;
			}
		}

		///
		/// Remove node n from the Queue.
		/// 
		public virtual void Y(eP node)
		{
			int index = node.K;
			entries[index].e = false;
			DX bucket = ccd[valueKey.m(node)];
			bucket.C(entries[index].A);
			cce.C(entries[index].H);
			if (cce.c <= 0)
			{
				minNode = null;
			}
			else
			{
				// The scan starts at the old minimum, which stays correct only because nothing
				// smaller than it is queued.
				while (minValue < ccd.Length && (ccd[minValue] == null || ccd[minValue].c == 0))
				{
					minValue++;
				}
				minNode = ((eP)ccd[minValue].a);
				if (!entries[minNode.K].e)
				{
					throw new System.Exception(DLP.NXB.n(new object[] { "Consistency check failed: Tried to make ", minNode, " with ", minValue, " to new minimal node which is not part of the actual list !" }, 217, 214));
				}
			}
		}

		///
		/// Return a minimal element without removing it from the Queue.
		/// 
		public virtual eP h
		{
			[System.Runtime.CompilerServices.SpecialName]
			get
			{
				return minNode;
			}
		}

		///
		/// Remove node n from the Queue and enter it with value associated to value.
		/// 
		public virtual void Oh(eP node, int value)
		{
			// Decrease-key: moves only the bucket entry; the node stays in cce.
			DX bucket = ccd[valueKey.m(node)];
			Dn entry = entries[node.K].A;
			bucket.C(entry);
			L(value).u(entry);
			valueKey.G(node, value);
			if (value < minValue)
			{
				minNode = node;
				minValue = value;
			}
		}

		///
		/// Enter node n with value to value into Queue. If n is not already inside,
		/// value must be larger or equal to the last removed values, else the
		/// OrderedMinimumQueue will not work properly. If value is smaller then the
		/// other elements in the queue the queue's order will be destroyed and the
		/// behavior of the queue is undefined.
		/// 
		public virtual void K(eP node, int value)
		{
			// Increase-key: when the minimum node leaves its bucket, the scan moves up to the next
			// non-empty bucket.
			int oldValue = valueKey.m(node);
			DX bucket = ccd[oldValue];
			Dn entry = entries[node.K].A;
			bucket.C(entry);
			L(value).u(entry);
			valueKey.G(node, value);
			if (node == minNode)
			{
				// Relies on an L(value) bucket higher up being non-empty; buckets never created
				// are passed over.
				while (bucket == null || bucket.E)
				{
					bucket = ccd[++oldValue];
				}
				minNode = ((eP)bucket.a);
				minValue = oldValue;
			}
		}

		///
		/// Enter node n with value into the Queue, where n is assumed to have no element
		/// with smaller value inside. This is much faster than rateAll.
		/// 
		public virtual void s(eP node, int value)
		{
			// Equal values change nothing.
			int current = Su(node);
			if (value < current)
			{
				Oh(node, value);
			}
			else if (current < value)
			{
				K(node, value);
			}
		}

		///
		/// Return the minimum element of the queue and remove it.
		/// 
		public virtual eP SC()
		{
			eP minimum = minNode;
			// On an empty queue minNode is null, so Y fails when it reads node.K.
			Y(minimum);
			return minimum;
		}

		///
		/// Return the value associated with node n.
		/// 
		public virtual int Su(eP node)
		{
			return valueKey.m(node);
		}

		///
		/// Release all resources allocated by this OrderedMinimumQueue that are released
		/// by a DataKey itself.
		/// 
		public virtual void SG()
		{
			if (ownsKey)
			{
				this.graph.DX(valueKey);
			}
		}

		//
		//		 * Returns the bucket for the given value and creates it if it is not
		//		 * already initialized.
		//		 
		protected virtual DX L(int value)
		{
			// Buckets are created lazily; value must be within 0..maxValue or the array index
			// throws.
			if (ccd[value] == null)
			{
				ccd[value] = new DX();
			}
			return ccd[value];
		}

		internal static float D(float value, short first, short second)
		{
			float result = 0f;
			int f = 0, g = 0;
			int counter = 0;
			char[] chars = DDT.TT;
			int[] numbers = XT.TA;
			byte[] bytes = Kw.Bi.BF.TI;
			int state = 10;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 2:
					counter++;
					f = 1164;
					g = 122;
					state = 291 < f / 4 - g ? bytes[445] * 6 : 8;
					break;
				case 1:
					state = 6;
					break;
				case 3:
					state = 291 < f / 4 - g ? bytes[445] * 6 : 8;
					break;
				case 5:
					state = 2;
					break;
				case 6:
					state = ((second ^ first) - 23 ^ counter) == 0 ? 7 : 9;
					break;
				case 7:
					result = System.Math.Abs(value);
					state = 2;
					break;
				case 8:
					return result;
				case 9:
					result = 0.020654647f;
					state = 2;
					break;
				case 10:
					counter = 0;
					state = numbers[79] - 36926;
					break;
				default:
					state = chars[250] - 4699;
					break;
				}
			}
		}

		internal sealed class NXy
		{
			internal Dn A;

			internal Dn H;

			internal bool e;

			internal NXy(eP node, DX scratch)
			{
				A = null;
				H = null;
				// Makes two list cells for the node, then detaches them, so each node owns
				// reusable cells for its bucket and for cce.
				H = scratch.K(node);
				A = scratch.K(node);
				scratch.C(H);
				scratch.C(A);
				scratch.Clear();
			}
		}
	}
}
