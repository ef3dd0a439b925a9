/*
 * A VI-returning method, a bool method, a parameterless void method, and two methods that each
 * take a VI and an int.
 */
namespace A
{
  internal interface OJN
  {
    // methods
    VI K();
    bool F();
    void O();
    void G(VI W, int S);
    void U(VI W, int S);
  }
}
