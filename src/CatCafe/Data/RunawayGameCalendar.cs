/*
 * Serializable calendar data. Each CalendarItem has an id, name, type, two descriptions, a buff
 * icon, and start and end times as long values. RunawayGameCalendar holds a list of items and two
 * type strings to compare against. InnerPlatformSettings groups four calendars in named fields.
 */
using System;
using System.Collections.Generic;

namespace CatCafe.Data
{
    [Serializable]
    public class CalendarItem
    {
        public string id;

        public string name;

        public string type;

        public string desc;
        
        public string gameDesc;

        public long startTime;

        public long endTime;

        public string buffIcon;
    }

    [Serializable]
    public class RunawayGameCalendar
    {
        public const string EVENT_TYPE_EVENT = "event";

        public const string EVENT_TYPE_SALE = "weekendBonus";

        public List<CalendarItem> calendar;
    }

    [Serializable]
    public class InnerPlatformSettings
    {
        public RunawayGameCalendar Splash;

        public RunawayGameCalendar Starlight;

        public RunawayGameCalendar Flutter;

        public RunawayGameCalendar CatCafe;
    }
}
