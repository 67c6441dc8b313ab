/*
 * Carries a job, its customer card and a parent job; all three start null until assigned.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class JobDetailContainer : IJobDetailContainer
    {
        public IJob Job { get; set; }
        public ICard CustomerCard { get; set; }
        public IJob ParentJob { get; set; }
    }
}
