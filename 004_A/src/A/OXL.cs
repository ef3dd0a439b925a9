/*
 * Keeps a first incoming and a first outgoing edge for each node, as TXL entries in blb, and a
 * type for each edge in blc. Types 1 and 2 are mirrored between an edge and its adapter.Z
 * counterpart, and type 0 stays 0. Both maps come from the graph at construction and are handed
 * back by R(). The adapter constructor registers this object with the adapter. XR, RR and AR keep
 * types and first edges consistent when edges are replaced, merged or typed, and R(start, end)
 * fills the first edges of every other node from the types.
 */
using System.Text;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	
	
	internal class OXL:RYA
	{
		public const int bky = 0;
		public const int bkz = 1;
		public const int bla = 2;
		protected KRR blb;
		protected NXR blc;
		protected OEA M;
		protected zaldaNia.jalsaTro.Algorithms.Graph I;
		
		public OXL(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			M = null;
			I = null;
			I = graph;
			blb = graph.XL();
			blc = graph.RL();
		}
		
		public OXL(OEA adapter) : this(adapter.O())
		{
			this.R(adapter);
		}
		
		public virtual void  R(OEA adapter)
		{
			M = adapter;
			adapter.L(this);
		}
		
		public virtual void  R()
		{
			I.AL(blb);
			I.LL(blc);
		}
		
		public virtual void  R(VAR node, OXR edge)
		{
			S(node).R(edge);
		}
		
		public virtual void  L(VAR node, OXR edge)
		{
			S(node).L(edge);
		}
		
		public virtual OXR R(VAR node)
		{
			return S(node).R();
		}
		
		public virtual OXR L(VAR node)
		{
			return S(node).L();
		}
		
		public virtual int R(OXR edge)
		{
			return blc.F(edge);
		}
		
		public virtual void  R(OXR edge, int type)
		{
			blc.P(edge, type);
		}
		
		public virtual void  XR(OXR edge, OXR[] replacements)
		{
			VAR source = edge.Q;
			VAR target = edge.P;
			int type = blc.F(edge);
			// For example, a type 1 edge gives each replacement type 1 and each replacement's
			// counterpart type 2.
			int reverseType = Reverse(type);
			for (int i = 0; i < replacements.Length; i++)
			{
				blc.P(replacements[i], type);
				blc.P(M.Z(replacements[i]), reverseType);
			}
			OXR reverse = M.Z(edge);
			// The chain's first replacement takes over the source's entries, and the counterpart
			// of the last replacement takes over the target's entries for the reverse direction.
			OXR first = replacements[0];
			OXR last = M.Z(replacements[replacements.Length - 1]);
			if (edge == R(source))
			{
				R(source, first);
			}
			if (edge == L(source))
			{
				L(source, first);
			}
			// Without a counterpart, only the source's entries are updated.
			if (reverse != null)
			{
				if (reverse == R(target))
				{
					R(target, last);
				}
				if (reverse == L(target))
				{
					L(target, last);
				}
			}
		}
		
		public virtual void  RR(OXR[] parts, OXR merged)
		{
			OXR reverse = M.Z(merged);
			OXR first = parts[0];
			// second is the counterpart of the last part, so it starts at the chain's far end;
			// entries pointing at first move to merged, and entries pointing at second move to
			// merged's counterpart.
			OXR second = M.Z(parts[parts.Length - 1]);
			if (L(first.Q) == first)
			{
				L(first.Q, merged);
			}
			if (R(first.Q) == first)
			{
				R(first.Q, merged);
			}
			if (L(second.Q) == second)
			{
				L(second.Q, reverse);
			}
			if (R(second.Q) == second)
			{
				R(second.Q, reverse);
			}
			// merged inherits the first part's type, and its counterpart gets the mirrored type.
			blc.P(merged, blc.F(first));
			blc.P(reverse, Reverse(blc.F(merged)));
		}
		
		public virtual void  AR(OXR edge, CAL[] L, CAL[] S)
		{
			int type = blc.F(edge);
			blc.P(M.Z(edge), Reverse(type));
		}
		
		public virtual void  LR(OXR R, CAL[] L, CAL[] S)
		{
		}
		
		public virtual BXR W()
		{
			// JXL answers F(edge) with the type stored for that edge.
			return new JXL(this);
		}
		
		public virtual bool L()
		{
			// Counts nodes whose typed out edges are all type 2, and nodes whose typed out edges
			// are all type 1; type 0 edges and mixed nodes are ignored, so the result is true only
			// when each count is exactly one.
			int onlyReverse = 0;
			int onlyForward = 0;
			IRR nodes = I.CA();
			while (nodes.Q)
			{
				int forward = 0;
				int reverse = 0;
				VAR node = nodes.IR;
				PXR edges = node.QR();
				for (; edges.Q; edges.P())
				{
					int type = this.R(edges.UR);
					if (type == 1)
					{
						forward++;
					}
					else if (type == 2)
					{
						reverse++;
					}
				}
				if (forward == 0 && reverse > 0)
				{
					onlyReverse++;
				}
				else if (forward > 0 && reverse == 0)
				{
					onlyForward++;
				}
				nodes.P();
			}
			return onlyReverse == 1 && onlyForward == 1;
		}
		
		public virtual void  R(VAR start, VAR end)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = M.O();
			int firstType, otherType;
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				// start and end are skipped; every other node is expected to list edges of both
				// types 1 and 2.
				if (!start.Equals(nodes.IR) && !end.Equals(nodes.IR))
				{
					PXR edges = nodes.IR.QR();
					// Type 0 edges are passed over to find the first typed edge.
					while (edges.Q && blc.F(edges.UR) == 0)
					{
						edges.WR();
					}
					firstType = blc.F(edges.UR);
					if (firstType == 2)
					{
						otherType = 1;
					}
					else
					{
						otherType = 2;
					}
					while (edges.Q && blc.F(edges.UR) != otherType)
					{
						edges.WR();
					}
					// A type 2 edge is stored as first incoming and a type 1 edge as first
					// outgoing; if the first typed edge is type 2, the first type 1 edge after it
					// becomes first outgoing, and the next type 2 edge after that becomes first
					// incoming.
					if (blc.F(edges.UR) == 2)
					{
						this.R(nodes.IR, edges.UR);
					}
					else
					{
						this.L(nodes.IR, edges.UR);
					}
					while (edges.Q && blc.F(edges.UR) != firstType)
					{
						edges.WR();
					}
					if (blc.F(edges.UR) == 2)
					{
						this.R(nodes.IR, edges.UR);
					}
					else
					{
						this.L(nodes.IR, edges.UR);
					}
				}
				nodes.P();
			}
		}
		
		public virtual System.String U()
		{
			StringBuilder text = new StringBuilder("\n");
			IRR nodes = M.O().CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				text.Append("Node: " + node + " First Incoming: " + this.R(node) + " First Outgoing: " + this.L(node) + "\n");
				nodes.P();
			}
			return text.ToString();
		}
		
		private static int Reverse(int type)
		{
			switch (type)
			{
				
				case 0:  return 0;
				
				case 1:  return 2;
				
				case 2:  return 1;
				}
			// Any type other than 0, 1 or 2 yields -1.
			return - 1;
		}
		
		protected virtual TXL S(VAR node)
		{
			// Entries are created on first access, so reading a node never returns a null entry;
			// its edges stay null until set.
			TXL entry = (TXL) blb.O(node);
			if (entry == null)
			{
				entry = S();
				blb.D(node, entry);
			}
			return entry;
		}
		
		/// <summary>
		/// Overridable factory for the per-node entries.
		/// </summary>
		protected virtual TXL S()
		{
			return new TXL();
		}
		
		public class TXL
		{
			private OXR firstIncoming;
			
			private OXR firstOutgoing;
			
			public TXL()
			{
			}
			
			internal virtual void  R(OXR edge)
			{
				firstIncoming = edge;
			}
			
			internal virtual void  L(OXR edge)
			{
				firstOutgoing = edge;
			}
			
			internal virtual OXR R()
			{
				return firstIncoming;
			}
			
			internal virtual OXR L()
			{
				return firstOutgoing;
			}
		}
		
		private sealed class JXL:UB
		{
			private readonly OXL owner;
			
			public JXL(OXL owner)
			{
				this.owner = owner;
			}
			
			public override int F(System.Object R)
			{
				return owner.R((OXR) R);
			}
		}
	}
}
