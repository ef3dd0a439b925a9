namespace A{
    using System;

    // Summary:
    //     A labeling stage that derives label candidates from the current label positions
    //     where the graph has none registered, runs its support instance and then applies
    //     the candidates back to the labels.
    public class HDE : EZE {
	private YCE support;
	private XBE edgeCandidateMap;
	private IEE nodeCandidateMap;
	private bool createNodeCandidates;
	private bool applyNodeCandidates;
	private bool translateNodeCandidates;
	private bool translateEdgeCandidates;
	private bool resetNodeOrientation;
	/// <summary>
	/// Edge candidates are created, applied and reset by default; node candidates are not.
	/// </summary>
	private bool createEdgeCandidates = true;
	private bool applyEdgeCandidates = true;
	private bool resetEdgeOrientation = true;
	private bool adjustEdgeBoxes = true;
	// Summary:
	//     Instantiates a new instance without a support instance.
	public HDE() {
	}
	// Summary:
	//     Gets or sets the YCE instance that is run by this stage.
	//
	// Remarks:
	//     This implementation delegates the calls to PF(FZE) and RF(FZE) to this
	//     support instance.
	public virtual YCE AV {
	    get {
		return support;
	    }
	    set {
		support = value;
	    }
	}
	// Summary:
	//     Creates the missing candidates, runs the support instance, applies the
	//     candidates to the labels and removes the candidates created here.
	//
	// Remarks:
	//     Does nothing if there is no support instance.
	public virtual void PF(FZE graph) {
	    if (support != null) {
		// Candidates are only created when the graph has none registered, so existing candidates
		// are used as given.
		if (this.ZW || this.IW) {
		    CreateCandidates(graph);
		}
		support.PF(graph);
		// Applying must come before removal, because ApplyCandidates reads the candidates through
		// the graph keys.
		this.ApplyCandidates(graph);
		// Removes only the maps created by this stage, leaving candidates supplied by the caller
		// registered.
		RemoveCandidates(graph);
	    }
	}
	// Summary:
	//     Gets or sets whether or not the boxes of edge label candidates are adjusted
	//     before they are applied to the labels.
	public virtual bool LW {
	    get {
		return adjustEdgeBoxes;
	    }
	    set {
		adjustEdgeBoxes = value;
	    }
	}
	// Summary:
	//     Gets or sets whether or not the orientation of node label boxes is reset,
	//     keeping their centers, when candidates are created.
	public virtual bool TW {
	    get {
		return resetNodeOrientation;
	    }
	    set {
		resetNodeOrientation = value;
	    }
	}
	// Summary:
	//     Gets or sets whether or not the orientation of edge label boxes is reset,
	//     keeping their centers, when candidates are created.
	public virtual bool RW {
	    get {
		return resetEdgeOrientation;
	    }
	    set {
		resetEdgeOrientation = value;
	    }
	}
	// Summary:
	//     This method basically delegates to the RF(FZE) method of its support instance.
	//     Returns false if there is no support instance.
	public virtual bool RF(FZE graph) {
	    if (support == null) {
		return false;
	    }
	    return support.RF(graph);
	}
	private void CreateCandidates(FZE graph) {
	    OBE edgeCandidates = graph.RE(JDE.S);
	    OBE ignored = graph.RE(JDE.L);
	    if (edgeCandidates == null && this.ZW) {
		edgeCandidateMap = graph.BC();
		graph.LC(JDE.S, edgeCandidateMap);
		for (YBE edges = graph.ZS(); edges.O; edges.G()) {
		    ABE edge = edges.PE;
		    FQE sourceLayout = graph.IC(edge.O);
		    FQE targetLayout = graph.IC(edge.G);
		    NQE edgeLayout = graph.ZC(edge);
		    UQE[] labels = graph.MC(edge);
		    IES candidates = new IES(labels.Length);
		    for (int i = 0; i < labels.Length; i++) {
			// Ignored labels get no entry, so the array is shorter than the label list and apply
			// must skip the same labels.
			if (ignored != null && ignored.M(labels[i])) {
			    continue;
			}
			TY box = labels[i].V.U(labels[i].K.DE, edgeLayout, sourceLayout, targetLayout, labels[i].F);
			// Turns the box upright (up vector 0, -1) while keeping its center, so only its
			// position and size are stored.
			if (resetEdgeOrientation) {
			    RY center = box.BS;
			    box.YE(0d, -1d);
			    box.BS = center;
			}
			// Stored relative to the source node center: a source at (100, 40) of size 20 x 10 has
			// center (110, 45), and a box at (130, 60) becomes (20, 15).
			TY relative = box.SS(-(sourceLayout.R + sourceLayout.F * 0.5), -(sourceLayout.K + sourceLayout.V * 0.5));
			candidates.M(new ZDE(relative, labels[i].Z));
		    }
		    // Every edge gets an array, which may be empty.
		    edgeCandidateMap.H(edge, candidates.GE((System.Array)new ZDE[candidates.Count]));
		}
	    }
	    OBE nodeCandidates = graph.RE(JDE.P);
	    if (nodeCandidates == null && this.IW) {
		nodeCandidateMap = graph.XS();
		graph.LC(JDE.P, nodeCandidateMap);
		for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
		    KSE node = nodes.RE;
		    FQE nodeLayout = graph.IC(node);
		    RQE[] labels = graph.QC(node);
		    IES candidates = new IES(labels.Length);
		    for (int i = 0; i < labels.Length; i++) {
			if (ignored != null && ignored.M(labels[i])) {
			    continue;
			}
			TY box = labels[i].V.I(labels[i].K.DE, nodeLayout, labels[i].F);
			if (resetNodeOrientation) {
			    RY center = box.BS;
			    box.YE(0d, -1d);
			    box.BS = center;
			}
			// Node candidates are stored relative to the node center, in the same way as edge
			// candidates.
			candidates.M(new ZDE(box.SS(-(nodeLayout.R + nodeLayout.F * 0.5), -(nodeLayout.K + nodeLayout.V * 0.5))));
		    }
		    nodeCandidateMap.H(node, candidates.GE((System.Array)new ZDE[candidates.Count]));
		}
	    }
	}
	private void RemoveCandidates(FZE graph) {
	    if (edgeCandidateMap != null) {
		graph.TC(JDE.S);
		graph.SC(edgeCandidateMap);
		edgeCandidateMap = null;
	    }
	    if (nodeCandidateMap != null) {
		graph.TC(JDE.P);
		graph.EC(nodeCandidateMap);
		nodeCandidateMap = null;
	    }
	}
	private void ApplyCandidates(FZE graph) {
	    OBE edgeCandidates = graph.RE(JDE.S);
	    OBE nodeCandidates = graph.RE(JDE.P);
	    OBE ignored = graph.RE(JDE.L);
	    // Nothing to do when neither kind of candidate is registered.
	    if (edgeCandidates == null && nodeCandidates == null) {
		return;
	    }
	    if (!applyEdgeCandidates && !applyNodeCandidates) {
		return;
	    }
	    // Edges are reached through the out-edges of each node, so every edge is visited once.
	    for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
		KSE node = nodes.RE;
		if (nodeCandidates != null && applyNodeCandidates) {
		    ZDE[] candidates = (ZDE[])nodeCandidates.Q(node);
		    RQE[] labels = graph.QC(node);
		    if (candidates != null && labels != null) {
			if (ignored != null) {
			    // Ignored labels consume no candidate, in line with how CreateCandidates leaves
			    // them out.
			    int next = 0;
			    for (int i = 0; i < labels.Length; i++) {
				if (!ignored.M(labels[i])) {
				    this.ApplyNodeCandidate(graph, node, labels[i], candidates[next++]);
				}
			    }
			} else if (candidates.Length == labels.Length) {
			    for (int i = 0; i < labels.Length; i++) {
				this.ApplyNodeCandidate(graph, node, labels[i], candidates[i]);
			    }
			}
		    }
		}
		if (edgeCandidates != null && applyEdgeCandidates) {
		    for (ABE edge = node.AE; edge != null; edge = edge.SE) {
			ZDE[] candidates = (ZDE[])edgeCandidates.Q(edge);
			UQE[] labels = graph.MC(edge);
			if (candidates == null || labels == null) {
			    continue;
			}
			if (ignored != null) {
			    int next = 0;
			    for (int i = 0; i < labels.Length; i++) {
				if (!ignored.M(labels[i])) {
				    this.ApplyEdgeCandidate(graph, edge, labels[i], candidates[next++]);
				}
			    }
			} else if (candidates.Length == labels.Length) {
			    for (int i = 0; i < labels.Length; i++) {
				this.ApplyEdgeCandidate(graph, edge, labels[i], candidates[i]);
			    }
			}
		    }
		}
	    }
	}
	private void ApplyEdgeCandidate(FZE graph, ABE edge, UQE label, ZDE candidate) {
	    IQE model = label.V;
	    TY box = candidate.L;
	    if (this.LW) {
		// Box adjustment happens before translation, on the stored box.
		EJE.ES(box);
	    }
	    NQE edgeLayout = graph.ZC(edge);
	    FQE sourceLayout = graph.IC(edge.O);
	    FQE targetLayout = graph.IC(edge.G);
	    // Undoes the source-center offset used when candidates were created; it must match how the
	    // candidates were stored.
	    if (FW || edgeCandidateMap != null) {
		box = box.SS(sourceLayout.R + sourceLayout.F * 0.5, sourceLayout.K + sourceLayout.V * 0.5);
	    }
	    // The box is turned into a model parameter and back, so the label ends up on a position
	    // the model allows, not on the raw box.
	    System.Object parameter = model.G(box, edgeLayout, sourceLayout, targetLayout);
	    TY modelBox = model.U(box.DE, edgeLayout, sourceLayout, targetLayout, parameter);
	    label.F = parameter;
	    label.K.NS(modelBox);
	}
	private void ApplyNodeCandidate(FZE graph, KSE node, RQE label, ZDE candidate) {
	    QQE model = label.V;
	    FQE nodeLayout = graph.IC(node);
	    TY box = candidate.L;
	    // Node candidates are stored relative to the node center, so they are translated back only
	    // when AW is set.
	    if (this.AW) {
		box = box.SS(nodeLayout.R + nodeLayout.F * 0.5, nodeLayout.K + nodeLayout.V * 0.5);
	    }
	    System.Object parameter = model.Q(box, nodeLayout);
	    TY modelBox = model.I(box.DE, nodeLayout, parameter);
	    label.F = parameter;
	    label.K.NS(modelBox);
	}
	// Summary:
	//     Gets or sets whether or not candidates are applied to edge labels.
	public virtual bool KW {
	    get {
		return applyEdgeCandidates;
	    }
	    set {
		applyEdgeCandidates = value;
	    }
	}
	// Summary:
	//     Gets or sets whether or not edge label candidates are moved by the center
	//     of the edge's source node before they are applied.
	public virtual bool FW {
	    get {
		return translateEdgeCandidates;
	    }
	    set {
		translateEdgeCandidates = value;
	    }
	}
	// Summary:
	//     Gets or sets whether or not candidates are applied to node labels.
	public virtual bool VW {
	    get {
		return applyNodeCandidates;
	    }
	    set {
		applyNodeCandidates = value;
	    }
	}
	// Summary:
	//     Gets or sets whether or not node label candidates are moved by the center
	//     of their node before they are applied.
	public virtual bool AW {
	    get {
		return translateNodeCandidates;
	    }
	    set {
		translateNodeCandidates = value;
	    }
	}
	// Summary:
	//     Gets or sets whether or not candidates are created for node labels when the
	//     graph has none registered.
	public virtual bool IW {
	    get {
		return createNodeCandidates;
	    }
	    set {
		createNodeCandidates = value;
	    }
	}
	// Summary:
	//     Gets or sets whether or not candidates are created for edge labels when the
	//     graph has none registered.
	public virtual bool ZW {
	    get {
		return createEdgeCandidates;
	    }
	    set {
		createEdgeCandidates = value;
	    }
	}
    }
}
