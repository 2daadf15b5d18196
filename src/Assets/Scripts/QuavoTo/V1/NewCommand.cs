using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo.V1
{
    public class CommandV1 : Command
    { 
        public CommandV1()
        {
        }
    }

    public class ConditionStartCommand : CommandV1
    {
        public ConditionEndCommand conditionEnd;
        public List<ConditionCommand> conditions = new List<ConditionCommand>();

        public override string ToString()
        {
            string name = "ID : " + this.Id + " ";
            name += "CONDITION START";
            return name;
        }
    }

    public class ConditionEndCommand : CommandV1
    {
        public bool Clear;
        public override string ToString()
        {
            string name = "ID : " + this.Id + " ";
            name += "CONDITION END";
            if (this.Clear)
                name += "(CLEAR)";
            return name;
        }
    }

    public class ConditionCommand : CommandV1
    {
        public string Expression;
        public ConditionEndCommand conditionEnd;
        public ConditionCommand()
        {
        }
        public override string ToString()
        {
            string name = "ID : " + this.Id + " ";
            name += "CONDITION : " + this.Expression + " ";
            return name;
        }

        public override void Execute(CommandEngine engine)
        {
            if (engine == null)
                return;

            GameManager.Instance.JumpCommand(this.Id + 1);
        }
    }

    public class SetExpressionCommand : CommandV1
    {
        public string Expression;

        public SetExpressionCommand()
        {
        }
        public override string ToString()
        {
            string name = "ID : " + this.Id + " ";
            name += "SET EXPRESSION : " + this.Expression + " ";
            return name;
        }
    }

    public class ContentCommand : CommandV1
    {
        public string NickName;
        public string Text;

        public ContentCommand()
        {
        }
        public override string ToString()
        {
            string name = "ID : " + this.Id + " ";
            if (String.IsNullOrEmpty(NickName))
                name += "NARRATOR:";
            else
                name += NickName + ":";
            name += this.Text;
            return name;
        }

        public override void Execute(CommandEngine engine)
        {
        }
    }

    public class FuncCommand : CommandV1
    {
        public string Name;
        public List<string> Args;

        public FuncCommand()
        {
        }

        public override void Execute(CommandEngine engine)
        {
        }

        public override string ToString()
        {
            string name = "ID : " + this.Id + " ";

            name = name + Name + "(";

            int i = 0;
            foreach (string arg in Args)
            {
                if (i > 0)
                    name += ",";
                name = name + arg;
                i++;
            }
            name += ")";

            return name;
        }
    }

    public class WaitCommand : CommandV1
    {
        public float Time;
        public bool WaitForInput;

        public WaitCommand()
        {
        }
        public override string ToString()
        {
            string name = "ID : " + this.Id + " ";
            name += "WAIT " + Time.ToString();
            if (WaitForInput)
                name += " (WAIT FOR INPUT)";

            return name;
        }
    }
}
