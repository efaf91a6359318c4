/*
 * Bindable status code and message text for NetUserControl, which sets Status to 0 and Message to
 * the error text when it shows an account error.
 */
namespace LiveVideoDownload.model.live
{
    public class NetUserControlModel : ViewModelBase
    {
        private int _status;
        private string _message;

        public int Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }
    }
}
