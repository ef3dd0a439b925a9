/*
 * Groups segments in the list j so that spacing can be added between whole groups: J calls bv with
 * the given distance for every source-target pair.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace b
{
	internal sealed partial class YCf
	{
		public YCf()
		{
			j = new Yf();
		}
		
		public YCf(YCR segment) : this()
		{
			H(segment);
		}
		
		public void H(YCR segment)
		{
			j.Add(segment);
		}
		
		public Yk Y()
		{
			return j.v();
		}
		
		/// <summary>
		/// Returns the element a fresh cursor points at, which is the first segment added.
		/// </summary>
		public YCR a()
		{
			Yk cursor = Y();
			YCR first = ((YCR) cursor.U);
			return first;
		}
		
		/// <summary>
		/// Two sources and three targets make six bv calls.
		/// </summary>
		public static void J(YCq segments, YCf sources, YCf targets, int distance)
		{
			Yk sourceCursor = sources.Y();
			while (sourceCursor.h)
			{
				YCR source = ((YCR) sourceCursor.U);
				Yk targetCursor = targets.Y();
				while (targetCursor.h)
				{
					YCR target = ((YCR) targetCursor.U);
					segments.bv(source, target, distance);
					targetCursor.G();
				}
				sourceCursor.G();
			}
		}
		
		/// <summary>
		/// Puts two spaces after each segment, so a null entry shows as just the spaces.
		/// </summary>
		override public string ToString()
		{
			StringBuilder builder = new StringBuilder();
			Yk cursor = Y();
			while (cursor.h)
			{
				YCR segment = ((YCR) cursor.U);
				builder.Append(((segment) != null ? segment.ToString() : null) + "  ");
				cursor.G();
			}
			return builder.ToString();
		}
	}
}
