// Stand-in for MvvmCross 8 (not served here): INotifyPropertyChanged with the Raise/Set helpers the view models call.
// Events are raised on the UI thread when a dispatcher is registered (as MvvmCross does), else on the calling thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            if (body is not MemberExpression member)
                throw new ArgumentException("The expression must name a property, as in () => Name", nameof(property));
            return RaisePropertyChanged(member.Member.Name);
        }

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
            => MvxMainThread.Run(() => PropertyChanged?.Invoke(this, changedArgs));

        /// <summary>Tells that every property may have changed (empty property name).</summary>
        public virtual Task RaiseAllPropertiesChanged()
            => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));

        /// <summary>Stores the value and raises PropertyChanged when it differs; true when it changed.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
