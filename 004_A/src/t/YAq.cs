/*
 * Wraps the edge-ordering stage q. Each YZ item is first processed with C. A FilteredProvider is
 * then installed under key n while q runs. Afterwards n's earlier provider is put back and w
 * finishes with the node map. Nothing happens when q is unset.
 */
namespace T
{
	public partial class YAq : pc
	{
		internal object p;
		internal object crb;
		internal double A;
		internal pq crc;
		internal double r = 100d;

		/// <summary>
		/// Constructs a new layout stage with default values. </summary>
		public YAq()
		{
			// Default provider keys; the n and Q setters reject null.
			this.p = xU.d;
			this.crb = xU.l;
		}

		public virtual object Q
		{
			get
			{
				return crb;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				crb = value;
			}
		}

		public virtual object n
		{
			get
			{
				return p;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentException("null");
				}
				p = value;
			}
		}

		public virtual double C
		{
			get
			{
				return r;
			}
			set
			{
				r = value;
			}
		}

		public virtual double Spacing
		{
			get
			{
				return A;
			}
			set
			{
				A = value;
			}
		}

		public virtual bool mT(vt layout)
		{
			return true;
		}

		public virtual void mD(vt layout)
		{
			if (crc != null)
			{
				fA nodeMap = layout.xV();
				fY edgeMap = layout.xO();
				ProcessAll(layout, nodeMap, edgeMap, C);
				object key = n;
				Yl weights = layout.mg(Q);
				Yl original = layout.mg(key);
				// Items with an entry in nodeMap are judged by the provider under Q on their
				// mapped value; other items are judged by n's previous provider.
				Yl wrapper = new FilteredProvider(nodeMap, weights, original);
				layout.W(key, wrapper);
				crc.mD(layout);
				((zaldaNia.jalsaTro.Algorithms.Graph)layout).WO(key);
				if (original != null)
				{
					layout.W(key, original);
				}
				w(layout, nodeMap);
				((zaldaNia.jalsaTro.Algorithms.Graph)layout).WX(nodeMap);
				((zaldaNia.jalsaTro.Algorithms.Graph)layout).WK(edgeMap);
			}
		}

		private void ProcessAll(vt layout, fA nodeMap, fY edgeMap, double value)
		{
			YZ[] items = layout.z();
			for (int i = 0; i < items.Length; i++)
			{
				j(layout, items[i], nodeMap, edgeMap, value);
			}
		}

		internal virtual double B(vt layout)
		{
			var sum = 0.0;
			var iter = layout.xx();
			while (iter.X)
			{
				sum += F(layout, iter.k);
				iter.v();
			}
			// Mean of F over the items from xx, divided by the graph's f; the sum is a double, so
			// an f of zero yields NaN or infinity rather than an exception.
			return sum / ((zaldaNia.jalsaTro.Algorithms.Graph)layout).f;
		}

		/// <summary>
		/// Sets or gets the underlying edge ordering algorithm. </summary>
		public virtual pq q
		{
			get
			{
				return crc;
			}
			set
			{
				crc = value;
			}
		}

		private sealed class FilteredProvider : vE
		{
			private readonly fA nodeMap;
			private readonly Yl primary;
			private readonly Yl fallback;

			public FilteredProvider(fA nodeMap, Yl primary, Yl fallback)
			{
				this.nodeMap = nodeMap;
				this.primary = primary;
				this.fallback = fallback;
			}

			public override bool A(object item)
			{
				object mapped = nodeMap.S(item);
				if (mapped != null)
				{
					// A mapped item with no primary provider is rejected instead of being passed
					// to the fallback.
					if (primary == null)
					{
						return false;
					}
					return primary.A(mapped);
				}
				return fallback != null && fallback.A(item);
			}
		}
	}
}
