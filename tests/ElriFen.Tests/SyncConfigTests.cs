/*
 * Checks, per model, the sync groups that each ISyncConfig sets up when Connection.Connect builds
 * the main view model. It checks the layout of the main groups and that every ungrouped channel
 * sits in UnDefines. It also checks the number of pair groups, each pair being two neighbouring
 * channels, and the number of delay groups. Further tests cover auto-activated groups across a
 * reconnect and a rescan to another model, and connecting with no device attached.
 */
using System;
using System.Linq;
using ACME;
using ACME.Data;
using ACME.Device;
using ACME.Rex;
using ACME.ViewModel;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The groups each model's sync configuration builds when the context connects, on each side of its branches.
    /// Layouts read "channels of group 1|channels of group 2|...".
    /// </summary>
    public class SyncConfigTests
    {
        /// <summary>
        /// Channel numbers are joined by commas and groups by bars, so empty groups show only as
        /// bars: four empty groups read "|||".
        /// </summary>
        private static string Layout(SyncGroupViewModel<uint> define)
        {
            return string.Join("|", define.Defines.Select(d => string.Join(",", d.Items.Select(i => i.ChNo))));
        }

        /// <summary>
        /// Each row gives config type, model, layout, pair group count and delay group count; for
        /// example, "0,2|1,3|4,6|5,7" on M1212-10 leaves channels 8 and 9 ungrouped.
        /// </summary>
        [Theory]
        [InlineData(typeof(SyncConfig_default), "M1212-6", "0,2,4|1,3,5", 3, 4)]
        [InlineData(typeof(SyncConfig_default), "M1212-12", "0,2|1,3|4,6|5,7", 6, 6)]
        [InlineData(typeof(SyncConfig_default_12), "M1212-6", "|", 3, 4)]
        [InlineData(typeof(SyncConfig_default_12), "M1212-8", "|||", 4, 4)]
        [InlineData(typeof(SyncConfig_default_12), "M1212-10", "|||||", 5, 6)]
        [InlineData(typeof(SyncConfig_auto_sync), "M1212-6", "|", 0, 3)]
        [InlineData(typeof(SyncConfig_auto_sync), "M1212-8", "|||", 0, 4)]
        [InlineData(typeof(SyncConfig_auto_sync), "M1212-10", "|||||", 0, 5)]
        [InlineData(typeof(SyncConfig_ati), "M1212-6", "0,2,4|1,3,5", 0, 4)]
        [InlineData(typeof(SyncConfig_ati), "M1212-8", "0,2|1,3|4,6|5,7", 0, 4)]
        [InlineData(typeof(SyncConfig_ati_12), "M1212-6", "|", 0, 4)]
        [InlineData(typeof(SyncConfig_ati_12), "M1212-8", "|||", 0, 4)]
        [InlineData(typeof(SyncConfig_ati_12), "M1212-10", "|||||", 0, 6)]
        [InlineData(typeof(SyncConfig_de), "M1212-6", "0,2,4|1,3,5", 0, 1)]
        [InlineData(typeof(SyncConfig_de), "M1212-8", "0,2,4,6|1,3,5,7", 0, 1)]
        [InlineData(typeof(SyncConfig_de), "M1212-10", "0,2,4,6,8|1,3,5,7,9", 0, 1)]
        [InlineData(typeof(SyncConfig_de), "M1212-12", "0,1|2,3|4,5", 0, 1)]
        [InlineData(typeof(SyncConfig_goldenac), "M1212-6", "0,2,4|1,3,5", 0, 1)]
        [InlineData(typeof(SyncConfig_goldenac), "M1212-8", "0,2,4,6|1,3,5,7", 0, 1)]
        [InlineData(typeof(SyncConfig_goldenac), "M1212-10", "0,2,4,6,8|1,3,5,7,9", 0, 1)]
        [InlineData(typeof(SyncConfig_goldenac), "M1212-12", "0,1|2,3|4,5", 0, 1)]
        [InlineData(typeof(SyncConfig_lf), "M1212-6", "0,2,4|1,3,5", 0, 4)]
        [InlineData(typeof(SyncConfig_lf), "M1212-8", "0,2|1,3|4,6|5,7", 0, 4)]
        [InlineData(typeof(SyncConfig_lf), "M1212-10", "0,2|1,3|4,6|5,7", 0, 6)]
        [InlineData(typeof(SyncConfig_lf_12), "M1212-6", "0,2,4|1,3,5", 0, 4)]
        [InlineData(typeof(SyncConfig_lf_12), "M1212-8", "0,2|1,3|4,6|5,7", 0, 4)]
        [InlineData(typeof(SyncConfig_lf_12), "M1212-10", "0,2|1,3|4,6|5,7|8|9", 0, 6)]
        [InlineData(typeof(SyncConfig_pinyin), "M1212-6", "0,2,4|1,3,5", 3, 4)]
        [InlineData(typeof(SyncConfig_pinyin), "M1212-8", "0,2,4,6|1,3,5,7", 4, 4)]
        [InlineData(typeof(SyncConfig_pinyin), "M1212-10", "0,2|1,3|4,6|5,7", 5, 6)]
        [InlineData(typeof(SyncConfig_pinyin_12), "M1212-6", "0,2,4|1,3,5", 3, 4)]
        [InlineData(typeof(SyncConfig_pinyin_12), "M1212-8", "0,2|1,3|4,6|5,7", 4, 4)]
        [InlineData(typeof(SyncConfig_pinyin_12), "M1212-10", "0,2|1,3|4,6|5,7|8|9", 5, 6)]
        [InlineData(typeof(SyncConfig_sm), "M1212-6", "0,1|2,3|4,5", 3, 4)]
        [InlineData(typeof(SyncConfig_sm), "M1212-10", "0,1|2,3|4,5|6,7|8,9", 5, 6)]
        public void ConnectBuildsTheConfiguredGroups(Type config, string model, string groups, int pairs, int delayGroups)
        {
            // The config is created by reflection from the row's type and handed to Connect, which
            // applies it while building the view model.
            var vm = (MainViewModel)Connection.Connect(model, (ISyncConfig)Activator.CreateInstance(config)).TopViewModel;

            Assert.Equal(groups, Layout(vm.SyncGroupVM));
            var grouped = vm.SyncGroupVM.Defines.SelectMany(d => d.Items).Select(i => i.ChNo);
            // The channel numbers 0 to OutCount - 1 that are in no group must equal UnDefines, in
            // the same order.
            Assert.Equal(Enumerable.Range(0, (int)vm.Context.ActiveDeviceData.OutCount).Select(n => (uint)n).Except(grouped),
                vm.SyncGroupVM.UnDefines.Select(i => i.ChNo));
            Assert.Equal(pairs, vm.SyncPairGroupVM.Defines.Count);
            // Every pair group must hold exactly a channel n and n + 1, in that order.
            Assert.All(vm.SyncPairGroupVM.Defines, d => Assert.Equal(new[] { d.Items[0].ChNo, d.Items[0].ChNo + 1 }, d.Items.Select(i => i.ChNo)));
            Assert.Equal(delayGroups, vm.SyncDelayGroupVM.Defines.Count);
        }

        [Fact]
        public void AutoActiveGroupsSurviveAReconnectWithTheSameChannelCount()
        {
            var context = Connection.Connect("M1212-8", new SyncConfig_default_12());
            var vm = (MainViewModel)context.TopViewModel;
            // Channels 0 and 1 go into group 1 of the four empty groups this config gives M1212-8.
            vm.SyncGroupVM.SetChToGroup(0, "1");
            vm.SyncGroupVM.SetChToGroup(1, "1");

            // Reinitialising and reconnecting to the same model must keep that membership and
            // channel 0's link to group 1.
            context.InitContext(true);
            context.ConstructContext(true, null);
            Assert.Equal("0,1|||", Layout(vm.SyncGroupVM));
            var channel = (OutputChannelData)context.ActiveDeviceData.OutputChannelDatas[0];
            Assert.True(channel.SyncLinkStatus.Linking);
            Assert.Equal("1", channel.SyncLinkStatus.LinkingGroup);

            // Rescanning to a model with 10 outputs rebuilds six empty groups, and no channel is
            // left linking.
            SimulatedDevices.AttachedModel = "M1212-10";
            context.Controller.ReScan();
            Assert.Equal("|||||", Layout(vm.SyncGroupVM));
            Assert.All(context.ActiveDeviceData.OutputChannelDatas.Cast<OutputChannelData>(), c => Assert.False(c.SyncLinkStatus.Linking));
        }

        [Fact]
        public void DetachedDeviceIsNotConnectedAndANamedModelBuildsOfflineData()
        {
            // With nothing attached, the view model and context are wired by hand and the config
            // is applied before connecting.
            SimulatedDevices.Attached = false;
            var vm = new MainViewModel { SyncLogicConfig = new SyncConfig_sm() };
            var context = new ACMESimpleContext680(new ContextSetting()) { TopViewModel = vm };
            vm.Context = context;
            vm.SyncLogicConfig.SetConfig(vm);

            // ConstructContext reports NotFound and builds no data. Given a model name instead, it
            // builds data with no device, here 16 outputs that the sm config splits into 8 groups.
            Assert.Equal(ConnectDeviceResult.NotFound, context.ConstructContext(true, null));
            Assert.Null(context.ActiveDeviceData);

            context.ConstructContext(true, "CH16-16");
            Assert.Null(context.ActiveDevice);
            Assert.Equal(16u, context.ActiveDeviceData.OutCount);
            Assert.Equal(8, vm.SyncGroupVM.Defines.Count);
            // Attached is set back so later tests see a device again.
            SimulatedDevices.Attached = true;
        }
    }
}
