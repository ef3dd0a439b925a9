/*
 * Keeps nodes in a Kca heap ordered by the given comparer and records each node's heap entry in
 * coj, so later calls reach a node's entry directly instead of searching the heap. A null entry in
 * coj means the node is not queued: ja, M and jO write null as nodes leave, and aW tests for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace W
{
	/// <summary>
	/// An implementation of a priority queue (heap) of nodes with respect to attached values compared by a comparer. <p/>
	/// </summary>
	public class Kla:Kld
	{
		private Kca q;
		private si coj;
		private zaldaNia.jalsaTro.Algorithms.Graph D;
		/// <summary>
		/// The default map is built by cJ.I over an array with one slot per node, graph.l.
		/// </summary>
		public Kla(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparator):this(graph, comparator, cJ.I(new Kca.Onh[graph.l]))
		{
		}
		
		public Kla(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparator, si nodeMap)
		{
			D = graph;
			q = new Kca(graph.l, comparator);
			coj = nodeMap;
		}
		
		public virtual void jZ(sH node, System.Object value)
		{
			Kca.Onh entry = q.Xf((object) node, value);
			coj.V(node, entry);
		}
		
		public virtual void  sW(sH node, System.Object value)
		{
			q.F((Kca.Onh) coj.D(node), value);
		}
		
		public virtual void  S(sH node, System.Object value)
		{
			q.XC((Kca.Onh) coj.D(node), value);
		}
		
		public virtual void  u(sH node, System.Object value)
		{
			q.Xf((Kca.Onh) coj.D(node), value);
		}
		
		/// <summary>
		/// Reads the entry from g, removes it and clears the node's map entry, so aW is false for
		/// the node afterwards.
		/// </summary>
		public virtual sH ja()
		{
			Kca.Onh entry = q.g();
			q.S(entry);
			
			sH node = (sH) entry.C;
			coj.V(node, null);
			return node;
		}
		
		public virtual sH k
		{
			get
			{
				return (sH) q.g().C;
			}
			
		}
		public virtual System.Object W
		{
			get
			{
				return q.g().T;
			}
			
		}
		public virtual void  M(sH node)
		{
			q.S((Kca.Onh) coj.D(node));
			coj.V(node, null);
		}
		
		/// <summary>
		/// Clears the map entries of queued nodes across the whole graph, then empties the heap.
		/// </summary>
		public virtual void  jO()
		{
			sc nodesCursor = D.S();
			while (nodesCursor.W)
			{
				if (aW(nodesCursor.I))
				{
					coj.V(nodesCursor.I, null);
				}
				nodesCursor.V();
			}
			q.J();
		}
		
		public virtual bool aW(sH node)
		{
			return coj.D(node) != null;
		}
		
		public virtual bool G
		{
			get
			{
				
				return q.a();
			}
			
		}
		public virtual int jm()
		{
			return q.B();
		}
		
		/// <summary>
		/// A node that is not queued has a null map entry, so reading T throws a
		/// NullReferenceException.
		/// </summary>
		public virtual object aH(sH node)
		{
			return ((Kca.Onh) coj.D(node)).T;
		}
	}
}
