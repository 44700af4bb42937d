/*
 * Wraps the system clock so callers can get local and UTC time through an injectable interface.
 */
using System;
using brataVik.Services.Interfaces;

namespace brataVik.Services
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime GetLocalNow()
        {
            return DateTime.Now;
        }

        public DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
