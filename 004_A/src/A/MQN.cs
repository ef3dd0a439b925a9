/*
 * One parameterless bool method carrying the SpecialName attribute.
 */
namespace A
{
  internal interface MQN
  {
    [System.Runtime.CompilerServices.SpecialName]
    bool W();
  }
}
