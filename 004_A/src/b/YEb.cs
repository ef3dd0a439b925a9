namespace b{public enum YEb{x,y,b}}
