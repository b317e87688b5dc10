/*
 * A ListView that sets the optimized double-buffer and all-painting-in-WM_PAINT styles so redraws
 * flicker less.
 */
using System.Windows.Forms;

namespace M3U8
{
  public  class DoubleBufferListView:ListView
    {
      public DoubleBufferListView()
      {
          this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
      }
    }
}
