/*
 * Runs the main window of a live-stream monitor and recorder: it loads the tracked items, keeps
 * their live, playing and recording state current on timers, and reacts to account and network
 * events. Stream state flows in through DataItemUpdateWindowDataChange, whether from a Video
 * parse, the modal check window or the hidden KuaishouWindow. That handler merges the result by id
 * and starts autoSaveVideo when an item goes live. The recording process id it stores is then
 * polled every second. The user-center, network and list controls all send their commands to
 * CommandFormLiveDownloadNetPageCommand, which can stop the timers, kill child processes and
 * change LoginStatus.
 */
namespace LiveVideoDownload;

using Hardcodet.Wpf.TaskbarNotification;
using LiveVideoDownload.model;
using LiveVideoDownload.model.inc;
using LiveVideoDownload.model.live;
using LiveVideoDownload.model.live.dl;
using LiveVideoDownload.util;
using LiveVideoDownload.view;
using log4net;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Timer = System.Timers.Timer;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
	/// <summary>
	/// Polls each item's live-room state every 60 s; it is created disabled and only starts when
	/// the startup check window closes.
	/// </summary>
	private Timer ItemCheckTimer;

	private Timer ItemCountCheckTimer;

	/// <summary>
	/// Recounts each item's saved video files and total size every 20 s.
	/// </summary>
	private Timer initItemFilesAndSizeCheckTimer;

	/// <summary>
	/// Hides the tray balloon 5 s after it is enabled; every balloon shown here enables it, and the
	/// handler disables it again.
	/// </summary>
	private Timer TaskIconCheckTimer;

	public DataItemViewModel dataModel { get; set; }

	public static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	/// <summary>
	/// Backing collection handed to DataItemViewModel in initList; the timers read and write the
	/// items through dataModel.Datas.
	/// </summary>
	public ObservableCollection<DataItem> ItemData = new ObservableCollection<DataItem>();

	/// <summary>
	/// Shared network client given to each Video for polling and used to parse the hidden window's
	/// JSON.
	/// </summary>
	private LiveDownloadNet live { get; set; } = new LiveDownloadNet();


	/// <summary>
	/// Local copy of the login state; it decides allowAutoSave for new items and whether
	/// autoSaveVideo may start a recording.
	/// </summary>
	private bool LoginStatus { get; set; }

	private DateTime startTime { get; set; } = DateTime.Now;


	private MainWindowViewModel viewModel { get; set; }

	/// <summary>
	/// Order matters: timers are created before CheckUpdateVersion, because a new version enables
	/// TaskIconCheckTimer. initList shows a modal window, so the constructor does not finish until
	/// that window closes.
	/// </summary>
	public MainWindow()
	{
		InitializeComponent();
		Log.Info("start main");
		viewModel = new MainWindowViewModel();
		base.Title = viewModel.AppName;
		base.DataContext = viewModel;
		base.FontFamily = new FontFamily(new Uri("pack://application:,,,/"), "./#HarmonyOS Sans Naskh Arabic Ul");
		initNetPage();
		initItemCheckTimer();
		CheckUpdateVersion();
		initList();
		initUserCenterPage();
	}

	private void initUserCenterPage()
	{
		UserCenterUserContr.CommandFormLiveDownloadNetUserCenterPage += new UserCenterUserControl.CommandFormLiveDownloadNetUserCenterPageHandler(CommandFormLiveDownloadNetPageCommand);
		UserCenterUserContr.init();
	}

	private void initNetPage()
	{
		NetUserContr.CommandFormLiveDownloadNetPage += new NetUserControl.CommandFormLiveDownloadNetPageHandler(CommandFormLiveDownloadNetPageCommand);
		NetUserContr.init();
	}

	/// <summary>
	/// One handler for commands from the network page, the user center and the item list; a null
	/// cmd or an unknown cmd does nothing.
	/// </summary>
	private void CommandFormLiveDownloadNetPageCommand(object sender, LiveDownloadNetEventArgs dt)
	{
		string cmd;
		if ((cmd = dt.cmd) != null)
		{
			switch (cmd)
			{
			// Account blocked or expired: both take the same path, which disables the controls,
			// stops polling, kills every player and recorder process and hides the list.
			case "multi-terminal":
				viewModel.Status = 0;
				viewModel.ControlsEnabled = false;
				StopAll();
				MyNotifyIcon.ShowBalloonTip("出错", "你的终端已经在多个IP地址登录，请联系管理员进行解封！ ", BalloonIcon.Error);
				TaskIconCheckTimer.Enabled = true;
				DataItemContr.Visibility = Visibility.Collapsed;
				break;
			case "trial":
				UserCenterUserContr.SetTrial(dt.args.ToString());
				break;
			// Logging out keeps existing recordings running, but clears allowAutoSave on each item
			// so no new automatic recording starts.
			case "logout":
				dataModel.LoginStatus = false;
				LoginStatus = false;
				MyNotifyIcon.ShowBalloonTip("提示", "你已经退出账号，一些功能将停用！ ", BalloonIcon.Error);
				TaskIconCheckTimer.Enabled = true;
				for (int l = 0; l < dataModel.Datas.Count; l++)
				{
					dataModel.Datas[l].allowAutoSave = false;
				}
				break;
			case "expred":
				viewModel.Status = 0;
				viewModel.ControlsEnabled = false;
				StopAll();
				MyNotifyIcon.ShowBalloonTip("出错", "你的账号已经过期，请联系管理员授权！ ", BalloonIcon.Error);
				TaskIconCheckTimer.Enabled = true;
				DataItemContr.Visibility = Visibility.Collapsed;
				LoginStatus = false;
				break;
			// Every item gets a network-error message and status 2, and its runtime display is
			// cleared.
			case "disconnected":
				viewModel.Status = 0;
				viewModel.ControlsEnabled = false;
				StopAll();
				if (dataModel.Datas.Count > 0)
				{
					for (int n = 0; n < dataModel.Datas.Count; n++)
					{
						dataModel.Datas[n].message = "网络异常";
						dataModel.Datas[n].status = 2;
						dataModel.Datas[n].runtime = "";
					}
				}
				break;
			case "logined":
				// A null dt.obj counts as not logged in; a non-null value is cast straight to
				// bool.
				bool loginStatus = ((dt.obj != null) ? ((bool)dt.obj) : false);
				LoginStatus = loginStatus;
				if (loginStatus)
				{
					if (dataModel != null)
					{
						dataModel.LoginStatus = true;
						LoginStatus = true;
						if (dataModel.Datas.Count > 0)
						{
							for (int m = 0; m < dataModel.Datas.Count; m++)
							{
								dataModel.Datas[m].allowAutoSave = true;
							}
						}
					}
				}
				break;
			case "connected":
				if (dataModel != null && dataModel.Datas.Count > 0)
				{
					for (int j = 0; j < dataModel.Datas.Count; j++)
					{
						dataModel.Datas[j].message = "";
					}
				}
				viewModel.Status = 1;
				viewModel.ControlsEnabled = true;
				break;
			}
		}
	}

	/// <summary>
	/// The modal window receives dataModel and reports each refreshed item back through
	/// DataItemUpdateWindowDataChange. Its Closed event starts the 60 s poll, so polling only
	/// begins after this first check.
	/// </summary>
	private void initGetInc()
	{
		CheckItemProcessBarWindow checkItemWindow = new CheckItemProcessBarWindow(dataModel)
		{
			Width = 550.0,
			Height = 400.0,
			Topmost = true,
			WindowStartupLocation = WindowStartupLocation.CenterScreen
		};
		checkItemWindow.DataItemUpdateWindowDataChange += new CheckItemProcessBarWindow.DataUpdateChangeFormHandler(DataItemUpdateWindowDataChange);
		checkItemWindow.Closed += CheckItemWindow_Closed;
		checkItemWindow.WindowStyle = WindowStyle.None;
		checkItemWindow.ShowDialog();
	}

	private void CheckItemWindow_Closed(object sender, EventArgs e)
	{
		ItemCheckTimer.Enabled = true;
	}

	/// <summary>
	/// Starts a window drag only when the press lands inside the gridTitle bounds, so clicks
	/// elsewhere keep their normal behaviour.
	/// </summary>
	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		Point p = e.GetPosition(gridTitle);
		if (e.LeftButton == MouseButtonState.Pressed && p.X >= 0.0 && p.X < gridTitle.ActualWidth && p.Y >= 0.0 && p.Y < gridTitle.ActualHeight)
		{
			DragMove();
		}
	}

	/// <summary>
	/// System.Timers timers raise Elapsed on pool threads, so their handlers run off the UI thread.
	/// The 1 s count timer and the 20 s file timer are enabled at once, before dataModel exists.
	/// </summary>
	private void initItemCheckTimer()
	{
		ItemCheckTimer = new Timer(60000.0);
		ItemCheckTimer.AutoReset = true;
		ItemCheckTimer.Elapsed += initItemCheckTimerUpdate;
		ItemCountCheckTimer = new Timer(1000.0);
		ItemCountCheckTimer.Elapsed += initItemCountCheckTimerUpdate;
		ItemCountCheckTimer.Enabled = true;
		initItemFilesAndSizeCheckTimer = new Timer(20000.0);
		initItemFilesAndSizeCheckTimer.Elapsed += initItemFilesAndSizeCheckTimerUpdate;
		initItemFilesAndSizeCheckTimer.Enabled = true;
		TaskIconCheckTimer = new Timer(5000.0);
		TaskIconCheckTimer.Elapsed += TaskIconHideMessage;
	}

	private int checkFlagNum { get; set; }

	private void initItemCheckTimerUpdate(object sender, ElapsedEventArgs e)
	{
		ObservableCollection<DataItem> datas = dataModel.Datas;
		int n = datas.Count;
		for (int i = 0; i < n; i++)
		{
			// An item is polled when it is neither recording nor live. On every tenth tick
			// (checkFlagNum 0, 10, 20…) every item is polled, which is about once every ten
			// minutes at 60 s per tick.
			if ((datas[i].liverecordstatus != 1 && datas[i].livestatus != 1) || checkFlagNum % 10 == 0)
			{
				// Items on the "ks" platform are not parsed here. They are loaded in a hidden
				// window, and the result comes back through Kuaishou_CommandKuaishouWindow.
				if (datas[i].platform != "ks")
				{
					Video video = new Video(datas[i])
					{
						liveNet = live
					};
					DataItemUpdateWindowDataChange(null, new DataChangeFormEventArgs(video.ParseLiveRoom(false)));
					// Pauses 2 s between room parses, on the timer thread, to space out requests.
					Thread.Sleep(TimeSpan.FromSeconds(2.0));
				}
				else
				{
					initKsWindow(datas[i].link);
				}
			}
		}
		// The version check is skipped on ticks where checkFlagNum is a multiple of 61 (0, 61,
		// 122…) and runs on all others.
		if (checkFlagNum % 61 != 0)
		{
			CheckUpdateVersion();
		}
		checkFlagNum++;
	}

	/// <summary>
	/// Runs every second. It returns early while dataModel is still null, because this timer starts
	/// before initList creates dataModel.
	/// </summary>
	private void initItemCountCheckTimerUpdate(object sender, ElapsedEventArgs e)
	{
		if (dataModel == null || dataModel.Datas == null)
		{
			return;
		}
		viewModel.DataCount = dataModel.Datas.Count;
		for (int i = 0; i < dataModel.Datas.Count; i++)
		{
			DataItem model = dataModel.Datas[i];
			if (model != null && model.pid != 0)
			{
				try
				{
					// GetProcessById throws when no process has that id, so the catch below treats
					// a missing process as exited and clears pid.
					Process.GetProcessById(model.pid);
					dataModel.Datas[i].liveplaystatus = 1;
				}
				catch (Exception)
				{
					dataModel.Datas[i].liveplaystatus = 0;
					dataModel.Datas[i].pid = 0;
				}
			}
			// fid holds the id of the recording process that autoSaveVideo started.
			if (model != null && model.fid != 0)
			{
				try
				{
					Process.GetProcessById(model.fid);
					dataModel.Datas[i].liverecordstatus = 1;
				}
				catch (Exception)
				{
					// The recording process is gone. If auto-watch is on and the item is not
					// already flagged (isStopVideoSave 2), the item's WatchTimer is enabled and
					// the item is flagged, so later ticks take the reset branch instead.
					if (dataModel.Datas[i].allowAutoSave && dataModel.Datas[i].isAutoWatch && dataModel.Datas[i].isStopVideoSave != 2)
					{
						dataModel.Datas[i].WatchTimer.Enabled = true;
						dataModel.Datas[i].message = "断线";
						dataModel.Datas[i].isStopVideoSave = 2;
						dataModel.Datas[i].fid = 0;
						if (dataModel.Datas[i].timer != null)
						{
							dataModel.Datas[i].timer.Enabled = false;
						}
						// This break ends the scan of all remaining items for this tick, not only
						// this item.
						break;
					}
					dataModel.Datas[i].liverecordstatus = 0;
					dataModel.Datas[i].fid = 0;
					dataModel.Datas[i].timer.Enabled = false;
					dataModel.Datas[i].runtime = "";
					string id = dataModel.Datas[i].id;
					if (id != null)
					{
						// Saved videos live under the configured data path in video\<id>; a
						// missing folder counts as zero files.
						string path = Setting.getConfig("data") + "\\video\\" + id;
						if (!Directory.Exists(path))
						{
							dataModel.Datas[i].videos = 0;
							continue;
						}
						string[] files = Directory.GetFiles(path);
						dataModel.Datas[i].videos = files.Length;
					}
					else
					{
						dataModel.Datas[i].videos = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// For each item, sets videos to the file count and size to a formatted total for its folder. A
	/// null id or a missing folder gives 0 and an empty string.
	/// </summary>
	private void initItemFilesAndSizeCheckTimerUpdate(object sender, ElapsedEventArgs e)
	{
		for (int i = 0; i < dataModel.Datas.Count; i++)
		{
			DataItem model = dataModel.Datas[i];
			if (model != null)
			{
				string id = model.id;
				if (id != null)
				{
					string path = Setting.getConfig("data") + "\\video\\" + id;
					if (!Directory.Exists(path))
					{
						dataModel.Datas[i].videos = 0;
						dataModel.Datas[i].size = "";
					}
					else
					{
						string[] files = Directory.GetFiles(path);
						dataModel.Datas[i].videos = files.Length;
						dataModel.Datas[i].size = FileUtility.getVideoFileSizeString(path);
					}
					continue;
				}
				dataModel.Datas[i].videos = 0;
				dataModel.Datas[i].size = "";
			}
		}
	}

	/// <summary>
	/// Shows the clicked button's text in a dialog hosted by the "RootDialog" DialogHost and waits
	/// until the dialog closes.
	/// </summary>
	private async void MenuPopupButton_OnClick(object sender, RoutedEventArgs e)
	{
		SampleMessageDialog content = new SampleMessageDialog
		{
			Message = 
			{
				Text = ((ButtonBase)sender).Content.ToString()
			}
		};
		await DialogHost.Show(content, "RootDialog");
	}

	private void OpenAboutUs(object sender, RoutedEventArgs e)
	{
		Process.Start("explorer.exe", "https://vendor.example/about");
	}

	/// <summary>
	/// Reads the current MaterialDesign theme, swaps only its base (dark or light) and writes it
	/// back, so the palette colours stay as they are.
	/// </summary>
	private static void ModifyTheme(bool isDarkTheme)
	{
		PaletteHelper paletteHelper = new PaletteHelper();
		ITheme theme = paletteHelper.GetTheme();
		theme.SetBaseTheme(isDarkTheme ? Theme.Dark : Theme.Light);
		paletteHelper.SetTheme(theme);
	}

	private void TaskIconHideMessage(object sender, ElapsedEventArgs e)
	{
		MyNotifyIcon.HideBalloonTip();
		TaskIconCheckTimer.Enabled = false;
	}

	/// <summary>
	/// Hides the window instead of closing it; the app keeps running in the tray until
	/// ShowMainWindow or ExitSoft.
	/// </summary>
	private void CloseWindow(object sender, RoutedEventArgs e)
	{
		base.Visibility = Visibility.Collapsed;
		MyNotifyIcon.ShowBalloonTip("提示", "程序将隐藏在后台，请点击托盘返回 ", BalloonIcon.Info);
		TaskIconCheckTimer.Enabled = true;
	}

	/// <summary>
	/// The list's commands go to the same handler as the network page. The modal check runs only
	/// after loadItem has filled the collection.
	/// </summary>
	private void initList()
	{
		dataModel = new DataItemViewModel(ItemData);
		DataItemContr.DataContext = dataModel;
		DataItemContr.CommandFormLiveDownloadDatItemListPage += new DatItemList.CommandFormLiveDownloadDatItemListPageHandler(CommandFormLiveDownloadNetPageCommand);
		dataModel.loadItem();
		initGetInc();
	}

	/// <summary>
	/// Maximize and restore swap which of the two buttons is visible, so only the button for the
	/// other state is shown.
	/// </summary>
	private void WindowMaximize_Click(object sender, RoutedEventArgs e)
	{
		base.WindowState = WindowState.Maximized;
		BtnWindowMaximize.Foreground = new SolidColorBrush(Color.FromScRgb(0f, 0f, 0f, 0.5f));
		BtnWindowMinimize.Foreground = new SolidColorBrush(Color.FromScRgb(255f, 255f, 255f, 1f));
		BtnWindowMinimize.Visibility = Visibility.Visible;
		BtnWindowMaximize.Visibility = Visibility.Collapsed;
	}

	private void WindowMinimize_Click(object sender, RoutedEventArgs e)
	{
		base.WindowState = WindowState.Normal;
		BtnWindowMinimize.Foreground = new SolidColorBrush(Color.FromScRgb(0f, 0f, 0f, 0.5f));
		BtnWindowMaximize.Foreground = new SolidColorBrush(Color.FromScRgb(255f, 255f, 255f, 1f));
		BtnWindowMinimize.Visibility = Visibility.Collapsed;
		BtnWindowMaximize.Visibility = Visibility.Visible;
	}

	private void BtnAddResource_Click(object sender, RoutedEventArgs e)
	{
		DataItemAddWindow window = new DataItemAddWindow
		{
			Width = 500.0,
			Height = 400.0
		};
		window.AddDataItemWindowDataChange += DataItemAddWindowDataChange;
		window.ShowInTaskbar = false;
		window.WindowStyle = WindowStyle.None;
		window.ShowDialog();
	}

	/// <summary>
	/// Fetches the server's version JSON and compares the versions as numbers after removing "v".
	/// For example, "v1.3" against "v1.2" gives 1.3 &gt; 1.2, so hasNewVersion is set and a tray
	/// balloon appears. A null reply or missing data changes nothing.
	/// </summary>
	private void CheckUpdateVersion()
	{
		CheckVersionModel versionModel = JsonConvert.DeserializeObject<CheckVersionModel>(HttpRequestHelper.HttpGet(Setting.getConfig("api") + "/live/version", ""));
		if (versionModel != null && versionModel.data != null)
		{
			double currentVersion = double.Parse(viewModel.AppVersion.Replace("v", ""));
			double latestVersion = double.Parse(versionModel.data.version.Replace("v", ""));
			viewModel.hasNewVersion = latestVersion > currentVersion;
			if (viewModel.hasNewVersion)
			{
				MyNotifyIcon.ShowBalloonTip("更新通知", "产品存在新版本，请点击检查更新进行升级 ", BalloonIcon.Info);
				TaskIconCheckTimer.Enabled = true;
			}
		}
	}

	private void CheckUpdate_OnClick(object sender, RoutedEventArgs e)
	{
		CheckVersionModel versionModel = JsonConvert.DeserializeObject<CheckVersionModel>(HttpRequestHelper.HttpGet(Setting.getConfig("api") + "/live/version", ""));
		if (versionModel != null && versionModel.data != null)
		{
			double currentVersion = double.Parse(viewModel.AppVersion.Replace("v", ""));
			double latestVersion = double.Parse(versionModel.data.version.Replace("v", ""));
			viewModel.hasNewVersion = latestVersion > currentVersion;
			if (viewModel.hasNewVersion)
			{
				if (MessageBox.Show("有新版本可以下载，是否下载？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No, MessageBoxOptions.ServiceNotification) == MessageBoxResult.No)
				{
					return;
				}
				// The download link is opened only when it parses as an absolute http or https
				// URI; any other value is ignored.
				if (Uri.TryCreate(versionModel.data.link, UriKind.Absolute, out Uri linkUri) && (linkUri.Scheme == Uri.UriSchemeHttps || linkUri.Scheme == Uri.UriSchemeHttp))
				{
					Process.Start(linkUri.AbsoluteUri);
				}
			}
			else
			{
				MyNotifyIcon.ShowBalloonTip("更新通知", "当前已经是最新版本，请放心使用 ", BalloonIcon.Info);
				TaskIconCheckTimer.Enabled = true;
			}
		}
	}

	/// <summary>
	/// Items without an id are dropped. allowAutoSave copies the current LoginStatus, so an item
	/// added while logged out does not record automatically until a later login sets it.
	/// </summary>
	private void DataItemAddWindowDataChange(object sender, DataChangeFormEventArgs dt)
	{
		if (dt.data.id != null)
		{
			dt.data.allowAutoSave = LoginStatus;
			dataModel.Datas.Add(dt.data);
		}
	}

	/// <summary>
	/// Updates every item whose id matches, because the loop does not stop at the first match.
	/// Empty incoming strings leave the stored text alone, and status is always overwritten.
	/// </summary>
	private void DataItemUpdateWindowDataChange(object sender, DataChangeFormEventArgs dt)
	{
		int count = dataModel.Datas.Count;
		int z = 0;
		while (z < count)
		{
			if (dataModel.Datas[z].id == dt.data.id)
			{
				// Callers include timer threads, so the merge runs on the UI thread. Invoke is
				// synchronous, so the closure sees the current z.
				Application.Current.Dispatcher.Invoke(delegate
				{
					if (dt.data.livelink != "")
					{
						dataModel.Datas[z].livelink = dt.data.livelink;
					}
					if (dt.data.name != "")
					{
						dataModel.Datas[z].name = dt.data.name;
					}
					if (dt.data.title != "")
					{
						dataModel.Datas[z].title = dt.data.title;
					}
					if (dt.data.onlineusers != "")
					{
						dataModel.Datas[z].onlineusers = dt.data.onlineusers;
					}
					dataModel.Datas[z].status = dt.data.status;
					// The live check compares against the stored livestatus before it is
					// overwritten below. For example, stored 0 and incoming 1 gives a notification
					// and autoSaveVideo; the next poll with 1 again gives neither.
					if (dataModel.Datas[z].livestatus == 0 && dt.data.livestatus != 0)
					{
						MyNotifyIcon.ShowBalloonTip("新出播上线", "你监控的主播【" + dt.data.name + "】上线了，赶紧去看看吧！ ", BalloonIcon.Info);
						TaskIconCheckTimer.Enabled = true;
						autoSaveVideo(z);
					}
					dataModel.Datas[z].livestatus = dt.data.livestatus;
				});
			}
			z++;
		}
	}

	/// <summary>
	/// Does nothing unless the user is logged in and the item has isAutoSave set. Otherwise it
	/// stamps the record time and starts video.Save() on a background task.
	/// </summary>
	private void autoSaveVideo(int i)
	{
		if (!LoginStatus)
		{
			return;
		}
		DataItem data = dataModel.Datas[i];
		if (!LoginStatus || !data.isAutoSave)
		{
			return;
		}
		Video video = new Video(ref data);
		if (!LoginStatus)
		{
			data.crop = new DataItemCrop();
		}
		data.liverecordtime = DateTime.Now;
		Task task = new Task(delegate
		{
			Process process = video.Save();
			if (process != null)
			{
				// The 1 s count timer later watches fid to detect when this recording stops.
				data.process = process;
				data.fid = data.process.Id;
			}
		});
		task.Start();
		task.ContinueWith(delegate
		{
		});
	}

	private void ShowMainWindow(object sender, RoutedEventArgs e)
	{
		base.Visibility = Visibility.Visible;
	}

	/// <summary>
	/// Stops saving and playing for each item and ignores each item's exceptions, so one failure
	/// does not block the others. It hides the tray icon before shutting down.
	/// </summary>
	private void ExitSoft(object sender, RoutedEventArgs e)
	{
		if (MessageBox.Show("你要退出本程序？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No, MessageBoxOptions.ServiceNotification) != MessageBoxResult.No)
		{
			ObservableCollection<DataItem> datas = dataModel.Datas;
			if (datas.Count > 0)
			{
				foreach (DataItem item in datas)
				{
					try
					{
						Video video = new Video(item);
						video.StopSave();
						video.StopPlayer();
					}
					catch (Exception)
					{
					}
				}
			}
			MyNotifyIcon.Visibility = Visibility.Collapsed;
			Application.Current.Shutdown();
		}
	}

	/// <summary>
	/// Stops the 60 s poll and the 1 s process check and then kills each tracked player and
	/// recorder process. A process that is already gone throws, and that exception is ignored.
	/// </summary>
	private void StopAll()
	{
		if (ItemCheckTimer != null)
		{
			ItemCheckTimer.Enabled = false;
		}
		if (ItemCountCheckTimer != null)
		{
			ItemCountCheckTimer.Enabled = false;
		}
		ObservableCollection<DataItem> datas = dataModel.Datas;
		if (datas.Count <= 0)
		{
			return;
		}
		foreach (DataItem item in datas)
		{
			if (item.pid != 0)
			{
				item.liveplaystatus = 0;
				try
				{
					Process.GetProcessById(item.pid).Kill();
				}
				catch (Exception)
				{
				}
			}
			if (item.fid != 0)
			{
				item.liverecordstatus = 0;
				try
				{
					Process.GetProcessById(item.fid).Kill();
				}
				catch (Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// Switches the view model to the settings page and hides the main scrollbar.
	/// SettingUserContrSuccess switches back when settings report completion.
	/// </summary>
	private void SettingPage_Click(object sender, RoutedEventArgs e)
	{
		viewModel.IsSettingPage = 1;
		viewModel.PageName = "setting";
		SettingUserContr.Height = base.Height;
		SettingUserContr.CommandFormSettingUserControl += new SettingUserControl.CommandFormSettingUserControlHandler(SettingUserContrSuccess);
		MainScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
	}

	private void SettingUserContrSuccess(object sender, LiveDownloadNetEventArgs dt)
	{
		viewModel.IsSettingPage = 0;
		viewModel.PageName = "main";
		MainScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
	}

	/// <summary>
	/// Called from the timer thread, so the window is created through the Dispatcher. It is shown
	/// off-screen with zero opacity and no taskbar entry, so the user never sees it.
	/// </summary>
	private void initKsWindow(string url)
	{
		Application.Current.Dispatcher.Invoke(delegate
		{
			KuaishouWindow window = new KuaishouWindow(url);
			window.CommandKuaishouWindow += Kuaishou_CommandKuaishouWindow;
			window.ShowInTaskbar = false;
			window.WindowStyle = WindowStyle.None;
			window.Visibility = Visibility.Collapsed;
			window.Left = -10000.0;
			window.Top = -10000.0;
			window.Opacity = 0.0;
			window.Show();
		});
	}

	/// <summary>
	/// A true dt.obj means the hidden window returned page JSON, which is parsed as "ks2". The
	/// parsed item is rebuilt with status 2 and a link built from its id, then merged into the item
	/// with the same id.
	/// </summary>
	private void Kuaishou_CommandKuaishouWindow(object sender, LiveDownloadNetEventArgs dt)
	{
		if ((bool)dt.obj)
		{
			string jsonString = dt.args.ToString();
			DataItem liveInfo = live.QueryParse(new ksHtmlParseVi("ks2", jsonString));
			if (liveInfo != null)
			{
				DataItem model = new DataItem
				{
					platform = liveInfo.platform,
					platform_icon = liveInfo.platform_icon,
					id = liveInfo.id,
					name = liveInfo.name,
					img = liveInfo.img,
					avater = liveInfo.avater,
					link = "https://live.kuaishou.com/u/" + liveInfo.id,
					title = liveInfo.title,
					onlineusers = liveInfo.onlineusers,
					created = DateTime.Now,
					livelink = liveInfo.livelink,
					livestatus = liveInfo.livestatus,
					status = 2
				};
				DataItemUpdateWindowDataChange(this, new DataChangeFormEventArgs(model));
			}
		}
		else
		{
			Console.WriteLine("KuaishouWindow get faily!");
		}
	}
}
