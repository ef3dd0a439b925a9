/*
 * One method that returns a QR built from a WGN and four doubles.
 */
namespace A
{
  public interface WZN
  {
    QR W(WGN W, double S, double H, double K, double F);
  }
}
