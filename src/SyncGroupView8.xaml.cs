/*
 * Lets the user sort output channels between an ungrouped pool (VmLocal.UnDefines) and sync groups
 * (VmLocal.Defines) by drag and drop or with two bulk-fill buttons, then records each group's main
 * channel. A drag starts from a TextBlock and carries that TextBlock's OutputChannelItem Tag. The
 * drop target's handler updates the view model while DoDragDrop is still running. The source
 * handler removes the item from its old collection only after DoDragDrop returns Move. Each group
 * ListBox holds its group key in Tag, and its selection marks the main channel, which
 * Start_Button_Click copies into the groups before the base class runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACME.ViewModel;
using System.Windows.Input;
using ACME.UIBase;
using ACME.Base;
using System.Windows.Controls;
using System.Windows;

namespace ACME
{
    /// <summary>
    /// SyncGroupView8.xaml 的交互逻辑
    /// </summary>
    public partial class SyncGroupView8 : SyncGroupViewBase
    {
        public SyncGroupView8()
        {
            InitializeComponent();
        }

        #region EventHandler

        /// <summary>
        /// Starts a drag from the ungrouped pool while the left button is down. DoDragDrop blocks
        /// until the drop finishes, so the target's drop handler has already put the channel into a
        /// group before it is removed from UnDefines here; any other result leaves the pool
        /// unchanged.
        /// </summary>
        private void TextBlock_MouseMove(object sender, MouseEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragDropEffects deffect = DragDrop.DoDragDrop(textBlock, textBlock.Tag, DragDropEffects.Move);
                if (deffect == DragDropEffects.Move)
                {
                    VmLocal.UnDefines.Remove((OutputChannelItem)textBlock.Tag);
                }
            }
        }

        /// <summary>
        /// Over the ungrouped pool, only a channel that already belongs to a group is accepted; a
        /// pool channel, whose BelongGroup is empty, is refused so it cannot be dropped back where
        /// it came from.
        /// </summary>
        private void Border_DragOver(object sender, DragEventArgs e)
        {
            OutputChannelItem channel = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            if (channel == null || StringUtil.IsNullOrEmpty(channel.BelongGroup))
            {
                e.Effects = DragDropEffects.None;  
                e.Handled = true;
            }
        }

        private void Border_Drop(object sender, DragEventArgs e)
        {
            OutputChannelItem dragItem = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;

            if (dragItem == null || StringUtil.IsNullOrEmpty(dragItem.BelongGroup))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // The copy still held by the group is removed by TextBlock_MouseMove2 once this Move
            // result reaches it.
            VmLocal.InsertIntoUndefine(dragItem);

            e.Effects = DragDropEffects.Move;
        }

        private void TextBlock_MouseMove2(object sender, MouseEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            OutputChannelItem item = (OutputChannelItem)textBlock.Tag;
            // First throws if no group has the item's key, so a dragged grouped item needs a
            // matching entry in Defines.
            OutputChannelSyncGroup ocsGroup = VmLocal.Defines.First(i => i.Key == item.BelongGroup);
            ListBox fromList = ControlUtil.FindParent<ListBox>((DependencyObject)sender, null);

            DragDropEffects deffect = DragDrop.DoDragDrop(this, item, DragDropEffects.Move);
            if (deffect != DragDropEffects.Move) return;

            ocsGroup.Items.Remove(item);

            // After the removal, a list that lost its selected item gets its first remaining item
            // selected so the group keeps a main-channel choice; an emptied list is left with no
            // selection.
            if (fromList.SelectedItem != null)
            {
                return;
            }
            if (fromList.Items.Count <= 0)
            {
                return;
            }
            fromList.SelectedIndex = 0;
        }

        private void GroupOne_List_DragOver(object sender, DragEventArgs e)
        {
            ListBox list = (ListBox)sender;
            OutputChannelItem channelItem = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            // A drop into the group the channel already belongs to is refused by comparing
            // BelongGroup with the list's Tag key; pool items, with an empty BelongGroup, may go
            // to any group.
            if (channelItem == null ||
                (!StringUtil.IsNullOrEmpty(channelItem.BelongGroup) && channelItem.BelongGroup == list.Tag.ToString()))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void GroupOne_List_Drop(object sender, DragEventArgs e)
        {
            ListBox list = (ListBox)sender;
            OutputChannelItem channelItem = e.Data.GetData(typeof(OutputChannelItem)) as OutputChannelItem;
            if (channelItem == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            else if (!StringUtil.IsNullOrEmpty(channelItem.BelongGroup) && channelItem.BelongGroup == list.Tag.ToString())
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            e.Effects = DragDropEffects.Move;

            // The channel is placed by number and group key here; the drag source's handler
            // removes the old copy after DoDragDrop returns.
            VmLocal.SetChToGroup(channelItem.ChNo, list.Tag.ToString());
            // A list that now holds a single item selects it; otherwise the first item is selected
            // only when nothing is, so an existing main-channel choice is kept.
            if (list.Items.Count == 1)
            {
                list.SelectedItem = list.Items[0];
            }
            else 
            if (list.SelectedItem == null && list.Items.Count > 0)
            {
                list.SelectedItem = list.Items[0];
            }
        }

        private void TextBlock_MouseMove3(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            // A left click selects the clicked channel in its parent ListBox, which is how a
            // group's main channel is picked.
            if (e.ChangedButton == MouseButton.Left)
            {
                OutputChannelItem item = (OutputChannelItem)textBlock.Tag;
                VmLocal.Defines.First(i => i.Key == item.BelongGroup);
                ListBox FromList = ControlUtil.FindParent<ListBox>((DependencyObject)sender, null);
                FromList.SelectedItem = item;
            }
        }

        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops the mouse-down from going on along its route
            // to handlers that skip handled events.
            e.Handled = true;
        }

        #endregion EventHandler

        #region Event
        protected void GroupPair_Button_Click(object sender, RoutedEventArgs e)
        {
            // Define状態にないチャネルをDefineする
            VmLocal.ClearDefine();
            foreach (OutputChannelSyncGroup group in VmLocal.Defines)
            {
                int pairNo;
                // The group key is read as a 1-based pair number. Key "3" takes channels 4 and 5.
                // A key that does not parse leaves pairNo at 0 and looks for channels -2 and -1.
                int.TryParse(group.Key, out pairNo);

                // The even channel of the pair becomes main when the sender is L2R, the odd one
                // when it is R2L.
                OutputChannelItem item = VmLocal.UnDefines.FirstOrDefault(i => i.ChNo == (pairNo - 1) * 2);
                if (item != null)
                {
                    group.Items.Add(item);
                    item.BelongGroup = group.Key;
                    if (sender == L2R)
                    {
                        group.MainChNo = item.ChNo;
                    }
                }

                item = VmLocal.UnDefines.FirstOrDefault(i => i.ChNo == (pairNo - 1) * 2 + 1);
                if (item != null)
                {
                    group.Items.Add(item);
                    item.BelongGroup = group.Key;
                    if (sender == R2L)
                    {
                        group.MainChNo = item.ChNo;
                    }
                }
            }
            // 掃除
            VmLocal.UnDefines.Clear();

            foreach (ListBox list in ControlUtil.FindChildren<ListBox>(this.Groups, null))
            {
                // Index 0 for L2R and 1 for R2L mirrors the main-channel choice above when a list
                // shows the pair in the order it was added.
                list.SelectedIndex = (sender == L2R ? 0 : 1);
            }
        }
        protected void GroupOne_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.ClearDefine();

            // Every ungrouped channel goes to the first group; the first one added to an empty
            // group becomes its main channel.
            OutputChannelSyncGroup group = VmLocal.Defines[0];
            foreach (OutputChannelItem ch in VmLocal.UnDefines)
            {
                if (group.Items.Count == 0)
                {
                    group.MainChNo = ch.ChNo;
                }
                group.Items.Add(ch);
                ch.BelongGroup = group.Key;
            }
            // The pool is cleared after the loop rather than inside it, since removing items
            // during the foreach would break the enumeration.
            VmLocal.UnDefines.Clear();

            // Only the first ListBox found under Groups gets its first item selected.
            ListBox listbox = ControlUtil.FindChild<ListBox>(this.Groups, null);
            if (listbox != null)
            {
                listbox.SelectedIndex = 0;
            }
        }

        protected override void Start_Button_Click(object sender, RoutedEventArgs e)
        {
            foreach (ListBox list in ControlUtil.FindChildren<ListBox>(this.Groups, null))
            {
                string key = list.Tag.ToString();
                OutputChannelSyncGroup group = VmLocal.Defines.FirstOrDefault(i => i.Key == key);
                // A non-empty list with no selection falls back to its first item, so every
                // non-empty list that has a group yields a main channel.
                if (list.Items.Count > 0)
                {
                    if (list.SelectedIndex == -1)
                        list.SelectedIndex = 0;
                    if (group == null)
                    {
                        continue;
                    }
                    // The cast unboxes SelectedValue, so it must hold a boxed uint; lists whose
                    // key matches no group are skipped above.
                    group.MainChNo = (uint)list.SelectedValue;
                }
                else if (group != null)
                {
                    // An empty list clears its group's main channel.
                    group.MainChNo = null;
                }
            }
            // Main channels are set on every group before the base handler runs.
            base.Start_Button_Click(sender, e);
        }
        #endregion Event
    }
}
