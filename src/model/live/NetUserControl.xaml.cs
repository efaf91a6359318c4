/*
 * Hosts the network session view. The constructor creates the bound NetUserControlModel and a
 * LiveDownloadNet, and init must then be called to subscribe to its commands, connect, and start a
 * one-minute heartbeat timer. For the "multi-terminal" and "expred" commands, the handler stops
 * the heartbeat, swaps the control's content for an error panel and deletes the stored token file.
 * Every command is then passed on to this control's own CommandFormLiveDownloadNetPage event.
 */
using LiveVideoDownload.model.live.dl;
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Timers;
using System.Windows.Controls;

using System.Windows;
using System.Windows.Media.Imaging;

namespace LiveVideoDownload.model.live
{
    /// <summary>
    /// Interaction logic for NetUserControl.xaml
    /// </summary>
    public partial class NetUserControl : UserControl
    {       
        /// <summary>
        /// Created in initNetTimer. showMessage disables it, which stops heartbeats once an account
        /// error is on screen.
        /// </summary>
        private System.Timers.Timer NetTimer;
        public NetUserControlModel netUserControlModel;
        public LiveDownloadNet live { get; set; }
        public delegate void CommandFormLiveDownloadNetPageHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandFormLiveDownloadNetPageHandler CommandFormLiveDownloadNetPage;
        public NetUserControl()
        {
            InitializeComponent();
            netUserControlModel = new NetUserControlModel();
            this.DataContext = netUserControlModel;
            this.live = new LiveDownloadNet();
        }

        public void init()
        {
            // The handler is attached before initServerConnection so that commands raised once the
            // connection starts reach it.
            this.live.CommandFormLiveDownloadNet += liveCommandFormLiveDownloadNet;
            this.live.initServerConnection();
            initNetTimer();
        }

        // 执行页面分发的操作
        private void liveCommandFormLiveDownloadNet(object sender, LiveDownloadNetEventArgs dt)
        {
            // Only these two command strings get local handling; all others go straight to
            // forwarding below.
            switch (dt.cmd)
            {
                case "multi-terminal":
                    // token exit
                    showMessage("出错了", "你的终端已经在多个IP地址登录，请联系管理员进行解封");
                    // The message is shown first and the token file is deleted after, so the
                    // heartbeat is already stopped when the file goes.
                    delToken();
                    break;
                case "expred":
                    // token exit
                    showMessage("出错了", "你的账号已经过期");
                    delToken();
                    break;
            }
            try
            {
                // With no subscriber the event is null, so this call throws and the empty catch
                // swallows it. Exceptions thrown by a subscriber are swallowed the same way.
                CommandFormLiveDownloadNetPage(this, dt);
            }
            catch (Exception)
            {
            }
        }

        private void delToken()
        {
           
            // If getConfig returns null, ?. yields null and the concatenation gives \local\, a
            // path rooted at the current drive.
            string LocalDataPath = Setting.getConfig("data")?.ToString() + @"\local\";
            string TokenFileName = "token.json";
            string tokenPath = Path.Combine(LocalDataPath, TokenFileName);
            try
            {
                if (File.Exists(tokenPath))
                {
                    File.Delete(tokenPath);
                }
            }
            catch (Exception)
            { 
            }
        }
        /// <summary>
        /// Disables the heartbeat, then on the UI thread sets the model's Status to 0 and its
        /// Message, and rebuilds the view as a centred panel. The panel holds a fixed heading, the
        /// message text, the packed res/qr.png image and a caption. WPF requires the dispatcher
        /// call here because the elements are created and added to the visual tree.
        /// </summary>
        private void showMessage(string title, string message)
        {
            NetTimer.Enabled = false;
            Application.Current.Dispatcher.Invoke(() =>
            {
                netUserControlModel.Status = 0;
                netUserControlModel.Message = message;

                StackPanel messagePanel = new StackPanel();
                messagePanel.HorizontalAlignment = HorizontalAlignment.Center;
                messagePanel.VerticalAlignment = VerticalAlignment.Center;
                messagePanel.Height = 300;
                messagePanel.Margin = new Thickness(0, 80, 0, 0);

                TextBlock titleNode = new TextBlock();
                titleNode.Text = "出错";
                titleNode.FontSize = 22;
                titleNode.HorizontalAlignment = HorizontalAlignment.Center;
                
                messagePanel.Children.Add(titleNode);
                TextBlock messageNode = new TextBlock();
                messageNode.Text = message;
                messageNode.FontSize = 18;
                messagePanel.Children.Add(messageNode);

                Image msimage = new Image();
                msimage.Margin = new Thickness(0, 20, 0, 0);
                msimage.Source = new BitmapImage(new Uri(@"pack://application:,,,/res/qr.png"));
                msimage.Height = 90;
                msimage.Width = 90;
                messagePanel.Children.Add(msimage);

                TextBlock qrMessage = new TextBlock();
                qrMessage.Text = "扫码添加客服微信";
                qrMessage.FontSize = 16;
                qrMessage.HorizontalAlignment = HorizontalAlignment.Center;
                messagePanel.Children.Add(qrMessage);

                // Clearing first leaves the panel as the only child, so a second call replaces the
                // earlier panel instead of stacking another one.
                this.NetUserControlMain.Children.Clear();
                this.NetUserControlMain.Children.Add(messagePanel);
            }
            );
        }
        private void initNetTimer()
        {
            // 60000 ms is one minute, and AutoReset true repeats the tick until showMessage
            // disables it.
            NetTimer = new System.Timers.Timer(60000);//实例化Timer类，设置间隔时间为60000毫秒；   
            NetTimer.AutoReset = true;
            NetTimer.Elapsed += new System.Timers.ElapsedEventHandler(initNetTimerUpdate);//到达时间的时候执行事件；   
            NetTimer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；  
        }

        private void initNetTimerUpdate(object sender, ElapsedEventArgs e)
        {
            this.live.heartbeat();
        }
    }
}
