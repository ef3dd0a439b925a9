namespace A
{
    /// <summary>
    /// Penalizes reentrances in partition grid cells.
    /// </summary>
    internal class SRC : RO
    {
        private double reentranceCost;
        private bool active;
        private VCE grid;

        public SRC()
        {
        }

        protected internal override void ME()
        {
            base.ME();
            grid = null;
        }

        protected internal override void SE(AW context)
        {
            base.SE(context);
            grid = VCE.CE(context.K);
        }

        protected internal override void NE(IW context)
        {
            base.NE(context);
            reentranceCost = EE.EE.U.TS;
            active = grid != null && reentranceCost > 0;
        }

        internal override void RE(KO path, PW target, CW[] steps, SG[] segments, double[] penalties, double[] weights)
        {
            double costs = 0;
            // path.BE is null for the first segment, which never counts as a reentrance.
            if (active && path.BE != null) //no penalty for first segment or if penalty is disabled
                if (IsReentrance(path, target))
                    costs = reentranceCost;
            JE("punish reentering partition grid cells", costs, false);
            if (costs > 0)
                JVC.P(penalties, costs);
        }

        /// <summary>
        /// Determines whether the candidate point leads the path back into a grid row or column
        /// it has already passed.
        /// </summary>
        private bool IsReentrance(KO path, PW candidate)
        {
            // The last two exit points give the direction of the most recent change of row or
            // column, which the step from current to candidate is compared against.
            PW lastExitPoint = EE.NE(0);
            int lastRow = GetRow(lastExitPoint);
            int lastColumn = GetColumn(lastExitPoint);
            PW secondLastExitPoint = EE.KE(0);
            int secondLastRow = GetRow(secondLastExitPoint);
            int secondLastColumn = GetColumn(secondLastExitPoint);
            PW current = path.O;

            int currentRow = GetRow(current);
            int currentColumn = GetColumn(current);
            int candidateRow = GetRow(candidate);
            int candidateColumn = GetColumn(candidate);

            // With second-last row 3, last row 1, current row 2 and candidate row 1, this returns
            // true.
            if (lastRow < secondLastRow && candidateRow < currentRow)
                return true;
            if (lastRow > secondLastRow && candidateRow > currentRow)
                return true;
            // With no row change between the exits, a step that turns back toward the second-last
            // exit's row is penalized.
            if (lastRow == secondLastRow && currentRow > secondLastRow && currentRow > candidateRow)
                return true;
            if (lastRow == secondLastRow && currentRow < secondLastRow && currentRow < candidateRow)
                return true;
            // Columns follow the same four rules as rows.
            if (lastColumn < secondLastColumn && candidateColumn < currentColumn)
                return true;
            if (lastColumn > secondLastColumn && candidateColumn > currentColumn)
                return true;
            if (lastColumn == secondLastColumn && currentColumn > secondLastColumn && currentColumn > candidateColumn)
                return true;
            if (lastColumn == secondLastColumn && currentColumn < secondLastColumn)
                return currentColumn < candidateColumn;
            return false;
        }

        /// <summary>
        /// Returns the partition grid row of the specified point or <code>-1</code>
        /// if it is outside the range of any partition grid row.
        /// </summary>
        private int GetRow(PW point)
        {
            // Indices are stored under EW.V by the grid-cell helper; -1 takes part in the
            // comparisons like any other index.
            System.Nullable<int> i = (System.Nullable<int>)point.I(EW.V);
            return i != null ? MAC.P(i) : -1;
        }

        /// <summary>
        /// Returns the partition grid column of the specified point or <code>-1</code>
        /// if it is outside the range of any partition grid column.
        /// </summary>
        private int GetColumn(PW point)
        {
            System.Nullable<int> i = (System.Nullable<int>)point.I(EW.I);
            return i != null ? MAC.P(i) : -1;
        }
    }
}
