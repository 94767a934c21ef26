/*
 * Defines Prism events that carry an int notice or a string network status, and hands out one
 * shared IEventAggregator. The aggregator is created on first access through the static property,
 * so every publisher and subscriber reaches the same instance.
 */
using Microsoft.Practices.Prism.Events;

namespace WcfClient
{
    public class WcfClientNoticeEvent_Cjdx : CompositePresentationEvent<int>
    {
    }

    public class WcfClientNoticeEvent_Sma : CompositePresentationEvent<int>
    {
    }

    public class WcfClientNetworkStatusEvent : CompositePresentationEvent<string>
    {
    }
    public class AddTaskDetailsViewEvent : CompositePresentationEvent<string> { }
    public class EventAggregatorRepository
    {
        static IEventAggregator eventAggregator;
        public static IEventAggregator EventAggregator
        {

            get
            {
                if (eventAggregator == null)
                    eventAggregator = new EventAggregator();
                return eventAggregator;
            }
        }
    }
}
