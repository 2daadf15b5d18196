namespace QuavoTo
{
	/// <summary>
	/// One command of a parsed script. Id is its number in the script (1 = first command).
	/// </summary>
	public class Command
	{
		public int Id;

		public virtual void Execute(CommandEngine engine)
		{
		}
	}
}
