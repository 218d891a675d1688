/*
 * Drives the designer's main window in-process and checks that each editing path (canvas, tree,
 * property grid, Edit menu and tool windows) changes the model and its undo history as expected.
 * Members are looked up by name strings, so renaming "_modelEditor", "_canvas", "modlrTree1",
 * "propertyGrid1", "_selected", "_diagram" or SetSelectedObject breaks these tests without a
 * compile error. Mouse input goes straight into the canvas's protected handlers, so no real
 * pointer is needed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Eco.ModelLayer;
using Xunit;

public class EditTests : Ui
{
  Control Editor => Get<Control>(Form, "_modelEditor");
  Control Canvas => Get<Control>(Editor, "_canvas");
  /// <summary>
  /// The tree is found as the only TreeView inside modlrTree1, and Single throws if that control
  /// ever holds a second one.
  /// </summary>
  TreeView Grid => All(Get<Control>(Form, "modlrTree1")).OfType<TreeView>().Single();
  object Selected => Get<PropertyGrid>(Form, "propertyGrid1").SelectedObject;
  /// <summary>
  /// Read through TypeDescriptor rather than by a cast, so it works for whatever object the grid
  /// shows, as long as that object exposes a Name property. A missing one gives null from the
  /// indexer and a NullReferenceException here.
  /// </summary>
  string SelectedName => (string)TypeDescriptor.GetProperties(Selected)["Name"].GetValue(Selected);

  /// <summary>
  /// The handler name is built from the first argument, so Mouse("Move", 60, 40) calls OnMouseMove
  /// on the canvas with a left-button event at (60, 40). It runs synchronously and raises the
  /// matching MouseMove event as real input would.
  /// </summary>
  void Mouse(string what, int x, int y) =>
    typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
      .Invoke(Canvas, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

  /// <summary>
  /// A press and a release at one point, with no move in between. The tests use this as a plain
  /// click on whatever lies under (x, y).
  /// </summary>
  void Click(int x, int y)
  {
    Mouse("Down", x, y);
    Mouse("Up", x, y);
  }

  /// <summary>
  /// Setting SelectedNode raises the tree's AfterSelect, as a user's pick would. First throws when
  /// no node has that text, so a missing node fails the test at this step.
  /// </summary>
  void SelectNode(string text) => Grid.SelectedNode = Nodes(Grid).First(n => n.Text == text);

  [Fact]
  public void SelectingInTheDiagramOrTheTreeFillsThePropertyGrid()
  {
    Started("-file", ModelFile("a.modlr", "A", "B"));
    // (30, 30) lies inside class A, whose place the model file puts at (20, 20), as the drag test
    // shows.
    Click(30, 30);
    Assert.Equal("A", SelectedName);
    SelectNode("B");
    Assert.Equal("B", SelectedName);
  }

  [Fact]
  public void RenamingInThePropertyGridChangesTreeAndDiagramAndUndoTakesItBack()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    Click(30, 30);
    // SetValue goes through the property descriptor, as an edit in the grid would. The expected
    // tree text is the diagrams node, diagram D, package P and then the class names.
    TypeDescriptor.GetProperties(Selected)["Name"].SetValue(Selected, "X");
    Assert.Equal("Diagrams D P X", TreeText());
    // The rename must also reach the class on the diagram's place. One Undo restores A, so the
    // edit is a single undo step.
    Assert.Equal("X", Space.Diagrams.Single().Places.Single().Class.Name);
    Menu("Edit", "Undo").PerformClick();
    Assert.Equal("Diagrams D P A", TreeText());
  }

  [Fact]
  public void AnAttributesDataTypeIsChosenFromTheTypeDictionary()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    // Selects the class's only attribute through the window's non-public SetSelectedObject rather
    // than through a click.
    Form.GetType().GetMethod("SetSelectedObject", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { Space.Classes.Single().Attributes.Single() });
    PropertyDescriptor type = TypeDescriptor.GetProperties(Selected)["DataType"];
    // The expected names are the type dictionary's keys, in order. Because the values are
    // exclusive, the grid offers only a drop-down of these names.
    Assert.Equal(new[] { "String", "Integer", "Boolean", "Double", "DateTime", "Decimal" }, type.Converter.GetStandardValues().Cast<string>());
    Assert.True(type.Converter.GetStandardValuesExclusive());
  }

  [Fact]
  public void ToolButtonsAddAClassAndAnAttributeEachOneUndoStep()
  {
    Started();
    ToolStrip tools = All(Editor).OfType<ToolStrip>().Single();
    // The first tool button adds Class1 and the second adds Attribute1 of type String to it. The
    // two Undo clicks below remove them in reverse order, one each.
    tools.Items[0].PerformClick();
    tools.Items[1].PerformClick();
    Assert.Equal("Diagrams Diagram1 Package1 Class1", TreeText());
    Assert.Equal("Attribute1 String", string.Join(" ", Space.Classes.Single().Attributes.Select(a => a.Name + " " + a.TypeName)));
    Menu("Edit", "Undo").PerformClick();
    Assert.Empty(Space.Classes.Single().Attributes);
    Menu("Edit", "Undo").PerformClick();
    Assert.Equal("Diagrams Diagram1 Package1", TreeText());
  }

  [Fact]
  public void DraggingMovesAClassAsOneUndoStep()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    // The press lands on A at (30, 30) while its place is at (20, 20). The first move already
    // opens an undo transaction.
    Mouse("Down", 30, 30);
    Mouse("Move", 60, 40);
    Assert.True(Space.Undo.IsInTransaction);
    Mouse("Move", 130, 80);
    Mouse("Up", 130, 80);
    // The place moves by the pointer's offset from the press: (130 - 30, 80 - 30) = (100, 50)
    // added to (20, 20) gives (120, 70). One Undo returns it to (20, 20), so both moves form one
    // step.
    Assert.Equal(new Point(120, 70), Space.Diagrams.Single().Places.Single().Location);
    Menu("Edit", "Undo").PerformClick();
    Assert.Equal(new Point(20, 20), Space.Diagrams.Single().Places.Single().Location);
  }

  [Fact]
  public void CopyAndPasteAClassInTheEditorAndTheTree()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    Click(30, 30);
    // ActiveControl decides which control the Edit menu's Copy and Paste act on. With the editor
    // active, pasting adds a second class A to package P and a second place on the diagram.
    Form.ActiveControl = Editor;
    Menu("Edit", "Copy").PerformClick();
    Menu("Edit", "Paste").PerformClick();
    Assert.Equal("Diagrams D P A A", TreeText());
    Assert.Equal(2, Space.Diagrams.Single().Places.Count);
    Form.ActiveControl = Grid;
    SelectNode("P");
    // With the tree active and package P selected, Paste adds a third class with its own id but no
    // place, so the diagram keeps two places.
    Menu("Edit", "Paste").PerformClick();
    Assert.Equal(3, Space.Classes.Select(c => c.Id).Distinct().Count());
    Assert.Equal(2, Space.Diagrams.Single().Places.Count);
  }

  [Fact]
  public void PasteOfSomethingElseThanAModelDoesNothing()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    Form.ActiveControl = Editor;
    Clipboard.SetText("<Other/>");
    Menu("Edit", "Paste").PerformClick();
    // The clipboard's root element is not a model, so Paste must leave the single class alone and
    // raise no exception.
    Assert.Single(Space.Classes);
  }

  [Fact]
  public void CopyAndPasteText()
  {
    Started();
    SelectNode("Package1");
    // Selecting Package1 gives the property grid an object, so it holds an edit box, and the first
    // TextBox found is taken as that box.
    TextBox text = All(Get<PropertyGrid>(Form, "propertyGrid1")).OfType<TextBox>().First();
    Form.ActiveControl = text;
    text.Text = "copied";
    // With a text box focused, Copy and Paste work on its text rather than on the model, so
    // pasting after clearing brings back "copied".
    Menu("Edit", "Copy").PerformClick();
    text.Text = "";
    Menu("Edit", "Paste").PerformClick();
    Assert.Equal("copied", text.Text);
  }

  /// <summary>
  /// Matches by title prefix, so "Documentation" finds "Documentation - A". SingleOrDefault gives
  /// null when no open form matches and throws if two do.
  /// </summary>
  Form Window(string title) => Application.OpenForms.Cast<Form>().SingleOrDefault(f => f.Text.StartsWith(title));

  [Fact]
  public void FindShowsAndSelectsTheElementChosenAndAnEmptyTextFindsNothing()
  {
    Started("-file", ModelFile("a.modlr", "Apple", "Berry"));
    Menu("Edit", "Find...").PerformClick();
    Form find = Window("Find");
    // Of Apple, Berry and their attributes, only Berry and BerryAttr contain "err".
    All(find).OfType<TextBox>().Single().Text = "err";
    Press("Find")(find);
    ListBox found = All(find).OfType<ListBox>().Single();
    Assert.Equal(new[] { "Berry", "BerryAttr" }, found.Items.Cast<object>().Select(o => o.ToString()));
    // Choosing the first entry must show Berry in the property grid and make it the editor's
    // selected class.
    found.SelectedIndex = 0;
    Assert.Equal("Berry", SelectedName);
    Assert.Equal("Berry", Get<Class>(Editor, "_selected").Name);
    // An empty text lists nothing rather than every element, and the status label says "Nothing
    // found."; found is the same ListBox, now emptied.
    All(find).OfType<TextBox>().Single().Text = "";
    Press("Find")(find);
    Assert.Empty(found.Items);
    Assert.Contains(All(find), c => c.Text == "Nothing found.");
  }

  [Fact]
  public void TheDocumentationWindowEditsTheClassFollowsTheSelectionSavesAndCloses()
  {
    string a = ModelFile("a.modlr", "A", "B");
    Started("-file", a);
    Click(30, 30);
    Canvas.ContextMenuStrip.Show(Canvas, 30, 30);
    Canvas.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Documentation").PerformClick();
    Form doc = Window("Documentation - A");
    // Each change of the window's text is written straight into the class's Documentation, with no
    // save or close needed.
    All(doc).OfType<TextBox>().Single().Text = "Fruit";
    Assert.Equal("Fruit", Space.Classes.First().Documentation);
    // ProcessCmdKey is called through reflection with Ctrl+S and an empty Message, and the file on
    // disk must then hold the new text.
    typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(doc, new object[] { new Message(), Keys.Control | Keys.S });
    Assert.Contains("Fruit", File.ReadAllText(a));
    SelectNode("B");
    // Selecting B retitles the window already open instead of opening another. File > New then
    // closes it.
    Assert.Equal("Documentation - B", doc.Text);
    Menu("File", "New").PerformClick();
    Assert.Null(Window("Documentation"));
  }

  [Fact]
  public void TheDiagramsNodeShowsTheOverviewAndAClickOpensADiagram()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    SelectNode("Diagrams");
    ListBox overview = All(Editor).OfType<ListBox>().Single();
    // Selecting the diagrams node shows an overview list in the editor. Picking its first entry
    // hides the list and opens diagram D.
    Assert.True(overview.Visible);
    overview.SelectedIndex = 0;
    Assert.False(overview.Visible);
    Assert.Equal("D", Get<Diagram>(Editor, "_diagram").Name);
  }

  [Fact]
  public void PrintShowsAPreview()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    // The handler checks that the preview holds an image and closes it. The only text reported is
    // the preview's title.
    var shown = Answer(Menu("File", "Print...").PerformClick, f => { Assert.NotNull(All(f).OfType<PictureBox>().Single().Image); f.Close(); });
    Assert.Equal("Print preview", shown.Single());
  }

  [Fact]
  public void MockoTypeModeFromTheStartAndTheMenu()
  {
    Started("-mockotype");
    Control mode = All(Get<Control>(Form, "modlrTree1")).OfType<Label>().Single();
    ToolStripItem tool = All(Editor).OfType<ToolStrip>().Single().Items[2];
    // With -mockotype, the menu item is checked, the tree's mode label is shown and the third tool
    // button is available. One click turns all three off together.
    Assert.True(Menu("Help", "MockoType Mode").Checked && mode.Visible && tool.Available);
    Menu("Help", "MockoType Mode").PerformClick();
    Assert.False(Menu("Help", "MockoType Mode").Checked || mode.Visible || tool.Available);
  }

  [Fact]
  public void SpansOpensTheViewModelEditorOnTheModel()
  {
    Started("-spans", "-file", ModelFile("a.modlr", "A"));
    TreeView classes = All(Window("View model editor")).OfType<TreeView>().Single();
    // The node texts are class A followed by its attribute AAttr and its type String.
    Assert.Equal("A AAttr : String", string.Join(" ", Nodes(classes).Select(n => n.Text)));
  }

  [Fact]
  public void TheStartPanelAfterNewOpensAModel()
  {
    string a = ModelFile("a.modlr", "A");
    Started();
    Menu("File", "New").PerformClick();
    // After New, the start panel's button leads to a file dialog answered with a's path, and the
    // title and tree then show that model.
    Answer(() => Press("Open model...")(Window("Start")), Type(a));
    Assert.Equal("MDriven Designer - " + a, Form.Text);
    Assert.Equal("Diagrams D P A", TreeText());
  }
}
