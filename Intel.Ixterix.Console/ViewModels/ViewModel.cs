using System.ComponentModel;

namespace Intel.Ixterix.Console.ViewModels
{
    /// <summary>
    /// Base class of the view models; tells the views of changed properties.
    /// </summary>
    public abstract class ViewModel<T> : INotifyPropertyChanged where T : ViewModel<T>
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A view model whose view can be brought to the front.
    /// </summary>
    public interface IFocusableViewModel
    {
        bool? HasFocus { get; set; }
    }

    /// <summary>
    /// The display state of a console item.
    /// </summary>
    public enum State
    {
        Indeterminate,
        Normal,
        Warning,
        Error
    }

    /// <summary>
    /// The step of the software update.
    /// </summary>
    public enum ViewModelOperationState
    {
        NoUpdateAvailable,
        UpdateAvailable,
        Downloading,
        Error
    }
}
