/*
 * Creates services by generic or runtime type. Two overloads take a useCache flag, and
 * CreateCollabService drops the IServiceBase constraint, so any class can be asked for.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IServiceCreator
    {
        T CreateService<T>() where T : class, IServiceBase;
        T CreateService<T>(bool useCache) where T : class, IServiceBase;
        object CreateService(Type serviceType, bool useCache);
        T CreateCollabService<T>() where T : class;
    }
}
