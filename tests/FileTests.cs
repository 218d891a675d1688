/*
 * Checks how the designer opens, saves, merges and reloads model files, and how it guards unsaved
 * changes, using model files written into the test folder. Each action that shows dialogs is
 * handed to Answer with one response per dialog in turn, and the returned list of texts shown is
 * compared with the expected messages. Tree text reads the diagrams node, the diagrams, then each
 * package followed by its classes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Eco.ModelLayer;
using Xunit;

public class FileTests : Ui
{
  [Fact]
  public void OpensTheFileAfterDashFile()
  {
    string a = ModelFile("a.modlr", "A", "B");
    Started("-file", a);
    Assert.Equal("MDriven Designer - " + a, Form.Text);
    Assert.Equal("Diagrams D P A B", TreeText());
    // Opening by -file also opens a diagram in the editor, not just the tree.
    Assert.NotNull(Get<Diagram>(Get<object>(Form, "_modelEditor"), "_diagram"));
  }

  [Fact]
  public void OpensAModelPathGivenFirst()
  {
    string a = ModelFile("a.modlr", "A");
    // A path given first, without -file, is reported as an unknown parameter, yet the model still
    // opens once that message is answered.
    Assert.Equal("Unknown param: " + a, Start(new[] { a }, Press("OK")).Single());
    Assert.Equal("Diagrams D P A", TreeText());
  }

  [Fact]
  public void OpensModlrAndEcomdlFilesFromTheMenu()
  {
    Started();
    Answer(Menu("File", "Open...").PerformClick, Type(ModelFile("a.modlr", "A")));
    Assert.Equal("Diagrams D P A", TreeText());
    // Both extensions open through the same menu item, each replacing the model before it.
    Answer(Menu("File", "Open...").PerformClick, Type(ModelFile("b.ecomdl", "B")));
    Assert.Equal("Diagrams D P B", TreeText());
  }

  [Fact]
  public void SaveWritesTheChangeAndLeavesAnUnchangedFileAlone()
  {
    string a = ModelFile("a.modlr", "A");
    Started("-file", a);
    Space.Classes.First().Name = "Renamed";
    Menu("File", "Save").PerformClick();
    Assert.Contains("Renamed", File.ReadAllText(a));
    // Backdating the file and saving again with no change must leave the date alone, so an
    // unchanged model is not rewritten. Reopening then shows that the earlier rename was saved.
    File.SetLastWriteTime(a, new DateTime(2001, 1, 1));
    Menu("File", "Save").PerformClick();
    Assert.Equal(2001, File.GetLastWriteTime(a).Year);
    Answer(Menu("File", "Open...").PerformClick, Type(a));
    Assert.Equal("Diagrams D P Renamed", TreeText());
  }

  [Fact]
  public void SaveOfANewModelAsksForAName()
  {
    Started();
    Space.Packages[0].Name = "Changed";
    // New on a changed model asks to save, and Yes leads to a second dialog asking for a name.
    // Cancelling that aborts New, so two dialogs are shown and the changed model stays.
    Assert.Equal(2, Answer(Menu("File", "New").PerformClick, Press("Yes"), Press("Cancel")).Count);
    Assert.Equal("Diagrams Diagram1 Changed", TreeText());
    string b = Path.Combine(Dir, "b.modlr");
    Answer(Menu("File", "Save").PerformClick, Type(b));
    Assert.Equal("MDriven Designer - " + b, Form.Text);
    Assert.Contains("Changed", File.ReadAllText(b));
  }

  [Fact]
  public void SaveAsKeepsTheIdsAndSaveAsForMergeMakesThemNew()
  {
    string a = ModelFile("a.modlr", "A", "B");
    Started("-file", a);
    // The ids are taken before either save, so both files are checked against the same set.
    string[] ids = Space.AllElements().Select(e => e.Id.ToString()).ToArray();
    string b = Path.Combine(Dir, "b.modlr"), c = Path.Combine(Dir, "c.modlr");
    Answer(Menu("File", "Save as...").PerformClick, Type(b));
    Assert.All(ids, id => Assert.Contains(id, File.ReadAllText(b)));
    Answer(Menu("File", "Save as for Merge(new ids)...").PerformClick, Type(c));
    // Save as for Merge writes none of these ids and then makes c the current file, while the
    // model in memory still has its two places.
    Assert.All(ids, id => Assert.DoesNotContain(id, File.ReadAllText(c)));
    Assert.Equal("MDriven Designer - " + c, Form.Text);
    Assert.Equal(2, Space.Diagrams.Single().Places.Count);
  }

  [Fact]
  public void RecentFilesListsTheLastFiveNewestFirstAndOpensOne()
  {
    Started();
    // Six files, C0 to C5, are opened in order. The list keeps the last five, newest first (5, 4,
    // 3, 2, 1), so file 0 drops out.
    string[] files = Enumerable.Range(0, 6).Select(i => ModelFile(i + ".modlr", "C" + i)).ToArray();
    foreach (string f in files)
      Answer(Menu("File", "Open...").PerformClick, Type(f));
    ToolStripItemCollection recent = Menu("File", "Recent files").DropDownItems;
    Assert.Equal(Enumerable.Reverse(files).Take(5), recent.Cast<ToolStripItem>().Select(i => i.Text));
    // Index 3 in that list is file 2, and opening it moves it to the top.
    recent[3].PerformClick();
    Assert.Equal("Diagrams D P C2", TreeText());
    Assert.Equal(files[2], Menu("File", "Recent files").DropDownItems[0].Text);
  }

  [Fact]
  public void MergeAddsAnotherFilesClassesOnceAsOneUndoStep()
  {
    // Made first: the watcher of the open model's folder offers to reload on any model file written there.
    string b = ModelFile("b.modlr", "A", "B");
    Started("-file", ModelFile("a.modlr", "A"));
    Answer(Menu("File", "Open - Merge add Modlr...").PerformClick, Type(b));
    Answer(Menu("File", "Open - Merge add Modlr...").PerformClick, Type(b));
    // After two merges of b, the tree gains b's diagram and a package holding only B, once. One
    // Undo then restores the original tree.
    Assert.Equal("Diagrams D D P A P B", TreeText());
    Menu("Edit", "Undo").PerformClick();
    Assert.Equal("Diagrams D P A", TreeText());
  }

  [Fact]
  public void UndoAndRedoStepThroughChanges()
  {
    Started("-file", ModelFile("a.modlr", "A"));
    Space.Classes.First().Name = "B";
    Space.Classes.First().Name = "C";
    // Each rename is its own undo step: one Undo gives B, a second gives A, and Redo brings back
    // B.
    Menu("Edit", "Undo").PerformClick();
    Assert.Equal("Diagrams D P B", TreeText());
    Menu("Edit", "Undo").PerformClick();
    Menu("Edit", "Redo").PerformClick();
    Assert.Equal("Diagrams D P B", TreeText());
  }

  [Fact]
  public void NewOpenAndExitAskToSaveAChangeAndCancelKeepsTheModel()
  {
    string a = ModelFile("a.modlr", "A");
    Started("-file", a);
    Space.Classes.First().Name = "B";
    foreach (ToolStripMenuItem item in new[] { Menu("File", "New"), Menu("File", "Open..."), Menu("File", "Exit") })
      Assert.Equal("Your current model has changes.\r\nSave?", Answer(item.PerformClick, Press("Cancel")).Single());
    Assert.Equal("Diagrams D P B", TreeText());
    Assert.True(Form.Visible);
    // Undoing the only change makes the model count as unchanged again, so New then shows no
    // dialog.
    Menu("Edit", "Undo").PerformClick();
    Assert.Empty(Answer(Menu("File", "New").PerformClick, Press("Cancel")));
  }

  [Fact]
  public void OffersToReloadAFileChangedOnDisk()
  {
    string a = ModelFile("a.modlr", "A");
    Started("-file", a);
    var asked = Answer(() =>
    {
      ModelFile("a.modlr", "A", "B");
      // The file is rewritten with a second class, and notice of the change arrives after the
      // write. The loop processes window messages every 50 ms for at most 100 rounds, about 5
      // seconds, until the reload adds B.
      for (int i = 0; i < 100 && Space.Classes.Count() == 1; i++)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(50);
      }
    }, Press("Yes"));
    Assert.Equal("The model's file was changed on disk.\r\nReload it?", asked.Single());
    Assert.Equal("Diagrams D P A B", TreeText());
  }

  [Fact]
  public void AFileThatIsNotAModelGivesAMessage()
  {
    Started();
    string x = Path.Combine(Dir, "x.modlr");
    File.WriteAllText(x, "<Other/>");
    var shown = Answer(Menu("File", "Open...").PerformClick, Type(x), Press("OK"));
    // The message is the second text shown, after the one answered by typing x.
    Assert.Equal("This is not a model: its root element is Other, not Model.", shown[1]);
    // After the failed open, Save must not write over x. Its one dialog is cancelled, and the file
    // keeps its text.
    Answer(Menu("File", "Save").PerformClick, Press("Cancel"));
    Assert.Equal("<Other/>", File.ReadAllText(x));
  }

  [Fact]
  public void AFailedSaveSaysSo()
  {
    string a = ModelFile("a.modlr", "A");
    Started("-file", a);
    Space.Classes.First().Name = "B";
    File.Delete(a);
    // Replacing the file with a folder of the same name makes the write fail. The status bar's
    // first item then reads the path followed by "failed " with a trailing space.
    Directory.CreateDirectory(a);
    var shown = Answer(Menu("File", "Save").PerformClick, Press("OK"));
    Assert.Contains("Is the file write protected?", shown.Single());
    Assert.Equal("Save of " + a + " failed ", Form.Controls.OfType<StatusStrip>().Single().Items[0].Text);
  }
}
