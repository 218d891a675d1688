/*
 * Runs the main window of a model designer, with a diagram editor, a model tree and a property
 * grid. On load it finds the data types XML, builds the model space and wires the tree and editor
 * so that whatever either selects shows in the property grid. It then reads switches from the
 * command line or from the network-deployment activation query. Loading always goes through
 * FileLoad: it swaps in a fresh empty model space, reads .ecomdl or .modlr content into it,
 * records the path in _file and watches that file's directory. Saving runs asynchronously:
 * _savequeue counts saves in progress, and the watcher and the open, new and close checks all
 * consult it before they act.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Eco.Handles;
using Eco.Modlr.ModelEditor;

using Eco.ModelLayer;

using Modlr.ModelEditor.Wrappers;
using Eco.ObjectRepresentation;
using Eco.Services;

using Microsoft.Win32;
using Modlr.Logic;
using Modlr.Logic.CloudForm;
using Modlr.Logic.NoUI;
using Eco.Modlr.ModelEditor.Logic;
using Modlr.ModelEditor;
using Eco.Windows.Forms;
using ModlrExtendedModelLayer.ModelEditor.Logic;
using Eco.Gui.Kernel;
using TurnkeyConnectStuffNS;
using Modlr.ModelEditor.Tools;
using Eco.Handles.Implementations;
using Eco.Gui.Controls.Designers.Vocabulary;
using Eco.Collections;

namespace Gaffr
{
  public class Form1 : Form
  {
    /// <summary>
    /// Created once in Form1_Load; NewBlankModel later points it at each new space, while the
    /// control itself stays the same.
    /// </summary>
    private ModelEditor _modelEditor;
    /// <summary>
    /// Replaced on every new or loaded model by NewBlankModel, which deactivates the previous
    /// instance first.
    /// </summary>
    private ModlrExtendedModelLayer.EcoModelLayerSpace_WithDiagrams _ems;

    /// <summary>
    /// Filled by PrecheckParams from the activation query when network deployed. Otherwise it must
    /// already hold the command-line arguments, because the loops over it assume it is not null.
    /// </summary>
    public static string[] Args;

    private string _prototypingServer;
    /// <summary>
    /// Set by CheckFurtherIfParamsAreFromClickOnce from "appslot=" pairs in the query; user and pwd
    /// below are filled the same way.
    /// </summary>
    private string _prototypingAppSlot;
    private string _prototypinguser;
    private string _prototypingpwd;

    /// <summary>
    /// Path of the current model, or the UnsavedFile marker when no file backs it. Watcher
    /// callbacks and save completions compare against it, so it has to be reset whenever a new
    /// model replaces the old one.
    /// </summary>
    private string _file;

    /// <summary>
    /// The first filter entry combines both extensions, so the open and save dialogs list both
    /// kinds of file by default.
    /// </summary>
    private const string filterstring = "modlr files (*.modlr;*.ecomdl)|*.modlr;*.ecomdl|modlr (*.modlr)|*.modlr|ecomdl (*.ecomdl)|*.ecomdl";
    /// <summary>
    /// Captured by FileLoad on the UI thread. w_Changed uses it to marshal watcher events, which
    /// arrive on other threads, back to the UI.
    /// </summary>
    SynchronizationContext _main;
    /// <summary>
    /// Doubles as the debounce timestamp for w_Changed. A save start, a save completion and each
    /// accepted change event all reset it.
    /// </summary>
    DateTime _lastSaveTime;
    /// <summary>
    /// Holds one watcher per file pattern. WatchFile disposes and rebuilds the whole list each time
    /// it runs.
    /// </summary>
    List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
    /// <summary>
    /// Incremented when a save starts. The success and failure callbacks set it back to 0 rather
    /// than decrementing it.
    /// </summary>
    int _savequeue = 0;
    /// <summary>
    /// Stops a second reload prompt from starting while one is already showing on the UI thread.
    /// </summary>
    bool _alreadyInReloadAsk;

    /// <summary>
    /// True only while the Save menu falls through to Save As for an unsaved model, so SaveAs keeps
    /// the cloud identifiers.
    /// </summary>
    bool _keepCloudInfo;

    /// <summary>
    /// True only for the duration of the Save call inside SaveAs. The save-completion callback
    /// reloads the file only if it runs while this is still set.
    /// </summary>
    bool _ThisWasSaveAs;

    public Form1()
    {
      try
      {
        // Runs before InitializeComponent, with the directory of the running executable.
        EcoRegistry.EnsureWeHaveInstallDirRegKey(System.IO.Path.GetDirectoryName(Application.ExecutablePath));

        InitializeComponent();

        ModlrLogic.IsGaffr = true;
        NaggerLogic.IsDesignerNotFramework = true;

        // Models opened from elsewhere in the application arrive through ModlrLogic_OnOpenModel.
        ModlrLogic.OnOpenModel += ModlrLogic_OnOpenModel;

        propertyGrid1.LineColor = Color.FromArgb(240, 240, 240);
      }
      catch (Exception ex)
      {
        ExceptionDialog.Show(ex);
      }

      try
      {
        // Each time the event fires, another yellow item is appended to the menu bar. Clicking it
        // offers the revision that was detected.
        HandleNewVersionDetection.OnNewVersionEvent += (s, e) =>
        {
          ToolStripMenuItem itm = new ToolStripMenuItem();
          itm.Text = "New Version available UPDATE";
          itm.BackColor = Color.Yellow;
          itm.Click += (s2, e2) =>
          {
            HandleNewVersionDetection.OfferToDownloadAndInstall(HandleNewVersionDetection.NewRevnum);
          };
          menuStrip1.Items.Add(itm);
        };
        // Any failure of the update check is swallowed, so it can never stop the form from being
        // created.
        HandleNewVersionDetection.CheckForUpdate(false);
      }
      catch { }
      WindowState = FormWindowState.Maximized;
    }

    /// <summary>
    /// Runs before the form exists. When the app is network deployed, the activation query replaces
    /// Args: "?-mockotype&amp;x" becomes ["-mockotype", "x"]. Deployment lookups that throw leave
    /// clickOnce false, and Args then keeps its original value.
    /// </summary>
    public static void PrecheckParams()
    {
      bool clickOnce = false;
      string query = "";
      try
      {
        clickOnce = System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed;
        query = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
      }
      catch
      {
      }

      if (clickOnce)
      {
        if (query.Length > 0 && query[0] == '?')
          Args = query.Substring(1).Split(new char[] { '&' });
      }

      foreach (string param in Args)
      {
        // Matching is by lowercase prefix, so "-MockoTypeOn" also switches the mode on.
        if (param.ToLower().StartsWith("-mockotype"))
        {
          ModlrLogic.MockoTypeMode(true);
        }
      }
    }

    private void Form1_Load(object sender, EventArgs e)
    {
      WinFormDequeuer.Active = true;
      // The file next to the executable wins. Only when it is missing is the Config folder of the
      // registered install directory tried.
      var datatypesfilepath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\EcoDataTypes.xml";

      if (!File.Exists(datatypesfilepath))
         datatypesfilepath = EcoRegistry.EcoInstallDir + @"\Config\EcoDatatypes.xml";

      if (!File.Exists(datatypesfilepath))
      {
        MessageBox.Show("We need to find the EcoDataTypes.xml next to the application.\r\nApplication Terminates.");
        // Closes the form; none of the model space or editor setup below runs.
        this.Close();
      }
      else
      {
        ModlrLogic.InstallDataTypesPath(datatypesfilepath);
        var td = ModlrLogic.GetTypeDictionaryFreshFromFile();
        _ems = new ModlrExtendedModelLayer.EcoModelLayerSpace_WithDiagrams(td, null, null);
        _ems.Active = true;
        GA.Singleton.InstallEcoSpace(_ems);
        // Other code can trigger a save through this action, and it always goes through this
        // form's Save and its _file handling.
        GA.Singleton.InstallSaveAction(() =>
        {
          Save();
        });
        modlrTree1.SetEcoSpace(_ems);
        _modelEditor = new ModelEditor(_ems);
        // The editor fills the left panel of the outer splitter. The designer code leaves that
        // panel empty.
        _modelEditor.Parent = splitContainer1.Panel1;
        _modelEditor.Dock = DockStyle.Fill;

        modlrTree1.OnUpdatePropertyGrid += modlrTree1_OnUpdatePropertyGrid;
        modlrTree1.OnInvalidateClassView += modlrTree1_OnInvalidateClassView;
        _modelEditor.OnUpdatePropertyGrid += _modelEditor_OnUpdatePropertyGrid;

        GA.Singleton.InstallModlrTree(modlrTree1);
        // Removing the handler before adding it keeps exactly one subscription, even if Load runs
        // more than once.
        ModlrLogic.OnDocumentation -= ModlrLogic_DocumentationDelegate;
        ModlrLogic.OnDocumentation += ModlrLogic_DocumentationDelegate;
        ModlrLogic.OnSelectedElementChanged += ModlrLogic_OnSelectedElementChanged;

        // Runs last because it may call FileLoad, which needs _ems, the editor and the tree to be
        // ready.
        CheckParameters();
      }

    }

    private void Form1_Shown(object sender, EventArgs e)
    {
      // Only acts when CheckParameters did not load a file. Args[0] is used if it exists on disk,
      // otherwise the sample model beside the executable, otherwise a new blank model.
      if (_file == UnsavedFile)
      {
        string core = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\SampleModleForAssociations.modlr";
        try
        {
          if (Args.Length > 0 && File.Exists(Args[0]))
          {
            core = Args[0];
          }
        }
        catch { }
        if (File.Exists(core))
        {
          FileLoad(core);
        }
        else
        {
          NewBlankModel(true);
          GA.Singleton.CreateSaveCheckpointBlock();
          ShowFirstDiag();
          ModlrLogic.LoadingAnimation(false);
        }
      }
    }

    private void ModlrLogic_OnSelectedElementChanged(object anModelLayerObject)
    {
      SetSelectedObject(anModelLayerObject);
    }

    /// <summary>
    /// Walks Args in order. "-file C:\m.modlr" sets nextIsFile and then loads the path that
    /// follows, and a path that does not exist is skipped silently. The switches are tested before
    /// nextIsFile, so in "-file -spans" the second item is treated as a switch. A bare path without
    /// "-file" reaches the unknown-parameter message, although Form1_Shown still tries Args[0] as a
    /// file.
    /// </summary>
    private void CheckParameters()
    {
      _file = UnsavedFile;
      bool nextIsFile = false;
      foreach (string param in Args)
      {
        if (param.ToLower() == "-spans")
        {
          ModlrLogic.ShowViewModelEditor();
        }
        else if (param.ToLower() == "-file")
        {
          nextIsFile = true;
        }
        else if (param.ToLower().StartsWith("-mockotype"))
        {
          UpdateMocktypeMode(true);
        }
        else if (nextIsFile)
        {
          nextIsFile = false;
          if (File.Exists(param))
            FileLoad(param);
        }
        else
        {
          MessageBox.Show("Unknown param: " + param);
        }
      }

      CheckFurtherIfParamsAreFromClickOnce();
    }

    /// <summary>
    /// Reads key=value pairs from the deployment query, or from Args[0] when not deployed. For
    /// example "appslot=A&amp;user=U&amp;pwd=P" sets all three fields. Pairs without "=" are
    /// skipped, "k=a=b" keeps only "a", and keys are case-sensitive, so unknown keys are ignored.
    /// </summary>
    private void CheckFurtherIfParamsAreFromClickOnce()
    {
      string query = "";
      bool clickOnce = false;
      try
      {
        clickOnce = ApplicationDeployment.IsNetworkDeployed;
        query = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
      }
      catch
      {
      }

      if (clickOnce)
      {
        ModlrLogic.IsGaffrClickOnce = true;
        if (query.Length > 0 && query[0] == '?')
          query = query.Substring(1);
      }
      else
      {
        if (Args.Length > 0)
          if (Args[0].Length > 0)
            query = Args[0];
      }

      if (!string.IsNullOrEmpty(query))
      {
        // Strips a leading "?" a second time, which covers a non-deployed Args[0] written in query
        // form.
        if (query != null && query.StartsWith("?"))
          query = query.Substring(1);

        string[] protparms = query.Split(new char[] { '&' });

        foreach (string s in protparms)
        {
          string[] parts = s.Split(new char[] { '=' });
          if (parts.Length < 2)
            continue;
          switch (parts[0])
          {
            case "appslot":
              _prototypingAppSlot = parts[1];
              break;
            case "user":
              _prototypinguser = parts[1];
              break;
            case "pwd":
              _prototypingpwd = parts[1];
              break;
          }//switch

        }//foreach
      }
    }

    private void UpdateHeaderInfo(string file)
    {
      this.Text = "MDriven Designer - " + file;
      UpdateRememberedFilesMenu(file);
    }

    const string Key = @"Software\RalleVex\Gaffr\7.2";

    /// <summary>
    /// Keeps up to five recent paths in values file0 to file4 under the current-user key. For
    /// example, with stored [a, b, c], opening b gives [b, a, c], and opening a sixth new file
    /// pushes the oldest out of the five written. An empty name, as NewBlankModel passes, rebuilds
    /// the menu without changing the order.
    /// </summary>
    private void UpdateRememberedFilesMenu(string file)
    {
      // The bundled sample model and the unsaved marker never enter the list.
      if (file != null && file.Contains("SampleModleForAssociations"))
        return;

      if (file == UnsavedFile)
        return;

      using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Key))
      {
        using (RegistryKey rk = k.CreateSubKey("latestfiles"))
        {
          List<string> files = new List<string>();
          for (int i = 0; i < 5; i++)
          {
            string fileitem = rk.GetValue("file" + i.ToString(), "") as string;
            if (!String.IsNullOrEmpty(fileitem))
              files.Add(fileitem);
          }

          if (!String.IsNullOrEmpty(file))
          {
            int pos = files.IndexOf(file);
            if (pos != -1)
              files.RemoveAt(pos);
            files.Insert(0, file);
          }
          miRecentFiles.DropDownItems.Clear();
          // Only the first five entries are written back and shown. A registry value beyond the
          // current count is left as it was.
          for (int i = 0; i < Math.Min(5, files.Count); i++)
          {
           if (files[i] != UnsavedFile)
            {
              rk.SetValue("file" + i.ToString(), files[i]);
              ToolStripMenuItem itm = new ToolStripMenuItem(files[i]);
              itm.Tag= files[i];
              itm.Click += OpenRecentFile;
              miRecentFiles.DropDownItems.Add(itm);
            }
          }
        }
      }
    }

    private void OpenRecentFile(object sender, EventArgs e)
    {
      // Each item's Tag holds its path, set in UpdateRememberedFilesMenu. A path that no longer
      // exists is ignored without a message.
      string file = (sender as ToolStripMenuItem).Tag as string;
      if (!String.IsNullOrEmpty(file) && System.IO.File.Exists(file))
      {
        if (CheckAskSaveGoOn())
        {
          FileLoad(file);
        }
      }
    }

    /// <summary>
    /// Moves the editor to the element the tree hints at. For the all-diagrams node it also opens
    /// the diagram overview.
    /// </summary>
    void modlrTree1_OnInvalidateClassView(object caller, IElement hintElement)
    {
      if (hintElement != null)
      {
        ModlrLogic.HandleStandardNavigationForObject(_ems, hintElement.AsObject, "");
        if (modlrTree1.IsAllDiagramsNode(hintElement))
          ModlrLogic.ShowDiagramOverview(_ems);
      }
    }

    private void SetSelectedObject(object selection)
    {
      // Passes itself as a callback when wrapping the selection, then hands the raw selection to
      // the documentation window.
      propertyGrid1.SelectedObject = ModlrLogic.GetObjectWrapper(selection, SetSelectedObject);
      NotifyDocumentationWin(selection);
    }

    void _modelEditor_OnUpdatePropertyGrid(object sender, object selection)
    {
      SetSelectedObject(selection);
    }

    void modlrTree1_OnUpdatePropertyGrid(object caller, object data)
    {
      SetSelectedObject(data);
    }

    void ModlrLogic_OnOnSingleItemDocumentationDisplay(EcoModelLayerSpace es, object aObjectWithDocument, ref string tempFileName)
    {
      if (es == _ems)
      {
      }
    }

    /// <summary>
    /// A null space closes the documentation view. Events for any space other than the current _ems
    /// are ignored.
    /// </summary>
    void ModlrLogic_DocumentationDelegate(EcoModelLayerSpace es, Class aClassToDocument)
    {
      if (es == null)
      {
        NoteEditorWin.CloseModelDocumentation();
        return;
      }
      if (es == _ems)
      {
        NotifyDocumentationWin(aClassToDocument);
        NoteEditorWin.UpdateForModelDocumentation_Untyped(aClassToDocument, false);
      }
    }

    private void newToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (CheckAskSaveGoOn())
      {
        // The path and cloud identifiers are cleared before the new model is built, so nothing
        // that follows sees the old file.
        _file = UnsavedFile;
        ModlrLogic.SetAppCompleteCloudGuid("", "");
        NewBlankModel(true);
        ShowFirstDiag();

        ModlrLogic.ShowMDrivenStartPanel(true);

        GA.Singleton.CreateSaveCheckpointBlock();
      }
    }

    /// <summary>
    /// Detaches the tree, editor and grid from the current space and flushes the display queue
    /// between steps. Only then does it deactivate the old space and attach a freshly created one.
    /// AllowDeactivateDirty is set on the old space before deactivating it, as Form1_FormClosing
    /// also does.
    /// </summary>
    private void NewBlankModel(bool addAPackageAndDiag)
    {
      _ems.AllowDeactivateDirty = true;
      DisplayQueue.DisplayAll();
      modlrTree1.SetEcoSpace(null);
      _modelEditor.SetEcoSpace(null);
      propertyGrid1.SelectedObject = null;
      DisplayQueue.DisplayAll();

      ModlrLogic.NotifySpawnedToolWindowsToClose();

      DisplayQueue.DisplayAll();

      _ems.Active = false;
      _ems = ModlrLogic.CreateNewEmptyModel(addAPackageAndDiag, null);
      modlrTree1.SetEcoSpace(_ems);
      _modelEditor.SetEcoSpace(_ems);

      // The empty name leaves the title without a file and rewrites the recent list unchanged.
      UpdateHeaderInfo("");
    }

    private void ShowFirstDiag()
    {
      _modelEditor.ShowInitalDiagram();
    }

    /// <summary>
    /// Returns false when a save is still running or the user cancels. Yes starts a save that may
    /// still be pending on return, and No discards the changes.
    /// Cancelling the Save As that Yes opens counts as a cancel.
    /// </summary>
    private bool CheckAskSaveGoOn()
    {
      // A running save blocks the action whether or not the model is dirty.
      if (_savequeue>0)
      {
        MessageBox.Show("A save operation is still in progress - please wait a bit");
        return false;
      }
      if (GA.Singleton.IsDirty(GA.Singleton.GetCurrentEcoSpace()))
      {
        DialogResult dr = MessageBox.Show("Your current model has changes.\r\nSave?", "Warning", MessageBoxButtons.YesNoCancel);
        if (dr == DialogResult.Cancel)
          return false;

        if (dr == DialogResult.Yes)
        {
          Save();
          if (_file == UnsavedFile)
            return false;
        }
      }

      return true;
    }

    private void openToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (CheckAskSaveGoOn())
      {
        OpenFileDialog fd = new OpenFileDialog();
        fd.AddExtension = true;
        fd.DefaultExt = ".modlr";
        fd.Filter = filterstring;
        if (fd.ShowDialog() == DialogResult.OK)
        {
          FileLoad(fd.FileName);
        }
      }
    }

    private void FileLoad(string aFileName)
    {
       FileLoad(aFileName, false);
       // In MockoType mode every load through this overload also shows the start panel.
       if (ModlrLogic.IsMockoTypeMode())
       {
          ModlrLogic.ShowMDrivenStartPanel(true);
          GA.Singleton.CreateSaveCheckpointBlock();
       }
    }

    /// <summary>
    /// A .modlr model watches only *.modlr. Any other model watches the set of related file types
    /// it is spread over. The watch covers the whole directory, so any matching file there raises
    /// w_Changed, not just the model file itself.
    /// </summary>
    private void WatchFile(string aFileName)
    {
      if (aFileName == UnsavedFile)
        return;
      List<string> Filters = new List<string>();
      if (Path.GetExtension(aFileName).ToLower() == ".modlr")
        Filters.Add("*.modlr");
      else
      {
        Filters.Add("*.ecomdl");
        Filters.Add("*.spans");
        Filters.Add("*.actions");
        Filters.Add("*.ecodiag");
        Filters.Add("*.ecopkg");
      }

      // Old watchers are unhooked and disposed so a previously opened directory stops triggering reloads.
      foreach (var item in watchers)
      {
          item.Changed-= w_Changed;
          item.Dispose();
      }
      watchers.Clear();
      foreach (var fli in Filters)
      {
        FileSystemWatcher w = new FileSystemWatcher();
        w.Filter = fli;
        w.Changed += w_Changed;
        w.Path = Path.GetDirectoryName(aFileName);
        watchers.Add(w);
        w.EnableRaisingEvents = true;
      }
    }

    /// <summary>
    /// Runs on a watcher thread. It is ignored while a save or a model open is in progress. It is
    /// also debounced: with the last save at t=0, an event at t=3s is dropped, while one at t=6s is
    /// accepted and restarts the 5-second window. Send blocks the watcher thread until the UI
    /// thread has handled the reload request.
    /// </summary>
    void w_Changed(object sender, FileSystemEventArgs e)
    {
      if (_savequeue>0 || _inFileDownload>0)
        return;
      if (DateTime.Now.Subtract(_lastSaveTime) > TimeSpan.FromSeconds(5))
      {
        _lastSaveTime = DateTime.Now;
        _main.Send((state) =>
        {
          // Checked again on the UI thread, because the state may have changed while the call was
          // being marshalled.
          if (_inFileDownload > 0 || _file == UnsavedFile)
            return;
          if (!_alreadyInReloadAsk)
          {
            _alreadyInReloadAsk = true;
            try
            {
                // The editor receives the reload as an action and decides when to run it.
                _modelEditor.FlagCurrentModelAsMustReload(()=> { FileLoad(_file); });
            }
            finally
            {
              _alreadyInReloadAsk = false;
            }
          }
        }, null);
      }
    }

    private void FileLoad(string aFileName, bool skipUpdateHeader)
    {
      // Must be called on the UI thread, since w_Changed later posts to this context.
      _main = SynchronizationContext.Current;
      try
      {
        // Set before loading so the catch block can reset it to the marker if the read fails.
        _file = aFileName;
        var start = DateTime.Now;
        // Passes false because the file supplies its own packages and diagrams.
        NewBlankModel(false);

        // Only .ecomdl uses the multi-file handler. Any other extension is read as a .modlr file.
        if (Path.GetExtension(_file).ToLower() == ".ecomdl")
        {
          EcoMdlHandlerBase mdlhb = new EcoMdlHandlerBase(_ems);
          mdlhb.Load(_file, false,false);
        }
        else
        {
          ModlrFileHandler.LoadModlrFile(_ems, _file, false, true, "");
        }
        if (!skipUpdateHeader) UpdateHeaderInfo(_file);

        GA.Singleton.CreateSaveCheckpointBlock();

        toolStripStatusLabelFileLoadTime.Text = "Load time in seconds " + (DateTime.Now - start).TotalSeconds.ToString();
        WatchFile(_file);

        ShowFirstDiag();
      }
      catch (Exception e)
      {
        // A failed load leaves the empty model from NewBlankModel in place and keeps the previous
        // watchers.
        _file = UnsavedFile;
        MessageBox.Show(e.Message);
      }
    }

    private void saveToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (_file == UnsavedFile)
      {
        // Keeps the cloud identifiers when the first save of a new model has to ask for a path.
        _keepCloudInfo = true;
        saveAsToolStripMenuItem_Click(null, null);
        _keepCloudInfo = false;
      }
      else
        Save();
    }

    /// <summary>
    /// Starts an asynchronous save. The name and start time are captured because the completion
    /// callbacks can run after _file has changed. The status bar shows, for example, "Save in
    /// progress C:\m.modlr...1".
    /// </summary>
    void Save()
    {
      if (_file == UnsavedFile)
      {
        saveAsToolStripMenuItem_Click(null, null);
      }
      else
      {
        try
        {
          _lastSaveTime = DateTime.Now;
          string nameAtStartOfSave=_file;
          var timeAtStartOfSave = _lastSaveTime;
          _savequeue++;
          toolStripStatusLabelFileLoadTime.Text="Save in progress "+ nameAtStartOfSave+"..."+_savequeue.ToString();
          Action acs = () =>
            {
              GA.Singleton.CreateSaveCheckpointBlock();
              toolStripStatusLabelFileLoadTime.Text="Save of "+nameAtStartOfSave+" time in seconds "+(DateTime.Now-timeAtStartOfSave).TotalSeconds.ToString();
              // The title and recent list are updated only if the same file is still the current
              // one.
              if (_file==nameAtStartOfSave)
              UpdateHeaderInfo(nameAtStartOfSave);
              _lastSaveTime=DateTime.Now;
              // Reset to 0, so the first completion clears the counter for every pending save.
              _savequeue=0;
              if (_ThisWasSaveAs)
              {
                // After a Save As, the completion reloads the saved file so the editor works on
                // the new path.
                FileLoad(nameAtStartOfSave);
              }
            };
          Action acf = () => 
            {
              toolStripStatusLabelFileLoadTime.Text="Save of "+nameAtStartOfSave+" failed ";
              _savequeue=0;
            };
          if (Path.GetExtension(_file).ToLower() == ".ecomdl")
          {
            EcoMdlHandlerBase mdlhb = new EcoMdlHandlerBase(_ems);
            mdlhb.Save(_file, acs ,acf, true, true);
          }
          else
          {
            ModlrFileHandler.SaveModlrFile(_ems, _file, false, true, true, acs,acf);
          }
        }
        catch (Exception ex)
        {
          _savequeue = 0;
          if (ex is UnauthorizedAccessException)
          {
            MessageBox.Show(ex.Message + "\r\nIs the file write protected?", "Warning Not able to save");
          }
          else
            MessageBox.Show("Unable to write file \r\n" + ex.Message, "Warning Not able to save");
        }
      }
    }

    private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SaveAs(false);
    }

    /// <summary>
    /// The dialog is pre-filled with the current path. Cloud identifiers are cleared unless
    /// _keepCloudInfo is set, and stored file checksums are always cleared. The Merge variant also
    /// changes element ids before saving. Afterwards the watchers move to the new file's directory.
    /// </summary>
    void SaveAs(bool withNewIdenties)
    {
      SaveFileDialog fd = new SaveFileDialog();
      fd.AddExtension = true;
      fd.DefaultExt = ".modlr";
      fd.Filter = filterstring;
      if (_file != UnsavedFile)
        fd.FileName = _file;
      if (fd.ShowDialog() == DialogResult.OK)
      {
        _file = fd.FileName;
        if (!_keepCloudInfo)
          ModlrLogic.SetAppCompleteCloudGuid("", "");
        ModlrFileChecksumBase.ClearFileCheckSums();
        if (withNewIdenties)
        {
          ModlrLogic.ChangeIdsToAvoidMergeIssues();
        }
         // The try/finally resets the flag even if Save throws.
         _ThisWasSaveAs = true;
         try
         {
            Save();
         }
         finally
         {
           _ThisWasSaveAs = false;
         } 
        WatchFile(_file);
      }
    }

    private void saveAsForMergenewIdsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SaveAs(true);
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Locales are saved on every close attempt. Close is cancelled up front, so that cancelling
    /// the save prompt or having a save still running keeps the window open. Only a confirmed close
    /// deactivates the space.
    /// </summary>
    private void Form1_FormClosing(object sender, FormClosingEventArgs e)
    {
      TurnkeyConnectStuff.SaveTurnkeyLocales();

      if (GA.Singleton.GetCurrentEcoSpace() == null)
        return;

      e.Cancel = true;

      if (CheckAskSaveGoOn())
      {
        e.Cancel = _savequeue>0;
      }

      if (!e.Cancel)
      {
        GA.Singleton.GetCurrentEcoSpace().AllowDeactivateDirty = true;
        GA.Singleton.GetCurrentEcoSpace().Active = false;
      }
    }

    private void undoToolStripMenuItem_Click(object sender, EventArgs e)
    {
      GA.Singleton.Undo();
    }

    private void redoToolStripMenuItem_Click(object sender, EventArgs e)
    {
      GA.Singleton.Redo();
    }

    /// <summary>
    /// Descends through split containers and container controls to the focused leaf control.
    /// ModelEditor is tested before ContainerControl, so the descent stops at the editor rather
    /// than entering its children. A null active control resolves to null.
    /// </summary>
    Control ResolveToActiveControl(Control c)
    {
      if (c is SplitContainer)
      {
        return ResolveToActiveControl((c as SplitContainer).ActiveControl);
      }
      else if (c is ModelEditor)
      {
        return c;
      }
      else if (c is ContainerControl)
      {
        return ResolveToActiveControl((c as ContainerControl).ActiveControl);
      }
      return c;
    }

    private void copyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Control c = ResolveToActiveControl(ActiveControl);
        if (c is ModelEditor)
        {
          (c as ModelEditor).CopySelectedContent();
          return;
        }

        else if (c is PlexityHide.GTP.Grid)
        {
          while (c.Parent != null)
          {
            if (c.Parent is ModlrTree)
            {
              (c.Parent as ModlrTree).CopySelected();
              break;
            }
            c = c.Parent;
          }
        }
        else if (c != null)
        {
          // Any other control has its whole Text copied, but only when that text is not empty.
          if (c.Text != "")
            Clipboard.SetData(DataFormats.StringFormat, c.Text);
        }
      }
      catch (Exception ex)
      {
        Eco.Modlr.ModelEditor.ExceptionDialog.Show(ex);
      }
    }

    private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        Control c = ResolveToActiveControl(ActiveControl);
        if (c is ModelEditor)
        {
          (c as ModelEditor).PasteClipBoardContent();
          return;
        }
        else if (c is PlexityHide.GTP.Grid)
        {
          while (c.Parent != null)
          {
            if (c.Parent is ModlrTree)
            {
              (c.Parent as ModlrTree).PasteFromClipboard();
              break;
            }
            c = c.Parent;
          }
        }
        else if (c != null)
        {
          // The clipboard text replaces the control's entire Text. Nothing happens when the
          // clipboard holds no text.
          string txt = (string)Clipboard.GetData(DataFormats.StringFormat);
          if (txt != null)
            c.Text = txt;
        }
      }
      catch (Exception ex)
      {
        Eco.Modlr.ModelEditor.ExceptionDialog.Show(ex);
      }

    }

    private void printToolStripMenuItem_Click(object sender, EventArgs e)
    {
      _modelEditor.Print();
    }

    static void NotifyDocumentationWin(object data)
    {
      NoteEditorWin.NotifyEditorWinIfOpen(data);
    }

    private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
    {
      HandleNewVersionDetection.CheckForUpdate(true);
    }

    private void enterLicenseToolStripMenuItem_Click(object sender, EventArgs e)
    {
      NaggerLogic.EnterLicense();
    }

    private void aboutGaffrToolStripMenuItem_Click(object sender, EventArgs e)
    {
      new GaffrAboutBox().ShowDialog();
    }

    /// <summary>
    /// Commits any open undo transaction before asking whether to save. _inFileDownload stays
    /// raised until the load finishes, so that watcher events fired meanwhile are ignored.
    /// </summary>
    void ModlrLogic_OnOpenModel(object sender, OnOpenModelArgs e)
    {
      if (GA.Singleton.GetCurrentEcoSpace() != null)
      {
        IUndoService us = GA.Singleton.GetCurrentEcoSpace().GetEcoService<IUndoService>();
        if (us.IsInTransaction)
          us.CommitTransaction();
      }
      try
      {
        _inFileDownload++;
        if (CheckAskSaveGoOn())
        {
          FileLoad(e.Filename, false);
          // Assigned after FileLoad returns, including when FileLoad reset it after a failed read.
          _file = e.Filename;
        }
      }
      finally
      {
          _inFileDownload--;
      }
    }

    /// <summary>
    /// Counts model opens in progress. w_Changed ignores all events while it is above zero.
    /// </summary>
    int _inFileDownload;

    /// <summary>
    /// Sentinel compared with _file to mean "no backing file". It is never used as a real path.
    /// </summary>
    const string UnsavedFile = "dummy";

    private void showCurrentModelDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // The existence check means the unsaved marker never opens a folder.
      if (File.Exists(_file))
      {
        System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(_file));
      }
    }

    private void openMergeAddModlrToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Unlike Open, this does not ask to save first, because the chosen file is merged into the
      // current space.
      OpenFileDialog fd = new OpenFileDialog();
      fd.AddExtension = true;
      fd.DefaultExt = ".modlr";
      fd.Filter = filterstring;
      if (fd.ShowDialog() == DialogResult.OK)
      {
        ModlrFileHandler.MergeModlrFileAndClean(_ems, fd.FileName);
      }
    }

    private void exampleModelsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        Process.Start("https://docs.example/index.php/Model_Examples");
    }

    private void mockoTypeModeToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
    {
      UpdateMocktypeMode((sender as ToolStripMenuItem).Checked);
    }

    /// <summary>
    /// The editor and tree are told the mode as read back from ModlrLogic. The menu check is set
    /// only when it differs, so CheckStateChanged does not fire again and loop.
    /// </summary>
    void UpdateMocktypeMode(bool yes)
    {
      ModlrLogic.MockoTypeMode(yes);
      _modelEditor.UpdateToolButtonsBasedOnMockotype(ModlrLogic.IsMockoTypeMode());
      modlrTree1.UpdateBasedOnMockoType(ModlrLogic.IsMockoTypeMode());
      if (mockoTypeModeToolStripMenuItem.Checked != yes) mockoTypeModeToolStripMenuItem.Checked = yes;
    }

    private void findToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ModlrLogic.GenericFindInWindowControl_ShiftCtrlFindBringUpSearchDialog(_modelEditor, EventArgs.Empty);
    }

    private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {

    }

    private void openModelLayer_Click(object sender, EventArgs e)
    {
    }

    private void openNewMetaModelForPluginsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (CheckAskSaveGoOn())
      {
        _file = UnsavedFile;
        ModlrLogic.SetAppCompleteCloudGuid("", "");
        NewBlankModel(true);
        // Builds a blank model and then loads into it the model contained in the assembly that
        // defines the space type.
        ModlrLogic.LoadModelFromAssembly(GA.Singleton.GetCurrentEcoSpace(), typeof(ModlrExtendedModelLayer.EcoModelLayerSpace_WithDiagrams).Assembly);
        ModlrLogic.ShowMDrivenStartPanel(true);

        GA.Singleton.CreateSaveCheckpointBlock();
      }
    }

    private void showPluginDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
    {
      string folderpath = Eco.Modlr.ModelEditor.Logic.PluginInfrastructure.GetPlugInsDirectory();
      if (!Directory.Exists(folderpath))
      {
        // The folder is created if missing, so that opening it always succeeds.
        Directory.CreateDirectory(folderpath);
      }
      Process.Start(folderpath);
    }

    private void reloadPluginsFromDiskToolStripMenuItem_Click(object sender, EventArgs e)
    {
      GA.Singleton.ExpandPluginsRefresh();
    }

    private IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the outer splitter, whose left panel gets the model editor in Form1_Load and whose
    /// right panel holds an inner splitter with the tree above the property grid. It also builds
    /// the File, Edit and Help menus, the status label used for load and save times, and the Load,
    /// Shown and FormClosing handlers.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
      this.splitContainer1 = new SplitContainer();
      this.splitContainer2 = new SplitContainer();
      this.propertyGrid1 = new PropertyGrid();
      this.menuStrip1 = new MenuStrip();
      this.fileToolStripMenuItem = new ToolStripMenuItem();
      this.newToolStripMenuItem = new ToolStripMenuItem();
      this.openToolStripMenuItem = new ToolStripMenuItem();
      this.openMergeAddModlrToolStripMenuItem = new ToolStripMenuItem();
      this.showCurrentModelDirectoryToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator6 = new ToolStripSeparator();
      this.pluginsToolStripMenuItem = new ToolStripMenuItem();
      this.openNewMetaModelForPluginsToolStripMenuItem = new ToolStripMenuItem();
      this.showPluginDirectoryToolStripMenuItem = new ToolStripMenuItem();
      this.reloadPluginsFromDiskToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator5 = new ToolStripSeparator();
      this.saveToolStripMenuItem = new ToolStripMenuItem();
      this.saveAsToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator2 = new ToolStripSeparator();
      this.printToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator7 = new ToolStripSeparator();
      this.miRecentFiles = new ToolStripMenuItem();
      this.toolStripSeparator3 = new ToolStripSeparator();
      this.exitToolStripMenuItem = new ToolStripMenuItem();
      this.editToolStripMenuItem = new ToolStripMenuItem();
      this.undoToolStripMenuItem = new ToolStripMenuItem();
      this.redoToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator8 = new ToolStripSeparator();
      this.cutToolStripMenuItem = new ToolStripMenuItem();
      this.copyToolStripMenuItem = new ToolStripMenuItem();
      this.pasteToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.deleteToolStripMenuItem = new ToolStripMenuItem();
      this.toolStripSeparator4 = new ToolStripSeparator();
      this.findToolStripMenuItem = new ToolStripMenuItem();
      this.helpToolStripMenuItem = new ToolStripMenuItem();
      this.aboutGaffrToolStripMenuItem = new ToolStripMenuItem();
      this.checkForUpdatesToolStripMenuItem = new ToolStripMenuItem();
      this.enterLicenseToolStripMenuItem = new ToolStripMenuItem();
      this.exampleModelsToolStripMenuItem = new ToolStripMenuItem();
      this.mockoTypeModeToolStripMenuItem = new ToolStripMenuItem();
      this.statusStrip1 = new StatusStrip();
      this.toolStripStatusLabelFileLoadTime = new ToolStripStatusLabel();
      this.saveAsForMergenewIdsToolStripMenuItem = new ToolStripMenuItem();
      this.modlrTree1 = new ModlrTree();
      ((ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((ISupportInitialize)(this.splitContainer2)).BeginInit();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      this.menuStrip1.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.splitContainer1.Location = new Point(0, 24);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
      this.splitContainer1.Size = new Size(1064, 609);
      this.splitContainer1.SplitterDistance = 756;
      this.splitContainer1.TabIndex = 4;
      // 
      // splitContainer2
      // 
      this.splitContainer2.Dock = DockStyle.Fill;
      this.splitContainer2.Location = new Point(0, 0);
      this.splitContainer2.Name = "splitContainer2";
      this.splitContainer2.Orientation = Orientation.Horizontal;
      this.splitContainer2.Panel1.Controls.Add(this.modlrTree1);
      this.splitContainer2.Panel2.Controls.Add(this.propertyGrid1);
      this.splitContainer2.Size = new Size(304, 609);
      this.splitContainer2.SplitterDistance = 302;
      this.splitContainer2.TabIndex = 0;
      // 
      // propertyGrid1
      // 
      this.propertyGrid1.CategoryForeColor = Color.FromArgb(64, 64, 64);
      this.propertyGrid1.CommandsForeColor = Color.FromArgb(64, 64, 64);
      this.propertyGrid1.Dock = DockStyle.Fill;
      this.propertyGrid1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
      this.propertyGrid1.HelpForeColor = Color.FromArgb(64, 64, 64);
      this.propertyGrid1.LineColor = SystemColors.ControlDark;
      this.propertyGrid1.Location = new Point(0, 0);
      this.propertyGrid1.Name = "propertyGrid1";
      this.propertyGrid1.Size = new Size(304, 303);
      this.propertyGrid1.TabIndex = 3;
      this.propertyGrid1.ViewForeColor = Color.FromArgb(64, 64, 64);
      // 
      // menuStrip1
      // 
      this.menuStrip1.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
      this.menuStrip1.Items.AddRange(new ToolStripItem[] {
        this.fileToolStripMenuItem,
        this.editToolStripMenuItem,
        this.helpToolStripMenuItem});
      this.menuStrip1.Location = new Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new Size(1064, 24);
      this.menuStrip1.TabIndex = 5;
      this.menuStrip1.Text = "menuStrip1";
      this.menuStrip1.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
      // 
      // fileToolStripMenuItem
      // 
      this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.newToolStripMenuItem,
        this.openToolStripMenuItem,
        this.openMergeAddModlrToolStripMenuItem,
        this.showCurrentModelDirectoryToolStripMenuItem,
        this.toolStripSeparator6,
        this.pluginsToolStripMenuItem,
        this.toolStripSeparator5,
        this.saveToolStripMenuItem,
        this.saveAsToolStripMenuItem,
        this.saveAsForMergenewIdsToolStripMenuItem,
        this.toolStripSeparator2,
        this.printToolStripMenuItem,
        this.toolStripSeparator7,
        this.miRecentFiles,
        this.toolStripSeparator3,
        this.exitToolStripMenuItem});
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Size = new Size(37, 20);
      this.fileToolStripMenuItem.Text = "File";
      // 
      // newToolStripMenuItem
      // 
      this.newToolStripMenuItem.Name = "newToolStripMenuItem";
      this.newToolStripMenuItem.Size = new Size(231, 22);
      this.newToolStripMenuItem.Text = "New";
      this.newToolStripMenuItem.Click += new EventHandler(this.newToolStripMenuItem_Click);
      // 
      // openToolStripMenuItem
      // 
      this.openToolStripMenuItem.Name = "openToolStripMenuItem";
      this.openToolStripMenuItem.Size = new Size(231, 22);
      this.openToolStripMenuItem.Text = "Open...";
      this.openToolStripMenuItem.Click += new EventHandler(this.openToolStripMenuItem_Click);
      // 
      // openMergeAddModlrToolStripMenuItem
      // 
      this.openMergeAddModlrToolStripMenuItem.Name = "openMergeAddModlrToolStripMenuItem";
      this.openMergeAddModlrToolStripMenuItem.Size = new Size(231, 22);
      this.openMergeAddModlrToolStripMenuItem.Text = "Open - Merge add Modlr...";
      this.openMergeAddModlrToolStripMenuItem.Click += new EventHandler(this.openMergeAddModlrToolStripMenuItem_Click);
      // 
      // showCurrentModelDirectoryToolStripMenuItem
      // 
      this.showCurrentModelDirectoryToolStripMenuItem.Name = "showCurrentModelDirectoryToolStripMenuItem";
      this.showCurrentModelDirectoryToolStripMenuItem.Size = new Size(231, 22);
      this.showCurrentModelDirectoryToolStripMenuItem.Text = "Show current model directory";
      this.showCurrentModelDirectoryToolStripMenuItem.Click += new EventHandler(this.showCurrentModelDirectoryToolStripMenuItem_Click);
      // 
      // toolStripSeparator6
      // 
      this.toolStripSeparator6.Name = "toolStripSeparator6";
      this.toolStripSeparator6.Size = new Size(228, 6);
      // 
      // pluginsToolStripMenuItem
      // 
      this.pluginsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.openNewMetaModelForPluginsToolStripMenuItem,
        this.showPluginDirectoryToolStripMenuItem,
        this.reloadPluginsFromDiskToolStripMenuItem});
      this.pluginsToolStripMenuItem.Name = "pluginsToolStripMenuItem";
      this.pluginsToolStripMenuItem.Size = new Size(231, 22);
      this.pluginsToolStripMenuItem.Text = "Plugins";
      // 
      // openNewMetaModelForPluginsToolStripMenuItem
      // 
      this.openNewMetaModelForPluginsToolStripMenuItem.Name = "openNewMetaModelForPluginsToolStripMenuItem";
      this.openNewMetaModelForPluginsToolStripMenuItem.Size = new Size(255, 22);
      this.openNewMetaModelForPluginsToolStripMenuItem.Text = "Open new meta model for plugins";
      this.openNewMetaModelForPluginsToolStripMenuItem.Click += new EventHandler(this.openNewMetaModelForPluginsToolStripMenuItem_Click);
      // 
      // showPluginDirectoryToolStripMenuItem
      // 
      this.showPluginDirectoryToolStripMenuItem.Name = "showPluginDirectoryToolStripMenuItem";
      this.showPluginDirectoryToolStripMenuItem.Size = new Size(255, 22);
      this.showPluginDirectoryToolStripMenuItem.Text = "Show plugin directory";
      this.showPluginDirectoryToolStripMenuItem.Click += new EventHandler(this.showPluginDirectoryToolStripMenuItem_Click);
      // 
      // reloadPluginsFromDiskToolStripMenuItem
      // 
      this.reloadPluginsFromDiskToolStripMenuItem.Name = "reloadPluginsFromDiskToolStripMenuItem";
      this.reloadPluginsFromDiskToolStripMenuItem.Size = new Size(255, 22);
      this.reloadPluginsFromDiskToolStripMenuItem.Text = "Reload plugins from disk";
      this.reloadPluginsFromDiskToolStripMenuItem.Click += new EventHandler(this.reloadPluginsFromDiskToolStripMenuItem_Click);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      this.toolStripSeparator5.Size = new Size(228, 6);
      // 
      // saveToolStripMenuItem
      // 
      this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
      this.saveToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
      this.saveToolStripMenuItem.Size = new Size(231, 22);
      this.saveToolStripMenuItem.Text = "Save";
      this.saveToolStripMenuItem.Click += new EventHandler(this.saveToolStripMenuItem_Click);
      // 
      // saveAsToolStripMenuItem
      // 
      this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
      this.saveAsToolStripMenuItem.Size = new Size(231, 22);
      this.saveAsToolStripMenuItem.Text = "Save as...";
      this.saveAsToolStripMenuItem.Click += new EventHandler(this.saveAsToolStripMenuItem_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new Size(228, 6);
      // 
      // printToolStripMenuItem
      // 
      this.printToolStripMenuItem.Name = "printToolStripMenuItem";
      this.printToolStripMenuItem.Size = new Size(231, 22);
      this.printToolStripMenuItem.Text = "Print...";
      this.printToolStripMenuItem.Click += new EventHandler(this.printToolStripMenuItem_Click);
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      this.toolStripSeparator7.Size = new Size(228, 6);
      // 
      // miRecentFiles
      // 
      this.miRecentFiles.Name = "miRecentFiles";
      this.miRecentFiles.Size = new Size(231, 22);
      this.miRecentFiles.Text = "Recent files";
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new Size(228, 6);
      // 
      // exitToolStripMenuItem
      // 
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Size = new Size(231, 22);
      this.exitToolStripMenuItem.Text = "Exit";
      this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
      // 
      // editToolStripMenuItem
      // 
      this.editToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.undoToolStripMenuItem,
        this.redoToolStripMenuItem,
        this.toolStripSeparator8,
        this.cutToolStripMenuItem,
        this.copyToolStripMenuItem,
        this.pasteToolStripMenuItem,
        this.toolStripSeparator1,
        this.deleteToolStripMenuItem,
        this.toolStripSeparator4,
        this.findToolStripMenuItem});
      this.editToolStripMenuItem.Name = "editToolStripMenuItem";
      this.editToolStripMenuItem.Size = new Size(39, 20);
      this.editToolStripMenuItem.Text = "Edit";
      // 
      // undoToolStripMenuItem
      // 
      this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
      this.undoToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Z;
      this.undoToolStripMenuItem.Size = new Size(178, 22);
      this.undoToolStripMenuItem.Text = "Undo";
      this.undoToolStripMenuItem.Click += new EventHandler(this.undoToolStripMenuItem_Click);
      // 
      // redoToolStripMenuItem
      // 
      this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
      this.redoToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Y;
      this.redoToolStripMenuItem.Size = new Size(178, 22);
      this.redoToolStripMenuItem.Text = "Redo";
      this.redoToolStripMenuItem.Click += new EventHandler(this.redoToolStripMenuItem_Click);
      // 
      // toolStripSeparator8
      // 
      this.toolStripSeparator8.Name = "toolStripSeparator8";
      this.toolStripSeparator8.Size = new Size(175, 6);
      // 
      // cutToolStripMenuItem
      // 
      this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
      this.cutToolStripMenuItem.Size = new Size(178, 22);
      this.cutToolStripMenuItem.Text = "Cut";
      // 
      // copyToolStripMenuItem
      // 
      this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
      this.copyToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.C;
      this.copyToolStripMenuItem.Size = new Size(178, 22);
      this.copyToolStripMenuItem.Text = "Copy";
      this.copyToolStripMenuItem.Click += new EventHandler(this.copyToolStripMenuItem_Click);
      // 
      // pasteToolStripMenuItem
      // 
      this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
      this.pasteToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.V;
      this.pasteToolStripMenuItem.Size = new Size(178, 22);
      this.pasteToolStripMenuItem.Text = "Paste";
      this.pasteToolStripMenuItem.Click += new EventHandler(this.pasteToolStripMenuItem_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new Size(175, 6);
      // 
      // deleteToolStripMenuItem
      // 
      this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
      this.deleteToolStripMenuItem.Size = new Size(178, 22);
      this.deleteToolStripMenuItem.Text = "Delete";
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new Size(175, 6);
      // 
      // findToolStripMenuItem
      // 
      this.findToolStripMenuItem.Name = "findToolStripMenuItem";
      this.findToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Shift | Keys.F;
      this.findToolStripMenuItem.Size = new Size(178, 22);
      this.findToolStripMenuItem.Text = "Find...";
      this.findToolStripMenuItem.Click += new EventHandler(this.findToolStripMenuItem_Click);
      // 
      // helpToolStripMenuItem
      // 
      this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
        this.aboutGaffrToolStripMenuItem,
        this.checkForUpdatesToolStripMenuItem,
        this.enterLicenseToolStripMenuItem,
        this.exampleModelsToolStripMenuItem,
        this.mockoTypeModeToolStripMenuItem});
      this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      this.helpToolStripMenuItem.Size = new Size(44, 20);
      this.helpToolStripMenuItem.Text = "Help";
      // 
      // aboutGaffrToolStripMenuItem
      // 
      this.aboutGaffrToolStripMenuItem.Name = "aboutGaffrToolStripMenuItem";
      this.aboutGaffrToolStripMenuItem.Size = new Size(201, 22);
      this.aboutGaffrToolStripMenuItem.Text = "About MDrivenDesigner";
      this.aboutGaffrToolStripMenuItem.Click += new EventHandler(this.aboutGaffrToolStripMenuItem_Click);
      // 
      // checkForUpdatesToolStripMenuItem
      // 
      this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
      this.checkForUpdatesToolStripMenuItem.Size = new Size(201, 22);
      this.checkForUpdatesToolStripMenuItem.Text = "Check for Updates";
      this.checkForUpdatesToolStripMenuItem.Click += new EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
      // 
      // enterLicenseToolStripMenuItem
      // 
      this.enterLicenseToolStripMenuItem.Name = "enterLicenseToolStripMenuItem";
      this.enterLicenseToolStripMenuItem.Size = new Size(201, 22);
      this.enterLicenseToolStripMenuItem.Text = "Enter license";
      this.enterLicenseToolStripMenuItem.Click += new EventHandler(this.enterLicenseToolStripMenuItem_Click);
      // 
      // exampleModelsToolStripMenuItem
      // 
      this.exampleModelsToolStripMenuItem.Name = "exampleModelsToolStripMenuItem";
      this.exampleModelsToolStripMenuItem.Size = new Size(201, 22);
      this.exampleModelsToolStripMenuItem.Text = "Example Models...";
      this.exampleModelsToolStripMenuItem.Click += new EventHandler(this.exampleModelsToolStripMenuItem_Click);
      // 
      // mockoTypeModeToolStripMenuItem
      // 
      this.mockoTypeModeToolStripMenuItem.CheckOnClick = true;
      this.mockoTypeModeToolStripMenuItem.Name = "mockoTypeModeToolStripMenuItem";
      this.mockoTypeModeToolStripMenuItem.Size = new Size(201, 22);
      this.mockoTypeModeToolStripMenuItem.Text = "MockoType Mode";
      this.mockoTypeModeToolStripMenuItem.CheckStateChanged += new EventHandler(this.mockoTypeModeToolStripMenuItem_CheckStateChanged);
      // 
      // statusStrip1
      // 
      this.statusStrip1.Items.AddRange(new ToolStripItem[] {
        this.toolStripStatusLabelFileLoadTime});
      this.statusStrip1.Location = new Point(0, 633);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.RenderMode = ToolStripRenderMode.Professional;
      this.statusStrip1.Size = new Size(1064, 22);
      this.statusStrip1.TabIndex = 6;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // toolStripStatusLabelFileLoadTime
      // 
      this.toolStripStatusLabelFileLoadTime.Name = "toolStripStatusLabelFileLoadTime";
      this.toolStripStatusLabelFileLoadTime.Size = new Size(0, 17);
      // 
      // saveAsForMergenewIdsToolStripMenuItem
      // 
      this.saveAsForMergenewIdsToolStripMenuItem.Name = "saveAsForMergenewIdsToolStripMenuItem";
      this.saveAsForMergenewIdsToolStripMenuItem.Size = new Size(231, 22);
      this.saveAsForMergenewIdsToolStripMenuItem.Text = "Save as for Merge(new ids)...";
      this.saveAsForMergenewIdsToolStripMenuItem.Click += new EventHandler(this.saveAsForMergenewIdsToolStripMenuItem_Click);
      // 
      // modlrTree1
      // 
      this.modlrTree1.Dock = DockStyle.Fill;
      this.modlrTree1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
      this.modlrTree1.Location = new Point(0, 0);
      this.modlrTree1.Name = "modlrTree1";
      this.modlrTree1.Size = new Size(304, 302);
      this.modlrTree1.TabIndex = 2;
      // 
      // Form1
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(1064, 655);
      this.Controls.Add(this.statusStrip1);
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.menuStrip1);
      this.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
      this.Icon = (Icon)resources.GetObject("$this.Icon");
      this.Name = "Form1";
      this.Text = "MDriven Designer";
      this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
      this.Load += new EventHandler(this.Form1_Load);
      this.Shown += new EventHandler(this.Form1_Shown);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel2.ResumeLayout(false);
      ((ISupportInitialize)(this.splitContainer2)).EndInit();
      this.splitContainer2.ResumeLayout(false);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private SplitContainer splitContainer1;
    private SplitContainer splitContainer2;
    /// <summary>
    /// Its selection and invalidate events are wired in Form1_Load, and it is detached and
    /// reattached in NewBlankModel.
    /// </summary>
    private ModlrTree modlrTree1;
    private PropertyGrid propertyGrid1;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem newToolStripMenuItem;
    private ToolStripMenuItem openToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator6;
    private ToolStripMenuItem saveToolStripMenuItem;
    private ToolStripMenuItem saveAsToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator7;
    private ToolStripMenuItem exitToolStripMenuItem;
    private ToolStripMenuItem helpToolStripMenuItem;
    private ToolStripMenuItem aboutGaffrToolStripMenuItem;
    private ToolStripMenuItem editToolStripMenuItem;
    private ToolStripMenuItem undoToolStripMenuItem;
    private ToolStripMenuItem redoToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator8;
    private ToolStripMenuItem cutToolStripMenuItem;
    private ToolStripMenuItem copyToolStripMenuItem;
    private ToolStripMenuItem pasteToolStripMenuItem;
    private ToolStripMenuItem deleteToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem printToolStripMenuItem;
    private ToolStripMenuItem checkForUpdatesToolStripMenuItem;
    private ToolStripMenuItem enterLicenseToolStripMenuItem;
    private StatusStrip statusStrip1;
    private ToolStripMenuItem miRecentFiles;
    private ToolStripSeparator toolStripSeparator3;
    /// <summary>
    /// Shows load times, save progress and save results. The asynchronous save callbacks update it
    /// as well.
    /// </summary>
    private ToolStripStatusLabel toolStripStatusLabelFileLoadTime;
    private ToolStripMenuItem showCurrentModelDirectoryToolStripMenuItem;
    private ToolStripMenuItem openMergeAddModlrToolStripMenuItem;
    private ToolStripMenuItem exampleModelsToolStripMenuItem;
    private ToolStripMenuItem mockoTypeModeToolStripMenuItem;
    private ToolStripMenuItem findToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator4;
    private ToolStripSeparator toolStripSeparator5;
    private ToolStripMenuItem pluginsToolStripMenuItem;
    private ToolStripMenuItem openNewMetaModelForPluginsToolStripMenuItem;
    private ToolStripMenuItem showPluginDirectoryToolStripMenuItem;
    private ToolStripMenuItem reloadPluginsFromDiskToolStripMenuItem;
    private ToolStripMenuItem saveAsForMergenewIdsToolStripMenuItem;
  }
}
