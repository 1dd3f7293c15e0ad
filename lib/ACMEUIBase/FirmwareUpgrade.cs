using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ACME.Interface;
using Microsoft.Win32;

namespace ACME.UIBase
{
    /// <summary>
    /// What the firmware upgrade shows in and works on.
    /// </summary>
    internal interface IUpgradeView
    {
        IController Controller { get; }

        TextBlock LogText { get; }

        ScrollViewer LogScroll { get; }

        ProgressBar Progress { get; }
    }

    /// <summary>
    /// The firmware upgrade of the update view and the about window: pick a .bin, write it to flash from address
    /// 0, verify it, rescan; write a saved flash image back.
    /// </summary>
    internal class FirmwareUpgrade
    {
        private readonly IUpgradeView view;
        private byte[] image;

        public FirmwareUpgrade(IUpgradeView view)
        {
            this.view = view;
        }

        /// <summary>Whether the device of the last .bin has more than 8 outputs: it decides the flash layout.</summary>
        public bool? LastBinMoreChannel { get; private set; }

        /// <summary>
        /// Null when no file was picked.
        /// </summary>
        public string SelectBin()
        {
            var dialog = new OpenFileDialog { Filter = "bin-files (*.bin)|*.bin" };
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            image = File.ReadAllBytes(dialog.FileName);
            LastBinMoreChannel = view.Controller.DeviceData.OutCount > 8;
            ShowLog(dialog.FileName);
            return dialog.FileName;
        }

        public void Write()
        {
            if (image != null)
            {
                Write(image, 0);
            }
            else
            {
                ShowLog(Text("Upgrade_NoFile"));
            }
        }

        public void Verify()
        {
            if (image != null)
            {
                ShowLog(Text("Upgrade_Verify") + " " + view.Controller.VerifyFirmware(image, 0).Reason);
            }
            else
            {
                ShowLog(Text("Upgrade_NoFile"));
            }
        }

        /// <summary>
        /// Writes a .pnv2 image saved from flash back where it was read, by the layout of the last .bin and the image's size.
        /// </summary>
        public void WriteSaved()
        {
            if (!LastBinMoreChannel.HasValue)
            {
                ShowLog(Text("Upgrade_NoFile"));
                return;
            }
            var dialog = new OpenFileDialog { Filter = "pnv2-files (*.pnv2)|*.pnv2" };
            if (dialog.ShowDialog() == true)
            {
                var data = File.ReadAllBytes(dialog.FileName);
                int block = LastBinMoreChannel.Value ? 0x2000 : 0x1000, region = LastBinMoreChannel.Value ? 0x62000 : 0x6C000;
                // A single block is a saved EQ-8 block, the region's third; anything longer is the whole region.
                Write(data, data.Length == block ? region + 2 * block : region);
            }
        }

        public void ReScan()
        {
            ShowLog(Text("Upgrade_Rescan") + " " + view.Controller.ReScan());
        }

        public void ShowLog(string text)
        {
            view.LogText.Text += text + Environment.NewLine;
            view.LogScroll.ScrollToEnd();
        }

        public string Text(string key)
        {
            return ControlUtil.FindText((FrameworkElement)view, key);
        }

        private void Write(byte[] data, int address)
        {
            var bar = view.Progress;
            var result = view.Controller.WriteFirmware(data, address, percent =>
            {
                bar.Value = percent;
                bar.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
            });
            ShowLog(Text("Upgrade_Write") + " " + result.Reason);
        }
    }
}
