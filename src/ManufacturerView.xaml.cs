/*
 * Provides a dialog for a connected audio device's manufacturer settings: viewing and editing
 * them, writing them to the device, exporting them to a file, loading them back from a file and
 * downloading a loaded data block. InitShow builds the shared ManufactureSetting view model from
 * the controller's device description only when none exists, and ClearContext drops it so the next
 * InitShow rebuilds it. OpenFile_Click is the only code that fills ManufacturerData, so a file
 * must be opened before Download_Click or JudgeFirmwareType can pass their checks. Download_Click
 * ends by calling OK_Click, so a download is always followed by writing the current view model to
 * the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using NLog;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;

using ACME.Base;
using ACME.Interface;
using ACME.UIBase;
using ACME.UIBase.Setting;
using ACME.Data;
using ACME.Device;

using ErrorEventArgs = ACME.Base.ErrorEventArgs;

namespace ACME
{
    /// <summary>
    /// ManufactureView.xaml 的交互逻辑
    /// </summary>
    public partial class ManufactureView : DialogViewBase
    {
        private ManufactureSetting _Vm;
        public ManufactureSetting Vm
        {
            get { return this._Vm; }
            set { this._Vm = value; }
        }

        /// <summary>
        /// Holds the first block of the last opened file: 4096 bytes, or 8192 when the SDK is
        /// M1212SDK. It is set to null when a file is too short, and is otherwise null until a file
        /// is opened.
        /// </summary>
        private byte[] ManufacturerData;

        public ManufactureView()
        {
            this.InitializeComponent();
            // _Vm has not been assigned yet, so the DataContext starts as null until InitShow sets
            // it.
            this.DataContext = this.Vm;
        }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);

            IAudioAttribute ad = this.controller.DeviceData.DataDescription;
            // The view model is filled from the device only the first time, so edits made in the
            // dialog survive later InitShow calls until ClearContext runs.
            if (this.Vm == null)
            {
                this.Vm = new ManufactureSetting(ad);
                this.Vm.Is680 = ad.DevClass == typeof(CH16SDK);

                this.Vm.CustomerModel = ad.CustomerModel;
                // The 16-bit customer ID is split into two bytes; for example 0x1234 gives high
                // 0x12 and low 0x34.
                this.Vm.CustomerIdHigh = (byte)((ad.CustomerId >> 8) & 0xFF);
                this.Vm.CustomerIdLow = (byte)((ad.CustomerId >> 0) & 0xFF);

                this.Vm.OutputCount = (byte)ad.GainOutCount;
                this.Vm.BTDefaultVol = this.controller.DeviceData.BTDefaultVol;
                this.Vm.EnableShowLessEQ = ad.EnableShowLessEQ;
                this.Vm.EnableConfigInputTypeByUser = ad.EnableConfigInputTypeByUser;
                this.Vm.RawNoiseLevel = ad.RawNoiseLevel;
                this.Vm.InputCount = ad.GainInCount;
                this.Vm.CustomerCode = ad.CustomerPrefix;

                this.Vm.HardwareModel = ad.HardwareModel;

                this.Vm.SupportV15 = ad.IfSupport("Check_SupportV15").Support;
                // The sensor, charge and temperature fields are copied only when the device
                // reports Check_SupportV15 support. Out78 additionally needs the CH16SDK class.
                if (this.Vm.SupportV15)
                {
                    this.Vm.OTGSupportCharge = ad.OTGSupportCharge;
                    this.Vm.VoltageSensor = ad.VoltageSensor;
                    this.Vm.TemperatureSensor = ad.TemperatureSensor;
                    this.Vm.TemperatureLimit = ad.TemperatureLimit;

                    if (this.Vm.Is680)
                    {
                        this.Vm.Out78 = ad.Out78;
                    }
                }
            }

            this.Vm.Full = false;
            this.Vm.OnlySetId = false;

            // Both flags were cleared just above, so this always takes the else branch and
            // collapses the high-byte ID controls, and the OnlySetId block below is skipped.
            if (this.Vm.Full)
            {
                this.IdHighLabel.Visibility = this.IdLowLabel.Visibility = this.spinIdHigh.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.IdHighLabel.Visibility = this.IdLowLabel.Visibility = this.spinIdHigh.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (this.Vm.OnlySetId)
            {
                this.txtCustomerCode.IsEnabled = this.txtCustomerModel.IsEnabled = this.txtHardwareModel.IsEnabled = this.txtRemark.IsEnabled = this.spinOutputCount.IsEnabled = this.spinBTDefaultVol.IsEnabled = false;
                this.InputTypeSetting1.IsEnabled = this.InputTypeSetting2.IsEnabled = this.InputTypeSetting3.IsEnabled = false;
                this.pnlExtraOptions.Visibility = System.Windows.Visibility.Collapsed;

                this.btnSaveScene8.Visibility = this.btnExport.Visibility = this.btnOpenFile.Visibility = this.btnDownload.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Clearing the DataContext before assigning it again makes WPF rebind even when Vm is
            // the same instance as before.
            this.DataContext = null;
            this.DataContext = this.Vm;
        }

        public override void ClearContext()
        {
            base.ClearContext();
            // Dropping the view model makes the next InitShow rebuild it from the device
            // description instead of keeping edited values.
            this.Vm = null;
        }

        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The success toast is shown only when the returned Reason is Success; any other
            // reason gives the error toast.
            if (this.controller.WriteManufactorSetting(this.Vm).Reason == FailReason.Success)
            {
                ShowLog(new OnInfoArg("Manufactory_Finish", LogInfoLevel.OP));
            }
            else
            {
                ShowLog(new OnInfoArg("Manufactory_Err", LogInfoLevel.Error));
            }
        }

        private void UpdateConfigToId_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.controller.SaveToDefaultScenario(7);
            ShowLog(new OnInfoArg("Manufactory_SaveToScene", LogInfoLevel.OP));
        }

        private void SaveToScene_8_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.controller.SaveToDefaultScenario(8);
            ShowLog(new OnInfoArg("Manufactory_SaveToScene", LogInfoLevel.OP));
        }

        /// <summary>
        /// Export file layout: each block from ExportManufactor is written raw, followed by the
        /// remark as a length-prefixed BinaryWriter string, which OpenFile_Click reads back with
        /// ReadString.
        /// </summary>
        private void Export_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.DefaultExt = ".bfc";
            saveFileDlg.CheckPathExists = true;
            saveFileDlg.Filter = this.FindResource("OpenFileFilter").ToString();

            bool? result = saveFileDlg.ShowDialog();
            if (result.HasValue && result.Value)
            {
                try
                {
                    ErrorEventArgs err = this.controller.ExportManufactor(this.Vm);
                    // When the export is not a success, no file is created and nothing is shown.
                    if (err != null && err.Reason == FailReason.Success)
                    {
                        using (Stream strm = new FileStream(saveFileDlg.FileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        using (BinaryWriter wr = new BinaryWriter(strm))
                        {
                            try
                            {
                                foreach (byte[] block in err.Value as List<byte[]>)
                                {
                                    wr.Write(block);
                                }
                                // BinaryWriter.Write(string) rejects null, so an empty string is
                                // written instead and the file always ends with a string record.
                                wr.Write(StringUtil.IsNullOrEmpty(this.Vm.Remark) ? "" : this.Vm.Remark);
                                string str = this.FindResource("Manufactory_ExportSuccess").ToString();
                                ShowLog(new OnInfoArg(str + " " + saveFileDlg.FileName, LogInfoLevel.OP));
                            }
                            catch (Exception ex)
                            {
                                // Any write failure is rewrapped as an IOException, and the outer
                                // catch turns its message into an error toast.
                                throw new IOException("Write stream failed. " + ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(new OnInfoArg(ex.Message, LogInfoLevel.Error));
                }
            }
        }

        private void OpenFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.DefaultExt = ".bfc";
            openFileDlg.CheckFileExists = true;
            openFileDlg.Filter = this.FindResource("OpenFileFilter").ToString();

            bool? result = openFileDlg.ShowDialog();
            if (result.HasValue && result.Value)
            {
                using (FileStream strm = new FileStream(openFileDlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (BinaryReader reader = new BinaryReader(strm))
                {
                    // Worked sizes with elm_size 4096: a file under 4160 bytes is rejected, under
                    // 4288 is read as layout 6.2 (4160 bytes), under 4352 as 6.5 (4288 bytes), and
                    // anything larger as 6.6 (4352 bytes). Each layout adds 0x40-byte records
                    // after the data block.
                    int elm_size = this.controller.SDK is ACME.Device.M1212SDK ? 8192 : 4096;
                    try
                    {
                        long input_size = reader.BaseStream.Length;
                        int read_size;
                        Version v;

                        if (input_size < elm_size + 0x40)
                        {
                            // ManufacturerData is cleared so that a Download after a rejected file
                            // fails its length check instead of sending stale data.
                            ManufacturerData = null;
                            throw new Exception("Manufactory_FileSizeErr");
                        }
                        else if (input_size < elm_size + 0xC0)
                        {
                            v = new Version(6, 2);
                            read_size = elm_size + 0x40;
                        }
                        else if (input_size < elm_size + 0x100)
                        {
                            v = new Version(6, 5);
                            read_size = elm_size + 0xC0;
                        }
                        else
                        {
                            v = new Version(6, 6);
                            read_size = elm_size + 0x100;
                        }

                        byte[] buffer = reader.ReadBytes(read_size);
                        if (buffer == null)
                        {
                            throw new Exception("Manufactory_ReadFileErr");
                        }
                        // Only the leading data block is kept for download. The records after it
                        // are parsed into the view model below, starting with the first record at
                        // offset elm_size.
                        ManufacturerData = new byte[elm_size];
                        Array.Copy(buffer, 0, ManufacturerData, 0, elm_size);

                        int offset = elm_size;

                        // First record layout: 8-byte customer code at +4, ID low at +12, ID high
                        // at +13, 12-byte model at +14, 8-byte hardware model at +26, output count
                        // at +56, default BT volume at +57, less-EQ flag at +58 and the input-type
                        // option byte at +59.
                        this.Vm.CustomerCode = ByteArrayUtil.GetString(buffer, offset + 4, 8);
                        this.Vm.CustomerIdLow = buffer[offset + 12];
                        if (this.Vm.Full)
                            this.Vm.CustomerIdHigh = buffer[offset + 13];
                        else
                            this.Vm.CustomerIdHigh = this.Context.Setting.OEMHigh;

                        this.Vm.CustomerModel = ByteArrayUtil.GetString(buffer, offset + 14, 12);
                        this.Vm.HardwareModel = ByteArrayUtil.GetString(buffer, offset + 26, 8);
                        this.Vm.OutputCount = buffer[offset + 56];
                        this.Vm.BTDefaultVol = buffer[offset + 57];
                        this.Vm.EnableShowLessEQ = buffer[offset + 58] == 1;
                        this.Vm.EnableConfigInputTypeByUser = buffer[offset + 59];

                        IInputTypeSetting setting;
                        if (v >= new Version(6, 5))
                        {
                            // In 6.5 and later, the second record holds one position byte per
                            // input setting from +4, in the order of inputTypeSettings. 0xFF marks
                            // an unused input, and any other byte becomes a signed position.
                            offset += 0x40;
                            for (int i = 0; i < this.Vm.inputTypeSettings.Count; ++i)
                            {
                                setting = this.Vm.inputTypeSettings[i];
                                if (buffer[offset + 4 + i] != 0xFF)
                                {
                                    setting.Used = true;
                                    setting.Position = (sbyte)buffer[offset + 4 + i];
                                }
                                else
                                {
                                    setting.Used = false;
                                    setting.Position = -1;
                                }
                            }
                            offset += 0x40;
                            // The third record stores the noise level as a positive magnitude, so
                            // a stored 91 becomes -91.
                            this.Vm.RawNoiseLevel = - buffer[offset +  4];
                        }
                        else
                        {
                            for (int i = 0; i < this.Vm.inputTypeSettings.Count; ++i)
                            {
                                setting = this.Vm.inputTypeSettings[i];

                                int index;
                                // Older files keep positions inside the first record:
                                // card-reader-or-lower and external inputs at +34 plus the
                                // setting's index, BT at +60 and BT_AAC at +61. Any other input
                                // type is marked unused.
                                if (setting.InputType <= InputType.DR_CARD_READER
                                    || (setting.InputType >= InputType.EXT_INPUT_BEGIN && setting.InputType <= InputType.EXT_INPUT_END))
                                {
                                    index = offset + 34 + i;
                                }
                                else if (setting.InputType == InputType.BT)
                                {
                                    index = offset + 60;
                                }
                                else if (setting.InputType == InputType.BT_AAC)
                                {
                                    index = offset + 61;
                                }
                                else
                                {
                                    index = -1;
                                }

                                if (index >= 0 && buffer[index] != 0xFF)
                                {
                                    setting.Used = true;
                                    setting.Position = (sbyte)buffer[index];
                                }
                                else
                                {
                                    setting.Used = false;
                                    setting.Position = -1;
                                }
                            }
                            // Files before 6.5 carry no noise level, so -91 is used.
                            this.Vm.RawNoiseLevel = -91;
                        }

                        // Here offset is already elm_size + 0x80, because 6.6 also passed the 6.5
                        // branch. Flags are true only when their byte equals 1.
                        if (v >= new Version(6, 6))
                        {
                            // Sensor fields come from the fourth 0x40 record, which only 6.6 files
                            // carry. The temperature limit is read as a ushort with the flag set to true.
                            offset += 0x40;
                            this.Vm.TemperatureSensor = buffer[offset + 4] == 1;
                            this.Vm.VoltageSensor = buffer[offset + 5] == 1;
                            this.Vm.TemperatureLimit = ByteArrayUtil.GetUShort(buffer, offset + 6, true);
                            this.Vm.OTGSupportCharge = buffer[offset + 8] == 1;
                        }

                        // The remark string is read from the stream position right after the
                        // read_size bytes.
                        this.Vm.Remark = reader.ReadString();
                        string str = this.FindResource("Manufactory_FileReadDone").ToString();
                        this.ShowLog(new OnInfoArg(str, LogInfoLevel.OP));
                    }
                    catch (Exception ex)
                    {
                        // Every failure, including the resource-key messages thrown above, is
                        // shown as an error toast with the exception message as its text.
                        this.ShowLog(new OnErrorArg(ex.Message, 0));
                    }
                }
            }
        }

        private void Download_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only a block of exactly 0x1000 bytes is accepted, so an 8192-byte block loaded for
            // an M1212SDK device stops here.
            if (this.ManufacturerData == null || this.ManufacturerData.Length == 0 || this.ManufacturerData.Length != 0x1000)
            {
                ShowLog(new OnInfoArg("Manufactory_ReadFileErr", LogInfoLevel.Error));
                return;
            }

            if (this.controller.DownloadManufactor(this.ManufacturerData).Reason == FailReason.Success)
            {
                ShowLog(new OnInfoArg("Manufactory_DownloadDone", LogInfoLevel.OP));
            }
            else
            {
                ShowLog(new OnInfoArg("Manufactory_DownloadErr", LogInfoLevel.Error));
            }

            // The view model is written after the download whatever its result. The thread is then
            // blocked for 1.5 seconds before factory-reset mode is entered.
            this.OK_Click(sender, e);
            Thread.Sleep(1500);
            this.controller.EnterResetFactoryMode();
        }

        private bool JudgeFirmwareType()
        {
            // The device is closed and the context rebuilt, so the comparison below runs against a
            // freshly reconnected device.
            this.controller.Device.Close();
            this.Context.ConstructContext(true, null);

            IAudioDevice device = this.Context.ActiveDevice;
            if (device == null || !device.ActualConnected)
            {
                ShowLog(new OnErrorArg("设备没有正确连接，无法下载厂测设置的配置文件。", 10));
                return false;
            }

            if (this.ManufacturerData == null || this.ManufacturerData.Length <= 0 || this.ManufacturerData.Length != 0x1000)
            {
                ShowLog(new OnErrorArg("不正确格式的厂测设置的配置文件。", 10));
                return false;
            }

            ErrorEventArgs err = this.controller.ExportManufactor(this.Vm);
            if (err == null || err.Reason != FailReason.Success)
            {
                ShowLog(new OnErrorArg("导出厂测设置失败。", 9));
                return false;
            }

            // Only the first exported block is compared, and it must be 0x1000 bytes like the
            // loaded data.
            byte[] data = (err.Value as List<byte[]>)[0];
            if (data.Length != 0x1000)
            {
                ShowLog(new OnErrorArg("导出数据的大小不正确。", 11));
                return false;
            }

            int i;
            // The loop stops at the first differing byte, so i is the offset of the first
            // mismatch, or data.Length when all bytes match.
            for (i = 0; i < data.Length; ++i)
            {
                if (data[i] != this.ManufacturerData[i])
                {
                    break;
                }
            }
            if (i < data.Length)
            {
                // The offset is printed as four hex digits; for example 416 appears as 01A0.
                ShowLog(new OnErrorArg("和厂测设置的配置文件不匹配，位移：" + i.ToString("X4"), 12));
                return false;
            }

            ShowLog(new OnInfoArg("厂测设置的配置文件校验通过。", LogInfoLevel.Info));
            return true;
        }

        protected void ShowLog(OnInfoArg e)
        {
            // The toast type depends only on the argument's runtime type: an OnInfoArg shows as
            // Information even with LogInfoLevel.Error, and only an OnErrorArg shows as Error.
            this.Context.ShowToast(e.Message, e is OnErrorArg ? MessageBoxType.Error : MessageBoxType.Information);
        }
    }
}
