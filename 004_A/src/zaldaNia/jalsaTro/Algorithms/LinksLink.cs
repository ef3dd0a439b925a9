/*
 * A doubly linked list cell holding one object payload; only code in this assembly sets next and
 * prev, while Succ and Pred merely read them.
 */
namespace zaldaNia.jalsaTro.Algorithms {
  public class LinksLink {

    internal LinksLink next;
    internal LinksLink prev;

    internal LinksLink(object obj) {
      this.link = obj;
    }

    virtual public LinksLink Succ() {
      return next;
    }

    virtual public LinksLink Pred() {
      return prev;
    }

    virtual public object Link { get { return link; } set { link = value; } }
    internal object link;
  }
}
