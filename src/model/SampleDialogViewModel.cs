/*
 * Bindable single-name model whose setter raises change notifications through SetProperty.
 */
namespace LiveVideoDownload.model
{
   public class SampleDialogViewModel: ViewModelBase
    {
        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
    }
}
