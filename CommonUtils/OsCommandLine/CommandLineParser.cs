/*
 * Keeps a list of declared options and matches command-line arguments against their aliases.
 * Options are declared with AddSwitch or AddValue before Parse runs. Parse marks each matched
 * option as set and stores the next argument for a value option. GetValue, IsSwitchSet and
 * IsValueSet then read the results by id. Help prints the declared options to the console, using
 * the name, description and version from InitCommandLineParser.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonUtils.OsCommandLine
{
    /// <summary>
    /// Options start with '-' or '/'; their aliases are separated by '|' and match without case. A
    /// value option takes the argument that follows it.
    /// </summary>
    public class CommandLineParser : ICommandLineParser
    {
        private class Option
        {
            public string Id;
            public string[] Aliases;
            public string Description;
            public bool IsValue;
            public bool IsSet;
            public string Value;
        }

        private readonly List<Option> m_options = new List<Option>();
        private string m_programName;
        private string m_programDescription;
        private string m_programVersion;

        public void InitCommandLineParser(string programName, string programDescription, string programVersion)
        {
            m_programName = programName;
            m_programDescription = programDescription;
            m_programVersion = programVersion;
        }

        public CommandLineParserReturnCode AddSwitch(string id, string parameters, string description)
        {
            return AddOption(id, parameters, description, false);
        }

        public CommandLineParserReturnCode AddValue(string id, string parameters, string description)
        {
            return AddOption(id, parameters, description, true);
        }

        private CommandLineParserReturnCode AddOption(string id, string parameters, string description, bool isValue)
        {
            string[] aliases = parameters.Split('|');
            // The whole option is refused, with nothing added, if its id or any one of its aliases
            // is already used. Alias clashes ignore case, so "v" and "V" collide.
            if (FindById(id) != null || aliases.Any(alias => FindByAlias(alias) != null))
            {
                return CommandLineParserReturnCode.ALREADY_DEFINED;
            }
            m_options.Add(new Option { Id = id, Aliases = aliases, Description = description, IsValue = isValue });
            return CommandLineParserReturnCode.SUCCESS;
        }

        private Option FindById(string id)
        {
            return m_options.FirstOrDefault(option => option.Id == id);
        }

        private Option FindByAlias(string alias)
        {
            return m_options.FirstOrDefault(option => option.Aliases.Any(a => string.Equals(a, alias, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// The option named by arg, or null when arg is no option or an unknown one.
        /// </summary>
        private Option FindOption(string arg)
        {
            // Example: "/V" and "-v" both look up alias "v". A bare "v" and a lone "-" return
            // null, and "--v" looks up "-v".
            if (arg.Length < 2 || (arg[0] != '-' && arg[0] != '/'))
            {
                return null;
            }
            return FindByAlias(arg.Substring(1));
        }

        public CommandLineParserReturnCode GetValue(string id, out string value)
        {
            Option option = FindById(id);
            value = option?.Value;
            // A declared option that was never parsed gives NOT_FOUND with a null value.
            return (option != null && option.IsSet) ? CommandLineParserReturnCode.SUCCESS : CommandLineParserReturnCode.NOT_FOUND;
        }

        public CommandLineParserReturnCode IsSwitchSet(string id, out bool isSet)
        {
            Option option = FindById(id);
            // SUCCESS here means only that the id is declared; whether the switch was on the
            // command line is in isSet.
            isSet = option != null && option.IsSet;
            return option != null ? CommandLineParserReturnCode.SUCCESS : CommandLineParserReturnCode.NOT_FOUND;
        }

        public CommandLineParserReturnCode IsValueSet(string id, out bool isSet)
        {
            // The same test serves both kinds of option.
            return IsSwitchSet(id, out isSet);
        }

        /// <summary>
        /// Stops at the first unknown argument or value option without its value.
        /// </summary>
        public CommandLineParserReturnCode Parse(string[] cmdLineArgs)
        {
            for (int i = 0; i < cmdLineArgs.Length; i++)
            {
                Option option = FindOption(cmdLineArgs[i]);
                if (option == null)
                {
                    // Options marked before this point stay set.
                    return CommandLineParserReturnCode.UNKNOWN_ARGUMENT;
                }
                if (option.IsValue)
                {
                    // A following option is not taken as the value, but a path such as /tmp/x is.
                    if (i + 1 >= cmdLineArgs.Length || FindOption(cmdLineArgs[i + 1]) != null)
                    {
                        return CommandLineParserReturnCode.MISSING_VALUE;
                    }
                    // ++i consumes the value so the loop does not read it again as an option. With
                    // {"-o", "out.txt", "-v"} the value is "out.txt", and "-v" is parsed next.
                    option.Value = cmdLineArgs[++i];
                }
                // A repeated switch is simply set again; a repeated value option keeps the last
                // value.
                option.IsSet = true;
            }
            return CommandLineParserReturnCode.SUCCESS;
        }

        public CommandLineParserReturnCode Help()
        {
            Console.WriteLine(m_programName + " " + m_programVersion);
            Console.WriteLine(m_programDescription);
            foreach (Option option in m_options)
            {
                // Aliases are always shown with '-', though '/' is accepted too.
                string aliases = string.Join(" | ", option.Aliases.Select(alias => "-" + alias));
                Console.WriteLine("  " + aliases + (option.IsValue ? " <value>" : "") + "\t" + option.Description);
            }
            return CommandLineParserReturnCode.SUCCESS;
        }
    }
}
