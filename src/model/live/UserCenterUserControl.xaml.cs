/*
 * Title-bar account control: init subscribes to LiveDownloadNet events and sends one heartbeat,
 * after which login and logout results switch the status text and buttons. Every event from
 * LiveDownloadNet is also forwarded unchanged to CommandFormLiveDownloadNetUserCenterPage so the
 * host page can react.
 */
using LiveVideoDownload.model.live.dl;
using System.Windows;
using System.Windows.Controls;

namespace LiveVideoDownload.model.live
{
    /// <summary>
    /// 标题栏中的账号：登录、退出、试用
    /// </summary>
    public partial class UserCenterUserControl : UserControl
    {
        private readonly LiveDownloadNet live = new LiveDownloadNet();
        public delegate void CommandFormLiveDownloadNetUserCenterPageHandler(object sender, LiveDownloadNetEventArgs dt);
        public event CommandFormLiveDownloadNetUserCenterPageHandler CommandFormLiveDownloadNetUserCenterPage;

        public UserCenterUserControl()
        {
            InitializeComponent();
        }

        public void init()
        {
            // The handler is attached before heartbeat because heartbeat raises its events
            // synchronously, and events raised earlier would go unseen.
            live.CommandFormLiveDownloadNet += liveCommandFormLiveDownloadNet;
            live.heartbeat();
        }

        private void liveCommandFormLiveDownloadNet(object sender, LiveDownloadNetEventArgs dt)
        {
            if (dt.cmd == "logined" || dt.cmd == "logout")
            {
                // A logined event carries a bool in obj; heartbeat sends false when the server
                // does not report a login, so that case also shows the logged-out state.
                bool logined = dt.cmd == "logined" && (bool)dt.obj;
                // Events may arrive off the UI thread, so controls are changed through the
                // Dispatcher.
                Dispatcher.Invoke(() =>
                {
                    StatusText.Text = logined ? "已登录" : "未登录";
                    BtnLogin.Visibility = logined ? Visibility.Collapsed : Visibility.Visible;
                    BtnLogout.Visibility = logined ? Visibility.Visible : Visibility.Collapsed;
                });
            }
            CommandFormLiveDownloadNetUserCenterPage?.Invoke(this, dt);
        }

        public void SetTrial(string trial)
        {
            Dispatcher.Invoke(() => TrialText.Text = trial);
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            LoginMessage.Text = "";
            LoginPopup.IsOpen = true;
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // login returns null on success, so an empty message closes the popup, while any text
            // keeps it open to show the reason.
            string message = live.login(AccountBox.Text.Trim(), PasswordBox.Password);
            LoginMessage.Text = message ?? "";
            LoginPopup.IsOpen = message != null;
        }

        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            live.logout();
        }
    }
}
