using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	/// <summary> 
	/// Stores the orientation of the edges of a graph as well as the first in and first out 
	/// edge of every node. 
	/// </summary> 
	sealed class Huu:HNj
	{
		// local variables
		protected Sa m_nodeData;
		protected SB m_orientation;
		protected HNu m_redge;
		protected Graph m_graph;

		// class that stores the first in and first out edge for each node
		public sealed class pUD
		{
			// sets the first in edge of a node
			internal void SetFirstIn(HZ edge)
			{
				m_firstinedge = edge;
			}

			// sets the first out edge of a node
			internal void SetFirstOut(HZ edge)
			{
				m_firstoutedge = edge;
			}

			// returns the first in edge of a node
			internal HZ GetFirstIn()
			{
				return m_firstinedge;
			}

			// returns the first out edge of a node
			internal HZ GetFirstOut()
			{
				return m_firstoutedge;
			}

			private HZ m_firstinedge;
			private HZ m_firstoutedge;
		}

		// *********************
		//
		// constructors
		// 
		// *********************
		public Huu(Graph graph)
		{
			this.m_redge = null;
			this.m_graph = null;

			// set the underlying graph
			this.m_graph = graph;

			// create the required data maps for the nodes and the edges
			this.m_nodeData = graph.RY();
			this.m_orientation = graph.Rf();
		}

		// *********************
		//
		// methods
		// 
		// *********************

		/// <summary>
		/// Set the RedEdge information; must be called before using this class.
		/// </summary>
		/// <param name="redge">The instance of RedEdge which will be used for finding the mirror
		/// edge of a given edge.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(HNu redge)
		{
			this.m_redge = redge;
			redge.b(this);
		}

		/// <summary>
		/// Destroys all of the data maps associated with this class.
		/// </summary>
		public void i()
		{
			this.m_graph.oc(this.m_nodeData);
			this.m_graph.oX(this.m_orientation);
		}

		/// <summary>
		/// Sets the first in edge of a node.
		/// </summary>
		public void IW(SN node, HZ firstIn)
		{
			this.GetNodeData(node).SetFirstIn(firstIn);
		}

		/// <summary>
		/// Sets the first out edge of a node.
		/// </summary>
		public void G(SN node, HZ firstOut)
		{
			this.GetNodeData(node).SetFirstOut(firstOut);
		}

		/// <summary>
		/// Returns the first in edge of a node 
		/// </summary>
		public HZ a(SN node)
		{
			return this.GetNodeData(node).GetFirstIn();
		}

		/// <summary>
		/// Returns the first out edge of a node 
		/// </summary>
		public HZ i(SN node)
		{
			return this.GetNodeData(node).GetFirstOut();
		}

		/// <summary>
		/// Returns the integer orientation of an edge
		/// </summary>
		public int a(HZ edge)
		{
			return this.m_orientation.y(edge);
		}

		/// <summary>
		/// Sets the integer orientation of an edge
		/// </summary>
		public void IW(HZ edge, int orientation)
		{
			this.m_orientation.y(edge, orientation);
		}

		/// <summary>
		/// Must be called after an edge has been split; copies the orientation of the split edge 
		/// to the new edges and replaces the split edge where it is the first in or first out edge 
		/// of its end nodes.
		/// </summary>
		/// <param name="edgeToSplit">The edge that has been split</param>
		/// <param name="newEdges">The new edges replacing the split edge</param>
		public void oI(HZ edgeToSplit, HZ[] newEdges)
		{
			// Both end nodes are read before anything is changed, since the first in and first out
			// entries are compared against the split edge and its reverse below.
			SN sourceNode = edgeToSplit.j;
			SN targetNode = edgeToSplit.L;

			// orientation of the split edge
			int newEdgesOrientation = this.m_orientation.y(edgeToSplit);
			// Opposite maps 1 to 2, 2 to 1 and 0 to 0, so an edge without orientation also leaves
			// its reverse without orientation.
			int newEdgesOpposite = Huu.Opposite(newEdgesOrientation);

			// update orientation information
			int i;
			// Every new edge gets the split edge's orientation and its reverse edge gets the
			// opposite one. For example, a split edge with orientation 1 gives new edges with 1
			// and reverse edges with 2.
			for (i = 0; i < newEdges.Length; i++)
			{
				// copy orientation of argument edge to the new edges
				this.m_orientation.y(newEdges[i], newEdgesOrientation); this.m_orientation.y(this.m_redge.HC(newEdges[i]), newEdgesOpposite);
			}

			HZ reverseEdge = this.m_redge.HC(edgeToSplit);
			// The chain of new edges starts at the old source node, so the first new edge takes
			// over the source node's first in or first out entry.
			HZ firstNewEdge = newEdges[0];
			// The reverse of the last new edge is the one that leaves the old target node, so it
			// replaces the old reverse edge there.
			HZ lastReverseEdge = this.m_redge.HC(newEdges[newEdges.Length - 1]);

			// replace first in / first out edge at old source node
			if (edgeToSplit == this.a(sourceNode)) this.IW(sourceNode, firstNewEdge);
			if (edgeToSplit == this.i(sourceNode)) this.G(sourceNode, firstNewEdge);

			// replace first in / first out edge at old target node
			if (null != reverseEdge)
			{
				if (reverseEdge == this.a(targetNode)) this.IW(targetNode, lastReverseEdge);
				if (reverseEdge == this.i(targetNode)) this.G(targetNode, lastReverseEdge);
			}
		}

		/// <summary>
		/// Must be called when a new edge is inserted; the edge takes over the role of the given edges 
		/// as first in or first out edge and gets their orientation.
		/// </summary>
		/// <param name="newEdges"></param> 
		/// <param name="newEdge"></param>
		public void oM(HZ[] newEdges, HZ newEdge)
		{
			// The first and the last edge of newEdges are read without a length check, so the array
			// must not be empty.
			HZ edgeTowardsNewnode = this.m_redge.HC(newEdge);
			HZ edgeOutOfNewnode = newEdges[0];
			HZ edgeToOldnode = this.m_redge.HC(newEdges[newEdges.Length - 1]);

			// in case the source nodes of the edges are pointed to by the 
			// first in/first out edge of the nodes, correct these values.
			if (this.i(edgeOutOfNewnode.j) == edgeOutOfNewnode) this.G(edgeOutOfNewnode.j, newEdge);
			if (this.a(edgeOutOfNewnode.j) == edgeOutOfNewnode) this.IW(edgeOutOfNewnode.j, newEdge);
			if (this.i(edgeToOldnode.j) == edgeToOldnode) this.G(edgeToOldnode.j, edgeTowardsNewnode);
			if (this.a(edgeToOldnode.j) == edgeToOldnode) this.IW(edgeToOldnode.j, edgeTowardsNewnode);

			// update orientation information
			this.m_orientation.y(newEdge, this.m_orientation.y(edgeOutOfNewnode));
			this.m_orientation.y(edgeTowardsNewnode, Huu.Opposite(this.m_orientation.y(newEdge)));
		}

		/// <summary>
		/// Gives the reverse edge of the given edge the opposite orientation.
		/// </summary>
		/// <param name="splitEdge"></param>
		public void HF(HZ splitEdge, HaC[] before, HaC[] after)
		{
			int newEdgeOrientation = this.m_orientation.y(splitEdge);

			// update orientation information
			this.m_orientation.y(this.m_redge.HC(splitEdge), Huu.Opposite(newEdgeOrientation));
		}

		/// <summary>
		/// Requires no update of the stored data.
		/// </summary>
		public void HI(HZ splitEdge, HaC[] before, HaC[] after)
		{

		}

		/// <summary>
		/// Returns a data provider for the orientation of the edges.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public HF e()
		{
			return new OrientationProvider(this);
		}

		/// <summary>
		/// Sanity check of the orientation.
		/// </summary>
		/// <returns>true if exactly one node has only incoming oriented edges and exactly one node 
		/// has only outgoing oriented edges.</returns>
		public bool w()
		{
			// Only orientation 1 counts as outgoing and 2 as incoming. A node whose edges all have
			// orientation 0 counts as neither source nor sink.
			int onlyIncoming = 0;
			int onlyOutgoing = 0;
			So node_enu3rator = this.m_graph.Rt();
			SN node_running;

			while (node_enu3rator.m)
			{
				SH outedge_enu3rator;
				int outgoing = 0;
				int incoming = 0;
				node_running = node_enu3rator.w;
				outedge_enu3rator = node_running.pu();
				while (outedge_enu3rator.m)
				{
					int valenz = this.a(outedge_enu3rator.s);

					if (valenz == 1) outgoing++;
					if (valenz == 2) incoming++;
					outedge_enu3rator.J();
				}

				if (outgoing == 0 && incoming > 0) onlyIncoming++;
				else if (outgoing > 0 && incoming == 0) onlyOutgoing++;
				node_enu3rator.J();
			}

			// True means exactly one node has only incoming edges and exactly one has only
			// outgoing edges. A graph with no nodes gives false.
			return onlyIncoming == 1 && onlyOutgoing == 1;
		}

		/// <summary>
		/// Recomputes the first in and first out edges of all nodes except the two given nodes 
		/// from the orientation of their edges.
		/// </summary>
		/// <param name="sourceNode"></param> 
		/// <param name="targetNode"></param>
		public void IW(SN sourceNode, SN targetNode)
		{
			// the graph containing the edges
			Graph graph = this.m_redge.k();
			int startValenz, endValenz;

			// all nodes except the given ones must be checked
			So node_running = graph.Rt();
			while (node_running.m)
			{
				SN node = node_running.w;
				if (node != sourceNode && node != targetNode)
				{
					SH outedge_running = node.pu();

					// skip edges without orientation
					while (outedge_running.m && this.m_orientation.y(outedge_running.s) == 0) outedge_running.gW();

					startValenz = this.m_orientation.y(outedge_running.s);
					// The orientation of the starting run decides which orientation is looked for
					// next. The code handles only 1 and 2 here.
					endValenz = startValenz == 2 ? 1 : 2;

					// first edge with the other orientation
					while (outedge_running.m && this.m_orientation.y(outedge_running.s) != endValenz) outedge_running.gW();
					if (this.m_orientation.y(outedge_running.s) == 2) this.IW(node, outedge_running.s);
					else this.G(node, outedge_running.s);

					// first edge with the starting orientation again
					while (outedge_running.m && this.m_orientation.y(outedge_running.s) != startValenz) outedge_running.gW();
					if (this.m_orientation.y(outedge_running.s) == 2) this.IW(node, outedge_running.s);
					else this.G(node, outedge_running.s);
				}

				node_running.J();
			}
		}

		/// <summary>
		/// Textual output of the first in and first out edge of every node
		/// </summary>
		public string G()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("\n");

			// all nodes are listed
			So node_running = this.m_redge.k().Rt();
			while (node_running.m)
			{
				SN node = node_running.w;

				stringBuilder.Append(string.Concat(new object[] { "Node: ",
                node,
                " First Incoming: ",
                this.a(node),
                " First Outgoing: ",
                this.i(node),
                "\n"}));

				node_running.J();
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Switches orientation from 2 -> 1, 0 -> 0 and 1 -> 2
		/// </summary>
		/// <param name="valenz">valenz of current edge</param>
		/// <returns>reversed valenz</returns>
		private static int Opposite(int valenz)
		{
			int K = valenz;

			switch (K)
			{

				case 1:
					return 2;
				case 0:
					return 0;
				case 2:
					return 1;
			}
			// Any value other than 0, 1 or 2 maps to -1.
			return -1;
		}

		/// <summary>
		/// Returns the first in / first out data of a node, creating it if necessary 
		/// </summary>
		protected Huu.pUD GetNodeData(SN node)
		{
			// try to get values from node data map
			Huu.pUD node_data = (Huu.pUD)this.m_nodeData.q(node);

			// no values in data map - get default
			if (node_data == null)
			{
				// Node data is created on demand. A node that was never set therefore reports null
				// as both its first in and first out edge.
				node_data = this.CreateNodeData();

				// put default values in node data map
				this.m_nodeData.q(node, node_data);
			}

			return node_data;
		}

		protected Huu.pUD CreateNodeData()
		{
			return new Huu.pUD();
		}

		// ***************************
		//
		// data providers
		// 
		// ***************************

		/// <summary>
		/// Provides the orientation of an edge.
		/// </summary>
		private sealed class OrientationProvider:oS
		{
			private readonly Huu facade;
			public OrientationProvider(Huu emb)
			{
				facade = emb;
			}

			public override int y(object edgeObject)
			{
				// The object is cast to HZ, so a non-edge argument throws an invalid cast
				// exception.
				return facade.a((HZ)edgeObject);
			}
		}
	}
}
