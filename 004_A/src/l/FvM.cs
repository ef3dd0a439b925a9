namespace l
{
  /// <summary>
  /// Provides a scope object for each <see cref="FvK"/>.
  /// </summary>
  internal sealed class FvM : Yu{
    private Yg scopes;

    public FvM(){
      this.scopes = new Yg();
    }

    /// <summary>
    /// Answers whether the provided object is an instance of <see cref="FvK"/>.
    /// </summary>
    /// <param name="data"> The object to test.</param>
    /// <returns> True if data is an instance of <see cref="FvK"/>, false if not.
    /// </returns>
    public override bool xU(object data){
      if (data is FvK) {
        return true;
      }
      else {
        return false;
      }
    }

    /// <param name="key"> The object whose scope is requested.</param>
    /// <returns> The scope stored for the given object.
    /// </returns>
    public override object U(object key){
      // Returns whatever was stored for the key, with no check that it is a connector.
      return this.scopes.xq(key);
    }

    /// <summary>
    /// Stores the given scope for the given object.
    /// </summary>
    public void J(FvK mpce, object scope){
      // A second call for the same connector replaces the scope stored before.
      this.scopes.W(mpce, scope);
    }

    internal static char I<T>(T value, int index, char fallback, int key) where T : class{
      char result = '\0';
      byte[] first = Fvl.WL;
      byte[] second = Kq.S;
      byte[] third = FYY.WC;
      byte[] fourth = Feb.WV;
      int counter = 0;
      int state = first[39];
      while (true) {
        switch (state) {
        case 0:
        case 7:
          return result;
        case 1:
        case 3:
          state = 5;
          break;
        case 2:
          result = ((string)(object)value)[index];
          state = 10;
          break;
        case 4:
          result = fallback;
          state = first[24] / 6;
          break;
        case 5:
          if (((fallback ^ key) - 82 ^ counter) == 0) {
            state = second[106] - 91;
          }
          else {
            state = 4;
          }
          break;
        case 6:
        case 11:
          state = fourth[400] - 138;
          break;
        case 10:
          counter++;
          if ((fallback * fallback + fallback) % 2 == 0) {
            state = third[515] - third[377];
          }
          else {
            state = 3;
          }
          break;
        default:
          counter = 0;
          state = first[39];
          break;
        }
      }
    }
  }
}
