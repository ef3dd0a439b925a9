/*
 * Declares internal PAR, whose L takes an object and returns a bool.
 */
namespace A
{
 internal interface PAR { bool L(object R); }
}
