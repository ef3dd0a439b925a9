namespace b{public enum YEL{T=0,P=1}}
