// Stand-in for the modelling framework's diagram editor: draws the shown diagram, each placed class a
// box with its name and attributes, and edits it. Written from what the designer calls.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Eco.Gui.Kernel;
using Eco.Modlr.ModelEditor.Logic;
using Eco.ModelLayer;
using Modlr.Logic;
using Modlr.Logic.NoUI;
using Attribute = Eco.ModelLayer.Attribute;

namespace Eco.Modlr.ModelEditor
{
  public static class ExceptionDialog
  {
    public static void Show(Exception ex) => MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
  }

  public class ModelEditor : UserControl
  {
    class Canvas : Panel { public Canvas() { DoubleBuffered = true; } }

    readonly SpaceView _view;
    readonly Canvas _canvas = new Canvas { Dock = DockStyle.Fill, BackColor = Color.White };
    readonly ListBox _overview = new ListBox { Dock = DockStyle.Fill, Visible = false };
    readonly ToolStrip _tools = new ToolStrip();
    readonly ToolStripLabel _mockoType = new ToolStripLabel("MockoType mode") { BackColor = Color.LightGreen, Available = false };
    Diagram _diagram;
    Class _selected;
    Placement _dragging;
    Size _grip;

    public event Action<object, object> OnUpdatePropertyGrid;

    public ModelEditor(EcoModelLayerSpace space)
    {
      ModlrLogic.Editor = this;
      _view = new SpaceView(RefreshView);
      _tools.Items.Add("Add class", null, (s, e) => AddClass());
      _tools.Items.Add("Add attribute", null, (s, e) => AddAttribute());
      _tools.Items.Add(_mockoType);
      Controls.Add(_canvas);
      Controls.Add(_overview);
      Controls.Add(_tools);
      _canvas.Paint += (s, e) => Draw(e.Graphics);
      _canvas.MouseDown += Canvas_MouseDown;
      _canvas.MouseMove += (s, e) => { if (_dragging != null) _dragging.Location = e.Location - _grip; };
      _canvas.MouseUp += (s, e) => { if (_dragging != null) { _dragging = null; Space.Undo.CommitTransaction(); } };
      _canvas.ContextMenuStrip = new ContextMenuStrip();
      _canvas.ContextMenuStrip.Opening += (s, e) => FillContextMenu();
      _overview.SelectedIndexChanged += (s, e) => { if (_overview.SelectedItem is Diagram d) ShowDiagram(d); };
      SetEcoSpace(space);
    }

    EcoModelLayerSpace Space => _view.Space;

    public void SetEcoSpace(EcoModelLayerSpace space)
    {
      _diagram = null;
      _selected = null;
      _overview.Visible = false;
      _view.Set(space);
    }

    void RefreshView()
    {
      if (_overview.Visible)
      {
        _overview.Items.Clear();
        _overview.Items.AddRange(Space.Diagrams.ToArray());
      }
      _canvas.Invalidate();
    }

    public void ShowInitalDiagram() => ShowDiagram(Space?.Diagrams.FirstOrDefault());

    void ShowDiagram(Diagram d)
    {
      _overview.Visible = false;
      _diagram = d;
      _canvas.Invalidate();
    }

    internal void ShowOverview()
    {
      _diagram = null;
      _overview.Visible = true;
      _overview.BringToFront();
      RefreshView();
    }

    /// <summary>Shows a diagram, or a diagram that holds the class (the shown one first) and selects the class there.</summary>
    internal void Navigate(object element)
    {
      if (element is Diagram d)
        ShowDiagram(d);
      else if (element is Class c && Space != null)
      {
        Diagram holder = new[] { _diagram }.Concat(Space.Diagrams).FirstOrDefault(x => x?.PlaceOf(c) != null);
        if (holder != null)
        {
          ShowDiagram(holder);
          _selected = c;
        }
      }
    }

    static Rectangle BoxOf(Placement p) => new Rectangle(p.Location, new Size(160, 24 + 16 * p.Class.Attributes.Count));

