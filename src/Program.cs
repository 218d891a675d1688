using System;
using System.Windows.Forms;

namespace Gaffr
{
  static class Program
  {
    [STAThread]
    static void Main(string[] args)
    {
      Form1.Args = args;
      Form1.PrecheckParams();
      Form1 form = new Form1();
      try
      {
        Application.Run(form);
      }
      catch (ObjectDisposedException) when (form.IsDisposed)
      {
        // Mono throws here when a maximised form closes during its Load, as Form1 does without its data types file.
      }
    }
  }
}
