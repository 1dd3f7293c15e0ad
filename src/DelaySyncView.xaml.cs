/*
 * Lets the user assign each output channel to a delay sync group and clear those assignments,
 * sending each change to the sync delay group view model as a channel number and group name.
 * InitShow must run before either click handler, because it sets the view model and controller
 * they use and binds the view to the active device data. It also builds the list of group names
 * that the buttons show.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using ACME.UIBase;
using ACME.Interface;

namespace ACME
{
    /// <summary>
    /// DelaySyncView.xaml에 대한 상호 작용 논리
    /// </summary>

    public partial class DelaySyncView
    {
        // 생성자
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelaySyncView() { InitializeComponent(); }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitShow(ACME.Interface.IContext ctx)
        {
            base.InitShow(ctx);

            // Clearing DataContext first makes bindings refresh even when the same device data
            // object is assigned again.
            this.DataContext = null;
            this.DataContext = ctx.ActiveDeviceData;

            this.Controller = ctx.Controller;
            this.Vm = ctx.TopViewModel as ViewModel.MainViewModel;

            // 지연 그룹을 초기화 한다.
            int groupCount = Vm.SyncDelayGroupVM.GroupCount;
            // A list already holding groupCount entries plus the release entry is left as is;
            // otherwise it is rebuilt as "1".."groupCount" plus the release entry, e.g.
            // groupCount 3 gives 1, 2, 3, 해제.
            if (groupCount + 1 == Vm.DelayGroupList.Count) return;

            Vm.DelayGroupList.Clear();
            for (int i = 1; i <= groupCount + 1; i++)
            {
                if (i > groupCount) Vm.DelayGroupList.Add("해제");
                else Vm.DelayGroupList.Add(i.ToString());
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            ListBoxItem lbitem = null;

            if (btn != null)
            {
                // The second lookup climbs past the nearest ListBoxItem to the ListBoxItem above
                // it, and that outer item's DataContext is expected to be the output channel.
                lbitem = UIBase.ControlUtil.FindParent<ListBoxItem>(btn);
                if (lbitem != null) lbitem = UIBase.ControlUtil.FindParent<ListBoxItem>(lbitem);
            }

            if (lbitem == null) return;
            IOutputChannelData CH = lbitem.DataContext as IOutputChannelData;
            if (CH == null) return;

            string GroupName = btn.Content.ToString();
            // An empty name removes the channel from its group, so clicking 해제 or clicking the
            // group the channel is already linked to unlinks it; for example, clicking "2" on a
            // channel linked to "2" sends "".
            if (GroupName.ToUpper() == "해제")
            {
                GroupName = "";
            }
            else
            {
                if (GroupName == (CH as ACME.Data.OutputChannelData)?.DelayLinkStatus.LinkingGroup) GroupName = "";
            }
			
			Vm.SyncDelayGroupVM.SetChToGroup(CH.OutputChannelNo, GroupName);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Unlinks every output channel from 0 to OutCount - 1 by sending an empty group name
            // for each.
            for (uint i = 0; i < (this.DataContext as IDeviceData).OutCount; i++)
                Vm.SyncDelayGroupVM.SetChToGroup(i, "");
        }
    }
}
