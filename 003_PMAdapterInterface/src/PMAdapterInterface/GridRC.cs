using System;

namespace PMAdapterInterface
{
    /// <summary>
    /// Row-column pair. 
    /// One can set end row or column flag in order to make this row-column
    /// pair representing end-of-table. 
    /// </summary>
    public struct GridRC
    {
        /// <summary>
        /// This constant represent custom end of table
        /// </summary>
        const int EndVal = -1;

        /// <summary>
        /// Row number
        /// </summary>
        int row;
        /// <summary>
        /// Column number
        /// </summary>
        int column;

        public GridRC(int _row, int _column)
        {
            row = _row;
            column = _column;

        }

        /// <summary>
        /// The value is unpacked with the row in the high 32 bits and the column in the low 32
        /// bits, the inverse of ToUInt64.
        /// </summary>
        public GridRC(UInt64 _val)
        {
            column = (int) _val;
            row = (int) (_val >> 32);
        }

        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        /// <summary>
        /// The cast is unchecked, so -1 (End) reads as uint.MaxValue. The ordering operators rely
        /// on this to sort end flags after every real index.
        /// </summary>
        public uint RowU
        {
            get{return (uint)row; }
        }
        public uint ColumnU
        {
            get { return (uint)column; }
        }


        public int Column
        {
            get { return column; }
            set { column = value; }
        }

        /// <summary>
        /// Row in the high half and column in the low half. For example, (1,2) gives
        /// 0x0000000100000002. A negative column is taken as its unsigned 32-bit value, so it
        /// fills only the low half.
        /// </summary>
        public UInt64 ToUInt64()
        {
            UInt64 res=(UInt64) row;
            res = res << 32;
            res += (UInt64)(uint)column;
            return res;
        }


        /// <summary>
        /// End status is tested per coordinate, so (5,-1) means "to the end of row 5".
        /// </summary>
        public bool RowIsEnd
        {
            get { return EndVal == Row; }
        }

        public bool ColumnIsEnd 
        {
            get { return EndVal == Column; }
        }

        /// <summary>
        /// This is special row-column pair, signifying the custom
        /// end of the table.
        /// </summary>
        public readonly static GridRC End = new GridRC(EndVal, EndVal);

        /// <summary>
        /// This is special row-column pair, signifying
        /// zeroth row and zeroth column.
        /// </summary>
        public readonly static GridRC Start = new GridRC(0, 0);

        /// <summary>
        /// Two row-column pairs are equal if their row and columns are equal.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(GridRC left, GridRC right)
        {
            if (left.row != right.row) return false;
            if (left.column != right.column) return false;

            return true;
        }

        /// <summary>
        /// Negation of ==
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(GridRC left, GridRC right)
        {
            return !(left==right);
        }

        /// <summary>
        /// Less function. We assume ordering relation of row-major. That means that left
        /// is less then right iff ( left.row* table_columns + left.column <
        /// right.row*table_columns + right.column).
        /// This function considers end flags. We suppose that
        /// (row,column) < (row, GridRC.EndVal), and
        /// (row,column) < (GridRC.EndVal, GridRC.EndVal)
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator <(GridRC left, GridRC right)
        {
            // Compares rows first, then columns, as unsigned values, giving row-major order with
            // -1 placed last. For example, (3,-1) > (3,7) and (2,5) < (-1,-1).
            if (left.RowU != right.RowU)
                return left.RowU < right.RowU;
            return left.ColumnU < right.ColumnU;            
        }

        /// <summary>
        /// Based on <
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator >(GridRC left, GridRC right)
        {
            // Defined as "neither less nor equal", so > and < stay consistent with ==.
            return !(left < right) && left!=right; 
        }


        /// <summary>
        /// Overloaded function
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Equals(GridRC obj)
        {
            return obj.row == row && obj.column == column;
        }

        /// <summary>
        /// Overloaded function
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (obj.GetType() != typeof (GridRC)) return false;

            return Equals((GridRC) obj);
        }

        /// <summary>
        /// Overloaded function
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Overflow wraps because of unchecked. End hashes to (-397) ^ -1.
                return (row * 397) ^ column;
            }
        }
    }
}
