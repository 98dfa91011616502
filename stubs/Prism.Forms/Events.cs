// Stand-in for Prism.Forms (not served here): the event aggregator (one event object per type,
// subscribers called on the publishing thread), EventToCommandBehavior (runs a command when a named
// event fires) and the one command type of Prism.Commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    internal sealed class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e)) _events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public sealed class SubscriptionToken { }

    /// <summary>Keeps its subscribers alive (strong references) until they unsubscribe.</summary>
    public abstract class EventBase
    {
        readonly List<(SubscriptionToken Token, Delegate Action)> _subscriptions = new();

        protected SubscriptionToken AddSubscription(Delegate action)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions) _subscriptions.Add((token, action ?? throw new ArgumentNullException(nameof(action))));
            return token;
        }

        protected IReadOnlyList<Delegate> Subscribers() { lock (_subscriptions) return _subscriptions.Select(s => s.Action).ToList(); }

        protected void RemoveSubscriptions(Func<SubscriptionToken, Delegate, bool> match)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => match(s.Token, s.Action));
        }

        public void Unsubscribe(SubscriptionToken token) => RemoveSubscriptions((t, _) => t == token);
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Only the plain Action form exists here. Prism's Subscribe also has forms that take a
        /// ThreadOption, a keepSubscriberReferenceAlive flag and a filter, and by default it holds
        /// only a weak reference to the subscriber.
        /// </summary>
        public SubscriptionToken Subscribe(Action action) => AddSubscription(action);

        public void Unsubscribe(Action action) => RemoveSubscriptions((_, a) => a.Equals(action));

        public void Publish()
        {
            foreach (Action action in Subscribers()) action();
        }
    }
}

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        VisualElement _element;
        EventInfo _event;
        Delegate _handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName ?? "")
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event named '{EventName}'.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            (_element, _event, _handler) = (null, null, null);
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = _element?.BindingContext;

        void OnEvent(object sender, object args)
        {
            var parameter = CommandParameter ?? args;
            var command = Command;
            if (command != null && command.CanExecute(parameter)) command.Execute(parameter);
        }
    }
}

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// This stub never raises CanExecuteChanged, and it has no RaiseCanExecuteChanged or
        /// ObservesProperty as Prism's DelegateCommand does. A control bound to it is never told
        /// that the canExecute result has changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => _execute();
    }
}
