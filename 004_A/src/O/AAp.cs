namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Extends the hierarchy structure for the k-layer problem with additional
	/// information needed within the node reordering strategy.
	/// </summary>
	sealed class AAp : AAN
	{
		public AAp(Graph graph):base(graph)
		{
		}
	
		/// <summary>Information for one specific graph</summary>
		public sealed class mxq:AAN.mxd
		{
			internal mxq(AAp enclosingInstance):base(enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			private readonly AAp enclosingInstance;

		    /// <summary>
			/// whether the graph represented by this information
			/// has an ordering result ready for reading
			/// </summary>
			private bool orderingReady;

			[System.Runtime.CompilerServices.SpecialName]
            public bool a()
            {
                return orderingReady;
            }

		    [System.Runtime.CompilerServices.SpecialName]
		    public void  a(bool value)
			{
				orderingReady = value;
			}
		}
		
		/// <summary>
		/// The cast holds because hE makes every per-graph record an mxq.
		/// </summary>
		public bool a(DA dp)
		{
			return ((AAp.mxq) Jb(dp)).a();
		}

		public void lE(DA dp)
		{
			((AAp.mxq) Jb(dp)).a(true);
		}

		protected override AAN.mxd hE ()
		{
			return new AAp.mxq(this);
		}
		
		/// <summary>
		/// Marker 3 flags a node as having its ordering ready; lE sets the same marker.
		/// </summary>
		public bool a(ag node)
		{
			return JN(node) == 3;
		}

		public void lE(ag node)
		{
            hS(node, 3);
		}
	}
}
