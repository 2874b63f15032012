using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Spring;
using TELRARA.Security.Common.Services;
using Xunit;

namespace TELRARA.Tests.Notification
{
    public class UserManagementSettingsTests
    {
        [Fact]
        public void Settings_adapter_returns_every_value_of_the_config()
        {
            IUserManagementSettingsAdapter settings = SpringApplicationContext
                .Resolve<IUserManagementSettingsAdapterProvider>("userManagementSettingsAdapterProvider").Create(new DictionaryConfigurationAdapter());

            XNamespace spring = "http://www.springframework.net";
            XElement definition = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notification.objects.xml")).Root
                .Elements(spring + "object").Single(e => (string)e.Attribute("id") == "userManagementSettingsAdapterProvider");
            var args = definition.Elements(spring + "constructor-arg").ToList();
            Assert.Equal(13, args.Count);
            foreach (XElement arg in args)
            {
                string name = (string)arg.Attribute("name");
                object actual = typeof(IUserManagementSettingsAdapter).GetProperty(char.ToUpperInvariant(name[0]) + name.Substring(1)).GetValue(settings);
                string expected = (string)arg.Attribute("value");
                Assert.Equal(actual is TimeSpan ? (object)TimeSpan.Parse(expected) : expected, actual);
            }
        }
    }
}
