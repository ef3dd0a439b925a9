/*
 * Declares PTR, a broad contract whose methods take and return NTR, VAR, OXR, QTR and YTR values.
 */
namespace A
{
 public interface PTR
 {
  NTR QR(bool R, int L);
  NTR YR(bool R, int L);
  void PR(NTR R, bool L);
  YXR DR(OXR R);
  void OA(OXR R);
  void JR(VAR R);
  void TR(VAR R);
  VAR GR(OXR R, bool L);
  /// <summary>
  /// GR, OR, ZR and HR each have an overload that adds a trailing VKR argument; the shorter form
  /// omits it.
  /// </summary>
  VAR GR(OXR R, bool L, VKR S);
  OXR FR(VAR R);
  VAR OR(NTR R, VAR L, OXR S);
  VAR OR(NTR R, VAR L, OXR S, VKR U);
  void KR(VAR R);
  VAR SA(NTR R, object L);
  VAR ZR(NTR R, OXR L);
  VAR ZR(NTR R, OXR L, VKR S);
  /// <summary>
  /// QA takes the nested type ZP.DP and an OXR array alongside an NTR.
  /// </summary>
  VAR QA(NTR R, ZP.DP L, OXR[] S);
  void YA(VAR R);
  /// <summary>
  /// IA and VA share one signature ending in two bools, and JA and TA take the same first three
  /// arguments without them.
  /// </summary>
  OXR IA(VAR R, VAR L, OXR S, bool U, bool W);
  OXR VA(VAR R, VAR L, OXR S, bool U, bool W);
  OXR JA(VAR R, VAR L, OXR S);
  OXR TA(VAR R, VAR L, OXR S);
  OXR KA(NTR R, OXR L, VAR S);
  OXR CA(OXR R);
  VAR GA(NTR R, OXR L);
  OXR FA(VAR R);
  QTR XA(VAR R);
  QTR RA(VAR R, VAR L, OXR S);
  QTR HR(VAR R, OXR L);
  QTR HR(VAR R, OXR L, VKR S);
  QTR UA(VAR R, object L, bool S);
  VAR AA(VAR R, NTR L, sbyte S);
  VAR LA();
  YTR NR(OXR R);
  YTR ER(OXR R);
  YTR BR(OXR R);
  void PA(OXR R);
  YTR DA(OXR R, bool L, IQR S);
  YTR ZA(OXR R, object L, object S);
  OXR WA(VAR R, VAR L);
  VAR MA(VAR R, object L, NTR S, OXR U);
 }
}