    void Draw(Graphics g)
    {
      if (_diagram == null)
        return;
      using (Font bold = new Font(Font, FontStyle.Bold))
        foreach (Placement p in _diagram.Places)
        {
          Rectangle r = BoxOf(p);
          g.FillRectangle(p.Class == _selected ? Brushes.LightSkyBlue : Brushes.LightYellow, r);
          g.DrawRectangle(Pens.Black, r);
          g.DrawString(p.Class.Name, bold, Brushes.Black, r.X + 4, r.Y + 3);
          g.DrawLine(Pens.Black, r.X, r.Y + 20, r.Right, r.Y + 20);
          int y = r.Y + 22;
          foreach (Attribute a in p.Class.Attributes)
          {
            g.DrawString(a.Name + " : " + a.TypeName, Font, Brushes.Black, r.X + 4, y);
            y += 16;
          }
        }
    }

    void Canvas_MouseDown(object sender, MouseEventArgs e)
    {
      Placement hit = _diagram?.Places.LastOrDefault(p => BoxOf(p).Contains(e.Location));
      Select(hit?.Class);
      if (hit != null && e.Button == MouseButtons.Left)
      {
        _dragging = hit;
        _grip = new Size(e.X - hit.Location.X, e.Y - hit.Location.Y);
        Space.Undo.StartTransaction();
      }
    }

    void Select(Class c)
    {
      _selected = c;
      _canvas.Invalidate();
      OnUpdatePropertyGrid?.Invoke(this, c);
    }

    void FillContextMenu()
    {
      ToolStripItemCollection items = _canvas.ContextMenuStrip.Items;
      items.Clear();
      items.Add("Documentation", null, (s, e) => ModlrLogic.Documentation(Space, _selected)).Enabled = _selected != null;
      foreach (IModlrPlugIn plugIn in PluginInfrastructure.PlugIns)
        items.Add(plugIn.Name, null, (s, e) => Space.InOneStep(() => plugIn.Run(Space)));
    }

    void Place(Class c)
    {
      int n = _diagram.Places.Count;
      Space.Add(_diagram.Places, new Placement(c, new Point(20 + 180 * (n % 4), 20 + 130 * (n / 4))));
    }

    void AddClass()
    {
      if (_diagram == null)
        return;
      Class c = new Class(Space, "Class" + (Space.Classes.Count() + 1));
      Space.InOneStep(() =>
      {
        Space.Add(Space.PackageOf(_diagram).Classes, c);
        Place(c);
      });
      Select(c);
    }

    void AddAttribute()
    {
      if (_selected != null)
        Space.Add(_selected.Attributes, new Attribute(Space, "Attribute" + (_selected.Attributes.Count + 1), Space.Types.Keys.First()));
    }

    public void CopySelectedContent() => ModelXml.Copy(_selected);

    public void PasteClipBoardContent()
    {
      if (_diagram != null)
        ModelXml.Paste(Space, Space.PackageOf(_diagram), Place);
    }

    /// <summary>The printer is a device that is not here: the diagram is drawn on a page that the preview shows.</summary>
    public void Print()
    {
      using (Bitmap page = new Bitmap(827, 1169))
      using (Form preview = new Form { Text = "Print preview", ClientSize = new Size(640, 720), AutoScroll = true })
      {
        using (Graphics g = Graphics.FromImage(page))
        {
          g.Clear(Color.White);
          Draw(g);
        }
        preview.Controls.Add(new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.AutoSize });
        preview.ShowDialog();
      }
    }

    public void UpdateToolButtonsBasedOnMockotype(bool on) => _mockoType.Available = on;

    public void FlagCurrentModelAsMustReload(Action reload)
    {
      if (MessageBox.Show("The model's file was changed on disk.\r\nReload it?", "Model changed", MessageBoxButtons.YesNo) == DialogResult.Yes)
        reload();
    }
  }
}
