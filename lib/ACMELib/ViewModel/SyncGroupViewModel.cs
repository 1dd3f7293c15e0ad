/*
 * Defines groups of output channels whose settings are kept equal. The four kinds of group differ
 * in which link status they use and which parts of a channel they copy. Setup builds the numbered
 * groups and the list of ungrouped channels, and SetChToGroup, InsertIntoUndefine and ClearDefine
 * move channels between them through Move, which also sets each channel's link status.
 * StartLinking makes each group's members take its main channel's values; CopyToLinked then passes
 * each later edit of a member to the rest of its group. Channels come from the owner's active
 * device data, so with no owner the steps that work per channel act on none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ACME.Base;
using ACME.Data;
using ACME.Interface;
using PropertyChanged;

namespace ACME.ViewModel
{
    public enum GroupType
    {
        AllOutput,
        OutputSACD,
        OutputGain,
        OutputDelay,
    }

    public enum SyncMode
    {
        PC,
    }

    [AddINotifyPropertyChangedInterface]
    public class OutputChannelItem
    {
        public uint ChNo { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Empty means the item sits in UnDefines; otherwise it holds the key of its group, as Move
        /// sets it.
        /// </summary>
        public string BelongGroup { get; set; } = "";
    }

    [AddINotifyPropertyChangedInterface]
    public class OutputChannelSyncGroup
    {
        public string Key { get; set; }

        public ObservableCollection<OutputChannelItem> Items { get; set; } = new ObservableCollection<OutputChannelItem>();

        /// <summary>
        /// The member copied from when linking starts: Move sets it to the first channel added and,
        /// when that channel leaves, to the first remaining one, or to null once the group is
        /// empty.
        /// </summary>
        public uint? MainChNo { get; set; }
    }

    /// <summary>
    /// Groups of output channels that are edited together; T is the channel number type.
    /// Each kind of define links its own part of the channel (see LinkStatusOf and CopyParts).
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public abstract class SyncGroupViewModel<T>
    {
        /// <summary>The view model whose context supplies the channels; null for a dialog's copy.</summary>
        public MainViewModel Owner { get; set; }

        public GroupType Type { get; set; }

        public bool IsUIUse { get; set; }

        /// <summary>
        /// Virtual so DelaySyncGroupDefine can derive a default; Setup reads it to decide how many
        /// groups to build.
        /// </summary>
        public virtual int GroupCount { get; set; }

        public int ChannelCount { get; set; }

        public bool AutoActive { get; set; }

        public bool SupportRelate { get; set; }

        /// <summary>
        /// When set, StartLinking marks members as linked without copying values from the main
        /// channel.
        /// </summary>
        public bool RelatePolicy { get; set; }

        public bool RelateKeepDiff { get; set; }

        public bool SupportUIConfig { get; set; }

        public bool SupportGain { get; set; }

        public bool SupportEQ { get; set; }

        public bool SupportFilter { get; set; }

        public bool IncludeGain { get; set; }

        public bool IncludeEQ { get; set; }

        public bool IncludeFilter { get; set; }

        public bool IncludeDelay { get; set; }

        /// <summary>
        /// Row i lists the channel numbers that group i starts with when Setup runs with
        /// useDefault.
        /// </summary>
        public List<T[]> DefaultGroupSetting { get; set; }

        public ObservableCollection<OutputChannelSyncGroup> Defines { get; set; } = new ObservableCollection<OutputChannelSyncGroup>();

        public ObservableCollection<OutputChannelItem> UnDefines { get; set; } = new ObservableCollection<OutputChannelItem>();

        protected IEnumerable<OutputChannelData> Channels
        {
            get
            {
                var data = Owner?.Context?.ActiveDeviceData;
                // OfType drops entries that are not OutputChannelData, so only those channels take
                // part in grouping.
                return data == null ? Enumerable.Empty<OutputChannelData>() : data.OutputChannelDatas.OfType<OutputChannelData>();
            }
        }

        /// <summary>
        /// The link state this kind of define keeps on a channel.
        /// </summary>
        public abstract LinkStatus LinkStatusOf(OutputChannelData channel);

        /// <summary>
        /// Copies what this define links from one channel to another.
        /// </summary>
        protected virtual void CopyParts(OutputChannelData target, OutputChannelData source)
        {
            // Subclasses that link a fixed part override this and ignore some of the Include
            // flags.
            target.CopyFrom(source, IncludeEQ, IncludeFilter, IncludeGain, IncludeDelay);
        }

        /// <summary>
        /// The channels group index takes by default.
        /// </summary>
        protected virtual IEnumerable<uint> DefaultChannels(int index)
        {
            // An index past the last row gives no channels, so extra groups start empty.
            if (DefaultGroupSetting == null || index >= DefaultGroupSetting.Count)
            {
                return Enumerable.Empty<uint>();
            }
            // Convert.ToUInt32 accepts any numeric T and throws OverflowException for a negative
            // value.
            return DefaultGroupSetting[index].Select(ch => Convert.ToUInt32(ch));
        }

        /// <summary>
        /// Rebuilds GroupCount empty groups keyed "1".."GroupCount"; with useDefault each takes its default channels,
        /// with withUndefines every other channel of the device is listed as undefined.
        /// </summary>
        public void Setup(bool useDefault, bool withUndefines)
        {
            // Clearing both lists first means a second Setup discards earlier assignments rather
            // than merging them.
            Defines.Clear();
            UnDefines.Clear();
            for (int i = 1; i <= GroupCount; i++)
            {
                // Keys are 1-based strings, e.g. GroupCount 3 gives "1", "2" and "3", and Move
                // matches its group argument against them.
                Defines.Add(new OutputChannelSyncGroup { Key = i.ToString() });
            }
            var channels = Channels.ToList();
            if (useDefault)
            {
                for (int i = 0; i < Defines.Count; i++)
                {
                    foreach (uint no in DefaultChannels(i))
                    {
                        var channel = channels.FirstOrDefault(c => c.OutputChannelNo == no);
                        // A number missing from the device, or already placed in an earlier group,
                        // is skipped, so a channel listed in two default rows stays in the first.
                        if (channel == null || FindItem(no) != null)
                        {
                            continue;
                        }
                        Defines[i].Items.Add(new OutputChannelItem { ChNo = no, Name = channel.Name, BelongGroup = Defines[i].Key });
                        // The first default channel that exists becomes the main channel, e.g. row
                        // {4, 5} with both present makes 4 the main.
                        Defines[i].MainChNo = Defines[i].MainChNo ?? no;
                    }
                }
            }
            if (withUndefines)
            {
                // This runs after the defaults, so only channels that no group took are listed;
                // Setup leaves the channels' link status as it was.
                foreach (var channel in channels.Where(c => FindItem(c.OutputChannelNo) == null))
                {
                    UnDefines.Add(new OutputChannelItem { ChNo = channel.OutputChannelNo, Name = channel.Name });
                }
            }
        }

        /// <summary>
        /// Moves a channel into the group with that key, or out of every group for "".
        /// </summary>
        public void SetChToGroup(T ch, string group)
        {
            // A null group counts as "", so the channel becomes ungrouped.
            Move(Convert.ToUInt32(ch), group ?? "");
        }

        public void InsertIntoUndefine(OutputChannelItem item)
        {
            Move(item.ChNo, "");
        }

        public void ClearDefine()
        {
            foreach (var define in Defines)
            {
                // ToList takes a snapshot because Move removes items from define.Items during the
                // loop.
                foreach (var item in define.Items.ToList())
                {
                    Move(item.ChNo, "");
                }
                define.MainChNo = null;
            }
        }

        /// <summary>
        /// Each group's members take what the define includes from its main channel and are marked linking.
        /// </summary>
        public void StartLinking()
        {
            // Clearing every Linking flag first means channels no longer in any group stop
            // linking; their LinkingGroup values stay.
            StopLinking();
            var channels = Channels.ToList();
            foreach (var define in Defines)
            {
                // Items with no matching device channel are dropped, so a group can link fewer
                // channels than it lists.
                var members = define.Items.Select(i => channels.FirstOrDefault(c => c.OutputChannelNo == i.ChNo)).Where(c => c != null).ToList();
                uint? main = MainOf(define);
                // When the main number is null or is not on the device, source is null and members
                // are marked linked without any copy.
                var source = members.FirstOrDefault(c => c.OutputChannelNo == main);
                foreach (var member in members)
                {
                    if (source != null && member != source && !RelatePolicy)
                    {
                        CopyParts(member, source);
                    }
                    // Every member, the source included, is marked, so an edit to any of them
                    // spreads through CopyToLinked.
                    LinkStatusOf(member).Linking = true;
                    LinkStatusOf(member).LinkingGroup = define.Key;
                }
            }
            // The settings are written once, after all groups are updated.
            Owner?.Context?.Controller?.WriteSettings();
        }

        public void StopLinking()
        {
            foreach (var channel in Channels)
            {
                // Only Linking is reset, and LinkingGroup keeps its value, so CopyToLinked relies
                // on Linking alone to skip stopped channels.
                LinkStatusOf(channel).Linking = false;
            }
        }

        /// <summary>
        /// After an edit of a linking channel, the other linking channels of its group take the same values.
        /// </summary>
        public void CopyToLinked(OutputChannelData source)
        {
            // Members are found by LinkingGroup key, not by the define's item list, e.g. an edit
            // to a channel linking in "1" reaches every other linking channel whose LinkingGroup
            // is "1".
            var status = LinkStatusOf(source);
            if (!status.Linking)
            {
                return;
            }
            foreach (var channel in Channels.Where(c => c != source && LinkStatusOf(c).Linking && LinkStatusOf(c).LinkingGroup == status.LinkingGroup))
            {
                CopyParts(channel, source);
            }
        }

        /// <summary>
        /// After a reconnect, each channel a group still holds takes the link state the channel of the same number had
        /// in that group before it.
        /// </summary>
        public void KeepLinkStates(IDeviceData before)
        {
            // Old and new device data are matched by channel number.
            var old = before.OutputChannelDatas.OfType<OutputChannelData>().ToList();
            foreach (var define in Defines)
            {
                foreach (var item in define.Items)
                {
                    var was = old.FirstOrDefault(c => c.OutputChannelNo == item.ChNo);
                    var channel = Channels.FirstOrDefault(c => c.OutputChannelNo == item.ChNo);
                    // Only a channel whose earlier state named this same group is restored, so a
                    // channel moved to another group keeps its current state.
                    if (was != null && channel != null && LinkStatusOf(was).LinkingGroup == define.Key)
                    {
                        LinkStatusOf(channel).Assign(LinkStatusOf(was));
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so that PairSyncGroupDefine can choose the main channel by side.
        /// </summary>
        protected virtual uint? MainOf(OutputChannelSyncGroup define)
        {
            return define.MainChNo;
        }

        /// <summary>
        /// Copies the settings and builds new groups and items, so the target can be edited without
        /// changing this instance; DefaultGroupSetting is shared by reference, and Owner, Type and
        /// IsUIUse are not copied.
        /// </summary>
        protected void CloneBaseTo(SyncGroupViewModel<T> target)
        {
            target.GroupCount = GroupCount;
            target.ChannelCount = ChannelCount;
            target.AutoActive = AutoActive;
            target.SupportRelate = SupportRelate;
            target.RelatePolicy = RelatePolicy;
            target.RelateKeepDiff = RelateKeepDiff;
            target.SupportUIConfig = SupportUIConfig;
            target.SupportGain = SupportGain;
            target.SupportEQ = SupportEQ;
            target.SupportFilter = SupportFilter;
            target.IncludeGain = IncludeGain;
            target.IncludeEQ = IncludeEQ;
            target.IncludeFilter = IncludeFilter;
            target.IncludeDelay = IncludeDelay;
            target.DefaultGroupSetting = DefaultGroupSetting;
            target.Defines = new ObservableCollection<OutputChannelSyncGroup>(Defines.Select(d => new OutputChannelSyncGroup
            {
                Key = d.Key,
                MainChNo = d.MainChNo,
                Items = new ObservableCollection<OutputChannelItem>(d.Items.Select(Copy)),
            }));
            target.UnDefines = new ObservableCollection<OutputChannelItem>(UnDefines.Select(Copy));
        }

        private static OutputChannelItem Copy(OutputChannelItem item)
        {
            return new OutputChannelItem { ChNo = item.ChNo, Name = item.Name, BelongGroup = item.BelongGroup };
        }

        private OutputChannelItem FindItem(uint no)
        {
            // Groups are searched before UnDefines, so a number found in a group wins.
            return Defines.SelectMany(d => d.Items).Concat(UnDefines).FirstOrDefault(i => i.ChNo == no);
        }

        private void Move(uint no, string group)
        {
            // A number not listed anywhere gets a new item named after the device channel, or with
            // a null Name when the device lacks it.
            var item = FindItem(no);
            if (item == null)
            {
                var channel = Channels.FirstOrDefault(c => c.OutputChannelNo == no);
                item = new OutputChannelItem { ChNo = no, Name = channel?.Name };
            }
            UnDefines.Remove(item);
            foreach (var define in Defines)
            {
                // When the removed item was the main channel, the first remaining item takes over,
                // e.g. group {3, 5} with main 3 loses 3 and gets main 5.
                if (define.Items.Remove(item) && define.MainChNo == no)
                {
                    define.MainChNo = define.Items.Select(i => (uint?)i.ChNo).FirstOrDefault();
                }
            }

            item.BelongGroup = group;
            if (group == "")
            {
                UnDefines.Add(item);
            }
            else
            {
                var target = Defines.FirstOrDefault(d => d.Key == group);
                // An unknown key creates a new group, so Defines can grow beyond GroupCount.
                if (target == null)
                {
                    target = new OutputChannelSyncGroup { Key = group };
                    Defines.Add(target);
                }
                target.Items.Add(item);
                // The first channel added to an empty group becomes its main; later ones leave the
                // main unchanged.
                target.MainChNo = target.MainChNo ?? no;
            }

            // The channel's link status follows the move at once: an ungrouped channel stops
            // linking, and a grouped one links under that key.
            var data = Channels.FirstOrDefault(c => c.OutputChannelNo == no);
            if (data != null)
            {
                LinkStatusOf(data).LinkingGroup = group;
                LinkStatusOf(data).Linking = group != "";
            }
        }
    }

    /// <summary>
    /// Channel groups: link the parts the Include flags name.
    /// </summary>
    public class AllSyncGroupDefine : SyncGroupViewModel<uint>
    {
        public int UIType { get; set; }

        public override LinkStatus LinkStatusOf(OutputChannelData channel)
        {
            return channel.SyncLinkStatus;
        }

        public void CloneTo(AllSyncGroupDefine target)
        {
            CloneBaseTo(target);
            target.UIType = UIType;
        }
    }

    /// <summary>
    /// Left/right pairs: a pair without a default layout takes channels 2i and 2i+1; CopyFrom picks the side copied from.
    /// </summary>
    public class PairSyncGroupDefine : SyncGroupViewModel<uint>
    {
        public bool UseOutputTypeMatchPolicy { get; set; }

        public bool Disabled { get; set; }

        public Side CopyFrom { get; set; }

        /// <summary>
        /// Shares SyncLinkStatus with AllSyncGroupDefine, so StopLinking on either kind also clears
        /// the other's Linking flags.
        /// </summary>
        public override LinkStatus LinkStatusOf(OutputChannelData channel)
        {
            return channel.SyncLinkStatus;
        }

        protected override IEnumerable<uint> DefaultChannels(int index)
        {
            if (DefaultGroupSetting != null && index < DefaultGroupSetting.Count)
            {
                return base.DefaultChannels(index);
            }
            // Pair i defaults to channels 2i and 2i+1, e.g. index 2 gives channels 4 and 5.
            return new[] { (uint)index * 2, (uint)index * 2 + 1 };
        }

        protected override uint? MainOf(OutputChannelSyncGroup define)
        {
            if (CopyFrom == Side.Left || CopyFrom == Side.Right)
            {
                // Left takes even channel numbers and Right takes odd ones, e.g. CopyFrom Right on
                // group {4, 5} makes 5 the source.
                var side = define.Items.Where(i => i.ChNo % 2 == (CopyFrom == Side.Left ? 0u : 1u));
                // With no channel on the chosen side, or with CopyFrom neither Left nor Right, the
                // group's MainChNo is used.
                return side.Select(i => (uint?)i.ChNo).FirstOrDefault() ?? define.MainChNo;
            }
            return define.MainChNo;
        }

        public void CloneTo(PairSyncGroupDefine target)
        {
            CloneBaseTo(target);
            target.UseOutputTypeMatchPolicy = UseOutputTypeMatchPolicy;
            target.Disabled = Disabled;
            target.CopyFrom = CopyFrom;
        }
    }

    /// <summary>
    /// Gain groups: link the gain, and the delay too when IncludeDelay is set.
    /// </summary>
    public class GainSyncGroupDefine : SyncGroupViewModel<uint>
    {
        public override LinkStatus LinkStatusOf(OutputChannelData channel)
        {
            return channel.GainLinkStatus;
        }

        protected override void CopyParts(OutputChannelData target, OutputChannelData source)
        {
            // The arguments follow the base call's order of EQ, filter, gain and delay, so only
            // the gain is copied, plus the delay when IncludeDelay is set.
            target.CopyFrom(source, false, false, true, IncludeDelay);
        }
    }

    /// <summary>
    /// Delay groups: link the delay.
    /// </summary>
    public class DelaySyncGroupDefine : SyncGroupViewModel<uint>
    {
        private int? groupCount;

        /// <summary>
        /// The count a config sets, or by default 4 groups, 6 when the device has more than 8 outputs.
        /// </summary>
        public override int GroupCount
        {
            // With no value set, a device with 10 outputs gives 6 groups and one with 8 gives 4,
            // counted again on each read.
            get { return groupCount ?? (Channels.Count() > 8 ? 6 : 4); }
            set { groupCount = value; }
        }

        public override LinkStatus LinkStatusOf(OutputChannelData channel)
        {
            return channel.DelayLinkStatus;
        }

        protected override void CopyParts(OutputChannelData target, OutputChannelData source)
        {
            // Only the delay argument is true, so the Include flags have no effect on delay
            // groups.
            target.CopyFrom(source, false, false, false, true);
        }
    }
}
