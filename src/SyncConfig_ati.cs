/*
 * Applies one fixed sync-group setup to a MainViewModel, then derives default group layouts from
 * the channel count. SetConfig sets flags and counts on the linkage, pairing and gain group view
 * models. SetConfigDefault reads UIType and UseOutputTypeMatchPolicy, which SetConfig sets, so its
 * result depends on SetConfig running first.
 */
using ACME;
using ACME.Data;
using ACME.ViewModel;
using PropertyChanged;

namespace ACME
{
    [AddINotifyPropertyChangedInterface]
    public class SyncConfig_ati : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            //音效联动
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 4;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig =
            mainVm.SyncGroupVM.SupportGain =
            mainVm.SyncGroupVM.SupportEQ =
            mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ =
            mainVm.SyncGroupVM.IncludeGain =
            mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            //音效组合
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig =
            mainVm.SyncPairGroupVM.SupportGain =
            mainVm.SyncPairGroupVM.SupportEQ =
            mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ =
            mainVm.SyncPairGroupVM.IncludeGain =
            mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = false;

            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 4;
        }

        public void SetConfigDefault(MainViewModel mainVm,uint channelCount)
        {
            //音效联动
            {
                var vm = mainVm.SyncGroupVM;
                // Fewer than 8 channels, say 6, gives 2 groups; exactly 8 gives 2 only when UIType
                // is 0; any other count gives 4 groups.
                if (channelCount < 8)
                {
                    vm.GroupCount = 2;
                    vm.DefaultGroupSetting = SyncConfigBase.g2_lt8;
                }
                else if (channelCount == 8 && vm.UIType == 0)
                {
                    vm.GroupCount = 2;
                    vm.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    vm.GroupCount = 4;
                    vm.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
                vm.Setup(true, true);
            }

            //音效组合
            {
                var vm = mainVm.SyncPairGroupVM;
                // SetConfig sets this flag to true, so after it the pairing group count is 0
                // rather than derived from the channel count.
                if (vm.UseOutputTypeMatchPolicy)
                {
                    vm.GroupCount = 0;
                    vm.Setup(false, false);
                }
                else
                {
                    // One group per two channels, and integer division drops an odd channel, so 7
                    // channels gives 3 groups.
                    vm.GroupCount = (int)channelCount / 2;
                    vm.Setup(true, false);
                }
            }

            // Delay groups get the same Setup arguments for every channel count.
            mainVm.SyncDelayGroupVM.Setup(false, true);
        }
    }
}
