using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Single-pair Dijkstra with integer lengths. Call S(graph) once before searching and S()
	/// afterwards; a second S(graph) throws until S() is called.
	/// </summary>
	internal class GSC
	{
		private bool init;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private KMC Dijkstra;

		//used to map edges to their Lengths
		private IEE edgeTolength;

		//assigns the nodes their current distance value
		private IEE Distances;

		//used to map nodes to their parent edge
		private XBE NodesToEdge;

		public GSC() : base()
		{
			init = false;
		}

		////////////////////////////////////////////////////////////////
		//	initialization & disposal
		////////////////////////////////////////////////////////////////

		public virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph) 
		{
			//only initialize if not yet initialized
			if (init == true)
				throw new Exception("IntDSP.init(): already initialized !");

			//store graph and initialize members
			this.graph = graph;
			edgeTolength = graph.XS();
			Dijkstra = new QJC(graph, (OBE) edgeTolength);

			Distances = graph.XS();

			NodesToEdge = graph.BC();

			//everything went alright, so set init to true
			init = true;
		}

		public virtual void S() 
		{
			//dispose members only if initialized
			if (init == false)
				throw new Exception("IntDSP.dispose(): not initialized !");

			//dispose members
			Dijkstra.O();
			graph.EC(edgeTolength);
			graph.EC(Distances);
			graph.SC(NodesToEdge);

			init = false;
		}

		////////////////////////////////////////////////////////////////
		//	procedure interface
		////////////////////////////////////////////////////////////////

		public virtual UBE S(KSE source, KSE target, OBE lengths) 
		{
			if (init == false)
			{
				throw new Exception("IntDSP.start(): not initialized !");
			}

			////////////////////////////////////////////////////////////////
			//	setup phase
			////////////////////////////////////////////////////////////////

			int nodeCount = graph.BS;
			for (REE it = graph.IS(); it.O; it.G())
			{
				KSE node = it.RE;
				// Every node starts at int.MaxValue, which marks it unreached; the no-path checks
				// below rely on this.
				Distances.G(node, int.MaxValue);
			}

			Dijkstra.H();

			//insert Source in the queue
			Dijkstra.Q(source, 0);

			Distances.G(source, 0);

			////////////////////////////////////////////////////////////////
			// iteration phase
			////////////////////////////////////////////////////////////////
			while (!Dijkstra.I)
			{
				// fetch min node
				KSE minN = Dijkstra.D();

				// queue-test
				int dist = Distances.J(minN);
				// The queue hands out the smallest key first. An unreached minimum means no queued
				// node can reach the target.
				if (dist == int.MaxValue)
				{
					// no-path
					return null;
				}

				// done?
				if (minN == target)
				{
					// Stopping when the target leaves the queue is enough, since its distance can
					// no longer drop when lengths are not negative.
					break;
				}

				// iterate adjacent edges of node
				for (ABE it2 = minN.AE; it2 != null; it2 = it2.SE)
				{
					// fetch node adjacent on edge
					KSE adjacent = it2.W(minN);

					// fetch corresp. weight for current newDistance
					int weight = dist + lengths.J(it2);

					if (weight < Distances.J(adjacent))
					{
						Distances.G(adjacent, weight);
						// The parent edge is kept for every improvement, so the walk back follows
						// the last edge that improved each node.
						NodesToEdge.H(adjacent, it2);

						if (Dijkstra.Z(adjacent))
						{
							Dijkstra.J(adjacent, weight);
						} else
						{
							// and insert Node in the queue
							Dijkstra.Q(adjacent, weight);
						}

					}

				}
			}

			if (Distances.J(target) == int.MaxValue)
			{
				// no-path
				return null;
			}

			////////////////////////////////////////////////////////////////
			//	shortest path-backward generation phase
			//	i.e. walk back from Target to Source on edges
			//	stored in the NodesToEdge-datamap.
			////////////////////////////////////////////////////////////////


			UBE returnPath = new UBE();

			if (source == target)
			{
				return returnPath;
			}

			KSE current = target;
			ABE edge = (ABE) NodesToEdge.Q(current);
			returnPath.M(edge);

			// Parent edges are added at the front, so the list reads from source to target.
			while (edge.W(current) != source)
			{
				current = edge.W(current);
				edge = (ABE) NodesToEdge.Q(current);
				returnPath.V(edge);
			}

			return returnPath;
		}
//////////////////////////////////// end of class IntDSP ////////////////////////////////////////
	}


}
