/*
 * Declares internal PSA, whose LR takes a TOA and a ZKA.
 */
namespace A
{
 internal interface PSA { void LR(TOA R, ZKA L); }
}
