using System;
using zaldaNia.jalsaTro.Algorithms;

namespace b
{
	/// <summary>
	/// This class computes a planar embedding together with an st-orientation of its edges.
	/// Edge rerouting and randomization of the orientation can be configured.
	/// </summary>
	internal sealed class YnY : Ynf
	{
		internal sealed class MarkedEdgeWeights : Ed
		{
			public MarkedEdgeWeights(Yz marks)
			{
				this.marks = marks;
			}

			/// <summary>
			/// Marked edges weigh 1 and unmarked edges 10, so routes that use marked edges cost
			/// less.
			/// </summary>
			public override int T(object h)
			{
				if (this.marks.V(h))
				{
					return 1;
				}
				return 10;
			}

			private Yz marks;
		}

		private YOq planarInformation;

		private Ynq embedding;

		private Yz firstEdgeMap;

		private Yz secondEdgeMap;

		private Yz thirdEdgeMap;

		private Yz fourthEdgeMap;

		private Rb nodeMap;

		private Yz fifthEdgeMap;

		private bool allowRandomization;

		private bool edgeReroutingEnabled;

		private Ys auxiliary;

		private int nodeCountAfterPreprocessing;

		private int edgeCountAfterPreprocessing;

		private int nodeCountBeforePreprocessing;

		private int edgeCountBeforePreprocessing;

		private int rerouteIterationCount;

		private bool checksEnabled;

		/// <summary>
		/// -1 means the number of reroute iterations has no bound, as LogSettings reports.
		/// </summary>
		private int maxRerouteIterations = -1;

		private int randomizationValue = 50;

		/// <summary>
		/// Sets the planar information used by this instance.
		/// </summary>
		public void e4(YOq info)
		{
			this.planarInformation = info;
		}

		/// <summary>
		/// Sets whether edge rerouting is enabled.
		/// </summary>
		public void a(bool enabled)
		{
			this.edgeReroutingEnabled = enabled;
		}

		/// <summary>
		/// Gets the maximal number of reroute iterations.
		/// </summary>
		public int m()
		{
			return this.maxRerouteIterations;
		}

		/// <summary>
		/// Sets the maximal number of reroute iterations.
		/// </summary>
		public void b(int iterations)
		{
			this.maxRerouteIterations = iterations;
		}

		/// <summary>
		/// Gets whether randomization is allowed.
		/// </summary>
		public bool i()
		{
			return this.allowRandomization;
		}

		/// <summary>
		/// Sets whether randomization is allowed.
		/// </summary>
		public void b(bool allowed)
		{
			this.allowRandomization = allowed;
		}

		/// <summary>
		/// Gets the value for randomization.
		/// </summary>
		public int k()
		{
			return this.randomizationValue;
		}

		/// <summary>
		/// Sets the value for randomization.
		/// </summary>
		public void a(int value)
		{
			this.randomizationValue = value;
		}

		/// <summary>
		/// Initializes this instance by setting all member variables to <code>null</code> .
		/// </summary>
		public YnY()
		{
			this.embedding = null;
			this.firstEdgeMap = null;
			this.secondEdgeMap = null;
			this.thirdEdgeMap = null;
			this.fourthEdgeMap = null;
			this.nodeMap = null;
			this.fifthEdgeMap = null;
			this.auxiliary = new Ys();
		}

		/// <summary>
		/// Sets the current embedding instance.
		/// </summary>
		public void hb(Ynq embedding)
		{
			this.embedding = embedding;
		}

		public void b(Yz map)
		{
			this.secondEdgeMap = map;
		}

		public void a(Rb map)
		{
			this.nodeMap = map;
		}

		public void e(Yz map)
		{
			this.firstEdgeMap = map;
		}

		public void c(Yz map)
		{
			this.fourthEdgeMap = map;
		}

		public void d(Yz map)
		{
			this.thirdEdgeMap = map;
		}

		public void a(Yz map)
		{
			this.fifthEdgeMap = map;
		}

		/// <summary>
		/// Returns the number of nodes after preprocessing.
		/// </summary>
		public int e()
		{
			return this.nodeCountAfterPreprocessing;
		}

		/// <summary>
		/// Returns the number of edges after preprocessing.
		/// </summary>
		public int f()
		{
			return this.edgeCountAfterPreprocessing;
		}

		/// <summary>
		/// Returns the number of nodes before preprocessing.
		/// </summary>
		public int l()
		{
			return this.nodeCountBeforePreprocessing;
		}

		/// <summary>
		/// Returns the number of edges before preprocessing.
		/// </summary>
		public int d()
		{
			return this.edgeCountBeforePreprocessing;
		}

