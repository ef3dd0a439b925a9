/*
 * Finds the grid cells that a rectangle covers and hands an item to each of them. Q and J both use
 * the same lookup through P and differ only in calling O or G on every cell. So for equal bounds
 * they reach the same set of cells.
 */
namespace A {
    internal class PBD : HED {
       

        public PBD(double cellWidth,double cellHeight)
            : base(cellWidth,cellHeight) {
        }

        public override void Q(IH item,POA bounds) {
            double x=bounds.V;
            double y=bounds.O;
            double width=bounds.G;
            double height=bounds.Q;
            VK cells=this.P(x,y,width,height);
            BL cursor=cells.TA();
            // The loop ends once the cursor's J is false, so an empty cell list does nothing.
            while(true) {
                if(!cursor.J) {
                    break;
                }
                XED cell=(XED)cursor.M();
                cell.O(item);
            }
        }

        public override void J(IH item,POA bounds) {
            double x=bounds.V;
            double y=bounds.O;
            double width=bounds.G;
            double height=bounds.Q;
            VK cells=this.P(x,y,width,height);
            BL cursor=cells.TA();
            while(true) {
                if(!cursor.J) {
                    break;
                }
                XED cell=(XED)cursor.M();
                cell.G(item);
            }
        }

        public virtual VK P(double x,double y,double width,double height) {
            int firstColumn=this.D(x);
            int firstRow=this.P(y);
            // The end column and row come from the far edges and are included in the loops, so a
            // zero width or height still gives one column or row.
            int lastColumn=this.D(x+width);
            int lastRow=this.P(y+height);
            VK cells=new ZHA();
            // Rows form the outer loop, so cells are added row by row.
            for(int row=firstRow;row <= lastRow;row++) {
                for(int column=firstColumn;column <= lastColumn;column++) {
                    cells.L(this.P(column,row));
                }
            }
            return cells;
        }
    }
}
