/*
 * Exercises NetFormEditor's main window, resx reader, control factory and command line against a
 * German form .resx written for each test. The file holds a label inside a panel, a button, a
 * control of an unknown third-party type, a tool tip and the form's own "$this" entries. Most
 * tests create MainForm directly, load the file through its private LoadResxForm and read private
 * fields by reflection. Answer clicks through modal dialogs from a timer so that menu commands
 * which open them can return. RunEmbedded starts the program through its entry point over a host
 * window the test owns. Parallel runs are off for the assembly, so tests sharing
 * Application.OpenForms, the message loop and the static ResxControlFactory.SubstituteType run one
 * after another.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using NetFormEditor;
using ResxReader20;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// NetFormEditor's jobs through MainForm as Program starts it, under Xvfb; private handlers
    /// are reached by reflection where a dialog would otherwise wait for the user.
    /// </summary>
    public class NetFormEditorTests : IDisposable
    {
        /// <summary>
        /// A random folder per instance keeps each test's files apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string form;

        public NetFormEditorTests()
        {
            Directory.CreateDirectory(dir);
            form = Path.Combine(dir, "Form1.de.resx");
            // A child comes before its parent, as the order of the file must not matter.
            using (ResXResourceWriter writer = new ResXResourceWriter(form))
            {
                // A plain string without the ">>" metadata keys, which must not turn into an
                // entity or a control.
                writer.AddResource("Title", "no form entry");
                Entry(writer, "label1", typeof(Label).AssemblyQualifiedName, "panel1", new Point(5, 5), "Name:");
                Entry(writer, "panel1", typeof(Panel).AssemblyQualifiedName, "$this", new Point(12, 50), null);
                Entry(writer, "button1", typeof(Button).AssemblyQualifiedName, "$this", new Point(12, 12), "Speichern");
                // A type that no loaded assembly provides, so the factory has to substitute a
                // control for it.
                Entry(writer, "grid1", "ThirdParty.Grid, ThirdParty, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "$this", new Point(280, 12), null);
                // The tool tip has a type but no parent or location; it is a component, not a
                // control.
                writer.AddResource(">>toolTip1.Type", typeof(ToolTip).AssemblyQualifiedName);
                writer.AddResource("$this.ClientSize", new Size(450, 200));
                writer.AddResource("$this.Text", "Formular");
                // "$this" is the form itself; its ClientSize and Text go to the container views.
                writer.AddResource(">>$this.Type", typeof(Form).AssemblyQualifiedName);
            }
        }

        public void Dispose()
        {
            // The list is copied first because disposing a form removes it from OpenForms during
            // the loop.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                open.Dispose();
            Directory.Delete(dir, true);
        }

        private static void Entry(ResXResourceWriter writer, string key, string type, string parent, Point location, string text)
        {
            // The ">>" keys hold the designer metadata for type and parent, and the keys without
            // it hold property values.
            writer.AddResource(">>" + key + ".Type", type);
            writer.AddResource(">>" + key + ".Parent", parent);
            writer.AddResource(key + ".Location", location);
            if (text != null)
                writer.AddResource(key + ".Text", text);
        }

        private static T Field<T>(object owner, string name)
        {
            // Only private instance fields are found; a wrong name makes GetField return null, and
            // the test then fails with a NullReferenceException.
            return (T) owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static object Call(object owner, string name, params object[] args)
        {
            // An exception thrown inside the private method arrives wrapped in a
            // TargetInvocationException.
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }

        private static Control Find(Control container, string name)
        {
            // Single fails unless exactly one control of that name exists at any depth, so
            // duplicates left by a reload would show up.
            return container.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Answers the dialogs that open while a job runs, as a user would.
        /// </summary>
        private static System.Windows.Forms.Timer Answer(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which keeps running
            // while ShowDialog or a message box waits, so the handler can reach the modal form.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // Every 200 ms each modal form then open is passed to the callback; the caller
                // must dispose the timer to stop this.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    answer(open);
            };
            timer.Start();
            return timer;
        }

        private static MainForm Start(params string[] args)
        {
            MainForm mainForm = new MainForm(args);
            // Pending window messages run before the test reads the new form's state.
            Application.DoEvents();
            return mainForm;
        }

        private static void Edit(PropertyWindow properties, Control control, string property, object value)
        {
            // Going through the property grid lets the PropertyWindow see the change as it would
            // see a user's edit.
            properties.SelectedObject = control;
            PropertyGrid grid = Field<PropertyGrid>(properties, "grdProperties");
            GridItem root = grid.SelectedGridItem;
            // The root item is climbed to so that every category can be searched; the property
            // label must occur exactly once across them.
            while (root.Parent != null)
                root = root.Parent;
            GridItem item = root.GridItems.Cast<GridItem>().SelectMany(category => category.GridItems.Cast<GridItem>()).Single(i => i.Label == property);
            object old = item.Value;
            // Setting the descriptor raises no grid event by itself, so OnPropertyValueChanged is
            // invoked next with the old value, as the grid does after a user edit.
            item.PropertyDescriptor.SetValue(control, value);
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new PropertyValueChangedEventArgs(item, old) });
        }

        [Fact]
        public void LoadsTheFormIntoBothViews()
        {
            MainForm mainForm = Start();
            Assert.True(Field<MenuStrip>(mainForm, "menuMain").Visible);
            // Without host arguments the menu shows, and the log panel starts collapsed at 17
            // pixels.
            Assert.Equal(17, Field<Panel>(mainForm, "pnlLog").Height);

            // The same file serves as both source and translation.
            Call(mainForm, "LoadResxForm", form, form);
            ResxContainer editor = Field<ResxContainer>(mainForm, "frmEditor");
            ResxContainer viewer = Field<ResxContainer>(mainForm, "frmViewer");
            foreach (ResxContainer view in new[] { editor, viewer })
            {
                Assert.Equal(new Size(450, 200), view.ClientSize);
                Assert.Equal("Speichern", Find(view, "button1").Text);
                Assert.Equal(new Point(12, 12), Find(view, "button1").Location);
                Assert.Same(Find(view, "panel1"), Find(view, "label1").Parent);
                // grid1's unknown type is shown as the default substitute, a Panel.
                Assert.IsType<ResxPanel>(Find(view, "grid1"));
                // The tool tip is left out of both views altogether.
                Assert.Empty(view.Controls.Find("toolTip1", true));
            }
            Assert.False(editor.ViewerMode);
            Assert.True(viewer.ViewerMode);

            string log = Field<TextBox>(mainForm, "mmoMappingLog").Text;
            Assert.Contains("System.Windows.Forms.Button: shown as it is", log);
            Assert.Contains("System.Windows.Forms.ToolTip: left out, it is no control", log);
            Assert.Contains("ThirdParty.Grid: shown as System.Windows.Forms.Panel", log);
            Assert.Equal("Translation in German", Field<ToolStripButton>(mainForm, "btnShowTranslationWindow").Text);
            // The list holds one line for each of the six entities the reader finds, toolTip1 and
            // $this included.
            Assert.Equal(6, Field<PropertyWindow>(mainForm, "frmProperties").Controls.OfType<ListBox>().Single().Items.Count);

            // Source and translation views take each other's place.
            editor.Location = new Point(30, 20);
            // The click handlers are called directly with a null sender.
            Call(mainForm, "btnShowSourceWindow_Click", null, EventArgs.Empty);
            Assert.True(viewer.Visible);
            Assert.False(editor.Visible);
            // The view that is shown takes over the hidden view's location.
            Assert.Equal(new Point(30, 20), viewer.Location);
            Call(mainForm, "btnShowTranslationWindow_Click", null, EventArgs.Empty);
            Assert.True(editor.Visible);
            Assert.False(viewer.Visible);
        }

        [Fact]
        public void SelectsEditsSavesAndLoadsTheEditAgain()
        {
            MainForm mainForm = Start();
            Call(mainForm, "LoadResxForm", form, form);
            ResxContainer editor = Field<ResxContainer>(mainForm, "frmEditor");
            PropertyWindow properties = Field<PropertyWindow>(mainForm, "frmProperties");
            Control button = Find(editor, "button1");
            Control label = Find(editor, "label1");

            // Invoking OnMouseDown at (2, 2) inside the button stands for a click on it in the
            // editor, which selects it in the property window.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
            Assert.Same(button, properties.SelectedObject);
            // A list line starts with the key, then the type's assembly-qualified name.
            Assert.StartsWith("button1 System.Windows.Forms,", properties.SelectedItem);
            // Choosing a list line selects the matching control the other way round.
            properties.SelectedItem = properties.Controls.OfType<ListBox>().Single().Items.Cast<string>().Single(i => i.StartsWith("label1 "));
            Assert.Same(label, properties.SelectedObject);

            Edit(properties, button, "Text", "Sichern");
            Edit(properties, button, "Size", new Size(120, 30));
            string saved = Path.Combine(dir, "saved.resx");
            Call(mainForm, "SaveResource", saved);

            ResourceReader20 reader = new ResourceReader20();
            reader.HandleResxEntities(saved);
            ResxEntity entity = reader.LstEntities.Single(e => e.Key == "button1");
            Assert.Equal("System.Windows.Forms.Button", entity.TypeName);
            // String values carry "preserve" as PropertyType, and typed values carry their short
            // type name.
            Assert.Equal("preserve", entity.LstProperties.Single(p => p.Name == "Text").PropertyType);
            Assert.Equal("System.Drawing.Size, System.Drawing", entity.LstProperties.Single(p => p.Name == "Size").PropertyType);
            Func<ResourceReader20, string> describe = r => string.Join(";", r.LstEntities.Select(e => e.GetKey() + e.Level + ":" +
                string.Join(",", e.LstProperties.Select(p => p.Name + "=" + p.PropertyType + "=" + p.PropertyValue))));
            // The window's own reader and a fresh reader of the saved file must give the same
            // entities, levels and properties in the same order.
            Assert.Equal(describe(properties.resourceReader20), describe(reader));

            // Reloading the saved file shows that the edits and the label's nesting survive.
            Call(mainForm, "LoadResxForm", saved, saved);
            editor = Field<ResxContainer>(mainForm, "frmEditor");
            Assert.Equal("Sichern", Find(editor, "button1").Text);
            Assert.Equal(new Size(120, 30), Find(editor, "button1").Size);
            Assert.Equal("panel1", Find(editor, "label1").Parent.Name);
        }

        [Fact]
        public void OptionsRebuildTheFormWithTheNewSubstitute()
        {
            MainForm mainForm = Start();
            Call(mainForm, "LoadResxForm", form, form);
            // The options dialog gets Button chosen and OK pressed; any other modal form, such as
            // the following confirmation, gets its "Yes" button pressed, with the "&" mnemonic
            // marker removed before comparing.
            System.Windows.Forms.Timer answers = Answer(dialog =>
            {
                VisualEditorOptionsWindow options = dialog as VisualEditorOptionsWindow;
                if (options != null)
                {
                    Field<ComboBox>(options, "cmbSubstituteType").SelectedItem = typeof(Button).FullName;
                    options.AcceptButton.PerformClick();
                }
                else
                    dialog.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "Yes").PerformClick();
            });
            try
            {
                // PerformClick returns only once the dialogs are answered and the form is rebuilt.
                Field<ToolStripMenuItem>(mainForm, "optionsToolStripMenuItem").PerformClick();
                Assert.IsType<ResxButton>(Find(Field<ResxContainer>(mainForm, "frmEditor"), "grid1"));
                Assert.Contains("ThirdParty.Grid: shown as System.Windows.Forms.Button", Field<TextBox>(mainForm, "mmoMappingLog").Text);
            }
            finally
            {
                answers.Dispose();
                // The static substitute goes back to Panel, which the other tests expect for
                // grid1.
                ResxControlFactory.SubstituteType = typeof(Panel).FullName;
            }
        }

        [Fact]
        public void ToolsHelpAndLog()
        {
            MainForm mainForm = Start();
            Call(mainForm, "LoadResxForm", form, form);
            string png = Path.Combine(dir, "screen.png");
            Field<SaveFileDialog>(mainForm, "dlgSaveFile").FileName = png;
            string message = null;
            System.Windows.Forms.Timer answers = Answer(dialog =>
            {
                // Mono's message box draws its text itself.
                if (dialog.GetType().Name == "MessageBoxForm")
                    message = Field<string>(dialog, "msgbox_text");
                ((IButtonControl) dialog.AcceptButton ?? dialog.Controls.OfType<Button>().First()).PerformClick();
            });
            try
            {
                // The screenshot goes to the file name preset in the save dialog, and the timer
                // answers any dialog that opens.
                Field<ToolStripMenuItem>(mainForm, "takeFormScreenshotToolStripMenuItem").PerformClick();
                using (Bitmap screen = new Bitmap(png))
                {
                    Assert.Equal(Field<ResxContainer>(mainForm, "frmEditor").Size, screen.Size);
                    // A pixel near the top and one near the bottom, both at the middle column,
                    // must differ, so the image is not one flat color.
                    Assert.NotEqual(screen.GetPixel(screen.Width / 2, 5), screen.GetPixel(screen.Width / 2, screen.Height - 5));
                }

                Button expand = Field<Button>(mainForm, "btnMaximizeMinimize");
                // The button toggles the log panel between 120 and 17 pixels and changes its tool
                // tip to match.
                expand.PerformClick();
                Assert.Equal(120, Field<Panel>(mainForm, "pnlLog").Height);
                Assert.Equal("Hide the log", Field<ToolTip>(mainForm, "toolTip").GetToolTip(expand));
                expand.PerformClick();
                Assert.Equal(17, Field<Panel>(mainForm, "pnlLog").Height);

                // A log of only whitespace counts as empty, so sending shows a message instead.
                Field<TextBox>(mainForm, "mmoMappingLog").Text = " ";
                Field<Button>(mainForm, "btnSendLog").PerformClick();
                Assert.Contains("The log is empty.", message);

                Field<ToolStripMenuItem>(mainForm, "aboutToolStripMenuItem").PerformClick();
                AboutBox about = Application.OpenForms.OfType<AboutBox>().Single();
                Assert.Contains("NetFormEditor " + typeof(MainForm).Assembly.GetName().Version, about.Controls.Cast<Control>().Select(c => c.Text));

                // Exit disposes the main window.
                Field<ToolStripMenuItem>(mainForm, "exitToolStripMenuItem").PerformClick();
                Assert.True(mainForm.IsDisposed);
            }
            finally
            {
                answers.Dispose();
            }
        }

        [Fact]
        public void MalformedResxIsLoggedAndTheWindowStaysUsable()
        {
            MainForm mainForm = Start();
            string bad = Path.Combine(dir, "Form1.resx");
            // The data element is never closed, so reading the file raises an XmlException.
            File.WriteAllText(bad, "<root><data name=\"button1.Text\"></root>");
            Call(mainForm, "LoadResxForm", bad, bad);
            Assert.Contains("XmlException", Field<TextBox>(mainForm, "mmoMappingLog").Text);
            // After the failed load the translation button shows plain "Translation".
            Assert.Equal("Translation", Field<ToolStripButton>(mainForm, "btnShowTranslationWindow").Text);

            // The same window then loads a valid file normally.
            Call(mainForm, "LoadResxForm", form, form);
            Assert.Equal("Speichern", Find(Field<ResxContainer>(mainForm, "frmEditor"), "button1").Text);
        }

        [Fact]
        public void ReaderSplitsNamesAndTypesAndLevelsParentsAboveChildren()
        {
            ResourceReader20 reader = new ResourceReader20();
            reader.HandleResxEntities(form);
            // Entities keep file order, and both the tool tip and $this are entities.
            Assert.Equal(new[] { "label1", "panel1", "button1", "grid1", "toolTip1", "$this" }, reader.LstEntities.Select(e => e.Key));

            ResxEntity label = reader.LstEntities[0];
            Assert.Equal("System.Windows.Forms.Label", label.TypeName);
            Assert.Equal(typeof(Label).Assembly.FullName, label.AssemblyFullPath);
            Assert.Equal("preserve", label.LstProperties.Single(p => p.Name == "Text").PropertyType);
            Assert.Equal("System.Drawing.Point, System.Drawing", label.LstProperties.Single(p => p.Name == "Location").PropertyType.Split(new[] { ", Version" }, StringSplitOptions.None)[0]);

            // A level counts the generations nested below an entity: label1 has no children, so 0;
            // panel1 holds label1, so 1; $this holds panel1, so 2; and the maximum is 2.
            Assert.Equal(new[] { 0, 1, 0, 0, 0, 2 }, reader.LstEntities.Select(e => e.Level));
            Assert.Equal(2, reader.GetMaxLevel());
        }

        [Fact]
        public void FactoryMapsRemapsOrLeavesOut()
        {
            ResxControlFactory factory = new ResxControlFactory();
            MappingEventArgs mapped = null;
            factory.OnMapped += (sender, e) => mapped = e;
            Func<string, string, Control> create = (type, assembly) =>
            {
                // Resetting before each call makes a missing OnMapped event show as null.
                mapped = null;
                ResxEntity entity = new ResxEntity();
                entity.TypeName = type;
                entity.AssemblyFullPath = assembly;
                return factory.CreateControl(entity);
            };

            Assert.IsType<ResxCheckBox>(create(typeof(CheckBox).FullName, typeof(CheckBox).Assembly.FullName));
            Assert.Equal(MappingType.MappedOk, mapped.MappingType);
            // ImageList is a component, so no control is made and the mapping is Unmapped.
            Assert.Null(create(typeof(ImageList).FullName, typeof(ImageList).Assembly.FullName));
            Assert.Equal(MappingType.Unmapped, mapped.MappingType);
            // DataGridView is replaced by the current substitute, a Panel.
            Assert.IsType<ResxPanel>(create(typeof(DataGridView).FullName, typeof(DataGridView).Assembly.FullName));
            Assert.Equal(MappingType.ReMapped, mapped.MappingType);
            Assert.Equal(typeof(Panel).FullName, mapped.DestControlType);
            // An empty type name gives no control and raises no event.
            Assert.Null(create(string.Empty, string.Empty));
            Assert.Null(mapped);
        }

        /// <summary>
        /// Starts the editor as the host does, over a window of the test's, and closes it once
        /// the check has run.
        /// </summary>
        private void RunEmbedded(string data, Action<MainForm, Form> check)
        {
            Form host = new Form();
            host.StartPosition = FormStartPosition.Manual;
            // The host sits at a known spot so that the editor's bounds can be compared with it.
            host.Bounds = new Rectangle(40, 30, 700, 500);
            host.Show();
            Application.DoEvents();
            string translated = Path.Combine(dir, "translated.resx");
            File.Copy(form, translated);
            // The host's handle is given both as handle and as form, along with the source,
            // translation, properties and data files.
            string[] args = { "handle:" + host.Handle, "form:" + host.Handle, "native:" + form, "translated:" + translated,
                "properties:" + Path.Combine(dir, "properties.resx"), "lang:German", "data:" + data };
            Exception failure = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 300;
            // The timer fires once inside the entry point's message loop, runs the check and
            // closes the window, which lets Main return.
            timer.Tick += delegate
            {
                timer.Stop();
                MainForm mainForm = Application.OpenForms.OfType<MainForm>().Single();
                try
                {
                    check(mainForm, host);
                }
                catch (Exception ex)
                {
                    // A failed assertion is kept and rethrown after Main returns, so the window
                    // still closes.
                    failure = ex;
                }
                mainForm.Close();
            };
            timer.Start();
            // This call blocks until the main window closes.
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
            if (failure != null)
                throw failure;
        }

        private static void AssertOverHost(MainForm mainForm, Form host)
        {
            // About 400 ms of message pumping gives the editor time to follow the host.
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.Equal(host.Bounds, mainForm.Bounds);
        }

        [Fact]
        public void EmbeddedFollowsTheHostAndSavesEachChange()
        {
            string data = Path.Combine(dir, "data.resx");
            using (ResXResourceWriter writer = new ResXResourceWriter(data))
                writer.AddResource("button1.Text", "Sichern");

            RunEmbedded(data, (mainForm, host) =>
            {
                AssertOverHost(mainForm, host);
                host.Location = new Point(120, 90);
                AssertOverHost(mainForm, host);
                // When embedded, the window hides its menu.
                Assert.False(Field<MenuStrip>(mainForm, "menuMain").Visible);
                Assert.Equal("Translation in German", Field<ToolStripButton>(mainForm, "btnShowTranslationWindow").Text);
                Control button = Find(Field<ResxContainer>(mainForm, "frmEditor"), "button1");
                Assert.Equal("Sichern", button.Text);

                Edit(Field<PropertyWindow>(mainForm, "frmProperties"), button, "Text", "Knopf");
                Edit(Field<PropertyWindow>(mainForm, "frmProperties"), Find(Field<ResxContainer>(mainForm, "frmEditor"), "label1"), "Text", "Vorname:");

                // A reload after the options dialog shows the translation again, not the source.
                System.Windows.Forms.Timer answers = Answer(dialog =>
                {
                    // The main window is skipped, so only the dialogs get a button pressed.
                    if (dialog != mainForm)
                        (dialog.AcceptButton ?? dialog.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "Yes")).PerformClick();
                });
                try
                {
                    Field<ToolStripMenuItem>(mainForm, "optionsToolStripMenuItem").PerformClick();
                }
                finally
                {
                    answers.Dispose();
                }
                Assert.Equal("Vorname:", Find(Field<ResxContainer>(mainForm, "frmEditor"), "label1").Text);
            });

            ResourceReader20 translated = new ResourceReader20();
            translated.HandleResxEntities(Path.Combine(dir, "translated.resx"));
            // Each edit has already been written to both the translation file and the properties
            // file.
            Assert.Equal("Knopf", translated.LstEntities.Single(e => e.Key == "button1").LstProperties.Single(p => p.Name == "Text").PropertyValue);
            using (ResXResourceReader properties = new ResXResourceReader(Path.Combine(dir, "properties.resx")))
                Assert.Equal("Knopf", properties.Cast<System.Collections.DictionaryEntry>().Single(e => (string) e.Key == "button1.Text").Value);
        }

        [Fact]
        public void EmbeddedLogsTranslatedStringsThatAreNoResxAndStillLoads()
        {
            string data = Path.Combine(dir, "data.txt");
            // Plain key=value text, not resx.
            File.WriteAllText(data, "button1.Text=Sichern");
            RunEmbedded(data, (mainForm, host) =>
            {
                // The bad data file is logged, and button1 keeps the translation's own text.
                Assert.Contains("The translated strings are not in a valid resource format.", Field<TextBox>(mainForm, "mmoMappingLog").Text);
                Assert.Equal("Speichern", Find(Field<ResxContainer>(mainForm, "frmEditor"), "button1").Text);
            });
        }

        [Fact]
        public void CommandLineNeedsTheHostAndBothResxFiles()
        {
            // Parameter names ignore case, an unknown "other" is ignored, and a value keeps
            // everything after the first colon, so "C:\b.resx" stays whole.
            CommandLine commandLine = new CommandLine(new[] { "HANDLE:5", "native:a.resx", "translated:C:\\b.resx", "other" });
            Assert.True(commandLine.HasRequiredParams());
            Assert.Equal(5, commandLine.HandleParam());
            Assert.Equal("C:\\b.resx", commandLine.TranslatedResourceFileNameParam());
            // Handle, native and translated must all be present; lang alone does not make up for a
            // missing handle.
            Assert.False(new CommandLine(new[] { "handle:5", "native:a.resx" }).HasRequiredParams());
            Assert.False(new CommandLine(new[] { "native:a.resx", "translated:b.resx", "lang:German" }).HasRequiredParams());
            Assert.False(new CommandLine(new string[0]).HasRequiredParams());
        }
    }
}
