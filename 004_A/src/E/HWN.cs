/*
 * Builds a dual graph of the embedding's faces and finds cheapest routes through it between two
 * original nodes. Each query made with K, x or the one-edge Ia first drops the previous query's
 * temporary edges. It then links a shared source node to the faces around the start node and the
 * faces around the end node to a shared sink, adds crossing edges for groups, and runs rH from
 * source to sink. Each dual edge's type and group node live in edgeInfos, and Iq removes
 * everything this class added before the base cleanup runs.
 */
namespace E {
internal sealed partial class HWN: HWa {
	/// <summary>
	/// Source and sink are extra dual nodes with no face; every terminal edge of a query starts at
	/// source or ends at sink.
	/// </summary>
	private SN source;
	private SN sink;
	private SB edgeInfos;

	public HWN(Haj haj): base(haj) {
		this.edgeInfos = this.dualGraph.Rf();
		this.i();
		// These are created after i() has made one node per face, so no face is mapped to them.
		this.source = this.dualGraph.i();
		this.sink = this.dualGraph.i();
		this.s = new SW();
	}

	public override void Iq() {
		// Temporary edges are removed before the source and sink nodes; the ga check in
		// RemoveTemporaryEdges skips any edge that is already gone.
		this.RemoveTemporaryEdges();
		this.dualGraph.f(this.source);
		this.dualGraph.f(this.sink);
		this.dualGraph.oX(this.edgeInfos);
		base.Iq();
	}

	public SW K(SN from, SN to) {
		SW path = null;
		this.RemoveTemporaryEdges();
		this.AddTerminalEdges(from, to);
		// Uses the plain costs from rH.w, with no edge made free.
		path = rH.w(this.dualGraph, this.source, this.sink, true, rH.w(this.dualGraph));
		return path;
	}

	public double x(SN from, SN to, SW freeEdges, SW result) {
		this.RemoveTemporaryEdges();
		this.AddTerminalEdges(from, to);
		// Dual edges that cross one of the free original edges get cost 0, so the search crosses
		// them at no charge, while all other edges keep their rH.w cost.
		double[] costs = rH.w(this.dualGraph);
		SH cursor = freeEdges.u();
		while (cursor.m) {
			HZ edge = cursor.s;
			HZ dualEdge = base.i(edge);
			costs[dualEdge.D] = 0.0;
			cursor.J();
		}
		// rH.e fills predecessors, and rH.u turns them into the source-to-sink edge list that is
		// appended to result.
		HZ[] predecessors = new HZ[this.dualGraph.F];
		double cost = rH.e(this.dualGraph, this.source, this.sink, true, costs, predecessors);
		result.P((Sv) rH.u(this.source, this.sink, predecessors));
		return cost;
	}

	public double Ia(HZ edge, SW result) {
		// Runs the same search as x, with endpoints edge.j and edge.L and with free edges taken
		// from embedding.EE(edge).
		SW freeEdges = this.embedding.EE(edge);
		this.RemoveTemporaryEdges();
		this.AddTerminalEdges(edge.j, edge.L);
		double[] costs = rH.w(this.dualGraph);
		SH cursor = freeEdges.u();
		while (cursor.m) {
			HZ freeEdge = cursor.s;
			HZ dualEdge = base.i(freeEdge);
			costs[dualEdge.D] = 0.0;
			cursor.J();
		}
		HZ[] predecessors = new HZ[this.dualGraph.F];
		double cost = rH.e(this.dualGraph, this.source, this.sink, true, costs, predecessors);
		result.P((Sv) rH.u(this.source, this.sink, predecessors));
		return cost;
	}

	private void AddTerminalEdges(SN from, SN to) {
		// Adds one type-0 edge from source to the face of each edge from Jq(from), so a face met
		// by two such edges gets two parallel edges.
		SH cursor = this.embedding.Jq(from).u();
		while (cursor.m) {
			HZ edge = cursor.s;
			SN faceNode = this.RN(this.embedding.K(edge));
			HZ dualEdge = this.dualGraph.X(this.source, faceNode);
			this.Ia(dualEdge, 0);
			this.AddTemporaryEdge(dualEdge);
			cursor.J();
		}
		// The end side mirrors this with type-1 edges that run from each face into the sink.
		SH cursor2 = this.embedding.Jq(to).u();
		while (cursor2.m) {
			HZ edge = cursor2.s;
			SN faceNode = this.RN(this.embedding.K(edge));
			HZ dualEdge = this.dualGraph.X(faceNode, this.sink);
			this.Ia(dualEdge, 1);
			this.AddTemporaryEdge(dualEdge);
			cursor2.J();
		}
		// Each loop starts at iv() of the endpoint's own group and stops before the group returned
		// by HNS.K. Every group visited gets crossing edges: type 3 on the from side and type 4 on
		// the to side.
		Hav fromGroup = this.groupTree.a(from);
		Hav toGroup = this.groupTree.a(to);
		Hav commonGroup = HNS.K(fromGroup, toGroup);
		for (Hav group = fromGroup.iv(); group != commonGroup; group = group.iv()) {
			this.Ia(((Hay) group).a(), 3);
		}
		for (Hav group = toGroup.iv(); group != commonGroup; group = group.iv()) {
			this.Ia(((Hay) group).a(), 4);
		}
	}

