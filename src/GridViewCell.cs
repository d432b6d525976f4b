/*
 * Stores a column index and a row index as one serializable pair; the setters accept any int,
 * including negatives, without checks.
 */
using System;

namespace QuariRio
{
    [Serializable]
    internal class GridViewCell
    {
        private int colIndex;
        private int rowIndex;

        public int ColIndex
        {
            get { return colIndex; }
            set { colIndex = value; }
        }

        public int RowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        /// <summary>
        /// Both indexes start at zero until they are set.
        /// </summary>
        public GridViewCell()
        {
        }
    }
}
