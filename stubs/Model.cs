// Stand-in for the modelling framework's model layer: spaces, model elements, the undo service and
// the data type dictionary. Written from what the designer calls; not the framework's own code.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Eco.Collections;
using Eco.Handles.Implementations;
using Eco.ModelLayer;
using Eco.ObjectRepresentation;
using Eco.Services;

namespace Eco.ObjectRepresentation
{
  public interface IElement { object AsObject { get; } }
}

namespace Eco.Services
{
  public interface IUndoService
  {
    bool IsInTransaction { get; }
    void CommitTransaction();
  }
}

namespace Eco.Collections
{
  /// <summary>The data type names that an attribute may have, in the file's order, with their .NET types.</summary>
  public class TypeDictionary : Dictionary<string, Type>
  {
    public static TypeDictionary ReadFile(string path)
    {
      TypeDictionary td = new TypeDictionary();
      foreach (XElement t in XDocument.Load(path).Root.Elements("DataType"))
        td.Add((string)t.Attribute("Name"), Type.GetType((string)t.Attribute("Type"), true));
      return td;
    }

    public string NameOf(Type type) => this.FirstOrDefault(kv => kv.Value == type).Key;
  }
}

namespace Eco.Handles.Implementations
{
  /// <summary>
  /// Each step holds the undo and redo actions of one change, or of all changes of one transaction.
  /// The save mark is the step on top when the model was saved.
  /// </summary>
  public class UndoService : IUndoService
  {
    class Step { public List<Action> Undo = new List<Action>(), Redo = new List<Action>(); }
    readonly Stack<Step> _done = new Stack<Step>(), _undone = new Stack<Step>();
    Step _open, _mark;

    public bool IsInTransaction => _open != null;
    public void StartTransaction() { if (_open == null) _open = new Step(); }

    public void CommitTransaction()
    {
      Step s = _open;
      _open = null;
      if (s != null && s.Undo.Count > 0)
      {
        _done.Push(s);
        _undone.Clear();
      }
    }

    internal void Record(Action undo, Action redo)
    {
      bool single = _open == null;
      StartTransaction();
      _open.Undo.Add(undo);
      _open.Redo.Add(redo);
      if (single)
        CommitTransaction();
    }

    /// <summary>Returns false when there is no step to take.</summary>
    internal bool Move(bool back)
    {
      CommitTransaction();
      Stack<Step> from = back ? _done : _undone;
      if (from.Count == 0)
        return false;
      Step s = from.Pop();
      foreach (Action a in back ? Enumerable.Reverse(s.Undo) : s.Redo)
        a();
      (back ? _undone : _done).Push(s);
      return true;
    }

    Step Top => _done.Count > 0 ? _done.Peek() : null;
    internal void Mark() => _mark = Top;
    internal bool IsDirty => Top != _mark || (_open != null && _open.Undo.Count > 0);
    internal void Clear() { _done.Clear(); _undone.Clear(); _open = _mark = null; }
  }
}

namespace Eco.Handles
{
  public class DefaultEcoSpace
  {
    public bool Active { get; set; }
    public bool AllowDeactivateDirty { get; set; }
    public UndoService Undo { get; } = new UndoService();
    /// <summary>
    /// This stub answers only service types that its undo service implements and gives null for any
    /// other, whereas an ECO space also hands out its other services, such as persistence, through
    /// this call.
    /// </summary>
    public T GetEcoService<T>() where T : class => Undo as T;
  }
}

namespace Eco.ModelLayer
{
  public interface INewPackageGrabber { }

  /// <summary>A model: packages that hold classes and diagrams. Every change goes through Record.</summary>
  public class EcoModelLayerSpace : Eco.Handles.DefaultEcoSpace, IElement
  {
    public EcoModelLayerSpace(TypeDictionary types) { Types = types; }
    public TypeDictionary Types { get; }
    public List<Package> Packages { get; } = new List<Package>();
    public string CloudGuid { get; set; } = "";
    public string CloudName { get; set; } = "";
    public object AsObject => this;
    /// <summary>Raised after every change, undo and redo.</summary>
    public event Action Changed;

