/*
 * Finds and fetches website favicons on thread-pool threads, and reports each result through an
 * event raised on that worker thread. SearchFavicon queues a probe that walks a page URL back one
 * path segment at a time, requesting favicon.ico at each level until a request succeeds.
 * DownLoadFavicon queues fetching the image at a favicon URL and turning it into an Icon. Both
 * workers share two caches under one lock: page URL to favicon URL, and favicon URL to Icon, where
 * a null Icon means the favicon was located but not yet downloaded.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Net;


namespace ExtendedWebBrowser2
{
    class FaviconFinder
    {

        /// <summary>
        /// Raised on a pool thread when a search ends; FoundUrl holds the favicon URL when Found is
        /// true, and SearchUrl holds the page URL that was asked about.
        /// </summary>
        public event EventHandler<FaviconFindEventArgs> SearchComplete;
        public event EventHandler<FaviconDownloadedEventArgs> FaviconDownloaded;

        /// <summary>
        /// Maps a favicon URL to its Icon; a search adds the URL with a null value, and only a
        /// successful download stores an Icon.
        /// </summary>
        private Dictionary<String, Icon> _items;
        /// <summary>
        /// Maps a page URL to its favicon URL; a search checks it first, so a repeated page skips
        /// the network.
        /// </summary>
        private Dictionary<String, String> _urlDictionary;
        private readonly object _sync = new object();

        private WaitCallback _wcb;
        private WaitCallback _wcbDl;

        public FaviconFinder()
        {
            _urlDictionary = new Dictionary<string, string>();
            _items = new Dictionary<String, Icon>();

            _wcb = new WaitCallback(WaitCallBackTP);
            _wcbDl = new WaitCallback(WaitCallBackDlIcon);
        }

        /// <summary>
        /// Hands out the shared dictionary itself; the lock covers only reading the reference, not
        /// the caller's later use of it.
        /// </summary>
        public Dictionary<string, Icon> Items
        {
            get
            {
                lock (_sync)
                {
                    return _items;
                }
            }
        }

        public void SearchFavicon(String url)
        {
            ThreadPool.QueueUserWorkItem( _wcb, url );
        }


        public void DownLoadFavicon(String favRoot, String urlOrg)
        {
            // WaitCallback carries one object, so both strings travel as a two-element array that
            // WaitCallBackDlIcon unpacks.
            ThreadPool.QueueUserWorkItem(_wcbDl, new string[] { favRoot, urlOrg });
        }

        private void WaitCallBackTP(object target)
        {
            String txt = target as String;
            if (txt == null || txt.Length == 0)
            {
                if (SearchComplete != null)
                {
                    SearchComplete(this, new FaviconFindEventArgs(false, "", txt));
                    return;
                }
            }


            lock (_sync)
            {
                // A cached hit is reported without another search.
                if (_urlDictionary.ContainsKey(txt))
                {
                    if (SearchComplete != null)
                    {

                        // The handler runs while _sync is held, so it must not block on another
                        // thread that needs the same lock.
                        SearchComplete(this, new FaviconFindEventArgs(true, _urlDictionary[txt], txt));
                    }
                    return;
                }
            }

            Uri url = null;
            try
            {
                // Uri's constructor throws on relative or malformed text, which ends the search as
                // not found.
                url = new Uri(txt);
            }
            catch
            {
                if (SearchComplete != null)
                {
                    SearchComplete(this, new FaviconFindEventArgs(false, "", txt));
                }
                return;
            }
            String[] dirs = txt.Split(new char[] { '/' });

            String searchPre = txt;
            String searchSuf = txt;

            for (int i = dirs.Length - 1; i > 0; i--)
            {
                searchPre = searchPre.Substring(0, searchPre.Length - dirs[i].Length - 1);
                searchSuf = searchPre + "/favicon.ico";
                HttpWebResponse res = null;
                // Any exception counts as not found; GetResponse throws WebException for error
                // statuses, so any response that comes back at all is taken as the favicon.
                bool found = true;
                try
                {

                    HttpWebRequest tReq = HttpWebRequest.Create(searchSuf) as HttpWebRequest;
                    res = tReq.GetResponse() as HttpWebResponse;
                }
                catch
                {
                    found = false;
                }
                finally
                {
                    if (res != null) res.Close();
                }
                if (found)
                {
                    lock (_sync)
                    {
                        // Several pages can share one favicon URL, so the entry is added only once
                        // and keeps any Icon already downloaded.
                        if (!_items.ContainsKey(searchSuf))
                        {
                            _items.Add(searchSuf, null);
                        }
                        _urlDictionary[txt] = searchSuf;
                    }
                    if (SearchComplete != null)
                    {
                        SearchComplete(this, new FaviconFindEventArgs(true, searchSuf, txt));
                    }
                    return;
                }
            }
            if (SearchComplete != null)
            {
                SearchComplete(this, new FaviconFindEventArgs(false, "", txt));
            }
        }

        private void WaitCallBackDlIcon(object target)
        {
            String[] args = target as String[];
            if (args == null || args.Length != 2) return;

            String favRoot = args[0];
            String urlOrg = args[1];

            if (favRoot == null || favRoot.Length == 0)
            {
                if (FaviconDownloaded != null) FaviconDownloaded(this, new FaviconDownloadedEventArgs(false, null, urlOrg, ""));
                return;
            }

            lock (_sync)
            {
                // An Icon already in the cache is reused; a null placeholder falls through to a
                // fresh download.
                if (_items.ContainsKey(favRoot))
                {
                    Icon tmpIc = _items[favRoot];
                    if (tmpIc != null)
                    {

                        if (FaviconDownloaded != null) FaviconDownloaded(this, new FaviconDownloadedEventArgs(true, tmpIc, urlOrg, favRoot));
                        return;
                    }
                }
            }

            Bitmap bm = null;
            Icon ic = null;

            using (WebClient wc = new WebClient())
            {
                try
                {

                    using (Stream stream = wc.OpenRead(favRoot))
                    {
                        // The decoded bitmap is copied into bm so the result no longer depends on
                        // the stream, which is closed when its using block ends.
                        using (Bitmap bmap = new Bitmap(stream))
                        {
                            bm = new Bitmap(bmap);
                            bm.MakeTransparent();
                            // The Icon wraps the HICON made by GetHicon rather than bm, so bm can
                            // be disposed right after.
                            ic = Icon.FromHandle(bm.GetHicon());
                            bm.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                    // Network failures and data that GDI+ cannot decode as an image both end here
                    // as a failed download.
                    ic = null;
                }
            }

            // The caches are updated only inside this check, so a download with no handler
            // attached leaves them unchanged.
            if (FaviconDownloaded != null)
            {
                if (ic != null)
                {
                    lock (_sync)
                    {
                        if (_items.ContainsKey(favRoot))
                        {
                            _items[favRoot] = ic;
                        }
                        else
                        {
                            _items.Add(favRoot, ic);
                        }

                        // Records the page's favicon so a later search for urlOrg is answered from
                        // the cache.
                        if (_urlDictionary.ContainsKey(urlOrg))
                        {
                            _urlDictionary[urlOrg] = favRoot;
                        }
                        else _urlDictionary.Add(urlOrg, favRoot);

                    }
                    FaviconDownloaded(this, new FaviconDownloadedEventArgs(true, ic, urlOrg, _urlDictionary[urlOrg]));
                }
                else
                {
                    FaviconDownloaded(this, new FaviconDownloadedEventArgs(false, null, urlOrg, _urlDictionary[urlOrg]));
                }

            }

        }
    }

    internal class FaviconFindEventArgs : System.EventArgs
    {

        public FaviconFindEventArgs(bool found, String url, String searchUrl)
        {

            _found = found;
            _foundUrl = url;
            _searchUrl = searchUrl;
        }

        public string FoundUrl
        {
            get { return _foundUrl; }
        }

        public string SearchUrl
        {
            get { return _searchUrl; }
        }

        public bool Found
        {
            get { return _found; }
        }

        private bool _found;
        private String _foundUrl;
        private String _searchUrl;
    }


    internal class FaviconDownloadedEventArgs : FaviconFindEventArgs
    {

        /// <summary>
        /// The parameters come in a different order from the base constructor: srchUrl becomes
        /// SearchUrl and foundUrl becomes FoundUrl.
        /// </summary>
        public FaviconDownloadedEventArgs(bool found, Icon ic, String srchUrl, String foundUrl)
            : base(found, foundUrl, srchUrl)
        {

            _ic = ic;
        }

        public Icon Icon
        {
            get { return _ic; }
        }

        private Icon _ic;
    }
}
