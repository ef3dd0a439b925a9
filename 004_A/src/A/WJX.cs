/*
 * Sbyte flags enum with two single bits; combining both gives three.
 */
namespace A {
using System;
[Flags]public enum WJX:sbyte{Z=1,T=2}}
