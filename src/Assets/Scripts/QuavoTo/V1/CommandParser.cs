using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace QuavoTo.V1
{
    /// <summary>
    /// Parses a V1 script into its commands, numbered from 1 in script order.
    /// A line is a dialogue line ("NAME: TEXT", ": TEXT" or "TEXT" for the narrator)
    /// or, after '@', a function "name(args)", a character command "Name.func(args)"
    /// or a block keyword (choice, option, restart, if, elif, else, end, set, wait, clear).
    /// Returns null when a line is malformed.
    /// </summary>
    public static class CommandParser
    {
        private static readonly Regex FuncPattern = new Regex(@"^(\w+)(?:\.(\w+))?\s*\((.*)\)$");

        public static List<Command> Parse(string text)
        {
            List<Command> commands = new List<Command>();
            Stack<CommandV1> blocks = new Stack<CommandV1>();
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                    continue;

                if (!ParseLine(line, commands, blocks))
                {
                    Debug.LogWarning("CommandParser: line " + (i + 1) + " is malformed: " + line);
                    return null;
                }
            }

            if (blocks.Count > 0)
            {
                Debug.LogWarning("CommandParser: block of command " + blocks.Peek().Id + " has no @end");
                return null;
            }
            return commands;
        }

        private static bool ParseLine(string line, List<Command> commands, Stack<CommandV1> blocks)
        {
            if (line[0] != '@')
            {
                int colon = line.IndexOf(':');
                ContentCommand content = new ContentCommand();
                content.NickName = colon < 0 ? string.Empty : line.Substring(0, colon).Trim();
                content.Text = line.Substring(colon + 1).Trim();
                Add(commands, content);
                return true;
            }

            line = line.Substring(1).Trim();
            int space = line.IndexOf(' ');
            string word = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            ChoiceStartCommand choiceStart = blocks.Count > 0 ? blocks.Peek() as ChoiceStartCommand : null;
            ConditionStartCommand conditionStart = blocks.Count > 0 ? blocks.Peek() as ConditionStartCommand : null;

            switch (word)
            {
                case "choice":
                    if (rest != string.Empty && rest != "objects")
                        return false;
                    choiceStart = new ChoiceStartCommand();
                    choiceStart.useObjects = rest == "objects";
                    Add(commands, choiceStart);
                    blocks.Push(choiceStart);
                    return true;

                case "option":
                    if (choiceStart == null || rest == string.Empty)
                        return false;
                    ChoiceCommand choice = new ChoiceCommand();
                    choice.Text = rest;
                    choiceStart.choices.Add(choice);
                    Add(commands, choice);
                    return true;

                case "restart":
                    if (rest != string.Empty)
                        return false;
                    ChoiceRestartCommand restart = new ChoiceRestartCommand();
                    foreach (CommandV1 block in blocks)
                    {
                        restart.choiceStart = block as ChoiceStartCommand;
                        if (restart.choiceStart != null)
                            break;
                    }
                    if (restart.choiceStart == null)
                        return false;
                    Add(commands, restart);
                    return true;

                case "if":
                    if (rest == string.Empty)
                        return false;
                    conditionStart = new ConditionStartCommand();
                    Add(commands, conditionStart);
                    blocks.Push(conditionStart);
                    AddCondition(commands, conditionStart, rest);
                    return true;

                case "elif":
                    if (conditionStart == null || rest == string.Empty)
                        return false;
                    AddCondition(commands, conditionStart, rest);
                    return true;

                case "else":
                    if (conditionStart == null || rest != string.Empty)
                        return false;
                    AddCondition(commands, conditionStart, string.Empty);
                    return true;

                case "end":
                    if (blocks.Count == 0 || (rest != string.Empty && rest != "clear"))
                        return false;
                    blocks.Pop();
                    if (choiceStart != null)
                    {
                        ChoiceEndCommand choiceEnd = new ChoiceEndCommand();
                        choiceEnd.Clear = rest == "clear";
                        choiceStart.choiceEnd = choiceEnd;
                        foreach (ChoiceCommand c in choiceStart.choices)
                            c.choiceEnd = choiceEnd;
                        Add(commands, choiceEnd);
                    }
                    else
                    {
                        ConditionEndCommand conditionEnd = new ConditionEndCommand();
                        conditionEnd.Clear = rest == "clear";
                        conditionStart.conditionEnd = conditionEnd;
                        foreach (ConditionCommand c in conditionStart.conditions)
                            c.conditionEnd = conditionEnd;
                        Add(commands, conditionEnd);
                    }
                    return true;

                case "set":
                    if (rest == string.Empty)
                        return false;
                    SetExpressionCommand set = new SetExpressionCommand();
                    set.Expression = rest;
                    Add(commands, set);
                    return true;

                case "wait":
                    WaitCommand wait = new WaitCommand();
                    wait.WaitForInput = rest == string.Empty;
                    foreach (string token in rest.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (token == "input")
                            wait.WaitForInput = true;
                        else if (!float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out wait.Time))
                            return false;
                    }
                    Add(commands, wait);
                    return true;

                case "clear":
                    if (rest != string.Empty)
                        return false;
                    Add(commands, new ClearCommand());
                    return true;
            }

            Match match = FuncPattern.Match(line);
            if (!match.Success)
                return false;
            List<string> args = ParseArgs(match.Groups[3].Value);
            if (args == null)
                return false;

            if (match.Groups[2].Success)
            {
                CharacterCommand character = new CharacterCommand();
                character.Name = match.Groups[1].Value;
                character.FuncName = match.Groups[2].Value;
                character.Args = args;
                Add(commands, character);
            }
            else
            {
                FuncCommand func = new FuncCommand();
                func.Name = match.Groups[1].Value;
                func.Args = args;
                Add(commands, func);
            }
            return true;
        }

        private static void AddCondition(List<Command> commands, ConditionStartCommand conditionStart, string expression)
        {
            ConditionCommand condition = new ConditionCommand();
            condition.Expression = expression;
            conditionStart.conditions.Add(condition);
            Add(commands, condition);
        }

        private static void Add(List<Command> commands, Command command)
        {
            commands.Add(command);
            command.Id = commands.Count;
        }

        // comma separated; commas inside double quotes stay, the quotes around an argument (or around the value of key:value) are dropped
        private static List<string> ParseArgs(string text)
        {
            List<string> args = new List<string>();
            if (text.Trim().Length == 0)
                return args;

            StringBuilder arg = new StringBuilder();
            bool quoted = false;
            foreach (char c in text)
            {
                if (c == '"')
                    quoted = !quoted;
                if (c == ',' && !quoted)
                {
                    args.Add(Unquote(arg.ToString()));
                    arg.Length = 0;
                }
                else
                {
                    arg.Append(c);
                }
            }
            if (quoted)
                return null;

            args.Add(Unquote(arg.ToString()));
            return args;
        }

        private static string Unquote(string arg)
        {
            arg = arg.Trim();
            int colon = arg.IndexOf(':');
            if (arg.StartsWith("\"") || colon < 0 || !arg.Substring(colon + 1).TrimStart().StartsWith("\""))
                return arg.Trim('"');
            return arg.Substring(0, colon).TrimEnd() + ":" + arg.Substring(colon + 1).Trim().Trim('"');
        }
    }
}
