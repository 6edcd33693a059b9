using System;
using System.Windows.Forms;
using YouTubeVideoScriptor;

namespace VideoDataGridViewExample
{
    /// <summary>
    /// Example: a form holding a VideoDataGridView with a text, a number and a read-only column.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            VideoDataGridView grid = new VideoDataGridView();
            grid.Dock = DockStyle.Fill;
            grid.Columns.Add("Title", "Title");
            grid.Columns.Add("Seconds", "Seconds");
            grid.Columns.Add("Id", "Id");
            // Cells take their type from the template when it is set before the rows are added.
            grid.Columns["Seconds"].CellTemplate.ValueType = typeof(int);
            grid.Columns["Id"].ReadOnly = true;
            grid.Rows.Add("Intro", 15, "v1");
            grid.Rows.Add("Setup", 90, "v2");
            grid.Rows.Add("Demo", 240, "v3");
            grid.Rows.Add("Outro", 20, "v4");

            Form form = new Form();
            form.Text = "VideoDataGridView";
            form.Width = 400;
            form.Controls.Add(grid);
            Application.EnableVisualStyles();
            Application.Run(form);
        }
    }
}
