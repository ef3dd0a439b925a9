/*
 * Holds settings for a node-position step over a network: the network and its graph, the edge
 * orientation, several edge maps and a result object, all set through setters. Its private helpers
 * classify edges by direction and map membership, assign tiered edge costs, and test or compress
 * strings of arrow characters.
 */
namespace r
{
	internal sealed class YRo : zi
	{
		protected tx graph;
		protected YKd network;
		protected Yo edgeData;
		protected bool optionEnabled;
		private YRU edgeOrientation;
		private tL firstEdgeMap;
		private tL fixedEdges;
		private tL secondEdgeMap;
		private tN nodeMap;
		private YKq sorting;
		private int counter;
		internal tL D;
		protected YKa result;

		public YRo()
		{
			sorting = YKq.V;
			D = null;
			result = new YKM();
		}

		public void a(YKq value)
		{
			sorting = value;
		}

		public void b0(YKd value)
		{
			network = value;
			graph = (tx)(object)value.p();
		}

		public void a(YRU value)
		{
			edgeOrientation = value;
		}

		public void d(tL value)
		{
			firstEdgeMap = value;
		}

		public void a(tN value)
		{
			nodeMap = value;
		}

		public int b1()
		{
			return counter;
		}

		public void a(Yo value)
		{
			edgeData = value;
		}

		public void e(tL value)
		{
			fixedEdges = value;
		}

		public void c(tL value)
		{
			secondEdgeMap = value;
		}

		public void a(bool value)
		{
			optionEnabled = value;
		}

		public YKa a()
		{
			return result;
		}

		public void a(YKa value)
		{
			result = value;
		}

		private bool IsDirectedAndNotFixed(Yz edge)
		{
			// An edge counts only if it is not in fixedEdges and has a nonzero direction code.
			return !fixedEdges.w(edge) && edgeOrientation.a(edge) != 0;
		}

		private bool IsOutgoing(Yz edge)
		{
			return edgeOrientation.a(edge) == 1;
		}

		private bool IsIncoming(Yz edge)
		{
			return edgeOrientation.a(edge) == 2;
		}

		private bool IsDirected(Yz edge)
		{
			return edgeOrientation.a(edge) == 1 || edgeOrientation.a(edge) == 2;
		}

		private bool IsInFirstMap(Yz edge)
		{
			// The edge counts as a member if either it or its reverse from the network is in the
			// map.
			Yz reverse = network.CA(edge);
			return firstEdgeMap.w(edge) || firstEdgeMap.w(reverse);
		}

		private bool IsInSecondMap(Yz edge)
		{
			Yz reverse = network.CA(edge);
			return secondEdgeMap.w(edge) || secondEdgeMap.w(reverse);
		}

		private void AssignCosts(tL costs)
		{
			// Tiers are tested in order and the first match wins: first map 700, directed 500,
			// edgeData on the edge or its reverse 5, otherwise 1; so a directed edge in the first
			// map costs 700.
			for (tY f = graph.xP(); f.I; f.X())
			{
				Yz edge = f.C;
				if (IsInFirstMap(edge))
				{
					costs.K(edge, 700);
				}
				else if (IsDirected(edge))
				{
					costs.K(edge, 500);
				}
				else if (edgeData.w(edge) || edgeData.w(network.CA(edge)))
				{
					costs.K(edge, 5);
				}
				else
				{
					costs.K(edge, 1);
				}
			}
		}

		protected void ApplyIfEqual(Yz edge, string first, string second, string value)
		{
			// Only when Yd.v returns true is the label set with hF and CJ called.
			if (Yd.v<string, string>(first, second, 558, 602))
			{
				network.hF(edge, value);
				network.CJ(edge);
			}
		}

		private bool AllMatch(int mode, string first, string second, string third, string fourth)
		{
			// Stops at the first text that fails to match.
			return Matches(mode, first) && Matches(mode, second) && Matches(mode, third) && Matches(mode, fourth);
		}

		private bool Matches(int mode, string text)
		{
			// Null or one-character text never matches.
			if (text == null || text.Length < 2)
			{
				return false;
			}
			char first = text[0];
			char second = text[1];
			string pattern = "^>_<^>_<";
			int firstIndex = YEh.C<string>(pattern, first, 446, 'ǣ');
			int secondIndex = VY.wL.a<string>(pattern, second, firstIndex, 369, 332);
			// Mode 1 needs the two positions one apart; any other mode needs them three apart.
			if (mode == 1)
			{
				return secondIndex - firstIndex == 1;
			}
			return secondIndex - firstIndex == 3;
		}

		// drops repeated characters, except for arrow characters
		private string Compress(string text)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Starting previous at a space drops leading spaces, while arrows are kept even when
			// repeated, so "aa>>b" becomes "a>>b".
			char previous = ' ';
			for (int index = 0; index < text.Length; index++)
			{
				char current = text[index];
				if (current == '>' || current == '<' || current != previous)
				{
					sb.Append(current);
				}
				previous = current;
			}
			return sb.ToString();
		}
	}
}
