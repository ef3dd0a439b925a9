/*
 * Works like the node-distance cost but only for nodes where groupInfo.D holds. LE penalizes a
 * step whose current or previous cell is close to such a node other than the source, and RE
 * penalizes a candidate step that enters or leaves a group's close area. Close and covering lists
 * come from the EW.P and EW.S cell properties. SE supplies groupInfo, and NE reads the edge, its
 * end cells and the penalty.
 */
namespace A {
///<summary>
/// Penalize path crossings a node if the node is too close to the respective
/// path.
///</summary>
///<remarks>Group nodes are considered as special cases by
/// <see cref="T:A.MTC"/>
///</remarks>
internal class MTC : RO {
	private double penalty;
	private KSE ? sourceNode;
	private KSE ? targetNode;
	private AY ? sourceCellBounds;
	private AY ? targetCellBounds;
	private OIC? groupInfo;
	private bool enabled;
	public MTC() : base() {
	}
	protected internal override void ME() {
		base.ME();
		this.sourceNode = null;
		this.targetNode = null;
		this.sourceCellBounds = null;
		this.targetCellBounds = null;
		this.groupInfo = null;
	}
	protected internal override void SE(AW data) {
		base.SE(data);
		this.groupInfo = data.F;
	}
	protected internal override void NE(IW controller) {
		base.NE(controller);
		this.sourceNode = controller.BE.O;
		this.targetNode = controller.BE.G;
		this.sourceCellBounds = controller.LE.G;
		this.targetCellBounds = controller.VE.G;
		this.penalty = controller.EE.U.ES;
		// All fields are set whatever the penalty; only LE and RE check enabled.
		this.enabled = this.penalty > 0.0;
	}
	protected internal override double LE(KO path) {
		if (!this.enabled) {
			return 0.0;
		}
		double d = 0.0;
		if (path.G != null) {
			PW current = path.O;
			PW previous = path.G.O;
			bool currentNearGroup = this.IsNearOtherGroup(current);
			bool previousNearGroup = this.IsNearOtherGroup(previous);
			// The penalty is added once even when both cells qualify, so a step costs either 0 or
			// the penalty.
			if (currentNearGroup || previousNearGroup) {
				d += this.penalty;
			}
		}
		return d;
	}
	internal override void RE(KO path, PW cell, CW[] intervals, SG[] steps, double[] costs, double[] otherCosts) {
		if (!this.enabled) {
			this.JE("punish minimal group node to edge distance", 0.0, false);
			return;
		}
		double d = 0.0;
		if (this.CrossesGroupDistance(path, cell)) {
			d = this.penalty;
		}
		if (d > 0.0) {
			JVC.P(costs, d);
		}
		this.JE("punish minimal group node to edge distance", d, false);
	}
	private bool IsNearOtherGroup(PW cell) {
		HG nodes = this.GetCloseNodes(cell).HE();
		while (nodes.I) {
			KSE node = (KSE)nodes.Z();
			// Only the source is skipped; a D node that is the target still counts.
			if (this.groupInfo.D(node) && node != this.sourceNode) {
				return true;
			}
		}
		return false;
	}
	private bool CrossesGroupDistance(KO path, PW cell) {
		PW current = path.O;
		DBE excluded = this.GetCoveringNodes(current);
		DBE currentNodes = this.GetCloseNodes(current);
		DBE nextNodes = this.GetCloseNodes(cell);
		KSE entered = this.FindEnteredGroup(currentNodes, nextNodes, excluded);
		// An entered group is penalized unless it lies near the target cell; there is no
		// edge-crossing exception here.
		if (entered != null && !this.IsCloseToTargetCell(entered)) {
			return true;
		}
		DBE nextExcluded = this.GetCoveringNodes(cell);
		KSE left = this.FindLeftGroup(currentNodes, nextNodes, nextExcluded);
		if (left == null) {
			return false;
		}
		bool closeToSource = this.IsCloseToSourceCell(left);
		bool closeToTarget = this.IsCloseToTargetCell(left);
		bool notPE = !path.PE();
		// Leaving a group is charged only when it is near the target cell; then path.PE() charges
		// at once, leaving the source is free, and otherwise the charge applies unless the group
		// is near the source cell and is the target itself.
		if (!closeToTarget) {
			return false;
		}
		if (!notPE) {
			return true;
		}
		if (left == this.sourceNode) {
			return false;
		}
		if (!closeToSource) {
			return true;
		}
		return left != this.targetNode;
	}
	private bool IsCloseToTargetCell(KSE node) {
		return this.IsClose(this.targetCellBounds, node);
	}
	private bool IsCloseToSourceCell(KSE node) {
		return this.IsClose(this.sourceCellBounds, node);
	}
	private bool IsClose(AY bounds, KSE node) {
		double distance = BE.V.GF;
		AY nodeBounds = BE.K.PN(node);
		CJE insets = CJE.Z(BE.K, node);
		// Same enlarged area UTC registers: the node bounds grown by the distance on each side and
		// by the insets T, L, K and R.
		AY area = new AY(nodeBounds.KS-distance-insets.T, nodeBounds.FS-distance-insets.L, nodeBounds.HE+2*distance+insets.T+insets.K, nodeBounds
			.UE+2*distance+insets.L+insets.R);
		return area.TE(bounds);
	}
	private KSE ? FindEnteredGroup(DBE currentNodes, DBE nextNodes, DBE excluded) {
		HG nodes = nextNodes.HE();
		while (nodes.I) {
			KSE node = (KSE)nodes.Z();
			if (this.groupInfo.D(node) && !currentNodes.Contains(node) && !excluded.Contains(node)) {
				return node;
			}
		}
		return null;
	}
	private KSE ? FindLeftGroup(DBE currentNodes, DBE nextNodes, DBE excluded) {
		HG nodes = currentNodes.HE();
		while (nodes.I) {
			KSE node = (KSE)nodes.Z();
			if (this.groupInfo.D(node) && !nextNodes.Contains(node) && !excluded.Contains(node)) {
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
