using System;
using System.Collections.Generic;
using CommonUnity3D.UGUI;
using UnityEngine;

namespace CommonUnity3D.UGUIEditor.UI
{
    /// <summary>
    /// Scroll pane of equal cells cloned from a template node. Each reset rebuilds the cells, row by
    /// row, and hands every new cell to the cell callback with its column and row.
    /// </summary>
    public class TYScrollPan : UEScrollPan
    {
        private float mCellWidth;
        private float mCellHeight;
        private UEFileNode mTemplate;
        private Action<int, int, DisplayNode> mCellCreater;
        private Action<int, int, DisplayNode> mCellDisposer;
        private int mColumns;

        public TYScrollPan()
            : base()
        {
        }

        public void Initialize(float cellWidth, float cellHeight, int rows, int columns, UEFileNode template, Action<int, int, DisplayNode> cellCreater, Action<int, int, DisplayNode> cellDisposer = null)
        {
            mCellDisposer = cellDisposer;
            mCellWidth = cellWidth;
            mCellHeight = cellHeight;
            mTemplate = template;
            mCellCreater = cellCreater;
            ResetRowsAndColumns(rows, columns);
        }

        public void ResetRowsAndColumns(int rows, int columns)
        {
            // The old cells are handed to the disposer, then disposed; the template itself lives
            // outside the pane.
            if (mCellDisposer != null)
            {
                List<DisplayNode> cells = ContainerPanel.AllChildren;
                for (int i = 0; i < cells.Count; i++)
                {
                    mCellDisposer(i % mColumns, i / mColumns, cells[i]);
                }
            }
            ContainerPanel.RemoveAllChildren(true);
            mColumns = columns;
            for (int gy = 0; gy < rows; gy++)
            {
                for (int gx = 0; gx < columns; gx++)
                {
                    DisplayNode cell = mTemplate.Clone();
                    cell.Position2D = new Vector2(gx * mCellWidth, gy * mCellHeight);
                    ContainerPanel.AddChild(cell);
                    if (mCellCreater != null)
                    {
                        mCellCreater(gx, gy, cell);
                    }
                }
            }
        }
    }
}
