namespace b{public enum YER{t,M}}
