/*
 * Keeps a dual graph of the embedding, with one node per face and one directed edge per original
 * edge. It also keeps two-way maps between faces and dual nodes and between original and dual
 * edges. Subclasses read these maps through w, i and RN, and Iq releases them.
 */
namespace E {
internal class HWa {
	protected Haj embedding;
	protected zaldaNia.jalsaTro.Algorithms.Graph graph;
	protected zaldaNia.jalsaTro.Algorithms.Graph dualGraph;
	protected Had groupTree;
	private SB dualToOriginalEdge;
	private SB originalToDualEdge;
	private SF faceToNode;
	private Sa nodeToFace;

	public HWa(Haj haj) {
		this.embedding = haj;
		this.graph = this.embedding.d();
		this.groupTree = this.embedding.e();
		this.dualGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
		this.dualToOriginalEdge = this.dualGraph.Rf();
		this.originalToDualEdge = oq.h();
		this.faceToNode = new oB();
		this.nodeToFace = this.dualGraph.RY();
	}

	public virtual void Iq() {
		this.dualGraph.oX(this.dualToOriginalEdge);
		this.graph.oX(this.originalToDualEdge);
		this.faceToNode.gd();
		this.dualGraph.oc(this.nodeToFace);
		this.dualGraph.Rs();
	}

	public virtual HZ w(HZ edge) {
		return (HZ) this.dualToOriginalEdge.q(edge);
	}

	public virtual HZ i(HZ edge) {
		return (HZ) this.originalToDualEdge.q(edge);
	}

	public virtual SN RN(HaC face) {
		return (SN) this.faceToNode.gl(face);
	}

	public virtual HaC RN(SN node) {
		return (HaC) this.nodeToFace.q(node);
	}

	protected virtual void Ia(HZ edge, HZ dualEdge) {
		this.dualToOriginalEdge.q(dualEdge, edge);
		this.originalToDualEdge.q(edge, dualEdge);
	}

	protected virtual void Ia(HaC face, SN node) {
		this.faceToNode.U(face, node);
		this.nodeToFace.q(node, face);
	}

	/// <summary>
	/// Two passes are needed, because every face node must exist before the second pass looks up
	/// the node of each reverse edge's face.
	/// </summary>
	public virtual void i() {
		this.dualGraph.Rs();
		this.faceToNode.gd();
		this.embedding.L();
		for (Haq faces = this.embedding.B(); faces.m; faces.J()) {
			HaC face = faces.hd();
			SN node = this.dualGraph.i();
			this.Ia(face, node);
		}
		for (Haq faces = this.embedding.B(); faces.m; faces.J()) {
			HaC face = faces.hd();
			SN sourceNode = this.RN(face);
			for (SH edges = face.IF(); edges.m; edges.J()) {
				HZ edge = edges.s;
				HZ reverse = this.embedding.EM(edge);
				SN targetNode = this.RN(this.embedding.K(reverse));
				// The dual edge runs from the edge's face to the face of its reverse and is
				// recorded in both edge maps.
				HZ dualEdge = this.dualGraph.X(sourceNode, targetNode);
				this.Ia(edge, dualEdge);
			}
		}
	}
}
}
