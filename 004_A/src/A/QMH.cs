/*
 * One method taking three LJ values and one parameterless void method.
 */
namespace A
{
  public interface QMH
  {
    void M(LJ W, LJ S, LJ H);
    void L();
  }
}
