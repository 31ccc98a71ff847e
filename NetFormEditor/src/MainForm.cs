/*
 * Hosts a resource editor that shows a native resx file and its translation as two MDI child
 * windows, with a docked property window and a collapsible log panel. The constructor chooses the
 * mode. In standalone mode the user loads files from the menu. In embedded mode the command line
 * supplies a host window handle and file names, the form is shown modally over that host, and a
 * timer keeps it matched to the host's rectangle. LoadResxForm parses both files, rebuilds the
 * viewer and the editor, and wires the property window. In embedded mode each property change
 * rewrites the translated file through SaveResource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ResxReader20;

namespace NetFormEditor
{
	/// <summary>
	/// Main form for the visual resource file editor.
	/// </summary>
	public class MainForm : Form
	{
		private IContainer components;
		private MenuStrip menuMain;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem loadToolStripMenuItem;
		private ToolStripMenuItem saveToolStripMenuItem;
		private ToolStripMenuItem exitToolStripMenuItem;
		private OpenFileDialog dlgOpenFile;
		/// <summary>
		/// The designer enables this timer with a 5 ms interval; each tick copies the host window's
		/// rectangle onto this form.
		/// </summary>
		private System.Windows.Forms.Timer tmrResizeEmbedded;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem mnuTools;
		private ToolStripMenuItem OptionsToolStripMenuItem1;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStrip tbrMain;
		private ToolStripButton btnShowSourceWindow;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripButton btnShowTranslationWindow;
		private Panel pnlPropertyEditor;
		private Splitter splitterProperties;
		private Panel pnlLog;
		private Splitter splitterLog;
		private TextBox mmoMappingLog;
		private Panel panel1;
		private Button btnSendLog;
		private ToolStripMenuItem takeFormScreenshotToolStripMenuItem;
		private ToolStripMenuItem onlineHelpToolStripMenuItem;
		private SaveFileDialog dlgSaveFile;
		private ToolStripMenuItem testToolStripMenuItem1;
		private ToolStripDropDownButton btnTools;
		private ToolStripMenuItem optionsToolStripMenuItem;
		private ToolStripMenuItem takeFormScreenshotToolStripMenuItem1;
		private ToolStripMenuItem onlineHelpToolStripMenuItem1;
		private Button btnMaximizeMinimize;
		private Label lblEntriesAvailable;
		private ImageList imageList1;
		private ToolTip toolTip;

		/// <summary>
		/// childLeft and childTop hold the last position of whichever view was hidden, so the view
		/// shown next opens at the same spot.
		/// </summary>
		private int childLeft;
		private int childTop;
		/// <summary>
		/// Passed to both containers as OwnerHandle.
		/// </summary>
		private int formHandle;
		private ResxContainer frmEditor;
		private PropertyWindow frmProperties;
		private ResxContainer frmViewer;
		/// <summary>
		/// The host window handle from the command line, used as the dialog owner and polled by the
		/// resize timer.
		/// </summary>
		private int handle;
		/// <summary>
		/// The mapping log that ShowMapping builds up; LoadResxForm resets it to empty before each
		/// build.
		/// </summary>
		private string logText;
		private ResourceManager res;
		/// <summary>
		/// Set when the translated strings fail to load, and reported once the form has loaded.
		/// </summary>
		private bool showInvalidResourceFormatError;
		private bool standAlone;
		private WindowWrapper windowWrapper;

		/// <summary>
		/// One reader is shared with every PropertyWindow that InitContainer creates.
		/// </summary>
		private readonly TranslatedStringsReader stringsReader = new TranslatedStringsReader();
		/// <summary>
		/// Remembered so that the options dialog can offer to reload the same file.
		/// </summary>
		private string loadedResourceFileName = string.Empty;
		private string nativeResourceFileName = string.Empty;
		private string targetLanguage = string.Empty;
		private string translatedDataFileName = string.Empty;
		private string translatedPropertiesFileName = string.Empty;
		private string translatedResourceFileName = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="MainForm"/> class.
		/// </summary>
		/// <param name="args">The args.</param>
		public MainForm(string[] args)
		{
			// Registered first, so later unhandled exceptions in the domain are shown in a message
			// box.
			SetExceptionHandler();
			InitializeComponent();
			// Must come before StartupMinimizeLog, which reads the ExpandLog tooltip text from
			// this resource manager.
			CreateResourceManager();
			StartupMinimizeLog();
			CommandLine commandLine = new CommandLine(args);

			// ShowEmbedded ends in ShowDialog, so in embedded mode the constructor returns only
			// after the form closes; ShowStandAlone calls Show and returns at once.
			if (commandLine.HasRequiredParams())
				ShowEmbedded(commandLine);
			else
				ShowStandAlone();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// The layout is designer-generated, with texts and positions applied from the form's
		/// resources. Image 0 of imageList1 is the minimize icon and image 1 the maximize icon, as
		/// btnMaximizeMinimize expects. The form is a borderless MDI container until standalone
		/// mode makes it sizable.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			menuMain = new MenuStrip();
			fileToolStripMenuItem = new ToolStripMenuItem();
			loadToolStripMenuItem = new ToolStripMenuItem();
			saveToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			exitToolStripMenuItem = new ToolStripMenuItem();
			testToolStripMenuItem1 = new ToolStripMenuItem();
			mnuTools = new ToolStripMenuItem();
			OptionsToolStripMenuItem1 = new ToolStripMenuItem();
			takeFormScreenshotToolStripMenuItem = new ToolStripMenuItem();
			onlineHelpToolStripMenuItem = new ToolStripMenuItem();
			helpToolStripMenuItem = new ToolStripMenuItem();
			aboutToolStripMenuItem = new ToolStripMenuItem();
			dlgOpenFile = new OpenFileDialog();
			tmrResizeEmbedded = new System.Windows.Forms.Timer(components);
			tbrMain = new ToolStrip();
			btnShowSourceWindow = new ToolStripButton();
			toolStripSeparator2 = new ToolStripSeparator();
			btnShowTranslationWindow = new ToolStripButton();
			toolStripSeparator3 = new ToolStripSeparator();
			btnTools = new ToolStripDropDownButton();
			optionsToolStripMenuItem = new ToolStripMenuItem();
			takeFormScreenshotToolStripMenuItem1 = new ToolStripMenuItem();
			onlineHelpToolStripMenuItem1 = new ToolStripMenuItem();
			pnlPropertyEditor = new Panel();
			splitterProperties = new Splitter();
			pnlLog = new Panel();
			lblEntriesAvailable = new Label();
			btnMaximizeMinimize = new Button();
			imageList1 = new ImageList(components);
			mmoMappingLog = new TextBox();
			panel1 = new Panel();
			btnSendLog = new Button();
			splitterLog = new Splitter();
			dlgSaveFile = new SaveFileDialog();
			toolTip = new ToolTip(components);
			menuMain.SuspendLayout();
			tbrMain.SuspendLayout();
			pnlLog.SuspendLayout();
			panel1.SuspendLayout();
			SuspendLayout();
			// 
			// menuMain
			// 
			menuMain.Items.AddRange(new ToolStripItem[]
				{
					fileToolStripMenuItem,
					mnuTools,
					helpToolStripMenuItem
				});
			resources.ApplyResources(menuMain, "menuMain");
			menuMain.Name = "menuMain";
			menuMain.ItemClicked += menuMain_ItemClicked;
			// 
			// fileToolStripMenuItem
			// 
			fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
				{
					loadToolStripMenuItem,
					saveToolStripMenuItem,
					toolStripSeparator1,
					exitToolStripMenuItem,
					testToolStripMenuItem1
				});
			fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(fileToolStripMenuItem, "fileToolStripMenuItem");
			fileToolStripMenuItem.Click += fileToolStripMenuItem_Click;
			// 
			// loadToolStripMenuItem
			// 
			loadToolStripMenuItem.Name = "loadToolStripMenuItem";
			resources.ApplyResources(loadToolStripMenuItem, "loadToolStripMenuItem");
			loadToolStripMenuItem.Click += loadToolStripMenuItem_Click;
			// 
			// saveToolStripMenuItem
			// 
			saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			resources.ApplyResources(saveToolStripMenuItem, "saveToolStripMenuItem");
			saveToolStripMenuItem.Click += saveToolStripMenuItem_Click;
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			// 
			// exitToolStripMenuItem
			// 
			exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources(exitToolStripMenuItem, "exitToolStripMenuItem");
			exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
			// 
			// testToolStripMenuItem1
			// 
			testToolStripMenuItem1.Name = "testToolStripMenuItem1";
			resources.ApplyResources(testToolStripMenuItem1, "testToolStripMenuItem1");
			testToolStripMenuItem1.Click += testToolStripMenuItem1_Click;
			// 
			// mnuTools
			// 
			mnuTools.DisplayStyle = ToolStripItemDisplayStyle.Text;
			mnuTools.DropDownItems.AddRange(new ToolStripItem[]
				{
					OptionsToolStripMenuItem1,
					takeFormScreenshotToolStripMenuItem,
					onlineHelpToolStripMenuItem
				});
			mnuTools.Name = "mnuTools";
			resources.ApplyResources(mnuTools, "mnuTools");
			// 
			// OptionsToolStripMenuItem1
			// 
			OptionsToolStripMenuItem1.Name = "OptionsToolStripMenuItem1";
			resources.ApplyResources(OptionsToolStripMenuItem1, "OptionsToolStripMenuItem1");
			OptionsToolStripMenuItem1.Click += OptionsToolStripMenuItem1_Click;
			// 
			// takeFormScreenshotToolStripMenuItem
			// 
			takeFormScreenshotToolStripMenuItem.Name = "takeFormScreenshotToolStripMenuItem";
			resources.ApplyResources(takeFormScreenshotToolStripMenuItem, "takeFormScreenshotToolStripMenuItem");
			takeFormScreenshotToolStripMenuItem.Click += takeFormScreenshotToolStripMenuItem_Click;
			// 
			// onlineHelpToolStripMenuItem
			// 
			onlineHelpToolStripMenuItem.Name = "onlineHelpToolStripMenuItem";
			resources.ApplyResources(onlineHelpToolStripMenuItem, "onlineHelpToolStripMenuItem");
			onlineHelpToolStripMenuItem.Click += onlineHelpToolStripMenuItem_Click;
			// 
			// helpToolStripMenuItem
			// 
			helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
				{
					aboutToolStripMenuItem
				});
			helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources(helpToolStripMenuItem, "helpToolStripMenuItem");
			// 
			// aboutToolStripMenuItem
			// 
			aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			resources.ApplyResources(aboutToolStripMenuItem, "aboutToolStripMenuItem");
			aboutToolStripMenuItem.Click += aboutToolStripMenuItem_Click;
			// 
			// dlgOpenFile
			// 
			resources.ApplyResources(dlgOpenFile, "dlgOpenFile");
			// 
			// tmrResizeEmbedded
			// 
			tmrResizeEmbedded.Enabled = true;
			tmrResizeEmbedded.Interval = 5;
			tmrResizeEmbedded.Tick += tmrResizeEmbedded_Tick;
			// 
			// tbrMain
			// 
			tbrMain.Items.AddRange(new ToolStripItem[]
				{
					btnShowSourceWindow,
					toolStripSeparator2,
					btnShowTranslationWindow,
					toolStripSeparator3,
					btnTools
				});
			resources.ApplyResources(tbrMain, "tbrMain");
			tbrMain.Name = "tbrMain";
			// 
			// btnShowSourceWindow
			// 
			btnShowSourceWindow.CheckOnClick = true;
			btnShowSourceWindow.DisplayStyle = ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(btnShowSourceWindow, "btnShowSourceWindow");
			btnShowSourceWindow.Name = "btnShowSourceWindow";
			btnShowSourceWindow.Click += btnShowSourceWindow_Click;
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			// 
			// btnShowTranslationWindow
			// 
			btnShowTranslationWindow.CheckOnClick = true;
			btnShowTranslationWindow.DisplayStyle = ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(btnShowTranslationWindow, "btnShowTranslationWindow");
			btnShowTranslationWindow.Name = "btnShowTranslationWindow";
			btnShowTranslationWindow.Click += btnShowTranslationWindow_Click;
			// 
			// toolStripSeparator3
			// 
			toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
			// 
			// btnTools
			// 
			btnTools.DisplayStyle = ToolStripItemDisplayStyle.Text;
			btnTools.DropDownItems.AddRange(new ToolStripItem[]
				{
					optionsToolStripMenuItem,
					takeFormScreenshotToolStripMenuItem1,
					onlineHelpToolStripMenuItem1
				});
			resources.ApplyResources(btnTools, "btnTools");
			btnTools.Name = "btnTools";
			// 
			// optionsToolStripMenuItem
			// 
			optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			resources.ApplyResources(optionsToolStripMenuItem, "optionsToolStripMenuItem");
			optionsToolStripMenuItem.Click += optionsToolStripMenuItem_Click;
			// 
			// takeFormScreenshotToolStripMenuItem1
			// 
			takeFormScreenshotToolStripMenuItem1.Name = "takeFormScreenshotToolStripMenuItem1";
			resources.ApplyResources(takeFormScreenshotToolStripMenuItem1, "takeFormScreenshotToolStripMenuItem1");
			takeFormScreenshotToolStripMenuItem1.Click += takeFormScreenshotToolStripMenuItem1_Click;
			// 
			// onlineHelpToolStripMenuItem1
			// 
			onlineHelpToolStripMenuItem1.Name = "onlineHelpToolStripMenuItem1";
			resources.ApplyResources(onlineHelpToolStripMenuItem1, "onlineHelpToolStripMenuItem1");
			onlineHelpToolStripMenuItem1.Click += onlineHelpToolStripMenuItem1_Click;
			// 
			// pnlPropertyEditor
			// 
			resources.ApplyResources(pnlPropertyEditor, "pnlPropertyEditor");
			pnlPropertyEditor.Name = "pnlPropertyEditor";
			// 
			// splitterProperties
			// 
			resources.ApplyResources(splitterProperties, "splitterProperties");
			splitterProperties.Name = "splitterProperties";
			splitterProperties.TabStop = false;
			// 
			// pnlLog
			// 
			pnlLog.Controls.Add(lblEntriesAvailable);
			pnlLog.Controls.Add(btnMaximizeMinimize);
			pnlLog.Controls.Add(mmoMappingLog);
			pnlLog.Controls.Add(panel1);
			resources.ApplyResources(pnlLog, "pnlLog");
			pnlLog.Name = "pnlLog";
			// 
			// lblEntriesAvailable
			// 
			resources.ApplyResources(lblEntriesAvailable, "lblEntriesAvailable");
			lblEntriesAvailable.Name = "lblEntriesAvailable";
			// 
			// btnMaximizeMinimize
			// 
			resources.ApplyResources(btnMaximizeMinimize, "btnMaximizeMinimize");
			btnMaximizeMinimize.ImageList = imageList1;
			btnMaximizeMinimize.Name = "btnMaximizeMinimize";
			toolTip.SetToolTip(btnMaximizeMinimize, resources.GetString("btnMaximizeMinimize.ToolTip"));
			btnMaximizeMinimize.UseVisualStyleBackColor = true;
			btnMaximizeMinimize.Click += btnMaximizeMinimize_Click;
			// 
			// imageList1
			// 
			imageList1.ImageStream = (ImageListStreamer) resources.GetObject("imageList1.ImageStream");
			imageList1.TransparentColor = Color.Transparent;
			imageList1.Images.SetKeyName(0, "minimize.gif");
			imageList1.Images.SetKeyName(1, "maximize.gif");
			// 
			// mmoMappingLog
			// 
			resources.ApplyResources(mmoMappingLog, "mmoMappingLog");
			mmoMappingLog.BackColor = Color.White;
			mmoMappingLog.BorderStyle = BorderStyle.FixedSingle;
			mmoMappingLog.Name = "mmoMappingLog";
			mmoMappingLog.ReadOnly = true;
			mmoMappingLog.TextChanged += mmoMappingLog_TextChanged;
			// 
			// panel1
			// 
			panel1.Controls.Add(btnSendLog);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// btnSendLog
			// 
			resources.ApplyResources(btnSendLog, "btnSendLog");
			btnSendLog.Name = "btnSendLog";
			btnSendLog.UseVisualStyleBackColor = true;
			btnSendLog.Click += btnSendLog_Click;
			// 
			// splitterLog
			// 
			resources.ApplyResources(splitterLog, "splitterLog");
			splitterLog.Name = "splitterLog";
			splitterLog.TabStop = false;
			// 
			// dlgSaveFile
			// 
			dlgSaveFile.FileName = "screen.png";
			resources.ApplyResources(dlgSaveFile, "dlgSaveFile");
			// 
			// MainForm
			// 
			AutoScaleMode = AutoScaleMode.Inherit;
			resources.ApplyResources(this, "$this");
			Controls.Add(splitterLog);
			Controls.Add(pnlLog);
			Controls.Add(splitterProperties);
			Controls.Add(pnlPropertyEditor);
			Controls.Add(tbrMain);
			Controls.Add(menuMain);
			FormBorderStyle = FormBorderStyle.None;
			IsMdiContainer = true;
			MainMenuStrip = menuMain;
			Name = "MainForm";
			Activated += MainForm_Activated;
			KeyPress += MainForm_KeyPress;
			KeyUp += MainForm_KeyUp;
			KeyDown += MainForm_KeyDown;
			Load += MainForm_Load;
			menuMain.ResumeLayout(false);
			menuMain.PerformLayout();
			tbrMain.ResumeLayout(false);
			tbrMain.PerformLayout();
			pnlLog.ResumeLayout(false);
			pnlLog.PerformLayout();
			panel1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		private void ShowStandAlone()
		{
			// Set before the control setup, which reads it.
			standAlone = true;
			InitControlsForStandaloneMode();
			Show();
		}

		private void ShowEmbedded(CommandLine commandLine)
		{
			// The finally block shows the dialog even if reading parameters or loading strings
			// throws; in that case handle may still be zero.
			try
			{
				standAlone = false;
				// Parameters are read first because LoadTranslatedStrings needs
				// translatedDataFileName.
				ReadCommandLineParameters(commandLine);
				LoadTranslatedStrings();
				InitControlsForEmbeddedMode();
			}
			finally
			{
				windowWrapper = new WindowWrapper(new IntPtr(handle));
				ShowDialog(windowWrapper);
			}
		}

		private void ReadCommandLineParameters(CommandLine commandLine)
		{
			handle = commandLine.HandleParam();
			// standAlone is already false here, so the timer stays on to follow the host window.
			tmrResizeEmbedded.Enabled = !standAlone;
			formHandle = commandLine.FormHandleParam();
			nativeResourceFileName = commandLine.NativeResourceFileNameParam();
			translatedResourceFileName = commandLine.TranslatedResourceFileNameParam();
			translatedPropertiesFileName = commandLine.TranslatedPropertiesFileNameParam();
			targetLanguage = commandLine.TargetLanguageParam();
			translatedDataFileName = commandLine.TranslatedDataFileNameParam();
		}

		private void InitControlsForStandaloneMode()
		{
			tmrResizeEmbedded.Enabled = standAlone;
			// The designer leaves the form borderless; standalone mode gives the user a sizable
			// frame.
			FormBorderStyle = FormBorderStyle.Sizable;
			// In standalone mode the menu bar's Tools menu offers the same three items, so the
			// toolbar copy is hidden.
			btnTools.Visible = false;
		}

		private void InitControlsForEmbeddedMode()
		{
			//Hide the menu in embedded mode 
			//as it overlaps with the main form menu and looks untidy.
			fileToolStripMenuItem.Visible = false;
			helpToolStripMenuItem.Visible = false;
			menuMain.Visible = false;
			// Together with HideFromAltTab on activation, this keeps the embedded form out of the
			// taskbar and the task switcher.
			ShowInTaskbar = false;
		}

		private void LoadTranslatedStrings()
		{
			try
			{
				// Any failure is swallowed here and only flagged; MainForm_Load adds the message
				// to the log later.
				stringsReader.LoadStrings(translatedDataFileName);
			}
			catch
			{
				showInvalidResourceFormatError = true;
			}
		}

		private void CreateResourceManager()
		{
			res = new ResourceManager("NetFormEditor.Properties.Resources", GetType().Assembly);
		}

		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.ControlAppDomain)]
		private static void SetExceptionHandler()
		{
			AppDomain currentAppDomain = AppDomain.CurrentDomain;
			currentAppDomain.UnhandledException += GeneralExHandler;
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			// Load fires after the constructor's Show or ShowDialog. In standalone mode both file
			// names are still empty, so nothing is loaded here.
			Cursor = Cursors.WaitCursor;

			try
			{
				if (!string.IsNullOrEmpty(translatedResourceFileName) && !string.IsNullOrEmpty(nativeResourceFileName))
					LoadResxForm(nativeResourceFileName, translatedResourceFileName);
			}
			finally
			{
				// The check sits in finally, so the format error is reported whether or not the
				// load succeeded.
				if (showInvalidResourceFormatError)
					ShowInvalidResourceMessage();

				Cursor = Cursors.Default;
			}
		}

		private void CloseEditorWindow()
		{
			// Closing the editor raises frmEditor_FormClosing, which also closes and clears the
			// property window.
			if (frmEditor != null)
			{
				frmEditor.Close();
				frmEditor = null;
			}

			if (frmViewer != null)
			{
				frmViewer.Close();
				frmViewer = null;
			}
		}

		private static void GeneralExHandler(object sender, UnhandledExceptionEventArgs args)
		{
			// The message is the exception's text, then its message, a newline and its stack
			// trace.
			Exception ex = (Exception) args.ExceptionObject;

			string message = string.Format("{0}{1}{2}{3}", ex, ex.Message, Environment.NewLine, ex.StackTrace);
			MessageBox.Show(message);
		}

		private void ShowEditorWindow()
		{
			// Expects frmEditor to exist; LoadResxForm creates it through InitContainer before
			// this call.
			if (!frmEditor.Visible) 
				frmEditor.Show();
		}


		/// <summary>
		/// Errors that we don't know how to handle
		/// </summary>
		private void ShowInvalidResourceMessage()
		{
			if (res == null)
				return;

			string errorMessage = res.GetString("errInvalidResourceFormat");
			// The error goes on a new line unless the log is empty.
			mmoMappingLog.Text = mmoMappingLog.Text.Length == 0
			                     	? string.Format("{0}", errorMessage)
			                     	: string.Format("{0}{1}{2}", mmoMappingLog.Text, Environment.NewLine, errorMessage);
		}


		/// <summary>
		/// Report parse, build exceptions
		/// </summary>
		private void ShowErrorLog(Exception e)
		{
			string strExceptionInfo = string.Format("{0}{1}{2}{3}", e, e.Message, Environment.NewLine, e.StackTrace);

			mmoMappingLog.Text = mmoMappingLog.Text.Length == 0
			                     	? string.Format("{0}", strExceptionInfo)
			                     	: string.Format("{0}{1}{2}", mmoMappingLog.Text, Environment.NewLine, strExceptionInfo);
		}

		/// <summary>
		/// Subscribed only to the editor's control factory. Each event rebuilds logText from a
		/// resource template, and the previous log plus a newline goes in as {0}; for example, with
		/// logText "A" the template receives "A" and a newline as {0}.
		/// </summary>
		private void ShowMapping(object sender, MappingEventArgs e)
		{
			string currentMapping = string.Empty;

			// Relies on LoadResxForm having reset logText to empty before BuildContainer raises
			// mapping events.
			if (logText.Length != 0)
				currentMapping = string.Format("{0}{1}", logText, Environment.NewLine);

			if (res == null)
				return;

			switch (e.MappingType)
			{
					//If a control is mapped to a control which is on
					//the whitelist
				case MappingType.MappedOk:
					logText = string.Format(res.GetString("Mapped1"), currentMapping, e.SourceControlType);
					break;
					//If a control is mapped to a control which is on
					//the blacklist
				case MappingType.Unmapped:
					logText = string.Format(res.GetString("Mapped2"), currentMapping, e.SourceControlType);
					break;
					//If a control is remapped.
				case MappingType.ReMapped:
					logText = string.Format(res.GetString("Mapped3"), currentMapping, e.SourceControlType, e.DestControlType);
					break;
				// Other mapping types leave logText unchanged.
				default:
					return;
			}
		}

		private void LoadResxForm(string fileName, string translatedFileName)
		{
			string formSize = string.Empty;

			try
			{
				// Stored before parsing, so a reload after the options dialog targets this file
				// even if this load fails.
				loadedResourceFileName = fileName;
				// Closing the old windows also drops the old property window through the closing
				// handler.
				CloseEditorWindow();
				mmoMappingLog.Text = string.Empty;
				logText = string.Empty;
				ResourceReader20 resourceReader = new ResourceReader20();
				ResourceReader20 translatedResourceReader = new ResourceReader20();
				// The property window gets the translated reader, so edits and SaveResource work
				// on the translated entries.
				InitContainer(translatedResourceReader);
				resourceReader.HandleResxEntities(fileName);
				translatedResourceReader.HandleResxEntities(translatedFileName);
				string defaultKey;
				// Both builds write the same out variables, so the editor's defaultKey and
				// formSize are the ones used afterwards.
				BuildContainer(frmViewer, resourceReader, false, out defaultKey, out formSize);
				BuildContainer(frmEditor, translatedResourceReader, true, out defaultKey, out formSize);
				ShowEditorWindow();
				ShowPropertiesWindowAndDependentControls();
				frmProperties.SelectedItem = defaultKey;
			}
			catch (Exception e)
			{
				// Parse and build errors go to the log; the finally block still sizes the windows
				// and refreshes the log.
				ShowErrorLog(e);
			}
			finally
			{
				InitControlsOnResourceLoad(fileName, formSize);
			}
		}

		/// <summary>
		/// Walks the entity levels from GetMaxLevel down to 0, and on each pass scans the whole
		/// entity list for entities at that level. With a max level of 2 this means three passes,
		/// so the deepest entities are created first. Form entries set the container's form
		/// properties, defaultKey and formSize; all other entries become controls.
		/// </summary>
		private void BuildContainer(ResxContainer container, ResourceReader20 resourceReader, bool isEditor, out string defaultKey,
		                            out string formSize)
		{
			formSize = string.Empty;
			defaultKey = string.Empty;
			ResxControlFactory controlFactory = new ResxControlFactory();
			ResxLayouts resxLayouts = new ResxLayouts();

			// Only the editor build reports control mappings to the log.
			if (isEditor)
				controlFactory.OnMapped += ShowMapping;

			int size = resourceReader.LstEntities.Count;
			container.SuspendLayout();

			for (int level = resourceReader.GetMaxLevel(); level >= 0; level--)
			{
				for (int i = 0; i < size; i++)
				{
					ResxEntity entity = resourceReader.LstEntities[i];

					if (entity.Level != level)
						continue;

					string key = entity.GetKey();

					// Every entity's key is added to the property window's list, on the viewer
					// pass as well as the editor pass.
					if (frmProperties != null)
						frmProperties.AddItem(key);

					if (entity.NotFormKey())
					{
						Component component = container.CreateControl(entity, controlFactory, resxLayouts);

						if (component != null)
						{
							// In the editor, each new control becomes the property window's
							// selection in turn, so the last one created remains selected.
							if (isEditor)
							{
								if (frmProperties != null) //Currently it's always != null when isEditor
									frmProperties.SelectedObject = component;
							}
						}
					}
					else
					{
						try
						{
							// A failure on a form entry is traced and skipped, so the remaining
							// entities are still built.
							container.SetFormProperties(entity, controlFactory, ref defaultKey, ref formSize);
							container.BaseControl.OnSelected += BaseControl_OnSelected;
						}
						catch (Exception ex)
						{
							Trace.WriteLine(ex.Message);
						}
					}
				}
			}

			// Layout was suspended for the whole build and is applied once at the end.
			container.ResumeLayout(false);
			container.PerformLayout();
		}

		private void ShowPropertiesWindowAndDependentControls()
		{
			// Also brings back the splitter and panel that the source view hides.
			if (frmProperties.Visible)
				return;

			frmProperties.Show();
			splitterProperties.Visible = true;
			pnlPropertyEditor.Visible = true;
		}

		private void InitControlsOnResourceLoad(string fileName, string formSize)
		{
			// formSize stays empty if the load failed before reaching the form entry.
			frmEditor.SetSize(formSize);
			frmViewer.SetSize(formSize);
			// Appended, so an error that ShowErrorLog wrote during a failed load stays in the log.
			mmoMappingLog.Text += logText + Environment.NewLine + res.GetString("LastLogMessage");
			SetTranslationTabName(fileName);
			// After each load the translation view counts as the active one.
			btnShowTranslationWindow.Checked = true;
			lblEntriesAvailable.Visible = IsEntriesAvailable();
		}

		/// <summary>
		/// True only when a mapping log exists and the log panel is collapsed. With a non-empty
		/// log, a height of 17 gives true and a height of 120 gives false.
		/// </summary>
		private Boolean IsEntriesAvailable()
		{
			return (logText.Length > 0) && !(pnlLog.Height > 17);
		}

		private void SetTranslationTabName(string fullFileName)
		{
			if (standAlone)
			{
				// In standalone mode the language is the second dot-separated part of the file
				// name. For "Form1.de.resx" the part is "de", and the button shows that culture's
				// English name.
				string fileName = Path.GetFileName(fullFileName);
				string language = fileName.Split('.')[1];

				try
				{
					CultureInfo culture = new CultureInfo(language);
					if (res != null)
						btnShowTranslationWindow.Text = string.Format(res.GetString("InLanguage"), culture.EnglishName);
				}
				catch (ArgumentException)
				{
					btnShowTranslationWindow.Text = "Translation";
				}
			}
			else
			{
				// In embedded mode the target language name from the command line is used as
				// given.
				if (res != null)
					btnShowTranslationWindow.Text = string.Format(res.GetString("InLanguage"), targetLanguage);
			}
		}

		private void loadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			try
			{
				dlgOpenFile.CheckFileExists = true;
				dlgOpenFile.CheckPathExists = true;
				dlgOpenFile.Title = res.GetString("OpenTitle");
				dlgOpenFile.ValidateNames = true;
				dlgOpenFile.Filter = res.GetString("ResxFiles");

				if (dlgOpenFile.ShowDialog() == DialogResult.OK)
				{
					Cursor = Cursors.WaitCursor;
					// The same file is passed as native and translated, so both views show one
					// file.
					LoadResxForm(dlgOpenFile.FileName, dlgOpenFile.FileName);
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void BaseControl_OnSelected(object sender, SelectedEventArgs args)
		{
			frmProperties.SelectedObject = args.selectedControl;

			// Builds the list item as the control's name, a space and its assembly path; the
			// selected control must implement IResxControl for the cast to work.
			string item = args.selectedControl.Name + " " + ((IResxControl) args.selectedControl).BaseControl.AssemblyFullPath;

			frmProperties.SelectedItem = item;
		}

		/// <summary>
		/// Reuses the containers while they are still open, but always creates a new
		/// PropertyWindow. That window is hosted as a non-top-level form filling pnlPropertyEditor.
		/// Both containers share one closing handler, and the editor's control selections are
		/// forwarded to the property window.
		/// </summary>
		private void InitContainer(ResourceReader20 resourceReader)
		{
			if (frmEditor == null)
			{
				frmEditor = new ResxContainer();
				frmEditor.OwnerHandle = formHandle;
				frmEditor.FormClosing += frmEditor_FormClosing;
				frmEditor.MdiParent = this;
			}

			if (frmViewer == null)
			{
				frmViewer = new ResxContainer();
				frmViewer.OwnerHandle = formHandle;
				frmViewer.ViewerMode = true;
				frmViewer.FormClosing += frmEditor_FormClosing;
				frmViewer.MdiParent = this;
			}

			frmProperties = new PropertyWindow();
			frmProperties.PropReader = stringsReader;
			frmProperties.TopLevel = false;
			pnlPropertyEditor.Controls.Add(frmProperties);
			frmProperties.Dock = DockStyle.Fill;

			frmProperties.resourceReader20 = resourceReader;
			frmProperties.TranslatedFileName = translatedPropertiesFileName;

			frmProperties.OnControlSelected += PropertyWindowControlSelected;
			frmProperties.OnPropertyChanged += PropertyChanged;
			frmEditor.OnControlSelected += frmProperties.EditorControlSelected;
		}


		private void PropertyChanged(object sender, EventArgs args)
		{
			// In embedded mode each property edit is written straight to the translated resx file.
			if (!standAlone)
				SaveResource(translatedResourceFileName);

			if (frmEditor != null)
			{
				// Toggling Visible forces the editor to redraw before both views go back to their
				// initial positions.
				frmEditor.Visible = false;
				frmEditor.Visible = true;
				frmEditor.SetInitialPosition();
			}

			if (frmViewer != null)
				frmViewer.SetInitialPosition();
		}

		private void frmEditor_FormClosing(object sender, EventArgs args)
		{
			// Both containers use this handler: closing the viewer clears frmViewer, closing the
			// editor clears frmEditor and closes the property window.
			if (sender == frmViewer)
			{
				frmViewer = null;
				return;
			}

			frmEditor = null;
			// The property window may already be gone if it was closed first.
			if (frmProperties == null)
				return;

			frmProperties.Close();
			frmProperties = null;
		}

		private void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (frmEditor == null)
				return;

			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = res.GetString("ResxFiles");
				// FilterIndex is 1-based, so this selects the second filter in the ResxFiles
				// string.
				saveFileDialog.FilterIndex = 2;
				saveFileDialog.RestoreDirectory = true;

				if (saveFileDialog.ShowDialog() == DialogResult.OK)
					SaveResource(saveFileDialog.FileName);
			}
		}


		private void SaveResource(string fileName)
		{
			// The writer produces a resx with only its header and one entry, overwriting the file;
			// the entry, which Mono's writer needs to start the file, is removed and the data nodes
			// are then appended to its root.
			using (System.Resources.ResXResourceWriter rw = new System.Resources.ResXResourceWriter(fileName))
			{
				rw.AddResource(string.Empty, string.Empty);
				rw.Generate();
			}

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(fileName);
			// The first root element receives the new data nodes; the first data element is the
			// placeholder entry written above.
			XmlNode lstEntitiesNode = xmlDocument.GetElementsByTagName("root")[0];
			lstEntitiesNode.RemoveChild(xmlDocument.GetElementsByTagName("data")[0]);

			// Without a reader the file keeps only the writer's header.
			if (frmProperties.resourceReader20 != null)
			{
				foreach (ResxEntity entity in frmProperties.resourceReader20.LstEntities)
				{
					foreach (ResxProperty property in entity.LstProperties)
					{
						// One data node per property, named from the entity key and the property
						// name; entity "button1" with property "Text" gives "button1.Text".
						XmlNode resourceNode = xmlDocument.CreateElement("data");
						XmlHelper.CreateAttribute(resourceNode, "name", entity.Key + "." + property.Name);
						string resourceType = "type";

						// A property type of "preserve" is written as an xml:space attribute
						// rather than a type attribute.
						if (property.PropertyType.Equals("preserve"))
							resourceType = "xml:space";

						XmlHelper.CreateAttribute(resourceNode, resourceType, property.PropertyType);
						XmlNode resourceValueNode = xmlDocument.CreateElement("value");
						resourceValueNode.InnerText = property.PropertyValue;
						resourceNode.AppendChild(resourceValueNode);
						lstEntitiesNode.AppendChild(resourceNode);
					}

					//Store type as property.
					XmlNode typeResourceNode = xmlDocument.CreateElement("data");
					XmlHelper.CreateAttribute(typeResourceNode, "name", entity.Key + ".type");
					XmlHelper.CreateAttribute(typeResourceNode, "xml:space", "preserve");
					XmlNode typeResourceValueNode = xmlDocument.CreateElement("value");
					typeResourceValueNode.InnerText = entity.TypeName + ", " + entity.AssemblyFullPath;
					typeResourceNode.AppendChild(typeResourceValueNode);
					lstEntitiesNode.AppendChild(typeResourceNode);
				}
			}
			xmlDocument.Save(fileName);
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void PropertyWindowControlSelected(object sender, PropertyControlSelectedEventArgs e)
		{
			// Selecting a name in the property window selects the matching control in the editor;
			// frmEditor must exist at this point.
			frmEditor.SelectControlByName(e.ControlName);
		}

		private void menuMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
		}

		private void OptionsToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			ShowOptionsDialog();
		}

		private void ShowOptionsDialog()
		{
			VisualEditorOptionsWindow visualEditorOptionsWindow = new VisualEditorOptionsWindow();

			visualEditorOptionsWindow.StartPosition = FormStartPosition.CenterParent;
			// A reload is offered only after OK and only when a file has been loaded.
			if (visualEditorOptionsWindow.ShowDialog(this) == DialogResult.OK)
				if (loadedResourceFileName.Length > 0)
				{
					string question = res.GetString("msgReloadQuestion");
					string caption = res.GetString("Resourcereload");

					// Embedded, the translation comes from its own file, as at the start.
					if (MessageBox.Show(this, question, caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
						LoadResxForm(loadedResourceFileName, standAlone ? loadedResourceFileName : translatedResourceFileName);
				}
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			AboutBox aboutBox = new AboutBox();

			aboutBox.StartPosition = FormStartPosition.CenterParent;
			// Shown modeless and owned by this form.
			aboutBox.Show(this);
		}


		private void btnShowSourceWindow_Click(object sender, EventArgs e)
		{
			if (frmProperties != null)
			{
				if (frmProperties.Visible)
					frmProperties.Hide();

				pnlPropertyEditor.Visible = false;
				splitterProperties.Visible = false;
			}

			if (frmEditor != null)
			{
				// The editor's position is saved before hiding it, so the viewer appears in the
				// same place.
				childTop = frmEditor.Top;
				childLeft = frmEditor.Left;
				if (frmEditor.Visible)
					frmEditor.Hide();
			}

			if (frmViewer != null)
			{
				if (!frmViewer.Visible)
					frmViewer.Show();

				frmViewer.Top = childTop;
				frmViewer.Left = childLeft;
			}
			// Works like a two-button radio group: showing the source unchecks the translation
			// button.
			btnShowTranslationWindow.Checked = false;
		}

		private void btnShowTranslationWindow_Click(object sender, EventArgs e)
		{
			if (frmProperties != null)
			{
				if (!frmProperties.Visible)
					frmProperties.Show();
				pnlPropertyEditor.Visible = true;
				splitterProperties.Visible = true;
			}

			if (frmViewer != null)
			{
				// Mirrors btnShowSourceWindow_Click: the viewer's position goes to the editor, and
				// the property panel comes back.
				childTop = frmViewer.Top;
				childLeft = frmViewer.Left;
				if (frmViewer.Visible)
					frmViewer.Hide();
			}

			if (frmEditor != null)
			{
				if (!frmEditor.Visible)
					frmEditor.Show();

				frmEditor.Top = childTop;
				frmEditor.Left = childLeft;
			}

			btnShowSourceWindow.Checked = false;
		}

		private void tmrResizeEmbedded_Tick(object sender, EventArgs e)
		{
			if (standAlone)
				return;

			Rectangle windowSize = Win32ApiInteraction.GetWindowRectangle(handle);

			// A zero-size rectangle for the host hides this form until the host has a size again.
			if (windowSize.Width == 0 && windowSize.Height == 0)
			{
				Hide();
				return;
			}
			Height = windowSize.Height;
			Width = windowSize.Width;
			Top = windowSize.Top;
			Left = windowSize.Left;

			if (!Visible)
			{
				// TopMost is switched on only for a moment, to raise the form above the host when
				// it reappears.
				TopMost = true;
				Visible = true;
				BringToFront();
				TopMost = false;
			}
			Invalidate();
		}

		private void btnSendLog_Click(object sender, EventArgs e)
		{
			// A log that holds only whitespace counts as empty.
			if (mmoMappingLog.Text.Trim().Length > 0)
			{
				LogSender logSender = new LogSender();
				logSender.Send(mmoMappingLog.Text);
			}
			else
				MessageBox.Show(res.GetString("msgEmptyLog"));
		}

		private void mmoMappingLog_TextChanged(object sender, EventArgs e)
		{
		}

		private void MainForm_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		private void MainForm_KeyDown(object sender, KeyEventArgs e)
		{
		}

		private void MainForm_KeyUp(object sender, KeyEventArgs e)
		{
		}

		private void MainForm_Activated(object sender, EventArgs e)
		{
			// Called on every activation, since the window style has to be applied to the live
			// handle.
			HideFromAltTab();
		}


		/// <summary>
		/// Hides the form from the task bar and from the ALT+TAB keys.
		/// </summary>
		private void HideFromAltTab()
		{
			if (standAlone)
				return;

			Win32ApiInteraction.HideFromAltTab(Handle);
		}

		private void onlineHelpToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OnlineHelp();
		}


		/// <summary>
		/// Opens the online help.
		/// </summary>
		private void OnlineHelp()
		{
			// The help address comes from resources and is opened through the shell.
			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.Verb = "open";
			processStartInfo.FileName = res.GetString("OnlineHelpUrl");
			processStartInfo.UseShellExecute = true;
			Process.Start(processStartInfo);
		}

		private void fileToolStripMenuItem_Click(object sender, EventArgs e)
		{
		}

		private void takeFormScreenshotToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TakeFormScreenshot();
		}

		private void TakeFormScreenshot()
		{
			if (frmEditor == null)
				return;

			// dlgSaveFile suggests "screen.png" by default; the image is always written as PNG
			// whatever extension is chosen.
			if (dlgSaveFile.ShowDialog() != DialogResult.OK)
				return;

			string fileName = dlgSaveFile.FileName;

			try
			{
//Resharper disable PossibleNullReferenceException
				using (Bitmap bitmap = frmEditor.CaptureScreen())
//Resharper restore PossibleNullReferenceException
					bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
			}
			catch (Exception ex)
			{
				// Capture or save errors are traced and shown to the user rather than passed on.
				Trace.WriteLine(ex.Message);
				MessageBox.Show(this, ex.Message);
			}
		}

		private void testToolStripMenuItem1_Click(object sender, EventArgs e)
		{
		}

		private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ShowOptionsDialog();
		}

		private void takeFormScreenshotToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			TakeFormScreenshot();
		}

		private void onlineHelpToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			OnlineHelp();
		}


		private void MinimizeLog()
		{
			toolTip.RemoveAll();
			toolTip.SetToolTip(btnMaximizeMinimize, res.GetString("ExpandLog"));
			// 17 pixels is the collapsed height that btnMaximizeMinimize_Click and
			// IsEntriesAvailable check against; image 1 is the maximize icon.
			pnlLog.Height = 17;
			lblEntriesAvailable.Visible = !string.IsNullOrEmpty(logText);
			btnMaximizeMinimize.ImageIndex = 1;
		}

		private void StartupMinimizeLog()
		{
			toolTip.RemoveAll();
			toolTip.SetToolTip(btnMaximizeMinimize, res.GetString("ExpandLog"));
			pnlLog.Height = 17;
			// Unlike MinimizeLog, this always hides the label because nothing has been loaded yet
			// at startup.
			lblEntriesAvailable.Visible = false;
			btnMaximizeMinimize.ImageIndex = 1;
		}

		private void btnMaximizeMinimize_Click(object sender, EventArgs e)
		{
			// A panel at or below 17 pixels counts as collapsed and expands to 120 pixels with the
			// minimize icon.
			if (pnlLog.Height <= 17)
			{
				btnMaximizeMinimize.ImageIndex = 0;
				toolTip.RemoveAll();
				toolTip.SetToolTip(btnMaximizeMinimize, res.GetString("MinimizeLog"));
				pnlLog.Height = 120;
				lblEntriesAvailable.Visible = false;
			}
			else
			{
				MinimizeLog();
			}
		}
	}
}
