/*
 * Node that stands for a child between an owner NLf and a target NLf, kept in the owner's child
 * list through entry. D marks it removed and unlinks that entry. While removed, pu returns true,
 * so NLY edges whose source is this node switch their source to owner. Its index and names come
 * from the owner's index.
 */
using System;

namespace K
{
    internal sealed class NLe : NLC
    {
        private NLf owner;
        private NLf target;
        private NLJ entry;
        private bool removed;

        internal NLe(NLf source, NLf destination)
        {
            owner = source;
            this.target = destination;
        }

        public override String ToString()
        {
            if (q != null) 
            {
                return pc() + "^" + this.target.pc() + ": " + q;
            }
            return pc() + "^" + this.target.pc();
        }

        internal override String pm()
        {
            return pc() + "^" + this.target.pc();
        }

        internal override NLf pF()
        {
            return owner;
        }

        internal NLf v()
        {
            return this.target;
        }

        /// <summary>
        /// Reverses this node's edge list and flips the sign of the target's tree edge.
        /// </summary>
        internal void w()
        {
            q.D();
            if (this.target != null) {
                this.target.fH().l();
            }
        }

        internal void D()
        {
            removed = true;
            if (entry != null) 
            {
                entry.P();
            }
            entry = null;
        }

        /// <summary>
        /// Clears the flag only; the child-list entry dropped by D is not restored.
        /// </summary>
        internal void l()
        {
            removed = false;
        }

        internal void du(NLJ listEntry) 
        {
            entry = listEntry;
        }

        internal override int pc()
        {
            return owner.pc();
        }

        internal bool du(int value) 
        {
            return this.target.fO() < value;
        }

        internal bool P(int value) 
        {
            return this.target.fO() == value;
        }

        internal override bool pu()
        {
            return removed;
        }
    }
}
