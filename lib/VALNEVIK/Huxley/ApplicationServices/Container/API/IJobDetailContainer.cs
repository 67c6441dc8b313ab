/*
 * Holds a job, which can be replaced, and get-only access to its customer card and parent job.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IJobDetailContainer : IObjectContainer
    {
        IJob Job { get; set; }
        ICard CustomerCard { get; }
        IJob ParentJob { get; }
    }
}
