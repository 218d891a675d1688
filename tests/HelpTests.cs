/*
 * Checks the Help menu's update check and license entry, and the plug-in support on the File menu.
 * The update check takes its revision from the file named by GAFFR_UPDATE_FILE, and the plug-in
 * folder is placed under the test folder through XDG_CONFIG_HOME. Each test clears its variable in
 * a finally block so later tests start without it. A plug-in is compiled at run time with CodeDom
 * into that folder and reloaded, and the test checks that it reaches the canvas menu.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Eco.Modlr.ModelEditor.Logic;
using Microsoft.CSharp;
using Xunit;

public class HelpTests : Ui
{
  [Fact]
  public void CheckForUpdatesWithNoServerANewerAndAnOlderRevision()
  {
    Started();
    string server = Path.Combine(Dir, "revision.txt");
    Environment.SetEnvironmentVariable("GAFFR_UPDATE_FILE", null);
    // With no update file set, the check reports the server as unreachable.
    Assert.Equal("The update server can't be reached.", Answer(Menu("Help", "Check for Updates").PerformClick, Press("OK")).Single());
    Environment.SetEnvironmentVariable("GAFFR_UPDATE_FILE", server);
    try
    {
      File.WriteAllText(server, "0");
      // Revision 0 counts as not newer and 999999 as newer. The newer one shows no dialog but adds
      // an update menu item, whose offer to download ends with the download server unreachable.
      Assert.StartsWith("You have the newest revision", Answer(Menu("Help", "Check for Updates").PerformClick, Press("OK")).Single());
      File.WriteAllText(server, "999999");
      Assert.Empty(Answer(Menu("Help", "Check for Updates").PerformClick));
      var shown = Answer(Menu("New Version available UPDATE").PerformClick, Press("Yes"), Press("OK"));
      Assert.Equal(new[] { "Revision 999999 is available. Download and install it?", "The download server can't be reached." }, shown);
    }
    finally { Environment.SetEnvironmentVariable("GAFFR_UPDATE_FILE", null); }
  }

  [Fact]
  public void EnterLicenseRefusesAnEmptyAndAMadeUpKey()
  {
    Started();
    // Index 1 is the message shown after the key prompt has been answered.
    Assert.Equal("An empty license key is not accepted.", Answer(Menu("Help", "Enter license").PerformClick, Type(""), Press("OK"))[1]);
    Assert.Equal("The license server refused the key.", Answer(Menu("Help", "Enter license").PerformClick, Type("ABCD-1234"), Press("OK"))[1]);
  }

  [Fact]
  public void APlugInBuiltIntoThePlugInFolderShowsAfterReloadAndChangesTheModel()
  {
    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
    try
    {
      Started();
      // Record.Exception keeps a failure to show the folder from ending the test. What counts is
      // that the folder then exists under Dir.
      Record.Exception(Menu("File", "Plugins", "Show plugin directory").PerformClick);
      string folder = PluginInfrastructure.GetPlugInsDirectory();
      Assert.StartsWith(Dir, folder);
      Assert.True(Directory.Exists(folder));
      // The plug-in is built against the assembly that defines IModlrPlugIn. Its Run adds a class
      // Plugged to the first package, and after the reload its Name is the canvas menu item that
      // runs it.
      var built = new CSharpCodeProvider().CompileAssemblyFromSource(
        new CompilerParameters(new[] { typeof(IModlrPlugIn).Assembly.Location }, Path.Combine(folder, "plugin.dll")),
        "using Eco.ModelLayer; public class AddClass : Eco.Modlr.ModelEditor.Logic.IModlrPlugIn { public string Name => \"Add Plugged\";"
        + " public void Run(EcoModelLayerSpace s) { s.Add(s.Packages[0].Classes, new Class(s, \"Plugged\")); } }");
      Assert.Empty(built.Errors);
      Menu("File", "Plugins", "Reload plugins from disk").PerformClick();
      Control canvas = Get<Control>(Get<Control>(Form, "_modelEditor"), "_canvas");
      canvas.ContextMenuStrip.Show(canvas, 10, 10);
      canvas.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Add Plugged").PerformClick();
      Assert.Equal("Diagrams Diagram1 Package1 Plugged", TreeText());
    }
    finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null); }
  }

  [Fact]
  public void TheMetaModelOpensWithItsClassesAndAttributes()
  {
    Started();
    Menu("File", "Plugins", "Open new meta model for plugins").PerformClick();
    Assert.Equal("Diagrams Diagram1 Model elements Package1 Stubs Package Class Attribute Diagram", TreeText());
    // Attribute names are sorted before comparing, so their order in the meta model does not
    // matter.
    Assert.Equal("Documentation Name", string.Join(" ", Space.Classes.Single(c => c.Name == "Class").Attributes.Select(a => a.Name).OrderBy(n => n)));
  }
}
