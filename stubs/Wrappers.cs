// Stand-in for the modelling framework's property-grid wrappers and its data type converter.
// Written from what the designer calls.
using System;
using System.ComponentModel;
using System.Linq;
using Eco.Gui.Controls.Designers.Vocabulary;
using Eco.ModelLayer;
using Modlr.Logic;

namespace Modlr.ModelEditor.Wrappers
{
  /// <summary>What the property grid shows of an element; each edit is one undo step, then the selection is shown again.</summary>
  public class ElementWrapper
  {
    readonly Action<object> _reselect;
    public ElementWrapper(ModelElement element, Action<object> reselect) { Element = element; _reselect = reselect; }
    protected ModelElement Element { get; }

    public string Name { get => Element.Name; set => Edit(() => Element.Name = value); }

    protected void Edit(Action change)
    {
      change();
      _reselect?.Invoke(Element);
    }
  }

  public class ClassWrapper : ElementWrapper
  {
    public ClassWrapper(Class c, Action<object> reselect) : base(c, reselect) { }
    public string Documentation { get => ((Class)Element).Documentation; set => Edit(() => ((Class)Element).Documentation = value); }
  }

  public class AttributeWrapper : ElementWrapper
  {
    public AttributeWrapper(Eco.ModelLayer.Attribute a, Action<object> reselect) : base(a, reselect) { }

    [TypeConverter(typeof(DataTypeConverter))]
    public string DataType { get => ((Eco.ModelLayer.Attribute)Element).TypeName; set => Edit(() => ((Eco.ModelLayer.Attribute)Element).TypeName = value); }
  }
}

namespace Eco.Gui.Controls.Designers.Vocabulary
{
  /// <summary>Offers the names of the current space's type dictionary.</summary>
  public class DataTypeConverter : StringConverter
  {
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => true;

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
      new StandardValuesCollection(GA.Singleton.GetCurrentEcoSpace().Types.Keys.ToArray());
  }
}
