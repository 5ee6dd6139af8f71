/*
 * Declares managed layouts of Win32 structures for interop: a notification header and an open-file
 * notify record with explicit byte offsets, a hook callback delegate, the open-file-name parameter
 * block, and point and rectangle pairs.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageGear.Windows.Forms {

  [StructLayout(LayoutKind.Explicit)]
  internal struct NMHDR {
    [FieldOffset(0)]
    public IntPtr hWndFrom;
    [FieldOffset(4)]
    public ushort idFrom;
    [FieldOffset(8)]
    public ushort code;
  }

  /// <summary>
  /// The offsets put each field four bytes apart, which matches 4-byte pointers. The header takes
  /// 12 bytes, so ipOfn starts at 12 and ipFile at 16.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  internal struct OfNotify {
    [FieldOffset(0)]
    public NMHDR hdr;
    [FieldOffset(12)]
    public IntPtr ipOfn;
    [FieldOffset(16)]
    public IntPtr ipFile;
  }

  internal delegate IntPtr OfnHookProc(IntPtr hWnd, ushort msg, int wParam, int lParam);

  internal struct OpenFileName {
    public int lStructSize;
    public IntPtr hwndOwner;
    public IntPtr hInstance;
    public IntPtr lpstrFilter;
    public IntPtr lpstrCustomFilter;
    public int nMaxCustFilter;
    public int nFilterIndex;
    public IntPtr lpstrFile;
    public int nMaxFile;
    public IntPtr lpstrFileTitle;
    public int nMaxFileTitle;
    public IntPtr lpstrInitialDir;
    public IntPtr lpstrTitle;
    public int Flags;
    public short nFileOffset;
    public short nFileExtension;
    public IntPtr lpstrDefExt;
    public int lCustData;
    public OfnHookProc lpfnHook;
    public IntPtr lpTemplateName;
    public IntPtr pvReserved;
    public int dwReserved;
    public int FlagsEx;
  }

  internal struct POINT {
    public int X;
    public int Y;
  }

  internal struct RECT {
    public int left;
    public int top;
    public int right;
    public int bottom;
  }
}
