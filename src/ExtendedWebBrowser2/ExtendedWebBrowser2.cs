/*
 * Declares COM interop types and small event types for a hosted web browser. The two interfaces
 * are ComImport declarations, so calls through them go straight to the COM object's vtable, and
 * their member order and marshalling must match the native layout. The enum and the event argument
 * class are plain managed types.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExtendedWebBrowser2
{
    #region IOleWindow


    [Guid("00000114-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport, ComVisible(true)]
    public interface IOleWindow
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as the int instead of turning a failure into an
        /// exception. The window handle comes back through phwnd.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig]
        int GetWindow([In, Out] ref IntPtr phwnd);
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig]
        int ContextSensitiveHelp([In, MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
    }

    #endregion

    #region IShellUIHelper

    /// <summary>
    /// The shell's UI helper; dual, so its own methods follow IDispatch's. The gap keeps the twelve
    /// methods before ShowBrowserUI, which must stay in its vtable slot.
    /// </summary>
    [Guid("729FE2F8-1EA8-11D1-8F85-00C04FC2FBE1"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComImport, ComVisible(true)]
    public interface IShellUIHelper
    {
        void _VtblGap1_12();
        [return: MarshalAs(UnmanagedType.Struct)]
        object ShowBrowserUI([In, MarshalAs(UnmanagedType.BStr)] string bstrName, [In, MarshalAs(UnmanagedType.Struct)] ref object pvarIn);
    }

    #endregion

    #region PopupBlockerFilterLevel Enum

    /// <summary>
    /// Four levels, ordered from None at 0 to High at 3.
    /// </summary>
    internal enum PopupBlockerFilterLevel
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }

    #endregion

    public delegate void WebActionHandler(object sender, WebActionEventArgs e);

    /// <summary>
    /// Carries no fields, so handlers receive only the sender.
    /// </summary>
    public class WebActionEventArgs : EventArgs
    {
    }
}
