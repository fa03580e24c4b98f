using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelreVio.App.Content.ViewModels
{
    /// <summary>
    /// Base of bindable models: a property set through <see cref="SetField{T}"/> raises
    /// PropertyChanged only when its value really changes.
    /// </summary>
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged, unless it equals the field's value; then
        /// nothing happens. The result runs follow-ups only when the value changed.
        /// </summary>
        protected SetFieldResult SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return new SetFieldResult(false, OnPropertyChanged);

            field = value;
            OnPropertyChanged(propertyName);
            return new SetFieldResult(true, OnPropertyChanged);
        }
    }

    /// <summary>
    /// What <see cref="PropertyChangedBase.SetField{T}"/> did; chained calls act only on a change.
    /// </summary>
    public sealed class SetFieldResult
    {
        private readonly bool _Changed;
        private readonly Action<string> _Notify;

        internal SetFieldResult(bool changed, Action<string> notify)
        {
            _Changed = changed;
            _Notify = notify;
        }

        public SetFieldResult OnChange(Action action)
        {
            if (_Changed)
                action();
            return this;
        }

        /// <summary>
        /// Raises PropertyChanged for a property that depends on the changed one.
        /// </summary>
        public SetFieldResult Notify(string propertyName)
        {
            if (_Changed)
                _Notify(propertyName);
            return this;
        }
    }
}
