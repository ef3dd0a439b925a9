/*
 * Embedding edge with no original edges, because the base two-argument constructor leaves that
 * collection null. It carries a weight that can be changed after creation in place of the base
 * weight of 1, and it is never pending. It also holds a static Parse helper.
 */
namespace H
{
	using System.Globalization;
	internal sealed class ShortcutEdge : EmbeddingEdge
	{
		internal int weight;
		public ShortcutEdge(EmbeddingNode from, EmbeddingNode to, int edgeWeight) : base(from, to)
		{
			weight = edgeWeight;
		}
		internal override int Weight()
		{
			return weight;
		}
		internal void SetWeight(int value)
		{
			weight = value;
		}
		internal override bool IsShortcut()
		{
			return true;
		}
		internal override bool IsPending()
		{
			return false;
		}
		/// <summary>
		/// result is set by int.Parse with the given styles in state 4 and to 14 in state 11, and
		/// it is returned from state 0, 8 or 9. The path taken depends on seed, check, a counter
		/// and four shared tables. Each visit to state 6 also writes a masked value into a shared
		/// character table, so a call has a side effect beyond its return value.
		/// </summary>
		internal static int Parse<T0>(T0 text, NumberStyles styles, char seed, int check) where T0 : class
		{
			int result = 0;
			int counter = 0;
			int[] firstTable = Ba.Nx;
			char[] secondTable = dM.J;
			char[] thirdTable = CVd.KNb.E;
			int[] fourthTable = UI.HP.Hx.NP;
			int state = 7;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 8:
					case 9:
						return result;
					case 2:
					case 5:
						counter++;
						state = (seed * seed + seed) % 2 == 0 ? thirdTable[380] - 26046 : 3;
						break;
					case 3:
						state = 6;
						break;
					case 4:
						result = int.Parse((string)(object)text, styles);
						state = secondTable[189] - 12199;
						break;
					case 6:
						int mixed = seed ^ check;
						lV.KKx.Nd[290] = (char)((lV.KKx.Nd[290] + check) & 181);
						state = (((mixed - 74) ^ counter) == 0) ? 4 : firstTable[74] - 25943;
						break;
					case 10:
						state = fourthTable[140] - 25574;
						break;
					case 11:
						result = 14;
						state = 2;
						break;
					default:
						counter = 0;
						state = 6;
						break;
				}
			}
		}
	}
}
