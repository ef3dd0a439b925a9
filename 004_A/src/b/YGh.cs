namespace b{public enum YGh:sbyte{v=0,B=1,O=2}}
