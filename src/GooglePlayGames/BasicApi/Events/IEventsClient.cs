/*
 * Declares an events client: fetching all events or one event by ID hands a ResponseStatus and the
 * results to a callback, and an event is incremented by an unsigned step count.
 */
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    using System;

    public interface IEventsClient {
        void FetchAllEvents(
            DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        void FetchEvent(
            DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
