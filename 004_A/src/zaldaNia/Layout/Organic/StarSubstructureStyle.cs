/*
 * Lists star styles; Radial, SeparatedRadial and Circular take values 3 to 5.
 */
namespace zaldaNia.Layout.Organic
{
  public enum StarSubstructureStyle : sbyte
  {
    None,
    Radial = 3,
    SeparatedRadial = 4,
    Circular = 5,
  }
}
