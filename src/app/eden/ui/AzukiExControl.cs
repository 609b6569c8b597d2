/*
 * Azuki editor control that lets subscribers see key and scroll messages before Azuki handles them
 * and suppress the default handling.
 */
using System.Windows.Forms;

using Sgry;
using Sgry.Azuki;
using Sgry.Azuki.Windows;

namespace jp.torlatix.app.eden.ui {
  public class AzukiExControl : AzukiControl {

    private const int WM_VSCROLL = 277;
    private const int WM_MOUSEWHEEL = 522;

    public delegate void HookKeyDownHandler(KeyEventArgs e);
    private HookKeyDownHandler KeyDownHooks = (e) => { };
    public event HookKeyDownHandler HookKeyDown { add { KeyDownHooks += value; } remove { KeyDownHooks -= value; } }
    public delegate void HookKeyPressHandler(KeyPressEventArgs e);
    private HookKeyPressHandler KeyPressHooks = (e) => { };
    public event HookKeyPressHandler HookKeyPress { add { KeyPressHooks += value; } remove { KeyPressHooks -= value; } }
    /// <summary>
    /// With several subscribers, a multicast delegate returns only the last one's result, so the
    /// last handler decides whether the message is swallowed.
    /// </summary>
    public delegate bool HookMouseWheelHandler(Message m);
    private HookMouseWheelHandler MouseWheelHooks = (e) => false;
    public event HookMouseWheelHandler HookMouseWheel { add { MouseWheelHooks += value; } remove { MouseWheelHooks -= value; } }
    /// <summary>
    /// A hook that sets e.Handled stops the event from reaching Azuki's own key handling.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e) {
      KeyDownHooks(e);
      if (e.Handled) {
        return;
      }
      base.OnKeyDown(e);
    }

    protected override void OnKeyPress(KeyPressEventArgs e) {
      KeyPressHooks(e);
      if (e.Handled) {
        return;
      }
      base.OnKeyPress(e);
    }

    /// <summary>
    /// Both scrollbar and wheel messages go through the wheel hooks, and true swallows the message.
    /// The default hook returns false, so with no subscribers Azuki scrolls as usual.
    /// </summary>
    protected override void WndProc(ref Message m) {
      switch (m.Msg) {
        case WM_VSCROLL: {
            bool target = MouseWheelHooks(m);
            if (target) {
              return;
            }
          }
          break;
        case WM_MOUSEWHEEL: {
            bool target = MouseWheelHooks(m);
            if (target) {
              return;
            }
          }
          break;
      }
      base.WndProc(ref m);
    }
  }
}
