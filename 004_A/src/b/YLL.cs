namespace b{public enum YLL:sbyte{W=0,U=1}}
