/*
 * Tests for zipping and runtime compilation, working under a temp root that is created in the
 * field initializer and deleted in Dispose. The zip test builds a small tree that includes an
 * empty folder. It zips the tree with a password, checks that a wrong password throws, and checks
 * that the right one restores the tree under a folder named after the source. The compile tests
 * build assemblies from source text: one references a copy of the framework library and is run
 * through reflection, one checks that errors surface as CompilationException.
 */
using System;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Util;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class ZipAndCompileTests : IDisposable
    {
        /// <summary>
        /// The directory is created here because Dispose deletes it unconditionally, and
        /// Directory.Delete throws on a missing path.
        /// </summary>
        private readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "telrara-ftest-zip-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void Folder_zipped_with_a_password_unzips_to_the_same_tree_only_with_that_password()
        {
            var source = Path.Combine(root, "docs");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            // The empty folder checks that directory entries survive the archive.
            Directory.CreateDirectory(Path.Combine(source, "empty"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "A");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "B");
            var zip = Path.Combine(root, "docs.zip");
            var output = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;

            ZipHelper.ZipFiles(source, zip, "secret");

            // The failed attempt gets its own target, so anything it leaves behind cannot mix with
            // the good extraction.
            var refused = Directory.CreateDirectory(Path.Combine(root, "refused")).FullName;
            Assert.Throws<ZipException>(() => ZipHelper.UnZipFiles(zip, refused, "wrong", false));
            ZipHelper.UnZipFiles(zip, output, "secret", true);
            // The files land under "docs", the name of the zipped source folder.
            Assert.Equal("A", File.ReadAllText(Path.Combine(output, "docs", "a.txt")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(output, "docs", "sub", "b.txt")));
            Assert.True(Directory.Exists(Path.Combine(output, "docs", "empty")));
            // The archive no longer exists once the extraction above has run.
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void Compiled_class_referencing_a_common_library_is_loaded_and_run()
        {
            var libs = Directory.CreateDirectory(Path.Combine(root, "libs")).FullName;
            // The framework assembly is copied into its own folder, so GetReferencesFromDir finds
            // exactly that library.
            File.Copy(typeof(CronExpressionHelper).Assembly.Location, Path.Combine(libs, "TELRARA.dll"));
            var output = Path.Combine(root, "Rule.dll");
            const string source = "namespace Rules { public class Every { public string Run(int n) { return TELRARA.Framework.Util.CronExpressionHelper.GetMinutes(n); } } }";

            CompileHelper.CompileAssembly(output, CompileHelper.GetReferencesFromDir(libs), source);

            // Loading from bytes does not keep the file open, so Dispose can delete the root
            // afterwards.
            var type = Assembly.Load(File.ReadAllBytes(output)).GetType(CompileHelper.GetFullClassName("Rules", "Every"));
            Assert.Equal("0 0/5 * 1/1 * ? *", type.GetMethod("Run").Invoke(Activator.CreateInstance(type), new object[] { 5 }));
        }

        [Fact]
        public void Source_that_does_not_compile_raises_a_compilation_exception_with_its_errors()
        {
            var output = Path.Combine(root, "Broken.dll");

            // Source that yields only a warning, for the unused local, must compile without
            // throwing before the failing case reuses the same output path.
            CompileHelper.CompileAssembly(output, new string[0], "public class Warned { public void Run() { int unused; } }");
            var ex = Assert.Throws<CompilationException>(() => CompileHelper.CompileAssembly(output, new string[0], "public class Broken { int }"));

            Assert.NotEmpty(ex.Errors);
        }
    }
}
