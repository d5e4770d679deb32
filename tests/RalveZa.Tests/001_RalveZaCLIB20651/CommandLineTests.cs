using System;
using System.IO;
using RalveZa.Cli;
using RalveZa.Cli.Exceptions;
using Xunit;

namespace RalveZa.Tests.Cli
{
    public class CommandLineTests
    {
        internal static ReturnCodes Run(params string[] args)
        {
            var command = Arguments.ParseCommands(args)[0];
            return CommandFactory.GetCommandModule(command.Command.ToLowerInvariant()).GetCommandAction(command.CommandOption).DoAction();
        }

        internal static string Output(Action action)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void HelpListsTheCommands()
        {
            Assert.Contains("/configure [Options]", Output(() => Assert.Equal(ReturnCodes.Success, Run("/help"))));
        }

        [Fact]
        public void VersionIsTheCliAssemblyVersion()
        {
            Assert.Equal("RalveZa.Cli 2.0.651.0", Output(() => Run("/Version")).Trim());
        }

        [Fact]
        public void ACommandIsRequiredFirstAndAlone()
        {
            Assert.Throws<NoCommandProvidedException>(() => Arguments.ParseCommands(new string[0]));
            Assert.Throws<InvalidCommandSyntaxException>(() => Arguments.ParseCommands(new[] { "-name=a" }));
            Assert.Throws<InvalidCommandSyntaxException>(() => Arguments.ParseCommands(new[] { "/get", "/help" }));
        }

        [Fact]
        public void DuplicatesAreRefusedAlsoInAnotherCase()
        {
            Assert.Throws<InvalidCommandSyntaxException>(() => Arguments.ParseCommands(new[] { "/get", "-name=a", "-name=a" }));
            Assert.Throws<InvalidOptionSyntaxException>(() => Arguments.ParseCommands(new[] { "/get", "-Name=a", "-name=b" }));
        }

        [Fact]
        public void AnOptionKeyIsLowerCasedAndItsValueFollowsOneEqualsSign()
        {
            Assert.Equal("Memory.Level", Arguments.ParseCommands(new[] { "/get", "-NAME=Memory.Level" })[0].CommandOption["name"]);
            Assert.Throws<InvalidOptionSyntaxException>(() => Arguments.ParseCommands(new[] { "/get", "-name=a=b" }));
        }

        [Fact]
        public void AnArgumentStartingWithADotJoinsThePreviousOne()
        {
            Assert.Equal("MemoryPerformance.Level", Arguments.ParseCommands(new[] { "/get", "-name=MemoryPerformance", ".Level" })[0].CommandOption["name"]);
        }

        [Fact]
        public void UnknownCommandOptionOrMissingValueIsRefusedWithUsage()
        {
            Assert.Contains("/network [Options]", Assert.Throws<InvalidCommandProvidedException>(() => Run("/optimize")).Message);
            Assert.Contains("-listcategories", Assert.Throws<InvalidOptionProvidedException>(() => Run("/get", "-all")).Message);
            Assert.Contains("-name=<setting name>", Assert.Throws<InvalidValueProvidedException>(() => Run("/get", "-name")).Message);
        }

        [Fact]
        public void ASettingNameWithoutCategoryIsNotFound()
        {
            Assert.Equal("Setting property \"Level\" not found", Assert.Throws<InvalidValueProvidedException>(() => Run("/configure", "-name=Level", "-value=High")).Message);
        }
    }
}
