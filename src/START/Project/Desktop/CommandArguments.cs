using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace START.Project.Desktop
{
    /// <summary>
    /// Command line switches of the form -Name value or /Name value
    /// </summary>
    public class CommandArguments
    {
        /// <summary>
        /// A switch and its name; "/tmp/x" is a path, not a switch
        /// </summary>
        private static Regex _switch = new Regex(@"^[-/](\w+)$");

        /// <summary>
        /// The value of each switch given, "" for one given without a value
        /// </summary>
        private Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">the arguments as the program got them</param>
        public CommandArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                Match match = _switch.Match(args[i]);
                if (match.Success)
                {
                    // the value is the next argument unless that is a switch itself
                    string value = "";
                    if (i + 1 < args.Length && !_switch.IsMatch(args[i + 1]))
                    {
                        value = args[++i];
                    }
                    _values[match.Groups[1].Value] = value;
                }
            }
        }

        /// <summary>
        /// The value of a switch, null when it was not given
        /// </summary>
        /// <param name="name">the switch name without - or /</param>
        public string this[string name]
        {
            get
            {
                string value;
                _values.TryGetValue(name, out value);
                return value;
            }
        }
    }
}
