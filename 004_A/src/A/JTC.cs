/*
 * Charges a fixed penalty when a path moves into or out of a cell's close-node list, the EW.P list
 * that UTC fills. LE prices the step from G's cell to O's cell, and RE prices a candidate step
 * into a neighbour cell; both use CrossesNodeDistance. Nodes for which groupInfo.D holds are never
 * counted. SE must supply groupInfo and NE must run before any cost is asked, and ME drops the
 * per-edge references afterwards.
 */
namespace A {
///<summary>
/// Penalize path crossings a node if the route is too close to the respective
/// node.
///</summary>
///<remarks> Group nodes are considered as special cases by
/// <see cref="T:A.JTC"/>
///</remarks>
internal class JTC : RO {
	private double penalty;
	private KSE ? sourceNode;
	private KSE ? targetNode;
	private AY ? targetCellBounds;
	private OIC? groupInfo;
	private bool enabled;
	private ZRC? edgePath;
	public JTC() : base() {
	}
	protected internal override void ME() {
		base.ME();
		this.sourceNode = null;
		this.targetNode = null;
		this.targetCellBounds = null;
		this.groupInfo = null;
		this.edgePath = null;
	}
	protected internal override void SE(AW data) {
		base.SE(data);
		this.groupInfo = data.F;
	}
	protected internal override void NE(IW controller) {
		base.NE(controller);
		this.penalty = controller.EE.U.BS;
		this.enabled = this.penalty > 0.0;
		if (this.enabled) {
			ABE edge = EE.BE;
			this.sourceNode = edge.O;
			this.targetNode = edge.G;
			this.targetCellBounds = controller.VE.G;
			this.edgePath = BE.Q(edge);
		}
	}
	protected internal override double LE(KO path) {
		double d = 0.0;
		// Two separate penalties can apply, so with penalty 5 the result is 0, 5 or 10.
		if (this.enabled && path.G != null) {
			if (this.IsNearOtherNode(path.O)) {
				d += this.penalty;
			}
			if (this.CrossesNodeDistance(path.G, path.O)) {
				d += this.penalty;
			}
		}
		return d;
	}
	private bool IsNearOtherNode(PW cell) {
		DBE nodes = this.GetCloseNodes(cell);
		KSE ? found = null;
		// Only the first close node that is not D, the source or the target is tested; if it is
		// crossed by the edge path or lies near the target cell, the result is false whatever the
		// later nodes are.
		HG iterator = nodes.HE();
		while (iterator.I) {
			KSE node = (KSE)iterator.Z();
			if (this.groupInfo.D(node) || node == this.sourceNode || node == this.targetNode) {
				continue;
			}
			found = node;
			break;
		}
		if (found == null) {
			return false;
		}
		if (this.IsCrossedByEdge(found)) {
			return false;
		}
		if (this.IsCloseToTargetCell(found)) {
			return false;
		}
		return true;
	}
	internal override void RE(KO path, PW cell, CW[] intervals, SG[] steps, double[] costs, double[] otherCosts) {
		double d = 0.0;
		if (this.enabled && this.CrossesNodeDistance(path, cell)) {
			d = this.penalty;
		}
		if (d > 0) {
			JVC.P(costs, d);
		}
		this.JE("punish minimal node to edge distance", d, false);
	}
	private bool CrossesNodeDistance(KO path, PW cell) {
		PW current = path.O;
		DBE excluded = this.GetCoveringNodes(current);
		DBE currentNodes = this.GetCloseNodes(current);
		DBE nextNodes = this.GetCloseNodes(cell);
		// A node is entered when it is close to the next cell but not to the current one; it is
		// penalized unless it lies near the target cell or is crossed by the edge path.
		KSE entered = this.FindEnteredNode(currentNodes, nextNodes, excluded);
		if (entered != null && !this.IsCloseToTargetCell(entered) && !this.IsCrossedByEdge(entered)) {
			return true;
		}
		DBE nextExcluded = this.GetCoveringNodes(cell);
		// For a node left behind the test is the reverse: it is penalized only when it is near the
		// target cell or crossed, and only once the path is away from both endpoints.
		KSE left = this.FindLeftNode(currentNodes, nextNodes, nextExcluded);
		if (left == null) {
			return false;
		}
		bool affected = this.IsCloseToTargetCell(left) || this.IsCrossedByEdge(left);
		if (!affected) {
			return false;
		}
		return this.IsAwayFromEndpoints(path);
	}
	private bool IsAwayFromEndpoints(KO path) {
		bool allAtSource = true;
		bool allAtTarget = true;
		IW controller = EE;
		// Walks the chain through G; a flag stays true only while every cell is accepted by the
		// controller's PE or FE, or lists the source or target as close, and the walk ends once
		// both flags fail.
		for (KO step = path; (allAtSource || allAtTarget) && step != null; step = step.G) {
			PW cell = step.O;
			allAtSource &= controller.PE(cell) || this.GetCloseNodes(cell).Contains(this.sourceNode);
			allAtTarget &= controller.FE(cell) || this.GetCloseNodes(cell).Contains(this.targetNode);
		}
		return !allAtSource && !allAtTarget;
	}
	private bool IsCloseToTargetCell(KSE node) {
		return this.IsClose(this.targetCellBounds, node);
	}
	private bool IsCrossedByEdge(KSE node) {
		DBE segments = this.edgePath.P(false);
		if (!segments.G) {
			AY bounds = BE.K.PN(node);
			HG iterator = segments.HE();
			while (iterator.I) {
				EHE segment = (EHE)iterator.Z();
				RY line = this.edgePath.S(segment, false);
				if (bounds.TE(line)) {
					return true;
				}
			}
		}
		return false;
	}
	private bool IsClose(AY bounds, KSE node) {
		double distance = BE.V.GF;
		AY nodeBounds = BE.K.PN(node);
		CJE insets = CJE.Z(BE.K, node);
		// For KS 10, FS 20, HE 30, UE 40, distance 5 and insets T 1, L 2, K 3, R 4 the area is 4,
		// 13, 44, 56, the same area UTC registers for the node.
		AY area = new AY(nodeBounds.KS-distance-insets.T, nodeBounds.FS-distance-insets.L, nodeBounds.HE+2*distance+insets
			.T+insets.K, nodeBounds.UE+2*distance+insets.L+insets.R);
		return area.TE(bounds);
	}
	private KSE ? FindEnteredNode(DBE currentNodes, DBE nextNodes, DBE excluded) {
		HG iterator = nextNodes.HE();
		while (iterator.I) {
			KSE node = (KSE)iterator.Z();
			if (this.groupInfo.D(node) || currentNodes.Contains(node)) {
				continue;
			}
			if (!excluded.Contains(node)) {
				return node;
			}
			if (excluded.Contains(this.sourceNode) && nextNodes.Count > 1) {
				return node;
			}
		}
		return null;
	}
	private KSE ? FindLeftNode(DBE currentNodes, DBE nextNodes, DBE excluded) {
		HG iterator = currentNodes.HE();
		while (iterator.I) {
			KSE node = (KSE)iterator.Z();
			if (!this.groupInfo.D(node) && !nextNodes.Contains(node) && !excluded.Contains(node)) {
				return node;
			}
		}
		return null;
	}
	private DBE ? GetCloseNodes(PW cell) {
		return (DBE)cell.I(EW.P);
	}
	private DBE ? GetCoveringNodes(PW cell) {
		return (DBE)cell.I(EW.S);
	}
}
}
