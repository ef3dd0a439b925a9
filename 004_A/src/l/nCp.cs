/*
 * Keeps five boolean edge maps in step when edges are split or merged. When a source edge is
 * replaced by several edges, each replacement takes the source's flags, and each replacement's G
 * counterpart takes the flags of the source's counterpart. When edges merge, the new edge and its
 * counterpart copy from the first old edge and its counterpart.
 */
namespace l
{
internal sealed class nCp : nOC
{
private Ds srcMap;
private Ds trgtMap;
private Ds markerMap;
private Ds heMap;
private Ds inPathMap;
private niK diagram;
#region Konstruktoren
public nCp(niK a, Ds src, Ds trgt, Ds marker, Ds he, Ds inPath)
{
srcMap = src;
trgtMap = trgt;
markerMap = marker;
heMap = he;
inPathMap = inPath;
this.diagram = a;
}
#endregion
#region Methoden des Interface nOC
public void sO(Dp sourceEdge, Dp[] replaceEdges)
{
bool newSrcOfsourceEdge = srcMap.K(sourceEdge);
bool newTrgtOfSourceEdge = trgtMap.K(sourceEdge);
bool oldMarkerOfSourceEdge = markerMap.K(sourceEdge);
bool oldHeOfSourceEdge = heMap.K(sourceEdge);
bool oldInPathOfSourceEdge = inPathMap.K(sourceEdge);
Dp oppositeOldEdge = diagram.G(sourceEdge);
bool newSrcOfOppositeEdge,newTrgtOfOppositeEdge;
bool newHeOfOppositeEdge;
bool newInPathOfOppositeEdge;
// If there is no counterpart, the counterpart flags fall back to false, so counterparts of
// replacements get false in every map except markerMap.
if(oppositeOldEdge!=null)
	newSrcOfOppositeEdge = srcMap.K(oppositeOldEdge);
else
	newSrcOfOppositeEdge = false;
if(oppositeOldEdge!=null)
	newTrgtOfOppositeEdge = trgtMap.K(oppositeOldEdge);
else
	newTrgtOfOppositeEdge = false;
if(oppositeOldEdge!=null)
	newHeOfOppositeEdge = heMap.K(oppositeOldEdge);
else
	newHeOfOppositeEdge = false;
if(oppositeOldEdge!=null)
	newInPathOfOppositeEdge = inPathMap.K(oppositeOldEdge);
else
	newInPathOfOppositeEdge = false;
// All flags are read before this loop, so every replacement receives the same values.
for(int i=0;i<replaceEdges.Length;++i)
{
Dp oppositeReplaceEdge;
Dp replaceEdge = replaceEdges[i];
oppositeReplaceEdge = diagram.G(replaceEdge);
srcMap.Q(replaceEdge,newSrcOfsourceEdge);
srcMap.Q(oppositeReplaceEdge,newSrcOfOppositeEdge);
heMap.Q(replaceEdge,oldHeOfSourceEdge);
heMap.Q(oppositeReplaceEdge,newHeOfOppositeEdge);
trgtMap.Q(replaceEdge,newTrgtOfSourceEdge);
trgtMap.Q(oppositeReplaceEdge,newTrgtOfOppositeEdge);
inPathMap.Q(replaceEdge,oldInPathOfSourceEdge);
inPathMap.Q(oppositeReplaceEdge,newInPathOfOppositeEdge);
// In markerMap both sides take the source edge's marker, unlike the other maps, which keep the two
// sides separate.
markerMap.Q(replaceEdge,oldMarkerOfSourceEdge);
markerMap.Q(oppositeReplaceEdge,oldMarkerOfSourceEdge);
}
}
public void sM(Dp[] oldEdges, Dp newEdge)
{
// Only oldEdges[0] is read, so the flags of the other merged edges are dropped; an empty array
// throws IndexOutOfRangeException.
bool newSrcOfReplaceEdge = srcMap.K(oldEdges[0]);
bool newMarkerOfReplaceEdge = markerMap.K(oldEdges[0]);
bool newHeOfRepleaceEdge = heMap.K(oldEdges[0]);
bool newTrgtOfReplaceEdge = trgtMap.K(oldEdges[0]);
bool newInPathOfReplaceEdge = inPathMap.K(oldEdges[0]);
Dp newOppositeEdge = diagram.G(oldEdges[0]);
bool newSrcOfOppositeEdges = srcMap.K(newOppositeEdge);
bool newHeOfOppositeEdge = heMap.K(newOppositeEdge);
bool newTrgtOfOppositeEdge = trgtMap.K(newOppositeEdge);
bool newInPathOfOppositeEdge = inPathMap.K(newOppositeEdge);
Dp oppositeNewEdge = diagram.G(newEdge);
srcMap.Q(newEdge,newSrcOfReplaceEdge);
srcMap.Q(oppositeNewEdge,newSrcOfOppositeEdges);
trgtMap.Q(newEdge,newTrgtOfReplaceEdge);
trgtMap.Q(oppositeNewEdge,newTrgtOfOppositeEdge);
heMap.Q(newEdge,newHeOfRepleaceEdge);
heMap.Q(oppositeNewEdge,newHeOfOppositeEdge);
markerMap.Q(newEdge,newMarkerOfReplaceEdge);
markerMap.Q(oppositeNewEdge,newMarkerOfReplaceEdge);
inPathMap.Q(newEdge,newInPathOfReplaceEdge);
inPathMap.Q(oppositeNewEdge,newInPathOfOppositeEdge);
}
/// <summary>
/// Point updates leave all five maps unchanged.
/// </summary>
public void Di(Dp edge, nif[] oldBend, nif[] newPoints){}
public void DO(Dp edges, nif[] oldPoints, nif[] newPoints){}


#endregion
}
}
