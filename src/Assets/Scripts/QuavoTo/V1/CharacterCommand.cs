using System.Collections.Generic;

namespace QuavoTo.V1
{
    /// <summary>
    /// A command to one character: Name.FuncName(Args...).
    /// </summary>
    public class CharacterCommand : CommandV1
    {
        public string Name;
        public string FuncName;
        public List<string> Args;

        public override string ToString()
        {
            return "ID : " + this.Id + " " + Name + "." + FuncName + "(" + string.Join(",", Args) + ")";
        }
    }
}
