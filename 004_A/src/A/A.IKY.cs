/*
 * Declares JDR, mapping a JGR and four doubles to an IP.
 */
namespace A
{
 public interface JDR { IP R(JGR R, double L, double S, double U, double W); }
}
