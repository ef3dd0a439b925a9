/*
 * Declares internal TAL, a ZY whose VR takes an OXR array.
 */
namespace A
{
 internal interface TAL : ZY { void VR(OXR[] R); }
}
