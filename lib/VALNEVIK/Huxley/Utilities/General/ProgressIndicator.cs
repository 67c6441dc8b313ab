using System;

namespace VALNEVIK.Huxley.Utilities.General
{
    /// <summary>Progress counted in steps of a known total, told as a percentage.</summary>
    public class ProgressIndicator
    {
        private readonly int _steps;
        private int _value;

        public ProgressIndicator(int steps)
        {
            _steps = steps;
        }

        public event EventHandler ValueChanged;

        public int ValueAsPercent => _steps == 0 ? 100 : Math.Min(100, _value * 100 / _steps);

        public void IncrementProgress()
        {
            _value++;
            ValueChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
