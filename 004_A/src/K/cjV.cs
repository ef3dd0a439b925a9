namespace k {
  /// <summary> Settings item that stores a value per item.
  /// 
  /// </summary>
  internal sealed class cjV : Xt {
    private Xj J;
    
    public cjV() {
      J = new Xj();
    }
    
    public override bool NF(object item) {
      // Only cja items are accepted; F still looks up any key.
      if (item is cja) {
        return true;
      } else {
        return false;
      }
    }
    
    public override object F(object item) {
      return J.NA(item);
    }
    
    /// <summary> Sets the value for a given item.
    /// 
    /// </summary>
    /// <param name="item">the item
    /// </param>
    /// <param name="value">the value
    /// </param>
    public void Y(cja item, object value) {
      // A later call for the same item replaces the stored value.
      J.P(item, value);
    }
  }
}