		/// <summary>
		/// Gets the number of iterations the reroute algorithm needed.
		/// </summary>
		public int g()
		{
			return this.rerouteIterationCount;
		}

		/// <summary>
		/// Updates the first incoming and outgoing edges of all nodes so that marked edges are skipped,
		/// and clears the direction of all marked edges.
		/// </summary>
		public void u(Ynq orientation, Yz marks, RL firstExcluded, RL secondExcluded)
		{
			Graph graph = this.planarInformation.k();
			for (RR nodes = graph.fu(); nodes.h; nodes.G())
			{
				RL node = nodes.d;
				if (!UW.YS.l<object, object>(firstExcluded, node, 853, '̯') && !UW.YS.l<object, object>(secondExcluded, node, 482, 'Ƙ'))
				{
					Rq edges = node.yI();
					// This is the same two-pass scan as Ynq.PE(RL, RL). After it the node's first
					// edges are moved past marked edges below.
					while (edges.h && orientation.a(edges.S) == 0)
					{
						edges.yU();
					}
					int firstDirection = orientation.a(edges.S);
					int otherDirection = firstDirection == 2 ? 1 : 2;
					while (edges.h && orientation.a(edges.S) != otherDirection)
					{
						edges.yU();
					}
					if (orientation.a(edges.S) == 2)
					{
						orientation.PE(node, edges.S);
					}
					else
					{
						orientation.Y(node, edges.S);
					}
					while (edges.h && orientation.a(edges.S) != firstDirection)
					{
						edges.yU();
					}
					if (orientation.a(edges.S) == 2)
					{
						orientation.PE(node, edges.S);
					}
					else
					{
						orientation.Y(node, edges.S);
					}
				}
				// The entry is cleared first, so if every outgoing edge in the run is marked the
				// node ends with no first outgoing edge.
				Yh firstOut = this.embedding.Y(node);
				if (firstOut != null)
				{
					this.embedding.Y(node, (Yh)null);
					Rq cursor = node.H(firstOut);
					// The walk stays inside the run of direction-1 edges and stops once it has
					// gone all the way round back to firstOut, so it can't loop forever.
					while (this.embedding.a(cursor.S) == 1)
					{
						if (!marks.V(cursor.S))
						{
							this.embedding.Y(node, cursor.S);
							break;
						}
						cursor.yU();
						if (cursor.S == firstOut)
						{
							break;
						}
					}
				}
				Yh firstIn = this.embedding.a(node);
				if (firstIn != null)
				{
					this.embedding.PE(node, (Yh)null);
					Rq cursor = node.H(firstIn);
					while (this.embedding.a(cursor.S) == 2)
					{
						if (!marks.V(cursor.S))
						{
							this.embedding.PE(node, cursor.S);
							break;
						}
						cursor.yU();
						if (cursor.S == firstIn)
						{
							break;
						}
					}
				}
			}
			// Directions are cleared only after the loop over nodes, because the walks above read
			// them to find the runs.
			for (Rq edges = graph.fp(); edges.h; edges.G())
			{
				if (marks.V(edges.S))
				{
					this.embedding.PE(edges.S, 0);
				}
			}
		}

		/// <summary>
		/// Unless the given object is already set, passes it to the planar information,
		/// unmarks all edges and lets the planar information update itself.
		/// </summary>
		private void RegisterAndUnmarkEdges(RU source, Yz marks)
		{
			// When source.l is already set, nothing happens and the marks stay as they are.
			if (!source.l)
			{
				this.planarInformation.a(source);
				for (Rq edges = this.planarInformation.k().fp(); edges.h; edges.G())
				{
					marks.V(edges.S, false);
				}
				// The update runs after all edges are unmarked.
				this.planarInformation.A();
			}
		}

