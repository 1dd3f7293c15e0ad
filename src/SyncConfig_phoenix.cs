/*
 * Configures a MainViewModel's sync-group view models through ISyncConfig. SetConfig enables gain,
 * EQ and filter linkage on the main sync group, disables the pair group, and leaves the delay
 * group off by default with relate enabled. SetConfigDefault passes default group building to
 * SyncConfig_auto_sync.
 */
using System.Runtime.CompilerServices;

namespace ACME
{

	public class SyncConfig_phoenix : ACME.ViewModel.ISyncConfig
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetConfig(ACME.ViewModel.MainViewModel mainVm)
		{
			mainVm.DisablePairSyncGroup = true;
			mainVm.ShowSyncGroupSelectButton = true;

			mainVm.SyncGroupVM.AutoActive = true;
			mainVm.SyncGroupVM.UIType = 1;
			mainVm.SyncGroupVM.SupportRelate = true;
			mainVm.SyncGroupVM.RelatePolicy = true;
			mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
			mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
			// Delay stays out of this group's linkage, because the delay group gets its own relate
			// settings below.
			mainVm.SyncGroupVM.IncludeDelay = false;

			mainVm.SyncPairGroupVM.Disabled = true;

			mainVm.SyncDelayGroupVM.AutoActive = false;
			mainVm.SyncDelayGroupVM.SupportRelate = true;
			mainVm.SyncDelayGroupVM.RelatePolicy = true;

			mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
		}

		/// <summary>
		/// SetConfig sets what SyncConfig_auto_sync's does, so the groups are built as there.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetConfigDefault(ACME.ViewModel.MainViewModel mainVm, uint channelCount)
		{
			new SyncConfig_auto_sync().SetConfigDefault(mainVm, channelCount);
		}
	}
}
