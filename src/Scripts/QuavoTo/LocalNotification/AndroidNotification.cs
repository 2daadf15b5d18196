/*
 * Forwards toast notifications, scheduled local notifications and cancellations to a Java class
 * through AndroidJavaClass, creating a class handle in each call and disposing it through a using
 * declaration. The SendNotification overload without an id draws a random id from a shared Random
 * and delegates to the overload that takes an id. That overload converts the light colour to a
 * packed RGB integer and the background colour to a hex string, fills in a default vibration
 * pattern, and returns the id. CancelNotification takes that same id to withdraw a pending
 * notification.
 */
using System;
using UnityEngine;

/// <summary>
/// Android上でローカル通知を行うためのクラス
/// </summary>
public class AndroidLocalNotification{

	/// <summary>
	/// java側で実際に処理を実装しているクラスのパス
	/// </summary>
	private static string fullClassName = "com.genius.nativehelper.NotificationsController";

	/// <summary>
	/// IDを指定しない通知に付与するIDの乱数（呼び出しごとに作ると、同じ時刻のシードから同じIDが出る）
	/// </summary>
	private static System.Random rand = new System.Random();
	
	/// <summary>
	/// Toast通知を行う。
	/// </summary>
	/// <param name="_body">通知するメッセージテキスト</param>
	/// <param name="milliseconds">通知タイムアウト秒数</param>
	public static void ToastNotification(string _body, int milliseconds = 1500) {
		using AndroidJavaClass plugin = new AndroidJavaClass(fullClassName);

		if(plugin != null) {
#pragma warning disable 0618
			plugin.CallStatic("ToastNotification", _body, milliseconds);
#pragma warning restore 0618
		}
	}

	/// <summary>
	/// 呼び出し時点から指定時間分遅らせて、実際にローカル通知を行う。
	/// </summary>
	/// <param name="delayMs">通知を行うまでの遅延時間（ミリ秒）</param>
	/// <param name="title">通知タイトル</param>
	/// <param name="message">通知メッセージ</param>
	/// <param name="bgColor">通知バーの背景色</param>
	/// <param name="sound">通知時に音を出す場合は、音ファイル名、出さないときはnull。空文字列を指定するとデフォルトの音を使う</param>
	/// <param name="vibratePatern">バイブレーションを鳴らさない場合はnull。vibratePatern[0]：次のパターンが始まるまで待つミリ秒時間、[1]以降：交互にその時間分バイブレーションを行う</param>
	/// <param name="_lightColor">ライト点灯の色</param>
	/// <param name="blinkOnDur">LEDライトの点灯時間</param>
	/// <param name="blinkOffDur">LEDライトの消灯時間</param>
	/// <param name="largeIconBase64">largeアイコンのファイル内容のBase64エンコードのstring、指定しない場合はstring.Empty</param>
	/// <param name="smallIconBase64">smallアイコンのファイル内容のBase64エンコードのstring、指定しない場合はstring.Empty</param>
	/// <returns>通知の遅延処理に付与したID</returns>
	public static int SendNotification(long delayMs ,string title, string message, Color32? bgColor = null, string sound = "", long[] vibratePatern = null, Color? _lightColor = null, int blinkOnDur = 1000, int blinkOffDur = 1000, string largeIconBase64 = "", string smallIconBase64 = "") {

		// Next returns a non-negative int, and two calls can produce the same id.
		int _id = rand.Next();
		return SendNotification(_id, delayMs, title, message, bgColor, sound, vibratePatern, _lightColor, blinkOnDur, blinkOffDur, largeIconBase64, smallIconBase64);
	}
	
	/// <summary>
	/// 呼び出し時点から指定時間分遅らせて、実際にローカル通知を行う。
	/// </summary>
	/// <param name="id">通知の遅延処理に付与するID</param>
	/// <param name="delayMs">通知を行うまでの遅延時間（ミリ秒）</param>
	/// <param name="title">通知タイトル</param>
	/// <param name="message">通知メッセージ</param>
	/// <param name="bgColor">通知バーの背景色</param>
	/// <param name="sound">通知時に音を出す場合は、音ファイル名、出さないときはnull。空文字列を指定するとデフォルトの音を使う</param>
	/// <param name="vibratePatern">バイブレーションを鳴らさない場合はnull。vibratePatern[0]：次のパターンが始まるまで待つミリ秒時間、[1]以降：交互にその時間分バイブレーションを行う</param>
	/// <param name="_lightColor">ライト点灯の色</param>
	/// <param name="blinkOnDur">LEDライトの点灯時間</param>
	/// <param name="blinkOffDur">LEDライトの消灯時間</param>
	/// <param name="largeIconBase64">largeアイコンのファイル内容のBase64エンコードのstring、指定しない場合はstring.Empty</param>
	/// <param name="smallIconBase64">smallアイコンのファイル内容のBase64エンコードのstring、指定しない場合はstring.Empty</param>
	/// <returns>通知の遅延処理に付与したID</returns>
	public static int SendNotification(int id,long delayMs ,string title, string message, Color? bgColor = null, string sound = "", long[] vibratePatern = null, Color? _lightColor = null, int blinkOnDur = 1000, int blinkOffDur = 1000, string largeIconBase64 = "", string smallIconBase64 = "") {
		
		// When no light colour is given, this fixed colour is used.
		Color32 tmp = _lightColor.HasValue ? (Color32)_lightColor.Value : new Color32(255, 20, 147, 255);
		// Packs RGB into one integer and drops alpha; for example, r=255, g=20, b=147 gives
		// 16711680 + 5120 + 147 = 16716947.
		int setColor =  Convert.ToInt32(tmp.r * 65536f + tmp.g * 256f + tmp.b);

		// Without a background colour, yellow is used and passed to Java as a "#RRGGBB" string.
		string color = ColorToHex((bgColor.HasValue) ? bgColor.Value : Color.yellow);
		using AndroidJavaClass plugin = new AndroidJavaClass(fullClassName);
		if(plugin != null) {
			
			// A null pattern is replaced by this fixed pattern before the call.
			if(vibratePatern == null)
				vibratePatern = new long[]{ 0, 1000, 250, 500, 250, 500};
			// The Java side receives the colour, the on time and the off time in this order.
			int[] lightSet = new int[]{setColor, blinkOnDur, blinkOffDur};

			plugin.CallStatic("SetLocalNotification", id, delayMs, title, message, color, sound, vibratePatern, lightSet, largeIconBase64, smallIconBase64);
		}
		else
			return 0;
		return id;
	}
	
	/// <summary>
	/// 未来の時間を指定してローカル通知を使った場合、その前にローカル通知を取り消したい場合はこちら
	/// </summary>
	/// <param name="id">取り消したいローカル通知に付与したID</param>
	public static void CancelNotification(int id){
		using AndroidJavaClass plugin = new AndroidJavaClass(fullClassName);
		if(plugin != null) {
#pragma warning disable 0618
			plugin.CallStatic("ClearNotification", id);
#pragma warning restore 0618
		}
	}

	private static string ColorToHex(Color32 color)
	{
		// X2 gives two uppercase hex digits per channel and alpha is ignored; for example, (255,
		// 0, 128) becomes "#FF0080".
		string hex = "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		return hex;
	}
}
