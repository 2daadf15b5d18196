using System.Collections.Generic;

namespace QuavoTo
{
	/// <summary>
	/// Turns script commands into scene state (implemented by the modules).
	/// </summary>
	public interface CommandResponder
	{
		int GetOrder();
		void Force(bool playing);
		bool ApplyCommandToState(string name, List<string> args, SceneStateManager.State state, CommandEngine engine);
	}
}