    public IEnumerable<Diagram> Diagrams => Packages.SelectMany(p => p.Diagrams);
    public IEnumerable<Class> Classes => Packages.SelectMany(p => p.Classes);

    public IEnumerable<ModelElement> AllElements()
    {
      foreach (Package p in Packages)
      {
        yield return p;
        foreach (Class c in p.Classes)
        {
          yield return c;
          foreach (Attribute a in c.Attributes)
            yield return a;
        }
        foreach (Diagram d in p.Diagrams)
          yield return d;
      }
    }

    public ModelElement Find(Guid id) => AllElements().FirstOrDefault(e => e.Id == id);

    internal void Record(Action undo, Action redo)
    {
      Undo.Record(undo, redo);
      NotifyChanged();
    }

    public void NotifyChanged() => Changed?.Invoke();

    internal void Set<T>(T old, T value, Action<T> set)
    {
      if (Equals(old, value))
        return;
      set(value);
      Record(() => set(old), () => set(value));
    }

    public void Add<T>(List<T> list, T item)
    {
      list.Add(item);
      Record(() => list.Remove(item), () => list.Add(item));
    }

    /// <summary>Runs the changes of one editing action as one undo step.</summary>
    public void InOneStep(Action change)
    {
      Undo.StartTransaction();
      try { change(); }
      finally { Undo.CommitTransaction(); }
    }

    public void UndoRedo(bool back)
    {
      if (Undo.Move(back))
        NotifyChanged();
    }

    public Package PackageOf(object element) =>
      Packages.FirstOrDefault(p => p.Classes.Contains(element) || p.Diagrams.Contains(element) || p == element);
  }

  public abstract class ModelElement : IElement
  {
    string _name;
    protected ModelElement(EcoModelLayerSpace space, string name) { Space = space; _name = name; }
    public Guid Id { get; set; } = Guid.NewGuid();
    public EcoModelLayerSpace Space { get; }
    public string Name { get => _name; set => Space.Set(_name, value, v => _name = v); }
    public object AsObject => this;
    public override string ToString() => Name;
  }

  public class Package : ModelElement
  {
    public Package(EcoModelLayerSpace space, string name) : base(space, name) { }
    public List<Class> Classes { get; } = new List<Class>();
    public List<Diagram> Diagrams { get; } = new List<Diagram>();
  }

  public class Class : ModelElement
  {
    string _documentation = "";
    public Class(EcoModelLayerSpace space, string name) : base(space, name) { }
    public List<Attribute> Attributes { get; } = new List<Attribute>();
    public string Documentation { get => _documentation; set => Space.Set(_documentation, value ?? "", v => _documentation = v); }
  }

  public class Attribute : ModelElement
  {
    string _typeName;
    public Attribute(EcoModelLayerSpace space, string name, string typeName) : base(space, name) { _typeName = typeName; }
    public string TypeName { get => _typeName; set => Space.Set(_typeName, value, v => _typeName = v); }
  }

  public class Diagram : ModelElement
  {
    public Diagram(EcoModelLayerSpace space, string name) : base(space, name) { }
    public List<Placement> Places { get; } = new List<Placement>();
    public Placement PlaceOf(Class c) => Places.FirstOrDefault(p => p.Class == c);
  }

  /// <summary>A class placed on a diagram at a point.</summary>
  public class Placement
  {
    Point _location;
    public Placement(Class c, Point location) { Class = c; _location = location; }
    public Class Class { get; }
    public Point Location { get => _location; set => Class.Space.Set(_location, value, v => _location = v); }
  }
}

namespace ModlrExtendedModelLayer
{
  public class EcoModelLayerSpace_WithDiagrams : EcoModelLayerSpace
  {
    public EcoModelLayerSpace_WithDiagrams(TypeDictionary types, INewPackageGrabber grabber, ITypeResolutionService resolver)
      : base(types) { }
  }
}
