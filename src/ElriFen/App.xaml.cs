using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.IO.MemoryMappedFiles;
using ACME;
using ACME.Base;
using ACME.Web;
using ACME.Rex;
using ACME.Interface;
using ACME.ViewModel;
using ACME.Communicate;
using ACME.UIBase;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;

namespace ElriFen
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Application, IApp
    {
        static NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();
        static System.Threading.Semaphore mSSemaphore;
        static bool mIsContinue;

        const string BootStepPrefix = "加载资源语言：";

        #region Log
        static MemoryMappedFile mMemoryMappedFile;

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint = "AttachConsole",CharSet=System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern bool AttachConsole(int dwProcessId);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint = "AllocConsole")]
        public static extern bool AllocConsole();

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint = "FreeConsole")]
        public static extern bool FreeConsole();

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowWindow")]
        internal static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        [System.Runtime.InteropServices.DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        public static extern bool InternetGetConnectedState(out int flags, int reserved);

        internal enum ShowWindowCommands
        {
            Hide = 0,//隐藏窗口并激活其他窗口。
            ShowNormal = 1,//激活并显示一个窗口。如果窗口被最小化或最大化，系统将其恢复到原来的尺寸和大小。在第一次显示窗口的时候应用应该指定这个标志
            ShowMinimized = 2,//激活窗口并将其显示为最小化窗口
            Maximize = 3,//最大化窗口
            ShowMaximized = 3,//激活窗口并将其显示为最大化窗口。
            ShowNoActivate = 4,//以窗口最近一次的大小和状态显示窗口 但是不激活他。
            Show = 5,//激活窗口并以其当前大小和位置显示。
            Minimize = 6,//最小化指定的窗口并激活系统中的顶层窗口。
            ShowMinNoActivate = 7,//将窗口显示为最小化窗口 但是不激活他。
            ShowNA = 8,//以窗口当前的状态显示窗口 但是不激活他。
            Restore = 9,//恢复之前的大小和位置
            ShowDefault = 10//默认显示模式
        }

        public void LogBootInfo(String msg)
        {
            LogBootInfo(msg, LogLevel.Info);
        }

        public void LogBootInfo(String msg, LogLevel level)
        {
			if (level == LogLevel.Error)
			{
				logger.Error(msg);
				return;
			}
			logger.Info(msg);
        }

        #endregion

        public IContext context
        {
            get;
            set;
        }

        public void FatalExit(String error)
        {
            Environment.Exit(-100);
        }

        public void ShowLog()
        {
            if (mBootWindow != null)
            {
                mBootWindow.Show();
            }
        }

        static ACME.Splash mBootWindow = null;

        public void ShowBootStatus(String msg, int percent)
        {
            if (mBootWindow != null)
            {
                mBootWindow.SetStatus(FindLocaleString(msg), percent);
                logger.Info(msg);
            }
        }

        #region Startup

        Language_Config language_Config;
        void OnStartup(object o, StartupEventArgs e)
        {
            var softwareInfo = UpdateHelper.GetSoftwareInfo();
            bool restartMainForm = Environment.GetCommandLineArgs().Contains("RestartMainForm");

            #region 高级参数
			ContextSetting setting = new ContextSetting();
			setting.OEMCompanyName = BuildProperties.OEMCompanyName;
			setting.SupportModelPrefix = BuildProperties.OEMModelPrefix;

			setting.DefaultEQCount = 31;
			setting.DefaultGainInCount = 10;
			setting.FixDemoModel = BuildProperties.FixDemoModel;
			setting.OEMHigh = BuildProperties.OEMCustomIdHigh;
            setting.OEMLow = BuildProperties.OEMCustomIdLow;
				
			string themeName = BuildProperties.OEMThemeName;
            #endregion

            #region Theme Loading

            if (StringUtil.IsNullOrEmpty(themeName))
            {
                themeName = "Dark";
            }
            else
            {
                themeName = ("Theme_" + themeName).ToUpper();
            }

            LoadResourceDictionary("/ACMEUIBase;component/Theme/" + themeName + ".xaml", true);
            LoadResourceDictionary("Language/Resources.EN.xaml", true);

            #endregion

            mBootWindow = new ACME.Splash("");
            mBootWindow.Show();

            ShowBootStatus("SYS_STARTING", 0);
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ConfigureBootLog));

            #region Language Handler
            try
            {
                logger.Info("#Loading Startup Localization");

                language_Config = new Language_Config();
                // 加载初始语言资源
                language_Config.LoadInitLanguageResource();
                // 加载基本语言资源
                language_Config.LoadStartupLanguageResource();

                language_Config.SubtitudeLanguageResources(language_Config.CurrentLanguage);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            ShowBootStatus("SYS_LANG_RESOURCE", 2);
            #endregion

            #region Single Instance
            logger.Info("#Check Running Instance");
            ShowBootStatus("SYS_CHECK_INSTANCE", 4);

            bool keepRunningInstance = false;
            string mapName = String.Format("{0}_{1}_{2}", softwareInfo.TagString, softwareInfo.OEMHigh, softwareInfo.OEMLow[0]);
            try
            {
                mMemoryMappedFile = MemoryMappedFile.OpenExisting(mapName);
                LogBootInfo("MemoryMap已创建");

                using (var existingAccessor = mMemoryMappedFile.CreateViewAccessor())
                {
                    var alivePid = existingAccessor.ReadInt32(0);
                    Process runningProcess = Process.GetProcessById(alivePid);
                    if (runningProcess != null)
                    {
                        var runningDialog = new ACME.MessageBox("SYS_APP_RUNNING", "", MessageBoxImage.Hand, MessageBoxButton.YesNo, null);
                        if (restartMainForm || runningDialog.ShowDialog() == true)
                        {
                            logger.Info(string.Format("Close procss, pid:{0}", runningProcess.Id));
                            runningProcess.Kill();
                        }
                        else
                        {
                            logger.Info(string.Format("Do not closed procss, pid:{0}", runningProcess.Id));
                            SetForegroundWindow(runningProcess.MainWindowHandle);
                            ShowWindow(runningProcess.MainWindowHandle, ShowWindowCommands.ShowNormal);
                            keepRunningInstance = true;
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                LogBootInfo("MemoryMap没有存在");
            }
            if (keepRunningInstance)
            {
                Environment.Exit(-3);
            }

            LogBootInfo("启动了");

            mMemoryMappedFile = MemoryMappedFile.CreateOrOpen(mapName, 100, MemoryMappedFileAccess.ReadWrite);

            var accessor = mMemoryMappedFile.CreateViewAccessor();
            try
            {
                var pid = System.Diagnostics.Process.GetCurrentProcess().Id;
                LogBootInfo($"本次调试pid:{pid}");
                accessor.Write(0, pid);
            }
            finally
            {
                if (accessor != null) accessor.Dispose();
            }
            #endregion

            try
            {
                LogBootInfo("FileMoveForStartup");
                var updateInfo = UpdateHelper.GetSoftwareInfo();
                if (File.Exists(Path.Combine(updateInfo.ExePath, "Update", updateInfo.TempExeName)))
                {
                    File.Delete(Path.Combine(updateInfo.ExePath, "Update", updateInfo.TempExeName));
                }
                if (File.Exists(Path.Combine(updateInfo.ExePath, "Update", updateInfo.RenameExeName)))
                {
                    File.Delete(Path.Combine(updateInfo.ExePath, "Update", updateInfo.RenameExeName));
                }
            }
            catch
            {
            }
            LogBootInfo(BootStepPrefix + FindLocaleString("SYS_LANG_RESOURCE"));

			DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(HandleDispatcherUnhandledException);

            Current.Dispatcher.Invoke(new Action(() => { }), new object[0]);

            #region 初始化工作目录
            var version = Assembly.GetEntryAssembly().GetName().Version;
            Resources["AppVersion"] = version.ToString();
            context = new ACMESimpleContext680(setting);
            #endregion

            var mainViewModel = FindResource("MainViewModel") as MainViewModel;
            mainViewModel.CurrentSyncMode = SyncMode.PC;
            context.TopViewModel = mainViewModel;
            mainViewModel.Context = context;

            #region 屏幕尺寸
            LogBootInfo(BootStepPrefix + FindLocaleString("SYS_SCREEN_INFO"));
            ACMEUIBase.Util.SystemUIUtil.GetScreenScale();
            var screenSize = ACMEUIBase.Util.SystemUIUtil.GetScreenActualSize();
            if (System.Windows.Forms.Screen.PrimaryScreen != null)
            {
                mainViewModel.HighDentity = screenSize.Width >= 1280d;
                mainViewModel.EnoughHeight = screenSize.Height >= 720d;
            }
            #endregion

            mainViewModel.CultureKey = language_Config.CurrentLanguageLocale;
            mainViewModel.PropertyChanged += new PropertyChangedEventHandler(OnMainViewModelPropertyChanged);

            #region 查找同步逻辑和主窗口
            LogBootInfo(BootStepPrefix + FindLocaleString("SYS_LOAD_ASSEMBLY"));
            bool mainFormFound = false;
            Type[] buildTypes = typeof(BuildProperties).Assembly.GetTypes();
            Type[] appTypes = null;
            try
            {
                appTypes = Assembly.GetExecutingAssembly().GetTypes();
            }
            catch (ReflectionTypeLoadException loadException)
            {
                Console.WriteLine(loadException.Message);
                logger.Error(loadException.Message);
                foreach (var loaderException in loadException.LoaderExceptions)
                {
                    Console.WriteLine(loaderException.Message);
                    logger.Error(loaderException.Message);
                }
                appTypes = loadException.Types.Where(t => t != null).ToArray();
            }
            LogBootInfo(BootStepPrefix + FindLocaleString("SYS_LOAD_TYPES"));

            var locateOEMForSync = BuildProperties.OEMSyncLogic;
            if (StringUtil.IsNullOrEmpty(locateOEMForSync))
            {
                locateOEMForSync = "Default";
            }
            string syncConfigName = "SyncConfig_" + locateOEMForSync;

            ISyncConfig syncConfig;
            Type syncConfigType = appTypes.FirstOrDefault(t => t.Name == syncConfigName);
            if (syncConfigType != null && typeof(ISyncConfig).IsAssignableFrom(syncConfigType))
            {
                syncConfig = (ISyncConfig)Activator.CreateInstance(syncConfigType);
            }
            else
            {
                syncConfig = new SyncConfig_default_12();
            }
            mainViewModel.SyncLogicConfig = syncConfig;
            syncConfig.SetConfig(mainViewModel);

            LogBootInfo(BootStepPrefix + FindLocaleString("SYS_FIND_MAINFORM"));
            string mainWindowClass = BuildProperties.OEMMainWindowClass;
            Console.WriteLine(mainWindowClass);

            if (!StringUtil.IsNullOrEmpty(mainWindowClass))
            {
                LogBootInfo(BootStepPrefix + FindLocaleString("SYS_FIND_MAINFORM") + " : " + mainWindowClass);
                var candidates = appTypes.Where(t => t.IsSubclassOf(typeof(MainWindowBase)) && t.Name.Contains(mainWindowClass));
                Type mainFormType = null;
                if (candidates.Count() > 0)
                {
                    mainFormType = candidates.FirstOrDefault(t => t.Name == mainWindowClass);
                    if (mainFormType == null)
                    {
                        mainFormType = candidates.FirstOrDefault(t => t.Name.EndsWith(mainWindowClass));
                    }
                    if (mainFormType == null)
                    {
                        mainFormType = candidates.FirstOrDefault(t => t.Name.Contains(mainWindowClass));
                    }
                }

                if (mainFormType != null)
                {
                    context.MainFormType = mainFormType;
                }
                else
                {
                    context.MainFormType = buildTypes.FirstOrDefault(t => t.IsSubclassOf(typeof(MainWindowBase)) && t.Name.Contains(mainWindowClass));
                }
            }

            if (context.MainFormType != null)
            {
                mainFormFound = true;
            }

            context.PairSyncSettingFromType = buildTypes.FirstOrDefault(t => t.IsSubclassOf(typeof(PairSyncSettingBase))) ?? typeof(PairSyncSetting);
            context.AllSyncSettingFromType = buildTypes.FirstOrDefault(t => t.IsSubclassOf(typeof(AllSyncSettingBase))) ?? typeof(AllSyncSetting);

            if (!mainFormFound)
            {
                context.MainFormType = typeof(ACME.MainWindow);
            }
            #endregion

            #region 软件更新
            LogBootInfo("Check software update");
            int connectState;
            if (InternetGetConnectedState(out connectState, 0))
            {
                CheckUpdateResult updateResult = null;
                LogBootInfo(BootStepPrefix + FindLocaleString("SYS_CHECK_UPDATE") + " : " + mainWindowClass);
                ShowBootStatus("SYS_CHECK_UPDATE", 10);

                var updateWorker = new BackgroundWorker();
                updateWorker.DoWork += (s, args) =>
                {
                    try
                    {
                        Thread.Sleep(100);
                        updateResult = UpdateHelper.GetUpdateInfo(UpdateHelper.GetSoftwareInfo());
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }
                };
                updateWorker.RunWorkerAsync();
                while (updateWorker.IsBusy)
                {
                    Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                }

                LogBootInfo(String.Format("{0}:{1}", FindLocaleString("SYS_CHECK_UPDATE"), updateResult));

                if (updateResult != null && updateResult.Result == CheckUpdateValue.Known_BookUpdateReturnByte && updateResult.HasUpdate)
                {
                    var updateWindow = new UpdatePC();
                    updateWindow.Setup(UpdateHelper.GetSoftwareInfo(), updateResult);
                    bool? dialogResult = updateWindow.ShowDialog();

                    if (dialogResult == false && updateResult.MustForceUpdate)
                    {
                        Shutdown();
                        return;
                    }
                }
            }
            #endregion

            ShutdownMode = ShutdownMode.OnMainWindowClose;

            #region 连接设备
            LogBootInfo(BootStepPrefix + FindLocaleString("SYS_CONNECT_DEVICE"));
            ShowBootStatus("SYS_CONNECT_DEVICE", 20);

            var connectWorker = new BackgroundWorker();
            ConnectDeviceResult connectResult = ConnectDeviceResult.Unknown;
            string modelName = "";
            connectWorker.DoWork += (s, args) =>
            {
                context.InitContext(false);
                LogBootInfo(BootStepPrefix + FindLocaleString("SYS_INIT_CONTEXT"));
                connectResult = context.ConstructContext(true, modelName);
            };
            connectWorker.RunWorkerCompleted += (s, args) => { if (args.Error != null) logger.Error(args.Error, args.Error.Message); };

            try
            {
                connectWorker.RunWorkerAsync();
                while (connectWorker.IsBusy)
                {
                    Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                }

                if (connectResult != ConnectDeviceResult.Success)
                {
                    ShowBootStatus("SYS_SELECT_MODEL", 25);
                    if (!StringUtil.IsNullOrEmpty(setting.FixDemoModel))
                    {
                        LogBootInfo("FixDemoModel:" + setting.FixDemoModel);
                        modelName = setting.FixDemoModel;
                    }
                    else
                    {
                        LogBootInfo("Select model manually");
                        var selectModelWindow = new SelectModelWindow("Default");
                        selectModelWindow.ModelSelected = "NONE";
                        if (selectModelWindow.ShowDialog() == true)
                        {
                            modelName = selectModelWindow.ModelSelected;
                        }
                        else
                        {
                            modelName = "Default";
                        }
                    }

                    LogBootInfo("Connect device with model:" + modelName + " again");
                    connectWorker.RunWorkerAsync();
                    while (connectWorker.IsBusy)
                    {
                        Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Connect device failed:" + ex.Message);
            }
            ShowBootStatus("SYS_DEVICE_READY", 90);
            #endregion

            #region 硬件更新
			bool deviceConnected = false;

			if(context.ActiveDevice != null)
			{
				deviceConnected = context.ActiveDevice.ActualConnected;
			}

            if (deviceConnected && InternetGetConnectedState(out connectState, 0))
            {
                LogBootInfo("Check hardware update");
                try
                {
					IAudioAttribute deviceDescription = context.ActiveDeviceData.DataDescription;
                    var hidPoint = context.ActiveDevice.ConnectPoint as HIDConnectPoint;

					HardwareInfo hardware = new HardwareInfo();
                    hardware.VID = hidPoint.VendorID;
                    hardware.PID = hidPoint.ProductID;
					hardware.Type = SoftwareType.MUSE;
					hardware.OEMHigh = deviceDescription.CustomerIdHigh;
					hardware.OEMLow = deviceDescription.CustomerIdLow;
					hardware.DeviceModel = deviceDescription.MajorModelString;
					hardware.MCUVersion = deviceDescription.MCUVersion;
					hardware.ProtocalVersion = deviceDescription.Protocol;
					hardware.BTVersion = deviceDescription.BTVersion;
                    hardware.SerialNo = deviceDescription.SerialNo;
                    CheckUpdateResult result = UpdateHelper.GetUpdateInfo(hardware);

                    Console.WriteLine(result.ToString());
                    logger.Info(string.Format("Hardware update info:{0}", result));

					if (result.Result == CheckUpdateValue.Known_BookUpdateReturnByte && result.HasUpdate && result.MustForceUpdate)
					{
						new ACME.MessageBox(TryFindResource("PROMPT_REQUIRE_UPDATE").ToString(), "", MessageBoxImage.Exclamation, MessageBoxButton.OK, null).ShowDialog();
					}
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
            }
            #endregion

            ShowBootStatus("SYS_CREATE_UI", 99);

            #region 创建主窗口

            try
            {
                object main_window = null;
                try
                {
                    main_window = Activator.CreateInstance(context.MainFormType, new object[] { context });
                }
                catch (Exception createException)
                {
                    try
                    {
                        (main_window as System.Windows.Window)?.Close();
                    }
                    catch
                    {
                    }
                    throw createException.InnerException ?? createException;
                }

                MainWindow = main_window as MainWindowBase;
                ShutdownMode = ShutdownMode.OnMainWindowClose;

                #region 判断窗口位置

                if(mainViewModel.EnoughHeight)
                {
                    MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                else
                {
                    MainWindow.WindowStartupLocation = WindowStartupLocation.Manual;

					MainWindow.Top = 0;

					MainWindow.Left = (System.Windows.SystemParameters.PrimaryScreenWidth - MainWindow.Width) / 2;
                }

                #endregion
            }
            catch (Exception createFailure)
            {
                logger.Error(createFailure, "Create main window failed:" + createFailure.Message + "\r\n" + createFailure.StackTrace);
            }

            bool bootCompleted = false;
            if (!(MainWindow is MainWindowBase))
            {
                ShowBootStatus("ERR_UI_CLOSED", 100);
                logger.Error("MainWindow is null");
            }
            else
            {
                try
                {
                    LogBootInfo("SYS_DISPALY_UI");
                    if (MainWindow != null)
                    {
                        MainWindow.Show();
                    }
                    bootCompleted = true;
                }
                catch (Exception showException)//窗口展示失败
                {
                    ShowBootStatus("ERR_UI_CLOSED", 100);
                    logger.Error(showException, "fatal exception:failed to load main form\r\n" + showException.Message);
                }
            }

            if (bootCompleted)
            {
                NLog.LogManager.Configuration.RemoveTarget("asyncbootlog");
                mBootWindow.Closing += (s, args) => { args.Cancel = true; mBootWindow.Hide(); };
                mBootWindow.Hide();
            }
            else
            {
                mBootWindow.btnExit.Visibility = Visibility.Visible;
            }

            #endregion
        }

        void ConfigureBootLog()
        {
            if (NLog.LogManager.Configuration == null)
            {
                Console.WriteLine("NLog configuration is null");
                NLog.LogManager.Configuration = new LoggingConfiguration();
            }

            if (BuildProperties.ShowLog)
            {
                var richTextBoxTarget = new WpfRichTextBoxTarget();
                richTextBoxTarget.Name = "bootlog";
                richTextBoxTarget.Layout = "${longdate} ${level} ${message}";
                richTextBoxTarget.ControlName = mBootWindow.BootLog.Name;
                richTextBoxTarget.FormName = mBootWindow.GetType().Name;
                richTextBoxTarget.AutoScroll = true;
                richTextBoxTarget.MaxLines = 100000;
                richTextBoxTarget.UseDefaultRowColoringRules = true;
                richTextBoxTarget.RowColoringRules.Add(new WpfRichTextBoxRowColoringRule("level == LogLevel.Error", FindResource("LOG_ERROR_FOREGROUND").ToString(), FindResource("LOG_ERROR_BACKGROUND").ToString()));

                var asyncWrapper = new AsyncTargetWrapper();
                asyncWrapper.Name = "asyncbootlog";
                asyncWrapper.WrappedTarget = richTextBoxTarget;

                NLog.LogManager.Configuration.AddTarget(asyncWrapper.Name, asyncWrapper);
                NLog.LogManager.Configuration.LoggingRules.Insert(0, new LoggingRule("*", LogLevel.Info, asyncWrapper));
            }

            var memoryTarget = new MemoryTarget();
            memoryTarget.Layout = "${longdate} ${level} ${message}";
            memoryTarget.MaxLogsCount = 1200;

            NLog.LogManager.Configuration.AddTarget("memory", memoryTarget);
            NLog.LogManager.Configuration.LoggingRules.Insert(0, new LoggingRule("*", LogLevel.Info, memoryTarget));
            NLog.LogManager.ReconfigExistingLoggers();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

		void HandleDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			if (e.Exception is FileVersionTooHighException er)
			{
				ACME.MessageBox versionDialog = new ACME.MessageBox(
				String.Format(FindResource("PROMPT_APP_VERSION_TOO_HIGH").ToString(), er.FileVersion, er.AppVersion),
				"PROMPT_TITLE",
				MessageBoxImage.Hand, MessageBoxButton.OK, null);
				versionDialog.ShowDialog();
				e.Handled = true;
			}
			else if (!(e.Exception is NotSupportedException) && !(e.Exception is IndexOutOfRangeException))
			{
				System.Windows.MessageBox.Show("软件出现异常，请关闭后重试" + e.Exception.Message, "错误提示", MessageBoxButton.OK, MessageBoxImage.Hand);
				e.Handled = true;
			}

            LogBootInfo("#Thread Exception:" + e.Exception.Message + "\r\n" + e.Exception.StackTrace,LogLevel.Error);
		}

		/// <summary>
		/// 重新应用语言，某些资源引用不会自动更新，需要手动更新（主页的字符串需要更新）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnMainViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CultureKey")
            {
                var viewModel = sender as MainViewModel;
                String currentCultureKey = viewModel.CultureKey;
                var currentCultureLocale = viewModel.SupportLang.FirstOrDefault(k => k.Key == currentCultureKey);

                if (currentCultureLocale == null)
                {
                    return;
                }

                var currentLocaleValue = currentCultureLocale.Name;

                if (!Properties.Contains("Language_" + currentLocaleValue))
                {
                    language_Config.LoadLanguageResource(currentLocaleValue, true, true, false);
                }
                language_Config.SubtitudeLanguageResources(currentLocaleValue);

                if( MainWindow is MainWindowBase w)
                {
                    w.LangChanged();
                }
            }
        }

        #endregion

        private bool LoadResourceDictionary(string uriString, bool isRelative = true)
        {
            bool loaded = false;
            LogBootInfo("Load ResourceDictionary:" + uriString);

            var dictionary = new ResourceDictionary();
            try
            {
                dictionary.Source = new Uri(uriString, isRelative ? UriKind.Relative : UriKind.Absolute);
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                foreach (var key in dictionary.Keys)
                {
                    Resources[key] = dictionary[key];
                }
                loaded = true;
            }
            catch(Exception exc)
            {
                logger.Error(exc.Message);
            }

            LogBootInfo("Load ResourceDictionary:" + uriString + " Completed");
            return loaded;
        }

        public object FindResource(String name)
        {
            return this.TryFindResource(name);
        }

        public String FindLocaleString(String name)
        {
            var result = this.TryFindResource(name);
            if (result != null)
            {
                return result.ToString();
            }
            return name;
        }

        public void UpdataLanguageItem(string key, string value)
        {
            this.Resources[key] = value;
        }

        #region InitializeComponent
        bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

			this.Startup += new System.Windows.StartupEventHandler(OnStartup);

            System.Uri resourceLocater = new System.Uri("/ElriFen;component/app.xaml", System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocater);
		}
		
		/// <summary>
		/// Application Entry Point.
		/// </summary>
		[System.STAThreadAttribute()]
		public static void Main()
		{
			App app = new App();
			app.InitializeComponent();
			app.Run();
		}
        #endregion
	}
}
