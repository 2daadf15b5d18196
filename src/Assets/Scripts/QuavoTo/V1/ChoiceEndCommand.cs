namespace QuavoTo.V1
{
    /// <summary>
    /// End of a choice block; with Clear the scene state is reset.
    /// </summary>
    public class ChoiceEndCommand : CommandV1
    {
        public bool Clear;

        public override string ToString()
        {
            return "ID : " + this.Id + " CHOICE END" + (Clear ? "(CLEAR)" : "");
        }
    }
}
