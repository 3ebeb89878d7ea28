/*
 * Abstract grid of text cells with typed lookup. Subclasses supply the sizes, column names and
 * cell text, and this class turns cell text into values of a requested type for comparison.
 * Searches start at a given row and wrap around to the top, returning either a row index or the
 * text of another column in the first matching row. The comparison comes from a static delegate
 * table indexed by eCompare, which also backs the range lookups of derived tables.
 */
using System;

namespace LANTAVIA.Libraries.ProcessModel {
    public abstract class CProcessLabelTable
    {
        /// <summary>
        /// The numeric values index m_CompTable, so the enum order and the delegate array order
        /// must stay aligned.
        /// </summary>
        public enum eCompare { cllEqual, cllGreater, cllLess };

        protected delegate bool CompareDelegate(CProcessLabelTable table, CProcessValue prcValue, int row, int col);

        #region private
        private static bool CompareEqual(CProcessLabelTable table, CProcessValue prcValue, int row, int col)
        {
            // The cell text is converted to the probe's data type, so both sides share a type
            // before the raw values are compared.
            CProcessValue cvalue = table.GetValue(row, col, prcValue.DataType);

            return prcValue.RawValue == cvalue.RawValue;
        }

        private static bool CompareGreater(CProcessLabelTable table, CProcessValue prcValue, int row, int col)
        {
            CProcessValue cvalue = table.GetValue(row, col, prcValue.DataType);
            // Treats the column as ascending range bounds. A row matches when the value is at
            // least its bound and below the next row's bound, and the last row matches anything at
            // or above its bound. Example: bounds 0, 10, 20 and value 25 match only the last row.
            bool bRet = prcValue.RawValue >= cvalue.RawValue;

            if (!bRet || row >= table.RowCount - 1)
            {
                return bRet;
            }

            cvalue = table.GetValue(row + 1, col, prcValue.DataType);

            return prcValue.RawValue < cvalue.RawValue;
        }

        private static bool CompareLess(CProcessLabelTable table, CProcessValue prcValue, int row, int col)
        {
            CProcessValue cvalue = table.GetValue(row, col, prcValue.DataType);
            // Mirror of CompareGreater: a row matches when the value is below its bound and at or
            // above the previous row's bound, and row 0 matches anything below its bound. Example:
            // bounds 10, 20, 30 and value 15 match row 1.
            bool bRet = prcValue.RawValue < cvalue.RawValue;

            if (!bRet || row == 0)
            {
                return bRet;
            }

            cvalue = table.GetValue(row - 1, col, prcValue.DataType);

            return prcValue.RawValue >= cvalue.RawValue;
        }

        protected static CompareDelegate[] m_CompTable =
            new CompareDelegate[] {
                new CompareDelegate(CompareEqual),
                new CompareDelegate(CompareGreater),
                new CompareDelegate(CompareLess)
            };
        #endregion

        protected bool IsValidItem(int row, int col)
        {
            bool ok = false;
            if (row >= 0 && row < RowCount)
            {
                if (col >= 0 && col < ColCount)
                {
                    ok = true;
                }
            }

            return ok;
        }

        protected bool IsValidCol(int col)
        {
            if (col >= 0 && col < ColCount)
            {
                return true;
            }

            return false;
        }

        protected abstract string GetItem(int row, int col);

        protected virtual bool Sort(int col)
        {
            return true;
        }

        protected virtual CProcessValue GetValue(int row, int col, TypeCode type)
        {
            if (!IsValidItem(row, col))
            {
                return CProcessValue.Empty;
            }

            // Cell text is parsed as the requested type; out-of-range positions give the empty
            // value without calling GetItem.
            return new CProcessValue(GetItem(row, col), type);
        }

        public int FindValue(int valueCol, CProcessValue prcValue)
        {
            return FindValue(valueCol, prcValue, 0);
        }

        public int FindLabel(int labelCol, string label)
        {
            return FindLabel(labelCol, label, 0);
        }

        public string GetLabel(CProcessValue prcValue, int valueCol, int labelCol, eCompare compare)
        {
            return GetLabel(prcValue, valueCol, labelCol, compare, 0);
        }

        public string GetLabel(CProcessValue prcValue,int valueCol, int labelCol, int pos)
        {
            return GetLabel(prcValue, valueCol, labelCol, eCompare.cllEqual, pos);
        }

        public string GetLabel(CProcessValue prcValue,int valueCol, int labelCol)
        {
            return GetLabel(prcValue, valueCol, labelCol, eCompare.cllEqual, 0);
        }

        public virtual int FindValue(int valueCol, CProcessValue prcValue, int pos)
        {
            if (!IsValidCol(valueCol))
            {
                return -1;
            }

            int beg = pos;
            int end = RowCount;

            // Two passes give a wrap-around search, first from pos to the last row, then from row
            // 0 up to pos. Example: with 5 rows and pos 2, the rows are tried in the order 2, 3,
            // 4, 0, 1; -1 means no match.
            for (int loop = 0; loop < 2; loop++)
            {
                for (int i = beg; i < end; i++)
                {
                    CProcessValue cvalue = GetValue(i, valueCol, prcValue.DataType);
                    if (prcValue.RawValue == cvalue.RawValue)
                    {
                        return i;
                    }
                }
                beg = 0;
                end = pos;
            }

            return -1;
        }

        public virtual int FindLabel(int labelCol, string label, int pos)
        {
            if (!IsValidCol(labelCol))
            {
                return -1;
            }

            int beg = pos;
            int end = RowCount;

            for (int loop = 0; loop < 2; loop++)
            {
                for (int i = beg; i < end; i++)
                {
                    // Labels are matched as exact text, without type conversion.
                    if (label == GetItem(i, labelCol))
                    {
                        return i;
                    }
                }
                beg = 0;
                end = pos;
            }

            return -1;
        }

        public virtual string GetLabel(CProcessValue prcValue, int valueCol, int labelCol, eCompare compare, int pos)
        {
            if (!IsValidCol(valueCol) || !IsValidCol(labelCol))
            {
                return string.Empty;
            }

            CompareDelegate compFunc = m_CompTable[(int) compare];

            int beg = pos;
            int end = RowCount;

            for (int loop = 0; loop < 2; loop++)
            {
                for (int i = beg; i < end; i++)
                {
                    // The first row in wrap-around order that satisfies the comparison supplies
                    // the label; no match or an invalid column gives an empty string.
                    if (compFunc(this, prcValue, i, valueCol))
                    {
                        return GetItem(i, labelCol);
                    }
                }
                beg = 0;
                end = pos;
            }

            return string.Empty;
        }

        public string DumpRow(int row, ref int cols)
        {
            // The column count is returned through the reference so callers can split the text;
            // columns are joined by tabs, with none after the last.
            cols = ColCount;
            string result = string.Empty;
            int       col;

            for (col = 0; col < ColCount; col++)
            {
                result = result + this.GetItem(row, col);
                if (col < ColCount - 1)
                {
                    result = result + '\t';
                }
            }

            return result;
        }

        public virtual string Dump(ref int rows, ref int cols)
        {
            rows = RowCount;
            cols = ColCount;
            string result = string.Empty;

            for (int row = 0; row < RowCount; row++)
            {
                // Each row ends with a carriage return, so the text of a table with rows ends with
                // one.
                result = result + this.DumpRow(row, ref cols) + '\r';
            }

            return result;
        }

        public abstract string Name
        {
            get;
        }

        public abstract int RowCount
        {
            get;
        }

        public abstract int ColCount
        {
            get;
        }

        public abstract int GetColIndex(string name);

        public abstract string GetColName(int col);
    }
}
