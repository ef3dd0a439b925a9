/*
 * Exposes a list of graphs by index, together with per-element info lookups that all delegate to
 * the CWE provider given at construction. The parameterless constructor uses an empty list and a
 * provider that returns null for every lookup.
 */
namespace A
{
	public class KWE:CWE
	{
		private IES graphs;
		private CWE infoProvider;
		
		virtual public int ZE()
		{
			return graphs.get_Count();
		}
		
		virtual public FZE QE(int index)
		{
			try
			{
				// The cast assumes every list entry is an FZE.
				return (FZE) graphs.NS(index);
			}
			catch (System.IndexOutOfRangeException)
			{
				// Rethrows with the requested index and the current size in the message; other
				// exceptions pass through unchanged.
				throw new System.IndexOutOfRangeException("Index: " + index + ", Size: " + graphs.get_Count());
			}
		}
		
		virtual public EWE D(ABE edge)
		{
			return infoProvider.D(edge);
		}
		
		virtual public PWE M(KSE node)
		{
			return infoProvider.M(node);
		}
		
		virtual public LWE J(RQE label)
		{
			return infoProvider.J(label);
		}
		
		virtual public SWE H(UQE label)
		{
			return infoProvider.H(label);
		}
		
		internal KWE() : this(new IES(0), new RWE())
		{
		}
		
		internal KWE(IES graphs, CWE infoProvider)
		{
			this.graphs = graphs;
			this.infoProvider = infoProvider;
		}
		
		private sealed class RWE:CWE
		{
			public RWE()
			{
			}
			
			public PWE M(KSE node)
			{
				return null;
			}
			
			public EWE D(ABE edge)
			{
				return null;
			}
			
			public LWE J(RQE label)
			{
				return null;
			}
			
			public SWE H(UQE label)
			{
				return null;
			}
		}
	}
}
