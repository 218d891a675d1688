// Stand-in for the modelling framework's model tree and its grid: a diagrams node with a node per
// diagram, and a node per package with its classes. Written from what the designer calls.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Eco.Gui.Kernel;
using Eco.ModelLayer;
using Eco.ObjectRepresentation;
using Modlr.Logic.NoUI;
using PlexityHide.GTP;

namespace PlexityHide.GTP
{
  public class Grid : TreeView { }
}

namespace Modlr.ModelEditor
{
  public class ModlrTree : UserControl
  {
    readonly Grid _grid = new Grid { Dock = DockStyle.Fill, HideSelection = false };
    readonly Label _mockoType = new Label { Text = "MockoType mode", Dock = DockStyle.Top, BackColor = Color.LightGreen, Visible = false };
    readonly SpaceView _view;
    bool _refreshing;

    public event Action<object, object> OnUpdatePropertyGrid;
    public event Action<object, IElement> OnInvalidateClassView;

    public ModlrTree()
    {
      _view = new SpaceView(RefreshView);
      Controls.Add(_grid);
      Controls.Add(_mockoType);
      _grid.AfterSelect += (s, e) =>
      {
        if (_refreshing)
          return;
        OnUpdatePropertyGrid?.Invoke(this, e.Node.Tag as ModelElement);
        OnInvalidateClassView?.Invoke(this, (IElement)e.Node.Tag);
      };
    }

    EcoModelLayerSpace Space => _view.Space;
    object Selected => _grid.SelectedNode?.Tag;

    public void SetEcoSpace(EcoModelLayerSpace space) => _view.Set(space);

    /// <summary>The diagrams node's element is the space itself.</summary>
    public bool IsAllDiagramsNode(IElement element) => element?.AsObject is EcoModelLayerSpace;

    static TreeNode Add(TreeNodeCollection nodes, string text, IElement element)
    {
      TreeNode n = nodes.Add(text);
      n.Tag = element;
      return n;
    }

    void RefreshView()
    {
      object selected = Selected;
      _refreshing = true;
      _grid.BeginUpdate();
      _grid.Nodes.Clear();
      if (Space != null)
      {
        TreeNode diagrams = Add(_grid.Nodes, "Diagrams", Space);
        foreach (Diagram d in Space.Diagrams)
          Add(diagrams.Nodes, d.Name, d);
        foreach (Package p in Space.Packages)
        {
          TreeNode pn = Add(_grid.Nodes, p.Name, p);
          foreach (Class c in p.Classes)
            Add(pn.Nodes, c.Name, c);
        }
        _grid.ExpandAll();
        _grid.SelectedNode = _grid.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Prepend(n)).FirstOrDefault(n => n.Tag == selected);
      }
      _grid.EndUpdate();
      _refreshing = false;
    }

    public void CopySelected() => ModelXml.Copy(Selected as Class);

    /// <summary>Pastes into the selected package, or the package of the selected class.</summary>
    public void PasteFromClipboard()
    {
      Package p = Space?.PackageOf(Selected);
      if (p != null)
        ModelXml.Paste(Space, p, null);
    }

    public void UpdateBasedOnMockoType(bool on) => _mockoType.Visible = on;
  }
}
