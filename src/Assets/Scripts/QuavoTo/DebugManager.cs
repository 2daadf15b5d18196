/*
 * Holds debug switches set in the Inspector and exposes them through properties, plus helpers that
 * map a resource path into the LocalOverload folder for file overrides. InGameDebugMode and
 * ShowDebugInfo report their stored flag only in a debug build. The ExportCurrentDrama and
 * ResourcesOverride getters return false whatever was stored. IsOverridable reads
 * ResourcesOverride, so with that getter it returns false without touching the file system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace QuavoTo
{
    // DebugManager: アプリ内で利用するデバッグ情報用のマネージャ
    // Debug.IsDebugBuildの結果をAND判定でMonoBehaviourの変数を切り替える
    // AssetBundleのOverride処理もここで行う
    public class DebugManager : SingletonMonoBehaviour<DebugManager>
    {
        ////////////////////////////////////////////////////////////////////////////
        //  DEBUG MENU
        ////////////////////////////////////////////////////////////////////////////
        [SerializeField] private bool inGameDebugMode;
        [SerializeField] private bool showDebugInfo;
        [SerializeField] private bool exportCurrentDrama;
        [SerializeField] private bool resourcesOverride;

        const string OverrideRoot = "LocalOverload";
        /// <summary>
        /// Names matched by substring in IsOverridable; when the list is non-empty it replaces the
        /// file-existence test.
        /// </summary>
        public List<string> OverrideFiles = new List<string>();//オーバーライド対象になっているファイル名の配列

        // ビルドがデバッグビルドであるかどうかを返す
        public bool IsDebugBuild
        {
            get { return Debug.isDebugBuild; }
        }

        public bool InGameDebugMode
        {
            // The flag is ANDed with Debug.isDebugBuild, so in a release build this reads false
            // even when the serialized flag is set; ShowDebugInfo works the same way.
            get { return this.inGameDebugMode && this.IsDebugBuild; }
            set { this.inGameDebugMode = value; }
        }

        public bool ShowDebugInfo
        {
            get { return this.showDebugInfo && this.IsDebugBuild; }
            set { this.showDebugInfo = value; }
        }

        public bool ExportCurrentDrama
        {
            // The setter stores the value, but the getter ignores it and reports false;
            // ResourcesOverride below behaves the same.
            get { return false; }
            set { this.exportCurrentDrama = value; }
        }

        public bool ResourcesOverride
        {
            get { return false; }
            set { this.resourcesOverride = value; }
        }

        //--------------------------------------------------------------
        //  Asset Bundleの
        //  Override処理
        //--------------------------------------------------------------
        public void InitOverride(string packagename)
        {
        }

        public void RefreshOverride(string packagename)
        {
        }

        // ローカルパスをオーバーライド可能なパスに変換する(つまりLocalOverload以下のその上書き用のAssetBundle置き場のパス)
        public string getOverridablePath(string packagename, string path)
        {
			// For package Splat and path data.json, the pieces passed to FileUtil.CombinePath are
			// LocalOverload, Splat and data.json, in that order.
			return FileUtil.CombinePath(OverrideRoot, packagename, path);
        }

        // オーバーライド可能かどうかを返す
        // packagename: AssetBundleにマッピングされている名前(Splat.abなら"Splat")
        // path: ローカルファイルリソースのパス(聖典.json)
        public bool IsOverridable(string packagename, string path)
        {
            if (this.ResourcesOverride)
            {
                string overridable_path = getOverridablePath(packagename, path);

                // もし、オーバーライド可能なフォルダが存在しなければ新規に作る
                FileUtil.CreateDirectoryIfNotExist(overridable_path);

                // A non-empty OverrideFiles list decides on its own: the path is overridable when
                // any entry contains it as a substring, so entry Splat/data.json matches path
                // data.json, and the file on disk is not checked.
                if (OverrideFiles.Count > 0)
                    return OverrideFiles.Any(F => F.Contains(path) || F.Contains(path));

                // Without a list, the override file itself must exist at the mapped path.
                return File.Exists(overridable_path);
            }
            return false;
        }

    }
}
