// Stand-in for the modelling framework's logic layer: the designer's global state (GA), ModlrLogic,
// the display queue, the registry entry, plug-ins, and plain stand-ins of the update, license and
// cloud servers and of ClickOnce. Written from what the designer calls; not the framework's own code.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Eco.Collections;
using Eco.Gui.Kernel;
using Eco.Modlr.ModelEditor.Logic;
using Eco.ModelLayer;
using Microsoft.Win32;
using Modlr.Logic.CloudForm;
using Modlr.ModelEditor;
using Modlr.ModelEditor.Tools;
using Modlr.ModelEditor.Wrappers;
using ModlrExtendedModelLayer;
using Attribute = Eco.ModelLayer.Attribute;

namespace Eco.Handles
{
  /// <summary>The framework's install folder, kept under the current user's registry.</summary>
  public static class EcoRegistry
  {
    const string Key = @"Software\Eco";

    public static void EnsureWeHaveInstallDirRegKey(string folder)
    {
      using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Key))
        if (k.GetValue("InstallDir") == null)
          k.SetValue("InstallDir", folder);
    }

    public static string EcoInstallDir
    {
      get
      {
        using (RegistryKey k = Registry.CurrentUser.OpenSubKey(Key))
          return k?.GetValue("InstallDir") as string;
      }
    }
  }
}

namespace Eco.Gui.Kernel
{
  /// <summary>Views queue their refresh here when the model changes; DisplayAll runs what is queued, once each.</summary>
  public static class DisplayQueue
  {
    static readonly List<Action> _queue = new List<Action>();

    public static void Add(Action refresh)
    {
      if (!_queue.Contains(refresh))
        _queue.Add(refresh);
    }

    public static void DisplayAll()
    {
      while (_queue.Count > 0)
      {
        Action a = _queue[0];
        _queue.RemoveAt(0);
        a();
      }
    }
  }

  /// <summary>Keeps a view on one space: its refresh runs when the space is switched and is queued when the space changes.</summary>
  public class SpaceView
  {
    readonly Action _refresh;
    public SpaceView(Action refresh) { _refresh = refresh; }
    public EcoModelLayerSpace Space { get; private set; }

    public void Set(EcoModelLayerSpace space)
    {
      if (Space != null)
        Space.Changed -= Queue;
      Space = space;
      if (space != null)
        space.Changed += Queue;
      _refresh();
    }

    void Queue() => DisplayQueue.Add(_refresh);
  }
}

namespace Eco.Windows.Forms
{
  /// <summary>While active, the display queue runs whenever the application goes idle.</summary>
  public static class WinFormDequeuer
  {
    static bool _active;

    public static bool Active
    {
      get => _active;
      set
      {
        Application.Idle -= Dequeue;
        if (_active = value)
          Application.Idle += Dequeue;
      }
    }

    static void Dequeue(object sender, EventArgs e) => DisplayQueue.DisplayAll();
  }
}

namespace Eco.Modlr.ModelEditor.Logic
{
  /// <summary>A plug-in: a public class in a .dll of the plug-ins folder.</summary>
  public interface IModlrPlugIn
  {
    string Name { get; }
    void Run(EcoModelLayerSpace space);
  }

  public static class PluginInfrastructure
  {
    static List<IModlrPlugIn> _plugIns;

    public static string GetPlugInsDirectory() =>
      Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Gaffr", "PlugIns");

    public static List<IModlrPlugIn> PlugIns => _plugIns ?? Reload();

    /// <summary>Loads the plug-ins of the folder anew; each file is read afresh, so a rebuilt one is taken.</summary>
    public static List<IModlrPlugIn> Reload()
    {
      _plugIns = new List<IModlrPlugIn>();
      string folder = GetPlugInsDirectory();
      if (Directory.Exists(folder))
        foreach (string dll in Directory.GetFiles(folder, "*.dll"))
          foreach (Type t in Assembly.Load(File.ReadAllBytes(dll)).GetExportedTypes())
            if (typeof(IModlrPlugIn).IsAssignableFrom(t) && !t.IsAbstract)
              _plugIns.Add((IModlrPlugIn)Activator.CreateInstance(t));
      return _plugIns;
    }
  }
}

namespace Modlr.Logic
{
  public class OnOpenModelArgs : EventArgs
  {
    public OnOpenModelArgs(string filename) { Filename = filename; }
    public string Filename { get; }
  }

  public delegate void DocumentationHandler(EcoModelLayerSpace es, Class aClassToDocument);

  /// <summary>The designer's global state: the current space, the tree and the save action.</summary>
  public class GA
  {
    public static GA Singleton { get; } = new GA();
    EcoModelLayerSpace _current;

