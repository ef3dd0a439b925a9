/*
 * Reads a node's labels from the graph's ok.C provider and feeds their boxes into a shape. It also
 * ranks label entries by two flags and maps a direction code 0 to 3 to an IM value, swapping pairs
 * for edges marked in the px.beg provider.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

using AIA;
using AIL;
using AIc;
using AcV;
using Zk;

namespace E
{
    internal sealed class Auo
    {
		private sealed class Entry: System.IComparable
		{
			internal oW item=null;
			internal int index=0;
			internal Entry(oW label, int position)
			{
				item=label;
				index=position;
			}
			#region IComparable Members
			public int CompareTo(object a)
			{
				Entry other=(Entry)a;
				op mine=item.W;
				op theirs=other.item.W;
				// Items with X rank -1, items with w rank 0 and all others rank 1. So an X item
				// compared with a plain one gives -2 and sorts first.
				return (mine.X ? -1 : (mine.w ? 0 : 1))-(theirs.X ? -1 : (theirs.w ? 0 : 1));
			}
			#endregion
		}
		private YG node=null;
		private hY graph=null;
		internal Auo(YG a, hY b)
		{
			node=a;
			graph=b;
		}
		private IM MapDirection(Az edge, sbyte direction)
		{
			Yj marker=(Yj)graph.Mf(px.beg);
			// A marked edge swaps the pairs m/aeq and aep/aer.
			bool marked=(marker.E(edge)!=null);
			switch(direction)
			{
				case 0:
					return (marked) ? IM.m : IM.aeq;
				case 1:
					return (marked) ? IM.aep : IM.aer;
				case 2:
					return (marked) ? IM.aeq : IM.m;
				case 3:
					return (marked) ? IM.aer : IM.aep;
				default:
					throw new InvalidOperationException("Unknown node placer direction "+direction);
			}
		}
		internal void P(px.Cz a)
		{
			FE box=graph.Mv(node);
			Ax provider=graph.Mf(ok.C);
			// If the provider or the node's label array is null, the shape is left untouched.
			if(provider!=null)
			{
				oW[] labels=(oW[])provider.E(node);
				if(labels!=null)
				{
					double centerX=box.H+box.R/2;
					double centerY=box.b+box.c/2;
					for(int i=0;i<labels.Length;i++)
					{
						oW label=labels[i];
						Ak bounds=label.l.f;
						// Each label box is offset by the node's centre before it is passed to
						// a.s.
						a.s(bounds.cy+centerX, bounds.A+centerY, bounds.m, ((As)bounds).N);
					}
				}
			}
		}
    }
}
