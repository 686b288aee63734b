// Stand-in for Prism 4 commands and events (not served by any registry): plain ICommand classes and a locked subscriber list.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        /// <summary>
        /// A null executeMethod is stored here and fails only when Execute runs, whereas Prism's
        /// DelegateCommand throws ArgumentNullException in its constructor.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        // Never raised: callers only ask CanExecute when they need it.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod();
        }

        public void Execute(object parameter)
        {
            _executeMethod();
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        // Never raised: the command is always executable.
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _executeMethod((T)parameter);
        }
    }
}

namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (_events)
            {
                EventBase found;
                if (!_events.TryGetValue(typeof(TEvent), out found))
                {
                    found = new TEvent();
                    _events.Add(typeof(TEvent), found);
                }

                return (TEvent)found;
            }
        }
    }

    public abstract class EventBase
    {
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        /// <summary>
        /// The action is held by a strong reference and nothing is returned, whereas Prism's
        /// Subscribe(Action) keeps only a weak reference by default and returns a
        /// SubscriptionToken.
        /// </summary>
        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers)
            {
                _subscribers.Add(action);
            }
        }

        // Delegates compare equal when target and method match, so a new method-group delegate finds the old one.
        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscribers)
            {
                _subscribers.Remove(action);
            }
        }

        // Delivers synchronously on the publisher's thread.
        public void Publish(TPayload payload)
        {
            Action<TPayload>[] current;
            lock (_subscribers)
            {
                current = _subscribers.ToArray();
            }

            foreach (var subscriber in current)
            {
                subscriber(payload);
            }
        }
    }
}
