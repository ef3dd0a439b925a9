namespace A{
    using System;

    // Summary:
    //     A labeling algorithm that places edge labels by choosing among the candidates
    //     registered with the graph.
    //
    // Remarks:
    //     The choice is made by a candidate selector that rates candidates by how well
    //     they match the placement preference of their label.
    public class DDE : JG {
	private SX selector;
	// Summary:
	//     Instantiates a new instance using the default candidate selector.
	public DDE()  : base() {
	    selector = new VX();
	    selector.YV = true;
	    selector.UV = true;
	}
	// Summary:
	//     Gets or sets the selector instance that chooses the candidates to use.
	// Returns:
	//     the selector instance that chooses the candidates to use.
	public virtual SX PW {
	    get {
		return selector;
	    }
	    set {
		selector = value;
	    }
	}
	// Summary:
	//     This implementation basically just returns true.
	public override bool RF(FZE graph)  {
	    return true;}
	// Summary:
	//     Runs the support instance, if any, and then places the edge labels of the
	//     given graph using the registered candidates.
	public override void PF(FZE graph) {
	    // The support instance runs first, so candidates it creates or changes are already in the
	    // graph when labels are placed.
	    YCE support = AV; if (support != null) { support.PF(graph);}
	    this.PlaceEdgeLabels(graph);
	}
	private void PlaceEdgeLabels(FZE graph) {
	    // Labels are placed on a copy, and candidates are looked up through the original edge of
	    // each copied edge.
	    CQE copy = new CQE(graph);
	    MBE labelList = new MBE();
	    OBE candidateMap = graph.RE(JDE.S);
	    // The candidate map is required; without it there is nothing to choose from.
	    if (candidateMap == null) {
		throw new System.InvalidOperationException("No LabelLayoutData registered with graph!");
	    }
	    for (YBE edges = copy.ZS(); edges.O; edges.G()) {
		ABE edge = edges.PE;
		ABE original = (ABE)copy.RP(edge);
		UQE[] labels = copy.HC(edge);
		ZDE[] candidates = (ZDE[])candidateMap.Q(original);
		NQE edgeLayout = copy.ZC(edge);
		FQE sourceLayout = copy.IC(edge.O);
		FQE targetLayout = copy.IC(edge.G);
		for (int i = 0; i < labels.Length; i++) {
		    // Candidates are matched to labels by index, so each edge needs at least as many
		    // candidates as labels.
		    ZDE candidate = candidates[i];
		    // Candidates whose preference has PE set are skipped in both passes, so their labels
		    // keep their current model and box.
		    if (candidate.Q.PE) {
			continue;
		    }
		    YQE label = (YQE)labels[i];
		    // The label's own model is replaced so that the selector only sees positions derived
		    // from this candidate.
		    label.Q = new DDE.CandidateModel(candidate, edge);
		    object parameter = label.V.H;
		    TY box = label.V.U(candidate.L.DE, edgeLayout, sourceLayout, targetLayout, parameter);
		    label.F = parameter;
		    label.K = box;
		    label.Z = candidate.Q;
		    labelList.M(label);
		}
	    }
	    // With no labels to place, the selector is not run.
	    if (labelList.G) {
		return;
	    }
	    selector.MV = new DDE.CandidateProfit();
	    selector.BA(copy, new MBE(), labelList);
	    for (YBE edges = copy.ZS(); edges.O; edges.G()) {
		ABE edge = edges.PE;
		ABE original = (ABE)copy.RP(edge);
		UQE[] labels = copy.HC(edge);
		ZDE[] candidates = (ZDE[])candidateMap.Q(original);
		for (int i = 0; i < labels.Length; i++) {
		    ZDE candidate = candidates[i];
		    if (candidate.Q.PE) {
			continue;
		    }
		    UQE label = labels[i];
		    IQE model = label.V;
		    // Converts the selector's chosen parameter back into a box and stores it in the
		    // candidate, so the candidate array carries the result.
		    TY box = model.U(candidate.L.DE, copy.ZC(edge), copy.IC(edge.O), copy.IC(edge.G), label.F);
		    candidate.L = box;
		}
	    }
	}
	private class CandidateModel : IQE {
	    internal YHE model;
	    internal ZDE candidate;
	    internal ABE edge;
	    internal CandidateModel(ZDE candidate, ABE edge) {
		this.edge = edge;
		this.candidate = candidate;
		// An unconstrained preference uses a different model setting than one with RE set.
		if (this.IsUnconstrained()) {
		    model = new YHE(XME.P);
		    return;
		}
		model = new YHE(XME.S);
	    }
	    internal virtual bool IsUnconstrained() {
		AHE preference = candidate.Q;
		return !preference.RE;
	    }
	    public virtual System.Object G(TY box, NQE edgeLayout, FQE sourceLayout, FQE targetLayout) {
		// Only the parameter of the candidate itself is used here, so deriving a parameter from an
		// arbitrary box is not supported.
		throw new System.NotSupportedException();
	    }
	    public virtual System.Object H {
		get {
		    FZE graph = (FZE)edge.H;
		    NQE edgeLayout = graph.JC(edge);
		    FQE sourceLayout = graph.JC(edge.O);
		    FQE targetLayout = graph.JC(edge.G);
		    return model.G(candidate.L, edgeLayout, sourceLayout, targetLayout);
		}
	    }
	    public virtual MBE O(UQE label, NQE edgeLayout, FQE sourceLayout, FQE targetLayout) {
		YHE.UHE current = (YHE.UHE)model.G(candidate.L, edgeLayout, sourceLayout, targetLayout);
		AHE preference = candidate.Q;
		int placement = (sbyte)preference.U;
		MBE result = model.O(label, edgeLayout, sourceLayout, targetLayout);
		for (QEE cell = result.LE; cell != null; cell = cell.T()) {
		    JQE labelCandidate = (JQE)cell.K;
		    YHE.UHE ratio = (YHE.UHE)labelCandidate.JS;
		    // A source preference drops positions at or after the candidate's ratio, and a target
		    // preference drops those at or before it; side 3 or 4 is dropped unless the preference
		    // allows it.
		    if ((placement == 1 && ratio.Z >= current.Z)
			|| (placement == 2 && ratio.Z <= current.Z)
			|| (!preference.TE && ratio.I == 3)
			|| (!preference.KE && ratio.I == 4)) {
			result.ME(cell);
		    }
		}
		// The candidate's own box is always offered in addition to the filtered model positions.
		JQE own = new JQE(new RY(candidate.V, candidate.I), new LY(candidate.R, candidate.K), current, label, !this.IsUnconstrained());
		result.M(own);
		return result;
	    }
	    public virtual TY U(LY size, NQE edgeLayout, FQE sourceLayout, FQE targetLayout, System.Object parameter) {
		return model.U(size, edgeLayout, sourceLayout, targetLayout, parameter);
	    }
	}
	internal class CandidateProfit : IDE {
	    public CandidateProfit() {
	    }
	    public virtual double SE(DQE candidate) {
		// Anything that is not an edge label gets the top rating.
		if (!(candidate.AS is UQE)) {
		    return 1d;
		}
		UQE label = (UQE)candidate.AS;
		AHE preference = label.Z;
		object parameter = candidate.JS;
		if (!(parameter is YHE.UHE)) {
		    // Parameters that are not ratios cannot be measured, so they get a fixed slightly
		    // lower rating.
		    return 0.9;
		}
		YHE.UHE ratio = (YHE.UHE)parameter;
		if (preference.NE && !preference.PE && !preference.LE) {
		    // Source only: ratio 0.2 rates 0.8, so positions nearer the source rate higher.
		    return 1d - ratio.Z;
		}
		if (!preference.NE && !preference.PE && preference.LE) {
		    return ratio.Z;
		}
		// Center or mixed preferences: ratio 0.5 rates 1 and ratio 0.9 rates 0.6.
		return 1d - System.Math.Abs(0.5 - ratio.Z);
	    }
	}
    }
}
