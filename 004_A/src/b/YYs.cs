using System;
namespace b{[Flags]public enum YYs:sbyte{C=1,u=2,N=4}}
