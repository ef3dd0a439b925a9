/*
 * Declares internal RYA: XR and RR take an OXR and an OXR array, while AR and LR take an OXR and
 * two CAL arrays.
 */
namespace A
{
 internal interface RYA
 {
  void XR(OXR R, OXR[] L);
  void RR(OXR[] R, OXR L);
  void AR(OXR R, CAL[] L, CAL[] S);
  void LR(OXR R, CAL[] L, CAL[] S);
 }
}
