/*
 * Base for layouter features. DD first runs a, which throws if a feature of this same runtime type
 * is already in the layouter's feature list. DD then runs the f hook, which subclasses override. Y
 * lets a subclass require that a feature of a given type is already present, and throws otherwise.
 */
namespace k {
internal abstract class cXS : cHz {
protected cXS() {
}
public virtual void DD(cHp layouter) {
a(layouter);
f(layouter);
}
protected virtual void f(cHp layouter) {
}
protected virtual void a(cHp layouter) {
HQ features = layouter.ad();
for (int index = 0; index < features.j; index++) {
cHz feature = (cHz)features.V(index);
if ((object)NF.xH.A<object>(feature, 899, 'Κ') == (object)GetType()) {
throw new System.InvalidOperationException(cdp.d<string, string>("This feature has already been added: ", HH.o<System.Type>(Hg.FH.Fs.h<object>(this, 'ɑ', 'Ȯ'), 'Ð', 239), 'ů', 'ŏ'));
}
}
}
protected virtual void Y(cHp layouter, System.Type featureType) {
HQ features = layouter.ad();
for (int index = 0; index < features.j; index++) {
cHz feature = (cHz)features.V(index);
if ((object)NF.xH.A<object>(feature, 819, '̪') == (object)featureType) {
return;
}
}
throw new System.InvalidOperationException("The feature " + HH.o<System.Type>(featureType, 'Ϣ', 989) + " must be added to the layouter before adding " + GetType().FullName);
}
}
}
