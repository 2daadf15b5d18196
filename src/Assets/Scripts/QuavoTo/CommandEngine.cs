using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// The story engine root: holds the drama manifest; the running command thread is its child.
	/// </summary>
	public class CommandEngine : MonoBehaviour
	{
		public QuavoToManifest Manifest { get; set; }
	}
}
