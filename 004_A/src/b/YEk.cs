namespace b{public enum YEk:sbyte{E=2,o=3}}
