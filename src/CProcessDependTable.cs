/*
 * Stores a grid of dependency nodes and presents it through the label-table interface, where each
 * cell's text is the resolved value of its node. Create allocates the grid and must come before
 * SetDepend, since the row and column counts are zero until then. Lookups match a value against
 * one column with the chosen comparison and return the node in another column of the first
 * matching row. Misses, bad indexes and empty cells all give the shared invalid node.
 */
using System;

namespace LANTAVIA.Libraries.ProcessModel {
    public abstract class CProcessDependTable : CProcessLabelTable
    {
        private CProcessDepend[,] m_DependTable = null;

        protected CProcessDependTable()
		{
        }

        protected override string GetItem(int row, int col)
        {
            CProcessDepend depend = GetDepend(row, col);
            try
            {
                if (depend == null)
                {
                    return String.Empty;
                }

                // The cell text follows the node's chain; an exception during resolution or value
                // formatting gives an empty string.
                depend = depend.Resolve(null);

                return depend.Value.ToString();
			}
            catch (System.Exception)
			{
			}
                
            return String.Empty;
        } // End of Method: GetItem

        public virtual bool SetDepend(int row, int col, CProcessDepend depend)
        {
            if (!IsValidItem(row, col))
            {
                return false;
            }

            // A null node may be stored; GetDepend then reports that cell as the shared invalid
            // node.
            m_DependTable[row, col] = depend;

            return true;
        } // End of Method: SetDepend

        public bool IsValid
        {
            get 
            {
                int row;

                for (row = 0; row < this.RowCount; row++)
                {
                    int col;

                    for (col = 0; col < this.ColCount; col++)
                    {
                        // Unset cells also read as the invalid node, so this is false when any
                        // cell is empty as well as when a cell holds the invalid node.
                        if (this.GetDepend(row, col) == CInvalidDepend.Exemplar)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        } // End of Property: IsValid

        public bool IsComplete
        {
            get 
            {
                int row;

                for (row = 0; row < this.RowCount; row++)
                {
                    int col;

                    for (col = 0; col < this.ColCount; col++)
                    {
                        if (this.GetDepend(row, col) == CInvalidDepend.Exemplar)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        } // End of Property: IsComplete

        public CProcessDepend GetDepend(CProcessValue prcValue, int valueCol, int labelCol, eCompare compare)
        {
            if (!IsValidCol(valueCol) || !IsValidCol(labelCol))
            {
                return CInvalidDepend.Exemplar;
            }

            // Indexed by the enum's numeric value. The comparison reads cell text through GetItem,
            // which resolves each cell's node. With cllGreater, value 15 and column values 0, 10,
            // 20, row 0 fails because 15 is not below 10, and row 1 matches because 10 <= 15 < 20.
            CompareDelegate compFunc = m_CompTable[(int) compare];

            for (int i = 0; i < RowCount; i++)
            {
                if (compFunc(this,prcValue,i,valueCol))
                {
                    return this.GetDepend(i, labelCol);
                }
            }

            return CInvalidDepend.Exemplar;
        } // End of Method: GetDepend

        public CProcessDepend GetDepend(CProcessValue prcValue, string valueCol, string labelCol, eCompare compare)
        {
            return this.GetDepend(prcValue, this.GetColIndex(valueCol), this.GetColIndex(labelCol), compare);
        } // End of Method: GetDepend

        public CProcessDepend GetDepend(CProcessValue prcValue, int valueCol, int labelCol)
        {
            return this.GetDepend(prcValue, valueCol, labelCol, eCompare.cllEqual);
        } // End of Method: GetDepend

        public CProcessDepend GetDepend(CProcessValue prcValue, string valueCol, string labelCol)
        {
            return this.GetDepend(prcValue, this.GetColIndex(valueCol), this.GetColIndex(labelCol), eCompare.cllEqual);
        } // End of Method: GetDepend

        public CProcessDepend GetDepend(int row, string labelCol)
        {
            return GetDepend(row, this.GetColIndex(labelCol));
        } // End of Method: GetDepend

        public virtual bool Create(int rows, int cols)
        {
            // Replaces any existing grid, so previously set cells are lost; new cells start null
            // and read as the invalid node.
            m_DependTable = new CProcessDepend[rows,cols];

            return true;
        } // End of Method: Create

        public virtual CProcessDepend GetDepend(int row, int col)
        {
            if (!IsValidItem(row, col))
            {
                return CInvalidDepend.Exemplar;
            }

            CProcessDepend depend = m_DependTable[row,col];

            if (depend != null)
            {
                return depend;
            }

            return CInvalidDepend.Exemplar;
        } // End of Method: GetDepend

        public virtual void AddControlDepend(CProcessDepend depend)
        {
            for (int row = 0; row < this.RowCount; row++)
            {
                for (int col = 0; col < this.ColCount; col++)
                {
                    CProcessDepend cellDepend = this.GetDepend(row, col);

                    // Each cell registers the node; unset cells return the shared invalid node,
                    // whose inherited AddControlDepend does nothing.
                    cellDepend.AddControlDepend(depend);
                }
            }
        } // End of Method: AddControlDepend

        public override int RowCount
        {
            get 
            { 
                if (m_DependTable == null)
                {
                    return 0;
                }

                return m_DependTable.GetLength(0); 
            }
        }

        public override int ColCount
        {
            get 
            { 
                if (m_DependTable == null)
                {
                    return 0;
                }

                return m_DependTable.GetLength(1); 
            }
        }
    } // End of Class: CProcessDependTable
}
