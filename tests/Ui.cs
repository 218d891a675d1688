using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Eco.ModelLayer;
using Gaffr;
using Microsoft.Win32;
using Modlr.Logic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the main window as Program.Main does, drives its menu and answers the modal dialogs that it
/// opens. The data types file is found through the install folder, since the test host's own folder
/// lies elsewhere.
/// </summary>
public abstract class Ui : IDisposable
{
  protected Form1 Form;
  protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gaffr-tests", Guid.NewGuid().ToString())).FullName;

  protected static void SetInstallDir(string dir)
  {
    using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\Eco"))
      k.SetValue("InstallDir", dir);
  }

  static bool _answering;
  Timer _guard;
  readonly List<string> _unexpected = new List<string>();

  protected List<string> Start(string[] args, params Action<Form>[] answers)
  {
    // A dialog that no answer expects is cancelled and fails the test, rather than hanging it.
    _guard = new Timer { Interval = 500 };
    _guard.Tick += (s, e) =>
    {
      foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !_answering).ToList())
      {
        _unexpected.Add(f.Text);
        f.DialogResult = DialogResult.Cancel;
      }
    };
    _guard.Start();
    SetInstallDir(AppDomain.CurrentDomain.BaseDirectory);
    Form1.Args = args;
    Form1.PrecheckParams();
    Form = new Form1();
    return Answer(() => { Form.Show(); Application.DoEvents(); }, answers);
  }

  protected void Started(params string[] args) => Assert.Empty(Start(args));

  /// <summary>Runs the action while answering, in order, the modal dialogs that it opens; returns their messages.</summary>
  protected static List<string> Answer(Action action, params Action<Form>[] answers)
  {
    List<string> messages = new List<string>();
    Timer timer = new Timer { Interval = 50 };
    timer.Tick += (s, e) =>
    {
      Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
      if (dialog == null || dialog.Tag as string == "answered")
        return;
      dialog.Tag = "answered";
      FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
      messages.Add(text != null ? (string)text.GetValue(dialog) : dialog.Text);
      // A dialog beyond the answers is cancelled, so that the test fails on its messages rather than hangs.
      if (messages.Count > answers.Length)
        dialog.DialogResult = DialogResult.Cancel;
      else
        answers[messages.Count - 1](dialog);
    };
    timer.Start();
    _answering = true;
    try { action(); Application.DoEvents(); Application.RaiseIdle(EventArgs.Empty); }
    finally { timer.Dispose(); _answering = false; }
    return messages;
  }

  protected static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => All(x).Prepend(x));

  protected static Action<Form> Press(string button) =>
    f => All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();

  /// <summary>Answers a file dialog with the path, or a text dialog with the text.</summary>
  protected static Action<Form> Type(string text) => f =>
  {
    All(f).First(c => c is TextBox || c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList).Text = text;
    All(f).OfType<Button>().First(b => new[] { "OK", "Open", "Save" }.Contains(b.Text.Replace("&", ""))).PerformClick();
  };

  protected ToolStripMenuItem Menu(params string[] path)
  {
    ToolStripItemCollection items = Form.Controls.OfType<MenuStrip>().First().Items;
    ToolStripMenuItem item = null;
    foreach (string text in path)
    {
      item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
      items = item.DropDownItems;
    }
    return item;
  }

  protected T Get<T>(object owner, string field) =>
    (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

  protected EcoModelLayerSpace Space => Get<EcoModelLayerSpace>(Form, "_ems");

  /// <summary>The tree's nodes, once the application's idle time has shown the model's changes.</summary>
  protected string TreeText()
  {
    Application.RaiseIdle(EventArgs.Empty);
    Control tree = Get<Control>(Form, "modlrTree1");
    TreeView grid = All(tree).OfType<TreeView>().First();
    return string.Join(" ", Nodes(grid).Select(n => n.Text));
  }

  /// <summary>A tree's nodes and their children, in order.</summary>
  protected static IEnumerable<TreeNode> Nodes(TreeView tree) => tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Prepend(n));

  /// <summary>Writes a model file: one package with the named classes, each with an attribute, all on one diagram.</summary>
  protected string ModelFile(string name, params string[] classes)
  {
    string file = Path.Combine(Dir, name);
    File.WriteAllText(file, "<Model CloudGuid='' CloudName=''><Package Id='" + Guid.NewGuid() + "' Name='P'>"
      + string.Concat(classes.Select((c, i) => "<Class Id='" + Id(c) + "' Name='" + c + "' Documentation=''><Attribute Id='" + Guid.NewGuid() + "' Name='" + c + "Attr' Type='String'/></Class>"))
      + "<Diagram Id='" + Guid.NewGuid() + "' Name='D'>"
      + string.Concat(classes.Select((c, i) => "<Place Class='" + Id(c) + "' X='" + (20 + 200 * i) + "' Y='20'/>"))
      + "</Diagram></Package></Model>");
    return file;
  }

  /// <summary>The same class name always has the same id, as a class does in two files of one model.</summary>
  static Guid Id(string className) => new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(className)));

  public void Dispose()
  {
    if (Form != null && !Form.IsDisposed)
      Answer(Form.Close, Press("No"));
    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
      f.Close();
    Form?.Dispose();
    Application.DoEvents();
    // Each window hooks the framework's static events, as it does once in a process of its own: unhook them.
    foreach (Type t in new[] { typeof(ModlrLogic), typeof(HandleNewVersionDetection) })
      foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
        f.SetValue(null, null);
    _guard?.Dispose();
    Assert.Empty(_unexpected);
  }
}