		/// <summary>
		/// Clears the direction of the given edges and of the edges related to them.
		/// Then it determines a new first incoming and first outgoing edge for each node.
		/// </summary>
		private void ClearDirections(Rq edges)
		{
			for (; edges.h; edges.G())
			{
				Yh edge = edges.S;
				this.embedding.PE(edge, 0);
				// Related edges and their reverses are cleared too, so no twin pair is left half
				// directed.
				Rq related = this.planarInformation.WC(edge);
				while (related.h)
				{
					this.embedding.PE(related.S, 0);
					this.embedding.PE(this.planarInformation.u(related.S), 0);
					related.G();
				}
			}
			RR nodes = this.planarInformation.k().fu();
			while (nodes.h)
			{
				RL node = nodes.d;
				Yh firstIn = this.embedding.a(node);
				Yh newFirstIn = null;
				if (firstIn != null)
				{
					Rq cursor = node.H(firstIn);
					// The do-while runs at least once, so firstIn is tested before the cursor
					// comes back to it. If no edge of direction 2 remains, the node's first
					// incoming edge becomes null.
					do
					{
						if (this.embedding.a(cursor.S) == 2)
						{
							newFirstIn = cursor.S;
						}
						cursor.yU();
					}
					while (cursor.S != firstIn && newFirstIn == null);
				}
				this.embedding.PE(node, newFirstIn);
				Yh firstOut = this.embedding.Y(node);
				Yh newFirstOut = null;
				if (firstOut != null)
				{
					Rq cursor = node.H(firstOut);
					do
					{
						if (this.embedding.a(cursor.S) == 1)
						{
							newFirstOut = cursor.S;
						}
						cursor.yU();
					}
					while (cursor.S != firstOut && newFirstOut == null);
				}
				this.embedding.Y(node, newFirstOut);
				nodes.G();
			}
		}

		public void sC()
		{
			this.planarInformation.t();
			this.planarInformation.Rf();
		}

		protected void CheckEmbedding(bool checkDirections, bool checkStOrientation)
		{
			// When checks are disabled, all tests are skipped and nothing is thrown.
			if (this.checksEnabled)
			{
				if (!this.planarInformation.p())
				{
					throw new Exception("Not Planar!");
				}
				if (!this.planarInformation.j())
				{
					throw new Exception("Outer Face not set !");
				}
				if (checkDirections)
				{
					this.CheckEdgeDirections();
				}
				// The st test runs only after planarity and the outer face have passed.
				if (checkStOrientation && !this.embedding.H())
				{
					throw new Exception("Not an st graph !");
				}
			}
		}

		protected void CheckEdgeDirections()
		{
			Graph graph = this.planarInformation.k();
			for (Rq edges = graph.fp(); edges.h; edges.G())
			{
				Yh edge = edges.S;
				if (this.embedding.a(edge) == 0)
				{
					throw new Exception("Edge has no direction (" + edge + ") !");
				}
			}
		}

		private void LogSettings()
		{
			Rf.l(this, 0, "***************************************");
			Rf.l(this, 0, "********   PLANAR EMBEDDING    ********");
			Rf.l(this, 0, "***************************************");
			Rf.l(this, 3, "\nSETTINGS:");
			Rf.l(this, 3, jO.G<object, object>("  edge rerouting enabled    : ", this.edgeReroutingEnabled, 'Ł', 320));
			if (this.maxRerouteIterations != -1)
			{
				Rf.l(this, 3, jO.G<object, object>("  reroute iterations        : ", this.maxRerouteIterations, 'Ɉ', 585));
			}
			else
			{
				Rf.l(this, 3, "  no reroute iterations bound");
			}
			Rf.l(this, 3, "  allow randomization       : " + this.allowRandomization + "\n");
		}

		private void LogEdgeDirections()
		{
			Rf.h(0, "*** SHOWING EDGE DIRECTIONS ***");
			for (Rq edges = this.planarInformation.k().fp(); edges.h; edges.G())
			{
				Rf.h(0, " Edge: " + edges.S.ToString() + " direction: " + this.embedding.a(edges.S).ToString());
			}
		}

		protected void LogDebugInformation()
		{
			Rf.h(0, "\n******************* DEBUG INFORMATION *******************");
			Rf.h(0, "SHOWING FACES");
			for (YfY faces = this.planarInformation.Q(); faces.h; faces.G())
			{
				Rf.h(0, jO.G<object, object>("  Face: ", faces.hd(), 'ȳ', 562));
			}
			Rf.h(0, jO.G<object, object>("  outer face: ", this.planarInformation.s(), 'Ī', 299));
			RR nodes = this.planarInformation.k().fu();
			Rf.h(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
			for (; nodes.h; nodes.G())
			{
				RL node = nodes.d;
				Rf.h(0, jO.G<object, object>("  currentNode: ", node, 'Â', 195));
				for (Rq edges = node.yI(); edges.h; edges.G())
				{
					Rf.h(0, jO.G<object, object>("    outedge: ", edges.S, 'ʏ', 654));
				}
				Rf.h(0, jO.G<object, object>("  first in : ", this.embedding.a(node), 'Ρ', 928));
				Rf.h(0, jO.G<object, object>("  first out: ", this.embedding.Y(node), 'Ǐ', 462));
			}
			Rf.h(0, "EDGE DIRECTIONS");
			this.LogEdgeDirections();
			Rf.h(0, "**********************************************************");
		}
	}
}
