using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public abstract class LoggingViewModel : PropertyChangedBase
    {
        protected bool? _isChecked;
        protected bool _isEnabled;
        private bool _partialHelper = false;

        public string Name { get; }


        public LoggingViewModel(string displayName)
        {
            Name = displayName;
        }

        /// <summary>
        /// Called when IsChecked property changed.
        /// </summary>
        /// <param name="isChecked"></param>
        /// <returns>Should return true when logging should continue, 
        /// false when Logging should stop.</returns>
        protected abstract bool OnIsCheckedChanged(bool? isChecked);

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {

                // only if the control is unlocked should it change during runtime
                if (_isEnabled)
                {
                    // when the current state is null, 
                    // we differ between click on Indeterminat CheckBox
                    // and click on BoundCheckBox
                    // indeterminat -> next state false or true depending on previous state 
                    // True -> next state false
                    if(_isChecked is null) value = _partialHelper;

                    // store the partial state 
                    _partialHelper = value == false;

                    // The backing field is stored only when the override agrees; a parent returns
                    // false and sets its own state.
                    if (OnIsCheckedChanged(value))
                    {
                        SetAndNotify(ref _isChecked, value);
                    }
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            protected set => SetAndNotify(ref _isEnabled, value);
        }
    }
}
