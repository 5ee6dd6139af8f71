/*
 * Declares byte-order and raw-loading-mode enums, plus a contract for objects that test whether a
 * stream suits them, configure from it, run owner-parented dialogs before and after a page loads,
 * then clean up.
 */
using System.IO;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms {

  internal enum IGByteOrder {
    LittleEndian = 0,
    BigEndian = 1,
  }

  internal enum IGRawImageLoadingModes {
    Regular = 0,
    Adjust = 1,
    Raw = 2,
  }

  internal interface IIGLoadingAdjuster {
    bool IsSuitable(Stream pageStore, ImGearLoadOptions options);
    void Configure(Stream pageStore);
    DialogResult PreLoadRun(IWin32Window owner);
    DialogResult PostLoadRun(IWin32Window owner, ImGearPage page);
    void Cleanup();
  }
}
