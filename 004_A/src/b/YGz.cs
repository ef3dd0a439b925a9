namespace b{public enum YGz:sbyte{S=0,E=1,j=2}}
