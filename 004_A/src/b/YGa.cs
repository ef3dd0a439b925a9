namespace b{public enum YGa:sbyte{j=0,v=3,A=4}}
