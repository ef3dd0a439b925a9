/*
 * Listens to a planarization and keeps four edge maps consistent as its edges change: path,
 * excluded, crossable and cost. When one edge is split into parts (sO), each part and its partner
 * from planarization.G inherit the original's values. When parts are merged back into one edge
 * (sM), the crossing flag is the OR over the parts, and the other values come from the first part.
 * The two remaining notifications are ignored.
 */
using System;
using l;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	/// <summary>
	/// Keeps the edge maps up to date when edges of the planarization
	/// are split or merged.
	/// </summary>
	internal sealed class nCn : nOC
	{
		private Ds pathEdges;

		private Ds crossableEdges;

		private Ds excludedEdges;

		private Ds costs;

		private niK planarization;

		public nCn (niK planarization, Ds pathEdges, Ds excludedEdges, Ds crossableEdges, Ds costs)
		{
			this.pathEdges = pathEdges;
			this.excludedEdges = excludedEdges;
			this.crossableEdges = crossableEdges;
			this.costs = costs;
			this.planarization = planarization;
		}

		public void sO (Dp edge, Dp[] parts)
		{
			bool onPath = pathEdges.K(edge);
			bool excluded = excludedEdges.K(edge);
			bool crossable = crossableEdges.K(edge);
			int cost = costs.R(edge);
			// reversed may be null; its flags then read as false.
			Dp reversed = planarization.G(edge);

			bool reversedOnPath = reversed != null && pathEdges.K(reversed);
			bool reversedExcluded = reversed != null && excludedEdges.K(reversed);
			bool reversedCrossable = reversed != null && crossableEdges.K(planarization.G(edge));

			// copy the values to all parts and their reversed edges
			Dp reversedPart = null;
			// Every part and its partner receive the original's path and exclusion flags and the
			// same cost; crossing flags are not set in this loop.
			for (int i = 0; i < parts.Length; i++)
			{
				Dp part = parts[i];
				reversedPart = planarization.G(part);
				pathEdges.Q(part, onPath);
				pathEdges.Q(reversedPart, reversedOnPath);
				excludedEdges.Q(part, excluded);
				excludedEdges.Q(reversedPart, reversedExcluded);
				costs.g(part, cost);
				costs.g(reversedPart, cost);
			}

			// After the loop, reversedPart is the partner of the last part. So only that partner
			// and the first part are marked crossable, and only when the original or its partner
			// was.
			if (reversedCrossable)
			{
				crossableEdges.Q(reversedPart, true);
			}
			if (crossable)
			{
				crossableEdges.Q(parts[0], true);
			}
		}

		public void sM (Dp[] parts, Dp edge)
		{
			bool crossable = false;
			bool reversedCrossable = false;
			// parts must contain at least one element, since parts[0] is read below.
			for (int i = 0; i < parts.Length; i++)
			{
				Dp part = parts[i];
				Dp reversedPart = planarization.G(part);
				if (crossableEdges.K(part))
				{
					crossable = true;
				}
				if (crossableEdges.K(reversedPart))
				{
					reversedCrossable = true;
				}
			}

			// Crossing flags are only set to true here, never cleared.
			if (crossable)
			{
				crossableEdges.Q(edge, true);
			}
			if (reversedCrossable)
			{
				crossableEdges.Q(planarization.G(edge), true);
			}

			// take the values of the first part
			bool onPath = pathEdges.K(parts[0]);
			bool excluded = excludedEdges.K(parts[0]);
			int cost = costs.R(parts[0]);
			Dp reversedFirst = planarization.G(parts[0]);
			bool reversedOnPath = pathEdges.K(reversedFirst);
			bool reversedExcluded = excludedEdges.K(reversedFirst);
			Dp reversed = planarization.G(edge);
			pathEdges.Q(edge, onPath);
			pathEdges.Q(reversed, reversedOnPath);
			excludedEdges.Q(edge, excluded);
			excludedEdges.Q(reversed, reversedExcluded);
			costs.g(edge, cost);
			costs.g(reversed, cost);
		}

		/// <summary>
		/// Notifications of this kind leave all four maps unchanged.
		/// </summary>
		public void Di (Dp edge, nif[] first, nif[] second)
		{
		}

		public void DO (Dp edge, nif[] first, nif[] second)
		{
		}

		/// <summary>
		/// Returns the four arguments concatenated as strings, or null, depending on the states the
		/// loop passes through. The state sequence is driven by values read from shared tables
		/// together with key and seed.
		/// </summary>
		internal static string G<T0, T1, T2, T3>(T1 first, T2 second, T0 third, T3 fourth, char key, int seed) where T0 : class where T1 : class where T2 : class where T3 : class
		{
			System.IComparable<string> text = null;
			int square = 0;
			int round;
			int state;
			byte[] fallbackStates = wT.rc;
			char[] startStates = nes.ra;
			byte[] checkStates = neH.AmU.rV;
			char[] concatStates = Ma.nd;
			char[] oddStates = iz.X;

			round = 0;
			state = startStates[49] - 30499;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 2:
						round++;
						square = key * key;
						square = key + square;
						state = 8;
						break;
					case 1:
						if (((seed ^ key) - 77 ^ round) == 0)
						{
							state = checkStates[44] - 249;
						}
						else
						{
							state = 3;
						}
						break;
					case 3:
					case 9:
						text = null;
						state = 0;
						break;
					case 4:
						text = string.Concat((string)(object)first, (string)(object)second, (string)(object)third, (string)(object)fourth);
						state = concatStates[126] - 62896;
						break;
					case 5:
						state = 0;
						break;
					case 7:
						round = 0;
						state = startStates[49] - 30499;
						break;
					case 8:
						if (square % 2 != 0)
						{
							state = oddStates[342] - 41018;
						}
						else
						{
							state = 10;
						}
						break;
					case 10:
						return text as string;
					case 11:
						state = 1;
						break;
					default:
						state = fallbackStates[58];
						break;
				}
			}
		}
	}
}
