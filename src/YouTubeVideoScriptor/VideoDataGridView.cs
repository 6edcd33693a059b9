/*
 * Extends a DataGridView with a spreadsheet-like fill by right-dragging, plus Delete, Ctrl+C and
 * Ctrl+V handling. A right press on a cell records the source cell, or the bounding block of a
 * multi-cell selection, in the index fields and starts a drag on the grid itself. Drag-over moves
 * the end indices with the pointer and repaints, cell painting outlines the range, and the drop
 * copies values into it and resets every index to -1. The index fields are state shared by these
 * overrides and describe a fill only between that mouse-down and the drop. Paste parses HTML table
 * or tab-separated clipboard text and writes it from the current cell, adding rows when needed.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace YouTubeVideoScriptor
{
    public class VideoDataGridView : DataGridView
    {
        /// <summary>
        /// Corner of the fill source: the pressed cell, or the top-left of the selection's bounding
        /// block. -1 means no fill is in progress, and this turns off drag-over tracking, the
        /// outline and the drop copy.
        /// </summary>
        private int m_AutoFillRowStartIndex;
        private int m_AutoFillColumnStartIndex;
        /// <summary>
        /// Far corner reached by the fill, moved by OnDragOver. It may lie above or to the left of
        /// the start.
        /// </summary>
        private int m_AutoFillRowEndIndex;
        private int m_AutoFillColumnEndIndex;
        /// <summary>
        /// True when the drag began from more than one selected cell. It selects block-repeat
        /// copying and a block-sized source outline.
        /// </summary>
        private bool m_AutoFillMultipleCells;
        /// <summary>
        /// Bottom-right of the selection's bounding block. Only the multi-cell mouse-down sets it;
        /// single-cell fills never read it.
        /// </summary>
        private int m_AutoFillRowBlockEndIndex;
        private int m_AutoFillColumnBlockEndIndex;

        public VideoDataGridView()
            : base()
        {
            // Key handling for Delete, copy and paste runs from this handler.
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(VideoDataGridView_PreviewKeyDown);
            // Without AllowDrop the grid gets no drag-over or drop events, including for the drag
            // it starts on itself.
            this.AllowDrop = true;
            // Start and end at -1 mark the grid as idle. The block ends keep their default 0 until
            // a mouse-down sets them.
            this.m_AutoFillRowStartIndex = -1;
            this.m_AutoFillColumnStartIndex = -1;
            this.m_AutoFillRowEndIndex = -1;
            this.m_AutoFillColumnEndIndex = -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            DataGridView.HitTestInfo hitTest = this.HitTest(e.X, e.Y);

            // Only a right-button press on a data cell starts a fill; any other press clears all
            // fill state.
            if (hitTest.Type == DataGridViewHitTestType.Cell && e.Button == MouseButtons.Right)
            {
                Size dragSize = SystemInformation.DragSize;

                if (this.SelectedCells.Count > 1)
                {
                    this.m_AutoFillMultipleCells = true;
                    // A cancelled drag gets no drop to clear its indices, so the bounds start
                    // afresh.
                    this.m_AutoFillRowStartIndex = -1;
                    this.m_AutoFillColumnStartIndex = -1;
                    this.m_AutoFillRowBlockEndIndex = -1;
                    this.m_AutoFillColumnBlockEndIndex = -1;

                    // Finds the smallest and largest row and column among the selected cells,
                    // giving the enclosing block even for a non-rectangular selection. Example:
                    // cells at (col 1, row 2) and (col 3, row 5) give start (1,2) and block end
                    // (3,5).
                    foreach (DataGridViewCell cell in this.SelectedCells)
                    {
                        if (this.m_AutoFillRowStartIndex == -1 || cell.RowIndex <= this.m_AutoFillRowStartIndex)
                        {
                            this.m_AutoFillRowStartIndex = cell.RowIndex;
                        }

                        if (this.m_AutoFillRowBlockEndIndex == -1 || cell.RowIndex >= this.m_AutoFillRowBlockEndIndex)
                        {
                            this.m_AutoFillRowBlockEndIndex = cell.RowIndex;
                        }

                        if (this.m_AutoFillColumnStartIndex == -1 || cell.ColumnIndex <= this.m_AutoFillColumnStartIndex)
                        {
                            this.m_AutoFillColumnStartIndex = cell.ColumnIndex;
                        }

                        if (this.m_AutoFillColumnBlockEndIndex == -1 || cell.ColumnIndex >= this.m_AutoFillColumnBlockEndIndex)
                        {
                            this.m_AutoFillColumnBlockEndIndex = cell.ColumnIndex;
                        }

                        // The end starts at the block's far corner, so before any drag-over the
                        // range is just the block.
                        this.m_AutoFillRowEndIndex = this.m_AutoFillRowBlockEndIndex;
                        this.m_AutoFillColumnEndIndex = this.m_AutoFillColumnBlockEndIndex;
                    }
                }
                else
                {
                    this.m_AutoFillMultipleCells = false;
                    // A single source cell is its own range until the pointer moves.
                    this.m_AutoFillRowStartIndex = hitTest.RowIndex;
                    this.m_AutoFillColumnStartIndex = hitTest.ColumnIndex;
                    this.m_AutoFillRowEndIndex = hitTest.RowIndex;
                    this.m_AutoFillColumnEndIndex = hitTest.ColumnIndex;
                }

                // The drag carries the start cell, but the handlers below read only the index
                // fields, not the dragged data. DoDragDrop returns only when the drag ends, so
                // OnDragOver and OnDragDrop run before base.OnMouseDown.
                this.DoDragDrop(this[m_AutoFillColumnStartIndex, this.m_AutoFillRowStartIndex], DragDropEffects.Copy);
            }
            else
            {
                // Clears everything so that painting and the drop do nothing for this press.
                this.m_AutoFillMultipleCells = false;
                this.m_AutoFillRowStartIndex = -1;
                this.m_AutoFillColumnStartIndex = -1;
                this.m_AutoFillRowEndIndex = -1;
                this.m_AutoFillColumnEndIndex = -1;
                this.m_AutoFillColumnBlockEndIndex = -1;
                this.m_AutoFillRowBlockEndIndex = -1;
            }
            base.OnMouseDown(e);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // Acts only while a fill is active; other drags get no Copy effect here.
            if ((this.m_AutoFillColumnStartIndex != -1) && (this.m_AutoFillRowStartIndex != -1))
            {
                drgevent.Effect = DragDropEffects.Copy;
                // Drag coordinates are in screen space and are mapped to client space before hit
                // testing.
                Point point = this.PointToClient(new Point(drgevent.X, drgevent.Y));
                int columnIndex = this.HitTest(point.X, point.Y).ColumnIndex;
                int rowIndex = this.HitTest(point.X, point.Y).RowIndex;
                // A -1 index means the pointer is over a header or empty area, and the end then
                // stays where it was.
                if ((columnIndex != -1) && (rowIndex != -1))
                {
                    // Pointing at the new-row placeholder, shown when AllowUserToAddRows is on,
                    // targets the row above it.
                    if (rowIndex == this.NewRowIndex)
                    {
                        rowIndex--;
                    }
                    if (!this.m_AutoFillMultipleCells)
                    {
                        // A single cell may be dragged in any direction; the range is the
                        // rectangle between start and pointer.
                        this.m_AutoFillColumnEndIndex = columnIndex;
                        this.m_AutoFillRowEndIndex = rowIndex;
                    }
                    else
                    {
                        // A multi-cell range grows in one direction only and keeps the block's
                        // full height or width. With block rows 2..4 and columns 1..2, a pointer
                        // at (col 5, row 7) has its column outside the block, so the end becomes
                        // (5,4), a fill to the right. A pointer at (col 1, row 7) gives (2,7), a
                        // fill down, and a pointer inside the block gives (2,4), no extension. The
                        // column test comes first, so a diagonal pointer extends sideways.
                        this.m_AutoFillColumnEndIndex = columnIndex;
                        this.m_AutoFillRowEndIndex = rowIndex;
                        if (columnIndex > this.m_AutoFillColumnBlockEndIndex || columnIndex < this.m_AutoFillColumnStartIndex)
                        {
                            this.m_AutoFillRowEndIndex = this.m_AutoFillRowBlockEndIndex;
                        }
                        else if (rowIndex > this.m_AutoFillRowBlockEndIndex || rowIndex < this.m_AutoFillRowStartIndex)
                        {
                            this.m_AutoFillColumnEndIndex = this.m_AutoFillColumnBlockEndIndex;
                        }

                        // A row inside the block's span pins the row end to the block's bottom,
                        // and the column check below does the same for columns. Pointing back over
                        // the block therefore collapses the range to the block.
                        if (rowIndex >= this.m_AutoFillRowStartIndex && rowIndex <= this.m_AutoFillRowBlockEndIndex)
                        {
                            this.m_AutoFillRowEndIndex = this.m_AutoFillRowBlockEndIndex;
                        }


                        if (columnIndex >= this.m_AutoFillColumnStartIndex && columnIndex <= this.m_AutoFillColumnBlockEndIndex)
                        {
                            this.m_AutoFillColumnEndIndex = this.m_AutoFillColumnBlockEndIndex;
                        }
                    }

                }

                // Repaints so OnCellPainting redraws the outline at the new end.
                this.Invalidate();
            }
            base.OnDragOver(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            if (!this.m_AutoFillMultipleCells)
            {
                if (((this.m_AutoFillColumnStartIndex != -1) &&
                    (this.m_AutoFillRowStartIndex != -1)) &&
                    ((this.m_AutoFillColumnEndIndex != -1) && (this.m_AutoFillRowEndIndex != -1)))
                {

                    // The source value is read once and copied to every cell of the rectangle
                    // spanned by start and end, whichever way the drag went.
                    object value = this[this.m_AutoFillColumnStartIndex, this.m_AutoFillRowStartIndex].Value; 
                    int minH;
                    int minW;
                    int maxH;
                    int maxW;

                    // Orders the corners: start (col 3, row 5) and end (col 1, row 2) give columns
                    // 1..3 and rows 2..5.
                    if (this.m_AutoFillColumnStartIndex > this.m_AutoFillColumnEndIndex)
                    {
                        minW = this.m_AutoFillColumnEndIndex;
                        maxW = this.m_AutoFillColumnStartIndex;
                    }
                    else
                    {
                        minW = this.m_AutoFillColumnStartIndex;
                        maxW = this.m_AutoFillColumnEndIndex;
                    }

                    if (this.m_AutoFillRowStartIndex > this.m_AutoFillRowEndIndex)
                    {
                        minH = this.m_AutoFillRowEndIndex;
                        maxH = this.m_AutoFillRowStartIndex;
                    }
                    else
                    {
                        minH = this.m_AutoFillRowStartIndex;
                        maxH = this.m_AutoFillRowEndIndex;
                    }

                    for (int H = minH; H <= maxH; H++)
                    {
                        for (int W = minW; W <= maxW; W++)
                        {
                            // Skips the source cell itself.
                            if (H != this.m_AutoFillRowStartIndex || W != this.m_AutoFillColumnStartIndex)
                            {
                                try
                                {
                                    if (!this[W, H].ReadOnly)
                                    {
                                        // The value is converted to each target cell's ValueType.
                                        // Read-only cells are skipped, and a conversion that
                                        // throws leaves that cell as it was.
                                        this[W, H].Value = Convert.ChangeType(value, this[W, H].ValueType);
                                    }
                                }
                                catch { }
                            }
                        }
                    }

                }
            }
            else
            {
                if (this.m_AutoFillColumnStartIndex != -1 &&
                    this.m_AutoFillRowStartIndex != -1 &&
                    this.m_AutoFillColumnEndIndex != -1 &&
                    this.m_AutoFillRowEndIndex != -1)
                {

                    // Four cases are tested in order: rows below the block, rows above it, then,
                    // with the row end inside the block, columns to its right or left. OnDragOver
                    // keeps the end in line with the block, so only one case applies.
                    if (m_AutoFillRowEndIndex > m_AutoFillRowBlockEndIndex)
                    {
                        // The block is repeated downward one row at a time across its columns.
                        // currentCount is the source row's offset from the block top and wraps
                        // after totalCount. With block rows 2..3 filling rows 4..7, the source
                        // rows read are 2, 3, 4, 3, and row 4 was written from row 2 on the first
                        // pass.
                        int totalCount = m_AutoFillRowBlockEndIndex - m_AutoFillRowStartIndex + 1;
                        int currentCount = 0;
                        for (int H = m_AutoFillRowBlockEndIndex + 1; H <= m_AutoFillRowEndIndex; H++)
                        {
                            for (int W = m_AutoFillColumnStartIndex; W <= m_AutoFillColumnBlockEndIndex; W++)
                            {
                                object value = this[W, m_AutoFillRowStartIndex + currentCount].Value; 
                                try
                                {
                                    if (!this[W, H].ReadOnly)
                                    {
                                        this[W, H].Value = Convert.ChangeType(value, this[W, H].ValueType);
                                    }
                                }
                                catch { }
                            }
                            if (currentCount >= totalCount)
                            {
                                currentCount = 0;
                            }
                            currentCount++;
                        }
                    }
                    else if (m_AutoFillRowEndIndex < m_AutoFillRowStartIndex)
                    {
                        // Filling upward reads from the block's bottom row. With block rows 5..6
                        // and the end at row 3, row 4 takes row 6 and row 3 takes row 5, so the
                        // pattern keeps its order going up.
                        int totalCount = m_AutoFillRowBlockEndIndex - m_AutoFillRowStartIndex + 1;
                        int currentCount = 0;
                        for (int H = m_AutoFillRowStartIndex - 1; H >= m_AutoFillRowEndIndex; H--)
                        {
                            for (int W = m_AutoFillColumnStartIndex; W <= m_AutoFillColumnBlockEndIndex; W++)
                            {
                                object value = this[W, m_AutoFillRowBlockEndIndex - currentCount].Value; 
                                try
                                {

                                    if (!this[W, H].ReadOnly)
                                    {
                                        this[W, H].Value = Convert.ChangeType(value, this[W, H].ValueType);
                                    }
                                }
                                catch { }
                            }
                            if (currentCount >= totalCount)
                            {
                                currentCount = 0;
                            }
                            currentCount++;
                        }
                    }
                    else
                    {
                        if (m_AutoFillColumnEndIndex > m_AutoFillColumnBlockEndIndex)
                        {
                            // Same as the downward fill, turned sideways: each new column to the
                            // right takes a block column starting from the left, across the
                            // block's rows.
                            int totalCount = m_AutoFillColumnBlockEndIndex - m_AutoFillColumnStartIndex + 1;
                            int currentCount = 0;
                            for (int W = m_AutoFillColumnBlockEndIndex + 1; W <= m_AutoFillColumnEndIndex; W++)
                            {
                                for (int H = this.m_AutoFillRowStartIndex; H <= m_AutoFillRowBlockEndIndex; H++)
                                {
                                    object value = this[m_AutoFillColumnStartIndex + currentCount, H].Value; 
                                    try
                                    {
                                        if (!this[W, H].ReadOnly)
                                        {
                                            this[W, H].Value = Convert.ChangeType(value, this[W, H].ValueType);
                                        }
                                    }
                                    catch { }
                                }
                                if (currentCount >= totalCount)
                                {
                                    currentCount = 0;
                                }
                                currentCount++;
                            }
                        }
                        else if (m_AutoFillColumnEndIndex < m_AutoFillColumnStartIndex)
                        {
                            int totalCount = m_AutoFillColumnBlockEndIndex - m_AutoFillColumnStartIndex + 1;
                            int currentCount = 0;
                            // Filling left reads from the block's right column. With block columns
                            // 4..5 and the end at column 2, column 3 takes column 5 and column 2
                            // takes column 4.
                            for (int W = m_AutoFillColumnStartIndex - 1; W >= m_AutoFillColumnEndIndex; W--)
                            {
                                for (int H = this.m_AutoFillRowStartIndex; H <= m_AutoFillRowBlockEndIndex; H++)
                                {
                                    object value = this[m_AutoFillColumnBlockEndIndex - currentCount, H].Value;
                                    try
                                    {
                                        if (!this[W, H].ReadOnly)
                                        {
                                            this[W, H].Value = Convert.ChangeType(value, this[W, H].ValueType);
                                        }
                                    }
                                    catch { }
                                }
                                if (currentCount >= totalCount)
                                {
                                    currentCount = 0;
                                }
                                currentCount++;
                            }
                        }
                    }
                }
            }

            // Cleared after every drop, so the outline disappears and a drop not preceded by a
            // right press has nothing to apply.
            this.m_AutoFillMultipleCells = false;
            this.m_AutoFillRowStartIndex = -1;
            this.m_AutoFillColumnStartIndex = -1;
            this.m_AutoFillRowEndIndex = -1;
            this.m_AutoFillColumnEndIndex = -1;
            this.m_AutoFillColumnBlockEndIndex = -1;
            this.m_AutoFillRowBlockEndIndex = -1;
            this.Invalidate();
            // Commits and ends any edit in progress on the current cell.
            this.EndEdit();
            base.OnDragDrop(drgevent);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (!this.m_AutoFillMultipleCells)
            {
                if (((this.m_AutoFillColumnStartIndex != -1) &&
                   (this.m_AutoFillRowStartIndex != -1)) &&
                   ((this.m_AutoFillColumnEndIndex != -1) && (this.m_AutoFillRowEndIndex != -1)))
                {
                    // Runs for each cell painted, and each call draws the whole outline. A thin
                    // red pen marks the full range and a thick blue pen marks the source; both
                    // pens are disposed after drawing.
                    Pen rangePen = new Pen(Color.Red, 1f);
                    Pen sourcePen = new Pen(Color.Blue, 2f);
                    Rectangle startRect = this.GetCellDisplayRectangle(this.m_AutoFillColumnStartIndex, this.m_AutoFillRowStartIndex, false);
                    Rectangle endRect = this.GetCellDisplayRectangle(this.m_AutoFillColumnEndIndex, this.m_AutoFillRowEndIndex, false);

                    int width, X;
                    // The outline spans both corner cells. With start X 100, width 50 and end X
                    // 200, width 60, the width is 100 + 60 = 160 from X 100. With the end at X 0,
                    // the width is 100 + 50 = 150 from X 0.
                    if (endRect.X > startRect.X)
                    {
                        width = (endRect.X - startRect.X) + endRect.Width;
                        X = startRect.X;
                    }
                    else
                    {
                        width = (startRect.X - endRect.X) + startRect.Width;
                        X = endRect.X;
                    }

                    int height, Y;
                    if (endRect.Y > startRect.Y)
                    {
                        height = (endRect.Y - startRect.Y) + endRect.Height;
                        Y = startRect.Y;
                    }
                    else
                    {
                        height = (startRect.Y - endRect.Y) + startRect.Height;
                        Y = endRect.Y;
                    }

                    Rectangle rect = new Rectangle(X, Y, width, height);
                    e.Graphics.DrawRectangle(rangePen, rect);
                    e.Graphics.DrawRectangle(sourcePen, startRect);
                    rangePen.Dispose();
                    sourcePen.Dispose();
                }
            }
            else
            {
                if (this.m_AutoFillColumnStartIndex != -1 &&
                    this.m_AutoFillRowStartIndex != -1 &&
                    this.m_AutoFillColumnEndIndex != -1 &&
                    this.m_AutoFillRowEndIndex != -1)
                {
                    // Same range outline as the single-cell case, but the source outline covers
                    // the whole block.
                    Pen rangePen = new Pen(Color.Red, 1f);
                    Pen sourcePen = new Pen(Color.Blue, 2f);
                    Rectangle startRect = this.GetCellDisplayRectangle(m_AutoFillColumnStartIndex, m_AutoFillRowStartIndex, false);
                    Rectangle blockEndRect = this.GetCellDisplayRectangle(m_AutoFillColumnBlockEndIndex, m_AutoFillRowBlockEndIndex, false);
                    Rectangle endRect = this.GetCellDisplayRectangle(this.m_AutoFillColumnEndIndex, this.m_AutoFillRowEndIndex, false);

                    int width, X;
                    if (endRect.X > startRect.X)
                    {
                        width = (endRect.X - startRect.X) + endRect.Width;
                        X = startRect.X;
                    }
                    else
                    {
                        width = (startRect.X - endRect.X) + startRect.Width;
                        X = endRect.X;
                    }

                    int height, Y;
                    if (endRect.Y > startRect.Y)
                    {
                        height = (endRect.Y - startRect.Y) + endRect.Height;
                        Y = startRect.Y;
                    }
                    else
                    {
                        height = (startRect.Y - endRect.Y) + startRect.Height;
                        Y = endRect.Y;
                    }

                    Rectangle rect = new Rectangle(X, Y, width, height);
                    e.Graphics.DrawRectangle(rangePen, rect);
                    // The source outline runs from the start cell to the bottom-right cell of the
                    // block.
                    e.Graphics.DrawRectangle(sourcePen, new Rectangle(startRect.X, startRect.Y, (blockEndRect.X - startRect.X) + blockEndRect.Width, (blockEndRect.Y - startRect.Y) + blockEndRect.Height));
                    rangePen.Dispose();
                    sourcePen.Dispose();
                }
            }
            base.OnCellPainting(e);
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            // Mono begins an edit on Ctrl+C and Ctrl+V too; its text box would then copy or paste
            // the one cell after the handler below has done the selection.
            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                e.Cancel = true;
            }
            base.OnCellBeginEdit(e);
        }

        /// <summary>
        /// Delete resets each selected cell to its DefaultNewRowValue.
        /// </summary>
        void VideoDataGridView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (this.SelectedCells.Count > 0)
                {
                    foreach (DataGridViewCell cell in this.SelectedCells)
                    {
                        cell.Value = cell.DefaultNewRowValue;
                    }
                }
            }

            if (e.Control && e.KeyCode == Keys.C)
            {
                // Puts the selection on the clipboard in the formats GetClipboardContent builds,
                // which include tab-separated text and HTML. With no cell selected there is no
                // content, and the clipboard is left as it is.
                DataObject contentData = GetClipboardContent();
                if (contentData != null)
                {
                    Clipboard.SetDataObject(contentData);
                }
            }
            else if (e.Control && e.KeyCode == Keys.V && this.CurrentCell != null)
            {
                //Clipboard as table string to List
                string text = Clipboard.GetData("HTML Format") as string;
                // HTML Format is tried first; when the clipboard holds none, GetData returns null
                // and the plain-text branch is used.
                List<List<string>> cbParsedData = new List<List<string>>();

                if (text != null)
                {
                    // Matches opening tr and td tags, with or without attributes and in any case.
                    Regex rowMarker = new Regex(@"<( )*tr([^>])*>", RegexOptions.IgnoreCase);
                    Regex cellMarker = new Regex(@"<( )*td([^>])*>", RegexOptions.IgnoreCase);
                    // A failed Match has an empty Value, which ends this loop and the cell loop
                    // below.
                    for (Match row = rowMarker.Match(text); !string.IsNullOrEmpty(row.Value); row = row.NextMatch())
                    {
                        int rowStartIdx = row.Index + row.Length;
                        // Each row's text ends at the next closing tr tag, and td tags are
                        // searched only inside that span.
                        int rowEndIdx = text.IndexOf("</tr>", rowStartIdx, StringComparison.InvariantCultureIgnoreCase);

                        Match cell = cellMarker.Match(text, rowStartIdx, rowEndIdx - rowStartIdx);

                        List<string> cbRow = new List<string>();
                        for (; !string.IsNullOrEmpty(cell.Value); cell = cell.NextMatch())
                        {
                            int cellStartIdx = cell.Index + cell.Length;
                            int cellEndIdx = text.IndexOf("</td>", cellStartIdx, StringComparison.InvariantCultureIgnoreCase);
                            // The raw cell HTML is flattened next. br and li tags become a line
                            // break, div and p tags a blank line, other tags are removed, &nbsp;
                            // becomes a space and other entities are decoded. Example:
                            // "a<br><b>b</b>&nbsp;&amp;" becomes "a", CRLF, "b &".
                            string cellValue = text.Substring(cellStartIdx, cellEndIdx - cellStartIdx);

                            //To get text from plain html (remove tags)

                            cellValue = Regex.Replace(cellValue, @"<( )*br( )*>", "\r\n", RegexOptions.IgnoreCase);
                            cellValue = Regex.Replace(cellValue, @"<( )*li( )*>", "\r\n", RegexOptions.IgnoreCase);
                            cellValue = Regex.Replace(cellValue, @"<( )*div([^>])*>", "\r\n\r\n", RegexOptions.IgnoreCase);
                            cellValue = Regex.Replace(cellValue, @"<( )*p([^>])*>", "\r\n\r\n", RegexOptions.IgnoreCase);
                            cellValue = Regex.Replace(cellValue, @"<[^>]*>", "");
                            cellValue = cellValue.Replace("&nbsp;", " ");
                            cellValue = WebUtility.HtmlDecode(cellValue);


                            cbRow.Add(cellValue);
                        }
                        // Rows with no td cells, such as header rows made of th cells, are
                        // dropped.
                        if (cbRow.Count > 0)
                        {
                            cbParsedData.Add(cbRow);
                        }
                    }
                }
                else
                {
                    // Each line becomes a row and each tab-separated field a cell. An empty
                    // clipboard still gives one row holding one empty string.
                    var cbText = Clipboard.GetText().Replace("\r\n", "\n");
                    // Lines end in CRLF or '\n'. A final line break ends the last row and starts
                    // no row of its own.
                    if (cbText.EndsWith("\n"))
                    {
                        cbText = cbText.Remove(cbText.Length - 1);
                    }
                    var rows = cbText.Split(new char[] { '\n' });
                    foreach (var row in rows)
                    {
                        List<string> cellList = new List<string>(row.Split(new char[] { '\t' }));
                        if (cellList.Count > 0)
                        {
                            cbParsedData.Add(cellList);
                        }
                    }
                }

                //Check whether add more row in dataGridView
                int currentRowIdx = this.CurrentCell.RowIndex;
                // Grows the grid so the paste fits while keeping the last row out of it. With
                // Rows.Count 10, the current row 8 and three parsed rows, 11 > 9, so two rows are
                // added; rows 8..10 take the paste and row 11 stays last.
                if (currentRowIdx + cbParsedData.Count > this.Rows.Count - 1)
                {
                    int addRowCount = (currentRowIdx + cbParsedData.Count) - this.Rows.Count + 1;
                    // An unbound grid adds rows directly. A bound grid grows only through a
                    // BindingSource, any failure there is ignored, and the paste then stops at the
                    // existing last row.
                    if (this.DataSource == null)
                    {
                        this.Rows.Add(addRowCount);
                    }
                    else
                    {
                        try
                        {
                            BindingSource bs = this.DataSource as BindingSource;
                            if (bs != null)
                            {
                                // Cancels any pending edit on the bound list before new items are
                                // added.
                                bs.CancelEdit();
                                for (int i = 0; i < addRowCount; i++)
                                {
                                    bs.AddNew();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }


                // Each parsed row starts at the current cell's column. Cells past the last column
                // are dropped, and read-only cells or cells whose conversion throws are skipped.
                foreach (List<string> cbRow in cbParsedData)
                {
                    int cellIndex = this.CurrentCell.ColumnIndex;
                    foreach (string cellValue in cbRow)
                    {
                        try
                        {
                            if (cellIndex < this.Columns.Count)
                            {
                                var cell = this[cellIndex, currentRowIdx];
                                if (!cell.ReadOnly)
                                {
                                    cell.Value = Convert.ChangeType(cellValue, cell.ValueType);
                                }
                            }
                        }
                        catch
                        {
                        }
                        cellIndex++;
                    }

                    currentRowIdx++;
                    // Stops once the rows run out, so extra parsed rows are discarded.
                    if (currentRowIdx >= this.Rows.Count)
                    {
                        break;
                    }
                }
            }
        }
    }
}
