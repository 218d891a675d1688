using System;
using System.Linq;
using System.Windows.Forms;
using Eco.ModelLayer;
using Xunit;

public class StartTests : Ui
{
  [Fact]
  public void StartsWithABlankModel()
  {
    Start(new string[0]);
    Assert.Equal("Diagrams Diagram1 Package1", TreeText());
    Assert.Single(Space.Packages);
  }

  [Fact]
  public void ClosesAfterItsMessageWhenTheDataTypesFileIsMissing()
  {
    // Mono's forms stay broken in a domain where a maximised form closed during its Load, so this runs in a domain of its own.
    AppDomain domain = AppDomain.CreateDomain("missing", null, AppDomain.CurrentDomain.SetupInformation);
    try
    {
      domain.SetData("dir", Dir);
      domain.DoCallBack(StartWithoutDataTypes);
    }
    finally { AppDomain.Unload(domain); }
  }

  static void StartWithoutDataTypes()
  {
    // The constructor keeps an install folder that is already set, here one without the file.
    SetInstallDir((string)AppDomain.CurrentDomain.GetData("dir"));
    var main = typeof(Gaffr.Form1).Assembly.EntryPoint;
    var messages = Answer(() => main.Invoke(null, new object[] { new string[0] }), Press("OK"));
    Assert.StartsWith("We need to find the EcoDataTypes.xml", messages.Single());
  }

  [Fact]
  public void AboutShowsNameAndVersion()
  {
    Start(new string[0]);
    var shown = Answer(Menu("Help", "About MDrivenDesigner").PerformClick, f =>
    {
      Assert.Contains("Version 7.2.0", string.Join(" ", All(f).Select(c => c.Text)));
      Press("OK")(f);
    });
    Assert.Equal("About Gaffr", shown.Single());
  }

  [Fact]
  public void ReadsThePrototypingLoginFromTheFirstArgument()
  {
    Start(new[] { "appslot=a=b&user=u&pwd&x=y&pwd=p" }, Press("OK"));
    Assert.Equal("a u p", Get<string>(Form, "_prototypingAppSlot") + " " + Get<string>(Form, "_prototypinguser") + " " + Get<string>(Form, "_prototypingpwd"));
  }
}
