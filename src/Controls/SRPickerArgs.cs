using System;
using System.Collections;
using ZalroVel.Models;

namespace ZalroVel.Controls
{
    /// <summary>
    /// What a date picker page opens with; the callback hears the result.
    /// </summary>
    public class SRDatePickerArgs
    {
        public string Title { get; set; }

        public DateTime? CurrentValue { get; set; }

        public SRDatePickerEntryType EntryType { get; set; }

        public SRDatePickerDefaultWhen DefaultWhen { get; set; }

        public Action<SRDatePickerResult> CallBack { get; set; }
    }

    /// <summary>
    /// A cleared date comes back as a null NewValue.
    /// </summary>
    public class SRDatePickerResult
    {
        public DateTime? NewValue { get; set; }

        public DateTime? OldValue { get; set; }
    }

    /// <summary>
    /// A list picker of strings.
    /// </summary>
    public class SRListPickerArgs
    {
        public string Title { get; set; }

        public IEnumerable Items { get; set; }

        public string CurrentValue { get; set; }
    }

    public class SRListPickerResult
    {
        public string NewValue { get; set; }

        public string OldValue { get; set; }
    }

    /// <summary>
    /// A list picker of BaseInfo entries.
    /// </summary>
    public class SRListInfoPickerArgs
    {
        public string Title { get; set; }

        public IEnumerable Items { get; set; }

        public BaseInfo CurrentValue { get; set; }
    }

    public class SRListInfoPickerResult
    {
        public BaseInfo NewValue { get; set; }

        public BaseInfo OldValue { get; set; }
    }

    public class SRSearchPickerArgs
    {
        public string Title { get; set; }

        public object SearchParams { get; set; }

        public BaseInfo CurrentValue { get; set; }
    }

    /// <summary>
    /// A cleared search comes back as a null NewValue.
    /// </summary>
    public class SRSearchPickerResult
    {
        public BaseInfo NewValue { get; set; }

        public BaseInfo OldValue { get; set; }
    }

    /// <summary>
    /// One search criterion: the field it applies to and its value.
    /// </summary>
    public class SearchParam
    {
        public string KeyField { get; set; }

        public string Value { get; set; }
    }
}
