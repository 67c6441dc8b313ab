/*
 * Holds a session's validation state and raises OnValidationStatusChanged only when that state
 * actually changes. CreateValidationStatusScope switches to a state and returns a scope whose
 * Dispose restores the state seen when the scope was created, so nested scopes disposed in reverse
 * order unwind back to the first state.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The state of the validation of a session; screens wait while it is in progress.</summary>
    public class ObjectValidation : IUIObjectValidation
    {
        private ObjectValidationState _status = ObjectValidationState.Idle;

        public ObjectValidationState ValidationStatus
        {
            get { return _status; }
            set
            {
                // Assigning the current value returns early, so listeners hear nothing for a no-op
                // change.
                if (_status == value)
                {
                    return;
                }
                _status = value;
                OnValidationStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler OnValidationStatusChanged;

        /// <summary>Puts validation in the given state; disposing the scope puts back the state it replaced.</summary>
        public IDisposable CreateValidationStatusScope(ObjectValidationState state)
        {
            // The current state is captured before the setter runs; capturing it afterwards would
            // make Dispose restore the new state instead.
            var scope = new StatusScope(this, _status);
            ValidationStatus = state;
            return scope;
        }

        private class StatusScope : IDisposable
        {
            private readonly ObjectValidation _validation;
            private readonly ObjectValidationState _previous;

            public StatusScope(ObjectValidation validation, ObjectValidationState previous)
            {
                _validation = validation;
                _previous = previous;
            }

            public void Dispose()
            {
                // Restoring goes through the setter, so listeners are notified unless the state
                // already equals the previous one.
                _validation.ValidationStatus = _previous;
            }
        }
    }
}
