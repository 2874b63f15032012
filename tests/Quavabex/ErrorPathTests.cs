/*
 * Checks how DataService fails when a command can't run. Each test makes a command fail, catches
 * the DataServiceException, and uses Q.Cause to walk the inner exceptions to the specific cause.
 * The failing-SQL test also reads the JSON audit files in the domain's audit folder and finds its
 * own record by a unique marker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TELRARA.Audit.Common.Domain.Message;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Exceptions;
using Xunit;

namespace TELRARA.Tests.Quavabex
{
    /// <summary>
    /// What DataService raises when a command can't be run; every failure comes wrapped in a DataServiceException.
    /// </summary>
    [Collection("Quavabex")]
    public class ErrorPathTests
    {
        /// <summary>
        /// Runs one ad hoc command, with parameters built from name, value pairs, and returns what
        /// it throws. Assert.Throws fails the test if nothing is thrown or if the exception is of
        /// any other type, derived types included.
        /// </summary>
        private static Exception Fails(DataCommand command, params object[] nameValues)
        {
            return Assert.Throws<DataServiceException>(() => Q.DataService().Execute(Q.Token(), Q.Domain, new[] { command }, Q.Parameters(nameValues)));
        }

        [Fact]
        public void Unknown_command_is_not_found_in_the_rules()
        {
            // No rule has this name. The rule lookup therefore raises a KeyNotFoundException in
            // the chain, and its message carries the name.
            var error = Assert.Throws<DataServiceException>(() => Q.Execute("NoSuchRule"));

            Assert.Contains("NoSuchRule", Q.Cause<KeyNotFoundException>(error).Message);
        }

        [Fact]
        public void Command_of_a_kind_no_adapter_supports_is_refused()
        {
            // A bare DataCommand is of no kind any adapter accepts.
            Q.Cause<InvalidDataCommandException>(Fails(new DataCommand { Code = "plain", Name = "plain" }));

            // A reader command is a known kind, but TableDirect is refused, and the exception
            // reports which command type it was.
            var error = Fails(new ReaderSqlDataCommand { Code = "table", Name = "table", CommandType = CommandType.TableDirect, CommandText = "qv_customer" });
            Assert.Equal(CommandType.TableDirect, Q.Cause<DataCommandTypeNotSupportedException>(error).CommandType);
        }

        [Fact]
        public void Failing_sql_raises_the_database_error_and_is_audited_as_failed()
        {
            // A unique marker picks this run's audit record out of all the files. Single fails if
            // no record or more than one record contains it.
            string marker = "F" + Guid.NewGuid().ToString("N");

            var error = Fails(Q.Sql("SELECT COUNT(*) FROM qv_nothing"), "marker", marker);

            Assert.Contains("qv_nothing", Q.Cause<DbAdapterException>(error).InnerException.Message);
            // The audit record keeps the message of the RuleAdapterException from the chain, so
            // the two can be compared directly.
            var audited = JsonConvert.DeserializeObject<ExecuteRuleMessage>(Directory.GetFiles(Path.Combine("/tmp/telrara/quavabex/audit", Q.Domain), "*.json")
                .Select(File.ReadAllText).Single(t => t.Contains(marker)));
            Assert.False(audited.Rule.Success);
            Assert.Equal(Q.Cause<RuleAdapterException>(error).Message, audited.Event.ErrorMessage);
        }

        [Fact]
        public void CSharp_that_does_not_compile_raises_the_compiler_errors()
        {
            // The rule gets a new name on each run. Its text leaves the assignment without a
            // right-hand side, so compiling must fail with at least one error.
            var error = Fails(new CSharpDataCommand { Code = "broken", Name = "Broken" + Guid.NewGuid().ToString("N"), CommandText = "response.Result = ;" });

            Assert.NotEmpty(Q.Cause<CompilationException>(error).Errors);
        }
    }
}
