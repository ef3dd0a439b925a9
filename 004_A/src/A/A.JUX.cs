/*
 * Declares internal TYA: VR takes an OEA, and the SpecialName method O returns a YXR.
 */
namespace A
{
 internal interface TYA
 {
  void VR(OEA R);
  [System.Runtime.CompilerServices.SpecialName]
  YXR O();
 }
}
