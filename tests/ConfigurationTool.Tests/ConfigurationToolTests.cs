/*
 * Checks the configurator from outside: two tests run the assembly's entry point with command-line
 * arguments and compare the captured console text, and one writes a temporary config file, calls
 * Config to change one appSettings key, and reads the XML back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Keysight.IINA.mmWave.Config.Tests
{
    // One class: these tests redirect Console, so they must not run in parallel.
    public class ConfigurationToolTests
    {
        private const string Banner = "Keysight Technologies S910xA Command Line Configurator";

        /// <summary>
        /// Swaps Console.Out for a StringWriter around the call and restores it in finally, so a
        /// throwing entry point cannot leave later tests writing into this buffer.
        /// </summary>
        private static string Run(params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(output);
            try
            {
                // The args array is wrapped in an object array because Invoke takes one element
                // per parameter, and the entry point has a single string-array parameter.
                typeof(AppConfigTweaker).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }

        [Fact]
        public void HelpPrintsBannerAndValidCommands()
        {
            var output = Run("-h");

            Assert.StartsWith(Banner, output);
            Assert.Contains("Valid Commands", output);
            Assert.Contains("     -h : Help, print this information!", output);
            Assert.Contains("     -r : Configure PXIe Reference Service", output);
        }

        [Fact]
        public void UnknownCommandPrintsBannerOnly()
        {
            // For an unrecognised switch the whole output must be the banner plus two line breaks.
            Assert.Equal(Banner + Environment.NewLine + Environment.NewLine, Run("-x"));
        }

        [Fact]
        public void ConfigSetsOneAppSettingAndKeepsTheOthers()
        {
            // A Guid file name keeps runs from colliding in the shared temp folder.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe.config");
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"CiuType\" value=\"Standard\" /><add key=\"Port\" value=\"5025\" />" +
                "</appSettings></configuration>");
            try
            {
                new AppConfigTweaker(path, "CiuType", "Reference").Config();

                var settings = XDocument.Load(path).Root.Element("appSettings").Elements("add")
                    .Select(s => ((string)s.Attribute("key"), (string)s.Attribute("value")));
                // The comparison is ordered, so the changed key must stay first and Port must keep
                // its value.
                Assert.Equal(new[] { ("CiuType", "Reference"), ("Port", "5025") }, settings);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
