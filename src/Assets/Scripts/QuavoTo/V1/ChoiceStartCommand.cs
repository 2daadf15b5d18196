using System.Collections.Generic;

namespace QuavoTo.V1
{
    /// <summary>
    /// Start of a choice block: asks the question (or waits for a tap on the canvas objects named like the choices).
    /// </summary>
    public class ChoiceStartCommand : CommandV1
    {
        public bool useObjects;
        public List<ChoiceCommand> choices = new List<ChoiceCommand>();
        public ChoiceEndCommand choiceEnd;

        public override string ToString()
        {
            return "ID : " + this.Id + " CHOICE START" + (useObjects ? "(OBJECTS)" : "");
        }
    }
}
