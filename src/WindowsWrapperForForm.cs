/*
 * Exposes a raw window handle through IWin32Window, so Windows Forms calls that take an owner
 * window can use it.
 */
using System;
using System.Windows.Forms;
using Inventor;

namespace IN_Screenshot2010Addin
{
    class WindowsWrapperForForm : IWin32Window
    {
        IntPtr m_hwnd;

        /// <summary>
        /// The handle is stored unchecked, so a zero handle is passed through unchanged.
        /// </summary>
        public WindowsWrapperForForm(IntPtr handle)
        {
            this.m_hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return this.m_hwnd; }
        }
    }
}
