/*
 * Runs a staged layout over graph m. Phase 1 layers a KYu view with the KKc, unless a preset graph
 * was supplied. Phase 2 can orient that view and then sequences it on a Kwp helper graph. Phase 3
 * derives minimum edge lengths from per-edge Kpa constraints, then runs the KKH placer and the
 * optional KKJ router, and ends with teardown. The parts are given in beforehand through the
 * overloaded a setters. A new KwK collects timings and counts on each run, and
 * AlgorithmAbortedException.F is checked between phases.
 */
namespace W {
internal sealed class KKs : rY { protected KYu presetGraph ; protected bool usePresetGraph ;
protected bool secondHelperEnabled ; protected bool firstHelperEnabled ; protected bool routerEnabled ; protected bool markingEnabled ;
protected int gridSize ; protected KKc layerer ; protected KKi sequencer ; protected KKH placer ;
protected KKe orienter ; protected KKJ router ; protected ro options ; private KYp portInfo ; private
KwK statistics ; private Ko timer ; private Kpa defaultConstraint ; public void a ( Kpa m ) { defaultConstraint = m ; }
public void a ( KYu m ) { presetGraph = m ; } public void a ( KYp m ) { portInfo = m ; } public
int l ( ) { return gridSize ; } public void a ( int m ) { options . y = m ; gridSize = m ; }
public bool b ( ) { return secondHelperEnabled ; } public void d ( bool m ) { secondHelperEnabled = m ; } public
bool c ( ) { return firstHelperEnabled ; } public void c ( bool m ) { firstHelperEnabled = m ; } public bool k ( ) {
return routerEnabled ; } public void a ( bool m ) { routerEnabled = m ; } public bool f ( ) { return markingEnabled ; }
public void e ( bool m ) { markingEnabled = m ; } public void b ( bool m ) { usePresetGraph = m ; } public
KKc i ( ) { return layerer ; } public void a ( KKc m ) { layerer = m ; } public KKi h ( ) {
return sequencer ; } public void a ( KKi m ) { sequencer = m ; } public KKH g ( ) { return placer ;
} public void a ( KKH m ) { placer = m ; } public KKe d ( ) { return orienter ; } public void a
( KKe m ) { orienter = m ; } public KKJ e ( ) { return router ; } public void a ( KKJ m ) { router =
m ; } public KwK j ( ) { return statistics ; } public override bool Yb ( sv m ) { return
true ; } private bool HasDefaultPlacer ( ) { bool m = false ; if ( g ( ) is KKl && ( ( KKl ) g ( ) )
. d ( ) == 0 ) m = true ; return m ; } protected override void pE ( HJ m , object
o ) { } protected override void pb ( HJ m , object o ) { } private Kpa GetConstraint ( Kz edge ,
Kwp helperGraph ) { KYu original = ( KYu ) helperGraph . o ( ) ; Kz source = original . mm ( edge ) ? original . km ( original
. v ( edge ) ) : original . km ( edge ) ; if ( source != null && edge . y != null ) { Kg constraints = edge . y
. Hj ( KpJ . brs ) ; if ( constraints != null && constraints . D ( source ) != null ) return ( Kpa ) constraints . D
( source ) ; } return defaultConstraint ; }
public override void YV ( sv m ) { sY . I ( this , 1 ,
"---->> Starting Layout algorithm:" ) ; statistics = new KwK ( ) ; Ko o = new Ko ( ) ;
// Map counts are logged at the start and again after each phase.
LogMapCounts ( m ) ;
// A graph without edges only gets its first node set to the origin, one without nodes nothing,
// and no phase runs.
if ( m . M == 0 ) { if ( ( ( zaldaNia . jalsaTro . Algorithms . Graph ) m ) . J > 0 ) m . l ( m . S ( ) . I , 0d , 0d ) ; return ; }
// The edge list is copied before any phase changes the graph. The copy goes to a KYf router after
// orientation.
se edges = new se ( m . A ( ) ) ;
// A preset graph is used as it is and skips the layering and helper steps below.
KYu layoutGraph = usePresetGraph ? presetGraph : new KYu ( m ) ;
KfK marker = new KfK ( ) ;
if ( f ( ) && HasDefaultPlacer ( ) ) marker . js ( m , gridSize ) ;
if ( k ( ) ) { Kg portMap = m . Hj ( wJ . V ) ; if ( portMap != null ) router . ps ( layoutGraph , portMap , gridSize ) ; }
zaldaNia . jalsaTro . Algorithms . AlgorithmAbortedException . F ( "before phase 1" ) ;
KXs firstHelper = new KXs ( ) ;
KXc secondHelper = new KXc ( ) ;
secondHelper . a ( ( double ) gridSize ) ;
if ( ! usePresetGraph ) {
if ( firstHelperEnabled ) firstHelper . a ( ( zaldaNia . jalsaTro . Algorithms . Graph ) m ) ;
if ( secondHelperEnabled ) secondHelper . a ( ( zaldaNia . jalsaTro . Algorithms . Graph ) m ) ;
timer . u ( ) ;
// After the helpers run, edges are counted again, so XV runs only if edges remain.
layerer . e4 ( layoutGraph ) ;
if ( m . M != 0 ) layerer . XV ( ) ;
statistics . S = ( int ) timer . c ( ) ;
statistics . aa = layoutGraph . J ( ) ;
LogMapCounts ( m ) ;
}
zaldaNia . jalsaTro . Algorithms . AlgorithmAbortedException . F ( "before phase 2" ) ;
if ( orienter != null ) {
// The oriented graph from u() replaces layoutGraph, and every later step works on it.
orienter . t ( gridSize ) ; orienter . s ( layoutGraph ) ; orienter . XR ( ) ; layoutGraph = orienter . u ( ) ;
if ( router is KYf ) { Kg portMap = m . Hj ( wJ . V ) ; if ( portMap != null ) ( ( KYf ) router ) . I ( portInfo , layoutGraph , portMap , edges ) ; }
}
Kwp helperGraph = new Kwp ( layoutGraph ) ;
timer . u ( ) ;
sequencer . b0 ( helperGraph ) ;
// b0 is always called, but Xk is skipped when the helper graph has no edges.
if ( helperGraph . p ( ) . M != 0 ) sequencer . Xk ( ) ;
statistics . O = ( int ) timer . c ( ) ;
if ( ! usePresetGraph ) {
// The helpers now run on the helper graph in the reverse of their first-phase order.
if ( secondHelperEnabled ) { secondHelper . a ( helperGraph ) ; secondHelper . r ( ) ; }
if ( firstHelperEnabled ) { firstHelper . a ( helperGraph ) ; firstHelper . v ( ) ; }
}
statistics . aS = sequencer . b1 ( ) ;
LogMapCounts ( m ) ;
zaldaNia . jalsaTro . Algorithms . AlgorithmAbortedException . F ( "before phase 3" ) ;
Kz [ ] allEdges = helperGraph . p ( ) . g ( ) ;
for ( int index = 0 ; index < allEdges . Length ; index ++ ) { Kz edge = allEdges [ index ] ; if ( ! helperGraph . A ( edge ) ) helperGraph . WU ( edge ) ; }
sv helper = ( sv ) helperGraph . p ( ) ;
sp constraintMap = cJ . g ( ) ;
sK cursor = helper . A ( ) ;
while ( cursor . W ) { Kz edge = cursor . D ;
// Only edges for which helperGraph.A is false get an entry, and only when a constraint exists. The
// entry holds constraint.B().
if ( ! helperGraph . A ( edge ) ) { Kpa constraint = GetConstraint ( edge , helperGraph ) ; if ( constraint != null ) constraintMap . V ( edge , constraint . B ( ) ) ; }
cursor . V ( ) ; }
if ( k ( ) ) { router . a ( constraintMap ) ; router . a ( helperGraph ) ; router . XG ( ) ; }
sK lengthCursor = helper . A ( ) ;
while ( lengthCursor . W ) { Kz edge = lengthCursor . D ;
if ( ! helperGraph . A ( edge ) ) {
Kpa constraint = ( Kpa ) constraintMap . D ( edge ) ;
if ( constraint != null ) {
int adjacentExtent = ComputeAdjacentExtent ( edge , helper , helperGraph ) ;
// Example: adjacentExtent 20, constraint.S 30 and gridSize 10 give 5 before Kw.O and sf.Ce are
// applied.
int minLength = sf . Ce ( Kw . O ( ( adjacentExtent + constraint . S ) / gridSize , 766 , 662 ) ) ;
int sourceLength = sf . Ce ( Kw . O ( ( adjacentExtent + constraint . O ) / gridSize , 773 , 877 ) ) ;
int targetLength = sf . Ce ( Kw . O ( ( adjacentExtent + constraint . C ) / gridSize , 971 , 931 ) ) ;
int bothLength = sf . Ce ( Kw . O ( ( adjacentExtent + constraint . C + constraint . O ) / gridSize , 334 , 294 ) ) ;
int length = Hz . Xf . f ( minLength , helperGraph . ik ( edge ) , 193 , 226 ) ;
bool sourceFixed = IsFixed ( edge . F , helperGraph ) ;
bool targetFixed = IsFixed ( edge . j , helperGraph ) ;
// In this else-chain, both ends fixed with a length already at bothLength still falls through to
// the source check. Example: length 6, bothLength 5, sourceLength 7 gives 7.
if ( sourceFixed && targetFixed && length < bothLength ) length = bothLength ;
else if ( sourceFixed && length < sourceLength ) length = sourceLength ;
else if ( targetFixed && length < targetLength ) length = targetLength ;
helperGraph . YD ( edge , length ) ;
// The counterpart edge from ij gets the same length, so the two stay equal.
helperGraph . YD ( helperGraph . ij ( edge ) , length ) ;
}
}
lengthCursor . V ( ) ; }
// The placer is given the grid, helper graph and statistics before XT runs.
timer . u ( ) ; HM . M ( m ) ; placer . ae ( gridSize ) ; placer . ad ( helperGraph ) ; placer . af ( statistics ) ; placer . XT ( ) ;
statistics . C = ( int ) timer . c ( ) ;
if ( k ( ) ) { router . a ( marker ) ; helperGraph . kk ( ) ; router . v ( ) ; }
if ( orienter != null ) orienter . Xa ( ) ;
if ( routerEnabled ) router . r ( ) ;
// Teardown follows the setup: helperGraph.kQ for a preset graph, otherwise layerer.Xi.
if ( usePresetGraph ) helperGraph . kQ ( ) ; else layerer . Xi ( ) ;
helperGraph . ks ( ) ; LogMapCounts ( m ) ;
if ( f ( ) ) marker . S ( ) ;
if ( layerer is KKf ) { KKf layered = ( KKf ) layerer ; statistics . J = layered . b ( ) ; statistics . N = layered . g ( ) ; statistics . v = layered . h ( ) ; }
statistics . y = ( int ) o . c ( ) ; sY . I ( this , 1 , "---> Total running time of the algorithm: " + o ) ;
sY . I ( this , 1 , "<<---- Leaving algorithm" ) ; } private
bool IsFixed ( sH m , Kwp o ) { if ( o . ib ( m ) ) return true ; return i ( ) is KYe && ( ( KYe ) i ( ) ) . d ( ) . ks ( m ) ; }
/// <summary>
/// For each end that ii accepts, half the size of each neighbour reached by another edge and
/// accepted by ib is added. The width r counts for KwM n or U, otherwise the height c. The sum is
/// truncated at each step: widths 15 and 21 give 7, then 17.
/// </summary>
private int ComputeAdjacentExtent ( Kz m , sv o , Kwp p ) { int q = 0 ; if ( p . ii ( m
. F ) ) { sK t = m . F . JJ ( ) ; while ( t . W ) { Kz z = t . D ; sH aa = z . j ; if ( z
!= m && p . ib ( aa ) ) { KwM ab = p . S ( z ) ; bool ac = KwM . n .
im ( ab ) || KwM . U . im ( ab ) ; q = ( int ) ( q + ( ac ? o . r ( aa ) * 0.5 : o . c ( aa ) *
0.5 ) ) ; } t . V ( ) ; } } if ( p . ii ( m . j ) ) { sK ad = m . j . Jl ( ) ; while ( ad . W )
{ Kz ae = ad . D ; sH af = ae . F ; if ( ae != m && p . ib ( af ) ) { KwM ag = p . S (
ae ) ; bool ah = KwM . n . im ( ag ) || KwM . U . im ( ag ) ; q = ( int ) ( q + ( ah ? o . r ( af
) * 0.5 : o . c ( af ) * 0.5 ) ) ; } ad . V ( ) ; } } return q ; } private void LogMapCounts ( zaldaNia . jalsaTro . Algorithms . Graph m
) { sY . C ( this , "Node Map Count: " + m . k . Length ) ; sY . C ( this , "Edge Map Count: " + m . R . Length ) ; } }
}
