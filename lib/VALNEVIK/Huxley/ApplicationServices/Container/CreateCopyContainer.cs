/*
 * Collects copies to create as triples of template, action and schedule, kept in a list that is
 * created with the instance and cannot be replaced.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class CreateCopyContainer : ICreateCopyContainer
    {
        public List<Tuple<object, ICreateFromTemplateAction, IPeriodicSchedule>> Copies { get; } = new List<Tuple<object, ICreateFromTemplateAction, IPeriodicSchedule>>();

        /// <summary>
        /// Each call appends one tuple, so call order is kept, duplicates are allowed and null
        /// parts are stored as given.
        /// </summary>
        public void Add(object template, ICreateFromTemplateAction action, IPeriodicSchedule schedule)
        {
            Copies.Add(Tuple.Create(template, action, schedule));
        }
    }
}
