/*
 * Internal contract with one void method that takes a bool and carries SpecialName.
 */
namespace A
{
  internal interface LQN
  {
    // properties
    [System.Runtime.CompilerServices.SpecialName]
    void W(bool W);
  }
}
