/*
 * Runs a local HTTP server that serves a drawn icon, then checks FaviconFinder's search and
 * download events and the icons, images and drag-and-drop of FavoritesSelector's tree. IconServer
 * encodes its icon once in the constructor and starts a background thread that answers every
 * request until Dispose closes the listener. Finder events are collected into BlockingCollections,
 * and each test waits up to 15 seconds for each one. The UI tests show the selector in a form and
 * drive it through Xdotool. Shortcut files come from FavoritesFolder, which deletes them after
 * each test.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ExtendedWebBrowser2;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Serves a 16x16 favicon.ico (red, with a white border) at its root only, on 127.0.0.1.
    /// </summary>
    public sealed class IconServer : IDisposable
    {
        /// <summary>
        /// Shared by the constructor, the Serve thread and Dispose; closing it is what ends the
        /// Serve loop.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The encoded .ico bytes, built once and written in full for every request to
        /// /favicon.ico.
        /// </summary>
        readonly byte[] icon;
        /// <summary>
        /// Has no trailing slash, so callers append paths such as "/a/page.html"; the port is
        /// chosen when the field is initialised, before the constructor body runs.
        /// </summary>
        public readonly string Root = "http://127.0.0.1:" + FreePort();

        public IconServer()
        {
            using (Bitmap bm = new Bitmap(16, 16))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics gr = Graphics.FromImage(bm))
                {
                    gr.Clear(Color.White);
                    // White background with a 12x12 red square at (2,2), which leaves a 2-pixel
                    // white border; pixel (8,8) is red, and the tree test checks exactly that
                    // pixel.
                    gr.FillRectangle(Brushes.Red, 2, 2, 12, 12);
                }
                // GetHicon makes an icon handle from the bitmap, and Icon.Save writes it into the
                // stream in ICO format.
                Icon.FromHandle(bm.GetHicon()).Save(ms);
                icon = ms.ToArray();
            }
            // HttpListener prefixes must end in "/"; this one matches every path under the root,
            // so Serve can answer unknown paths with 404.
            listener.Prefixes.Add(Root + "/");
            listener.Start();
            // A background thread, so that a thread blocked in GetContext does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused loopback port, which is read and released
        /// again; tests also use it to build URLs where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    // Blocks until a request arrives; once the listener is closed it throws, and
                    // the catch below ends the thread.
                    HttpListenerContext context = listener.GetContext();
                    // Only the exact root path is served, so "/a/b/favicon.ico" gets 404 and the
                    // finder has to climb to the root, as the first test expects.
                    if (context.Request.Url.AbsolutePath == "/favicon.ico")
                    {
                        context.Response.OutputStream.Write(icon, 0, icon.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// Closing the listener wakes the blocked GetContext with an exception, which stops Serve.
        /// </summary>
        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// Inherits the unique name prefix, Shortcut, Node and cleanup; xUnit calls Dispose after each
    /// test.
    /// </summary>
    public class FaviconTests : FavoritesFolder
    {
        /// <summary>
        /// Takes the next event or fails with "no event" after 15000 ms, so a missing event does
        /// not hang the run.
        /// </summary>
        static T Wait<T>(BlockingCollection<T> events)
        {
            T e;
            Assert.True(events.TryTake(out e, 15000), "no event");
            return e;
        }

        [Fact]
        public void FinderWalksUpToTheRootIconAndDownloadsIt()
        {
            using (IconServer server = new IconServer())
            {
                FaviconFinder finder = new FaviconFinder();
                BlockingCollection<FaviconFindEventArgs> found = new BlockingCollection<FaviconFindEventArgs>();
                BlockingCollection<FaviconDownloadedEventArgs> downloaded = new BlockingCollection<FaviconDownloadedEventArgs>();
                finder.SearchComplete += (s, e) => found.Add(e);
                finder.FaviconDownloaded += (s, e) => downloaded.Add(e);

                // The page sits two levels below the root, where only "/favicon.ico" exists; the
                // finder must report the root URL and echo the page URL unchanged as SearchUrl.
                string page = server.Root + "/a/b/page.html";
                finder.SearchFavicon(page);
                FaviconFindEventArgs search = Wait(found);
                Assert.True(search.Found);
                Assert.Equal(server.Root + "/favicon.ico", search.FoundUrl);
                Assert.Equal(page, search.SearchUrl);

                // The page URL passed as the second argument comes back as the event's SearchUrl,
                // which ties each download to its page.
                finder.DownLoadFavicon(search.FoundUrl, page);
                FaviconDownloadedEventArgs download = Wait(downloaded);
                Assert.True(download.Found);
                Assert.Equal(page, download.SearchUrl);
                Assert.Equal(new Size(16, 16), download.Icon.Size);

                // Nothing listens on a fresh free port, so the search is expected to finish with
                // Found false rather than raise no event.
                finder.SearchFavicon("http://127.0.0.1:" + IconServer.FreePort() + "/page.html");
                Assert.False(Wait(found).Found);
                finder.SearchFavicon("");
                Assert.False(Wait(found).Found);
            }
        }

        [Fact]
        public void TreeShowsTheDownloadedIconOfAShortcut()
        {
            using (IconServer server = new IconServer())
            using (FavoritesSelector selector = new FavoritesSelector())
            using (Form form = Xdotool.Show(selector))
            {
                // The served shortcut points below the root; the silent one points at a port with
                // no server.
                Shortcut("-served.url", server.Root + "/a/page.html");
                Shortcut("-silent.url", "http://127.0.0.1:" + IconServer.FreePort() + "/");
                selector.InitNodes();
                TreeNode served = Node(selector.TreeView.Nodes, name + "-served");
                TreeNode silent = Node(selector.TreeView.Nodes, name + "-silent");

                // Index 2 is the default shortcut image (see the InitNodes test); the loop pumps
                // until the downloaded icon replaces it or 15 seconds pass.
                Xdotool.Pump(() => served.ImageIndex != 2, 15000);
                Assert.Equal(served.ImageIndex, served.SelectedImageIndex);
                Bitmap image = (Bitmap)selector.TreeView.ImageList.Images[served.ImageIndex];
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(8, 8).ToArgb());
                Assert.Equal(2, silent.ImageIndex);
            }
        }

        [Fact]
        public void DraggingAShortcutDropsItsFile()
        {
            // Returns the full path, which is the file the drop is expected to carry.
            string path = Shortcut("-drag.url", "http://127.0.0.1/drag");
            Panel target = new Panel { Dock = DockStyle.Fill, AllowDrop = true };
            string[] dropped = null;
            // Setting a non-None effect in DragEnter is what allows the drop to happen over the
            // panel.
            target.DragEnter += (s, e) => e.Effect = DragDropEffects.Link;
            // The "as" cast leaves null when no file list arrives, and the wait below runs until
            // it is non-null.
            target.DragDrop += (s, e) => dropped = e.Data.GetData(DataFormats.FileDrop) as string[];

            using (FavoritesSelector selector = new FavoritesSelector { Dock = DockStyle.Left })
            using (Form form = Xdotool.Show(target, selector))
            {
                selector.InitNodes();
                TreeNode node = Node(selector.TreeView.Nodes, name + "-drag");
                // Button 1 drags from the node's centre to the panel's centre, and Run keeps
                // pumping until the drop handler has fired.
                Xdotool.Run(Xdotool.Drag(Xdotool.Center(selector.TreeView, node.Bounds), Xdotool.Center(target, target.ClientRectangle), 1), () => dropped != null);
            }
            Assert.Equal(new[] { path }, dropped);
        }
    }
}
