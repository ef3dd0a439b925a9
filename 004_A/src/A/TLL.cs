/*
 * Holds a graph node's number together with two running minima used in level tests, its arcs, a
 * block list and a block stack. R(OLL, int, int) merges an arc's block with this node's block at
 * the chosen sides. Pending arcs and extra edges live in lists created on first use. Renumbering
 * through R(int, MLL) resets both minima to the new number.
 */
using System;

namespace A
{
	
	internal class TLL:WLL
	{
		private VAR node;
		private int number = - 1;
		private int lowPoint = System.Int32.MaxValue;
		private int lowestPoint = System.Int32.MaxValue;
		private CLL arcs;
		private FXR pendingArcs;
		private MLL block;
		private FXR blocks;
		private FXR blockStack;
		private FXR edges;
		
		internal TLL(VAR node, int number, MLL block):base()
		{
			this.arcs = new CLL();
			this.blocks = new FXR();
			this.blockStack = new FXR();
			this.edges = null;
			this.node = node;
			this.number = number;
			lowestPoint = number;
			lowPoint = number;
			this.block = block;
			return ;
		}
		
		public  override System.String ToString()
		{
			if (bpb != null)
			{
				return System.Convert.ToString(P()) + ": " + bpb.ToString();
			}
			return System.Convert.ToString(P());
		}
		
		internal override System.String O()
		{
			return System.Convert.ToString(P());
		}
		
		internal override TLL XR()
		{
			return this;
		}
		
		internal virtual GLL L(OLL arc)
		{
			return this.arcs.L(arc);
		}
		
		internal virtual GLL S(OLL arc)
		{
			return this.arcs.R(arc);
		}
		
		internal virtual CLL RR()
		{
			return this.arcs;
		}
		
		internal virtual FXR T()
		{
			return this.blocks;
		}
		
		internal virtual MLL R(OLL arc, int fromSide, int toSide)
		{
			MLL sourceBlock = arc.I(fromSide);
			if (sourceBlock == null)
			{
				System.Console.Out.WriteLine("Error!");
			}
			WLL sourceOwner = sourceBlock.R(arc);
			// side ^ 1 swaps 0 and 1, so the index is taken on the opposite side.
			int sourceIndex = sourceOwner.R(sourceBlock, fromSide ^ 1);
			MLL targetBlock = I(toSide);
			WLL targetOwner = targetBlock.R(this);
			// The block attached to the target owner is read before ZLL.R merges. Afterwards it is
			// put back at index 0 through M or at index 1 through W.
			MLL attached = targetOwner.Z();
			int targetIndex = targetOwner.R(targetBlock, toSide ^ 1);
			MLL merged = ZLL.R(sourceOwner, targetOwner, sourceIndex, targetIndex, sourceBlock.K() + targetBlock.K());
			if (attached != null)
			{
				if (targetIndex == 0)
				{
					targetOwner.M(attached);
				}
				else if (targetIndex == 1)
				{
					targetOwner.W(attached);
				}
			}
			arc.L();
			// An arc joined on the same side at both ends also has R() called on it.
			if (fromSide == toSide)
			{
				arc.R();
			}
			// Side 0 adds the arc's G() through L, and any other side adds it through W.
			if (toSide == 0)
			{
				bpb.L(arc.G());
			}
			else
			{
				bpb.W(arc.G());
			}
			return merged;
		}
		
		internal virtual void R(OLL arc)
		{
			if (pendingArcs == null)
			{
				pendingArcs = new FXR();
			}
			pendingArcs.K(arc);
		}
		
		internal virtual void AR()
		{
			if (pendingArcs != null)
			{
				// Each pending arc is added through W and then marked; the pending list itself is
				// kept.
				QE iterator = pendingArcs.YR();
				while (iterator.J)
				{
					OLL arc = (OLL) iterator.T();
					bpb.W(arc.G());
					arc.L();
				}
			}
		}
		
		internal virtual FXR I()
		{
			return pendingArcs;
		}
		
		internal override int P()
		{
			return number;
		}
		
		internal virtual void R(int number, MLL block)
		{
			this.number = number;
			lowPoint = number;
			lowestPoint = number;
			this.block = block;
		}
		
		internal virtual VAR LR()
		{
			return node;
		}
		
		internal virtual MLL R()
		{
			return block;
		}
		
		internal virtual int W()
		{
			if (block == null)
			{
				return - 1;
			}
			return block.R(this).P();
		}
		
		internal virtual void U(int value)
		{
			lowPoint = System.Math.Min(lowPoint, value);
			// Keeps lowestPoint at or below lowPoint. For example, from number 5, U(3) sets both
			// to 3, while a later M(1) lowers only lowestPoint, to 1.
			lowestPoint = System.Math.Min(lowPoint, lowestPoint);
		}
		
		internal virtual void M(int value)
		{
			lowestPoint = System.Math.Min(lowestPoint, value);
		}
		
		internal virtual int M()
		{
			return lowestPoint;
		}
		
		internal virtual void R(MLL item)
		{
			blocks.J(item);
		}
		
		internal virtual FXR L()
		{
			return blockStack;
		}
		
		internal virtual MLL SR()
		{
			return (MLL) blocks.LR;
		}
		
		internal virtual void L(MLL item)
		{
			blockStack.J(item);
		}
		
		internal virtual int U()
		{
			if (blockStack.P)
			{
				return - 1;
			}
			// Returns the S() number of the block at the stack's LR, or -1 while blockStack.P is
			// set.
			return ((MLL) blockStack.LR).S().P();
		}
		
		internal virtual int V()
		{
			if (blockStack.P)
			{
				return System.Int32.MaxValue;
			}
			return ((MLL) blockStack.H).S().P();
		}
		
		internal virtual MLL UR()
		{
			if (blockStack.P)
			{
				return null;
			}
			MLL top = (MLL) blockStack.SR();
			return top;
		}
		
		internal virtual MLL S()
		{
			if (blockStack.P)
			{
				return null;
			}
			return (MLL) blockStack.LR;
		}
		
		internal virtual bool S(int level)
		{
			// A low point below level answers true on its own. Otherwise the answer depends on the
			// arc from arcs.R() reaching below level, and is false when there is no such arc.
			if (lowPoint >= level)
			{
				if (arcs.R() == null)
				{
					return false;
				}
				return arcs.R().R(level);
			}
			return true;
		}
		
		internal virtual bool U(OLL arc)
		{
			return ReferenceEquals(arcs.R(), arc);
		}
		
		internal virtual bool W(int level)
		{
			return arcs.W() != null && arcs.W().L(level);
		}
		
		internal virtual bool L(int level)
		{
			// True when arcs.W() targets a node whose lowest point equals level, or when U()
			// equals level.
			return W(level) || U() == level;
		}
		
		internal virtual bool R(int level)
		{
			// True only when neither L(level) nor S(level) holds.
			return !L(level) && !S(level);
		}
		
		internal virtual void R(OXR edge)
		{
			if (edges == null)
			{
				edges = new FXR();
			}
			edges.K(edge);
		}
		
		internal virtual FXR J()
		{
			return edges;
		}
		
		internal virtual void R(FXR value)
		{
			edges = value;
		}
	}
}
