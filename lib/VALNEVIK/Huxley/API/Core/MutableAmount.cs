using System;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>An amount of money that can be changed in place; it may stand for an amount kept elsewhere.</summary>
    public class MutableAmount
    {
        private readonly Func<decimal> _get;
        private readonly Action<decimal> _set;
        private decimal _value;

        public MutableAmount()
        {
        }

        public MutableAmount(Func<decimal> get, Action<decimal> set)
        {
            _get = get;
            _set = set;
        }

        public decimal Value
        {
            get { return _get != null ? _get() : _value; }
            set
            {
                if (_set != null)
                {
                    _set(value);
                }
                else
                {
                    _value = value;
                }
            }
        }
    }
}
