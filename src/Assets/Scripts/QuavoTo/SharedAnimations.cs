namespace QuavoTo
{
	/// <summary>
	/// Canvas animations (animation XML resources) shared by name.
	/// </summary>
	public class SharedAnimations : SharedResources<Animation>
	{
		protected override Animation LoadResource(string name)
		{
			string text = ResourcesProvider.LoadText(name);
			if (string.IsNullOrEmpty(text))
				return null;

			Animation animation = new Animation();
			return animation.LoadXML(text) ? animation : null;
		}
	}
}
