/*
 * Choices for a date picker's default time of day and entry granularity.
 */
using System;
using Xamarin.Forms;

namespace ZalroVel.Controls
{
    public enum SRDatePickerDefaultWhen
    {
        StartOfDay,
        EndOfDay
    }

    public enum SRDatePickerEntryType
    {
        Date,
        DateTime
    }
}
