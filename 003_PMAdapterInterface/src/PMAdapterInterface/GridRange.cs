namespace PMAdapterInterface
{
    /// <summary>
    /// Represent range in the row-major order, consisting
    /// of from cell and to cell. 
    /// </summary>
    public struct GridRange
    {
        GridRC from;
        GridRC to;

        /// <summary>
        /// verify has an empty body, so any pair of cells is accepted here.
        /// </summary>
        public GridRange(GridRC _from, GridRC _to)
        {
            from = _from;
            to = _to;
            verify();
        }

        /// <summary>
        /// Make sure the range is valid.
        /// </summary>
        private void verify()
        {
        }

        /// <summary>
        /// This creates the range composed from one cell.
        /// </summary>
        /// <param name="_from"></param>        
        public GridRange(GridRC _from): this(_from,GridRC.End)
        {}

        /// <summary>
        /// If this range is composed from one cell, this will
        /// be this cell. Else this will be lower-left cell.
        /// </summary>
        public GridRC From
        {
            get { return from; }
            set { from = value; }
        }

        /// <summary>
        /// If this range is composed from one cell, this will
        /// be this cell. Else this will be upper-right cell.
        /// </summary>
        public GridRC To
        {
            get { return to; }
            set { to = value; }
        }

        /// <summary>
        /// Shows how many columns are covered by this range.
        /// </summary>
        public int ColumnsCount 
        {
            // Counts are inclusive. From (2,1) to (4,3) gives 3 columns and 3 rows. When To is End
            // (-1), the count is zero or negative.
            get { verify(); return to.Column - from.Column + 1; }
        }

        /// <summary>
        /// Shows how many rows are covered by this range.
        /// </summary>
        public int RowsCount
        {
            get { verify(); return to.Row - from.Row + 1; }
        }

        /// <summary>
        /// True if this range is open (covers more then single cell)
        /// and semi-open (bottom right cell in From, and To is a cell
        /// with end row or column flag set.)
        /// </summary>
        public bool IsSemiOpen 
        {
            // A range is semi-open if To carries an end flag on either its row or its column.
            get { return to.RowIsEnd || to.ColumnIsEnd; }
        }

        /// <summary>
        /// True if this range is composed from the single cell, as
        /// opposed to open and closed ranges.
        /// </summary>
        public bool IsSingleCell
        {
            // A range whose From and To are both End is not treated as a single cell.
            get { verify(); return (from == to) && from!=GridRC.End; }
        }


        /// <summary>
        /// Two ranges are equal if their To and From are equal.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(GridRange left, GridRange right)
        {
            if (left.from != right.from) return false;
            if (left.to != right.to) return false;

            return true;
        }

        /// <summary>
        /// Negation of ==.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(GridRange left, GridRange right)
        {
            return !(left==right);
        }

        /// <summary>
        /// Static value representing full range.
        /// </summary>
        public readonly static GridRange Full = new GridRange(GridRC.Start, GridRC.End);

        /// <summary>
        /// Overloaded function.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Equals(GridRange obj)
        {
            return obj.from == from && obj.to == to;
        }

        /// <summary>
        /// Overloaded function.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // An exact type match is required; boxed GridRange values are the only objects that
            // can be equal.
            if (obj.GetType() != typeof (GridRange)) return false;

            return Equals((GridRange) obj);
        }

        /// <summary>
        /// Overloaded function.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // 397 is an odd multiplier that mixes From before it is combined with To; overflow
                // wraps because of unchecked.
                return (from.GetHashCode()*397) ^ to.GetHashCode();
            }
        }
    }
}
