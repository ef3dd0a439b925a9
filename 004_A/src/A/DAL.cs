namespace A
{
	using System;

	using zaldaNia.jalsaTro.Algorithms;

	/// <summary>
	/// This graph implementation copies the structure of a specified graph
	/// and keeps mappings between its elements and those of the original graph.
	/// </summary>
	public class DAL : WAL 
	{
		/// <summary>
		/// Node map holding the layout of each node.
		/// </summary>
		private MF nodeLayouts;
		/// <summary>
		/// Edge map holding the layout of each edge.
		/// </summary>
		private IG edgeLayouts;
		/// <summary>
		/// Node map holding the label layouts of each node.
		/// </summary>
		private MF nodeLabelLayouts;
		/// <summary>
		/// Edge map holding the label layouts of each edge.
		/// </summary>
		private IG edgeLabelLayouts;
		/// <summary>
		/// Map from node label layouts to their owner nodes.
		/// </summary>
		private JJX nodeLabelOwners;
		/// <summary>
		/// Map from edge label layouts to their owner edges.
		/// </summary>
		private JJX edgeLabelOwners;
		/// <summary>
		/// Node map from nodes to the original nodes.
		/// </summary>
		private MF originalNodes;
		/// <summary>
		/// Map from node label layouts to the original node label layouts.
		/// </summary>
		private JJX originalNodeLabels;
		/// <summary>
		/// Edge map from edges to the original edges.
		/// </summary>
		private IG originalEdges;
		/// <summary>
		/// Map from edge label layouts to the original edge label layouts.
		/// </summary>
		private JJX originalEdgeLabels;
		/// <summary>
		/// Map from original nodes and edges to their copies.
		/// </summary>
		private JJX copies;
		/// <summary>
		/// Original graph.
		/// </summary>
		private OD originalGraph;
		/// <summary>
		/// Layout of the original graph.
		/// </summary>
		private NPL originalLayout;
		/// <summary>
		/// Class implementation of node maps.
		/// </summary>
		private static readonly object nodeMapType;
		/// <summary>
		/// Class implementation of edge maps.
		/// </summary>
		private static readonly object edgeMapType;
		
		/// <summary>
		/// Static initialization.
		/// </summary> 
		static DAL() 
		{
			// A throwaway graph is used only to learn the runtime types of its node and edge maps;
			// both maps are disposed right away.
			Graph graph = new Graph();

			MF nodeMap = graph.NM();
			nodeMapType = nodeMap.GetType();
			graph.LX( nodeMap );

			IG edgeMap = graph.WX();
			edgeMapType = edgeMap.GetType();
			graph.MX( edgeMap );
		}

		/// <summary>
		/// Creates a new instance copying the specified graph.
		/// </summary>
		/// <param name="graph">The original graph.</param>		
		public DAL( WAL graph ) : this( graph, graph ) { }

		/// <summary>
		/// Creates a new instance copying the specified graph and its layout.
		/// </summary>
		/// <param name="graph">The original graph.</param>
		/// <param name="layout">The layout of the original graph.</param>
		public DAL( OD graph, NPL layout ) 
		{
			// All maps must exist before nodes are copied, because CopyNodes and CopyEdges fill
			// them.
			nodeLabelOwners = new XZX();
			edgeLabelOwners = new XZX();
			this.originalGraph = graph;
			this.originalLayout = layout;
			nodeLayouts = NM();
			nodeLabelLayouts = NM();
			edgeLayouts = WX();
			edgeLabelLayouts = WX();
			originalNodes = NM();
			originalEdges = WX();
			originalEdgeLabels = new XZX();
			originalNodeLabels = new XZX();
			copies = new XZX();
			// Nodes must be copied before edges, because HL looks up the copied end nodes in
			// copies.
			CopyNodes( graph );
			CopyEdges( graph );
			CopyDataProviders( graph );
			// These two keys are registered after CopyDataProviders, so they replace any
			// delegating provider set for the same keys.
			KG nl = graph.AL( MTL.W );
			JX ( MTL.W, new NodeDataProvider( this, nl ) );
			KG el = graph.AL( MTL.L );
			JX ( MTL.L, new EdgeDataProvider( this, el ) );
		}

		private void CopyDataProviders( OD graph ) 
		{
			object[] oa = graph.OL;
			for ( int i = 0; i < oa.Length; i++ ) 
			{
				KG nm = graph.AL( oa[i] );
				// Exact type comparison, so subclasses of the graph's own map types end up in the
				// generic branches below.
				if ( nm.GetType() == nodeMapType ) 
				{
					JX ( oa[i], new DelegatingNodeMap( this, (MF)nm ) );
				}
				else if ( nm.GetType() == edgeMapType ) 
				{
					JX ( oa[i], new DelegatingEdgeMap( this, (IG)nm ) );
				}
				else 
				{
					// Writable maps get a delegating map so that writes reach the original; all
					// others are wrapped read-only.
					if ( nm is TG ) 
						JX ( oa[i], new DelegatingDataMap( this, nm ) );
					else 
						JX ( oa[i], new DelegatingDataProvider( this, nm ) );
				}
			}
		}

		private void CopyEdges( OD graph ) 
		{
			ZB nc = graph.JL();
			while ( nc.T )
				HL( nc.Q() );
		}

		/// <summary>
		/// Creates a copy of the given original edge within this graph.
		/// </summary>
		/// <param name="edge">The original edge to copy.</param>
		/// <returns>The new edge. This method never returns null.</returns>
		public virtual WG HL( object edge ) 
		{
			// Both end nodes must already be copied; otherwise the cast lookup returns null.
			YF source = (YF)copies.H( originalGraph.ZL( edge ) );
			YF target = (YF)copies.H( originalGraph.PL( edge ) );
			WG te = HL( source, target );
			originalEdges.D( te, edge );
			copies.V( edge, te );
			// The edge path is copied, so changes to this graph leave the original layout
			// untouched until EJ.
			edgeLayouts.D( te, new FAL ( originalLayout.IX( edge ) ) );
			KOL[] el = originalLayout.VX( edge );
			KOL[] nEl = new KOL[el.Length];
			for ( int i = 0; i < nEl.Length; i++ ) 
			{
				TOL n = new TOL();
				// The label box is copied while model data is shared, and each new label is
				// recorded with its owner and its original for later writing back.
				n.P = new SH( el[i].P );
				n.O = el[i].O;
				n.I = el[i].K;
				n.Q = el[i].Q;
				nEl[i] = n;
				edgeLabelOwners.V( nEl[i], te );
				originalEdgeLabels.V( nEl[i], el[i] );
			}
			edgeLabelLayouts.D( te, nEl );
			return te;
		}

		/// <summary>
		/// Returns the handler used when this graph is copied.
		/// </summary>
		/// <returns>The copy handler.</returns>
		protected override UD.HD TL() 
		{
			// Copying this graph creates elements through IL and HL, so the mappings stay filled.
			return new CopyHandler( this );
		}

		private void CopyNodes( OD graph ) 
		{
			ZB nc = graph.EL();
			while ( nc.T )
				IL( nc.Q() );
		}

		/// <summary>
		/// Creates a copy of the given original node within this graph.
		/// </summary>
		/// <param name="node">The original node to copy.</param>
		/// <returns>The new node. This method never returns null.</returns>
		public virtual YF IL( object node  ) 
		{
			YF te = IL();
			copies.V( node, te );
			originalNodes.D( te, node );
			// The node layout is copied, so the original stays unchanged until EJ.
			nodeLayouts.D( te, new LOL( originalLayout.QX( node ) ) );
			YAL[] wl = originalLayout.HX( node );
			YAL[] nWl = new YAL[wl.Length];
			for ( int i = 0; i < nWl.Length; i++ ) 
			{
				FTL w = new FTL();
				// Each label box is copied, and the new label is recorded with its owner node and
				// with the original label.
				w.P = new SH( wl[i].P );
				w.O = wl[i].O;
				w.K = wl[i].K;
				nWl[i] = w;
				nodeLabelOwners.V( nWl[i], te );
				originalNodeLabels.V( nWl[i], wl[i] );
			}
			nodeLabelLayouts.D( te, nWl );
			return te;
		}
	
		/// <summary>
		/// Brings the nodes and edges of this graph in line with those of
		/// the original graph.
		/// </summary>
		public virtual void MJ() 
		{
			// Nodes are synced first, so edges added in SyncEdges find the copies of their end
			// nodes.
			SyncNodes();
			SyncEdges();
		}
	
		private void SyncEdges() 
		{
			JZX originals = new JZX( MM );
			ZB nc = originalGraph.JL();
			while ( nc.T )
				originals.H( nc.Q() );
			// Copied edges whose original no longer exists are removed.
			for ( OG eL = HM(); eL.F;  eL.U() ) 
			{
				WG pL = eL.JL;
				object n = ZJ( pL );
				if ( originals.Contains( n ) )
					continue;
				CL( pL );
			}
			ZB oc = originals.DL();
			while ( oc.T ) 
			{
				object e = oc.Q();
				WG te = AJ( e );
				// Original edges without a copy, or whose copy has a null D, are copied again.
				if ( te == null || te.D == null ) 
					HL( e );
			}
		}
		
		private void SyncNodes() 
		{
			JZX originals = new JZX( WM );
			ZB nc = originalGraph.EL();
			while ( nc.T )
				originals.H( nc.Q() );
			// Copied nodes whose original no longer exists are removed.
			for ( UG eL = IM(); eL.F; eL.U() ) 
			{
				YF pL = eL.AL;
				object n = JJ( pL );
				if ( originals.Contains( n ) )
					continue;
				VL( pL );
			}
			ZB oc = originals.DL();
			while ( oc.T ) 
			{
				object e = oc.Q();
				YF te = PJ( e );
				// Original nodes without a copy, or whose copy has a null D, are copied again.
				if ( te == null || te.D == null ) 
					IL( e );
			}
		}
		
		/// <summary>
		/// Returns the layout of the given node, creating one if needed.
		/// </summary>
		public override WOL BX( YF node ) 
		{
			// A missing layout is created and stored, so later calls return the same instance;
			// this method never returns null.
			WOL r = (WOL) nodeLayouts.I( node );
			if ( r == null ) 
			{
				r = new LOL();
				nodeLayouts.D( node, r );
			}
			return r;
		}

		/// <summary>
		/// Returns the layout of the given edge, creating one if needed.
		/// </summary>
		public override GAL BX( WG edge ) 
		{
			GAL b = (GAL) edgeLayouts.I( edge );
			if ( b == null ) 
			{
				b = new FAL();
				edgeLayouts.D( edge, b );
			}
			return b;
		}

		/// <summary>
		/// Returns the label layouts of the given node, creating an empty
		/// set if needed.
		/// </summary>
		public override YAL[] SX( YF node ) 
		{
			// A missing label set is stored as an empty array, so callers never get null.
			YAL[] nl = (YAL[]) nodeLabelLayouts.I( node );
			if ( nl == null ) 
			{
				nl = new YAL[ 0 ];
				nodeLabelLayouts.D( node, nl );
			}
			return nl;
		}
	
		/// <summary>
		/// Returns the label layouts of the given edge, creating an empty
		/// set if needed.
		/// </summary>
		public override KOL[] SX( WG edge ) 
		{
			KOL[] el = (KOL[]) edgeLabelLayouts.I( edge );
			if ( el == null ) 
			{
				el = new KOL[ 0 ];
				edgeLabelLayouts.D( edge, el );
			}
			return el;
		}
	
		/// <summary>
		/// Provides a map from node label set entry to its owner node from
		/// which all information can be obtained, if any.
		/// </summary>
		public override YF DX( YAL label ) 
		{
			return (YF) nodeLabelOwners.H( label );
		}
	
		/// <summary>
		/// Provides a map from edge label set entry to its owner edge from
		/// which all information can be obtained, if any.
		/// </summary>
		public override WG DX( KOL label ) 
		{
			return (WG) edgeLabelOwners.H( label );
		}

		/// <summary>
		/// Provides the layout of this graph keyed by the elements of the
		/// original graph.
		/// </summary>
		public virtual NPL XJ 
		{
			get 
			{
				// A new view is returned on every access; it reads through copies, so it always
				// reflects the current layouts.
				return new LayoutView( this );
			}
		}

		/// <summary>
		/// Writes the node layouts, edge layouts and label layouts of this
		/// graph back to the layout of the original graph.
		/// </summary>
		public virtual void EJ() 
		{
			UG sn = IM();
			while ( sn.F ) 
			{
				YF n = sn.AL;
				object nn = originalNodes.I( n );
				WOL nl = (WOL) BX( n );
				if ( nl != null ) 
				{
					// Size is written before position.
					WOL nL = originalLayout.QX( nn );
					nL.Q( nl.O, nl.K );
					nL.T( nl.Z, nl.P ); 
				}
				YAL[] wls = (YAL[]) SX( n );
				if ( wls != null ) 
				{
					YAL[] nWls = originalLayout.HX( nn );
					// Loops over the original labels, so this graph's array must be at least as
					// long; a node whose label set was empty here but not in the original runs
					// past its end.
					for ( int i = 0; i < nWls.Length; i++ ) 
					{
						nWls[i].O = wls[i].O;
						nWls[i].P.EM( wls[i].P );
					}
				}
				sn.U();
			}
			for ( OG en = HM(); en.F; en.U() ) 
			{
				WG e = en.JL;
				object ne = originalEdges.I( e );
				GAL b = (GAL) BX( e );
				if ( b != null ) 
				{
					GAL nb = originalLayout.IX( ne );
					nb.T = b.T; nb.Q = b.Q;
					// With equal point counts the points are overwritten in place; otherwise the
					// original list is cleared and rebuilt.
					if ( nb.J() == b.J() ) 
					{
						for ( int i = 0; i < b.J(); i++ ) 
						{
							DH pos = b.Z( i );
							nb.P( i, pos.J, pos.Z );
						}
					}
					else 
					{
						nb.K();
						for ( int i = 0; i < b.J(); i++ ) 
						{
							DH pos = b.Z( i );
							nb.O( pos.J, pos.Z );
						}
					}
				}

				KOL[] el = SX( e );
				if ( el != null ) 
				{
					KOL[] nEl = originalLayout.VX( ne );
					// Same length rule as for node labels: the original edge's labels drive the
					// loop.
					for ( int i = 0; i < nEl.Length; i++ ) 
					{
						nEl[i].O = el[i].O;
						nEl[i].P.EM( el[i].P );
					}						
				}
			}
		}

		//- more specific delegation mapping handling ------------------------ 
		
		/// <summary>
		/// Finds the original node of the given node, if any.
		/// </summary>
		/// <param name="node">Specifies the node for which the original
		/// should be retrieved.</param>
		/// <returns>The original node of the specified node.</returns>
		public virtual object JJ( YF node ) 
		{
			return originalNodes.I( node );
		}
	
		/// <summary>
		/// Finds the original edge of the given edge, if any.
		/// </summary>
		/// <param name="edge">Specifies the edge for which the original
		/// should be retrieved.</param>
		/// <returns>The original edge of the specified edge.</returns>
		public virtual object ZJ( WG edge ) 
		{
			return originalEdges.I( edge );
		}
	
		/// <summary>
		/// Finds the node for the given original node, if any.
		/// </summary>
		/// <param name="original">Specifies the original node for which the
		/// node should be retrieved.</param>
		/// <returns>The node for the specified original node.</returns>
		public virtual YF PJ( object original ) 
		{
			return (YF) copies.H( original );
		}
	
		/// <summary>
		/// Finds the edge for the given original edge, if any.
		/// </summary>
		/// <param name="original">Specifies the original edge for which the
		/// edge should be retrieved.</param>
		/// <returns>The edge for the specified original edge.</returns>
		public virtual WG AJ( object original ) 
		{
			return (WG) copies.H( original );
		}

		/// <summary>
		/// Gets the original graph.
		/// </summary>
		public virtual OD OJ 
		{
			get 
			{
				return originalGraph;
			}
		}

		/// <summary>
		/// Gets the layout of the original graph.
		/// </summary>
		public virtual NPL KJ 
		{
			get 
			{
				return originalLayout;
			}
		}
		
		//- private classes ------------------------------------------------

		/// <summary>
		/// Wraps a source map of the original graph so that it answers
		/// requests for nodes of this graph.
		/// </summary>
		private sealed class NodeDataProvider : CV 
		{
			private readonly KG source;
			private readonly DAL graph;
			
			public NodeDataProvider( DAL graph, KG source ) 
			{
				this.graph = graph;
				this.source = source;
			}

			public override object I( object key ) 
			{
				if ( key is YF ) 
				{
					object o = graph.originalNodes.I( key );
					if ( o == null ) return null;
					// Without a source map the original node itself is returned.
					if ( source == null ) return o;
					return source.I( o );
				}
				return null;
			}
		}
		/// <summary>
		/// Wraps a source map of the original graph so that it answers
		/// requests for edges of this graph.
		/// </summary>
		private sealed class EdgeDataProvider : CV 
		{
			private readonly KG source;
			private readonly DAL graph;
			
			public EdgeDataProvider( DAL graph, KG source ) 
			{
				this.graph = graph;
				this.source = source;
			}

			public override object I( object key ) 
			{
				if ( key is WG ) 
				{
					object o = graph.originalEdges.I( key );
					if ( o == null ) return null;
					// Without a source map the original edge itself is returned.
					if ( source == null ) return o;
					return source.I( o );
				}
				return null;
			}
		}

		/// <summary>
		/// Copy handler returned by TL().
		/// </summary>
		private sealed class CopyHandler : UD.HD 
		{
			private readonly DAL graph;

			public CopyHandler( DAL graph ) 
			{
				this.graph = graph;
			}
			
			public YF K( zaldaNia.jalsaTro.Algorithms.Graph targetGraph , YF node ) 
			{
				return targetGraph.IL();
			}

			public WG T( zaldaNia.jalsaTro.Algorithms.Graph targetGraph , YF source, YF target, WG edge )  
			{
				return targetGraph.HL( source, target );
			}
			
			public zaldaNia.jalsaTro.Algorithms.Graph Q() 
			{
				// Copies go into a new DAL built over a fresh LAL, so the copy keeps its own
				// mappings.
				return new DAL( new LAL() );
			}

			public void I( zaldaNia.jalsaTro.Algorithms.Graph sourceGraph, zaldaNia.jalsaTro.Algorithms.Graph targetGraph )  { }

			public void H( zaldaNia.jalsaTro.Algorithms.Graph sourceGraph, zaldaNia.jalsaTro.Algorithms.Graph targetGraph, JJX nodeMap, JJX edgeMap )  { }
		}

		/// <summary>
		/// Base class for some generic data maps that simply delegate to their 
		/// source data map.
		/// </summary>		 
		internal class DelegatingDataProvider : KG 
		{
			/// <summary>
			/// The delegated source data map.
			/// </summary>
			internal KG source;
			private readonly DAL graph;
		
			internal DelegatingDataProvider( DAL graph, KG source ) 
			{
				this.graph = graph;
				this.source = source;
			}

			public virtual object I( object key ) 
			{
				object e = MapToOriginal( key );
				// Keys with no original give null, 0, 0d or false instead of querying the source.
				return e == null ? e : source.I( e );
			}
		
			public virtual int S( object key ) 
			{
				object e = MapToOriginal( key );
				return e == null ? 0 : source.S( e );
			}
		
			public virtual double V( object key ) 
			{
				object e = MapToOriginal( key );
				return e == null ? 0d : source.V( e );
			}
		
			public virtual bool H( object key ) 
			{
				object e = MapToOriginal( key );
				return e == null ? false : source.H( e );
			}

			internal virtual object MapToOriginal( object key ) 
			{
				if ( key is YF ) return graph.originalNodes.I( key );
				if ( key is YAL ) return graph.originalNodeLabels.H( key );
				if ( key is WG ) return graph.originalEdges.I( key  );
				if ( key is KOL ) return graph.originalEdgeLabels.H( key );
				// Keys that are not graph elements of this graph are passed through unchanged.
				return key;
			}
		}

		internal class DelegatingDataMap : DelegatingDataProvider, TG 
		{
			/// <summary>
			/// The delegated source data map.
			/// </summary>
			internal TG writableSource;
			private readonly DAL graph;
		
			internal DelegatingDataMap( DAL graph, KG source )  : base( graph, source ) 
			{
				this.graph = graph;
				writableSource = (TG) source;
			}
		
			public virtual void D( object key, object value ) 
			{
				object e = MapToOriginal( key );
				// Writes for keys with no original are dropped without notice.
				if ( e != null ) writableSource.D( e, value );
			}

			public virtual void U( object key, int value ) 
			{
				object e = MapToOriginal( key );
				if ( e != null ) writableSource.U( e, value );
			}

			public virtual void F( object key, double value ) 
			{
				object e = MapToOriginal( key );
				if ( e != null ) writableSource.F( e, value );
			}

			public virtual void G( object key, bool value ) 
			{
				 object e = MapToOriginal( key );
				 if ( e != null ) writableSource.G( e, value );
			}
		}

		/// <summary>
		/// Implements a node map delegating to a node map of the original graph.
		/// </summary>
		internal class DelegatingNodeMap : DelegatingDataMap 
		{
			private readonly DAL graph;
			
			internal DelegatingNodeMap( DAL graph, MF source ) : base ( graph, source ) 
			{
				this.graph = graph;
			}
			
			internal override object MapToOriginal( object key ) 
			{
				// Only nodes map to originals; every other key gives null, so its writes are
				// ignored.
				return key is YF ? graph.originalNodes.I( key ) : null;
			}
		}

		/// <summary>
		/// Implements an edge map delegating to an edge map of the original graph.
		/// </summary>
		internal class DelegatingEdgeMap : DelegatingDataMap 
		{
			private readonly DAL graph;
			
			internal DelegatingEdgeMap( DAL graph, IG source ) : base ( graph, source ) 
			{
				this.graph = graph;
			}

			internal override object MapToOriginal( object key ) 
			{
				// Only edges map to originals; every other key gives null.
				return key is WG ? graph.originalEdges.I( key ) : null;
			}
		}
		
		/// <summary>
		/// Layout of this graph keyed by the elements of the original graph.
		/// </summary>
		private sealed class LayoutView : NPL 
		{
			private readonly DAL graph;
			
			public LayoutView( DAL graph ) 
			{
				this.graph = graph;
			}

			public WOL QX( object node ) 
			{
				// Original elements with no copy pass null to BX, which then stores a layout under
				// a null key.
				return graph.BX( (YF) graph.copies.H( node ) );
			}

			public GAL IX( object edge ) 
			{
				return graph.BX( (WG) graph.copies.H( edge ) );
			}

			public YAL[] HX( object node ) 
			{
				return graph.SX( (YF) graph.copies.H( node ) );
			}
		
			public KOL[] VX( object edge ) 
			{
				return graph.SX( (WG) graph.copies.H( edge ) );
			}
			
			public EV CX() 
			{
				return graph.CX();
			}
		}
	}
}
