/*
 * Gives each test a unique name prefix for the entries it writes into the Favorites folder and
 * deletes those entries on Dispose. It then checks that InitNodes lists folders and .url shortcuts
 * with their image indexes, tooltips and GetUrl values. Parallelization is off for the whole
 * assembly, so tests that share the Favorites folder, the clipboard and the X pointer run one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExtendedWebBrowser2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Puts a test's own entries into the Favorites folder and removes them afterwards.
    /// </summary>
    public class FavoritesFolder : IDisposable
    {
        // The folder InitNodes reads: ~/Favorites under Mono, where SpecialFolder.Favorites is "".
        static readonly string Favorites = Environment.GetFolderPath(Environment.SpecialFolder.Favorites).Length > 0
            ? Environment.GetFolderPath(Environment.SpecialFolder.Favorites)
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Favorites");

        /// <summary>
        /// "zz-test-" plus 8 hex digits of a new GUID; Dispose removes only entries that start with
        /// this prefix.
        /// </summary>
        protected readonly string name = "zz-test-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// A suffix may contain a subfolder, as in "-folder/inner.url", which gives a file inside
        /// the folder name + "-folder".
        /// </summary>
        protected string Entry(string suffix)
        {
            return Path.Combine(Favorites, name + suffix);
        }

        /// <summary>
        /// The parent folder is created first so nested suffixes work; the file is a minimal
        /// internet-shortcut INI with a single URL line, and the full path is returned.
        /// </summary>
        protected string Shortcut(string suffix, string url)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Entry(suffix)));
            File.WriteAllText(Entry(suffix), "[InternetShortcut]\r\nURL=" + url + "\r\n");
            return Entry(suffix);
        }

        /// <summary>
        /// The pattern name + "*" matches top-level entries only; folders are deleted recursively,
        /// which also removes the shortcuts inside them.
        /// </summary>
        public void Dispose()
        {
            foreach (string path in Directory.GetFileSystemEntries(Favorites, name + "*"))
            {
                if (Directory.Exists(path)) Directory.Delete(path, true); else File.Delete(path);
            }
        }

        /// <summary>
        /// Single throws on zero matches and on more than one, so a missing or duplicated node
        /// fails the test.
        /// </summary>
        protected static TreeNode Node(TreeNodeCollection nodes, string text)
        {
            return nodes.Cast<TreeNode>().Single(n => n.Text == text);
        }

    }

    public class FavoritesSelectorTests : FavoritesFolder
    {
        [Fact]
        public void InitNodesListsFoldersAndShortcutsOnly()
        {
            Shortcut("-folder/inner.url", "http://127.0.0.1/inner");
            Shortcut("-page.url", "http://127.0.0.1/page");
            // A non-.url file containing a URL line, which must not appear in the tree.
            File.WriteAllText(Entry("-notes.txt"), "URL=http://127.0.0.1/notes");

            using (FavoritesSelector selector = new FavoritesSelector())
            {
                selector.InitNodes();
                TreeNodeCollection nodes = selector.TreeView.Nodes;

                TreeNode folder = Node(nodes, name + "-folder");
                // Folders are expected to show image 0, image 1 when selected, and an empty URL.
                Assert.Equal(0, folder.ImageIndex);
                Assert.Equal(1, folder.SelectedImageIndex);
                Assert.Equal("", selector.GetUrl(folder));
                Assert.Equal("http://127.0.0.1/inner", selector.GetUrl(Node(folder.Nodes, "inner")));

                TreeNode page = Node(nodes, name + "-page");
                // Shortcuts show image 2, and their text and tooltip are the file name without
                // ".url".
                Assert.Equal(2, page.ImageIndex);
                Assert.Equal(name + "-page", page.ToolTipText);
                Assert.Equal("http://127.0.0.1/page", selector.GetUrl(page));

                Assert.DoesNotContain(nodes.Cast<TreeNode>(), n => n.Text.StartsWith(name + "-notes"));
            }
        }
    }
}
