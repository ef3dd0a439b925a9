namespace A
{
	using System;

	/// <summary>
	/// Lays out a graph with the help of an exchangeable planar embedder.
	/// </summary>
	public class KAE : RNE
	{
		private PNE embedder;
		
		/// <summary>
		/// Creates a new instance of this class with the specified 
		/// embedder.
		/// </summary>
		/// <param name="embedder">The embedder that is used for the layout.</param>
		public KAE( PNE embedder )
		{
			if( embedder == null ) throw new System.ArgumentNullException();
			// initialize embedder
			this.embedder = embedder;
		}
        
		/// <summary>
		/// Performs the layout with the given parameters.
		/// </summary>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="embedding">Receives the resulting node order.</param>
		public virtual void AZ( FZE graph, WVE embedding, GVE outerFace )
		{
			UBE faceMap = new UBE();

			IEE cgraph;

			cgraph = graph.XS();
			int m_cgraphNodeCount;
            // The embedder fills faceMap with the edges it records and returns how many order
            // slots are needed.
            m_cgraphNodeCount = embedder.PZ(graph, cgraph, faceMap);
            for( int i = 0; i < m_cgraphNodeCount; i++ )
            {
                embedding.K(ORE.S, i);
            }

			// Every vertex of the original graph is filed into the slot whose index the working
			// copy reports for it, so each index must lie below the count returned by the
			// embedder.
			for( REE mother = graph.IS(); mother.O; mother.G() )
			{
				KSE curZ = mother.RE;
				int orderIndex = cgraph.J(curZ);
				embedding.R(orderIndex).I(curZ);
			}

			// Restores each edge recorded in faceMap to the original graph before the working copy
			// is released.
			for( QEE cur = faceMap.LE; cur != null; cur = cur.T() )
			{
				graph.UE( (ABE) cur.K );
			}

            graph.EC(cgraph);
		}
		
		
		/// <summary>
		/// Returns or sets the planar embedder to use.
		/// </summary>
		public virtual PNE JY 
        {
			get
			{
				return embedder;
			}
			
			set
			{
				// The embedder may be replaced at any time but never set to null.
				if( value == null ) throw new System.ArgumentNullException();
				
				embedder = value;
			}
			
		}
	}
}
