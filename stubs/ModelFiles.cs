// Stand-in for the modelling framework's model files: one plain XML form of a whole model, used for
// .modlr and .ecomdl files and for the clipboard. Written from what the designer calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Eco.ModelLayer;
using Attribute = Eco.ModelLayer.Attribute;

namespace Modlr.Logic.NoUI
{
  /// <summary>Writes a model to its XML form and reads it back into a space.</summary>
  public static class ModelXml
  {
    public static XElement Write(EcoModelLayerSpace space) =>
      new XElement("Model", new XAttribute("CloudGuid", space.CloudGuid), new XAttribute("CloudName", space.CloudName),
        space.Packages.Select(p => new XElement("Package", Head(p),
          p.Classes.Select(WriteClass),
          p.Diagrams.Select(d => new XElement("Diagram", Head(d),
            d.Places.Select(pl => new XElement("Place", new XAttribute("Class", pl.Class.Id),
              new XAttribute("X", pl.Location.X), new XAttribute("Y", pl.Location.Y))))))));

    public static XElement WriteClass(Class c) =>
      new XElement("Class", Head(c), new XAttribute("Documentation", c.Documentation),
        c.Attributes.Select(a => new XElement("Attribute", Head(a), new XAttribute("Type", a.TypeName))));

    static object[] Head(ModelElement e) => new object[] { new XAttribute("Id", e.Id), new XAttribute("Name", e.Name) };

    /// <summary>Parses a model's text; throws when it is not a model.</summary>
    public static XElement Parse(string text)
    {
      XElement root = XElement.Parse(text);
      if (root.Name != "Model")
        throw new InvalidDataException("This is not a model: its root element is " + root.Name + ", not Model.");
      return root;
    }

    static T Element<T>(XElement x, Func<string, T> create) where T : ModelElement
    {
      T e = create((string)x.Attribute("Name"));
      e.Id = (Guid)x.Attribute("Id");
      return e;
    }

    public static Class ReadClass(EcoModelLayerSpace space, XElement x)
    {
      Class c = Element(x, n => new Class(space, n));
      c.Documentation = (string)x.Attribute("Documentation");
      foreach (XElement a in x.Elements("Attribute"))
        space.Add(c.Attributes, Element(a, n => new Attribute(space, n, (string)a.Attribute("Type"))));
      return c;
    }

    /// <summary>
    /// Adds the model's packages, classes and diagrams to the space; an element whose id the space
    /// already holds is not added again.
    /// </summary>
    public static void Read(EcoModelLayerSpace space, XElement root)
    {
      foreach (XElement px in root.Elements("Package"))
      {
        Package p = space.Find((Guid)px.Attribute("Id")) as Package;
        if (p == null)
          space.Add(space.Packages, p = Element(px, n => new Package(space, n)));
        foreach (XElement cx in px.Elements("Class").Where(x => space.Find((Guid)x.Attribute("Id")) == null))
          space.Add(p.Classes, ReadClass(space, cx));
      }
      // Diagrams come last: a diagram may place a class of a package that is read after its own.
      foreach (XElement dx in root.Elements("Package").Elements("Diagram").Where(x => space.Find((Guid)x.Attribute("Id")) == null))
      {
        Diagram d = Element(dx, n => new Diagram(space, n));
        foreach (XElement pl in dx.Elements("Place"))
          d.Places.Add(new Placement((Class)space.Find((Guid)pl.Attribute("Class")), new Point((int)pl.Attribute("X"), (int)pl.Attribute("Y"))));
        space.Add(((Package)space.Find((Guid)dx.Parent.Attribute("Id"))).Diagrams, d);
      }
    }

    /// <summary>Puts the class on the clipboard in the model's XML form.</summary>
    public static void Copy(Class c)
    {
      if (c != null)
        Clipboard.SetText(new XElement("Model", new XElement("Package", WriteClass(c))).ToString());
    }

    /// <summary>
    /// Adds the clipboard's classes, with new ids, to the package as one undo step, handing each to
    /// placed; does nothing when the clipboard holds no model.
    /// </summary>
    public static void Paste(EcoModelLayerSpace space, Package package, Action<Class> placed)
    {
      XElement root;
      try { root = Parse(Clipboard.GetText()); }
      catch (Exception) { return; }
      space.InOneStep(() =>
      {
        foreach (XElement x in root.Descendants("Class"))
        {
          Class c = ReadClass(space, x);
          c.Id = Guid.NewGuid();
          c.Attributes.ForEach(a => a.Id = Guid.NewGuid());
          space.Add(package.Classes, c);
          placed?.Invoke(c);
        }
      });
    }

    /// <summary>Reads the file into an empty space; the load is no undo step.</summary>
    public static void Load(EcoModelLayerSpace space, string file)
    {
      XElement root = Parse(File.ReadAllText(file));
      space.CloudGuid = (string)root.Attribute("CloudGuid") ?? "";
      space.CloudName = (string)root.Attribute("CloudName") ?? "";
      Read(space, root);
      space.Undo.Clear();
      space.NotifyChanged();
    }

    public static void Save(EcoModelLayerSpace space, string file, Action success, Action failure)
    {
      try
      {
        ModlrFileChecksumBase.WriteIfChanged(file, Write(space).ToString());
      }
      catch
      {
        failure?.Invoke();
        throw;
      }
      success?.Invoke();
    }
  }

  public static class ModlrFileHandler
  {
    public static void LoadModlrFile(EcoModelLayerSpace space, string file, bool a, bool b, string c) => ModelXml.Load(space, file);

    public static void SaveModlrFile(EcoModelLayerSpace space, string file, bool a, bool b, bool c, Action success, Action failure) =>
      ModelXml.Save(space, file, success, failure);

    /// <summary>Adds another file's packages, classes and diagrams to the space, as one undo step.</summary>
    public static void MergeModlrFileAndClean(EcoModelLayerSpace space, string file)
    {
      XElement root = ModelXml.Parse(File.ReadAllText(file));
      space.InOneStep(() => ModelXml.Read(space, root));
    }
  }

  public class EcoMdlHandlerBase
  {
    readonly EcoModelLayerSpace _space;
    public EcoMdlHandlerBase(EcoModelLayerSpace space) { _space = space; }
    public void Load(string file, bool a, bool b) => ModelXml.Load(_space, file);
    public void Save(string file, Action success, Action failure, bool a, bool b) => ModelXml.Save(_space, file, success, failure);
  }

  /// <summary>Remembers a checksum of each file written, so that a save leaves an unchanged file alone.</summary>
  public class ModlrFileChecksumBase
  {
    static readonly Dictionary<string, string> _sums = new Dictionary<string, string>();

    public static void ClearFileCheckSums() => _sums.Clear();

    internal static void WriteIfChanged(string file, string content)
    {
      string sum;
      using (SHA256 sha = SHA256.Create())
        sum = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(content)));
      string path = Path.GetFullPath(file);
      if (File.Exists(path) && _sums.TryGetValue(path, out string old) && old == sum)
        return;
      File.WriteAllText(path, content);
      _sums[path] = sum;
    }
  }
}
