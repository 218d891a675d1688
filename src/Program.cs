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
      Application.Run(new Form1());
    }
  }
}
