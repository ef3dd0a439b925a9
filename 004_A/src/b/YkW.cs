namespace b{public enum YkW:sbyte{C=0x0,u=0x1}}
