using System;
using System.Windows.Forms;
using System.Runtime;
using System.Drawing;

namespace Common
{
  public interface IPlugin
  {
    Control GetControl();
    String GetCaption();
    Icon GetIcon();
    MenuItem[] GetMenu();
    void ReleasePlugin();
    bool NeedThisConnection(String parConnectionName);
    void CheckControl();
    String GetVersion();
    void Connected(String parConnectionName);
  }
}
