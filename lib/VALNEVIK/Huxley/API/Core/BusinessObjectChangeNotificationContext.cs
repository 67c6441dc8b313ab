/*
 * Reports a change to one record. The record's type and id are fixed at construction, RecordId
 * returns the same id under a second name, and only the change action can be set later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core
{
    public class BusinessObjectChangeNotificationContext : INotificationContext
    {
        public BusinessObjectChangeNotificationContext(Type notifiedType, int id)
        {
            NotifiedType = notifiedType;
            Id = id;
        }

        public Type NotifiedType { get; }
        public int Id { get; }
        public int RecordId => Id;
        public EntityChangeAction ChangeAction { get; set; }
    }
}
