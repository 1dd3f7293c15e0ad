/*
 * Implements a translation editor window that shows every built-in UI text key in a grid next to a
 * reference language and one editable target language. Built-in texts come from compiled resource
 * dictionaries, and per-language override files next to the executable are layered on top. The
 * DataTable backs the grid, while allLang tracks each key's original, last-saved and current value
 * per language. Committed cell edits update allLang, and saving writes the target language's
 * changed entries back to its override XAML file. The window also prompts before losing unsaved
 * edits and remembers the chosen target language in the exe config.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Data;
using System.Text;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using System.Configuration;
using System.ComponentModel;
using System.Collections.Generic;
using ACME.ViewModel;
using ElriFen;
using Microsoft.International.Converters.TraditionalChineseToSimplifiedConverter;

namespace ACME
{
    /// <summary>
    /// Interaction logic for Translate.xaml
    /// </summary>
    public partial class Translate : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Private_Variable

        /// <summary>
        /// Kept but not read by any shown code; the live application used for pushing texts is
        /// taken from Application.Current instead.
        /// </summary>
        private ElriFen.App app;
        private UIBase.MainWindowBase window;
        private MainViewModel mvm;
        /// <summary>
        /// Grid source with columns KEY (primary key), 所有語系 (reference text), IsDirty, and one
        /// "Lang_&lt;name&gt;" column per supported language added in LoadLanguages.
        /// </summary>
        private DataTable resourceLang;

        /// <summary>
        /// Language name to key to item; the item holds the built-in value (OrigValue), last saved
        /// or loaded value (OldValue) and edited value (CurrentValue).
        /// </summary>
        private Dictionary<string, SortedDictionary<string, DictionaryItem>> allLang;
        /// <summary>
        /// Language name to its grid column, so TargetLang can switch which single language column
        /// is visible.
        /// </summary>
        private Dictionary<string, DataGridColumn> gridDicColumns;

        #endregion Private_Variable

        #region Public_Event

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion Public_Event

        #region Public_Property

        KeyNamePair refLang;
        /// <summary>
        /// Selecting a reference language refills the 所有語系 column of every row with that language's
        /// built-in text, not its override. When rows exist, allLang must already contain the
        /// language's name or the indexer throws.
        /// </summary>
        public KeyNamePair RefLang
        {
            get { return this.refLang; }
            set
            {
                this.refLang = value;
                foreach (System.Data.DataRow dr in this.resourceLang.Rows)
                {
                    // Cleared first so a key the reference language lacks shows empty instead of
                    // the previous language's text.
                    dr["所有語系"] = "";
                    DictionaryItem item;
                    if (this.allLang[refLang.Name].TryGetValue(dr["KEY"].ToString(), out item))
                    {
                        dr["所有語系"] = item.OrigValue;
                    }
                }
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RefLang"));
            }
        }

        KeyNamePair targetLang;
        /// <summary>
        /// Switching the target language first offers to save unsaved edits of the old one, then
        /// hides the old column and shows the new one.
        /// </summary>
        public KeyNamePair TargetLang
        {
            get { return this.targetLang; }
            set
            {
                SaveResult result = SaveResult.Yes;
                // No prompt on the first assignment, when targetLang is still null, so
                // constructing the window never triggers a save dialog.
                if (this.targetLang != value && this.targetLang != null && value != null && this.HasDirtyValue())
                    result = this.Save();
                // A failed save (Error) leaves the old target language and its column unchanged,
                // so the edits are not lost.
                if (result != SaveResult.Yes && result != SaveResult.No)
                    return;
                // During construction gridDicColumns is still empty, so these lookups miss;
                // LoadLanguages sets the initial visibility itself.
                if (this.targetLang != null && this.gridDicColumns.ContainsKey(targetLang.Name))
                    this.gridDicColumns[targetLang.Name].Visibility = Visibility.Collapsed;
                if (value != null)
                {
                    if (this.gridDicColumns.ContainsKey(value.Name))
                    {
                        this.gridDicColumns[value.Name].Visibility = Visibility.Visible;
                    }
                }
                this.targetLang = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("TargetLang"));
            }
        }

        #endregion Public_Property

        #region Constructor

        /// <summary>
        /// The order matters: columns and primary key exist before any row is added, and RefLang
        /// and TargetLang are set while the table is still empty, so their setters touch no rows.
        /// </summary>
        public Translate(ElriFen.App app, UIBase.MainWindowBase window)
        {
            this.resourceLang = new DataTable();
            this.allLang = new Dictionary<string, SortedDictionary<string, DictionaryItem>>();
            this.gridDicColumns = new Dictionary<string, DataGridColumn>();
            this.app = app;
            this.window = window;
            this.mvm = app.FindResource("MainViewModel") as MainViewModel;
            var keyColumn = resourceLang.Columns.Add("KEY", typeof(string));
            resourceLang.Columns.Add("所有語系", typeof(string));
            resourceLang.Columns.Add("IsDirty", typeof(bool));
            // The primary key on KEY lets FindAKeyword use Rows.Find for an exact key lookup.
            resourceLang.PrimaryKey = new System.Data.DataColumn[] { keyColumn };
            InitializeComponent();
            // First throws if no supported language matches the current culture key.
            this.RefLang = this.mvm.SupportLang.First(x => x.Key == this.mvm.CultureKey);
            // Despite its name, this setting holds the target language name written by
            // Translate_Closed; an unknown or missing name falls back to the reference language.
            var savedTargetLang = System.Configuration.ConfigurationManager.AppSettings["Translate-RefLang"];
            if (!string.IsNullOrEmpty(savedTargetLang))
            {
                var matchLang = this.mvm.SupportLang.FirstOrDefault(x => x.Name == savedTargetLang);
                if (matchLang != null)
                {
                    this.TargetLang = matchLang;
                }
                else
                {
                    this.TargetLang = this.RefLang;
                }
            }
            else
            {
                this.TargetLang = this.RefLang;
            }

            this.DataContext = this;
            // Fills the table only after both languages are chosen, because LoadLanguages compares
            // each column against TargetLang and fills 所有語系 from RefLang.
            this.LoadLanguages();

            #region Hander_Item_Source

            this.ItemGrid.DataContext = this.resourceLang;
            this.ItemGrid.SelectedIndex = 0;
            #endregion
        }

        #endregion Constructor

        #region Public_Method

        /// <summary>
        /// Merges the shared UI base dictionary with the application's dictionary for one culture.
        /// For a key in both, the application's text wins because it is written second.
        /// </summary>
        public SortedDictionary<string, string> GetDictionary(string cultureKey = "zh-CHS")
        {
            // The program shows zh-CHT as the Simplified texts converted to Traditional (Language_Config),
            // so the editor reads it the same way.
            bool convert = cultureKey == "zh-CHT";
            if (convert)
            {
                cultureKey = "zh-CHS";
            }
            string uiBaseXamlPath = "/ACMEUIBase;component/Language/" + cultureKey + ".xaml";
            string appXamlPath = "/SOLDELOR;component/Language/" + cultureKey + ".xaml";
            // A missing dictionary yields an empty set here rather than an exception, so a culture
            // without one of the files still loads the other.
            Dictionary<string, string> uiBaseTexts = LoadResourceDictionary(uiBaseXamlPath);
            Dictionary<string, string> appTexts = LoadResourceDictionary(appXamlPath);
            SortedDictionary<string, string> result = new SortedDictionary<string, string>();
            foreach (string key in uiBaseTexts.Keys)
            {
                result[key] = uiBaseTexts[key];
            }
            foreach (string key in appTexts.Keys)
            {
                result[key] = appTexts[key];
            }
            if (convert)
            {
                foreach (string key in result.Keys.ToList())
                {
                    // The conversion runs on every merged value, so zh-CHT keys are exactly the
                    // zh-CHS keys.
                    result[key] = ChineseConverter.Convert(result[key], ChineseConversionDirection.SimplifiedToTraditional);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a XAML resource dictionary and returns each key and value as text. Pack paths are
        /// relative component URIs; override files are absolute file paths.
        /// </summary>
        private Dictionary<string, string> LoadResourceDictionary(string path, bool isPack = true)
        {
            var success = false;
            Dictionary<string, string> resultDictionary = new Dictionary<string, string>();
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            try
            {
                // Setting Source loads the file; a missing or malformed file throws here and the
                // method returns an empty dictionary.
                resourceDictionary.Source = new Uri(path, isPack ? UriKind.Relative : UriKind.Absolute);
                success = true;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
            if (success)
            {
                try
                {
                    foreach (var key in resourceDictionary.Keys)
                    {
                        // An exception while reading entries is swallowed, so the result keeps
                        // whatever entries were read before it.
                        resultDictionary[key.ToString()] = resourceDictionary[key].ToString();
                    }
                }
                catch { }
            }
            return resultDictionary;
        }

        #endregion Public_Method

        #region Private_Method

        /// <summary>
        /// Builds the grid in stages: one column and one empty dictionary per language, rows for
        /// the zh-CHS keys, built-in texts of the other languages, file overrides, and finally the
        /// cell values. zh-CHS must be among SupportLang, or allLang["zh-CHS"] throws.
        /// </summary>
        private void LoadLanguages()
        {
            // Subscribed here so cell commits reach allLang; edits change the DataTable through
            // the binding, but saving reads allLang.
            this.ItemGrid.CellEditEnding += this.ItemGrid_CellEditEnding;

            #region Add_Column

            foreach (KeyNamePair ln in this.mvm.SupportLang)
            {
                this.resourceLang.Columns.Add("Lang_" + ln.Name, typeof(string));

                // Build columns and add it to listview.
                DataGridTextColumn langColumn = new DataGridTextColumn()
                {
                    Header = ln.DisplayText,
                };

                langColumn.Width = 350;
                // Binding by column name ties the grid column to the matching "Lang_<name>"
                // DataTable column.
                langColumn.Binding = new Binding("Lang_" + ln.Name);
                this.ItemGrid.Columns.Add(langColumn);
                this.gridDicColumns.Add(ln.Name, langColumn);

                // Hide or unhide column by target lang view.
                if (this.TargetLang != ln)
                {
                    this.gridDicColumns[ln.Name].Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.gridDicColumns[ln.Name].Visibility = System.Windows.Visibility.Visible;
                }

                // Add language Dictionary;
                this.allLang[ln.Name] = new SortedDictionary<string, DictionaryItem>();
            }

            #endregion Add_Column

            // Setup base language rows.
            foreach (var kvp in this.GetDictionary("zh-CHS"))
            {
                // Keys starting with "Admin_" get no row and no zh-CHS item, so they can be
                // neither edited nor found by key.
                if (kvp.Key.StartsWith("Admin_")) continue;
                DataRow dataRow = this.resourceLang.NewRow();
                dataRow["KEY"] = kvp.Key;
                this.resourceLang.Rows.Add(dataRow);
                DictionaryItem item = new DictionaryItem()
                {
                    Key = kvp.Key
                };
                item.Culture = "zh-CHS";
                item.OrigValue = kvp.Value;
                item.OldValue = kvp.Value;
                item.CurrentValue = kvp.Value;
                // zh-CHS keys alone decide which rows exist; keys found only in other languages
                // are stored but never shown.
                this.allLang["zh-CHS"][kvp.Key] = item;
            }

            // Setup allLang dictionary.
            foreach (KeyNamePair ln in this.mvm.SupportLang.Where(x => x.Name != "zh-CHS"))
            {
                foreach (var kvp in this.GetDictionary(ln.Name))
                {
                    DictionaryItem item = new DictionaryItem()
                    {
                        Key = kvp.Key
                    };
                    item.Culture = ln.Name;
                    item.OrigValue = kvp.Value;
                    item.OldValue = kvp.Value;
                    item.CurrentValue = kvp.Value;
                    this.allLang[ln.Name][kvp.Key] = item;
                }
            }

            // Setup current edit lang in ListView.
            foreach (KeyNamePair ln in this.mvm.SupportLang)
            {
                // The override file for a language is "<name>.xaml" in the entry assembly's
                // folder, the same path the save code writes.
                var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\" + ln.Name + ".xaml";
                if (File.Exists(path))
                {
                    foreach (KeyValuePair<string, string> kvp in this.LoadResourceDictionary(path, false))
                    {
                        // An override for a key the built-in dictionary lacks gets an item with an
                        // empty original value, as a cell edit of such a key does.
                        if (!this.allLang[ln.Name].ContainsKey(kvp.Key)) this.allLang[ln.Name][kvp.Key] = new DictionaryItem() { Key = kvp.Key, Culture = ln.Name, OrigValue = "" };
                        var data = this.allLang[ln.Name][kvp.Key];
                        data.CurrentValue = kvp.Value;
                        // OldValue is set to the override so loaded overrides do not count as
                        // unsaved edits, while OrigValue keeps the built-in text.
                        data.OldValue = kvp.Value;
                    }
                }
            }

            // Add resource to table row.
            foreach (DataRow dr in this.resourceLang.Rows)
            {
                var key = dr["KEY"].ToString();
                foreach (KeyNamePair ln in this.mvm.SupportLang)
                {
                    // A language lacking a key leaves its cell DBNull.
                    if (this.allLang[ln.Name].ContainsKey(key))
                    {
                        dr["Lang_" + ln.Name] = this.allLang[ln.Name][key].CurrentValue;
                        if (ln.Name == this.RefLang.Name)
                        {
                            // The reference column gets the built-in text, matching what the
                            // RefLang setter shows.
                            dr["所有語系"] = this.allLang[ln.Name][key].OrigValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a committed cell edit into allLang for the current target language, the only
        /// visible and editable language column.
        /// </summary>
        private void ItemGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits are ignored, so CurrentValue only changes on commit.
            if (e.EditAction != DataGridEditAction.Commit)
                return;
            var drv = e.Row.Item as DataRowView;
            if (drv == null)
                return;
            Console.WriteLine(drv["KEY"]);
            var key = drv["KEY"].ToString();
            var target = e.EditingElement as TextBox;
            if (target == null)
                return;
            var newValue = target.Text;
            // A key with no item yet, for example a zh-CHS key the target language lacks, gets a
            // new item with empty original and saved values, so it differs from the original and
            // counts as changed.
            if (this.allLang[this.TargetLang.Name].ContainsKey(key))
            {
                this.allLang[this.TargetLang.Name][key].CurrentValue = newValue;
            }
            else
            {
                var newItem = new DictionaryItem();
                newItem.Key = key;
                newItem.OrigValue = "";
                newItem.OldValue = "";
                newItem.CurrentValue = newValue;
                this.allLang[this.TargetLang.Name][key] = newItem;
            }
        }

        /// <summary>
        /// Applies the target language column to the running application without writing any file.
        /// </summary>
        private void btnUpdateUI_Click(object sender, RoutedEventArgs e)
        {
            var cultureKey = this.TargetLang.Name;
            var currentApp = (ElriFen.App)System.Windows.Application.Current;
            // Update current UI Lang Dictionary.
            foreach (DataRow dr in this.resourceLang.Rows)
            {
                // Every row is pushed, not only edited ones; a DBNull cell becomes an empty string
                // through ToString.
                currentApp.UpdataLanguageItem(dr["KEY"].ToString(), dr["Lang_" + cultureKey].ToString());
            }
            // Update Lang without save value to file.
            UIBase.MainWindowBase mainWindow = currentApp.MainWindow as UIBase.MainWindowBase;
            if (mainWindow != null)
            {
                // Tells the main window to refresh its texts after the dictionary update.
                mainWindow.LangChanged();
            }
        }

        /// <summary>
        /// Writes the override file for the target language only; other languages are passed over
        /// by the loop.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            foreach (KeyNamePair ln in this.mvm.SupportLang)
            {
                if (ln == this.TargetLang)
                {
                    // Only entries differing from the built-in wording are written; the file is
                    // rebuilt from scratch each time, also when unsaved edits leave it empty, so an
                    // override reverted to the original drops out of it.
                    var changedList = this.allLang[ln.Name].Where(x => x.Value.DiffFromOrig).ToList();
                    // Also writes when nothing differs from the original but edits are pending.
                    if (changedList.Count > 0 || this.HasDirtyValue())
                    {
                        string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\" + ln.Name + ".xaml";
                        var settings = new XmlWriterSettings();
                        settings.Encoding = Encoding.UTF8;
                        settings.Indent = true;
                        settings.OmitXmlDeclaration = true;
                        var success = false;
                        try
                        {
                            // FileMode.Create truncates an existing file, and FileShare.None makes
                            // the open fail if another program holds the file.
                            using (Stream s = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                            using (XmlWriter writer = XmlWriter.Create(s, settings))
                            {
                                writer.WriteStartElement("ResourceDictionary", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                                writer.WriteAttributeString("xmlns", "x", null, "http://schemas.microsoft.com/winfx/2006/xaml");
                                writer.WriteAttributeString("xmlns", "sys", null, "clr-namespace:System;assembly=mscorlib");
                                // Each changed entry is written as <sys:String
                                // x:Key="key">text</sys:String>, the form LoadResourceDictionary
                                // reads back.
                                foreach (var item in changedList)
                                {
                                    writer.WriteStartElement("sys", "String", null);
                                    writer.WriteAttributeString("x", "Key", null, item.Key);
                                    writer.WriteString(item.Value.CurrentValue);
                                    writer.WriteEndElement();
                                }
                                writer.WriteEndElement();
                                writer.Flush();
                            }
                            success = true;
                        }
                        catch (System.Exception)
                        {
                            new MessageBox("File saving failed. Please check you don't have this file open in other program.", "Error", MessageBoxImage.Error, MessageBoxButton.OK).ShowDialog();
                            success = false;
                        }
                        if (success)
                        {
                            // Only after a successful write are edits marked saved by copying
                            // CurrentValue into OldValue, reverted ones included.
                            foreach (var item in this.allLang[ln.Name])
                            {
                                item.Value.OldValue = item.Value.CurrentValue;
                            }
                            new MessageBox("File saved successfully.", "ACME: Saved", MessageBoxImage.Asterisk, MessageBoxButton.OK).ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the row for a keyword: first as an exact zh-CHS key, otherwise as a substring of
        /// the target language's text, taking the first matching row.
        /// </summary>
        public void FindAKeyword(string keyword)
        {
            // Find in all grid.
            DataRow dr = null;
            if (this.allLang["zh-CHS"].ContainsKey(keyword))
            {
                dr = this.resourceLang.Rows.Find(keyword);
            }
            else
            {
                // The keyword is escaped so its own wildcard and quote characters match literally
                // inside the LIKE pattern. An empty keyword gives '%%', which matches the first
                // row whose target cell is not null.
                var targetRows = this.resourceLang.Select("[Lang_" + this.targetLang.Name + "] like '%" + EscapeFilterValue(keyword) + "%'");
                if (targetRows.Length != 0)
                {
                    dr = targetRows[0];
                }
            }
            if (dr != null)
            {
                // The DataRow is mapped back to its grid item by walking the items, because the
                // grid holds DataRowView wrappers.
                foreach (object x in this.ItemGrid.Items)
                {
                    var rowView = x as DataRowView;
                    if (rowView != null && rowView.Row == dr)
                    {
                        this.ItemGrid.ScrollIntoView(x);
                        this.ItemGrid.SelectedItem = x;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Escapes a value for a DataTable filter LIKE literal: "*", "%", "[" and "]" are wrapped
        /// in brackets and a single quote is doubled. For example, "50%" becomes "50[%]" and "it's"
        /// becomes "it''s".
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            // A null or empty value is returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;
            var sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Closing runs the unsaved-changes prompt. Answering No closes and discards the edits,
        /// while a failed write keeps the window open.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            SaveResult s = Save();
            if (s == SaveResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            if (s == SaveResult.Error)
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Runs after the window has closed. It stores the target language name in the exe config
        /// so the next window starts with it.
        /// </summary>
        private void Translate_Closed(object sender, EventArgs e)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (!config.AppSettings.Settings.AllKeys.Contains("Translate-RefLang"))
            {
                config.AppSettings.Settings.Add("Translate-RefLang", this.TargetLang.Name);
            }
            else
            {
                config.AppSettings.Settings["Translate-RefLang"].Value = this.TargetLang.Name;
            }
            config.Save();
            // Refreshing the section makes ConfigurationManager.AppSettings return the new value
            // without a restart.
            ConfigurationManager.RefreshSection("appSettings");
            // Clears the shared view model's translate-mode flag.
            this.mvm.InTranslateMode = false;
        }

        /// <summary>
        /// Only the target language is checked; unsaved edits of other languages are never
        /// considered.
        /// </summary>
        private bool HasDirtyValue()
        {
            return this.allLang[this.TargetLang.Name].Values.Any(x => x.Dirty);
        }

        /// <summary>
        /// Returns Yes when there is nothing to save or the write succeeded, No when the user
        /// declines, and Error when the file cannot be written.
        /// </summary>
        private SaveResult Save()
        {
            if (HasDirtyValue())
            {
                MessageBox mb = new MessageBox("You changed language values but not yet saved. Do you want to save?\n(Choosing \"No\" will discard the changes)", "Save?", MessageBoxImage.Asterisk, MessageBoxButton.YesNo);
                var dialogResult = mb.ShowDialog();
                // Only an explicit false counts as No; a null dialog result goes on to save.
                if (dialogResult != null && dialogResult != true)
                {
                    return SaveResult.No;
                }
                else
                {
                    var changedLang = this.TargetLang;
                    // The list is copied before writing, so the file is written from a fixed
                    // snapshot.
                    var changedList = new List<KeyValuePair<string, DictionaryItem>>(this.allLang[changedLang.Name].Where(x => x.Value.DiffFromOrig));
                    if (changedList.Count > 0 || this.HasDirtyValue())
                    {
                        string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\" + changedLang.Name + ".xaml";
                        var settings = new XmlWriterSettings();
                        settings.Encoding = Encoding.UTF8;
                        settings.Indent = true;
                        settings.OmitXmlDeclaration = true;
                        try
                        {
                            using (Stream s = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                            using (XmlWriter writer = XmlWriter.Create(s, settings))
                            {
                                writer.WriteStartElement("ResourceDictionary", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                                writer.WriteAttributeString("xmlns", "x", null, "http://schemas.microsoft.com/winfx/2006/xaml");
                                writer.WriteAttributeString("xmlns", "sys", null, "clr-namespace:System;assembly=mscorlib");
                                // Writes the same XAML shape as btnSave_Click.
                                foreach (var item in changedList)
                                {
                                    writer.WriteStartElement("sys", "String", null);
                                    writer.WriteAttributeString("x", "Key", null, item.Key);
                                    writer.WriteString(item.Value.CurrentValue);
                                    writer.WriteEndElement();
                                }
                                writer.WriteEndElement();
                                writer.Flush();
                            }
                        }
                        catch (System.Exception)
                        {
                            new MessageBox("File saving failed. Please check you don't have this file open in other program.", "Error", MessageBoxImage.Error, MessageBoxButton.OK).ShowDialog();
                            return SaveResult.Error;
                        }
                        // Reached only after a successful write, since the catch returns Error
                        // first, so a failed save keeps the edits dirty.
                        foreach (var item in this.allLang[changedLang.Name])
                        {
                            item.Value.OldValue = item.Value.CurrentValue;
                        }
                        new MessageBox("File saved successfully.", "ACME: Saved", MessageBoxImage.Asterisk, MessageBoxButton.OK).ShowDialog();
                    }
                    // With every edit reverted to the built-in wording the file is rewritten
                    // empty, so no stale override is loaded again.
                    return SaveResult.Yes;
                }
            }
            return SaveResult.Yes;
        }

        /// <summary>
        /// Trimming keeps surrounding spaces in the search box from breaking an exact key match.
        /// </summary>
        private void searchBtn_Click(object sender, RoutedEventArgs e)
        {
            this.FindAKeyword(this.searchBox.Text.Trim());
        }

        #endregion Private_Method
    }
}
