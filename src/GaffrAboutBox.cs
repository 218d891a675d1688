/*
 * Builds the whole dialog in its constructor, laid out in fixed pixels on a 300 by 110 client area
 * that the fixed border keeps the user from resizing.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Gaffr
{
  /// <summary>
  /// Help > About: the program's name and version, read from the assembly, and an OK button.
  /// </summary>
  public class GaffrAboutBox : Form
  {
    public GaffrAboutBox()
    {
      AssemblyName name = Assembly.GetExecutingAssembly().GetName();
      Text = "About " + name.Name;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MaximizeBox = MinimizeBox = ShowInTaskbar = false;
      ClientSize = new Size(300, 110);
      Label label = new Label();
      label.Text = name.Name + "\r\nVersion " + name.Version;
      label.SetBounds(12, 12, 276, 50);
      Button ok = new Button();
      ok.Text = "OK";
      // When the dialog is shown modally, a click closes it and returns OK; AcceptButton lets
      // Enter do the same.
      ok.DialogResult = DialogResult.OK;
      ok.SetBounds(213, 75, 75, 23);
      Controls.Add(label);
      Controls.Add(ok);
      AcceptButton = ok;
    }
  }
}
