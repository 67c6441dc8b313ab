using System;

namespace VALNEVIK.Huxley.Utilities.Async
{
    public interface IAsyncCallFactory
    {
        IAsyncCall<VoidType> Create(Action action);
    }
}
