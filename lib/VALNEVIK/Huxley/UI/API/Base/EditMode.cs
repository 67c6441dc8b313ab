using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// How a screen opens its record. Names that callers use for the same mode share its value:
    /// the names of adding a record are New, of changing one Edit, and of only showing one Readonly.
    /// </summary>
    public enum EditMode
    {
        New = 0,
        AddNew = New,
        Add = New,
        AddMode = New,
        AddingRecord = New,
        Create = New,
        Insert = New,
        NewEntity = New,
        NewRecord = New,
        New_Mode = New,
        Edit = 1,
        UpdateExisting = Edit,
        Change = Edit,
        DirectEdit = Edit,
        EditEntity = Edit,
        Edit_Mode = Edit,
        Modify = Edit,
        OpenExistingEntity = Edit,
        Update = Edit,
        Readonly = 2,
        ReadOnly = Readonly,
        NoEdit = Readonly,
        Preview = Readonly,
        Read = Readonly,
        View = Readonly,
        ViewOnly = Readonly,
        Copy = 3,
        None = 4,
        AddEdit = 5,
        AddSilent = 6,
        Delete = 7,
        NewFromOther = 8,
        Select = 9
    }
}
