using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms.Geometry
{
	/// <summary>
	/// Utility class for calculating a Delauney triangulation of a set of
	/// points.
	/// </summary>
	public static class Triangulator 
	{
		/// <summary>
		/// Computes a partial triangulation of the specified graph's nodes according to the current point distribution.
		/// </summary>
		/// <param name="result">the output graph</param>
		/// <param name="pointData">YPoints associated with each node</param>
		/// <param name="reverseEdgeMap">stores the opposite edge for each edge</param>
		/// <remarks>
		/// To triangulate the specified graph's nodes all output edges are removed first.
		/// </remarks>  
		public static Edge TriangulatePoints(Graph result,
			IDataProvider pointData,
			IEdgeMap reverseEdgeMap) 
		{
			// Removing edges while the cursor walks the graph relies on the cursor tolerating
			// removal of its current edge.
			for (IEdgeCursor ec = result.GetEdgeCursor(); ec.Ok; ec.Next()) 
			{
				result.RemoveEdge(ec.Edge);
			}

			IDataProvider positionMap = pointData;
			NodeList points = new NodeList(result.GetNodeCursor());
			// The incremental construction requires nodes sorted by point so each new node lies
			// outside the hull built so far.
			points.Sort(new PointComparer(positionMap));
			
			return TriangulatePoints(result, points, pointData, reverseEdgeMap);
		}


		/// <summary>
		/// Computes a partial triangulation of the specified graph's nodes according to the current point distribution.
		/// </summary>
		/// <param name="points">points to triangulate</param>
		/// <param name="result">the output graph</param>
		/// <param name="resultMap">object associating data to nodes in <c>result</c></param>
		/// <param name="reverseEdgeMap">stores the opposite edge for each edge</param>
		/// <remarks>First, the given <paramref name="result"/> is cleared, all points are
		/// added as a new node to <paramref name="result"/> and stored in <paramref name="resultMap"/>. Then
		/// each input node gets an outputEdge and the specified graph's nodes are triangulated forming
		/// a convex polygon.</remarks>  
		public static Edge TriangulatePoints(
			YList points,
			Graph result,
			INodeMap resultMap,
			IEdgeMap reverseEdgeMap) 
		{
			result.Clear();
			
			// add all points as nodes
			points = new YList(points.Cursor());
			// Sorting makes node creation order match point order, which the private
			// TriangulatePoints relies on.
			points.Sort();
			
			ICursor pc = points.Cursor();
			while (pc.Ok) 
			{
				resultMap.Set(result.CreateNode(), pc.Current);
				pc.Next();				
			}

			// do triangulation
			return TriangulatePoints(result, new NodeList(result.GetNodeCursor()), resultMap, reverseEdgeMap);
		}
	
		
		/// <summary>
		/// Achieves a Delauney triangulation of the nodes of the specified graph.
		/// </summary>
		/// <remarks>
		/// 	<para>This operation triangulates the nodes of the specified input graph.
		/// Once this procedure is completed each node of the specified input graph is an endpoint to one
		/// output edge. Then, the Euler's Polygon formula is applied yielding (n-2) triangles.</para>
		/// 	<para>In a second step, the Delauney Triangulation (a triangulation with
		/// maximized minimum angle) is achieved as follows: As long as there's an illegal edge, perform an edge
		/// flip. An illegal edge is an edge (a and b), with a and b are endpoints of triangles,
		/// such that min(B) > min(B1) (maximization criterion); where B and B1 are the sets of minimum angles
		/// in the triangles (a, b, c) and (d, a, b) respectively. Edge (a, b) must be
		/// removed and (c,d) added instead.
		/// </para>
		/// </remarks>
		/// <returns>
		/// <para>Returns the last outEdge on success and <c>null</c> on failure (if the specified graph contains
		/// less than 3 nodes).</para>
		/// </returns>
		public static Edge CalcDelauneyTriangulation(
			Graph result,
			IDataProvider pointData,
			IEdgeMap revMap) {
		   
			// if a map is not specified we need to create a new one and dispose it at the end:
			bool disposeMap = false;
			  
			// A temporary reverse-edge map is created here and released before returning, so it is
			// valid only during this call.
			if (revMap == null) {
				revMap = result.CreateEdgeMap();
				disposeMap = true;
			}
		   
			Edge lastCreated = TriangulatePoints(result, pointData, revMap);
			if (lastCreated != null) {		
				CalcDelauneyTriangulationFlip(result,pointData,revMap,lastCreated);
			}
		   
			if(disposeMap) {
				result.DisposeEdgeMap(revMap);
			}
		   
			return lastCreated;
		}

		/**
		 * <pre>
		 * --------------------------------------------------
		 * Edge flipping for Delauney triangulation
		 * 
		 * description   : attempts to equilibrate neighbourhood
		 *                 conditions. Given a valid triangulation as
		 *                 starting setting, flips edges until triangulation
		 *                 has the Delauney property.
		 * --------------------------------------------------
		 * </pre>
		 * 
		 * @param graph the triangulation
		 * @param edge  an edge of the triangulation
		 *             
		 * @return the number of the flips actually done
		 */
		private static int CalcDelauneyTriangulationFlip(Graph graph, IDataProvider pointData, IEdgeMap backMap, Edge edge)
		{
			// Three or fewer nodes allow no flip that changes the triangulation.
			if (graph.NodeCount <= 3) {
				return 0;
			}
		   
			// Marks the edges around the outer face; hull edges have no second triangle and must
			// never be flipped.
			bool[] flags = new bool[graph.EdgeCount];
			Edge e = edge;
			do {
				flags[e.Index] = true;
				e = NextOutEdge(e,backMap);
			} while (edge != e);
		   
			EdgeList todo = new EdgeList(graph.GetEdgeCursor());
			int number = 0;

			while( !todo.IsEmpty() ) {

				Edge e1 = todo.PopEdge();
				Edge oe1 = (Edge)backMap.Get(e1);
				// Skip if either twin is a hull edge.
				if((flags[e1.Index])||(flags[oe1.Index])) {
					continue;
				}
				
				Edge e2 = NextOutEdge(oe1,backMap);
				Edge e3 = NextOutEdge(e1,backMap);
				YPoint v1 = (YPoint)pointData.Get(e2.Source);
				YPoint v2 = (YPoint)pointData.Get(e2.Target);
				YPoint v3 = (YPoint)pointData.Get(e3.Source);
				YPoint v4 = (YPoint)pointData.Get(e3.Target);
				
				//	   /e/
				//	 2/_2/
				//	  \0*\2
				//	  1\1*\
				//	 /_/_1/
				//	  \e1\
				if (Geom.LeftTurn(v4, v1, v2) && Geom.LeftTurn(v2, v3, v4) && Geom.SideOfCircle(v1, v2, v3, v4) > 0) {
					//exchange edges 1-0 and 2-e for edges e-0 and 2-1
					//to assure correct mapping both edge pairs have to be transformed
					Edge e4 = NextOutEdge(e2,backMap);
					Edge e5 = NextOutEdge(e3,backMap);
					// The four surrounding edges may become illegal after the flip, so they are
					// queued for another check.
					todo.Push(e2);
					todo.Push(e4);
					todo.Push(e3);
					todo.Push(e5);
					// Both twins are rewired in place, keeping the reverse-edge map entries valid
					// without resetting them.
					graph.ChangeEdge(e1, e4, e3, GraphElementInsertion.After, GraphElementInsertion.After);
					graph.ChangeEdge(oe1,e5, e2, GraphElementInsertion.After, GraphElementInsertion.After);
					number++;
				}
			}
			return number;
		}


		private static Edge TriangulatePoints(Graph graph, NodeList nl, IDataProvider pointData, IEdgeMap rem) 
		{
			if(graph.Empty) {
				return null;
			}
			bool disposeTag = false;
			
			if (rem == null){
				rem = graph.CreateEdgeMap();
				disposeTag = true;
			}
			
			//go through each node v in list and add edges between v and all nodes of a triangulated convex polygon
			//Let V0 = {v1,...,vn}: sorted List of nodes in x,y //
			//Let H0: DCEL with V(H0) = {v1,v2} and k(H0) = {e1=(v1,v2),e2=(v2,v1)}. //
			//for node v=v3 to vn do:
			//  if exist e(s) with tar(e)=v then create e with org(e)=v and make it outEdge of v, k(H)=k(H) union {e, twin(e)}, add new faces //
			// if exist e(t) with org(e)=v then create e with tar(e)=v and make it inEdge of v, k(H)=k(H) union {e, twin(e)}, delete former inner faces //
			//end
			
			//determine convex point hull by taking first node and create an edge with a node if it is created last (nodes are sorted list)
			Node n0 = nl.PopNode();
			YPoint lastPoint = (YPoint)pointData.Get(n0);
			
			//if we take cursor for iterating the whole nodelist instead of popping it, we have to make sure that all nodes with
			//the same coordinates are ignored!
			while (!nl.IsEmpty()) {
				// Leading nodes at the same point as the first are dropped, since a zero-length
				// first edge would break the angle tests.
				if (lastPoint.Equals(pointData.Get(nl.First))) {
					nl.Pop();
				}
				else {
					break;
				}
			}
			
			// The first two distinct points form the initial two-edge hull, one edge in each
			// direction, registered as twins.
			if (!nl.IsEmpty()) {
				Node lastNode = nl.PopNode();
				lastPoint = (YPoint)pointData.Get(lastNode);
				Edge e1 = graph.CreateEdge(n0, lastNode);
				Edge e2 = graph.CreateEdge(lastNode, n0);
				rem.Set(e1, e2);
				rem.Set(e2, e1);
				n0 = lastNode;
			}
			
			INodeCursor nc = nl.Nodes();
			while (nc.Ok) {
				Edge end = n0.LastOutEdge;
				YPoint p0 = (YPoint)pointData.Get(nc.Node);
				// A duplicate point is logged and skipped; it stays in the graph with no edges.
				if (p0.Equals(lastPoint)) {
					Logger.WriteLineError("PRECONDITION VIOLATED! Identical points given to Triangulator!");
				}
				else {
					n0 = nc.Node;
					lastPoint = p0;
					// Walks backward around the hull until the new point no longer sees the edge,
					// finding where the visible chain begins.
					do {
						end = PreviousOutEdge(end, rem);
					} while(GetLargestAngle(p0, end, pointData));	
					// Connects the new point to each hull vertex it can see, adding both twins,
					// until the next hull edge is not visible.
					do {
						Edge next = NextOutEdge(end, rem);
						Edge e = graph.CreateEdge(next.Source, next, n0, null, GraphElementInsertion.After, GraphElementInsertion.After);
						Edge e1 = graph.CreateEdge(n0, next.Source);
						rem.Set(e,e1);
						rem.Set(e1,e);
						end = next;
					} while(GetLargestAngle(p0, end, pointData));
				}
				nc.Next();
			}
			
			if (disposeTag) {
				graph.DisposeEdgeMap(rem);
			}
			
			// Null when all points coincide or only one node exists; otherwise the last created
			// edge lies on the hull and seeds the flip phase.
			if (graph.EdgeCount == 0) {
				return null;
			}
			else {
				return graph.LastEdge;
			}
		}


		/// <summary>
		/// Given a graph and remember-edge mapping, the previousOutEdge of a given edge can be
		/// quickly determined.
		/// </summary>
		/// <remarks>
		/// The graph is not actually changed.
		/// </remarks>        
		private static Edge PreviousOutEdge( Edge edge, IDataProvider rem ) 
		{
			// The previous edge in circular order is the twin of the following out-edge, wrapping
			// to the first out-edge at the end.
			Edge success = edge.NextOutEdge;
			if (success == null) {
				success = edge.Source.FirstOutEdge;
			}
			return (Edge)rem.Get(success);
		}
		
		/// <summary>
		/// Given a graph and remember-edge mapping, the nextOutEdge of a given edge can be
		/// quickly determined.
		/// </summary>
		/// <remarks>
		/// The graph is not actually changed.
		/// </remarks>        
		private static Edge NextOutEdge( Edge edge, IDataProvider rem ) 
		{
			// Goes to the twin, then to the out-edge before it at the twin's source, wrapping to
			// the last; this walks one face.
			Edge outEdge = (Edge)rem.Get(edge);
			Edge prevEdge = outEdge.PrevOutEdge;
			if( prevEdge != null ) 
			{
				return prevEdge;
			}
			else 
			{
				return outEdge.Source.LastOutEdge;
			}
		}
		
		
		/// <summary>
		/// Returns true, if p is left of line edge
		/// Used by the convex hull computation procedure.
		/// </summary>
		private static bool GetLargestAngle(
			YPoint p,
			Edge edge, IDataProvider pointData) 
		{
			// True when p lies strictly counterclockwise of the edge, i.e. the edge is visible
			// from p; collinear gives false.
			return Geom.Orientation(p, (YPoint)pointData.Get(edge.Source), (YPoint)pointData.Get(edge.Target)) > 0;
		}

		private sealed class PointComparer : IComparer<object>
		{
			private readonly IDataProvider pointData;

			public PointComparer(IDataProvider pointData)
			{
				this.pointData = pointData;
			}

			public int Compare(object item1, object item2)
			{
				// Items are nodes; the ordering is the points' own CompareTo.
				return ((YPoint)pointData.Get(item1)).CompareTo(pointData.Get(item2));
			}
		}
	}
}
