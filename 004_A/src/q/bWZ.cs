namespace q {
    /// <summary>
    /// Maps bWO events to geometry values. Only bWO keys are accepted.
    /// </summary>
    internal sealed class bWZ : yf {
        private yG map;
        public bWZ() {
            map=new yG();
        } //end of constructor DataProviderToGeometryMap
        public override bool GX(object key) {
            return key is bWO;
        }
        public override object p(object key) {
            return map.Gy(key);
        } //end of method get
        public void M(bWO key, object value) {
            map.No(key,value);
        } //end of method set
    }
}
