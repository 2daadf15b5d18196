namespace QuavoTo.V1
{
    /// <summary>
    /// One choice of a choice block; its branch runs up to the next choice or the block end.
    /// </summary>
    public class ChoiceCommand : CommandV1
    {
        public string Text;
        public ChoiceEndCommand choiceEnd;

        public override string ToString()
        {
            return "ID : " + this.Id + " CHOICE : " + this.Text;
        }
    }
}
