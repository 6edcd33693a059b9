using System;
using System.IO;
using System.Windows.Forms;

namespace ExtendedWebBrowser2
{
    /// <summary>
    /// The program's start: a window with the favorites panel beside the browser.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }

    internal class MainForm : Form
    {
        private ExtendedWebBrowser browser = new ExtendedWebBrowser();
        private FavoritesSelector favorites = new FavoritesSelector();

        public MainForm()
        {
            browser.Dock = DockStyle.Fill;
            favorites.Dock = DockStyle.Left;
            favorites.Browser = browser;
            // Only shortcut nodes carry a FileInfo; a folder's double-click just opens it.
            favorites.TreeView.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
            {
                if (e.Node.Tag is FileInfo) browser.Navigate(favorites.GetUrl(e.Node));
            };
            Controls.Add(browser);
            Controls.Add(favorites);
            Size = new System.Drawing.Size(800, 600);
            Text = "ExtendedWebBrowser2";
            Load += delegate { favorites.InitNodes(); };
        }
    }
}
