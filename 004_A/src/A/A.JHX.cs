/*
 * Declares PXR, a ZY with an OXR property UR plus WR and MR, the same shape as IRR.
 */
namespace A
{
 public interface PXR : ZY { OXR UR { get; } void WR(); void MR(); }
}
