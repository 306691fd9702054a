/*
 * Models a tree of tri-state check boxes that switch module logging on or off. A node may wrap an
 * ILoggingModule. A value set on a node flows down to its children, and each parent recomputes its
 * state from its children, becoming null when they disagree. Initialize must be called on the root
 * after Children are filled, because it links parents and pulls the initial enabled states from
 * the modules. A per-node update flag suppresses the re-entrant SetLogging calls that this two-way
 * propagation would otherwise start.
 */
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.UI;
using Stylet;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class LoggingTreeViewModel : PropertyChangedBase
    {
        private bool? _isChecked = false;
        private bool _isExpanded;
        private bool _isLoggingUnlocked = true;
        private LoggingTreeViewModel _parent;
        private string _name = "";
        private bool _isRestartMessageSet;
        private string _restartMessage = "";
        private ILoggingModule _loggingModule = null;
        private SdkIdentifier _sdkIdentifier;
        private bool _updateInProgress;
        private uint _moduleRank;

        public List<LoggingTreeViewModel> Children { get; } = new List<LoggingTreeViewModel>();

        public LoggingTreeViewModel(string name, ILoggingModule? loggingModule, uint moduleRank)
        {
            _loggingModule = loggingModule;

            Name = name;
            ModuleRank = moduleRank;

            if (_loggingModule != null)
            {
                this.IsLoggingUnlocked = _loggingModule.IsLoggingUnlocked;

                // The module must also implement IModule, since the cast result is used directly.
                this.SdkIdentifier = (_loggingModule as IModule)!.SdkIdentifier;
            }
        }

        public bool? IsChecked
        {
            get => _isChecked;
            // Setting from the binding always asks for the restart message. SetLogging may still
            // ignore the value.
            set => SetLogging(value, true);
        }

        public bool IsFocussed { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetAndNotify(ref _isExpanded, value);
        }

        public bool IsLoggingUnlocked
        {
            get => _isLoggingUnlocked;
            set => SetAndNotify(ref _isLoggingUnlocked, value);
        }

        public string Name
        {
            get => _name;
            set => SetAndNotify(ref _name, value);
        }

        public string RestartMessage
        {
            get => _restartMessage;
            set => SetAndNotify(ref _restartMessage, value);
        }

        public SdkIdentifier SdkIdentifier
        {
            get => _sdkIdentifier;
            set => SetAndNotify(ref _sdkIdentifier, value);
        }

        public uint ModuleRank
        {
            get => _moduleRank;
            set => SetAndNotify(ref _moduleRank, value);
        }

        public void SetLogging(bool? loggingEnabled, bool setRestartMessage, bool setLoggingFromModule = false)
        {
            // Returns while this node or any ancestor is mid-update, so cascading changes do not
            // start nested SetLogging runs.
            if (this._updateInProgress || IsParentUpdating())
            {
                return;
            }

            this._updateInProgress = true;

            if (Children.Count > 0)
            {
                // A parent whose children are all locked cannot be toggled. A leaf skips this
                // check.
                if (Children.Any(x => x.IsLoggingUnlocked) == false)
                {
                    this._updateInProgress = false;
                    return;
                }
            }

            if (loggingEnabled != IsChecked)
            {
                // if logging should be set from module 
                // or logging is unlocked for that module view
                // set IsChecked and possibly Restart message
                if (setLoggingFromModule || IsLoggingUnlocked)
                {
                    // Both update flags are true, so the change spreads down to children and up to
                    // ancestors.
                    SetIsChecked(loggingEnabled, true, true, setLoggingFromModule);

                    if (setRestartMessage)
                        SetRestartMessage();
                }
            }

            this._updateInProgress = false;
        }

        private void SetRestartMessage()
        {
            // Each node forwards only once and the flag is never cleared, so the text is set at
            // most once. Only the root, which has no parent, shows it.
            if (_isRestartMessageSet)
            {
                return;
            }

            _isRestartMessageSet = true;
            if (_parent != null)
            {
                _parent.SetRestartMessage();
            }
            else
            {
                RestartMessage = Strings.LoggingRestartText;
            }
        }

        private bool IsParentUpdating()
        {
            var node = _parent;

            while (node != null)
            {
                if (node._updateInProgress)
                {
                    return true;
                }

                node = node._parent;
            }

            return false;
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent, bool setLoggingFromModule = false)
        {
            // Equal values end the recursion, which stops parent and child updates from looping.
            if (value != IsChecked)
            {
                if (setLoggingFromModule || IsLoggingUnlocked)
                {
                    _isChecked = value;

                    // A null (mixed) state is never written to the module.
                    if (value.HasValue && this._loggingModule != null)
                    {
                        this._loggingModule.IsLoggingEnabled = value.Value;
                    }

                    // Children receive updateParent false, because this node re-evaluates itself
                    // on the next line.
                    if (updateChildren && _isChecked.HasValue && IsLoggingUnlocked)

                        Children.ForEach(c => c.SetIsChecked(_isChecked, true, false, setLoggingFromModule));

                    // For children [true, false] there are two distinct values, so this node
                    // becomes null. For [true, true] or no children the count is at most one and
                    // the value stays.
                    _isChecked = Children.Select(c => c.IsChecked).Distinct().Count() <= 1 ? value : null;

                    if (updateParent && _parent != null)

                        _parent.VerifyCheckedState();

                    NotifyOfPropertyChange(nameof(IsChecked));
                }
            }
        }

        private void VerifyCheckedState()
        {
            // Finds the value shared by all children, or null if any differ. For [true, true,
            // false] the state is true after two children and null at the third. No children gives
            // null.
            bool? state = null;
            for (var i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;

                if (i > 0)
                {
                    if (state == current)
                    {
                        continue;
                    }

                    state = null;
                    break;
                }

                state = current;
            }

            // The module flag is true so that a locked parent still mirrors its children.
            // updateParent continues the recomputation up to the root.
            this.SetIsChecked(state, false, true, true);
        }

        public void Initialize()
        {
            foreach (var child in Children)
            {
                // Parent links must exist before the SetIsChecked call below so that
                // VerifyCheckedState can reach ancestors. Grandchildren are linked first, depth
                // first.
                child._parent = this;
                child.Initialize();

                // Nodes start unchecked, so only modules whose logging is already enabled need
                // syncing. The module flag lets locked nodes be set too.
                if (child._loggingModule != null &&
                    child._loggingModule.IsLoggingEnabled)
                {
                    child.SetIsChecked(true, true, true, true);
                }
            }
        }
    }
}
