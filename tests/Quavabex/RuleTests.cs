/*
 * Runs each kind of rule through the data service and checks its typed result. Decision rules
 * return output parameters. C# and extension rules return a response object. The XML data rule
 * returns its body, and a rule object gathers several bound rules into one composite result. Most
 * tests use rules from the test configuration. The extension test builds its rule at run time: it
 * compiles a small assembly, serializes a Rule as XML into the rules folder, and deletes both
 * files afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.QUAVABEX.Common.Domain.Result;
using Xunit;

namespace TELRARA.Tests.Quavabex
{
    /// <summary>
    /// Decision, C#, extension, XML data, SpringNET and operation rules, and rule objects.
    /// </summary>
    [Collection("Quavabex")]
    public class RuleTests
    {
        /// <summary>
        /// Takes the only item of the composite result as a decision result and requires that it
        /// succeeded. It returns the named output parameter as text, so callers compare values such
        /// as "15" as strings.
        /// </summary>
        private static string Output(BaseResult result, string name)
        {
            var decision = Q.Single<DecisionResult>(result);
            Assert.True(decision.Success);
            return Convert.ToString(decision.Parameters.GetParameterByName(name).Value);
        }

        [Fact]
        public void Decision_rule_takes_the_first_condition_that_holds()
        {
            // The amounts go from high to low. 5000 gets platinum, 500 gets gold and 5 falls
            // through to basic, so the first condition that holds decides.
            Assert.Equal("platinum", Output(Q.Execute("CustomerLevel", "amount", 5000m), "level"));
            Assert.Equal("gold", Output(Q.Execute("CustomerLevel", "amount", 500m), "level"));
            Assert.Equal("basic", Output(Q.Execute("CustomerLevel", "amount", 5m), "level"));
        }

        [Fact]
        public void Decision_rule_reads_its_conditions_from_a_reference_table()
        {
            // Same three amounts as above, but here the thresholds and discounts come from a
            // reference table.
            Assert.Equal("15", Output(Q.Execute("DiscountByTable", "amount", 5000m), "discount"));
            Assert.Equal("5", Output(Q.Execute("DiscountByTable", "amount", 500m), "discount"));
            Assert.Equal("0", Output(Q.Execute("DiscountByTable", "amount", 5m), "discount"));
        }

        [Fact]
        public void CSharp_rule_runs_compiled_with_its_parameters_and_the_system_placeholders()
        {
            var result = Q.Single<ResponseResult>(Q.Execute("Greeting", "name", "Ann"));

            Assert.Equal("Hello Ann from " + Q.Domain, result.Response.Result);
            // This token has another login and no access subject entry. The greeting is the same,
            // so it depends only on the name parameter and the domain.
            var guest = new SecurityToken(Guid.NewGuid().ToString("N"), new SecurityTokenData { Login = "guest", Tenant = Q.Domain });
            result = Q.Single<ResponseResult>(Q.DataService().Execute(guest, Q.Domain, null, "Greeting", Q.Parameters("name", "Bo")));
            Assert.Equal("Hello Bo from " + Q.Domain, result.Response.Result);
        }

        [Fact]
        public void Extension_rule_runs_a_method_of_its_assembly_isolated()
        {
            // One unique code names both the assembly and the rule, so runs never collide.
            string code = "Ext" + Guid.NewGuid().ToString("N");
            string dll = Path.Combine(Path.GetTempPath(), code + ".dll");
            // The class doubles the n parameter of the request. The CommonLibs references let the
            // RuleRequest and RuleResponse types resolve.
            CompileHelper.CompileAssembly(dll, CompileHelper.GetReferencesFromDir("QUAVABEX/CommonLibs"),
                "namespace Ext { public class Doubler { public TELRARA.QUAVABEX.Rules.Common.RuleResponse Run(TELRARA.QUAVABEX.Rules.Common.RuleRequest request) {"
                + " return new TELRARA.QUAVABEX.Rules.Common.RuleResponse { Result = 2 * System.Convert.ToInt32(request.Parameters[\"n\"]) }; } } }");
            // The compiled bytes go into the rule along with the class and method to call. n is
            // declared as an integer input.
            var rule = new Rule { Code = code, Name = code, Type = RuleType.Extension, ExtensionData = File.ReadAllBytes(dll), ExtensionActivator = "Ext.Doubler", ExtensionMethod = "Run" };
            rule.AddParameter(new RuleParameter { Code = "n", Name = "n", BaseType = ParameterType.btype_integer, Behavior = RuleParameterBehavior.In });
            // The rule file is written under rules in the base directory, where the test expects
            // Execute to find it by its code.
            string ruleFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules", code + ".xml");
            using (var stream = File.Create(ruleFile))
            {
                new XmlSerializer(typeof(Rule)).Serialize(stream, rule);
            }
            try
            {
                // 21 goes in as an int, so it is sent as an integer parameter and the expected
                // result is 2 * 21 = 42.
                var result = Q.Single<ResponseResult>(Q.Execute(code, "n", 21));

                Assert.Equal(42, result.Response.Result);
            }
            finally
            {
                // Both files are deleted even if the assertion fails.
                File.Delete(ruleFile);
                File.Delete(dll);
            }
        }

        [Fact]
        public void Xml_data_rule_returns_its_body()
        {
            var result = Q.Single<XmlResult>(Q.Execute("Countries"));

            // The check compares raw text, so the exact form of the element, with its self-closing
            // tag, matters.
            Assert.Contains("<country code=\"FR\" />", result.Body);
        }

        [Fact]
        public void Operation_command_of_a_SpringNET_rule_runs_its_CSharp()
        {
            var result = Q.Single<ResponseResult>(Q.Execute("CustomerSummary"));

            Assert.Equal("<summary domain='" + Q.Domain + "' />", result.Response.Xml);
        }

        [Fact]
        public void Rule_object_runs_the_rules_bound_to_its_event_in_order()
        {
            // Runs the rules bound to the Created event of Customer, with country FR as input.
            var result = Assert.IsType<CompositeResult>(Q.DataService().ExecuteRuleObject(Q.Token(), Q.Domain, "Customer", "Created", Q.Parameters("country", "FR")));

            // The items come back in binding order: the count first, then the XML data rule.
            Assert.Equal(new[] { "CustomerCount", "Countries" }, result.Items.Select(i => i.CommandCode));
            // Only one sample customer has country FR.
            Assert.Equal(1L, Convert.ToInt64(Assert.IsType<ScalarResult>(result.Items[0]).Value));
            // The JSON form has a single top-level property whose value holds both items.
            Assert.Equal(2, JObject.Parse(result.ToJson()).Properties().Single().Value.Count());
        }
    }
}
