using System;
namespace A {
///<summary>
/// Enables the penalization of paths that pass the corners of the source and
/// target nodes closer than the minimal node corner distance.
///<p>
/// During the update pass the start steps leaving the source node are clipped
/// to the range that keeps the minimal corner distance.
/// </p>
///<p>
/// During the solve pass routes entering the target node outside that range
/// are penalized.
/// </p>
///</summary>
internal class DTC : RO, WG {
	private const double Epsilon = 0.000001;
	private double minDistance;
	private double penalty;
	private bool enabled;
	private AY? targetBounds;
	private double innerMinY;
	private double innerMaxY;
	private double innerMinX;
	private double innerMaxX;
	public DTC() : base() {
	}
	protected internal override void NE(IW controller) {
		base.NE(controller);
		this.minDistance = controller.EE.J;
		this.penalty = controller.EE.U.CS;
		// Both a positive penalty and a positive corner distance are needed; with either one zero
		// the rule does nothing and is never registered with the update pass.
		this.enabled = this.penalty > 0 && this.minDistance > 0;
		if (this.enabled) {
			controller.U.PE(this);
			FZE layout = BE.K;
			ABE edge = EE.BE;
			this.targetBounds = layout.PN(edge.G);
			// Inner range of the target side that keeps the corner distance. Example: top 100,
			// height 60, distance 10 give 110 to 150.
			this.innerMinY = this.targetBounds.FS+this.minDistance;
			this.innerMaxY = this.targetBounds.FS+this.targetBounds.UE-this.minDistance;
			this.innerMinX = this.targetBounds.KS+this.minDistance;
			this.innerMaxX = this.targetBounds.KS+this.targetBounds.HE-this.minDistance;
		}
	}
	/// <summary>
	/// Deregisters on both exit hooks so that the listener added in NE never outlives the routing
	/// of this edge.
	/// </summary>
	protected internal override void AE(IW controller) {
		base.AE(controller);
		if (this.enabled) {
			controller.U.LE(this);
		}
	}
	protected internal override void IE(IW controller) {
		base.IE(controller);
		if (this.enabled) {
			controller.U.LE(this);
		}
	}
	protected internal override void ME() {
		base.ME();
		this.targetBounds = null;
	}
	protected internal override double LE(KO path) {
		if (!this.enabled) {
			return 0;
		}
		// Charges only the first step out of the source cells: the current cell must lie outside
		// and the previous one inside.
		if (EE.PE(path.O)) {
			return 0;
		}
		if (path.G == null) {
			return 0;
		}
		if (!EE.PE(path.G.O)) {
			return 0;
		}
		FZE layout = BE.K;
		ABE edge = EE.BE;
		AY sourceBounds = layout.PN(edge.O);
		CW interval = path.W;
		double low, high;
		if (!interval.R) {
			low = sourceBounds.KS+this.minDistance;
			high = sourceBounds.KS+sourceBounds.HE-this.minDistance;
		} else {
			low = sourceBounds.FS+this.minDistance;
			high = sourceBounds.FS+sourceBounds.UE-this.minDistance;
		}
		// Epsilon lets intervals that touch the allowed range exactly pass without a penalty,
		// despite rounding.
		if (interval.K+Epsilon<low || interval.F-Epsilon>high) {
			return this.penalty;
		}
		return 0;
	}
	protected internal override void PE(DBE startPaths) {
		if (!this.enabled) {
			return;
		}
		FZE layout = BE.K;
		IW controller = EE;
		ABE edge = controller.BE;
		AY sourceBounds = layout.PN(edge.O);
		int cellCount = controller.SE();
		for (int i = 0; i < cellCount; i++) {
			PW cell = controller.NE(i);
			KO cellPath = new KO(cell);
			DBE neighbors = BE.V.FV.H(cell);
			HG cells = neighbors.HE();
			while (cells.I) {
				PW neighbor = (PW)cells.Z();
				if (controller.PE(neighbor)) {
					continue;
				}
				CW border = VW.S(cell, neighbor);
				if (!border.R) {
					// A side no longer than twice the corner distance has no valid range left, so
					// no start step is created across it.
					if (!(sourceBounds.HE>2*this.minDistance)) {
						continue;
					}
					double min = Math.Max(border.K, sourceBounds.KS+this.minDistance);
					double max = Math.Min(border.F, sourceBounds.KS+sourceBounds.HE-this.minDistance);
					// An empty overlap of the border and the allowed range yields no start step,
					// which leaves only penalized ways out of that cell.
					if (min<max) {
						CW clipped = new CW(min, max, border.Z, false);
						AQE direction = VW.S(cellPath, neighbor);
						KO startPath = new KO(neighbor);
						startPath.G = cellPath;
						startPath.W = clipped;
						startPath.BE = direction;
						startPaths.M(startPath);
					}
				} else {
					if (!(sourceBounds.UE>2*this.minDistance)) {
						continue;
					}
					double min = Math.Max(border.K, sourceBounds.FS+this.minDistance);
					double max = Math.Min(border.F, sourceBounds.FS+sourceBounds.UE-this.minDistance);
					if (min<max) {
						CW clipped = new CW(min, max, border.Z, true);
						AQE direction = VW.S(cellPath, neighbor);
						KO startPath = new KO(neighbor);
						startPath.G = cellPath;
						startPath.W = clipped;
						startPath.BE = direction;
						startPaths.M(startPath);
					}
				}
			}
		}
	}
	internal override void RE(KO path, PW cell, CW[] intervals, SG[] steps, double[] costs, double[] otherCosts) {
		if (!this.enabled) {
			this.JE("min node corner dist penalty", 0.0, false);
			return;
		}
		bool entersTarget;
		PW current = path.O;
		// Only the step that crosses from outside into the target bounds is charged; steps already
		// inside stay free.
		if (DTC.IsInside(this.targetBounds, current)) {
			entersTarget = false;
		} else {
			entersTarget = DTC.IsInside(this.targetBounds, cell);
		}
		if (!entersTarget) {
			this.JE("min node corner dist penalty", 0.0, false);
			return;
		}
		base.RE(path, cell, intervals, steps, costs, otherCosts);
	}
	protected override double TE(KO path, PW cell, CW interval, SG step, double cost) {
		int d = 0;
		double low = interval.R ? this.innerMinY : this.innerMinX;
		double high = interval.R ? this.innerMaxY : this.innerMaxX;
		if (interval.K+Epsilon<low || interval.F-Epsilon>high) {
			// The penalty is truncated to an int, so fractional penalties lose their fraction and
			// values below one add nothing.
			d = (int)(d+this.penalty);
		}
		this.DE("min node corner dist penalty", d, false);
		return d;
	}
	/// <summary>
	/// Adds the part of the interval that keeps the minimal corner distance of the
	/// target node to the given list if the path enters the target node there.
	/// </summary>
	/// <param name="path">the currently computed path</param>
	/// <param name="cell">the cell observed</param>
	/// <param name="interval">the interval between the current cell and the cell observed</param>
	/// <param name="holes">the list that receives the clipped interval</param>
	/// <param name="controller">the update pass controller</param>
	public virtual void HE(KO path, PW cell, CW interval, DBE holes, IW controller) {
		// Unlike the other methods this one checks only the distance, because it is reached only
		// through the listener registration.
		if (this.minDistance<=0) {
			return;
		}
		bool vertical = interval.R;
		double extent = vertical?this.targetBounds.UE:this.targetBounds.HE;
		if (extent>2*this.minDistance && !DTC.IsInside(this.targetBounds, path.O) && DTC.IsInside(this.targetBounds, cell)) {
			double min = Math.Max(interval.K, vertical?this.innerMinY:this.innerMinX);
			double max = Math.Min(interval.F, vertical?this.innerMaxY:this.innerMaxX);
			if (min<max) {
				CW hole = new CW(min, max, interval.Z, vertical);
				holes.M(hole);
			}
		}
	}
	private static bool IsInside(AY bounds, PW cell) {
		// Epsilon counts cells lying on the border of the bounds as inside.
		return bounds.KS-Epsilon<cell.W
			&& bounds.FS-Epsilon<cell.BE
			&& cell.EE<bounds.KS+bounds.HE+Epsilon
			&& cell.SE<bounds.FS+bounds.UE+Epsilon;
	}
}
}
