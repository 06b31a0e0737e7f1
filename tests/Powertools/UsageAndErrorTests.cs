using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Xunit;

namespace Siemens.Automation.Tests.Powertools
{
    /// <summary>
    /// What mupt does before it reaches a server: usage, help, argument checks, and the exit code
    /// of a server that cannot be reached.
    /// </summary>
    public class UsageAndErrorTests
    {
        private static string UnreachableServer()
        {
            return "net.tcp://127.0.0.1:" + TestPlaces.GetFreePort() + "/";
        }

        [Fact]
        public void NoArgumentsAndAnUnknownObjectPrintTheUsage()
        {
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output));
            Assert.Contains("mupt <object> <command> <options>", output);
            Assert.Contains("Session related commands.", output);

            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out output, "projekt", "show", "-s", UnreachableServer()));
            Assert.Contains("mupt <object> <command> <options>", output);
        }

        [Fact]
        public void QuestionMarkAfterAVerbPrintsThatVerbsOptions()
        {
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "project", "export", "-?"));
            Assert.Contains("mupt project export <options>", output);
            Assert.Contains("-m, --metadata", output);
            Assert.DoesNotContain("--display", output);

            // The object word may also come second.
            Mupt.Run(out output, "show", "sessions", "-?");
            Assert.Contains("mupt session show <options>", output);
        }

        [Fact]
        public void AMissingRequiredOptionIsNamedAndAMissingProjectEndsWithMissingArgument()
        {
            // Required by the parser: the verb's help with the error; nothing runs.
            Assert.Equal((int)ErrorCode.OK, Mupt.Run(out var output, "session", "remove", "-s", UnreachableServer(), "-p", "Line"));
            Assert.Contains("-i/--id option is required.", output);

            // Required by the command: its message and exit code, before the server is asked.
            Assert.Equal((int)ErrorCode.MissingArgument, Mupt.Run(out output, "project", "unlock", "-s", UnreachableServer()));
            Assert.Contains("The project name is missing (-p).", output);

            Assert.Equal((int)ErrorCode.MissingArgument, Mupt.Run(out output, "project", "rollback", "-s", UnreachableServer(), "-p", "Line"));
            Assert.Contains("The revision is missing (-v).", output);
        }

        [Fact]
        public void InvalidValuesEndWithInvalidArgument()
        {
            Assert.Equal((int)ErrorCode.InvalidArgument, Mupt.Run(out var output, "project", "show", "-s", "server-without-scheme"));
            Assert.Contains("is not valid", output);

            Assert.Equal((int)ErrorCode.InvalidArgument, Mupt.Run(out output, "project", "commissioning", "-s", UnreachableServer(), "-p", "Line", "-m", "sometimes"));
            Assert.Contains("must be true, false, enabled or disabled", output);

            Assert.Equal((int)ErrorCode.InvalidArgument, Mupt.Run(out output, "session", "move", "-s", UnreachableServer(), "-p", "Line", "-i", "64", "-t", "/tmp/x", "-f"));

            Assert.Equal((int)ErrorCode.InvalidArgument, Mupt.Run(out output, "certificate", "confirm", "-s", "net.tcp://127.0.0.1:1/"));
            Assert.Contains("https", output);

            // A display style the enum does not know fails parsing.
            Mupt.Run(out output, "project", "show", "-s", UnreachableServer(), "-d", "fancy");
            Assert.Contains("-d/--display option is defined with a bad format.", output);
        }

        [Fact]
        public void AServerThatCannotBeReachedEndsWithServerNotReachable()
        {
            var server = UnreachableServer();
            Assert.Equal((int)ErrorCode.ServerNotReachable, Mupt.Run(out var output, "project", "show", "-s", server));
            Assert.Contains("The server cannot be reached.", output);

            Assert.Equal((int)ErrorCode.ServerNotReachable, Mupt.Run(out output, "alert", "show", "-s", server));
            Assert.Equal((int)ErrorCode.ServerNotReachable, Mupt.Run(out output, "user", "add", "-s", server, "-u", "daemon", "-r", "Manager"));
        }

        [Fact]
        public void AnOptionValueEqualToTheObjectWordIsKept()
        {
            // "-p project": only the object word is taken out of the arguments, so the project
            // name stays and the command runs (to the unreachable server).
            Assert.Equal((int)ErrorCode.ServerNotReachable, Mupt.Run(out var output, "project", "unlock", "-s", UnreachableServer(), "-p", "project", "-f"));
            Assert.Equal((int)ErrorCode.ServerNotReachable, Mupt.Run(out output, "unlock", "project", "-p", "project", "-s", UnreachableServer(), "-f"));
        }
    }
}
