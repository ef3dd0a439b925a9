/*
 * Declares IRR, a ZY exposing a VAR property and two parameterless methods.
 */
namespace A
{
 public interface IRR : ZY { VAR IR { get; } void WR(); void MR(); }
}
