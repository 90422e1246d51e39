// Stand-in for Plugin.Calendars: the device's calendars (one by default) and the events added to them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        public List<CalendarEvent> Eventos { get; } = new List<CalendarEvent>();
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public IList<CalendarEventReminder> Reminders { get; set; }
    }

    public class CalendarEventReminder
    {
        public TimeSpan TimeBefore { get; set; } = TimeSpan.FromMinutes(15);
    }
}

namespace Plugin.Calendars
{
    public class CrossCalendars
    {
        public static CrossCalendars Current { get; } = new CrossCalendars();

        public List<Calendar> Calendarios { get; } = new List<Calendar> { new Calendar { Name = "Agenda" } };

        public Task<IList<Calendar>> GetCalendarsAsync() => Task.FromResult<IList<Calendar>>(Calendarios.ToArray());

        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            if (calendar == null || !Calendarios.Contains(calendar))
                throw new ArgumentException("Calendário inexistente no aparelho.", nameof(calendar));
            if (calendarEvent.End < calendarEvent.Start)
                throw new ArgumentException("O evento termina antes de começar.", nameof(calendarEvent));
            // Events stay in memory on this Calendar object and are matched by reference, whereas
            // the plugin writes them to the device calendar and sets ExternalID so it can find
            // them on update.
            if (!calendar.Eventos.Contains(calendarEvent))
                calendar.Eventos.Add(calendarEvent);
            return Task.CompletedTask;
        }
    }
}
