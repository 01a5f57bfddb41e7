namespace Intel.Ixterix.Console.ViewModels
{
    public partial class ClientBackupViewModel
    {
        /// <summary>
        /// Called from the copying thread; the view follows through the change notice.
        /// </summary>
        private void SetIsPrepareFinishedProperty(bool? value)
        {
            IsPrepareFinished = value;
            RaisePropertyChanged("IsPrepareFinished");
        }
    }
}
