/*
 * Internal contract of nine void methods that each take an XLU first; AU also takes a ZSU and an
 * FSU, and YU and FU take a PSU, WSU, ASU, VJ and IB.
 */
namespace A {
internal interface QXG {
	void AU(XLU U, ZSU G, FSU T);
	void YU(XLU U, PSU G, WSU T, ASU R, VJ S, IB Q);
	void FU(XLU U, PSU G, WSU T, ASU R, VJ S, IB Q);
	/// <summary>
	/// ZU, PU, DU, NU, MU and BU all have the same parameter list as QUU.NG.
	/// </summary>
	void ZU(XLU U, ZSU G, FSU T, ASU R);
	void PU(XLU U, ZSU G, FSU T, ASU R);
	void DU(XLU U, ZSU G, FSU T, ASU R);
	void NU(XLU U, ZSU G, FSU T, ASU R);
	void MU(XLU U, ZSU G, FSU T, ASU R);
	void BU(XLU U, ZSU G, FSU T, ASU R);
}
}
