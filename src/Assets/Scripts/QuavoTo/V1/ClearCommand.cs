namespace QuavoTo.V1
{
    /// <summary>
    /// Resets the scene state.
    /// </summary>
    public class ClearCommand : CommandV1
    {
        public override string ToString()
        {
            return "ID : " + this.Id + " CLEAR";
        }
    }
}
