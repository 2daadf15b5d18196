namespace QuavoTo.V1
{
    /// <summary>
    /// Goes back to the question of the enclosing choice block.
    /// </summary>
    public class ChoiceRestartCommand : CommandV1
    {
        public ChoiceStartCommand choiceStart;

        public override string ToString()
        {
            return "ID : " + this.Id + " CHOICE RESTART";
        }
    }
}
