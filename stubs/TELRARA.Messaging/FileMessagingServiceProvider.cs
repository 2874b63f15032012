// Stand-in for the TELRARA Messaging platform service (TELRARA.Messaging.Common), which this program calls and does not contain.
// Each message sent is written as a JSON file "<MessageId>.json" in the directory given to the provider.
using System;
using System.IO;
using Newtonsoft.Json;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Messaging.Common.Domain;
using TELRARA.Messaging.Common.Domain.Exceptions;
using TELRARA.Messaging.Common.Services;

namespace TELRARA.Messaging.Services
{
    /// <summary>
    /// Creates messaging services that write the messages into a directory.
    /// </summary>
    public class FileMessagingServiceProvider : IMessagingServiceProvider
    {
        public FileMessagingServiceProvider(string directory)
        {
            ValidationHelper.ValidateNotNullString(directory, "directory");
            this.Directory = directory;
        }

        public string Directory { get; private set; }

        public IMessagingService CreateMessagingService(IConfigurationAdapter configurationAdapter)
        {
            return new FileMessagingService(this.Directory);
        }
    }

    /// <summary>
    /// Writes each message as a JSON file in a directory.
    /// </summary>
    public class FileMessagingService : IMessagingService
    {
        public FileMessagingService(string directory)
        {
            ValidationHelper.ValidateNotNullString(directory, "directory");
            this.Directory = directory;
        }

        public string Directory { get; private set; }

        public void SendMessage(string domain, SendMessageRequest request)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(request, "request");
            ValidationHelper.ValidateNotNullString(request.MessageId, "MessageId");

            try
            {
                System.IO.Directory.CreateDirectory(this.Directory);
                string path = Path.Combine(this.Directory, request.MessageId + ".json");
                File.WriteAllText(path, JsonConvert.SerializeObject(request, Formatting.Indented));
            }
            catch (Exception ex)
            {
                throw new SendMessageException(string.Format("Sending message '{0}' to domain '{1}' failed", request.MessageId, domain), ex);
            }
        }
    }
}