	public void Ia(SN groupNode, int type) {
		SW borderEdges = this.embedding.JR(groupNode);
		for (SH cursor = borderEdges.u(); cursor.m; cursor.J()) {
			HZ edge = cursor.s;
			HaC face = this.embedding.K(edge);
			SN faceNode = this.RN(face);
			HZ otherEdge = this.embedding.Jq(edge);
			// When the edge from Jq starts at groupNode, its EM counterpart is used instead.
			if (otherEdge.j == groupNode) {
				otherEdge = this.embedding.EM(otherEdge);
			}
			HaC otherFace = this.embedding.K(otherEdge);
			SN otherFaceNode = this.RN(otherFace);
			HZ dualEdge;
			// Type 3 points from face to otherFace, and any other type points the reverse way.
			// Both cases record groupNode and are added as temporary edges.
			if (type == 3) {
				dualEdge = this.dualGraph.X(faceNode, otherFaceNode);
				this.Ia(dualEdge, groupNode);
				this.Ia(dualEdge, 3);
			} else {
				dualEdge = this.dualGraph.X(otherFaceNode, faceNode);
				this.Ia(dualEdge, groupNode);
				this.Ia(dualEdge, 4);
			}
			this.AddTemporaryEdge(dualEdge);
		}
	}

	private void RemoveTemporaryEdges() {
		SH cursor = this.s.u();
		while (cursor.m) {
			// Only edges still present in the dual graph are removed, because some may already
			// have been deleted.
			if (this.dualGraph.ga(cursor.s)) {
				this.dualGraph.Q(cursor.s);
			}
			cursor.J();
		}
		this.s.Clear();
	}

	private void AddTemporaryEdge(HZ edge) {
		this.s.Add(edge);
	}

	/// <summary>
	/// Replaces a face's dual node with one node per entry of newFaces. It first deletes the dual
	/// edges of the old face's edges in both directions, then links each new face across each of
	/// its edges.
	/// </summary>
	public void Ia(HaC face, HaC[] newFaces) {
		SN faceNode = this.RN(face);
		for (SH cursor = face.IF(); cursor.m; cursor.J()) {
			HZ edge = cursor.s;
			HZ reverse = this.embedding.EM(edge);
			HZ dualEdge = base.i(edge);
			HZ reverseDualEdge = base.i(reverse);
			if (this.dualGraph.ga(dualEdge)) {
				this.dualGraph.Q(dualEdge);
			}
			if (this.dualGraph.ga(reverseDualEdge)) {
				this.dualGraph.Q(reverseDualEdge);
			}
		}
		this.dualGraph.f(faceNode);
		for (int i = 0; i < newFaces.Length; i++) {
			HaC newFace = newFaces[i];
			SN newNode = this.dualGraph.i();
			this.Ia(newFace, newNode);
		}
		// handled is indexed by original edge D. If edge D=4 has reverse D=5, the first visit adds
		// both dual edges and marks 4 and 5, so the visit from the other face skips the pair.
		bool[] handled = new bool[this.graph.x];
		for (int j = 0; j < newFaces.Length; j++) {
			HaC newFace = newFaces[j];
			SN newNode = this.RN(newFace);
			for (SH cursor = newFace.IF(); cursor.m; cursor.J()) {
				HZ edge = cursor.s;
				HZ reverse = this.embedding.EM(edge);
				HaC otherFace = this.embedding.K(reverse);
				SN otherNode = this.RN(otherFace);
				if (!handled[edge.D]) {
					HZ dualEdge = this.dualGraph.X(newNode, otherNode);
					this.Ia(edge, dualEdge);
					handled[edge.D] = true;
					HZ reverseDualEdge = this.dualGraph.X(otherNode, newNode);
					this.Ia(reverse, reverseDualEdge);
					handled[reverse.D] = true;
				}
			}
		}
	}

	public void Ia(HZ edge, int type) {
		this.GetEdgeInfo(edge).type = type;
	}

	/// <summary>
	/// Dual edges mapped to an original edge report type 2, and all others report their stored
	/// type.
	/// </summary>
	public int Q(HZ edge) {
		if (this.w(edge) != null) {
			return 2;
		}
		return this.GetEdgeInfo(edge).type;
	}

	public void Ia(HZ edge, SN groupNode) {
		this.GetEdgeInfo(edge).groupNode = groupNode;
	}

	public new SN i(HZ edge) {
		return this.GetEdgeInfo(edge).groupNode;
	}

	public HZ u(HZ edge) {
		return this.w(edge);
	}

	/// <summary>
	/// Missing entries are created on first access, so even a read stores a fresh info with type 0
	/// and a null group node.
	/// </summary>
	private EdgeInfo GetEdgeInfo(HZ edge) {
		EdgeInfo info = (EdgeInfo) this.edgeInfos.q(edge);
		if (info == null) {
			info = this.CreateEdgeInfo();
			this.edgeInfos.q(edge, info);
		}
		return info;
	}

	private EdgeInfo CreateEdgeInfo() {
		return new EdgeInfo();
	}

	private sealed class EdgeInfo {
		internal int type;
		internal SN groupNode;

		public EdgeInfo() {
		}
	}
}
}
