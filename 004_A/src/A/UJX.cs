/*
 * Sbyte flags enum of three single bits; combining all of them gives seven.
 */
namespace A {
using System;
[Flags]public enum UJX:sbyte{Z=1,T=2,Q=4}}
