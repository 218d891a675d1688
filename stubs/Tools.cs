// Stand-in for the modelling framework's tool windows: the documentation window, the find dialog, the
// view model editor and the start panel. Written from what the designer calls.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Eco.Gui.Kernel;
using Eco.ModelLayer;
using Modlr.Logic;

namespace Modlr.ModelEditor.Tools
{
  /// <summary>The documentation window: its text is the documentation of the class it shows.</summary>
  public class NoteEditorWin : Form
  {
    static NoteEditorWin _open;
    readonly TextBox _text = new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
    Class _class;

    NoteEditorWin()
    {
      ClientSize = new Size(400, 300);
      Controls.Add(_text);
      _text.TextChanged += (s, e) => { if (_class != null) _class.Documentation = _text.Text; };
      FormClosed += (s, e) => _open = null;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (keyData != (Keys.Control | Keys.S))
        return base.ProcessCmdKey(ref msg, keyData);
      GA.Singleton.SaveAction?.Invoke();
      return true;
    }

    void ShowClass(Class c)
    {
      _class = null;
      _text.Text = c.Documentation;
      _class = c;
      Text = "Documentation - " + c.Name;
    }

    public static void UpdateForModelDocumentation_Untyped(object element, bool b)
    {
      if (!(element is Class c))
        return;
      if (_open == null)
        (_open = new NoteEditorWin()).Show();
      _open.ShowClass(c);
    }

    public static void NotifyEditorWinIfOpen(object element)
    {
      if (_open != null && element is Class c)
        _open.ShowClass(c);
    }

    public static void CloseModelDocumentation() => _open?.Close();
  }

  /// <summary>Lists the elements whose name holds the text; the one chosen is shown and selected.</summary>
  public class FindDialog : Form
  {
    internal static FindDialog Current;
    readonly TextBox _text = new TextBox { Bounds = new Rectangle(12, 12, 220, 20) };
    readonly ListBox _found = new ListBox { Bounds = new Rectangle(12, 40, 300, 200) };
    readonly Label _status = new Label { Bounds = new Rectangle(12, 245, 300, 18) };
    readonly EcoModelLayerSpace _space;

    public FindDialog(EcoModelLayerSpace space)
    {
      _space = space;
      Current = this;
      Text = "Find";
      ClientSize = new Size(324, 270);
      Button find = new Button { Text = "Find", Bounds = new Rectangle(237, 10, 75, 23) };
      find.Click += (s, e) => Search();
      Controls.AddRange(new Control[] { _text, find, _found, _status });
      AcceptButton = find;
      _found.SelectedIndexChanged += (s, e) => Choose();
      FormClosed += (s, e) => { if (Current == this) Current = null; };
    }

    void Search()
    {
      _found.Items.Clear();
      if (_text.Text != "")
        _found.Items.AddRange(_space.AllElements().Where(e => e.Name.IndexOf(_text.Text, StringComparison.OrdinalIgnoreCase) >= 0).ToArray());
      _status.Text = _found.Items.Count == 0 ? "Nothing found." : _found.Items.Count + " found.";
    }

    void Choose()
    {
      if (_found.SelectedItem is ModelElement e)
      {
        ModlrLogic.HandleStandardNavigationForObject(_space, e, "");
        ModlrLogic.SelectedElementChanged(e);
      }
    }
  }

  /// <summary>Lists the current model's classes with their attributes, following the current space.</summary>
  public class ViewModelEditor : Form
  {
    readonly TreeView _classes = new TreeView { Dock = DockStyle.Fill };
    readonly SpaceView _view;

    public ViewModelEditor()
    {
      Text = "View model editor";
      ClientSize = new Size(300, 400);
      Controls.Add(_classes);
      _view = new SpaceView(RefreshView);
      Action follow = () => _view.Set(GA.Singleton.GetCurrentEcoSpace());
      GA.Singleton.SpaceInstalled += follow;
      FormClosed += (s, e) => { GA.Singleton.SpaceInstalled -= follow; _view.Set(null); };
      follow();
    }

    void RefreshView()
    {
      _classes.Nodes.Clear();
      foreach (Class c in _view.Space?.Classes ?? Enumerable.Empty<Class>())
        _classes.Nodes.Add(c.Name).Nodes.AddRange(c.Attributes.Select(a => new TreeNode(a.Name + " : " + a.TypeName)).ToArray());
      _classes.ExpandAll();
    }
  }
}

namespace Modlr.Logic.CloudForm
{
  /// <summary>A small start panel whose open button hands the chosen model file on through ModlrLogic.OnOpenModel.</summary>
  public class StartPanel : Form
  {
    static StartPanel _open;

    StartPanel()
    {
      Text = "Start";
      ClientSize = new Size(220, 60);
      Button open = new Button { Text = "Open model...", Bounds = new Rectangle(12, 16, 196, 28) };
      open.Click += (s, e) =>
      {
        using (OpenFileDialog fd = new OpenFileDialog { Filter = "modlr files (*.modlr;*.ecomdl)|*.modlr;*.ecomdl" })
          if (fd.ShowDialog() == DialogResult.OK)
          {
            Close();
            ModlrLogic.OpenModel(fd.FileName);
          }
      };
      Controls.Add(open);
      FormClosed += (s, e) => _open = null;
    }

    public static void ShowPanel(bool show)
    {
      if (!show)
        _open?.Close();
      else if (_open == null)
        (_open = new StartPanel()).Show();
    }
  }
}
