using System.Windows.Forms;

namespace ExtendedWebBrowser2
{
    /// <summary>
    /// The browser control; FavoritesSelector opens shortcuts in it and reads its ActiveX window.
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
    }
}
