namespace b{public enum YLU:sbyte{R=0,o=1,W=2}}
