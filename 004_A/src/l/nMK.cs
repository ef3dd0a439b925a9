/*
 * Keeps a direction code for each edge (0, 1 or 2) and a first-incoming and first-outgoing edge
 * for each node, in two maps taken from the graph in the constructor and passed back to it by Y.
 * Once a(niK) has linked it to planar information, sO (edge replaced by parts), sM (parts replaced
 * by an edge) and Di keep each edge and its G counterpart in opposite directions, and move the
 * node first edges onto the new edges. N checks the direction pattern over all nodes. Ow(DH, DH)
 * rebuilds the first edges from each node's cyclic edge order.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	internal sealed class nMK : nOC
	{
		/// <summary>
		/// Per-node AKq entries, created on demand by GetEntry.
		/// </summary>
		protected DC nodeData;

		/// <summary>
		/// Direction code per edge: 0 for none, and 1 and 2 for the two opposite codes that Reverse
		/// swaps.
		/// </summary>
		protected Ds edgeDirections;

		/// <summary>
		/// Set by a(niK). sO, sM, Di, Ow(DH, DH) and v dereference it, so they must run after that
		/// call.
		/// </summary>
		protected niK planarInformation;

		protected Graph graph;

		public nMK(Graph sourceGraph) : base()
		{
			planarInformation = null;
			graph = null;
			graph = sourceGraph;
			nodeData = sourceGraph.EX();
			edgeDirections = sourceGraph.EM();
		}

		public void a(niK information)
		{
			planarInformation = information;
			// Hands this object to information.b, the same call nMz uses to register its restore
			// handler.
			information.b(this);
		}

		public void Y()
		{
			// Passes the two maps built in the constructor back to the graph through nk and nr.
			graph.nk(nodeData);
			graph.nr(edgeDirections);
			return;
		}

		public void Ow(DH node, Dp edge)
		{
			GetEntry(node).SetFirstIn(edge);
			return;
		}

		public void P(DH node, Dp edge)
		{
			GetEntry(node).SetFirstOut(edge);
			return;
		}

		public Dp a(DH node)
		{
			return GetEntry(node).GetFirstIn();
		}

		public Dp u(DH node)
		{
			return GetEntry(node).GetFirstOut();
		}

		public int a(Dp edge)
		{
			return edgeDirections.R(edge);
		}

		public void Ow(Dp edge, int direction)
		{
			edgeDirections.g(edge, direction);
			return;
		}

		/// <summary>
		/// Gives each part the edge's code and each part's G counterpart the reversed code. If edge
		/// was first in or first out of its source d, parts[0] takes that role. If the edge's
		/// counterpart held that role at target A, the counterpart of the last part does. Example:
		/// a code-1 edge split into three parts leaves three parts with 1 and their counterparts
		/// with 2. parts must be non-empty because parts[0] is read.
		/// </summary>
		public void sO(Dp edge, Dp[] parts)
		{
			DH source;
			DH target;
			source = edge.d;
			target = edge.A;
			int direction;
			int reverseDirection;
			direction = edgeDirections.R(edge);
			reverseDirection = Reverse(direction);
			int index;
			index = 0;
			while (index < parts.Length)
			{
				edgeDirections.g(parts[index], direction);
				edgeDirections.g(planarInformation.G(parts[index]), reverseDirection);
				index++;
			}
			Dp reverseEdge;
			reverseEdge = planarInformation.G(edge);

			Dp firstPart;
			firstPart = parts[0];

			Dp lastReversePart;
			lastReversePart = planarInformation.G(parts[parts.Length - 1]);

			if (edge == a(source))
			{
				Ow(source, firstPart);
			}
			if (edge == u(source))
			{
				P(source, firstPart);
			}
			if (reverseEdge != null)
			{
				if (reverseEdge == a(target))
				{
					Ow(target, lastReversePart);
				}
				if (reverseEdge == u(target))
				{
					P(target, lastReversePart);
				}
			}
		}

		/// <summary>
		/// Called when parts are merged back into one edge. Any first in or first out that
		/// referenced the outer parts is redirected to the merged edge or its reverse.
		/// </summary>
		public void sM(Dp[] parts, Dp edge)
		{
			Dp reverseEdge;
			reverseEdge = planarInformation.G(edge);
			Dp firstPart;
			firstPart = parts[0];
			Dp reverseSecondPart;
			reverseSecondPart = planarInformation.G(parts[parts.Length - 1]);

			if (u(firstPart.d) == firstPart)
			{
				P(firstPart.d, edge);
			}
			if (a(firstPart.d) == firstPart)
			{
				Ow(firstPart.d, edge);
			}
			if (u(reverseSecondPart.d) == reverseSecondPart)
			{
				P(reverseSecondPart.d, reverseEdge);
			}
			if (a(reverseSecondPart.d) == reverseSecondPart)
			{
				Ow(reverseSecondPart.d, reverseEdge);
			}
			// The merged edge takes the first part's code and its counterpart the reverse, the
			// mirror of the assignment in sO.
			edgeDirections.g(edge, edgeDirections.R(firstPart));
			edgeDirections.g(reverseEdge, Reverse(edgeDirections.R(edge)));
		}

		public void Di(Dp edge, nif[] first, nif[] second)
		{
			int direction;
			direction = edgeDirections.R(edge);
			// Only the counterpart of edge changes, to the reverse of edge's own code.
			edgeDirections.g(planarInformation.G(edge), Reverse(direction));
		}

		public void DO(Dp edge, nif[] first, nif[] second)
		{
		}

		public DD e()
		{
			// The provider reads through to this object on every call, so later direction changes
			// are visible to whoever holds it.
			return new nMK.DirectionProvider(this);
		}

		/// <summary>
		/// Returns true when exactly one node has only code-2 incident edges and exactly one has
		/// only code-1 ones. Code-0 edges are ignored. Example: nodes with codes {1,1}, {2} and
		/// {1,2,0} give one of each and return true, while a second node with only {2} makes it
		/// false. nMz uses this as its st-graph check.
		/// </summary>
		public bool N()
		{
			int onlyDirectionTwoCount;
			onlyDirectionTwoCount = 0;

			int onlyDirectionOneCount;
			onlyDirectionOneCount = 0;

			DM nodes;
			nodes = graph.Eu();
			while (nodes.r)
			{
				int directionOneEdges;
				directionOneEdges = 0;

				int directionTwoEdges;
				directionTwoEdges = 0;

				Di edges;
				edges = nodes.c.WM();
				while (edges.r)
				{
					int direction;
					direction = a(edges.T);
					if (direction == 1)
					{
						directionOneEdges++;
					}
					else
					{
						if (direction == 2)
						{
							directionTwoEdges++;
						}
					}
					edges.e();
				}
				if (directionOneEdges == 0 && directionTwoEdges > 0)
				{
					onlyDirectionTwoCount++;
				}
				else
				{
					if (directionOneEdges > 0 && directionTwoEdges == 0)
					{
						onlyDirectionOneCount++;
					}
				}
				nodes.e();
			}
			return onlyDirectionTwoCount == 1 && onlyDirectionOneCount == 1;
		}

		/// <summary>
		/// For each node where both Qi.b calls return false, walks the cyclic edge order. It skips
		/// code-0 edges and notes the first code met. It then advances to the next edge of the
		/// other code, and then back to an edge of the first code. Each of these two edges becomes
		/// first in when its code is 2 and first out otherwise. Example: order 0,1,1,2,2,1 makes
		/// the first 2 the first in and the last 1 the first out.
		/// </summary>
		public void Ow(DH first, DH second)
		{
			Graph embeddedGraph;
			embeddedGraph = planarInformation.k();

			int firstDirection;

			int otherDirection;

			DM nodes;
			nodes = embeddedGraph.Eu();
			while (nodes.r)
			{
				if (!Qi.b<object, object>(first, nodes.c, 781, 835) && !Qi.b<object, object>(second, nodes.c, 930, 1004))
				{
					Di edges;
					edges = nodes.c.WM();
					while (edges.r && edgeDirections.R(edges.T) == 0)
					{
						edges.nH();
					}
					firstDirection = edgeDirections.R(edges.T);
					if (firstDirection != 2)
					{
						otherDirection = 2;
					}
					else
					{
						otherDirection = 1;
					}
					while (edges.r && edgeDirections.R(edges.T) != otherDirection)
					{
						edges.nH();
					}
					if (edgeDirections.R(edges.T) == 2)
					{
						Ow(nodes.c, edges.T);
					}
					else
					{
						P(nodes.c, edges.T);
					}
					while (edges.r && edgeDirections.R(edges.T) != firstDirection)
					{
						edges.nH();
					}
					if (edgeDirections.R(edges.T) == 2)
					{
						Ow(nodes.c, edges.T);
					}
					else
					{
						P(nodes.c, edges.T);
					}
				}
				nodes.e();
			}
		}

		public string v()
		{
			System.Text.StringBuilder builder;
			builder = new System.Text.StringBuilder("\n");

			DM nodes;
			nodes = planarInformation.k().Eu();
			while (nodes.r)
			{
				DH node;
				node = nodes.c;
				object[] parts;
				parts = new object[]
				{
					"Node: ", node, " First Incoming: ", a(node), " First Outgoing: ", u(node), "\n"
				};
				nQQ.a<System.Text.StringBuilder, string>(builder, nfM.b(parts, 'ƛ', 429), 508, 'Ʀ');
				nodes.e();
			}
			return builder.ToString();
		}

		/// <summary>
		/// Maps 1 and 2 onto each other, keeps 0 and returns -1 for any other code.
		/// </summary>
		private static int Reverse(int direction)
		{
			switch (direction)
			{
				case 1:
					{
						return 2;
					}

				case 0:
					{
						return 0;
					}

				case 2:
					{
						return 1;
					}

				default:
					{
						return -1;
					}
			}
		}

		/// <summary>
		/// Creates and stores an entry on first access, so a node never set reads as null first
		/// edges.
		/// </summary>
		protected AKq GetEntry(DH node)
		{
			AKq entry;
			entry = (AKq)nodeData.l(node);
			if (entry == null)
			{
				entry = CreateEntry();
				nodeData.U(node, entry);
			}
			return entry;
		}

		protected AKq CreateEntry()
		{
			return new nMK.AKq();
		}

		/// <summary>
		/// Concatenates the string forms of first and second; key and salt do not enter the result.
		/// </summary>
		internal static string R<T0, T1>(T0 first, T1 second, int key, short salt)
		{
			return string.Concat((object)first, (object)second);
		}

		/// <summary>
		/// Casts all three arguments to string and applies Regex.Replace. pattern comes before
		/// replacement in the parameters, but its type T2 comes after T1.
		/// </summary>
		internal static string C<T0, T1, T2>(T0 input, T2 pattern, T1 replacement, int key, char salt) where T0 : class where T1 : class where T2 : class
		{
			return System.Text.RegularExpressions.Regex.Replace((string)(object)input, (string)(object)pattern, (string)(object)replacement);
		}

		private sealed class DirectionProvider : pO
		{
			public override int R(object edge)
			{
				return this.owner.a((Dp)edge);
			}

			private readonly nMK owner;

			public DirectionProvider(nMK embedding) : base()
			{
				this.owner = embedding;
			}
		}

		/// <summary>
		/// Per-node pair of first incoming and first outgoing edge, both null until set.
		/// </summary>
		public sealed class AKq
		{
			internal void SetFirstIn(Dp edge)
			{
				this.firstIn = edge;
			}

			internal void SetFirstOut(Dp edge)
			{
				this.firstOut = edge;
			}

			internal Dp GetFirstIn()
			{
				return this.firstIn;
			}

			internal Dp GetFirstOut()
			{
				return this.firstOut;
			}

			private Dp firstIn;

			private Dp firstOut;
		}
	}
}
