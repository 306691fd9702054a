/*
 * Drives the home view of the host window. On activation it builds a status card for each loaded
 * configurable module that is either not state-aware or currently Running, sorts the cards by
 * display-order rank, and subscribes to module state change messages. A later Running message adds
 * a missing card and a Faulted message removes an existing one, after which the list is re-sorted.
 * Deactivation disposes the subscription and clears the cards. The parameterless constructor is
 * for the designer only.
 */
using Stylet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Sdk.UI;
using IViewManager = IXVEVO.SecurityDashboard.Sdk.UI.IViewManager;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Host.UI.ChildWindow;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    public sealed class HomeViewModel : Screen
    {
        private MessageQueueSubscriber _messageQueueSubscriber;

        private readonly IMessageQueue _messageQueue;
        private readonly IViewManager _viewManager;
        private readonly IModuleLoader _moduleLoader;
        private readonly IModuleDisplayOrder _moduleDisplayOrder;
        private readonly IHostChildWindowManager _childWindowManager;

        private IScreen _notificationsAreaContent = null;
        private bool _isNotificationAreaVisible = true;
        private BindableCollection<ICard> _activeCards = new BindableCollection<ICard>();

        public string Title { get; } = "TITLE_PH";

        public HomeViewModel(
            IMessageQueue messageQueue,
            IViewManager viewManager,
            IModuleLoader moduleLoader,
            IModuleDisplayOrder moduleDisplayOrder,
            IHostChildWindowManager childWindowManager)
        {
            _messageQueue = messageQueue;
            _viewManager = viewManager;
            _moduleLoader = moduleLoader;
            _moduleDisplayOrder = moduleDisplayOrder;
            _childWindowManager = childWindowManager;

            Title = Strings.Title;
        }

        protected override void OnActivate()
        {
            var modules = _moduleLoader.GetLoadedModules().OfType<IConfigurableModule>();

            var cards = new List<ICard>();

            foreach (var module in modules)
            {
                // A module that does not report state always gets a card. A state-reporting module
                // gets one only when Running, so modules in any other state start without a card.
                if (module is not IStateModule stateModule || stateModule.State == ModuleState.Running)
                {
                    var card = StatusCardViewModel.Create(_messageQueue, module, _childWindowManager);
                    // Ties the card's activation and deactivation to this screen, so cards follow
                    // the home view's lifetime.
                    card.ActivateWith(this);
                    card.DeactivateWith(this);
                    // Activates the card immediately rather than waiting for this screen's next
                    // activation.
                    ScreenHelper.TryActivate(card);
                    cards.Add(card);
                }
            }

            // Assigning a new collection raises the change notification for the binding. Lower
            // ranks come first, and OrderBy is stable, so cards with equal ranks keep module load
            // order.
            ActiveCards = new(cards.OrderBy(x => _moduleDisplayOrder.GetDisplayOrderRank(x.SdkIdentifier)));

            // A new subscription is made on each activation. OnDeactivate disposes it, so messages
            // stop arriving while the view is inactive.
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId, HandleStateChange);

            NotificationAreaContent = _viewManager.GetViewModel<NotificationsViewModel>(null);
            ScreenHelper.BindToParent(NotificationAreaContent, this);
        }

        protected override void OnDeactivate()
        {
            // The null check covers a deactivation that happens before any activation.
            _messageQueueSubscriber?.Dispose();
            ActiveCards.Clear();
        }

        public HomeViewModel()
        {
            if (Execute.InDesignMode is false)
            {
                // Outside design mode this constructor throws, because it leaves every dependency
                // unset.
                ExceptionHelper.ThrowInvalidOperationException("This constructor must only be called while in design mode.", null);
            }
        }

        #region Bindings
        public BindableCollection<ICard> ActiveCards
        {
            get => _activeCards;
            set => SetAndNotify(ref _activeCards, value);
        }

        public IScreen NotificationAreaContent
        {
            get => _notificationsAreaContent;
            set => SetAndNotify(ref _notificationsAreaContent, value);
        }

        public bool IsNotificationAreaVisible
        {
            get => _isNotificationAreaVisible;
            set => SetAndNotify(ref _isNotificationAreaVisible, value);
        }
        #endregion

        private void HandleStateChange(ModuleStateChangeMessage message)
        {
            // Any state other than Running or Faulted returns early, leaving the cards and their
            // order untouched.
            if (message.CurrentState != ModuleState.Running && message.CurrentState != ModuleState.Faulted)
            {
                return;
            }

            var existingCard = ActiveCards.FirstOrDefault(m => m.SdkIdentifier == message.SdkIdentifier);

            if (message.CurrentState == ModuleState.Running && existingCard == null)
            {
                // The module is looked up again. If it is not loaded or not configurable, no card
                // is added.
                var module = _moduleLoader.GetLoadedModules().OfType<IConfigurableModule>()
                    .FirstOrDefault(m => m.SdkIdentifier == message.SdkIdentifier);

                if (module != null)
                {
                    var card = StatusCardViewModel.Create(_messageQueue, module, _childWindowManager);
                    card.ActivateWith(this);
                    card.DeactivateWith(this);
                    ScreenHelper.TryActivate(card);
                    ActiveCards.Add(card);
                }
            }
            else if (message.CurrentState == ModuleState.Faulted && existingCard != null)
            {
                // The card is deactivated before it is removed, so it is not left active after
                // leaving the collection.
                ScreenHelper.TryDeactivate(existingCard);
                ActiveCards.Remove(existingCard);
            }

            // Add appended the new card at the end, so the list is sorted again. For example, with
            // cards of ranks 1 and 3, a new rank-2 card added third moves to the middle.
            ActiveCards = new(ActiveCards.OrderBy(x => _moduleDisplayOrder.GetDisplayOrderRank(x.SdkIdentifier)));
        }

        public void ShowMessages()
        {
            // Each call flips visibility, so two calls restore the original state.
            IsNotificationAreaVisible = !IsNotificationAreaVisible;
        }
    }
}
