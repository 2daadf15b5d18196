using System.Collections;
using UnityEngine;

namespace QuavoTo {

/// <summary>
/// Starts the given enumerator as a coroutine on the owner as soon as it is constructed, and
/// records each value it yields in result. Once Coroutine ends, result holds the last value
/// yielded. IsSuccess is true when that last value is null.
/// </summary>
public class CoroutineWithData {
  private IEnumerator _target;
	public UnityEngine.Coroutine Coroutine { get; private set; }
	public object result;
 
	public CoroutineWithData (MonoBehaviour owner_, IEnumerator target_) {
		_target = target_;
		Coroutine = owner_.StartCoroutine(Run());
	}

	public bool IsSuccess {
		get {
			return result == null;
		}
	}
 
	private IEnumerator Run() {
		while(_target.MoveNext()) {
			result = _target.Current;
			yield return result;
		}
	}
}

}
