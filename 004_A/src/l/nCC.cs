namespace l
{
/// <summary>
/// Implementation of the unfoldingAcycGraph step of the Tal/Ma Algorithms.
/// It constructs a graph above the arcDiagram that shows the dependencies
/// of its edges.
/// </summary>
internal sealed partial class nCC
{
private DD acycData;
private DD contract;
private Ds edgesAbove;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
/// <summary>
/// Contructor for unfolding an acylic graph
/// </summary>
public nCC(zaldaNia.jalsaTro.Algorithms.Graph graph,DD dataAcycProvider, DD contractProvider)
{
this.graph = graph;
acycData = dataAcycProvider;
contract = contractProvider;
A = new De();
edgesAbove = this.graph.EM();
}
#region Initialization
/// <summary>
/// For each node, keeps a single edge per neighbour and hides the others, recording them as lying
/// above the kept one.
/// </summary>
public void t()
{
DC pathes = graph.EX();
DM nit = graph.Eu();
while(nit.r)
{
DH n = nit.c;
Di eit = n.WW();
while(eit.r)
{
DH dN;
Dp v = eit.T;
dN = v.L(n);
Dp un;
un = (Dp)pathes.l(dN);
if(un != v)
{
if(un == null)
{
pathes.U(dN,v);
}
else
{
if(edgesAbove.l(un) == null)
	edgesAbove.U(un,new De());
// The kept edge is swapped when the new one is a path or contracted and the kept one is not; the
// hidden edge's list moves to the new kept edge.
if((!IsNodeAPath(un) && IsNodeAPath(v)) || (!contract.K(un) && contract.K(v)))
{
De v_above = (De)edgesAbove.l(un);
pathes.U(dN,v);
edgesAbove.U(v,v_above);
edgesAbove.U(un,null);
v_above.Add(un);
A.g(un);
graph.z(un);
}
else
{
De v_above;
v_above   = (De)edgesAbove.l(un);
v_above.Add(v);
A.g(v);
graph.z(v);
}
}
}	      
eit.e();
}    
// Clears the per-neighbour entries so the next node starts with an empty map.
Di clearIt = n.WW();
while(clearIt.r)
{
Dp edge = clearIt.T;
DH other = edge.L(n);
pathes.U(other,null);
clearIt.e();
}
nit.e();
}    
graph.nk(pathes);
}  
#endregion

#region Methoden
/// <summary>
/// Determines the number of paths coming after that path.
/// </summary>
public int o(Dp path)
{
int output = 1;
if(edgesAbove.l(path) != null)
	output += ((De)edgesAbove.l(path)).i;
return output;
}
public void P()
{
graph.nr(edgesAbove);
}
/// <summary>
/// Splits the hidden edges: paths go above the insert path, the others into it.
/// </summary>
public void E(niK di, De edgesInInserPath,De edgesAboveInsPath)
{
Di edgeIt = A.u();
//add deleted Edges to insertpath as "crossings"
while(edgeIt.r)
{
Dp edge = edgeIt.T;
if(IsNodeAPath(edge))   
{
edgesAboveInsPath.Add(edge);
}
else
{
edgesInInserPath.Add(edge);
}      
edgeIt.e();
}
}
private bool IsNodeAPath(Dp n)
{
return acycData.R(n)==1;
}
#endregion

}
}
