/*
 * Declares internal RKA, whose G maps a YKA and a TOA to a double.
 */
namespace A
{
 internal interface RKA { double G(YKA R, TOA L); }
}
