using System;

namespace E{
	/// <summary>
	/// Summary description for MinCostFlowSolver.
	/// </summary>
	internal sealed class AoI : AhW
	{

		private sealed class MinCostFlowStatistics
		{
			private string time;

			private Ap stopwatch;

			internal int augmentations;

			internal int extractMins;

			internal MinCostFlowStatistics()
			{		
				stopwatch = new Ap();
			}	
		
		
			/// <summary>
			/// Reset all statistics
			/// </summary>
			public void U()
			{
				augmentations = 0;
				extractMins = 0;
				time="0";
				stopwatch.F();
				stopwatch.m();		
			}//method Reset
		
		
			/// <summary>
			/// Stores the elapsed time.
			/// </summary>
			public void s()
			{
				time = AnQ.M<object>(stopwatch, 329, 359);
			}
		
		
			/// <summary>
			/// Provide a string-representation of the statistics object
			/// </summary>
			/// <returns>the string-representation of this object</returns>
			public override string ToString() 
			{
				return "\nMinCostFlow-Statistics:\n" +
					"   Time: " +  time +  "\n" +
					"   Augmentations : " +  augmentations +"\n" +
					"   ExtractMins: " + extractMins;
			}//method ToString

		}//class MCFCStatistics

		/// <summary>
		/// Local copy from the graph.
		/// </summary>
		zaldaNia.jalsaTro.Algorithms.Graph graph;

		int[] costs;

		/// <summary>
		/// The capacities of the edges.
		/// </summary>
		int[] capacities;

		int[] supplies;

		int[] flow;

		/// <summary>
		/// The balance of the nodes.
		/// </summary>
		int[] balance;

		/// <summary>
		/// contains the reverse edges.
		/// </summary>
		AhB[] reverseEdges;

		int unbalancedNode;

		int gap;
	
		/// <summary>
		/// see description of nested class MCFCStatistics.
		/// </summary>
		MinCostFlowStatistics statistics;

		Ic bfs;


		/// <summary>
		/// same as parameter theInstance.
		/// </summary>
		Yv instance;


		jQ bfsQueue;	


		/// <summary>
		/// it contains the lists of nodes with a positive balance.
		/// </summary>
		jQ excessNodes;
	

		/// <summary>
		/// The parent links of the tree.
		/// </summary>
		Az[] parents;

		/// <summary>
		/// The child links of the tree.
		/// </summary>
		Az[] children;
	
	
		/// <summary>
		/// The start nodes of the intervals.        
		/// </summary>
		Az[][] intervalStarts;

		/// <summary>
		/// The end nodes of the intervals.
		/// </summary>
		Az[][] intervalEnds;
	

		public AoI()
		{
			this.statistics =  new MinCostFlowStatistics();
		}//method solver
	
		/// <summary>
		/// Returns the statistics as a string.
		/// </summary>
		public string a()
		{
			return this.statistics.ToString();
		}

		/// <summary>
		/// Sets the instance.
		/// </summary>
		public void a(Yv theInstance)
		{
			this.instance = theInstance;
		}


		#region -- RUN METHOD --
		
		public void D()
		{		
			// Each entry of excessNodes is a list whose first element's endpoint seeds the upward
			// walk; empty lists are skipped because they have no seed.
			for (int numerOfEntries = 0; numerOfEntries < this.excessNodes.get_Count(); numerOfEntries++)
			{			
				jQ entries = (jQ) this.excessNodes.S(numerOfEntries);
				if (entries.get_Count()==0) 
					continue;
				
				AhB firstEdge = (AhB) entries.S(0);
				Az currentNode = (Az) firstEdge.d().l;
				Az source = null;
				Az activeNode = null;
				int counter = 0; 
				// walk up the tree until an active node with an active partner is found
				do
				{
					// A node with positive balance becomes the active node; the walk keeps the
					// most recent one seen.
					if (this.balance[currentNode.K] > 0)
						activeNode = currentNode;

					// A source is only taken once an active node has been met, so the source
					// always lies at or above an active node on the walk.
					if (activeNode != null && this.balance[this.Opposite(currentNode).K] > 0)
						source = this.Opposite(currentNode);

					currentNode = this.parents[currentNode.K];
					counter++;
				}
				while (source == null && counter < entries.get_Count() + 3);

				// No active pair was found within the bound, so this entry blocks no edges.
				if (source == null) 
					continue;

				// init the intervals
				int length = 0;

				// Both interval tables start at the source; index 0 collects one direction and
				// index 1 the other.
				this.intervalStarts[0][0] = source;
				this.intervalEnds[0][0] = source;
		
				// the direction to expand
				int directionToExpand = 0;
			
				currentNode = this.children[source.K];
			
				// The child links form a cycle back to the source, so this loop visits every node
				// once and stops on returning to it.
				while (currentNode != source) 
				{
					Az first, second;
					if (directionToExpand != 0)
					{
						second = currentNode;
						first = this.Opposite(currentNode);
					}
					else
					{
						first = currentNode;
						second = this.Opposite(currentNode);
					}

					// A positive-balance node on the current side extends the end of the open
					// interval.
					if (this.balance[first.K] > 0)
						this.intervalEnds[directionToExpand][length] = first;

					if (this.balance[second.K] > 0)
					{
						// The interval index advances only when switching back from direction 1,
						// so the two directions share an index; e.g. four switches produce
						// intervals 0, 0, 1, 1.
						length += directionToExpand;
						// The tables hold at most four intervals per direction, indices 0 to 3.
						if (length > 3)
							throw new Exception("Too many intervals !!!!"); 

						// the opposite
						directionToExpand = 1 - directionToExpand;
						this.intervalStarts[directionToExpand][length] = second;
						this.intervalEnds[directionToExpand][length] = second;
					}

					currentNode = this.children[currentNode.K];
				} //while

				// Edges are blocked only when exactly four interval pairs were formed; any other
				// count leaves the capacities unchanged.
				if (length != 3)
					continue;
			
				for (int j = 0; j <= length; j++) 
				{
					// Direction 0 intervals are walked forward by child links, direction 1
					// intervals backward by parent links, so each is traversed from its own start.
					for (Az lN=this.intervalStarts[0][j]; lN!=this.intervalEnds[0][j]; lN=this.children[lN.K])
						this.capacities[this.Opposite(lN).K] = 10000;
					
					for (Az lN=this.intervalEnds[1][j]; lN!=this.intervalStarts[1][j];  lN=this.parents[lN.K])
						this.capacities[this.Opposite(lN).K] = 10000;
				}	
			} // for			

		}
		#endregion
	
	
		/// <summary>
		/// Returns the end of the edge stored for the given node that is not the node itself.
		/// </summary>
		private Az Opposite(Az b)
		{	   
			// The stored edge is indexed by the node's K; whichever endpoint differs from b is
			// returned, so a self-loop yields b.
			Az[] nn = this.reverseEdges[b.K].a();
			if (nn[0]!=b)
				return nn[0]; 	
			return 	nn[1];
		}

	}//class MinCostFlowSolver

}//namespace
