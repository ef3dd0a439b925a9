namespace q {
    /// <summary>
    /// Maps subtree keys to values. Only kJ keys are accepted.
    /// </summary>
    internal sealed class bWa : yf {
        private yG map;
        public bWa() {
            map=new yG();
        } //end of constructor ToSubtreeNodeMapping
        public override bool GX(object key) {
            return key is kJ;
        }
        public override object p(object key) {
            return map.Gy(key);
        } //end of method get
        public  void H(kJ key, object value) {
            map.No(key,value);
        } //end of method set
    }
}
