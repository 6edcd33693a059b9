/*
 * Shows the user's Favorites folder as a tree and loads each shortcut's site icon in the
 * background. InitNodes rebuilds the tree from disk. Folders become nodes with the closed and open
 * folder images, and each .url file becomes a leaf with image 2 and its FileInfo as Tag; the rest
 * of the code tells shortcuts from folders by that Tag. Every shortcut queues a favicon search, a
 * found favicon is downloaded, and the download handler moves onto the UI thread to append the
 * icon and point matching leaves at it. Pressing a shortcut and moving the mouse drags its .url
 * file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExtendedWebBrowser2
{
    internal partial class FavoritesSelector : UserControl
    {
        public struct OLECMD
        {
            public uint cmdID;
            public uint cmdf;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OLECMDTEXT
        {
            public uint cmdtextf;
            public uint cwActual;
            public uint cwBuf;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public char rgwz;
        }


        /// <summary>
        /// Imports IOleCommandTarget by its interface id; as an IUnknown-based interface its
        /// methods map to vtable slots in declaration order, so they must not be reordered.
        /// </summary>
        [ComImport, Guid("b722bccb-4e68-101b-a2bc-00aa00404770"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IOleCommandTarget
        {
            void QueryStatus(ref Guid pguidCmdGroup, uint cCmds,
              [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds,
             ref OLECMDTEXT CmdText);
            void Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdExecOpt, ref object pvaIn,
                ref object pvaOut);
        }





        public const int S_OK = 0;
        /// <summary>
        /// Class id of the shell's UI helper COM object, which ShellUIHelperMiscCommands creates to
        /// open browser dialogs.
        /// </summary>
        public static Guid CLSID_ShellUIHelper = new Guid("64AB4BB7-111E-11D1-8F79-00C04FC2FBE1");

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hhWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindow(IntPtr hWnd, Int32 uCmd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string pClassName, string pWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr next, string sClassName, String sWindowTitle);

        public const int WM_COMMAND = 0x0111;
        public const Int32 GW_HWNDNEXT = 2;
        public const Int32 GW_CHILD = 5;

        /// <summary>
        /// Command id sent as the WM_COMMAND wParam in ShowAddToFavorites.
        /// </summary>
        private const int ID_IE_CONTEXTMENU_ADDFAV = 2261;

        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mTSMenuAdd;
        private System.Windows.Forms.ToolStripMenuItem CabinetToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList1;
        private Dictionary<string, TreeNode> _direNodes;
        private String rootDirectory = "";
        /// <summary>
        /// Set only by a press on a shortcut's label; cleared on release, on leaving the tree, and
        /// when a drag starts.
        /// </summary>
        private bool _mouseDown = false;
        /// <summary>
        /// Flips on each ShowAddToFavorites call that has a browser; while it is set, the next call
        /// clears it and returns early.
        /// </summary>
        private bool bPopped = false;
        private ExtendedWebBrowser mBrowser;
        /// <summary>
        /// Never assigned, so ShowBrowserUI receives null by reference as its optional argument.
        /// </summary>
        private object mNullObj;
        private FaviconFinder mFaviconFinder;

        [DllImport("user32.Dll")]
        public static extern void GetClassName(int h, System.Text.StringBuilder s, int nMaxCount);

        /// <summary>
        /// InitializeComponent must run before InitializeImages, which uses the controls it
        /// creates; the finder's handlers are attached before InitNodes can queue any search.
        /// </summary>
        public FavoritesSelector()
        {
            _direNodes = new Dictionary<string, TreeNode>();
                      
            InitializeComponent();
            InitializeImages();

            mFaviconFinder = new FaviconFinder();
            mFaviconFinder.SearchComplete += new EventHandler<FaviconFindEventArgs>(mFaviconFinder_SearchComplete);
            mFaviconFinder.FaviconDownloaded += new EventHandler<FaviconDownloadedEventArgs>(mFaviconFinder_FaviconDownloaded);

            // InitializeComponent already subscribes this handler, so a click calls
            // ShowAddToFavorites twice: bPopped lets the first call through and returns on the
            // second. With only one subscription, every other click would do nothing.
            mTSMenuAdd.Click += new EventHandler(mTSMenuAdd_Click);

            Browser = null;

            this.treeView1.MouseDown += new MouseEventHandler(treeView1_MouseDown);
            this.treeView1.MouseUp += new MouseEventHandler(treeView1_MouseUp);
            this.treeView1.MouseMove += new MouseEventHandler(treeView1_MouseMove);
            this.treeView1.MouseWheel += new System.Windows.Forms.MouseEventHandler(treeView1_MouseWheel);
            this.treeView1.Leave += new System.EventHandler(treeView1_Leave);

            treeView1.ShowRootLines = false;
        }

        private void InitializeImages()
        {

            imageList1.ImageSize = new System.Drawing.Size(16, 16);

            treeView1.ImageList = imageList1;

        }
        /// <summary>
        /// Paints the icon onto a 16x16 bitmap cleared to the tree's back color, so transparent
        /// pixels match the background, and appends it; the new image's index is Count - 1, which
        /// the download handler relies on.
        /// </summary>
        private void AddImage(Icon ic)
        {
            Bitmap bm = new Bitmap(16, 16);
            using (Graphics gr = Graphics.FromImage(bm))
            {
                gr.Clear(this.treeView1.BackColor);
                gr.DrawIcon(ic, new Rectangle(0, 0, 16, 16));
            }
            imageList1.Images.Add(bm);
            treeView1.ImageList = imageList1;
        }

        public void SetBackColor( Color col )
        {
            treeView1.BackColor = col;
            InitializeImages();
        }

        public TreeView TreeView
        {
            get { return treeView1; }
        }

        public MenuStrip MenuStrip
        {
            get { return menuStrip1; }
        } 

        /// <summary>
        /// Discards and rebuilds the whole tree from disk with redraw suspended; each shortcut
        /// found queues a favicon search, so icons arrive later from worker threads.
        /// </summary>
        public void InitNodes()
        {
            treeView1.BeginUpdate();
            Cursor.Current = Cursors.WaitCursor;

            treeView1.Nodes.Clear();
            _direNodes = new Dictionary<string, TreeNode>();

            string path = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            // Empty under Mono on Linux: the folder Windows keeps in the user's profile stands in.
            if (path.Length == 0) path = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Favorites")).FullName;
            rootDirectory = path;

            DirectoryInfo rootDi = new DirectoryInfo(path);
            // Top-level folders come first, each walked depth-first by AddNodes; the root's own
            // .url files are added after them.
            DirectoryInfo[] diA = rootDi.GetDirectories();
            if (diA != null)
            {
                foreach( DirectoryInfo di in diA)
                {

                    TreeNode nd = new TreeNode(di.Name, 0, 1);
                    treeView1.Nodes.Add(nd);

                    _direNodes.Add(di.FullName, nd);

                    AddNodes(nd, di);
                }
            }

            FileInfo[] fiA = rootDi.GetFiles();
            if (fiA != null)
            {
                foreach (FileInfo fi in fiA)
                {
                    // The extension test is case-sensitive, so a file ending in .URL is left out
                    // of the tree.
                    if (fi.Extension.Equals(".url"))
                    {
                        // Drops the four characters of .url: News.url becomes News.
                        String fname = fi.Name.Substring(0, fi.Name.Length - 4);
                        TreeNode nd = new TreeNode(fname, 2, 2);
                        nd.ToolTipText = fname;
                        nd.Tag = fi;
                        treeView1.Nodes.Add(nd);
                        // A shortcut without an http URL passes an empty string, which the finder
                        // reports as not found.
                        mFaviconFinder.SearchFavicon(GetUrl(nd));
                    }
                }
            }

            Cursor.Current = Cursors.Default;
            treeView1.EndUpdate();
        }

        private void AddNodes( TreeNode root, DirectoryInfo di)
        {
            DirectoryInfo[] diA = di.GetDirectories();
            if (diA != null)
            {
                foreach( DirectoryInfo diSub in diA)
                {
                    TreeNode nd = new TreeNode(diSub.Name, 0, 1);
                    root.Nodes.Add(nd);

                    _direNodes.Add(diSub.FullName, nd);

                    AddNodes(nd, diSub);
                }
            }

            FileInfo[] fiA = di.GetFiles();
            if (fiA != null)
            {
                foreach (FileInfo fi in fiA)
                {
                    if (fi.Extension.Equals(".url"))
                    {
                        String fname = fi.Name.Substring(0, fi.Name.Length - 4);
                        TreeNode nd = new TreeNode(fname, 2, 2);
                        nd.ToolTipText = fname;
                        nd.Tag = fi;
                        root.Nodes.Add(nd);
                        mFaviconFinder.SearchFavicon(GetUrl(nd));
                    }
                }
            }

        }

        private void mFaviconFinder_SearchComplete(object sender, FaviconFindEventArgs e)
        {
            // Runs on a pool thread; only a found favicon is downloaded, keyed by the same page
            // URL so the result can find its nodes.
            if (e.Found) mFaviconFinder.DownLoadFavicon(e.FoundUrl, e.SearchUrl);
        }

        private void mFaviconFinder_FaviconDownloaded(object sender, FaviconDownloadedEventArgs e)
        {
            // Fires on a worker thread; the tree is changed on the UI thread, while it still exists.
            if (e.Found && IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(delegate
                {
                    AddImage(e.Icon);
                    // e.SearchUrl is the page URL, so every shortcut pointing at that page,
                    // anywhere in the tree, gets the image just appended.
                    SetNodeImage(treeView1.Nodes, e.SearchUrl, imageList1.Images.Count - 1);
                }));
            }
        }

        /// <summary>
        /// Gives every shortcut node below nodes whose URL is url the image at index.
        /// </summary>
        private void SetNodeImage(TreeNodeCollection nodes, string url, int index)
        {
            foreach (TreeNode nd in nodes)
            {
                if (nd.Tag != null && GetUrl(nd) == url)
                {
                    nd.ImageIndex = index;
                    nd.SelectedImageIndex = index;
                }
                SetNodeImage(nd.Nodes, url, index);
            }
        }

        private void treeView1_MouseWheel(object sender, MouseEventArgs e)
        {

            // Acts only when the tree lacks focus; a positive Delta moves the auto-scroll offset
            // 10 pixels up, and any other value moves it 10 down.
            if (!treeView1.Focused)
            {
                Point ap = treeView1.AutoScrollOffset;
                if (e.Delta > 0)
                {

                    treeView1.AutoScrollOffset = new Point(ap.X, ap.Y - 10);
                }
                else
                {

                    treeView1.AutoScrollOffset = new Point(ap.X, ap.Y + 10);
                }
            }


        }

        /// <summary>
        /// Reads a shortcut's .url file line by line and returns the text after the first URL= line
        /// whose value starts with http, which covers https too; a node whose Tag is not a
        /// FileInfo, or a file with no such line, yields an empty string.
        /// </summary>
        public string GetUrl(TreeNode node)
        {


            if (node.Tag is FileInfo)
            {
                FileInfo fi_ = node.Tag as FileInfo;
                using (FileStream fs = new FileStream(fi_.FullName, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        while (!sr.EndOfStream)
                        {
                            String txt = sr.ReadLine();
                            if (txt.StartsWith("URL="))
                            {

                                String txt2 = txt.Substring(4);
                                if (txt2.StartsWith("http"))
                                {

                                    return txt2;
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
        private void treeView1_Leave(object sender, EventArgs e)
        {
            _mouseDown = false;
        }

        private void treeView1_MouseMove(object sender, MouseEventArgs e)
        {

            if (_mouseDown)
            {
                if (treeView1.SelectedNode != null)
                {
                    if (treeView1.SelectedNode.Tag != null)
                    {
                        FileInfo fi_ = treeView1.SelectedNode.Tag as FileInfo;
                        DataObject dataObject = new DataObject(DataFormats.FileDrop, new string[] { fi_.FullName });
                        // The flag is cleared before DoDragDrop, which does not return until the
                        // drag ends, so later moves can't start another drag without a new press.
                        _mouseDown = false;
                        this.DoDragDrop(dataObject, DragDropEffects.Link);
                    }
                }
            }

        }

        private void treeView1_MouseUp(object sender, MouseEventArgs e)
        {

            _mouseDown = false;

        }

        private void treeView1_MouseDown(object sender, MouseEventArgs e)
        {

            TreeNode tn_ = treeView1.GetNodeAt(e.Location);
            if (tn_ != null)
            {
                if (tn_.Tag != null)
                {
                    // Bounds covers only the node's label, so the press must land on the text to
                    // arm a drag; folders, with a null Tag, never arm one.
                    if (tn_.Bounds.Contains(e.Location))
                    {
                        _mouseDown = true;
                        treeView1.SelectedNode = tn_;

                    }
                }
            }
        }

        private void mTSMenuAdd_Click(object sender, EventArgs e)
        {

            ShowAddToFavorites();
        }
        private void mTSMenuOrganize_Click(object sender, EventArgs e)
        {
            OrganizeFavorites();
        }



        public ExtendedWebBrowser Browser
        {
            get { return mBrowser; }

            set { 
                mBrowser = value;
                if (value == null)
                {

                }
                else
                {
                    if (!mTSMenuAdd.Enabled)
                    {

                        mTSMenuAdd.Enabled = true;
                    }
                }
            }
        }

       

        /// <summary>
        /// Gets the browser control's window through IOleWindow, descends two levels of first
        /// children with GW_CHILD, and sends WM_COMMAND with the add-favorite command id to that
        /// window; a zero handle at any step ends quietly. SendMessage returns only after the
        /// window handles the command, and InitNodes then reloads the tree so a new shortcut shows
        /// up.
        /// </summary>
        public void ShowAddToFavorites()
        {
            if (mBrowser == null) return;
                if (bPopped)
                {
                    bPopped = false;
                    return;
                }
                else
                {
                    bPopped = true;
                }

                IOleWindow w = mBrowser.ActiveXInstance as IOleWindow;
                if (w == null) return;

                IntPtr hWnd = IntPtr.Zero;
                w.GetWindow(ref hWnd);
                if (hWnd.ToInt32() == 0) return;

                IntPtr ieFrame = GetWindow(hWnd, GW_CHILD);
                if (ieFrame.ToInt32() == 0) return;

                IntPtr topWnd = GetWindow(ieFrame, GW_CHILD);
                if (topWnd.ToInt32() != 0)
                {
                    HandleRef wr = new HandleRef(this.TopLevelControl, topWnd);
                    SendMessage(wr, WM_COMMAND, (IntPtr)ID_IE_CONTEXTMENU_ADDFAV, IntPtr.Zero);
                    InitNodes();

                }
        }

        /// <summary>
        /// Creates the shell UI helper from its class id and asks it to show the named browser
        /// dialog. The true argument makes the lookup throw if the class is not registered. The
        /// result is always 0.
        /// </summary>
        private int ShellUIHelperMiscCommands(string scommand)
        {
            System.Type oType = System.Type.GetTypeFromCLSID(CLSID_ShellUIHelper, true);

            IShellUIHelper oInstance = (IShellUIHelper)System.Activator.CreateInstance(oType);
            oInstance.ShowBrowserUI(scommand, ref mNullObj);

            return 0;

        }

        public void OrganizeFavorites()
        {

            ShellUIHelperMiscCommands("OrganizeFavorites");
        }


    }
}
