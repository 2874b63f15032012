/*
 * Checks the two composite adapters. CompositeValidationAdapterProvider is expected to pass its
 * configuration on to every child and to gather their validation items in the order the children
 * were given. DefaultCacheManagerAdapterProvider is expected to purge every child cache, even when
 * one child throws. Each test double is both a provider and an adapter: its Create returns the
 * double itself, so the test can inspect afterwards what that double received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.CacheManager;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class AdapterCompositionTests
    {
        /// <summary>
        /// Validate gives one item whose text is built from the message, domain and version code,
        /// for example "w@D1/V1", so the test can check both the order of the children and the
        /// arguments the composite passed to them.
        /// </summary>
        private class FixedValidation : IValidationAdapterProvider, IValidationAdapter
        {
            private readonly ValidationItemType type;
            private readonly string message;

            /// <summary>
            /// Stays null until Create runs; the test reads it to see which configuration instance
            /// the composite handed to this child.
            /// </summary>
            public IConfigurationAdapter Configuration;

            public FixedValidation(ValidationItemType type, string message)
            {
                this.type = type;
                this.message = message;
            }

            public IValidationAdapter Create(IConfigurationAdapter config)
            {
                Configuration = config;
                return this;
            }

            public ValidationInfo Validate(SecurityToken token, string domain, string versionCode, ValidationContext context)
            {
                var info = new ValidationInfo();
                info.AddItem(message + "@" + domain + "/" + versionCode, type, message);
                return info;
            }
        }

        /// <summary>
        /// With fails set, every purge throws. Otherwise each purge appends "sid@domain" to Purged,
        /// so the test can count the calls and check what each one received.
        /// </summary>
        private class RecordingCache : ICacheManagerAdapterProvider, ICacheManagerAdapter
        {
            private readonly bool fails;

            public readonly List<string> Purged = new List<string>();

            public RecordingCache(bool fails)
            {
                this.fails = fails;
            }

            public ICacheManagerAdapter Create(IConfigurationAdapter configurationAdapter)
            {
                return this;
            }

            public void PurgeDomainCache(SecurityToken token, string domain)
            {
                if (fails)
                {
                    throw new InvalidOperationException("cache down");
                }
                Purged.Add(token.Sid + "@" + domain);
            }
        }

        [Fact]
        public void Composite_validation_gathers_the_items_of_every_child_in_order()
        {
            var config = new DictionaryConfigurationAdapter();
            var warning = new FixedValidation(ValidationItemType.Warning, "w");
            var error = new FixedValidation(ValidationItemType.Error, "e");
            var composite = new CompositeValidationAdapterProvider(new IValidationAdapterProvider[] { warning, error }).Create(config);

            var info = composite.Validate(new SecurityToken(), "D1", "V1", new ValidationContext());

            // The expected order, warning then error, follows the order of the provider array
            // given to the composite.
            Assert.Equal(new[] { "w@D1/V1", "e@D1/V1" }, info.Select(i => i.Message));
            // Assert.Same needs the very instance given to the composite's Create, not an equal
            // copy.
            Assert.Same(config, error.Configuration);
            Assert.True(info.HasWarnings());
            // Only the error item's text is expected here; the warning "w@D1/V1" must not show up
            // in the error message.
            Assert.Equal("e@D1/V1", info.GetErrorMessage());
        }

        [Fact]
        public void Cache_purge_reaches_every_child_even_past_a_failing_one()
        {
            var first = new RecordingCache(false);
            var last = new RecordingCache(false);
            // The failing cache sits between the two recording ones. Its throw happens after first
            // has recorded and before last is reached.
            var providers = new ICacheManagerAdapterProvider[] { first, new RecordingCache(true), last };
            var manager = new DefaultCacheManagerAdapterProvider(providers).Create(new DictionaryConfigurationAdapter());

            // The test fails if this call throws, so the manager must not let the middle child's
            // exception escape.
            manager.PurgeDomainCache(new SecurityToken { Sid = "S1" }, "D1");

            Assert.Equal(new[] { "S1@D1" }, first.Purged);
            // last records exactly one entry, which shows that the purge went on past the failing
            // child.
            Assert.Equal(new[] { "S1@D1" }, last.Purged);
        }
    }
}
