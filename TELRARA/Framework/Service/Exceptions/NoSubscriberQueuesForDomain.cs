using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception to be raised when no subscriber queues for domain are found
    /// </summary>
    public class NoSubscriberQueuesForDomain : Exception
    {
        /// <summary>
        /// Instantiates new <seealso cref="NoSubscriberQueuesForDomain">NoSubscriberQueuesFor</seealso> Domain
        /// </summary>
        public NoSubscriberQueuesForDomain()
        {
        }

        /// <summary>
        /// Instantiates new <seealso cref="NoSubscriberQueuesForDomain">NoSubscriberQueuesFor</seealso> Domain
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="exception">Exception</param>
        public NoSubscriberQueuesForDomain(string message, Exception exception)
            :base(message, exception)
        {
        }

    }
}
