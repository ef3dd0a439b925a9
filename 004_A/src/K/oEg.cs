namespace K {
using System;
internal abstract class oEg : okQ {
    protected oEg() {
    }
    /// <summary>
    /// The duplicate check runs first, so P never installs anything when a stage of this type is
    /// already registered.
    /// </summary>
    public virtual void jC(oki context) {
        a(context);
        // let subclasses install some other (transient) layout feature
        P(context);
    }
    protected virtual void P(oki context) {
    }
    /// <summary>
    /// Throws an exception if a feature of the same type as this stage has already been registered.
    /// </summary>
    protected virtual void a(oki context) {
        YA features = context.ad();
        // check if another instance of this stage is already registered as a feature object
        for (int i = 0, n = features.j; i < n; ++i) {
            okQ feature = (okQ)features.I(i);
            // Compares against the exact runtime type, so an instance of a subclass does not count
            // as a duplicate.
            if (okS.m(feature, 878, '̣') == GetType()) {
                throw new System.InvalidOperationException(("This feature has already been added: " + owt.aet.w<Type>(Rf.Np.V<object>(this, 35, 23), 'ʀ', 730)));
            }
        }
    }
    /// <summary>
    /// Convenient method that checks whether the feature with the given class has already been added to
    /// the given graph's feature list. Use this, if a layout stage can provide feature that has to be registered
    /// before/after calling the stage to check before add it.
    /// </summary>
    protected virtual void n(oki context, System.Type clazz) {
        YA features = context.ad();
        for (int i = 0, n = features.j; i < n; ++i) {
            okQ feature = (okQ)features.I(i);
            if ((object)okS.m(feature, 175, 'â') == clazz) {
                return;
            }
        }
        throw new System.InvalidOperationException(("The feature " + owt.aet.w<Type>(clazz, 'Ō', 278) + " must be added to the layouter before adding " + GetType().FullName));
    }
}
}
