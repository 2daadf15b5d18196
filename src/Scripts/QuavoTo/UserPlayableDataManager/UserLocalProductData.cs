/*
 * Holds one settable integer count and has no logic of its own.
 */
using LitJson;
using UnityEngine;

namespace QuavoTo
{
public class UserLocalProductData 
{
	/// <summary>
	/// リストにあるドラマを無料で追加できる数
	/// </summary>
	public int Num { get; set; }
}

}