    public event Action SpaceInstalled;
    public Action SaveAction { get; private set; }
    public ModlrTree Tree { get; private set; }

    public void InstallEcoSpace(EcoModelLayerSpace space)
    {
      _current = space;
      SpaceInstalled?.Invoke();
    }

    public EcoModelLayerSpace GetCurrentEcoSpace() => _current;
    public void InstallModlrTree(ModlrTree tree) => Tree = tree;
    public void InstallSaveAction(Action save) => SaveAction = save;
    public void CreateSaveCheckpointBlock() => _current?.Undo.Mark();
    public bool IsDirty(EcoModelLayerSpace space) => space != null && space.Undo.IsDirty;
    public void Undo() => _current?.UndoRedo(true);
    public void Redo() => _current?.UndoRedo(false);
    public void ExpandPluginsRefresh() => PluginInfrastructure.Reload();
  }

  public static class ModlrLogic
  {
    static string _dataTypesPath;
    static bool _mockoType;
    internal static Eco.Modlr.ModelEditor.ModelEditor Editor;

    public static bool IsGaffr { get; set; }
    public static bool IsGaffrClickOnce { get; set; }

    public static event EventHandler<OnOpenModelArgs> OnOpenModel;
    public static event DocumentationHandler OnDocumentation;
    public static event Action<object> OnSelectedElementChanged;

    internal static void OpenModel(string file) => OnOpenModel?.Invoke(null, new OnOpenModelArgs(file));
    internal static void Documentation(EcoModelLayerSpace space, Class c) => OnDocumentation?.Invoke(space, c);
    internal static void SelectedElementChanged(object element) => OnSelectedElementChanged?.Invoke(element);

    public static void MockoTypeMode(bool on) => _mockoType = on;
    public static bool IsMockoTypeMode() => _mockoType;

    public static void InstallDataTypesPath(string path) => _dataTypesPath = path;
    public static TypeDictionary GetTypeDictionaryFreshFromFile() => TypeDictionary.ReadFile(_dataTypesPath);

    public static void LoadingAnimation(bool on) => Application.UseWaitCursor = on;

    /// <summary>A new active space, installed as the current one, with one package and one diagram when asked.</summary>
    public static EcoModelLayerSpace_WithDiagrams CreateNewEmptyModel(bool addAPackageAndDiagram, ITypeResolutionService resolver)
    {
      var space = new EcoModelLayerSpace_WithDiagrams(GetTypeDictionaryFreshFromFile(), null, resolver) { Active = true };
      if (addAPackageAndDiagram)
      {
        Package p = new Package(space, "Package1");
        p.Diagrams.Add(new Diagram(space, "Diagram1"));
        space.Packages.Add(p);
      }
      GA.Singleton.InstallEcoSpace(space);
      return space;
    }

    public static void HandleStandardNavigationForObject(EcoModelLayerSpace space, object element, string hint) => Editor?.Navigate(element);
    public static void ShowDiagramOverview(EcoModelLayerSpace space) => Editor?.ShowOverview();

    public static object GetObjectWrapper(object element, Action<object> reselect)
    {
      if (element is Class c) return new ClassWrapper(c, reselect);
      if (element is Attribute a) return new AttributeWrapper(a, reselect);
      if (element is ModelElement e) return new ElementWrapper(e, reselect);
      return null;
    }

    public static void SetAppCompleteCloudGuid(string guid, string name)
    {
      EcoModelLayerSpace space = GA.Singleton.GetCurrentEcoSpace();
      space.CloudGuid = guid;
      space.CloudName = name;
    }

    /// <summary>Every element gets a new id; diagrams hold their classes, not ids, so they keep them.</summary>
    public static void ChangeIdsToAvoidMergeIssues()
    {
      foreach (ModelElement e in GA.Singleton.GetCurrentEcoSpace().AllElements())
        e.Id = Guid.NewGuid();
    }

    public static void ShowMDrivenStartPanel(bool show) => StartPanel.ShowPanel(show);

    public static void NotifySpawnedToolWindowsToClose()
    {
      Documentation(null, null);
      FindDialog.Current?.Close();
    }

    public static void ShowViewModelEditor() => new ViewModelEditor().Show();

    public static void GenericFindInWindowControl_ShiftCtrlFindBringUpSearchDialog(object sender, EventArgs e)
    {
      FindDialog.Current?.Close();
      new FindDialog(GA.Singleton.GetCurrentEcoSpace()).Show();
    }

