/*
 * Tests the geometry of EQCurve: response in dB, mapping between frequency or gain and canvas
 * pixels, hit testing, dragging and Q steps. It also tests main view model behaviour that depends
 * on the connected context. That covers committing linked edits, keeping the current channel
 * across reconnects, rebinding after a rescan, scene locking and mix cell filtering. The curve
 * tests share one 600 by 300 canvas, and most view model tests start from
 * ConnectAtFactorySettings.
 */
using System.Linq;
using ACME.Data;
using ACME.Device;
using ACME.ViewModel;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The main window's curve, channel, scene-lock and mix rules, as the window runs them on the device stand-in.
    /// </summary>
    public class MainWindowLogicTests
    {
        /// <summary>
        /// Canvas size in pixels given to XOf, YOf, NearestBand and MoveBand alike.
        /// </summary>
        private const double Width = 600, Height = 300;

        [Fact]
        public void CurveShowsBoostedBandAndFilterCuts()
        {
            var channel = Connection.ConnectAtFactorySettings().CurrentChannel;
            var band = channel.EQs[15];
            band.Gain = 6;
            channel.Hpf.Freq = 100;
            channel.Hpf.Slope = 24;

            // Band 15 boosted by 6 dB reads about 6 at its own frequency and about 0 three octaves
            // up. The 24 dB high-pass at 100 Hz is about -3 dB at its corner and -24 dB one octave
            // below, at 50 Hz.
            Assert.Equal(6, EQCurve.ResponseDb(channel, band.Freq), 1);
            Assert.Equal(0, EQCurve.ResponseDb(channel, band.Freq * 8), 1);
            Assert.Equal(-3, EQCurve.ResponseDb(channel, 100), 0);
            Assert.Equal(-24, EQCurve.ResponseDb(channel, 50), 0);
            Assert.True(EQCurve.ResponseDb(channel, 19000) < -1);
        }

        [Fact]
        public void ClickPicksNearestPointWithinReachOnly()
        {
            var channel = Connection.ConnectAtFactorySettings().CurrentChannel;
            channel.EQs[9].Gain = 5;
            // x and y are the pixel position of band 9's point at +5 dB.
            double x = EQCurve.XOf(channel.EQs[9].Freq, Width), y = EQCurve.YOf(5, Height);

            // A click 3 px right and 2 px up is within the 8 px reach and picks band 9; a click 40
            // px above is out of reach and gives -1.
            Assert.Equal(9, EQCurve.NearestBand(channel, x + 3, y - 2, Width, Height, 8));
            Assert.Equal(-1, EQCurve.NearestBand(channel, x, y - 40, Width, Height, 8));
            // The point lies two thirds of the way from band 3 to band 4 in x, and the reach is
            // the whole width, so band 4 must win as the nearer.
            double between = (EQCurve.XOf(channel.EQs[3].Freq, Width) + 2 * EQCurve.XOf(channel.EQs[4].Freq, Width)) / 3;
            Assert.Equal(4, EQCurve.NearestBand(channel, between, Height / 2, Width, Height, Width));
        }

        [Fact]
        public void DraggedBandIsCommittedToDeviceAndLinkedChannel()
        {
            var vm = Connection.ConnectAtFactorySettings();
            // One group holding channels 0 and 1 with EQ included, so an EQ edit on one must reach
            // the other.
            vm.SyncGroupVM.GroupCount = 1;
            vm.SyncGroupVM.IncludeEQ = true;
            vm.SyncGroupVM.Setup(false, true);
            vm.SyncGroupVM.SetChToGroup(0, "1");
            vm.SyncGroupVM.SetChToGroup(1, "1");
            var channel = vm.CurrentChannel;
            var band = channel.EQs[EQCurve.NearestBand(channel, EQCurve.XOf(channel.EQs[20].Freq, Width), Height / 2, Width, Height, 8)];

            // A drag to 2000 Hz and -7.24 dB is stored as -7.2. Zeroing the gain and then
            // rereading all data proves that CommitChannel wrote the value to the device for both
            // linked channels.
            EQCurve.MoveBand(band, EQCurve.XOf(2000, Width), EQCurve.YOf(-7.24, Height), Width, Height);
            vm.CommitChannel(channel);
            band.Gain = 0;
            vm.Context.Controller.ReadAllData();

            var linked = (OutputChannelData)vm.Context.ActiveDeviceData.OutputChannelDatas[1];
            Assert.Equal(2000, channel.EQs[20].Freq);
            Assert.Equal(-7.2, channel.EQs[20].Gain);
            Assert.Equal(-7.2, linked.EQs[20].Gain);
        }

        [Fact]
        public void DragOutsideTheCanvasStopsAtTheAxes()
        {
            // A bare band lets the clamps to MinFreq, MaxFreq and plus or minus MaxGain be checked
            // on their own.
            var band = new EQBand { Freq = 1000 };

            // Points right of and above the canvas clamp to MaxFreq and MaxGain; points left of
            // and below it clamp to MinFreq and -MaxGain.
            EQCurve.MoveBand(band, Width + 50, -20, Width, Height);
            Assert.Equal(EQCurve.MaxFreq, band.Freq);
            Assert.Equal(EQCurve.MaxGain, band.Gain);

            EQCurve.MoveBand(band, -50, Height + 20, Width, Height);
            Assert.Equal(EQCurve.MinFreq, band.Freq);
            Assert.Equal(-EQCurve.MaxGain, band.Gain);
        }

        [Fact]
        public void WheelStepsQWithinItsLimits()
        {
            var band = new EQBand { Q = 2 };
            // The expected values fit one notch of 120 scaling Q by 1.1 and rounding to two
            // places: 2 becomes 2.2, then two notches down give 2.2 / 1.1 / 1.1 = 1.818, which
            // rounds to 1.82.
            EQCurve.StepQ(band, 120);
            Assert.Equal(2.2, band.Q);
            EQCurve.StepQ(band, -240);
            Assert.Equal(1.82, band.Q);

            // Sixty notches up, then 80 notches down in one call, must stop exactly at MaxQ and
            // MinQ rather than overshoot.
            for (int i = 0; i < 60; i++)
            {
                EQCurve.StepQ(band, 120);
            }
            Assert.Equal(EQCurve.MaxQ, band.Q);
            EQCurve.StepQ(band, -120 * 80);
            Assert.Equal(EQCurve.MinQ, band.Q);
        }

        [Fact]
        public void CurrentChannelKeepsItsNumberAcrossReconnectOrFallsBackToTheFirst()
        {
            var vm = Connection.ConnectAtFactorySettings("M1212-12");
            vm.CurrentChannel = (OutputChannelData)vm.Context.ActiveDeviceData.OutputChannelDatas[10];
            var before = vm.CurrentChannel;

            // Reconnecting to the same model builds new channel objects, and ResetCurrentChannel
            // must pick the new one at the same index, 10.
            vm.Context.ConstructContext(true, null);
            vm.ResetCurrentChannel();
            Assert.NotSame(before, vm.CurrentChannel);
            Assert.Same(vm.Context.ActiveDeviceData.OutputChannelDatas[10], vm.CurrentChannel);

            // M1212-6 has no channel 10, so ResetCurrentChannel falls back to the first channel.
            SimulatedDevices.AttachedModel = "M1212-6";
            vm.Context.ConstructContext(true, null);
            vm.ResetCurrentChannel();
            Assert.Same(vm.Context.ActiveDeviceData.OutputChannelDatas[0], vm.CurrentChannel);
        }

        [Fact]
        public void RescanTellsTheWindowToBindTheNewData()
        {
            var vm = Connection.ConnectAtFactorySettings();
            var before = vm.Context.ActiveDeviceData;
            object bound = null;
            // The handler captures DeviceData when Connected fires, so the asserts show ReScan
            // raises it only after the new data is in place.
            vm.Context.Connected += (s, e) => bound = vm.Context.Controller.DeviceData;

            vm.Context.Controller.ReScan();

            Assert.NotSame(before, bound);
            Assert.Same(vm.Context.ActiveDeviceData, bound);
        }

        [Fact]
        public void LoadedSceneWithPasswordLocksUntilUnlocked()
        {
            var vm = Connection.ConnectAtFactorySettings();
            var controller = vm.Context.Controller;
            var scene = controller.DeviceData.Auth.Single(s => s.No == 3);
            scene.Password = "1234";
            // Only scene 3 has a password, so loading scene 4 leaves nothing locked.
            controller.SaveScene(3, "Club");
            controller.SaveScene(4, "Open");

            controller.LoadScene(4);
            Assert.Null(vm.LockedScene);

            controller.LoadScene(3);
            Assert.Same(scene, vm.LockedScene);
            // LockedScene follows IsUnLock at once, and a full reread with ReadAllData locks the
            // scene again.
            scene.IsUnLock = true;
            Assert.Null(vm.LockedScene);

            controller.ReadAllData();
            Assert.Same(scene, vm.LockedScene);
        }

        [Fact]
        public void MixViewKeepsTheCellsOfTheCurrentOutput()
        {
            var vm = Connection.ConnectAtFactorySettings();
            vm.CurrentChannel = (OutputChannelData)vm.Context.ActiveDeviceData.OutputChannelDatas[2];
            var data = (DeviceData)vm.Context.ActiveDeviceData;

            // IsCurrentOutput keeps the cells of output 2, one per input, so their count equals
            // GainInCount.
            var kept = data.MixGains.Where(vm.IsCurrentOutput).ToList();

            Assert.Equal(data.DataDescription.GainInCount, kept.Count);
            Assert.All(kept, c => Assert.Equal(2u, c.OutputChannelNo));
        }
    }
}
