using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo
{
    /// <summary>
    /// アプリ共通の拡張メソッド
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// 子のGameObjectを全て破棄する。破棄はフレームの終わりなので、先に子から外しておく
        /// </summary>
        public static void DestroyChildren(this Transform t)
        {
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                Transform child = t.GetChild(i);
                child.SetParent(null);
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// 名前で子を探し、そのコンポーネントを返す
        /// </summary>
        public static T Find<T>(this Transform t, string name) where T : Component
        {
            Transform child = t.Find(name);
            return child != null ? child.GetComponent<T>() : null;
        }

        /// <summary>
        /// 子のGameObjectを作り、コンポーネントを付けて返す
        /// </summary>
        public static T AddChildGameObjectComponent<T>(this Transform t, string name) where T : Component
        {
            GameObject child = new GameObject(name);
            t.AddChild(child);
            return child.AddComponent<T>();
        }

        public static void AddChild(this Transform t, GameObject child)
        {
            child.transform.SetParent(t, false);
        }

        /// <summary>
        /// キャッシュがなければGetComponentしてキャッシュする
        /// </summary>
        public static T GetComponentCache<T>(this GameObject go, ref T cache) where T : Component
        {
            if (cache == null)
            {
                cache = go.GetComponent<T>();
            }
            return cache;
        }

        public static void SetText(this Text text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }

        /// <summary>
        /// 3桁区切り
        /// </summary>
        public static string NumFormat(this int num)
        {
            return num.ToString("#,0");
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// 長さ付きのブロックとして書く
        /// </summary>
        public static void WriteBuffer(this BinaryWriter writer, Action<BinaryWriter> write)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter blockWriter = new BinaryWriter(ms))
                {
                    write(blockWriter);
                }
                byte[] bytes = ms.ToArray();
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
        }

        /// <summary>
        /// WriteBufferで書いたブロックを読む
        /// </summary>
        public static void ReadBuffer(this BinaryReader reader, Action<BinaryReader> read)
        {
            int length = reader.ReadInt32();
            using (BinaryReader blockReader = new BinaryReader(new MemoryStream(reader.ReadBytes(length))))
            {
                read(blockReader);
            }
        }
    }
}
