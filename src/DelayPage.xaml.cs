/*
 * Shows delay settings for the active device's output channels and lets the user assign each
 * channel to a delay group. InitShow must run before any handler, since it sets Vm, DataContext
 * and Controller. It splits the channels into two lists by even or odd channel number, rebuilds
 * the group names when needed, and binds the speaker-position views to a new car-channel view
 * model. Group changes go through Vm.SyncDelayGroupVM, and selecting a channel marks which other
 * channels share its linking group.
 */
using ACME.Interface;
using ACME.UIBase;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ACME
{
    /// <summary>
    /// DelayPage.xaml の相互作用ロジック
    /// </summary>
    public partial class DelayPage : UIBase.DelaySync
    {
        #region 初期化

        public DelayPage()
        {
            InitializeComponent();
        }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            Vm = ctx.TopViewModel as ViewModel.MainViewModel;
            // Clearing first makes bindings refresh even when the same device data object is
            // assigned again.
            DataContext = null;
            DataContext = ctx.ActiveDeviceData;
            Controller = ctx.Controller;

            // Even channel numbers go to the left list and odd ones to the right; with channels 0
            // to 7, the left list gets 0, 2, 4 and 6.
            channelListLeft.ItemsSource = ctx.ActiveDeviceData.OutputChannelDatas.Where(ch => ch.OutputChannelNo % 2 == 0).ToList();
            channelListRight.ItemsSource = ctx.ActiveDeviceData.OutputChannelDatas.Where(ch => ch.OutputChannelNo % 2 == 1).ToList();

            // Devices with more than 8 outputs get 6 groups, and all others get 4.
            uint groupCount = ctx.ActiveDeviceData.OutCount > 8 ? 6u : 4u;
            // The count includes LINK, so a list of 4 groups holds 5 entries and is rebuilt only
            // when the group count changes.
            if (groupCount + 1 != Vm.DelayGroupList.Count)
            {
                Vm.DelayGroupList.Clear();
                for (uint i = 1; i <= groupCount; i++)
                {
                    Vm.DelayGroupList.Add(i.ToString());
                }
                // LINK is always last, and BtnItem_OnClick turns a LINK button into an empty group
                // name.
                Vm.DelayGroupList.Add("LINK");
            }

            #region 出力タイプ

            // A new view model is built on every InitShow and refreshed from the current device
            // data.
            var carCh = new ViewModel.CarChannelViewModel(((ViewModel.MainViewModel)ctx.TopViewModel).CurrentOVM);

            carCh.Refresh(ctx.ActiveDeviceData);
            CarChannelView.DataContext = null;
            CarChannelView.DataContext = carCh;

            FLView.DataContext = carCh.FL;
            FRView.DataContext = carCh.FR;
            RLView.DataContext = carCh.RL;
            RRView.DataContext = carCh.RR;
            BLView.DataContext = carCh.BL;
            BRView.DataContext = carCh.BR;
            BASEView.DataContext = carCh.BASE;
            MIDView.DataContext = carCh.MID;

            #endregion

        }

        #endregion

        #region UI

        private void BtnClear_OnClick(object s, RoutedEventArgs e)
        {
            // Sends an empty group name for each channel number from 0 to OutCount - 1.
            for (uint i = 0; i < ((IDeviceData)DataContext).OutCount; i++)
            {
                Vm.SyncDelayGroupVM.SetChToGroup(i, "");
            }
        }

        private void BtnItem_OnClick(object s, RoutedEventArgs e)
        {

            var button = s as Button;
            if (button == null) return;

            var lbItem = ControlUtil.FindParent<ListBoxItem>(button);
            if (lbItem == null) return;

            // A second lookup climbs to an enclosing ListBoxItem, and that item's DataContext is
            // taken as the channel.
            lbItem = ControlUtil.FindParent<ListBoxItem>(lbItem);
            if (lbItem == null) return;

            var ch = lbItem.DataContext as IOutputChannelData;
            if (ch == null) return;

            // LINK in any letter case maps to an empty group name, and other button text is used
            // as is.
            var groupName = button.Content.ToString().ToUpper() == "LINK" ? "" : button.Content.ToString();

            var outCh = ch as ACME.Data.OutputChannelData;
            var linkingGroup = outCh != null ? outCh.DelayLinkStatus.LinkingGroup : null;
            // Clicking the group a channel already has toggles it off; a channel in group "2" that
            // gets "2" clicked is sent "".
            if (linkingGroup == groupName)
                groupName = "";

            Vm.SyncDelayGroupVM.SetChToGroup(ch.OutputChannelNo, groupName);
        }

        private void OnSelectChannel(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            var ch = listBox.SelectedItem as ACME.Data.OutputChannelData;
            if (ch == null) return;

            var devData = context.ActiveDeviceData;
            ch.DelayLinkStatus.Active = true;
            ch.DelayLinkStatus.Affected = false;

            var chGroup = devData.OutputChannelDatas.Where(c => c.OutputChannelNo != ch.OutputChannelNo);

            foreach (var c in chGroup)
            {
                var outCh = c as ACME.Data.OutputChannelData;
                outCh.DelayLinkStatus.Active = false;

                // If the selected channel has no group, no other channel is marked; otherwise only
                // channels with the same linking group are marked affected.
                if (ACME.Base.StringUtil.IsNullOrEmpty(ch.DelayLinkStatus.LinkingGroup)
                    || outCh.DelayLinkStatus.LinkingGroup != ch.DelayLinkStatus.LinkingGroup)
                {
                    outCh.DelayLinkStatus.Affected = false;
                    continue;
                }

                outCh.DelayLinkStatus.Affected = true;
            }
        }
        #endregion
    }
}
