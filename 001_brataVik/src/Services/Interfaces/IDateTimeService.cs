/*
 * Gives the current time, both local and UTC, through an interface.
 */
using System;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The clock.
    /// </summary>
    public interface IDateTimeService
    {
        DateTime GetLocalNow();

        DateTime GetUtcNow();
    }
}
