using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ACME.Base;
using ACME.Data;
using ACME.Interface;

namespace ACME.ViewModel
{
    /// <summary>
    /// The program's top view model: language, window scale, translate mode and the four kinds of sync groups.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public MainViewModel()
        {
            SyncGroupVM = new AllSyncGroupDefine { Owner = this, Type = GroupType.AllOutput };
            SyncPairGroupVM = new PairSyncGroupDefine { Owner = this, Type = GroupType.OutputSACD };
            SyncGainGroupVM = new GainSyncGroupDefine { Owner = this, Type = GroupType.OutputGain };
            SyncDelayGroupVM = new DelaySyncGroupDefine { Owner = this, Type = GroupType.OutputDelay };
        }

        public IContext Context { get; set; }

        public SyncMode CurrentSyncMode { get; set; }

        public ISyncConfig SyncLogicConfig { get; set; }

        public string CultureKey { get; set; }

        public ObservableCollection<KeyNamePair> SupportLang { get; } = new ObservableCollection<KeyNamePair>();

        public bool HighDentity { get; set; }

        public bool EnoughHeight { get; set; }

        public bool ShowWindowMax { get; set; }

        public double ScaleX { get; set; } = 1;

        public double ScaleY { get; set; } = 1;

        public bool InTranslateMode { get; set; }

        public AllSyncGroupDefine SyncGroupVM { get; set; }

        public PairSyncGroupDefine SyncPairGroupVM { get; set; }

        public GainSyncGroupDefine SyncGainGroupVM { get; set; }

        public DelaySyncGroupDefine SyncDelayGroupVM { get; set; }

        public bool DisablePairSyncGroup { get; set; }

        public bool ShowSyncGroupSelectButton { get; set; }

        public int UIGroupCount { get; set; }

        public ObservableCollection<string> DelayGroupList { get; } = new ObservableCollection<string>();

        public OutputTypePopupViewVM CurrentOVM { get; } = new OutputTypePopupViewVM();

        /// <summary>
        /// The channel the main window edits: its EQ, filters and curve.
        /// </summary>
        public OutputChannelData CurrentChannel { get; set; }

        /// <summary>
        /// The scene last loaded, null for none.
        /// </summary>
        public AuthSetting CurrentScene
        {
            get { return Context?.ActiveDeviceData?.Auth.FirstOrDefault(s => s.IsCurrent); }
        }

        /// <summary>
        /// The current scene while its password has not been given, else null.
        /// </summary>
        public AuthSetting LockedScene
        {
            get { return CurrentScene != null && CurrentScene.IsLocked ? CurrentScene : null; }
        }

        /// <summary>
        /// After the device data was built again, keeps the channel of the same number, else takes the first.
        /// </summary>
        public void ResetCurrentChannel()
        {
            var channels = Context.ActiveDeviceData.OutputChannelDatas.OfType<OutputChannelData>();
            CurrentChannel = channels.FirstOrDefault(c => c.OutputChannelNo == CurrentChannel?.OutputChannelNo) ?? channels.FirstOrDefault();
        }

        /// <summary>
        /// The mix view shows the cells of the current output channel.
        /// </summary>
        public bool IsCurrentOutput(MixGain cell)
        {
            return CurrentChannel != null && cell.OutputChannelNo == CurrentChannel.OutputChannelNo;
        }

        /// <summary>
        /// Reads the channels' delays back from the device.
        /// </summary>
        public void StartDelaySync()
        {
            Context?.Controller?.ReadDelays();
        }

        /// <summary>
        /// Writes an edited channel, after copying the edit to the channels linked with it in each kind of group.
        /// </summary>
        public void CommitChannel(OutputChannelData channel)
        {
            SyncGroupVM.CopyToLinked(channel);
            SyncPairGroupVM.CopyToLinked(channel);
            SyncGainGroupVM.CopyToLinked(channel);
            SyncDelayGroupVM.CopyToLinked(channel);
            Context?.Controller?.WriteChannel(channel);
        }
    }
}
