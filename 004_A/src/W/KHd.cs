/*
 * Resolves keys against the graph that the settings object ccj holds; a returns that graph, or
 * null when ccj has no holder. iW and y turn an object into the graph's node or edge through its y
 * and r lookups, and YT turns an edge key into layout edge info for KHY's batch application.
 */
namespace W
{
	using System;

	internal sealed class KHd : KHY
	{

		public KHd(KiY settings) : base()
		{
			ccj = settings;
		}

		public aB a()
		{
			KHB holder = ccj.ac();
			if (holder == null)
			{
				return null;
			}
			return (aB) (object) holder.@do();
		}

		public sH iW(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("Node must not be null");
			}
			aB graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.y(item);
		}

		public Kz y(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("Edge must not be null");
			}
			aB graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.r(item);
		}

		public KHu iW(Kz edge)
		{
			Kz match = y(edge);
			// Only matches whose y is set reach the holder's bD, and a NullReferenceException from
			// that call yields null.
			if (match != null && match.y != null)
			{
				KHB holder = ccj.ac();
				try
				{
					return holder.bD(match);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		public override Kic.OnM YT(Kic graph, object item)
		{
			Kz edge;
			// An edge whose y is the current graph is used as it is; any other key is resolved
			// through y first.
			if (item is Kz && (object) ((Kz) item).y == (object) a())
			{
				edge = (Kz) item;
			}
			else
			{
				edge = y(item);
			}
			if (edge == null)
			{
				return null;
			}
			return graph.bO(edge);
		}
	}
}
