/*
 * Loads keyframe curves from an XML animation document and evaluates them over time. LoadXML reads
 * each named curve child as Vector2 or float keys, converts times from seconds to milliseconds,
 * and keeps the longest last key as Length. GetCurve then returns a curve by name and exact type,
 * and Curve.Get interpolates linearly between the surrounding keys, wrapping the time when the
 * animation loops.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;


// アニメーションクラス 
// 1．任意の型に対応
// 2．利用オブジェクトはこのクラス内のメソッドを使用せず、取得した Curve<T> に触れる
namespace QuavoTo{
	public class Animation{
		// 変換元となるメタ情報
		List<KeyValuePair<string,object>> m_curves;

		public int Length{ get; private set; }
		public bool Looped{ get; private set; }

	    // XMLファイルを解釈するメソッド（゜∀゜;;）
	    public bool LoadXML( string text ){
		
			// Reset first, so an unrecognised root leaves Length at 0 and Looped false.
			Length = 0;
			Looped = false;

			// XMLドキュメント
			var xml = new XmlDocument();
			// A null resolver stops the document from fetching external resources such as DTDs;
			// malformed text makes LoadXml throw instead of returning false.
			xml.XmlResolver = null;
			xml.LoadXml( text );


			// 根が見つからなかったら
			XmlElement root = xml.DocumentElement;
			if( root == null || root.Name != "animation" ){
				return false;
			}

			// 再生中をなんやかする属性
			Looped = root.HasAttribute( "loop" ) && Convert.ToBoolean( root.GetAttribute( "loop" ) );

			// アニメーションパラメタ、複数
			m_curves = new List<KeyValuePair<string, object>>();

			// Only direct children are read, and children that are not curve, have an empty name
			// or have an unknown type are skipped.
			foreach( XmlElement ch in root.SelectNodes( "*" ) ){
				// 子要素が curve なら
				if( ch.Name == "curve" ){
					var name = ch.GetAttribute("name");
					if(string.IsNullOrEmpty(name)){
						continue;
					}
				
					switch( ch.GetAttribute( "type" ) ){
					case "vec2":
						var curveV2 = new Curve<Vector2>();

						// 方式は決め打ち
						curveV2.m_interpolate = (k,a, b) => Vector2.Lerp(a,b,k);
					
						// アニメーションパラメタを取得
						foreach ( XmlElement param in ch.SelectNodes( "*" ) )
						{
							// For example, t="1.25" becomes 1250 ms and a missing t becomes 0;
							// keys are added in document order, which Get expects to be ascending.
							int time = (int)(XmlAttributeFloat( param, "t" ) * 1000);
							Vector2 value = new Vector2();
							value.x = XmlAttributeFloat( param, "x" );
							value.y = XmlAttributeFloat( param, "y" );
							curveV2.m_frames.Add( new KeyValuePair<int,Vector2>( time, value ) );
						}

						curveV2.Looped = Looped;
						if(curveV2.m_frames.Count > 0){
							// A curve's length is its last key, and the animation's Length is the
							// largest of these.
							curveV2.Length = curveV2.m_frames[curveV2.m_frames.Count - 1].Key;
						}

						if(curveV2.Length > Length){
							Length = curveV2.Length;
						}
						m_curves.Add( new KeyValuePair<string,object>( name, curveV2 ) );
						break;
					case "float":
						var curveFloat = new Curve<float>();
					
						// 方式は決め打ち
						curveFloat.m_interpolate = (k,a, b) => a + (b - a) * k;

						// アニメーションパラメタを取得
						foreach ( XmlElement param in ch.SelectNodes( "*" ) )
						{
							int time = (int)(XmlAttributeFloat( param, "t" ) * 1000);
							var value = XmlAttributeFloat( param, "v" );

							curveFloat.m_frames.Add( new KeyValuePair<int,float>( time, value ) );
						}

						curveFloat.Looped = Looped;
						if(curveFloat.m_frames.Count > 0){
							curveFloat.Length = curveFloat.m_frames[curveFloat.m_frames.Count - 1].Key;
						}

						if(curveFloat.Length > Length){
							Length = curveFloat.Length;
						}
						m_curves.Add( new KeyValuePair<string,object>( name, curveFloat ) );
						break;

					default:
						break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The match needs the exact runtime type, so asking for a Vector2 curve named like a float
		/// curve returns null; the shared curve's Length is overwritten with the animation's, so
		/// looping wraps on the longest curve.
		/// </summary>
		public Curve<T> GetCurve<T>( string name ) where T : new()
		{
			if(m_curves == null){
				return null;
			}

			foreach(var kv in m_curves){
				if(kv.Key == name && kv.Value.GetType() == typeof(Curve<T>)){
					var curve = (Curve<T>)kv.Value;
					curve.Length = Length;
					return curve;
				}
			}
			return null;
		}

		int XmlAttributeInt(XmlElement e, string a)
		{
			var v = e.GetAttribute( a );
			return string.IsNullOrEmpty(v) ? 0 : int.Parse(v);
		}

		float XmlAttributeFloat(XmlElement e, string a)
		{
			var v = e.GetAttribute( a );
			// The invariant culture makes "0.5" parse the same on every device locale, and a
			// missing attribute gives 0.
			return string.IsNullOrEmpty(v) ? 0 : float.Parse(v, CultureInfo.InvariantCulture);
		}

		// アニメーションカーブを取り出す
		public class Curve<T> where T : new(){
			// 時間から値を得るのに必要な情報
			internal List<KeyValuePair<int, T>> m_frames = new List<KeyValuePair<int, T>>();
			/// <summary>
			/// Called with (rate, previous value, next value), where rate runs from 0 to 1 between
			/// the two keys.
			/// </summary>
			internal Func<float, T, T, T> m_interpolate;

			// 長さはこのカーブの再生長 
			public int Length{ get; internal set; }
			// ループはこのカーブならループするというフラグ
			public bool Looped{ get; internal set; }

			// アニメーションカーブからタイムに応じて値を返す
			public T Get( int time ){
				// ループフラグがあり、かつ時間が長さを超えていたら、基準時間をループさせる
				if( Looped && time > Length ){
					// For example, with Length 1000 a time of 2500 becomes 500, while a time equal
					// to Length is not wrapped.
					time = Length > 0 ? time % Length : 0;
				}

				for( int i = 0; i < m_frames.Count; ++i )
				{
					// タイムが時間未満なら、この位置である
					if( time <= m_frames[i].Key )
					{
						if( i == 0 )
						{
							return m_frames[i].Value;
						}

						// 再生比率を算出し、前とのありだ、のような線形補間をする
						float rate = (float)( time - m_frames[i - 1].Key ) / ( m_frames[i].Key - m_frames[i - 1].Key );
						return m_interpolate( rate, m_frames[i - 1].Value, m_frames[i].Value );
					}
				}

				// 見つからなかったらいちばん最後
				return m_frames[m_frames.Count - 1].Value;
			}
		}
	}
}
