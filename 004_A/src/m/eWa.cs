/*
 * Lets a feature register itself on a layouter at most once. an first runs the duplicate check a,
 * then the hook r, which does nothing here. a walks the layouter's feature list from ad() and
 * throws InvalidOperationException when any entry's zO.M value is the same object as this
 * instance's runtime type. H instead throws unless some entry matches the given type.
 */
namespace m {
    
    
    /// <summary>
    ///  Base class for features that can be added only once to a layouter.
    /// </summary>
    internal abstract class eWa : eeq {
        
        protected eWa() {
        }
        
        public virtual void an(eeN layouter) {
            a(layouter);
            r(layouter);
        }
        
        protected virtual void r(eeN layouter) {
        }
        
        protected virtual void a(eeN layouter) {
            WU features = layouter.ad();
            for (int i = 0; (i < features.u); i++) {
                eeq feature = ((eeq)(features.I(i)));
                if (((object)zO.M<object>(feature, 273, 280) == (object)GetType())) {
                    throw new System.InvalidOperationException(eHW.RlI.E<string, string>("This feature has already been added: ", eOe.Y<System.Type>(eeD.f<object>(this, 558, 556), 48, 'D'), '\u026F', 538));
                }
            }
        }
        
        protected virtual void H(eeN layouter, System.Type type) {
            WU features = layouter.ad();
            for (int i = 0; (i < features.u); i++) {
                eeq feature = ((eeq)(features.I(i)));
                if (((object)zO.M<object>(feature, 32, 41) == (object)type)) {
                    return;
                }
            }
            throw new System.InvalidOperationException("The feature " + eOe.Y<System.Type>(type, 650, '\u02FE') + " must be added to the layouter before adding " + GetType().FullName);
        }
    }
}
