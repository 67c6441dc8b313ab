using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// How a screen opens its record. Names that callers use for the same mode share its value:
    /// AddNew is New, UpdateExisting is Edit and ReadOnly is Readonly.
    /// </summary>
    public enum EditMode
    {
        New = 0,
        AddNew = New,
        Edit = 1,
        UpdateExisting = Edit,
        Readonly = 2,
        ReadOnly = Readonly,
        Copy = 3,
        None = 4,
        Add, AddEdit, AddMode, AddSilent, AddingRecord, Change, Create, Delete, DirectEdit, EditEntity, Edit_Mode,
        Insert, Modify, NewEntity, NewFromOther, NewRecord, New_Mode, NoEdit, OpenExistingEntity, Preview, Read,
        Select, Update, View, ViewOnly
    }
}
