using System;
using System.Collections.Generic;
using System.Linq;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class ParentLoggingViewModel : LoggingViewModel, IDisposable
    {
        public BindableCollection<LoggingViewModel> Children { get; } = new BindableCollection<LoggingViewModel>();

        public ParentLoggingViewModel(string displayName)
            : base(displayName)
        {
        }

        private bool _isUpdating = false;

        private bool _showRestartMessage = false;

        protected override bool OnIsCheckedChanged(bool? isChecked)
        {
            // Update the children from parent.
            // This is needed to allow to disable the logging for all children at once,
            // just by checking one parent CheckBox.
            _isUpdating = true;
            foreach (var logEntry in Children)
            {
                if (isChecked is not null)
                {
                    // Assigning through IsChecked leaves a locked child unchanged.
                    logEntry.IsChecked = isChecked.Value;
                }
            }
            _isUpdating = false;

            EvaluateCheckedState();

            ShowRestartMessage = true;
            // False keeps the base setter from overwriting the state computed by
            // EvaluateCheckedState.
            return false;
        }

        public bool ShowRestartMessage
        {
            get => _showRestartMessage;
            private set => SetAndNotify(ref _showRestartMessage, value);
        }

        public void AddChildren(IEnumerable<LoggingViewModel> items)
        {
            // Detaches handlers from the old children before replacing them, so removed items no
            // longer drive this parent.
            foreach (var item in Children)
            {
                item.PropertyChanged -= ChildrenPropertyChangedHandler;
            }
            Children.Clear();
            Children.AddRange(items);
            foreach (var item in Children)
            {
                item.PropertyChanged += ChildrenPropertyChangedHandler;
            }
            EvaluateCheckedState();
        }

        private void ChildrenPropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_isUpdating)
            {
                return;
            }

            EvaluateCheckedState();

            // Only edits made by the user raise the restart notice; updates arriving from messages
            // do not.
            if (sender is ChildLoggingViewModel {WasChangedByUser: true})
            {
                ShowRestartMessage = true;
            }
        }

        public void Dispose()
        {
            foreach (var item in Children)
            {
                if (item is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        private void EvaluateCheckedState()
        {
            bool? check = false;

            // With no children All is true, so an empty parent shows as checked and disabled.
            if (Children.All(x => x.IsChecked is true))
                // all are checked -> parent CheckBox checked
                check = true;
            else if (Children.Any(x => x.IsChecked is not null and true))
                // some are checked -> parent CheckBox intederminat
                // one or more children CheckBoxes are checked but not all.
                check = null;

            // Update the corresponding Parent property, 
            // but do not trigger control OnIsCheckedChanged again.
            SetAndNotify(ref _isChecked, check);

            // the parent check box is enabled when at least one child is unlocked
            IsEnabled = Children.Any(x => x.IsEnabled);
        }
    }
}
