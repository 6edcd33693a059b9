/*
 * Tests VideoDataGridView's right-button drag fill, Delete, Ctrl+C and Ctrl+V of text and HTML by
 * driving the real pointer and keyboard through Xdotool while the form's messages are pumped. Each
 * test builds a fresh grid with Grid, sets the selection and current cell, performs the gesture,
 * waits for a visible change, and then compares row values as typed objects. The expected results
 * say that fill converts values to each column's type, skips read-only and unconvertible cells,
 * and repeats a selected block, and that paste starts at the current cell, adds rows and drops
 * cells past the last column.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using YouTubeVideoScriptor;

namespace Tests
{
    /// <summary>
    /// Row holds typed values, so 4 and "4" differ in these assertions.
    /// </summary>
    public class VideoDataGridViewTests
    {
        // Columns 0-3: text, number, text, read-only text; rows 0-8 hold "a0", 0, "b0", "r0" and so on.
        static VideoDataGridView Grid()
        {
            VideoDataGridView grid = new VideoDataGridView { Dock = DockStyle.Fill };
            grid.Columns.Add("A", "A");
            grid.Columns.Add("N", "N");
            grid.Columns.Add("B", "B");
            grid.Columns.Add("R", "R");
            // Value types are set on the templates before any rows exist, so N's cells hold ints
            // and A's and B's hold strings.
            grid.Columns[0].CellTemplate.ValueType = typeof(string);
            grid.Columns[1].CellTemplate.ValueType = typeof(int);
            grid.Columns[2].CellTemplate.ValueType = typeof(string);
            grid.Columns[3].ReadOnly = true;
            // Nine data rows plus the default new row give RowCount 10, which the paste test's
            // wait condition relies on.
            for (int i = 0; i < 9; i++) grid.Rows.Add("a" + i, i, "b" + i, "r" + i);
            return grid;
        }

        static object[] Row(DataGridView grid, int row)
        {
            return Enumerable.Range(0, grid.ColumnCount).Select(c => grid[c, row].Value).ToArray();
        }

        /// <summary>
        /// Screen point at the centre of the cell's display rectangle, as xdotool expects.
        /// </summary>
        static Point Cell(DataGridView grid, int column, int row)
        {
            return Xdotool.Center(grid, grid.GetCellDisplayRectangle(column, row, false));
        }

        // Selects the cells (column, row) of selection, then right-drags from the first to target.
        static VideoDataGridView Fill(int[][] selection, int column, int row)
        {
            VideoDataGridView grid = Grid();
            using (Form form = Xdotool.Show(grid))
            {
                // Clears the grid's default selection so only the listed cells are selected.
                grid.ClearSelection();
                foreach (int[] cell in selection) grid[cell[0], cell[1]].Selected = true;
                bool dropped = false;
                // Flags the end of the drag so Run can stop waiting.
                grid.DragDrop += (s, e) => dropped = true;
                // In xdotool, button 3 is the right button; the drag starts at the first selected
                // cell.
                Xdotool.Run(Xdotool.Drag(Cell(grid, selection[0][0], selection[0][1]), Cell(grid, column, row), 3), () => dropped);
                Assert.True(dropped);
                // Detaching the grid before the form is disposed keeps the grid from being
                // disposed with it, so its values can be read afterwards.
                form.Controls.Clear();
            }
            return grid;
        }

        [Fact]
        public void FillFromOneCellConvertsToEachColumn()
        {
            // Up and left from N4: the rectangle A2:N4 gets 4, as text in A.
            VideoDataGridView grid = Fill(new[] { new[] { 1, 4 } }, 0, 2);
            Assert.Equal(new object[] { "a1", 1, "b1", "r1" }, Row(grid, 1));
            // Source N4 holds 4 and the target A2 widens the area to A..N, rows 2..4: A receives
            // the text "4", N receives the int 4, and B stays unchanged.
            Assert.Equal(new object[] { "4", 4, "b2", "r2" }, Row(grid, 2));
            Assert.Equal(new object[] { "4", 4, "b3", "r3" }, Row(grid, 3));
            Assert.Equal(new object[] { "4", 4, "b4", "r4" }, Row(grid, 4));

            // Right from A6: "a6" is no number and R is read-only, so only B changes.
            grid = Fill(new[] { new[] { 0, 6 } }, 3, 7);
            // Target R7 spans A..R, rows 6..7; N cannot parse "a6" and keeps 6 and 7, B and A7
            // receive "a6", and read-only R stays.
            Assert.Equal(new object[] { "a6", 6, "a6", "r6" }, Row(grid, 6));
            Assert.Equal(new object[] { "a6", 7, "a6", "r7" }, Row(grid, 7));
        }

        [Fact]
        public void FillFromABlockRepeatsItInEachDirection()
        {
            int[][] rows23 = { new[] { 0, 2 }, new[] { 1, 2 }, new[] { 0, 3 }, new[] { 1, 3 } };
            VideoDataGridView grid = Fill(rows23, 0, 7);
            // Filling down, rows 4..7 repeat the block as 2,3,2,3; row 8 lies past the target and
            // is untouched.
            Assert.Equal(new object[] { "a2", 2, "b4", "r4" }, Row(grid, 4));
            Assert.Equal(new object[] { "a3", 3, "b5", "r5" }, Row(grid, 5));
            Assert.Equal(new object[] { "a2", 2, "b6", "r6" }, Row(grid, 6));
            Assert.Equal(new object[] { "a3", 3, "b7", "r7" }, Row(grid, 7));
            Assert.Equal(new object[] { "a8", 8, "b8", "r8" }, Row(grid, 8));

            int[][] rows56 = { new[] { 0, 5 }, new[] { 1, 5 }, new[] { 0, 6 }, new[] { 1, 6 } };
            grid = Fill(rows56, 0, 2);
            // Filling up keeps the block's phase: row r copies row 5 + ((r - 5) mod 2), so rows 4,
            // 3, 2 copy 6, 5, 6.
            Assert.Equal(new object[] { "a6", 6, "b2", "r2" }, Row(grid, 2));
            Assert.Equal(new object[] { "a5", 5, "b3", "r3" }, Row(grid, 3));
            Assert.Equal(new object[] { "a6", 6, "b4", "r4" }, Row(grid, 4));
            Assert.Equal(new object[] { "a1", 1, "b1", "r1" }, Row(grid, 1));

            grid = Fill(rows23, 2, 3);
            // Filling right, column B copies column A, since (2 - 0) mod 2 = 0; row 4 lies outside
            // the block's rows.
            Assert.Equal(new object[] { "a2", 2, "a2", "r2" }, Row(grid, 2));
            Assert.Equal(new object[] { "a3", 3, "a3", "r3" }, Row(grid, 3));
            Assert.Equal(new object[] { "a4", 4, "b4", "r4" }, Row(grid, 4));

            grid = Fill(new[] { new[] { 1, 2 }, new[] { 2, 2 }, new[] { 1, 3 }, new[] { 2, 3 } }, 0, 2);
            // Filling left, column A copies column B, since 1 + ((0 - 1) mod 2) = 2.
            Assert.Equal(new object[] { "b2", 2, "b2", "r2" }, Row(grid, 2));
            Assert.Equal(new object[] { "b3", 3, "b3", "r3" }, Row(grid, 3));
        }

        // Selects the cells, makes the first the current cell, and presses keys over the grid.
        static void Press(VideoDataGridView grid, string keys, int[][] selection, Func<bool> done)
        {
            // Setting CurrentCell selects that cell, so it comes before ClearSelection to leave
            // exactly the listed selection.
            grid.CurrentCell = grid[selection[0][0], selection[0][1]];
            grid.ClearSelection();
            foreach (int[] cell in selection) grid[cell[0], cell[1]].Selected = true;
            grid.Focus();
            // The pointer is moved over the grid first, then the keys are sent.
            Point over = Cell(grid, selection[0][0], selection[0][1]);
            Xdotool.Run(string.Format("mousemove {0} {1} sleep 0.2 {2}", over.X, over.Y, keys), done);
        }

        static string Ctrl(string key)
        {
            // Ctrl is held down around the key, with pauses, so the grid sees a Ctrl chord.
            return "keydown ctrl sleep 0.2 key " + key + " sleep 0.2 keyup ctrl";
        }

        [Fact]
        public void DeleteResetsTheSelectedCells()
        {
            VideoDataGridView grid = Grid();
            using (Form form = Xdotool.Show(grid))
            {
                Press(grid, "key Delete", new[] { new[] { 0, 1 }, new[] { 1, 1 } }, () => grid[0, 1].Value != (object)"a1");
                // Deleted cells take each cell's DefaultNewRowValue, while B, R and row 2 stay
                // unchanged.
                Assert.Equal(new object[] { grid[0, 1].DefaultNewRowValue, grid[1, 1].DefaultNewRowValue, "b1", "r1" }, Row(grid, 1));
                Assert.Equal(new object[] { "a2", 2, "b2", "r2" }, Row(grid, 2));
            }
        }

        [Fact]
        public void CopyPutsTabSeparatedTextOnTheClipboard()
        {
            // A known value, so the wait can notice the copy replacing it.
            Clipboard.SetText("nothing");
            VideoDataGridView grid = Grid();
            using (Form form = Xdotool.Show(grid))
            {
                Press(grid, Ctrl("c"), new[] { new[] { 0, 1 }, new[] { 1, 1 }, new[] { 0, 2 }, new[] { 1, 2 } }, () => Clipboard.GetText() != "nothing");
            }
            // Lines are split on CRLF or LF with empty entries dropped, so a trailing line break
            // is accepted; cells come in column order, joined by tabs.
            Assert.Equal(new[] { "a1\t1", "a2\t2" }, Clipboard.GetText().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void PasteTextFillsFromTheCurrentCellAndAddsRows()
        {
            Clipboard.SetText("10\tx\ty\tz\tover\n11\tp\tq\n12");
            VideoDataGridView grid = Grid();
            using (Form form = Xdotool.Show(grid))
            {
                // Paste starts at N7: N7 becomes 10 and B7 "x"; R is read-only, so "y" is lost,
                // and "z" and "over" lie past the last column. "12" lands in the former new row,
                // which brings RowCount to 11.
                Press(grid, Ctrl("v"), new[] { new[] { 1, 7 } }, () => grid.RowCount > 10);
                Assert.Equal(new object[] { "a6", 6, "b6", "r6" }, Row(grid, 6));
                Assert.Equal(new object[] { "a7", 10, "x", "r7" }, Row(grid, 7));
                Assert.Equal(new object[] { "a8", 11, "p", "r8" }, Row(grid, 8));
                Assert.Equal(12, grid[1, 9].Value);
                Assert.Equal(11, grid.RowCount);
                // No cell editor is left holding the clipboard's raw text.
                Assert.False(grid.IsCurrentCellInEditMode);

                // A spreadsheet's CRLF lines and final line break leave no carriage return and no
                // extra row.
                Clipboard.SetText("x\r\ny\r\n");
                Press(grid, Ctrl("v"), new[] { new[] { 0, 1 } }, () => (string)grid[0, 2].Value != "a2");
                Assert.Equal(new object[] { "x", "y", "a3" }, new[] { grid[0, 1].Value, grid[0, 2].Value, grid[0, 3].Value });
            }

            // With no rows there is no selection or current cell, and copy and paste do nothing.
            VideoDataGridView empty = new VideoDataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
            empty.Columns.Add("A", "A");
            bool pressed = false;
            // Nothing in the grid changes here, so a V key reaching PreviewKeyDown is the only
            // sign that the keys arrived.
            empty.PreviewKeyDown += (s, e) => pressed |= e.KeyCode == Keys.V;
            using (Form form = Xdotool.Show(empty))
            {
                empty.Focus();
                Point over = Xdotool.Center(empty, empty.ClientRectangle);
                Xdotool.Run(string.Format("mousemove {0} {1} sleep 0.2 {2}", over.X, over.Y, Ctrl("c") + " " + Ctrl("v")), () => pressed);
            }
            Assert.True(pressed);
        }

        [Fact]
        public void PasteHtmlTableIntoABoundGridAddsItemsThroughTheBindingSource()
        {
            DataTable table = new DataTable();
            table.Columns.Add("A", typeof(string));
            table.Columns.Add("N", typeof(int));
            table.Rows.Add("a0", 0);
            table.Rows.Add("a1", 1);
            BindingSource source = new BindingSource { DataSource = table };
            VideoDataGridView grid = new VideoDataGridView { Dock = DockStyle.Fill, DataSource = source };
            // HTML clipboard data in mixed-case tags. The expected values show that br becomes
            // CRLF, other tags are dropped, entities are decoded, a non-breaking space becomes a
            // space, p gives a blank line, the third cell is dropped, and the header-only row is
            // skipped.
            Clipboard.SetData("HTML Format", "Version:1.0\r\n<html><body><table><TR><TD>x<br><b>y</b> &amp; &lt;z&gt;</TD><TD>5</TD><TD>over</TD></TR>"
                + "<tr><th>head</th></tr><tr><td>p&nbsp;q<p>r</td><td>6</td></tr></table></body></html>");
            using (Form form = Xdotool.Show(grid))
            {
                // Pasting at row 1 overwrites it and adds one item through the BindingSource,
                // giving 3 items.
                Press(grid, Ctrl("v"), new[] { new[] { 0, 1 } }, () => source.Count > 2);
                Assert.Equal(3, source.Count);
                Assert.Equal(new object[] { "a0", 0 }, Row(grid, 0));
                Assert.Equal(new object[] { "x\r\ny & <z>", 5 }, Row(grid, 1));
                Assert.Equal(new object[] { "p q\r\n\r\nr", 6 }, Row(grid, 2));
            }
        }
    }
}
