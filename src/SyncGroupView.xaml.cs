/*
 * Code-behind for a view that sorts output channels into sync groups by drag and drop or by
 * automatic pairing. Channels in the undefined list have an empty BelongGroup, while channels in a
 * group carry that group's Key, and the drag handlers use this to decide which drops they accept.
 * Each completed Move drop is followed by the drag source removing the item from its own
 * collection. The pairing button rebuilds groups from the undefined channels, and the start
 * handler copies each group ListBox's selection into its MainChNo before passing control to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ACME.Interface;
using ACME.Base;
using ACME.ViewModel;
using ACME.UIBase;

namespace ACME
{
    /// <summary>
    /// SyncGroupView.xaml 的互動邏輯
    /// </summary>
    public partial class SyncGroupView : SyncGroupViewBase
    {  
        public SyncGroupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts a drag from the undefined list with the TextBlock's Tag as the data. If a drop
        /// target reports Move, the channel is taken out of UnDefines here, because the group drop
        /// handler never removes it from that list.
        /// </summary>
        private void TextBlock_MouseMove(object sender, MouseEventArgs e)
        {
            TextBlock txtChannel = sender as TextBlock;
            if (txtChannel != null && e.LeftButton == MouseButtonState.Pressed)
            {                
                if (DragDrop.DoDragDrop(txtChannel, txtChannel.Tag, DragDropEffects.Move) == DragDropEffects.Move)
                {
                    VmLocal.UnDefines.Remove((OutputChannelItem)txtChannel.Tag);
                }
            }
        }
        
        /// <summary>
        /// Grouped channels have a non-empty BelongGroup. Rejecting items with an empty one stops a
        /// channel from being dropped back into the list it came from, and non-channel data is
        /// rejected too.
        /// </summary>
        private void UnDefines_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(OutputChannelItem)) is OutputChannelItem item)
            {
                if (StringUtil.IsNullOrEmpty(item.BelongGroup))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }


        /// <summary>
        /// Repeats the DragOver checks, since a drop can still arrive here. Setting Move on success
        /// is what lets the drag source remove the item from its group.
        /// </summary>
        private void UnDefines_Drop(object sender, DragEventArgs e)
        {
            OutputChannelItem item = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            if (item == null || StringUtil.IsNullOrEmpty(item.BelongGroup))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            VmLocal.InsertIntoUndefine(item);
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Drags a channel out of a group. First needs a Defines entry whose Key equals the item's
        /// BelongGroup. The owning ListBox is found before the drag starts, so it can be reselected
        /// once the item is gone.
        /// </summary>
        private void GroupContents_MouseMove(object sender, MouseEventArgs e)
        {
            if (!(sender is TextBlock txtContent)) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var item = (OutputChannelItem)txtContent.Tag;
                var group =(from g in VmLocal.Defines
                           where g.Key == item.BelongGroup
                           select g).First();
                ListBox gp = ControlUtil.FindParent<ListBox>(txtContent, null);

                if (DragDrop.DoDragDrop(this, item, DragDropEffects.Move) == DragDropEffects.Move)
                {
                    group.Items.Remove(item);
                    // Removing the selected channel leaves the ListBox with no selection. The
                    // first remaining channel is then selected, so Start_Button_Click still finds
                    // a main channel for the group.
                    if (gp.SelectedItem == null)
                    {
                        if (gp.Items.Count > 0)
                        {
                            gp.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        private void GroupContents_DragOver(object sender, DragEventArgs e)
        {
            var listBox = (ListBox)sender;
            var item =  e.Data.GetData(typeof(OutputChannelItem))as OutputChannelItem;

            // && binds tighter than ||. A drop is refused for non-channel data, or for a channel
            // that already belongs to the group named by this ListBox's Tag. Undefined channels
            // and channels from other groups are accepted.
            if (item == null || !StringUtil.IsNullOrEmpty(item.BelongGroup) && item.BelongGroup.Equals(listBox.Tag.ToString())) 
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true; 
            }
        }

        private void GroupContents_Drop(object sender, DragEventArgs e)
        {
            var listBox = (ListBox)sender;
            var item = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;

            if (item == null || !StringUtil.IsNullOrEmpty(item.BelongGroup) && item.BelongGroup.Equals(listBox.Tag.ToString()))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            e.Effects = DragDropEffects.Move;
            // Once the channel is added, a group that was empty or had nothing selected gets its
            // first item selected, so a group with items always has a candidate main channel.
            VmLocal.SetChToGroup(item.ChNo, listBox.Tag.ToString());
            if (listBox.Items.Count == 1)
            {
                listBox.SelectedItem = listBox.Items[0];
            }
            if (listBox.SelectedItem == null && listBox.Items.Count >0 )
            {
                listBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A left click selects the clicked channel in its containing group ListBox, which makes it
        /// the group's main channel when Start_Button_Click runs.
        /// </summary>
        private void Contents_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock txtChannel = sender as TextBlock;
            if (txtChannel == null)
                return;

            if(e.ChangedButton == MouseButton.Left){
                 OutputChannelItem item = (OutputChannelItem)txtChannel.Tag;
                 var group = (from g in VmLocal.Defines
                             where g.Key == item.BelongGroup
                             select g).First();
                 ListBox lb = ControlUtil.FindParent<ListBox>(txtChannel,null);
                 lb.SelectedItem = item;
            }
        }

        /// <summary>
        /// Marking the event handled stops it from bubbling further up the element tree, for
        /// example to an enclosing ListBox.
        /// </summary>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The clicked button picks the main-channel side: L2R gives Left, R2L gives Right, and any
        /// other sender gives Both.
        /// </summary>
        protected void GroupPair_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.ClearDefine();

            Side side;
            if (sender == L2R)
            {
                side = Side.Left;
            }
            else
            {
                side = (sender == R2L) ? Side.Right : Side.Both;
            }
            
            IDeviceData deviceData = this.context.ActiveDeviceData;
            var mainVM = this.context.TopViewModel as MainViewModel;
            
            Dictionary<string, List<uint>> pairGroup = new Dictionary<string,List<uint>>();

            int groupIndex = 0;

            string name;

            // Buckets undefined channels by a pairing key. Under the output-type policy, channels
            // with type None or a define side other than Left/Right are skipped, and the key joins
            // the frequency hash and position. Otherwise the key is OutputChannelNo / 2 + 1, so
            // channels 0 and 1 both get key "1", and channels 2 and 3 get "2".
            foreach (var item in VmLocal.UnDefines)
            {
                IOutputChannelData outputData = deviceData.OutputChannelDatas[item.ChNo];

                if (mainVM.SyncPairGroupVM.UseOutputTypeMatchPolicy)
                {
                    if (outputData.OutputType == OutputType.None)
                    {
                        continue;
                    }
                    OutputTypeSelectVM define = mainVM.CurrentOVM.outputTypeDefines[outputData.OutputType];
                    if (define.Side != Side.Left && define.Side != Side.Right)
                    {
                        continue;
                    }
                    name = string.Format("{0}-{1}", define.Freq.GetHashCode(), define.Pos);
                }
                else
                {
                    name = (outputData.OutputChannelNo / 2 + 1).ToString();
                }

                if (!pairGroup.ContainsKey(name))
                {
                    // New keys are only created while fewer than GroupCount exist. A channel with
                    // a further new key is left ungrouped, but existing keys keep collecting
                    // channels.
                    if (pairGroup.Count >= VmLocal.GroupCount)
                    {
                        continue;
                    }
                    pairGroup.Add(name, new List<uint>());
                    pairGroup[name].Add(item.ChNo);
                }
                else
                {
                    pairGroup[name].Add(item.ChNo);
                }
            }

            foreach(var p in pairGroup){
                
                // Only buckets with at least two channels become a group. They fill Defines in
                // sequence through groupIndex, so there must be no more such buckets than Defines
                // entries.
                if (p.Value != null && p.Value.Count > 1)
                {
                    OutputChannelSyncGroup targetGroup = VmLocal.Defines[groupIndex];

                    #region 組合輸出群組

                    foreach (var ch in p.Value)
                    {
                        OutputChannelItem channelItem = VmLocal.UnDefines.FirstOrDefault(c => c.ChNo == ch);
                        if (channelItem != null)
                        {
                            targetGroup.Items.Add(channelItem);
                            channelItem.BelongGroup = targetGroup.Key;
                            // The main channel is chosen only while none is set and RelatePolicy
                            // is off. Under the type policy it is the first channel whose define
                            // side equals the chosen side, so Both never matches. Otherwise Left
                            // takes the first channel added and Right the second, because Count is
                            // checked after each Add.
                            if (targetGroup.MainChNo == null && !VmLocal.RelatePolicy)
                            {
                                if (mainVM.SyncPairGroupVM.UseOutputTypeMatchPolicy)
                                {
                                    #region 依OutputType 找出CH
                                    IOutputChannelData outputData = deviceData.OutputChannelDatas[ch];
                                    if (mainVM.CurrentOVM.outputTypeDefines[outputData.OutputType].Side == side)
                                    {
                                        targetGroup.MainChNo = ch;
                                    }
                                    #endregion
                                }
                                else if (side == Side.Left && targetGroup.Items.Count == 1 || side == Side.Right && targetGroup.Items.Count == 2)
                                {
                                    targetGroup.MainChNo = ch;
                                }
                            }
                             
                            VmLocal.UnDefines.Remove(channelItem);
                        }
                    }
                    groupIndex++;
                    #endregion
                }
            }

            // Matches each group ListBox's selection to its MainChNo. A group with no main channel
            // keeps whatever selection it had.
            var li = ControlUtil.FindChildren<ListBox>(Groups, null);
            
            foreach(var l in li)
            {
                OutputChannelSyncGroup group = l.DataContext as OutputChannelSyncGroup;
               
                if (group != null)
                {
                    var it =(from c in @group.Items
                             where c.ChNo == @group.MainChNo
                             select c).FirstOrDefault();

                    if (it == null)
                    {
                        continue;
                    }

                    l.SelectedItem = it;
                }
            }
        }

        /// <summary>
        /// Writes each group's selection into its MainChNo before the base handler runs, so the
        /// base sees current values. An empty ListBox clears MainChNo. Otherwise the first item is
        /// selected when nothing is, and SelectedValue is cast to uint?.
        /// </summary>
        protected override void Start_Button_Click(object sender, RoutedEventArgs e)
        {
            foreach(var b in ControlUtil.FindChildren<ListBox>(Groups, null))
            {
                var grp = (from g in VmLocal.Defines
                          where g.Key == b.Tag.ToString()
                          select g).FirstOrDefault();

                if (b.Items.Count <= 0)
                {
                    grp.MainChNo = null;
                    continue;
                }

                if (b.SelectedIndex == -1)
                {
                    b.SelectedIndex = 0;
                }

                if (grp != null)
                {
                    grp.MainChNo = (UInt32?)b.SelectedValue;
                }                
            }

            base.Start_Button_Click(sender, e);
        }

        private class DragSourceItem
        {
            private ItemsControl Owner { get; set; }

            private OutputChannelItem ChannelItem { get; set; }
        }

    }

}
