/*
 * Splash window that shows startup progress: a status line, a percentage and a timestamped log,
 * with red entries for errors. The window is its own data context, and it raises PropertyChanged
 * for StatusText and ProgressPercent only. SetStatus can be called from any thread because it runs
 * the update on the UI dispatcher. The log methods touch controls directly, so they need the UI
 * thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Configuration;
using System.ComponentModel;
using NLog;
using NLog.Targets;
using Helper = ACME.Web.UpdateHelper;

namespace ACME {
    /// <summary>
    /// Interaction logic for Splash.xaml
    /// </summary>
    public partial class Splash : INotifyPropertyChanged {
        /// <summary>
        /// CenterText is set before the data context is assigned because it never raises
        /// PropertyChanged, so bindings only see the value it has at that moment.
        /// </summary>
        public Splash(string centerText) {
            CenterText = centerText;
            InitializeComponent();
            DataContext = this;
        }

        private string _statusText;

        public string StatusText {
            get { return _statusText; }
            set {
                // Setting the same text again raises no event.
                if (_statusText != value) {
                    _statusText = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this, new PropertyChangedEventArgs("StatusText"));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private int _progressPercent = 0;
        public int ProgressPercent {
            get { return _progressPercent; }
            set {
                if (value != _progressPercent) {
                    _progressPercent = value;

                   
                     if (PropertyChanged != null) {
                            PropertyChanged(this, new PropertyChangedEventArgs("ProgressPercent"));
                     }
                }
            }
        }

        private string _centerText;
        public string CenterText {
            get { return _centerText; }
            set { _centerText = value; }
        }

        private int _progress;

        /// <summary>
        /// The update runs synchronously on the UI thread at Render priority. The default percent
        /// of -1 leaves the bar alone: SetStatus("x") keeps the old value, while SetStatus("x", 40)
        /// sets it to 40.
        /// </summary>
        public void SetStatus(string statusText, int percent = -1) {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => {
                StatusText = statusText;
                if (percent >= 0) ProgressPercent = percent;
            }));
        }

        public void AppendLogText(string text) {
            // The document's first block must be a Paragraph, or Add throws a null reference
            // exception.
            var blk = logDoc.Blocks.First() as Paragraph;
            blk.Inlines.Add(string.Format("[{0}] :", DateTime.Now));
            blk.Inlines.Add(new Run(text));

            blk.Inlines.Add(new LineBreak());
            loadingV.Text = text;
            // The empty action, invoked at Render priority, lets pending rendering run, so the new
            // line is drawn even while startup work holds the UI thread.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => { }));
        }

        public void AppendLogError(string errMsg) {
            var blk = logDoc.Blocks.First() as Paragraph;
            // Unlike AppendLogText, this shows only a short time, leaves loadingV unchanged and
            // forces no repaint.
            blk.Inlines.Add(DateTime.Now.ToShortTimeString());
            blk.Inlines.Add(new Span(new Run(errMsg)) { Foreground = Brushes.Red });
            blk.Inlines.Add(new LineBreak());
        }

        /// <summary>
        /// Plain storage with no change notification, separate from ProgressPercent.
        /// </summary>
        public int Progress {
            get { return _progress; }

            set { _progress = value; }
        }

        private void BtnLog_Click(object sender, RoutedEventArgs e) {

            // Only works when the logging configuration defines a memory target named "memory";
            // otherwise the click does nothing.
            var memTarget = LogManager.Configuration.FindTargetByName<MemoryTarget>("memory");
            if (memTarget != null) {
                // The captured log entries are joined with newlines into one upload. The result is
                // then written to the boot log.
                var result = Helper.UploadBootLog(string.Join("\n", memTarget.Logs));
                (Application.Current as ElriFen.App).LogBootInfo("jdoe@mail.example 送支援結果:" + result);
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // Shuts down the whole application, not just this window.
            Application.Current.Shutdown();
        }
    }
}
