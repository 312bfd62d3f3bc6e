namespace meltetix
{
    /// <summary>
    /// Check list row; IsChecked is toggled by the row's tap and bound to its check box.
    /// </summary>
    public class CheckViewModel : BaseViewModel
    {
        private bool _isChecked;

        public int IDCheck { get; set; }

        public string Description { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged();
            }
        }
    }
}
