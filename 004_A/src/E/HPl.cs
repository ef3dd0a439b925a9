namespace E
{
	///
	/// Subdivides all edges of a graph with dummy nodes and then invokes
	/// its core layouter on the subdivided graph.
	/// The dummy nodes are mapped to their original edges while the core
	/// layouter runs.
	///
	public class HPl : oT
	{
		internal object k;
		internal object N;
		internal double j = 0.0;
		internal double L = 100.0;
		internal oZ P;

		///Initializes a new instance of the class.
		public HPl()
		{
			k = Nl.S;
			N = Nl.o;
		}

		/// Gets or sets the data provider key whose provider answers
		/// for the dummy nodes.
		public virtual object m
		{
			get{ return N; }
			set
			{
				if(value == null)
				{
					throw new System.ArgumentException("null");
				}
				N = value;
			}
		}

		/// Gets or sets the data provider key under which the deciding
		/// provider is registered while the core layouter runs.
		public virtual object t
		{
			get{ return k; }
			set
			{
				if(value == null)
				{
					throw new System.ArgumentException("null");
				}
				k = value;
			}
		}

		/// Gets or sets the maximum distance between the dummy nodes of
		/// a subdivided edge.
		public virtual double M
		{
			get
			{
				return L;
			}
			set
			{
				L = value;
			}
		}

		/// Gets or sets the size of the inserted dummy nodes.
		public virtual double E
		{
			get
			{
				return j;
			}
			set
			{
				j = value;
			}
		}

		/// This layouter accepts every graph.
		public virtual bool He(Sk graph)
		{
			return true;
		}

		/// Inserts dummy nodes into all edges, invokes the core layouter
		/// with a provider that answers for the dummy nodes and finally
		/// restores the graph.
		public virtual void Ho(Sk graph)
		{
			// Without a core layouter nothing happens: the graph is left unchanged and no dummy
			// nodes are inserted.
			if(P != null)
			{
				Sa dummyMap = graph.RY();
				SB edgeMap = graph.Rf();
				// Subdivision must come first so that the core layouter sees the dummy nodes and
				// the edge chains between them.
				Subdivide(graph, dummyMap, edgeMap, this.M);
				object key = t;
				HF defaultProvider = graph.gJ(m);
				// The provider already registered under the key is captured before it is replaced
				// so that it can be restored afterwards and used as the fallback for non-dummy
				// objects.
				HF previousProvider = graph.gJ(key);
				HF decidingProvider = new DecidingProvider(dummyMap, defaultProvider, previousProvider);
				((zaldaNia.jalsaTro.Algorithms.Graph)graph).Q(key, decidingProvider);
				P.Ho(graph);
				// The deciding provider is removed before the old one is put back, so the key
				// holds its previous value again, or none if there was none.
				graph.oM(key);
				if(previousProvider != null)
				{
					((zaldaNia.jalsaTro.Algorithms.Graph)graph).Q(key, previousProvider);
				}
				// The dummy nodes are still needed here because this step reads dummyMap; the maps
				// are disposed only after it.
				this.E(graph, dummyMap);
				graph.oc(dummyMap);
				graph.oX(edgeMap);
			}
		}

		/// Subdivides every edge of the graph.
		private void Subdivide(Sk graph, Sa dummyMap, SB edgeMap, double maximumDistance)
		{
			HZ[] edges = graph.Rb();
			for(int index = 0 ; index < edges.Length ; index++)
			{
				InsertDummyNodes(graph, edges[index], dummyMap, edgeMap, maximumDistance);
			}
		}

		/// Replaces an edge by a chain of edges through dummy nodes placed
		/// along its path.
		private void InsertDummyNodes(Sk graph, HZ edge, Sa dummyMap, SB edgeMap, double distance)
		{
			double length = aG.S(graph, edge);
			// A count below 2 means the edge is shorter than two spacings, and it is left as it
			// is.
			int count = SC.Eb(length / distance);
			if(count < 2)
			{
				return;
			}
			// the distance between two consecutive dummy nodes
			distance = length / count;
			ai points;
			points = graph.wp(edge);
			Ha current, previous;
			current = (Ha)points.u();
			previous = null;
			SN source = edge.j;
			HZ original = edge;
			// If the edge is itself a piece of an edge split earlier, the dummies map to that
			// first edge, so every piece points back to one original.
			if(edgeMap.q(edge) != null)
			{
				original = (HZ)edgeMap.q(edge);
			}
			// the part of the last segment that has not been covered yet
			double rest = 0.0;
			while(!points.g)
			{
				// move along the edge
				previous = current;
				current = (Ha)points.u();
				double segment = Ha.E(previous, current);
				// These are the components of the unit direction vector; a zero-length segment
				// divides by zero here.
				double dx = (current.O - previous.O) / segment;
				double dy = (current.l - previous.l) / segment;
				double offset = distance - rest;
				if(offset < segment)
				{
					while(offset < segment)
					{
						// compute the position of the next dummy node
						double x = previous.O + offset * dx;
						double y = previous.l + offset * dy;
						SN dummy = graph.i();
						graph.n(dummy, j, j);
						graph.A(dummy, x, y);
						dummyMap.q(dummy, original);

						HZ part = graph.X(source, dummy);
						edgeMap.q(part, original);

						source = dummy;
						offset = offset + distance;
					}
					// compute residual distance
					rest = segment - (offset - distance);
				}
				else
				{
					rest += segment;
				}
			}
			// The chain is closed to the original target before the edge is removed, so the
			// endpoints stay connected.
			HZ last = graph.X(source, edge.L);
			edgeMap.q(last, original);
			graph.gI(edge);
		}

		/// Computes the average length of the edges.
		internal virtual double Cq(Sk graph)
		{
			double total = 0.0;
			SH edges = graph.RC();
			while(edges.m)
			{
				total += u(graph, edges.s);
				edges.J();
			}
			// An empty edge set divides by zero here, which gives NaN for doubles.
			return total / graph.x;
		}

		/// Computes the distance between the end nodes of an edge.
		internal virtual double u(Sk graph, HZ edge)
		{
			return aG.l(graph, edge.j, edge.L);
		}

		/// 
		/// The layouter to be invoked after all edges have been subdivided. 
		/// 
		public virtual oZ q
		{
			get
			{
				return this.P;
			}
			set
			{
				this.P = value;
			}
		}

		/// Answers for dummy nodes with the default provider and for all
		/// other objects with the previously registered provider.
		private sealed class DecidingProvider : oS
		{
			private readonly Sa dummyMap;
			private readonly HF defaultProvider;
			private readonly HF fallbackProvider;
			public DecidingProvider(Sa dummyMap, HF defaultProvider, HF fallbackProvider)
			{
				this.dummyMap = dummyMap;
				this.defaultProvider = defaultProvider;
				this.fallbackProvider = fallbackProvider;
			}

			public override bool V(object key)
			{
				// Only dummy nodes are keys in dummyMap, so a non-null result marks a dummy; the
				// question is then asked about the original edge.
				object original = dummyMap.q(key);
				if(original != null)
				{
					if(defaultProvider == null)
					{
						return false;
					}
					return defaultProvider.V(original);
				}

				// For non-dummy keys this asks a previously registered provider; when there was
				// none the answer is false.
				if(fallbackProvider == null)
				{
					return false;
				}
				return fallbackProvider.V(key);
			}
		}
	}
}
