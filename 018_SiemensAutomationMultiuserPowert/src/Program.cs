/*
 * Entry point of the console tool: Main builds the logger, settings, certificate check and
 * credential prompt, hands the last two to the communication facade as callbacks, and disposes the
 * facade after Run returns. Run finds an object word such as project or users in the first or
 * second argument, removes it, and has the command-line parser read the rest against that object's
 * options type. The parsed verb options go to the command factory, whose command is executed;
 * BaseExceptions become a logged message and their error code, while other exceptions reach the
 * process-wide handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommandLine;

using Siemens.Automation.Multiuser.Powertools.Commands.Factory;
using Siemens.Automation.Multiuser.Powertools.Exceptions;
using Siemens.Automation.Multiuser.Powertools.Options;
using Siemens.Automation.Multiuser.Powertools.Utilities;
using Siemens.Automation.Multiuser.Powertools.Utilities.Printing.Style;
using Siemens.Automation.Multiuser.Powertools.Utilities.Settings;

namespace Siemens.Automation.Multiuser.Powertools
{
	class Program
	{
		public static int Main(string[] args)
		{
			var logger = new Logger();
			var appSettings = new AppSettings();

			var certificateValidator = new CertificateValidator(appSettings);
			var credentialsProvider = new CredentialsProvider();

			using (var communicationFacade = new Communication.Facade.CommunicationFacade(certificateValidator.IsCertificateValid, credentialsProvider.AskUserForAlternateCredentials))
			{
				var styleFactory = new StyleFactory();

				var program = new Program(logger, new CommandFactory(communicationFacade, logger, appSettings, styleFactory));
				return program.Run(args);
			}
		}

		public Program(ILogger logger, ICommandFactory commandFactory)
		{
			m_Logger = logger;
			m_CommandFactory = commandFactory;
		}

		public int Run(string[] args)
		{
			if (!args.Any())
			{
				Console.WriteLine(new AllOptions().GetUsage(null));
				return (int)ErrorCode.OK;
			}

			// Registered only after the empty-argument check; from here any exception not caught
			// below is printed and ends the process with UnhandledError.
			System.AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

			Dictionary<string, Type> objectOptionDefinitions = GetObjectDefinitions();

			// With no known object word in either of the first two arguments, usage is shown and
			// OK returned.
			if (!TryGetObjectName(args, objectOptionDefinitions, out var objectName))
			{
				Console.WriteLine(new AllOptions().GetUsage(null));
				return (int)ErrorCode.OK;
			}

			ObjectOptionsBase optionFromObjectName = GetOptionFromObjectName(objectOptionDefinitions, objectName);
			try
			{
				object commandOption = null;
				// The callback captures the options of whichever verb matched; for arguments verb
				// project, the parser sees only verb, parsed against a new ProjectOptions
				// instance.
				if (CommandLine.Parser.Default.ParseArguments(RemoveObjectFromArgs(args, objectName), optionFromObjectName, (verb, verbOptions) => commandOption = verbOptions))
				{
					// Dynamic dispatch picks the Create overload matching the runtime options
					// type, and Execute is likewise resolved at run time.
					dynamic command = m_CommandFactory.Create((dynamic)commandOption);
					command.Execute();
				}
			}
			catch (BaseException err)
			{
				return GlobalErrorCallbak(err, m_Logger);
			}

			return (int)ErrorCode.OK;
		}

		private static bool TryGetObjectName(string[] args, Dictionary<string, Type> objectOptionDefinitions, out string objectName)
		{
			objectName = null;

			// The object word is looked for first in position one, then in position two; later
			// positions are not searched.
			if (!objectOptionDefinitions.ContainsKey(args.First()))
			{
				if (args.Length > 1 && objectOptionDefinitions.ContainsKey(args[1]))
				{
					objectName = args[1];
					return true;
				}
			}
			else
			{
				objectName = args.First();
				return true;
			}

			return false;
		}

		private static ObjectOptionsBase GetOptionFromObjectName(IDictionary<string, Type> commandDefinitions, string objectName)
		{
			return (ObjectOptionsBase)System.Activator.CreateInstance(commandDefinitions[objectName]);
		}

		private static string[] RemoveObjectFromArgs(string[] args, string objectName)
		{
			// Only the object word itself (the first argument equal to it) is removed; an option
			// value that happens to equal it stays.
			var objectIndex = Array.IndexOf(args, objectName);
			return args.Where((value, index) => index != objectIndex).ToArray();
		}

		private static int GlobalErrorCallbak(BaseException e, ILogger logger)
		{
			// The inner message is appended on a new line except for a BadRequestException, whose
			// text is left out of the log.
			var message = e.InnerException != null && !(e.InnerException is Communication.BadRequestException)
				? e.Message + ": \n" + e.InnerException.Message
				: e.Message;

			logger.Error(message);

			return (int)e.ErrorCode;
		}

		private static Dictionary<string, Type> GetObjectDefinitions()
		{
			// Singular and plural forms map to the same options type, so project and projects
			// behave alike.
			return new Dictionary<string, Type>
			       {
				       { "project", typeof(ProjectOptions) },
				       { "projects", typeof(ProjectOptions) },
				       { "session", typeof(SessionOptions) },
				       { "sessions", typeof(SessionOptions) },
				       { "user", typeof(UserOptions) },
				       { "users", typeof(UserOptions) },
				       { "checkin", typeof(CheckinOptions) },
				       { "checkins", typeof(CheckinOptions) },
				       { "certificate", typeof(CertificateOptions) },
				       { "certificates", typeof(CertificateOptions) },
				       { "alert", typeof(AlertOptions) },
				       { "alerts", typeof(AlertOptions) },
			       };
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var exception = e.ExceptionObject as System.Exception;

			// A thrown object that is not an Exception is rethrown as an InvalidOperationException
			// carrying its ToString text.
			if (exception == null)
				throw new InvalidOperationException($"Unhandled exception (no details): {e.ExceptionObject}");

			System.Console.Error.WriteLine("Unhandled error: {0}", exception.Message);
			System.Environment.Exit((int)ErrorCode.UnhandledError);
		}

		private readonly ILogger m_Logger;
		private readonly ICommandFactory m_CommandFactory;
	}
}
