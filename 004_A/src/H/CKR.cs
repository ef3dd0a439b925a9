/*
 * Splits a node's children into two groups. Children whose targets are marked in the graph map
 * under E stay with the node, and innerPlacer lays out the node. The others are moved under a
 * temporary dummy node that childPlacer lays out. AssistantHandler.Pe builds the dummy and moves
 * those edges; vr moves them back, prefixes their points with the dummy edge's path and removes
 * the dummy. x stores the maps and graph in the base fields before delegating to innerPlacer, and
 * the b setter passes its value on to innerPlacer as well.
 */
using System;
using System.Collections;

namespace H {
public class CKR : CKV {
  private Ix childPlacer;
  private CKd innerPlacer;

   /// <summary>
   /// The default mode is CKV.KNM.J.
   /// </summary>
   public CKR() : this(CKV.KNM.J) {}
  public CKR( CKV.KNM mode ) : base( mode ) {
    innerPlacer = new CKd( mode );
    // childPlacer gets the same mode, and after construction N is set and F changed to KNF.h.
    childPlacer = new CKn( mode , CKV.KNF.V );
    ((CKn)childPlacer).N = true;
    ((CKn)childPlacer).F = CKV.KNF.h;
  }

    protected override sbyte Ih( Ya a ) {
        throw new InvalidOperationException("Should not be called");
    }
 
    public override void vD( Ya children , Ua layoutData ) {
        innerPlacer.vD( children , layoutData );
    }

    protected virtual Ij.QJ X( Ya a ) {
        return (Ij.QJ)btm.D( a );
    }

    /// <summary>
    /// Returns no handler when node.Y is zero. Otherwise each call returns a new AssistantHandler
    /// bound to this placer, the graph and the node.
    /// </summary>
    public override IB Pu( Ij a , Ys graph , Ya node ) {
        if ( node.Y == 0 ) {
            return null;
        }
        return new AssistantHandler( this , graph , node );
    }

    /// <summary>
    /// Only the setter is overridden. It passes the value to innerPlacer as well, but not to
    /// childPlacer.
    /// </summary>
    public override double b {
      set {
        base.b = value;
        innerPlacer.b = value;
      }
    }

    /// <summary>
    /// For zero node.Y the stored bounds are returned unchanged. Otherwise the maps and graph go
    /// into the base fields and btn is replaced. graph.n is then called on the first edge that is
    /// not an assistant, and innerPlacer does the layout.
    /// </summary>
    public override Ij.QJ x( YM boundsMap , YM auxMap , Ys graph , Ya node , Io direction ) {
        if ( node.Y == 0 ) {
            return (Ij.QJ)boundsMap.D( node );
        }
        btm = boundsMap;
        btl = auxMap;
        btj = graph;
        btn = new YE();
        YC edge = FindNonAssistantEdge( graph , node );
        graph.n( edge , edge.J , edge.J.p , YW.Q , edge.R , null , YW.p );
        return innerPlacer.x( boundsMap , auxMap , graph , node , direction );
    }

    /// <summary>
    /// Returns the first child edge whose target is not in the assistants map; with no map the
    /// first child edge wins. Throws when every child edge is an assistant or the node has none.
    /// </summary>
    private static YC FindNonAssistantEdge( Ys graph , Ya node ) {
        YM assistants = graph.PF( E );
        for ( YC edge = node.u ; edge != null ; edge = edge.k ) {
            if ( assistants == null || !assistants.Pk( edge.R ) ) {
                return edge;
            }
        }
        throw new InvalidOperationException("No edge found that is *not* an assistant");
    }

    protected override CKK bA( Ya a , sbyte c ) {
        throw new InvalidOperationException("Should not be called");
    }

    public virtual Ix u {
      get  {
        return childPlacer;
      }
      set {
        childPlacer = value;
      }
    }

    public override IComparer sh() {
      return null;
    }

  /// <summary>
  /// The key passed to graph.PF, both in FindNonAssistantEdge and in the handler.
  /// </summary>
  public static readonly object E = "y.layout.tree.AssistantPlacer.ASSISTANT_DPKEY";

    private sealed class AssistantHandler : IB
    {
        internal readonly CKl dummyInfo;
        private readonly Ys graph;
        private readonly Ya parent;
        private YC dummyEdge;
        private readonly CKR owner;

        internal AssistantHandler( CKR owner , Ys graph , Ya parent )
        {
            this.owner = owner;
            dummyInfo = new CKl();
            this.graph = graph;
            this.parent = parent;
        }

        /// <summary>
        /// Children are moved in comparator order when comparatorMap has a comparator for the
        /// parent, and in edge-list order otherwise. nextChild is read before each move, since the
        /// moved edge's k link may change. The dummy edge is created after the moves, and the dummy
        /// is assigned owner.childPlacer in placerMap.
        /// </summary>
        public void Pe( Ua placerMap , Ua extraMap , Ua comparatorMap ) {
            Ya dummy = graph.H();
            Yl dummyLayout = graph.Pc( dummy );
            dummyLayout.D( 1d , 1d );
            dummyLayout.r( 0d , 0d );
            extraMap.I( dummy , dummyInfo );
            YM assistants = graph.PF( CKR.E );
            if ( parent.Y > 0 ) {
                IComparer comparer = (IComparer)comparatorMap.D( parent );
                if ( comparer == null ) {
                    YC child = parent.u;
                    while ( child != null ) {
                        YC nextChild = child.k;
                        if ( assistants == null || !assistants.Pk( child.R ) ) {
                            graph.t( child , dummy , child.R );
                        }
                        child = nextChild;
                    }
                } else {
                    YP sortedChildren = new YP();
                    for ( YC child = parent.u ; child != null ; child = child.k ) {
                        if ( assistants == null || !assistants.Pk( child.R ) ) {
                            sortedChildren.Add( child );
                        }
                    }
                    sortedChildren.p( comparer );
                    for ( YU iterator = sortedChildren.f() ; iterator.g ; iterator.e() ) {
                        graph.t( iterator.v , dummy , iterator.v.R );
                    }
                }
            }
            dummyEdge = graph.Q( parent , dummy );
            placerMap.I( dummy , owner.childPlacer );
        }

        /// <summary>
        /// Needs the dummyEdge set by Pe; before Pe it throws NullReferenceException. Each child
        /// edge gets the dummy edge's points plus the point graph.p gives for the dummy, followed
        /// by its own points. It also takes the dummy edge's port through graph.N, and then the
        /// dummy is removed.
        /// </summary>
        public void vr()
        {
            Ya dummy = dummyEdge.R;
            CG port = graph.U( dummyEdge );
            Cf path = graph.B( dummyEdge );
            path.Add( graph.p( dummy ) );
            YC child = dummy.u;
            while ( child != null ) {
                YC nextChild = child.k;
                graph.t( child , parent , child.R );
                Cf points = new Cf( (CY)path );
                points.k( (CY)graph.B( child ) );
                graph.h( child , points );
                graph.N( child , port );
                child = nextChild;
            }
            ((zaldaNia.jalsaTro.Algorithms.Graph)graph).S( dummy );
        }
    }
}
}
