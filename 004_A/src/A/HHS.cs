/*
 * Computes per-face edge lists over a graph and its hierarchy through a temporary BUS. Each static
 * entry point builds a fresh HHS, runs one pass, then calls K() to release the BUS. Every pass
 * follows a fixed order: replace cross-level edges, assign edges to faces, call S(graph) on all
 * faces, visit each face, call P(graph) on all faces again, then restore the original edges. L
 * collects edges with PEE.P, P collects them with PEE.V, and S only reports whether PEE.T holds
 * for every face.
 */
using System;
namespace A
{
internal class HHS
{
private const int BasicMode = 0;
private const int ExtendedMode = 1;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private GYS hierarchy;
private BUS faceGraph;
private UBE faceEdges;
private int mode;
public HHS(zaldaNia.jalsaTro.Algorithms.Graph graph, GYS hierarchy)
{
this.graph = graph;
this.hierarchy = hierarchy;
faceGraph = new BUS(this.graph, this.hierarchy);
faceEdges = new UBE();
}
/// <summary>
/// Must run after a pass, because it hands the BUS working structure back to the hierarchy and
/// releases its edge map.
/// </summary>
public virtual void K()
{
faceGraph.V();
}
///
/// Only valid after a call to one of compute ... methods.
/// 
[System.Runtime.CompilerServices.SpecialName]
public virtual UBE F()
{
return faceEdges;
}
public static UBE L(zaldaNia.jalsaTro.Algorithms.Graph graph, GYS hierarchy)
{
HHS faces = new HHS(graph, hierarchy);
faces.ComputeBasic();
faces.K();
return faces.F();
}
public static UBE P(zaldaNia.jalsaTro.Algorithms.Graph graph, GYS hierarchy)
{
HHS faces = new HHS(graph, hierarchy);
faces.ComputeExtended();
faces.K();
return faces.F();
}
public static bool S(zaldaNia.jalsaTro.Algorithms.Graph graph, GYS hierarchy)
{
HHS faces = new HHS(graph, hierarchy);
bool simpleFaces = faces.CheckSimpleFaces();
faces.K();
return simpleFaces;
}
private void ComputeExtended()
{
mode = ExtendedMode;
this.Compute();
}
private void ComputeBasic()
{
mode = BasicMode;
this.Compute();
}
private void Compute()
{
// Clears earlier results first, so a second pass does not append to the first.
faceEdges.Clear();
faceGraph.P();
faceGraph.I();
this.TraceFaces();
faceGraph.S();
}
private void TraceFaces()
{
// faceGraph.T() calls S(graph) on every face first. During the visit, each face has only its own
// items passed to OE, and L() then calls OE on every face.
faceGraph.T();
LOS.S((FHS)new HHS.FaceCollector(this), (GHS)faceGraph);
faceGraph.L();
}
private bool CheckSimpleFaces()
{
faceGraph.P();
faceGraph.I();
faceGraph.T();
HHS.SimpleFaceChecker checker = new HHS.SimpleFaceChecker(this);
LOS.S((FHS)checker, (GHS)faceGraph);
faceGraph.L();
faceGraph.S();
return checker.simple;
}
private class FaceCollector : FHS
{
internal MHS face;
internal UBE edges;
private readonly HHS owner;
internal FaceCollector(HHS owner)
{
this.owner = owner;
}
public virtual void T(IHS node)
{
// F faces are skipped. The PEE edges are added both to the result and to the face, so the closing
// face.S(graph) passes them to YE along with the face's own edges.
face = (MHS)node;
if (face.F())
{
return;
}
face.P(owner.graph);
if (owner.mode == BasicMode)
{
edges = PEE.P(owner.graph);
}
else if (owner.mode == ExtendedMode)
{
edges = PEE.V(owner.graph);
}
else
{
throw new Exception("Bad connection mode!");
}
YBE cursor = edges.DS();
while (cursor.O)
{
owner.faceEdges.M((object)cursor.PE);
face.P(cursor.PE);
cursor.G();
}
face.S(owner.graph);
}
}
private class SimpleFaceChecker : FHS
{
internal MHS face;
private readonly HHS owner;
internal bool simple = true;
internal SimpleFaceChecker(HHS owner)
{
this.owner = owner;
}
public virtual void T(IHS node)
{
face = (MHS)node;
if (face.F())
{
return;
}
face.P(owner.graph);
// A single failing face sets simple to false for the whole check; later faces are still visited.
if (!PEE.T(owner.graph))
{
simple = false;
}
face.S(owner.graph);
}
}
}
}
