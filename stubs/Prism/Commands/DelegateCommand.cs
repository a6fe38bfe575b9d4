// Stand-in for Prism (Prism.Core): DelegateCommand and DelegateCommand<T>.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// CanExecuteChanged is raised only by RaiseCanExecuteChanged; from a thread other than the one
    /// that built the command it is posted to the SynchronizationContext captured then.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
        private readonly int _threadId = Environment.CurrentManagedThreadId;

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }
            if (_synchronizationContext != null && Environment.CurrentManagedThreadId != _threadId)
            {
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return InvokeCanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            InvokeExecute(parameter);
        }

        protected abstract bool InvokeCanExecute(object parameter);

        protected abstract void InvokeExecute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute()
        {
            _executeMethod();
        }

        public bool CanExecute()
        {
            return _canExecuteMethod();
        }

        /// <summary>
        /// Uses the expression as the can-execute test and raises CanExecuteChanged whenever the
        /// owner of the property it reads reports that property changed.
        /// </summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();
            // Unlike Prism, which follows property chains such as () => A.B.C, re-subscribes when
            // an object in the chain is replaced and throws when a property is observed twice,
            // this stub watches only the last property read, on the object found at this call.
            if (canExecuteExpression.Body is MemberExpression member && member.Expression != null
                && Expression.Lambda(member.Expression).Compile().DynamicInvoke() is INotifyPropertyChanged owner)
            {
                string propertyName = member.Member.Name;
                owner.PropertyChanged += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                    {
                        RaiseCanExecuteChanged();
                    }
                };
            }
            return this;
        }

        protected override bool InvokeCanExecute(object parameter)
        {
            return CanExecute();
        }

        protected override void InvokeExecute(object parameter)
        {
            Execute();
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        /// <summary>
        /// Prism throws InvalidCastException here when T is a value type that is not Nullable; this
        /// stub accepts any T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        protected override bool InvokeCanExecute(object parameter)
        {
            return CanExecute((T)parameter);
        }

        protected override void InvokeExecute(object parameter)
        {
            Execute((T)parameter);
        }
    }
}
