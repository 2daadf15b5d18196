/*
 * Static wrappers over UnityEngine.Debug marked with Conditional("DEVELOPMENT_BUILD"). A call to
 * them is dropped, together with the evaluation of its arguments, unless the calling code defines
 * that symbol. The two assertion wrappers have empty bodies and log nothing even when the symbol
 * is defined.
 */
using System;
using System.Diagnostics;

public static class DebugLogger
{
		[Conditional("DEVELOPMENT_BUILD")]
		public static void Log (object message)
		{
				// Calling ToString on the message means a null message throws.
				UnityEngine.Debug.Log (message.ToString ());
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogFormat (string format, params object[] args)
		{
				UnityEngine.Debug.LogFormat (format, args);
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogError (object message)
		{
				UnityEngine.Debug.LogError (message.ToString ());
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogErrorFormat (string format, params object[] args)
		{
				UnityEngine.Debug.LogErrorFormat (format, args);
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogAssertion (object message)
		{

		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogAssertionFormat (string format, params object[] args)
		{

		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarning (object message)
		{
				UnityEngine.Debug.LogWarning (message.ToString ());
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogWarningFormat (string format, params object[] args)
		{
				UnityEngine.Debug.LogWarningFormat (format, args);
		}

		[Conditional("DEVELOPMENT_BUILD")]
		public static void LogException (Exception exception)
		{
				UnityEngine.Debug.LogException (exception);
		}
}
