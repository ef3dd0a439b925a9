/*
 * Builds a parent/child hierarchy over the graph's nodes from three data providers: node ids
 * (PFM.G), parent ids (PFM.M) and group flags (PFM.I), each replaced by a fallback when missing.
 * Nodes whose parent id matches no node hang under a virtual root represented by null, whose
 * record is rootInfo. All other NodeInfo records live in the map from L. BuildEdgeLists then gives
 * each group its in and out edge lists. The query methods read these records until V hands the map
 * back and clears all fields.
 */
using System;
using AWKGraph = zaldaNia.jalsaTro.Algorithms.Graph;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class IFM
	{
		private AWKGraph graph;
		private OCC infos;
		private NodeInfo rootInfo; // virtuelle Wurzel

		public IFM( AWKGraph graph )
		{
			this.graph = graph;
			P();
		}

		protected virtual void P()
		{
			GCC idProvider = graph.LC( PFM.G );
			if ( idProvider == null )
			{
				// Without an id provider each node serves as its own id.
				idProvider = new IdentityProvider();
			}
			GCC parentIdProvider = graph.LC( PFM.M );
			if ( parentIdProvider == null )
			{
				parentIdProvider = AOM.I( null );
			}
			GCC groupProvider = graph.LC( PFM.I );
			if ( groupProvider == null )
			{
				groupProvider = AOM.I( (object)false );
			}

			infos = L( graph );
			rootInfo = new NodeInfo( null, new ABC() );

			JHM idToNode = new TSM();

			SCC it = graph.AB();
			while ( it.J )
			{
				DBC w = it.LC;
				Object id = idProvider.F( w );
				// Ids must be non-null because they key idToNode.
				if ( id == null ) 
					throw new ArgumentException( "no id defined for node " + w );
				idToNode.O( id, w );
				it.Q();
			}

			it = graph.AB();
			while ( it.J )
			{
				DBC w = it.LC;
				// A parent id that matches no node yields null, so GetInfo attaches the node to
				// rootInfo.
				DBC parent = (DBC)idToNode.K( parentIdProvider.F( w ) );
				NodeInfo info = GetInfo( w );
				NodeInfo parentInfo = GetInfo( parent );
				AddChild( parentInfo, w );
				info.Parent = parent;
				// Flagged group nodes get an empty child list even without children, so O()
				// reports them as groups.
				if ( groupProvider.K( w ) && info.Children == null )
				{
					info.Children = new ABC();
				}
				it.Q();
			}

			BuildEdgeLists( D, rootInfo );
		}

		/// <summary>
		/// Recurses depth first, finishing each child group before merging. From each direct child
		/// it files edges whose e.J (out) or e.Q (in) end has a parent other than node into eo or
		/// ei. outCells and inCells map each edge to its cell so it can be removed later.
		/// </summary>
		private void BuildEdgeLists( DBC node, NodeInfo info )
		{
			if ( info.Children != null )
			{
				JHM inCells = new TSM();
				JHM outCells = new TSM();

				XGC ei = new XGC();
				XGC eo = new XGC();

				for ( WCC a = info.Children.UC; a != null; a = a.P() )
				{
					DBC child = (DBC)a.R;
					for ( KGC e = child.AC; e != null; e = e.IC )
					{
						if ( S( e.J ) != node )
							outCells.O( e, eo.S( e ) );
					}
					for ( KGC e = child.FC; e != null; e = e.YC )
					{
						if ( S( e.Q ) != node )
							inCells.O( e, ei.S( e ) );
					}
					BuildEdgeLists( child, (NodeInfo)infos.F( child ) );
				}

				for ( WCC a = info.Children.UC; a != null; a = a.P() )
				{
					NodeInfo childInfo = (NodeInfo)infos.F( (DBC)a.R );
					// Only children with their own lists, i.e. child groups, contribute here.
					if ( childInfo.InEdges == null )
						continue;
					for ( WCC c = childInfo.InEdges.UC; c != null; c = c.P() )
					{
						KGC e = (KGC)c.R;
						// An edge already filed as out is also an in-edge here, so it is dropped
						// from eo instead of being added to ei; e.g. an edge between direct child
						// a and a node inside child group B is filed by a and cancelled when met
						// in B's list.
						WCC cell = (WCC)outCells.K( e );
						if ( cell == null )
						{
							inCells.O( e, ei.S( e ) );
						}
						else
						{
							eo.NC( cell );
							outCells.W( e );
						}
					}
					for ( WCC c = childInfo.OutEdges.UC; c != null; c = c.P() )
					{
						KGC e = (KGC)c.R;
						WCC cell = (WCC)inCells.K( e );
						if ( cell == null )
						{
							outCells.O( e, eo.S( e ) );
						}
						else
						{
							ei.NC( cell );
							inCells.W( e );
						}
					}
				}
				info.OutEdges = eo;
				info.InEdges = ei;
			}
		}

		public virtual OFC U
		{
			get
			{
				return (OFC)graph;
			}
		}

		public virtual AWKGraph R
		{
			get
			{
				return graph;
			}
		}

		private void AddChild( NodeInfo info, DBC child )
		{
			if ( info.Children == null )
				info.Children = new ABC();
			info.Children.K( (object)child );
		}

		private NodeInfo GetInfo( DBC node )
		{
			if ( node == null )
				return rootInfo;
			NodeInfo info = (NodeInfo)infos.F(node);
			if ( info == null )
				infos.T( node, info = new NodeInfo(null, null) );
			return info;
		}

		protected virtual OCC L( AWKGraph graph )
		{
			return graph.CM();
		}

		protected virtual void H( AWKGraph graph, OCC map )
		{
			if ( graph != null && map != null )
				graph.MM(map);
		}

		/// <summary>
		/// Throws for the virtual root; for a top-level node returns null.
		/// </summary>
		public virtual DBC S( DBC node )
		{
			if ( node == null )
				throw new ArgumentException( "node is root!" );
			return ((NodeInfo)infos.F(node)).Parent;	
		}

		public virtual DBC D
		{ //virtuelle Wurzel
			get
			{
				return null;
			}
		}

		public virtual ABC F( DBC node )
		{
			if ( node == null )
				return rootInfo.Children;
			else
				return ((NodeInfo)infos.F(node)).Children;
		}

		public virtual ABC K( DBC node )
		{
			ABC li = new ABC();
			CollectDescendants( node, li );
			return li;
		}

		private void CollectDescendants( DBC node, ABC result )
		{
			NodeInfo info;
			if ( node == null )
				info = rootInfo;
			else
				info = (NodeInfo)infos.F(node);
			for ( WCC c = info.Children.UC; c != null; c = c.P() )
			{
				DBC child = (DBC)c.R;
				result.K( (object)child );
				if ( O(child) )
					CollectDescendants( child, result );
			}
		}

		public virtual bool O(DBC node)
		{
			if ( node == null )
				return true;
			return ((NodeInfo)infos.F(node)).Children != null;
		}

		public virtual bool W(DBC node)
		{
			return O(node) && !F(node).Q;
		}

		public virtual bool T( KGC edge )
		{
			return S(edge.J) == S(edge.Q);
		}

		public virtual XGC Z(DBC node)
		{
			return GetInfo(node).OutEdges;
		}

		public virtual XGC J(DBC node)
		{
			return GetInfo(node).InEdges;
		}

		/// <summary>
		/// Walks up until the next parent is ancestor and returns the node just below it, e.g. for
		/// n under p under g, Q(n, g) gives p; with ancestor null it returns the top-level
		/// ancestor, and if ancestor is not above node it returns null.
		/// </summary>
		public virtual DBC Q( DBC node, DBC ancestor )
		{
			if ( node == null )
			{
				throw new ArgumentException( "no representative for virtual root!" );
			}
			DBC li = S(node);
			while ( li != ancestor && li != null )
			{
				node = li;
				li = S(node);
			}
			if ( li != null || ancestor == null )
				return node;
			return null;
		}

		/// <summary>
		/// Hands the map from L back through H and drops every reference, so the instance cannot be
		/// queried afterwards.
		/// </summary>
		public virtual void V()
		{
			H( graph, infos );
			graph = null;
			infos = null;
			rootInfo = null;
		}

		public static bool MC( AWKGraph graph )
		{
			return ( graph.LC( PFM.I ) != null && graph.LC( PFM.G ) != null && graph.LC( PFM.M ) != null );
		}

		/// <summary>
		/// Returns true when the providers are incomplete or when no node's id is used as any
		/// node's parent id; the second pass checks every id against all collected parent ids.
		/// </summary>
		public static bool YC( AWKGraph graph )
		{
			if ( !MC(graph) ) return true;
			GCC ids = graph.LC(PFM.G);
			GCC parentIds = graph.LC(PFM.M);
			XHM seen = new JSM();
			SCC it = graph.AB();
			while ( it.J )
			{
				seen.K( parentIds.F(it.LC) );
				if ( seen.Contains( ids.F(it.LC) ) )
					return false;
				it.Q();
			}
			it = graph.AB();
			while ( it.J )
			{
				if ( seen.Contains( ids.F(it.LC) ) )
					return false;
				it.Q();
			}
			return true;
		}

		/// <summary>
		/// Marks each strict ancestor of first in an array indexed by Z, then returns the first
		/// marked strict ancestor of second. If p is the parent of n and g is the parent of p,
		/// BC(p, n) gives g, not p. With no shared ancestor it returns D, the virtual root.
		/// </summary>
		public virtual DBC BC( DBC first, DBC second )
		{
			if ( first == null || second == null )
				return null;
			if ( first == second )
				return S(first);

			int[] from = new int[ first.T.CB ];

			for ( DBC E = S(first) ; E != null; E = S(E) )
				from[E.Z]++;
			for ( DBC E = S(second) ; E != null; E = S(E) )
			{
				if ( from[E.Z] > 0 )
					return E;
			}

			return D;
		}

		private sealed class IdentityProvider : RJ
		{
			public override Object F( Object value )
			{
				return value;
			}
		}

		internal sealed class NodeInfo
		{
			internal DBC Parent;
			internal ABC Children;
			internal XGC OutEdges, InEdges;
			internal NodeInfo( DBC parent, ABC children )
			{
				this.Parent = parent;
				this.Children = children;
			}
		}
	} // IFM
} // namespace A