    /// <summary>
    /// Each model element type of the assembly becomes a class of a new package, with its public
    /// properties whose type the type dictionary holds as attributes, all placed on one diagram.
    /// </summary>
    public static void LoadModelFromAssembly(EcoModelLayerSpace space, Assembly assembly)
    {
      Package p = new Package(space, assembly.GetName().Name);
      Diagram d = new Diagram(space, "Model elements");
      foreach (Type t in assembly.GetTypes().Where(t => typeof(ModelElement).IsAssignableFrom(t) && !t.IsAbstract))
      {
        Class c = new Class(space, t.Name);
        foreach (PropertyInfo pi in t.GetProperties())
          if (space.Types.NameOf(pi.PropertyType) is string typeName)
            c.Attributes.Add(new Attribute(space, pi.Name, typeName));
        d.Places.Add(new Placement(c, new Point(20 + 180 * p.Classes.Count, 20)));
        p.Classes.Add(c);
      }
      p.Diagrams.Add(d);
      space.Add(space.Packages, p);
      HandleStandardNavigationForObject(space, d, "");
    }
  }

  /// <summary>
  /// The update server can't be reached from here. Its stand-in is a text file holding the newest
  /// revision number, whose path the environment variable GAFFR_UPDATE_FILE gives; with none set,
  /// the server can't be reached.
  /// </summary>
  public static class HandleNewVersionDetection
  {
    public static event EventHandler OnNewVersionEvent;
    public static int NewRevnum { get; private set; }

    static int RunningRevision => Math.Max(0, (Assembly.GetEntryAssembly() ?? typeof(GA).Assembly).GetName().Version.Revision);

    public static void CheckForUpdate(bool askedByUser)
    {
      string server = Environment.GetEnvironmentVariable("GAFFR_UPDATE_FILE");
      if (string.IsNullOrEmpty(server) || !File.Exists(server))
      {
        if (askedByUser)
          MessageBox.Show("The update server can't be reached.", "Check for Updates");
        return;
      }
      int newest = int.Parse(File.ReadAllText(server).Trim());
      if (newest > RunningRevision)
      {
        NewRevnum = newest;
        OnNewVersionEvent?.Invoke(null, EventArgs.Empty);
      }
      else if (askedByUser)
        MessageBox.Show("You have the newest revision (" + RunningRevision + ").", "Check for Updates");
    }

    public static void OfferToDownloadAndInstall(int revision)
    {
      if (MessageBox.Show("Revision " + revision + " is available. Download and install it?", "Update", MessageBoxButtons.YesNo) == DialogResult.Yes)
        MessageBox.Show("The download server can't be reached.", "Update");
    }
  }
}

namespace ModlrExtendedModelLayer.ModelEditor.Logic
{
  public static class NaggerLogic
  {
    public static bool IsDesignerNotFramework { get; set; }

    public static void EnterLicense()
    {
      string key = Ask("Enter license", "License key:");
      if (key == null)
        return;
      if (key.Trim() == "")
        MessageBox.Show("An empty license key is not accepted.", "Enter license");
      else if (!AskLicenseServer(key))
        MessageBox.Show("The license server refused the key.", "Enter license");
    }

    /// <summary>Stand-in of the license server: it always refuses, and no key is stored.</summary>
    static bool AskLicenseServer(string key) => false;

    static string Ask(string title, string prompt)
    {
      using (Form f = new Form { Text = title, ClientSize = new Size(320, 90), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false })
      {
        TextBox text = new TextBox { Bounds = new Rectangle(12, 30, 296, 20) };
        Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(152, 58, 75, 23) };
        Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(233, 58, 75, 23) };
        f.Controls.AddRange(new Control[] { new Label { Text = prompt, Bounds = new Rectangle(12, 9, 296, 18) }, text, ok, cancel });
        f.AcceptButton = ok;
        f.CancelButton = cancel;
        return f.ShowDialog() == DialogResult.OK ? text.Text : null;
      }
    }
  }
}

namespace TurnkeyConnectStuffNS
{
  /// <summary>Plain stand-in of the cloud connection: there is no cloud here, so there are no locales to save.</summary>
  public static class TurnkeyConnectStuff
  {
    public static void SaveTurnkeyLocales() { }
  }
}

namespace System.Deployment.Application
{
  /// <summary>Stand-in of ClickOnce, which Mono lacks: this program is never started by ClickOnce.</summary>
  public class ApplicationDeployment
  {
    public static bool IsNetworkDeployed => false;
    public static ApplicationDeployment CurrentDeployment => throw new InvalidOperationException("Application identity is not set.");
    public Uri ActivationUri => null;
  }
}
