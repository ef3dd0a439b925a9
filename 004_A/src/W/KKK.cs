/*
 * Lays out a graph that must be a tree. It first checks the tree shape, takes the edges from Bw.I
 * aside and builds a KKa over the graph. A bottom-up Measure pass then records a NodeInfo box for
 * every node, and a top-down Place pass sets node positions and edge bends from those boxes.
 * Finally the edges taken aside are handed back to the graph. D, tree and nodeInfo are set at the
 * start of YV and shared by every helper, so Measure and Place are only valid inside a YV call.
 * Placement and routing can be set per node through graph maps keyed bst and bsw.
 */
using System ;
namespace W {
public class KKK : rY { public static readonly object Q ; public static readonly
object bst ; public static readonly object bsu ; public static readonly object J ;
public static readonly object bsv ; public static readonly object B ; public static
readonly object bsw ; public static readonly object L ; public static readonly object O
; private si nodeInfo ; private KKa tree ; protected sv D ; private double horizontalDistance ;
private double verticalDistance ; private double portOffset ; private double aspectRatio ;
private object rootPlacement ; private object routingPolicy ; private double spacing ;
internal System . Collections . IComparer F ;
/// <summary>
/// bst, bsw and Q serve as keys for graph maps. The other objects are values that placement and
/// routing settings are compared against.
/// </summary>
static KKK ( ) { Q = ( "y.layout.tree.ARTreeLayouter.RATIO" ) ; bst = (
"y.layout.tree.ARTreeLayouter.ROOT_PLACEMENT" ) ; bsu = (
"y.layout.tree.ARTreeLayouter.PLACEMENT_TOP" ) ; J = (
"y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER" ) ; bsv = (
"y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_SIDE" ) ; B = (
"y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_TOP" ) ; bsw = (
"y.layout.tree.ARTreeLayouter.ROUTING_POLICY" ) ; L = (
"y.layout.tree.ARTreeLayouter.ROUTING_HORIZONTAL" ) ; O = (
"y.layout.tree.ARTreeLayouter.ROUTING_VERTICAL" ) ; }
public virtual double k { get { return horizontalDistance ; } set { this . horizontalDistance = value ; } }
public virtual double j { get { return verticalDistance ; } set { this . verticalDistance = value ; } }
public override void YV ( sv graph ) {
// Yb runs this same check, so callers can test a graph before calling YV instead of catching the
// exception.
if ( ! Bw . x ( ( zaldaNia . jalsaTro . Algorithms . Graph ) graph ) ) throw new zaldaNia . jalsaTro . Algorithms . InvalidGraphStructureException ( "Graph is not a tree" ) ;
HM . M ( graph ) ;
D = graph ;
// After placement this list is drained: each edge's path goes to HM.g and the edge is then passed
// to graph.K.
se hiddenEdges = Bw . I ( ( zaldaNia . jalsaTro . Algorithms . Graph ) graph ) ;
tree = new KKa ( graph ) ;
sH root = tree . b ( ) ;
// The map is given back through graph.OJ once placing is done, so NodeInfo lookups work only
// between these two lines.
nodeInfo = graph . Jh ( ) ;
// Measure must run first, because Place casts nodeInfo.D(node) to the NodeInfo that Measure
// stored.
Measure ( root ) ;
Place ( root ) ;
graph . OJ ( nodeInfo ) ;
while ( ! ( ( KY ) hiddenEdges ) . h ) { Kz edge = hiddenEdges . o ( ) ; HM . g ( graph . Hl ( edge ) ) ; graph . K ( edge ) ; }
HM . F ( graph ) ; }
public override bool Yb ( sv graph ) { return Bw . x ( ( zaldaNia . jalsaTro . Algorithms . Graph ) graph ) ; }
/// <summary>
/// A per-node value in the Q map is used only if it is IConvertible. A null, a missing map or any
/// other type falls back to property c.
/// </summary>
protected virtual double q ( sH node ) { Kg ratios = D . Hj ( Q ) ; if ( ratios != null ) { object value = ratios . D ( node ) ;
if ( value is IConvertible ) return sf . B ( ( IConvertible ) value ) ; } return c ; }
/// <summary>
/// Recursive and post-order: the NodeInfo is stored before the children are measured. A leaf's box
/// is simply its own width and height.
/// </summary>
private KKK . NodeInfo Measure ( sH node ) { KKK . NodeInfo info = new KKK . NodeInfo ( ) ;
nodeInfo . V ( node , info ) ;
if ( tree . N ( node ) ) { info . width = D . r ( node ) ; info . height = D . c ( node ) ; return info ; }
object placement = jc ( node ) ;
object routing = M ( ( object ) node ) ;
sc children = node . Jt ( ) ;
// Recursion depth equals tree depth. childCount decides later whether spacing or verticalDistance
// separates a node from its children.
while ( children . W ) { sH child = children . I ; info . childCount ++ ; Measure ( child ) ; children . V ( ) ; }
// J and R of the returned KQ are read as the width and height of the children's block.
KQ area = null ; area = y ( node , q ( node ) ) ;
if ( Ke . v ( bsu , placement , 408 , 439 ) ) {
// With bsu, children sit below the node. Example: node height 30, spacing 10 and R 100 give a
// height of 30 + 20 + 100 = 150.
info . height = D . c ( node ) + 2d * spacing + area . R ;
info . width = Qf . aI . m ( D . r ( node ) , area . J , 'Ϡ' , 910 ) ;
} else {
double nodeWidth = D . r ( node ) ;
double nodeHeight = D . c ( node ) ;
// The two sizes are compared only for placement J, to choose between children below the node and
// children stacked beside it.
double sideArea = Qf . aI . m ( nodeWidth , area . J + 2d * spacing , 'ɩ' , 519 ) * ( nodeHeight + area . R + 2d * spacing ) ;
double topArea = ( nodeWidth + 2d * spacing + area . J ) * Qf . aI . m ( nodeHeight , area . R + 2d * spacing , 'ţ' , 269 ) ;
double height ;
// Example: spacing 10 and R 60 give 80 when there are several children or L routing. A single
// child with verticalDistance 25 gives 85.
if ( info . childCount > 1 || Ke . v ( L , routing , 750 , 705 ) ) { height = 2d * spacing + area . R ; } else { height = verticalDistance + area . R ; }
double width ;
if ( J . Equals ( placement ) ) {
// The smaller of the two sizes wins. When sideArea is smaller, the children go under the node, so
// nodeHeight is added to the height.
if ( sideArea < topArea ) {
height += nodeHeight ;
if ( spacing < nodeWidth ) { width = Qf . aI . m ( nodeWidth , area . J + 2d * spacing , '(' , 70 ) ; }
else { width = Math . Max ( nodeWidth , area . J + spacing + nodeWidth ) ; }
} else {
// Place and the edge router read stacked to put children to the right of the node and to route
// edges from its side.
info . stacked = true ;
height = Qf . aI . m ( height , nodeHeight , 'ǜ' , 434 ) ;
// Example: nodeWidth 40, J 100 and spacing 10 give a width of 160.
width = nodeWidth + area . J + 2d * spacing ;
}
} else if ( Ke . v ( bsv , placement , 50 , 29 ) ) {
info . stacked = true ;
height = Qf . aI . m ( height , nodeHeight , 'ί' , 961 ) ;
width = nodeWidth + area . J + 2d * spacing ;
} else {
height += nodeHeight ;
if ( spacing < nodeWidth ) { width = Qf . aI . m ( nodeWidth , area . J + 2d * spacing , '\u0084' , 234 ) ; }
else { width = Qf . aI . m ( nodeWidth , area . J + spacing + nodeWidth , 'ϸ' , 918 ) ; }
}
info . width = width ; info . height = height ;
}
// Place reads childArea back, for example to centre the block under a bsu node.
info . childArea = area ;
return info ; }
/// <summary>
/// The sort with F is applied to the node's children before the cursor is returned.
/// </summary>
protected virtual sc GetChildCursor ( sH node ) { if ( F != null ) node . u ( F ) ; return node . Jt ( ) ; }
public virtual System . Collections . IComparer p { get { return F ; } set { this . F = value ;
} }
/// <summary>
/// Children are positioned from this node's current coordinates, so the root keeps whatever
/// position the graph already gives it.
/// </summary>
private void Place ( sH node ) { KKK . NodeInfo info = ( KKK . NodeInfo ) nodeInfo . D ( node ) ;
object placement = jc ( node ) ;
object routing = M ( ( object ) node ) ;
double childX ; double childY ;
if ( Ke . v ( bsu , placement , 268 , 291 ) ) {
childY = D . q ( node ) + D . c ( node ) + 2d * spacing ;
// Example: D.t(node) of 200 with J 100 puts the children's block at x 150.
childX = D . t ( node ) - info . childArea . J / 2d ;
} else {
double nodeWidth = D . r ( node ) ;
if ( info . stacked ) {
if ( info . childCount > 1 || Ke . v ( L , routing , 637 , 594 ) ) { childY = D . q ( node ) + 2d * spacing ; }
else { childY = D . q ( node ) + verticalDistance ; }
childX = D . J ( node ) + nodeWidth + 2d * spacing ;
} else {
if ( info . childCount > 1 || L . Equals ( routing ) ) { childY = D . q ( node ) + D . c ( node ) + 2d * spacing ; }
else { childY = D . q ( node ) + D . c ( node ) + verticalDistance ; }
// The indent is 2·spacing unless spacing is at least nodeWidth. In that case it becomes spacing +
// nodeWidth.
if ( spacing < nodeWidth ) { childX = D . J ( node ) + 2d * spacing ; }
else { childX = D . J ( node ) + spacing + nodeWidth ; }
}
}
sK edges = node . JJ ( ) ;
while ( edges . W ) { Kz edge = edges . D ;
sH child = edge . j ; KKK . NodeInfo childInfo = ( KKK . NodeInfo ) nodeInfo . D ( child ) ;
// The child is moved before its own subtree is placed, because Place works relative to the child's
// position.
D . P ( child , childX + childInfo . offsetX , childY + childInfo . offsetY ) ;
if ( ! tree . N ( child ) ) { Place ( child ) ; }
// The path is emptied with pn before y adds fresh bend points, so no old bends remain.
HX path = D . Hl ( edge ) ; path . pn ( ) ; y ( path , node , child , placement , routing ) ;
edges . V ( ) ; } }
/// <summary>
/// Adds bends to a path. The first bend is one spacing away from the source. With L routing the
/// path then runs to one spacing above the target and across to D.t(target). Otherwise it runs
/// through a column one spacing beside the target, down to D.B(target).
/// </summary>
protected virtual void y ( HX path , sH source , sH target , object placement , object routing ) {
KKK . NodeInfo info = ( KKK . NodeInfo ) nodeInfo . D ( source ) ;
double width = D . r ( source ) ;
double height = D . c ( source ) ;
double bendX ; double bendY ;
if ( Ke . v ( bsu , placement , 328 , 359 ) ) {
bendX = D . t ( source ) ;
bendY = D . q ( source ) + height + spacing ;
path . HH ( bendX , bendY ) ;
if ( Ke . v ( L , routing , 727 , 760 ) ) {
double above = D . q ( target ) - spacing ;
path . HH ( bendX , above ) ;
path . HH ( D . t ( target ) , above ) ;
return ;
}
double side ;
// The column lies right of the target when the target's D.t is left of the first bend, and left of
// it otherwise.
if ( D . t ( target ) < bendX ) { side = D . J ( target ) + D . r ( target ) + spacing ; }
else { side = D . J ( target ) - spacing ; }
path . HH ( side , bendY ) ;
path . HH ( side , D . B ( target ) ) ;
return ;
}
if ( info . stacked ) {
// Example: height 30 with portOffset 5 gives a vertical offset of -10.
path . V = new Ki ( 0d , - height / 2d + portOffset ) ;
bendX = D . J ( source ) + width + spacing ;
bendY = D . q ( source ) + portOffset ;
} else {
path . V = new Ki ( - width / 2d + portOffset , 0d ) ;
bendX = D . J ( source ) + portOffset ;
bendY = D . q ( source ) + height + spacing ;
}
path . HH ( bendX , bendY ) ;
if ( Ke . v ( L , routing , 936 , 903 ) ) {
double aboveTarget = D . q ( target ) - spacing ;
path . HH ( bendX , aboveTarget ) ;
path . HH ( D . t ( target ) , aboveTarget ) ;
return ;
}
double leftOfTarget = D . J ( target ) - spacing ;
path . HH ( leftOfTarget , bendY ) ;
path . HH ( leftOfTarget , D . B ( target ) ) ; }
/// <summary>
/// A null value or a missing map falls back to S. jc below does the same with r.
/// </summary>
protected virtual object M ( object node ) { Kg policies = D . Hj ( bsw ) ; if ( policies != null ) { object value = policies . D ( node ) ;
if ( value != null ) return value ; } return S ; }
protected virtual object jc ( object node ) { Kg placements = D . Hj ( bst ) ; if ( placements != null ) { object value = placements . D ( node ) ;
if ( value != null ) return value ; } return r ; }
public virtual double c { get { return aspectRatio ; } set {
this . aspectRatio = value ; } } public virtual object r { get { return rootPlacement ; } set { this
. rootPlacement = value ; } } public virtual object S { get { return routingPolicy ; } set { this .
routingPolicy = value ; } } public virtual double A { get { return spacing ; } set { this . spacing
= value ; } } internal sealed class NodeInfo { internal double width ; internal double height ;
internal double offsetX ; internal double offsetY ; internal KQ childArea ; internal int childCount ;
internal bool stacked ; } }
}
