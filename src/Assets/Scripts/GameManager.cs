/*
 * Runs one drama session. A start request checks the server, then StartGame loads the game scene,
 * clears old objects and takes one of three start paths: editor script, manifest text, or
 * download. Each path ends in StartGameV1, which adds a command thread under the engine, and
 * FadeAnimation runs it once it is ready. Ending a chapter writes the save, reports to the server
 * and returns to the main scene through EndGame and BackToHome. The loaded drama, save and
 * drama-save records, the engine and the active thread are shared state that Init and Clear reset.
 * Helpers build storage paths, and a nested provider reads cached assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace QuavoTo
{
    /// <summary>
    /// Only one instance is kept: Awake destroys this component whenever it is not Instance, and
    /// every other caller in this class goes through Instance.
    /// </summary>
    public class GameManager : SingletonMonoBehaviour<GameManager>
    {
        /// <summary>
        /// Longest wait, in seconds of accumulated frame time, that FadeAnimation allows the thread
        /// to become ready before fading in anyway; at 60 frames per second that is about 300
        /// frames.
        /// </summary>
        private const int maxFadeDuration = 5;

        /// <summary>
        /// Parent transform of the engine object: LoadComponents looks for or creates a child named
        /// "engine" under it, and Clear destroys all of its children.
        /// </summary>
        [SerializeField]
        private Transform Wrap;
        /// <summary>
        /// Set by LoadComponents and nulled by Clear; StartGameV1 and the one-argument
        /// ToDramaAssetPath read it through Engine, so LoadComponents must have run before them.
        /// </summary>
        public CommandEngine engine;

        public CommandEngine Engine => engine;

        /// <summary>
        /// Set by SetInGameFlg and cleared by SetOutGameFlg; Update forwards orientation changes
        /// only while it is true.
        /// </summary>
        private bool m_isInGame = false;
        /// <summary>
        /// ゲームを実施しているか
        /// </summary>
        public bool IsInGame => m_isInGame;

        /// <summary>
        /// 読み込まれたドラママスタデータ
        /// </summary>
        public DramaMasterData LoadedDramaData = null;
        
        /// <summary>
        /// ストーリセーブデータ
        /// </summary>
        public UserSaveData LoadedSaveData = null;

        /// <summary>
        /// ドラマセーブデータ
        /// </summary>
        public UserDramaSaveData LoadedDramaSaveData = null;

        /// <summary>
        /// ゲーム内のニックネームを返します
        /// </summary>
        public string InGameName =>
            LoadedDramaSaveData != null ? LoadedDramaSaveData.NickName : string.Empty;

        /// <summary>
        /// 現在のドラマのエピソードID
        /// </summary>
        public int CurrentEpisodeId => LoadedSaveData != null ? LoadedSaveData.EpisodeId : 0;

        /// <summary>
        /// 現在のドラマのドラマID
        /// </summary>
        public int CurrentDramaId => LoadedDramaData != null ? LoadedDramaData.DramaId : 0;

        /// <summary>
        /// コマンド名で使えるプレイヤーの名前
        /// </summary>
        public string PlayerName
        {
            get
            {
                // Editor mode always yields the literal "<Player>" so scripts can be previewed
                // without a save; otherwise the drama save's nickname, or empty when no drama save
                // is loaded.
                if (EditorInteractManager.IsInEditorMode())
                {
                    return "<Player>";
                }

                if (LoadedDramaSaveData != null)
                {
                    return LoadedDramaSaveData.NickName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Invoked by Update only while in game and only on an orientation change.
        /// </summary>
        private Action m_deviceRotateCB;
        /// <summary>
        /// The running command thread, created by StartGameV1; Stop, EndChapter and _ResumeGame
        /// destroy its object and null it, and Clear nulls it after destroying Wrap's children,
        /// which hold the engine and the thread under it.
        /// </summary>
        private CommandThread activeThread;
        public CommandThread ActiveThread => activeThread;

        /// <summary>
        /// Last orientation seen by Update, starting as Portrait, so a device that first reports
        /// landscape triggers one change on the first frame.
        /// </summary>
        private DeviceOrientation m_orientation = DeviceOrientation.Portrait;

        private void Start()
        {
            // Installs a GameResProvider as both the resource provider and the meta provider, but
            // only when no provider is set yet, so a provider already set is kept.
            if (ResourcesProvider.provider == null)
            {
                GameResProvider provider = new GameResProvider();
                ResourcesProvider.provider = provider;
                ResourceMeta.SetProvider(provider);
            }
        }

        public void Awake()
        {
            // A second GameManager removes only its own component and returns before Init, so the
            // kept instance's loaded data is untouched.
            if (this != Instance)
            {
                Destroy(this);
                return;
            }
            Init();
        }

        public void Init()
        {
            // Forgets the loaded drama, save and drama-save records; StartGame calls this inside
            // the scene callback just before assigning the new ones.
            LoadedSaveData = null;
            LoadedDramaData = null;
            LoadedDramaSaveData = null;
        }

        public void Clear()
        {
            // Destroying Wrap's children removes the engine object and the thread object under it;
            // the fields are then nulled so later null checks see neither.
            Wrap.DestroyChildren();
            engine = null;
            activeThread = null;
        }

        /// <summary>
        /// シーン上にエンジンが存在しない場合はエンジンを生成する
        /// </summary>
        public void LoadComponents()
        {
            // Reuses an existing "engine" child of Wrap when found and otherwise creates one, so
            // engine is non-null afterwards.
            engine = Wrap.Find<CommandEngine>("engine");
            if (engine == null)
            {
                engine = Wrap.AddChildGameObjectComponent<CommandEngine>("engine");
            }
        }

        /// <summary>
        /// サンプルのマニフェストから起動する
        /// </summary>
        public void StartWithManifest(string manifest, int episode, int chapter, int commandID)
        {
            // マスタデータ
            DramaMasterData dmd = new DramaMasterData();
            // The manifest text is parsed here only to take the package name; StartInEditorMode
            // parses it again to set the engine manifest.
            QuavoToManifest maniData = XmlUtil.DeserializeXml<QuavoToManifest>(manifest);
            dmd.PackageName = maniData.PackageName;
            dmd.DramaId = 0; // ダミーのIDを入れとく。
            // ユーザーセーブデータ
            UserSaveData save = LoadSaveDataCreateIfMissing(0, episode, 1);
            // The episode number is both the save's EpisodeId, used for the save path, and
            // StoryId, which GetChapterManifest turns into a zero-based index: episode 2, chapter
            // 3 selects Episodes[1].Chapters[2].
            save.StoryId = episode;
            save.ChapterId = chapter;
            save.CommandId = commandID;

            // Passing the manifest makes StartGame take the StartInEditorMode path.
            StartGame(dmd, save, manifest);
        }

        /// <summary>
        /// スクリプト文字列から起動する（エディタ上での起動時のみ使用）
        /// </summary>
        public void StartWithScript(string script, string canvasURL, int commandID)
        {
            // A null or empty script starts nothing.
            if (string.IsNullOrEmpty(script))
            {
                return;
            }

            // A null canvasURL skips canvas loading, while a canvas that fails to load aborts the
            // start.
            if (canvasURL != null && !CanvasManager.Load(canvasURL))
            {
                return;
            }

            // マスタデータ
            DramaMasterData dmd = new DramaMasterData();
            dmd.PackageName = "Editor";
            dmd.DramaId = 0; // ダミーのIDを入れとく。

            // ユーザーセーブデータ
            UserSaveData save = LoadSaveDataCreateIfMissing(0, 1, 1);
            // The save for drama 0, episode 1, slot 1 is read or created and only its command
            // position is overridden, so the thread starts at commandID.
            save.CommandId = commandID;

            // A non-empty script makes StartGame take the StartInEditorWithScript path, which uses
            // no manifest.
            StartGame(dmd, save, null, script);
        }

        private void SetInGameFlg(UserSaveData save)
        {
            // Marks the game as running both in memory and in the persisted local user data,
            // together with the last played drama and episode ids, and saves that data at once.
            m_isInGame = true;

            // trueを入れる
            UserDataManager.Instance.UserLocal.InGame = true;
            UserDataManager.Instance.UserLocal.LastPlayedDramaId = save.DramaId;
            UserDataManager.Instance.UserLocal.LastPlayedEpisodeId = save.EpisodeId;
            UserDataManager.Instance.SaveUserLocalData();
        }

        public void SetOutGameFlg()
        {
            // Clears only the in-game flag; the last played ids written by SetInGameFlg remain.
            m_isInGame = false;

            UserDataManager.Instance.UserLocal.InGame = false;
            UserDataManager.Instance.SaveUserLocalData();
        }

        /// <summary>
        /// ゲームスタートのリクエストを送る際はこれを使う
        /// </summary>
        public void RequestGameStart(int dramaId, int episodeId)
        {
            // The slot-1 save on disk gives the chapter to request; with no save yet the request
            // uses chapter 1.
            UserSaveData saveData = GameManager.Instance.LoadSaveData(dramaId, episodeId, 1);
            DramaMasterData dmd = MasterDataManager.Instance.GetDramaMasterData(dramaId);
            int chapterId = 1;

            if (saveData != null)
            {
                chapterId = saveData.ChapterId;
            }

            // The loading screen is hidden on both success and error, and on success before any
            // modal opens.
            GNUIBase loading = GlobalSceneManager.ShowLoading();


            ApiManager.Instance.RequestEpisodeStart(dramaId, episodeId, chapterId, 1, () =>
            {
                // モーダル表示前にローディングを閉じる
                if (loading != null)
                {
                    loading.Hide();
                }

                // The save is read again after the request, so the choice below uses what is on
                // disk after the server call.
                saveData = GameManager.Instance.LoadSaveData(dramaId, episodeId, 1);
                EpisodeMasterData emd = MasterDataManager.Instance.GetEpisodeMasterData(episodeId);

                var param = new Dictionary<string, object>();
                param.Add("DramaMasterData", dmd);
                param.Add("EpisodeMasterData", emd);

                // 到達済みとする
                if (saveData.IsReachChapterEnd)
                {
                    //  解禁されている場合
                    if (UserDataManager.Instance.UserStoryStatus.available)
                    {
                        // 最終チャプター読了後
                        if (saveData.ChapterId < emd.ChapterNum)
                        {
                            // Chapter end reached and the story available: a chapter below the
                            // episode's ChapterNum offers the next chapter, e.g. chapter 2 of 3,
                            // while the last chapter offers a restart.
                            UIManager.ShowModal(ModalName.MODAL_CHAPTER_START, param);
                        }
                        else
                        {
                            UIManager.ShowModal(ModalName.MODAL_CHAPTER_RESTART, param);
                        }
                    }
                    else
                    {
                        // 先読みチケットを持っている場合
                        if (UserDataManager.Instance.UserStoryStatus.ruby > 0)
                        {
                            // Story not available: a positive ruby count offers reading ahead, and
                            // zero or less shows the coming-soon modal.
                            UIManager.ShowModal(ModalName.MODAL_AHEAD_READ, param);
                        }
                        else
                        {
                            UIManager.ShowModal(ModalName.MODAL_COMING_SOON, param);
                        }
                    }
                }
                else
                {
                    // A chapter whose end has not been reached starts directly from the save's
                    // command position.
                    GameManager.Instance.StartGame(dmd, saveData);
                }
            }, () =>
            {
                // エラー時はローディングを閉じる
                if (loading != null)
                {
                    loading.Hide();
                }
            });
        }

        /// <summary>
        /// ゲームを起動し、セーブデータのコマンド位置から始める
        /// </summary>
        public void StartGame(DramaMasterData dmd, UserSaveData save, string manifest = null, string script = null)
        {
            // ダウンロードキャッシュを消す（消し忘れ防止）
            DownloadManager.Instance.DestroyAllDownload();

            // The in-game flag and last played ids are persisted before the scene load starts.
            SetInGameFlg(save);

            // エクスポート機能、リソースオーバーライドが有効のとき
            if (DebugManager.Instance.ExportCurrentDrama || DebugManager.Instance.ResourcesOverride)
            {
                // エクスポート先を初期化する
                DebugManager.Instance.InitOverride(dmd.PackageName);
            }

            // UIを非表示
            if (UIManager.IsInstantiated())
            {
                // The main-scene UI is turned off before the game scene loads.
                UIManager.Instance.Activate(false);
            }

            // Everything in this callback runs after the game scene has loaded.
            GlobalSceneManager.LoadGameScene(() =>
            {
                // ゲームに遷移
                DownloadManager.Instance.ClearCachedPool();
                GameUIManager.Instance.Activate(true);
                // InitAllGameObjects tears down objects from any previous run, including the
                // engine, and Init then nulls the loaded records; both must come before the three
                // assignments below, or the new records would be wiped.
                InitAllGameObjects();
                Init();
                LoadedDramaData = dmd;
                LoadedSaveData = save;
                // The drama save is read or created for this drama id, so it is not null during
                // play.
                LoadedDramaSaveData = LoadDramaSaveDataCreateIfMissing(dmd.DramaId);

                // エディタで起動しているか
                if (!string.IsNullOrEmpty(script))
                {
                    // Editor-started games load the editor variant of the game UI components.
                    GameUIManager.Instance.LoadComponentsEditor();
                }
                else
                {
                    GameUIManager.Instance.LoadComponents();
                }

                // The engine is found or created only after the game UI components are loaded, and
                // every start path below needs it.
                LoadComponents();

                if (GameUIManager.Instance.Loading != null)
                {
                    GameUIManager.Instance.Loading.Open();
                }

                // The start path is chosen by priority: script text first, then manifest text, and
                // the download path only when both are empty.
                if (!string.IsNullOrEmpty(script))
                {
                    // エディタ上で動く場合
                    StartCoroutine(StartInEditorWithScript(script, "Editor"));
                }
                else if (!string.IsNullOrEmpty(manifest))
                {
                    // サンプルファイあるいはタイトルを直接起動した場合
                    StartCoroutine(StartInEditorMode(manifest));
                }
                else
                {
                    // Web上のゲームを起動する場合
                    StartCoroutine(DownloadAssetAndStart());
                }
            }
            );
        }

        /// <summary>
        /// ゲームを再び起動させる(デバッグ用)
        /// </summary>
        public void ResumeGame(int commandId)
        {
            // Works only in debug builds and only while a thread exists.
            if (!DebugManager.Instance.IsDebugBuild)
            {
                return;
            }

            if (ActiveThread == null)
            {
                return;
            }

            StartCoroutine(_ResumeGame(commandId));
        }

        private IEnumerator _ResumeGame(int commandId)
        {
            // Asks the thread to end and polls each frame until it reports terminated, so its exit
            // actions finish before its object is destroyed.
            ActiveThread.Terminate();
            // キャラクターが抜ける動作などを待つ
            while (!ActiveThread.IsTerminated)
            {
                yield return null;
            }

            Destroy(ActiveThread.gameObject);
            activeThread = null;

            // The new start position goes into the in-memory save, and StartGame reloads the game
            // scene and starts a fresh thread from it.
            LoadedSaveData.CommandId = commandId;
            StartGame(LoadedDramaData, LoadedSaveData);
        }

        /// <summary>
        /// ゲームに必要なアセット群（翻訳ファイル以外）をダウンロードして始める
        /// </summary>
        private IEnumerator DownloadAssetAndStart()
        {
            // The inner coroutine yields "failed" on each failure path; the wrapper's IsSuccess is
            // read after it ends.
            CoroutineWithData co = new CoroutineWithData(this, _DownloadAssetAndStart());
            yield return co.Coroutine;
            
            // エラーの通信終了
            if (co.IsSuccess)
            {
            }
            else
            {
                // On failure a popup offers a retry, which restarts this whole coroutine including
                // the manifest load, or ends the game.
                string message = MasterDataManager.Instance.I18N("DOWNLOAD_FAILED_MESSAGE");
                GameUIManager.Instance.OpenPopupMessage(message, () =>
                {
                    StartCoroutine(DownloadAssetAndStart());
                }, () =>
                {
                    GameManager.Instance.EndGame();
                });
            }
        }

        private ChapterManifest GetChapterManifest()
        {
            // Maps the save's one-based StoryId and ChapterId to list indices in the engine
            // manifest, returning null when there is no manifest or either index is out of range;
            // StoryId 0 gives index -1 and returns null.
            if (engine.Manifest == null)
            {
                return null;
            }

            // エピソードIDが範囲不正
            int npEpIndex = LoadedSaveData.StoryId - 1;
            if (npEpIndex < 0 || npEpIndex >= engine.Manifest.Episodes.Count)
            {
                return null;
            }

            EpisodeManifest ep = engine.Manifest.Episodes[npEpIndex];

            // チャプター番号が範囲不正
            int npChapNo = LoadedSaveData.ChapterId - 1;
            if (npChapNo < 0 || npChapNo >= ep.Chapters.Count)
            {
                return null;
            }

            return ep.Chapters[npChapNo];
        }

        /// <summary>
        /// ゲーム開始までのアセットとスクリプトのダウンロード
        /// </summary>
        private IEnumerator _DownloadAssetAndStart()
        {
            FirebaseManager.LogFirstDownloadStart();

            // The manifest must be in engine.Manifest before anything else here, and its failure
            // ends this coroutine with "failed".
            CoroutineWithData co = new CoroutineWithData(this, LoadManifest());
            yield return co.Coroutine;
            if (!co.IsSuccess)
            {
                yield return "failed";
                yield break;
            }

            // 必要なアセット
            List<AssetManifest> assets = new List<AssetManifest>();

            bool isSuccess = true;

            // マニフェスト上のチャプターの取得
            ChapterManifest maniChap = GetChapterManifest();

            if (maniChap != null)
            {
                // 現在チャプターのアセットをフェッチしておく
                if (engine.Manifest.Portrait.available)
                {
                    FixPortrait();
                }
                else
                {
                    FixLandScape();
                }


                try
                {
                    // When the local user data says this drama downloads everything first, every
                    // manifest asset is checked; otherwise only the current chapter's. Either way
                    // only assets with no file at their hash path in the cache are queued.
                    if (UserDataManager.Instance.UserLocal.IsDownloadFirst(LoadedDramaData.DramaId))
                    {
                        // 全てのアセットをダウンロードしておく
                        List<AssetManifest> assetList = engine.Manifest.GetAssets();

                        foreach (AssetManifest asset in assetList)
                        {
                            string path = ToDramaAssetPath(asset.Hash); // ファイル名をPathにする

                            // ファイルが存在しているか調べる
                            if (!File.Exists(path))
                            {
                                assets.Add(asset);
                            }
                        }
                    }
                    else
                    {
                        // 今回プレイするチャプター分のアセットをダウンロードしておく
                        foreach (AssetManifest asset in maniChap.Assets)
                        {
                            string path = ToDramaAssetPath(asset.Hash); // ファイル名をPathにする

                            // ファイルが存在しているか調べる
                            if (!File.Exists(path))
                            {
                                assets.Add(asset);
                            }
                        }
                    }

                }
                catch (Exception)
                {
                    // Any exception while building the list turns into a failed start.
                    isSuccess = false;
                    // アセットリストエラー
                }

            }
            else
            {
                isSuccess = false; // チャプタファイルの取得に失敗
            }

            // ダウンロードするアセット
            if (!isSuccess)
            {
                yield return "failed";
                yield break;
            }

            // Nothing is requested when every needed asset is already cached, and then no
            // analytics record is sent.
            if (assets.Count > 0)
            {
                // 通信して取得。インターフェースとしては便利
                float _startTime = Time.realtimeSinceStartup;
                co = new CoroutineWithData(this, DownloadAssetManifests(assets));
                yield return co.Coroutine;

                if (!co.IsSuccess)
                {
                    yield return "failed";
                    yield break;
                }

                float _endTime = Time.realtimeSinceStartup;
                // Elapsed wall time in whole milliseconds: a download that took 1.2347 seconds is
                // recorded as 1234.
                double _timeElapsed = Mathf.Floor((_endTime - _startTime) * 1000);

                // 分析用データ送信
                AnalyticsHelper.PushData(new AssetDownloadAnalyticsData
                {
                    drama_id = LoadedSaveData.DramaId,
                    episode_id = LoadedSaveData.EpisodeId,
                    chapter_id = LoadedSaveData.ChapterId,
                    asset_num = assets.Count,
                    ms = _timeElapsed
                }, false);
            }

            // プロローグのサンプル画像取得
            if (LoadedSaveData.EpisodeId == LoadedDramaData.PrologueEpisodeId)
            {
                // For the prologue only, an image is fetched for each episode whose type id is 1;
                // this coroutine does not wait on those calls.
                foreach (EpisodeMasterData ep in LoadedDramaData.EpisodeList)
                {
                    if (ep.EpisodeTypeId == 1)
                    {
                        string sampleImg = ep.GetUrl(6);
                        Dictionary<string, object> param = new Dictionary<string, object>();

                        DownloadManager.Instance.DownloadTexture(sampleImg, param);
                    }
                }
            }

            FirebaseManager.LogFirstDownloadEnd();

            // Canvas
            // そのエピソードのあのチャプター
            
            if(CanvasManager.Load(maniChap.Canvas))
            {
                // The chapter's script asset is found by the chapter path in the manifest; it is
                // started only when the canvas loaded.
                AssetManifest scriptAsset = GameManager.Instance.Engine.Manifest.GetAsset(maniChap.Path);

                if (scriptAsset != null)
                {
                    // Only engine version 1 starts. Any other version, a missing script asset or a
                    // canvas that failed to load falls through to "failed".
                    if (int.Parse(engine.Manifest.Engine.Version) == 1)
                    {
                        co = new CoroutineWithData(this, StartGameV1(scriptAsset));
                        yield return co.Coroutine;
                        if (!co.IsSuccess)
                        {
                            yield return "failed";
                            yield break;
                        }

                        // A null yield tells the wrapper the start succeeded.
                        yield return null;
                        yield break;
                    }
                }
            }

            yield return "failed";
            yield break;
        }

        private IEnumerator StartInEditorWithScript(string script, string hash)
        {
            // The given script text starts at once, and the hash becomes the name of the thread's
            // object.
            StartGameV1(script, hash);
            yield return null;
        }

        /// <summary>
        /// 一つの擬似パッケージのみで起動する
        /// マニフェストに現状使うと思われるものだけを記述している
        /// <![CDATA[
        /// <?xml version="1.0" encoding="UTF-8"?>
        /// <QuavoToManifest>
        ///    <PackageName>Sample</PackageName>
        ///    <ManifestVersion>1</ManifestVersion>
        ///    <Vector applicable="true">
        ///        <BaseWidth>1280</BaseWidth>
        ///        <BaseHeight>720</BaseHeight>
        ///    </Vector>
        ///    <Bitmap applicable="false">
        ///        <TemplateImageWidth>480</TemplateImageWidth>
        ///        <TemplateImageHeight>270</TemplateImageHeight>
        ///    </Bitmap>
        ///    <Portrait applicable="false"/>
        ///    <Engine version="1"/>
        ///    <Characters>
        ///    </Characters>
        ///    <Backgrounds>
        ///    </Backgrounds>
        ///    <Displays>
        ///        <Display row="16" column="9" version="4"/>
        ///    </Displays>
        ///    <Users>
        ///        <User type="0" selectable="false">
        ///            <Acceptable  row="16" column="9"/>
        ///            <Default font="play" color="#FFFFFFFF">
        ///                <Size>40</Size>
        ///                <Line>50</Line>
        ///                <Spacing>0</Spacing>
        ///            </Default>
        ///            <Element row="16" column="9">
        ///                <Name>NAME</Name>
        ///                <Position x="-576" y="-336" width="512" height="72"/>
        ///            </Element>
        ///            <Element row="16" column="9">
        ///                <Text>TEXT</Text>
        ///                <Position x="-576" y="-172" width="1050" height="280"/>
        ///            </Element>
        ///        </User>
        ///        <User type="2" selectable="false">
        ///            <Acceptable  row="16" column="9"/>
        ///            <Default font="play" color="#FFFFFFFF">
        ///                <Size>40</Size>
        ///                <Line>50</Line>
        ///                <Spacing>0</Spacing>
        /// <Anchor>
        ///    <Top>0</Top>
        ///    <Middle>0.5</Middle>
        ///    <Bottom>1</Bottom>
        /// </Anchor>            </Default>
        ///            <Element row="16" column="9">
        ///                <Text>CALL</Text>
        ///                <Position x="0" y="0" width="960" height="128"/>
        ///            </Element>
        ///        </User>
        ///    </Users>
        ///    <Assets>
        ///    </Assets>
        /// </QuavoToManifest>
        /// ]]>
        /// </summary>
        private IEnumerator StartInEditorMode(string manifest)
        {
            try
            {
                // Parse errors are swallowed; whatever engine.Manifest then holds decides whether
                // GetChapterManifest finds a chapter.
                engine.Manifest = XmlUtil.DeserializeXml<QuavoToManifest>(manifest);
            }
            catch (System.Exception)
            {
            }

            ChapterManifest maniChap = GetChapterManifest();

            if (maniChap == null)
            {
                // With no matching chapter, Stop tears down the thread and objects before failure
                // is reported.
                Stop();
                yield return "failed";
                yield break;
            }

            // Unlike the download path, the canvas result is not checked here.
            CanvasManager.Load(maniChap.Canvas);
            AssetManifest scriptAsset = GameManager.Instance.Engine.Manifest.GetAsset(maniChap.Path);


            if (scriptAsset != null)
            {
                // The script is read through ResourcesProvider, so GameResProvider decides whether
                // it comes from the cache, an override file or a plain path.
                StartGameV1(ResourcesProvider.LoadText(scriptAsset.Path), scriptAsset.Hash);
            }
            else
            {
                yield return "failed";
                yield break;
            }

            yield return null;
        }

        /// <summary>
        /// マニフェストを取得し、パースする
        /// </summary>
        private IEnumerator LoadManifest()
        {
            bool isSuccess = true;

            // The manifest entry is looked up in the drama master data by the save's serial.
            ManifestData data = LoadedDramaData.GetManifestData(LoadedSaveData.Serial);
            if (data == null)
            {
                // 古いマニフェストを探す
                bool isRequesting = true;
                isSuccess = true;
                // When absent, an archived manifest is requested and this coroutine polls each
                // frame until either callback clears isRequesting; on success the entry is looked
                // up again.
                ApiManager.Instance.RequestArchivedManifest(LoadedDramaData.DramaId, LoadedSaveData.Serial,
                    () =>
                    {
                        isRequesting = false;
                        isSuccess = true;
                    },
                    () =>
                    {
                        isRequesting = false;
                        isSuccess = false;
                    });

                while (isRequesting)
                {
                    yield return null;
                }

                if (isSuccess)
                {
                    data = LoadedDramaData.GetManifestData(LoadedSaveData.Serial);
                }
                else
                {
                    // マニフェストがみつからない問題
                    yield return "failed";
                    yield break;
                }
            }

            // ハッシュ値をマニフェストファイル名にしてパスに変換しダウンロードする
            string manifestPath = GetDramaManifestPath(LoadedDramaData.PackageName, data.hash);

            // The cached manifest file is named by its hash, so a file already present is reused
            // without downloading.
            bool isDownloading = true;
            isSuccess = true;

            if (!File.Exists(manifestPath))
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("s3_encryption_key", data.encryption_key);
                param.Add("encryption_key", data.encryption_key);
                // Manifest downloads pass 5 as the retry count, asset downloads 3.
                param.Add("retry", 5);

                DownloadManager.Instance.DownloadAsset(data.url, manifestPath, param, () =>
                {
                    isDownloading = false;
                }, () =>
                {
                    // エラー時のハンドラ
                    isSuccess = false;
                    isDownloading = false;
                });
            }
            else
            {
                isDownloading = false;
            }

            while (isDownloading)
            {
                yield return null;
            }

            // ダウンロード完了
            if (isSuccess)
            {
                bool isDeserialize = true;
                try
                {
                    // ダウンロードしたマニフェストファイルをデシリアライズする
                    byte[] manifestBytes = File.ReadAllBytes(manifestPath);

                    // An override manifest for this package replaces the download and is read as
                    // plain text. Otherwise the download is AES-256 decrypted with the master key
                    // and this manifest's key and its BOM removed; with export on, that text is
                    // written to the override path.
                    string text = string.Empty;

                    // マニフェストがオーバーライドされているか調べる
                    if (DebugManager.Instance.IsOverridable(LoadedDramaData.PackageName, "manifest.xml"))
                    {
                        // オーバーライドされたマニフェストを読み込む
                        text = File.ReadAllText(DebugManager.Instance.getOverridablePath(LoadedDramaData.PackageName, "manifest.xml"));
                    }
                    else
                    {
                        // ダウンロードしたマニフェストファイルを読み込む
                        manifestBytes = Crypt.DecryptAES(manifestBytes, Crypt.MasterKey, data.encryption_key, Crypt.CRYPT_TYPE.AES_256);
                        text = FileUtil.GetTextWithoutBOM(manifestBytes);

                        // エクスポートが有効か
                        if (DebugManager.Instance.ExportCurrentDrama)
                        {
                            string path = DebugManager.Instance.getOverridablePath(LoadedDramaData.PackageName, "manifest.xml");

                            FileUtil.CreateDirectoryIfNotExist(path);
                            File.WriteAllText(path, text);
                        }
                    }

                    // The parsed manifest becomes the engine's manifest used by every later
                    // lookup.
                    engine.Manifest = XmlUtil.DeserializeXml<QuavoToManifest>(text);
                }
                catch (Exception)
                {
                    // エラーの場合はマニフェストを消しておく
                    isDeserialize = false;
                    // On any read, decrypt or parse error the cached file is deleted, so the next
                    // attempt downloads it again instead of reusing it.
                    FileIOManager.Instance.Delete(manifestPath);
                }

                if (isDeserialize)
                {
                    yield return null;
                }
                else
                {
                    yield return "failed";
                }
            }
            else
            {
                yield return "failed";
            }
        }

        private IEnumerator DownloadAssetManifests(List<AssetManifest> assetList)
        {
            // The progress bar is set to 0 here and to 1 after every download succeeds.
            GameUIManager.Instance.Loading.Progress(0f);

            // Duplicate hashes are collapsed, so two assets sharing a file are requested and
            // counted once.
            HashSet<string> hashList = new HashSet<string>();

            foreach (AssetManifest asset in assetList)
            {
                hashList.Add(asset.Hash);
            }

            bool isRequesting = true;
            bool isSuccess = false;

            int dramaId = LoadedDramaData.DramaId;
            string packageName = LoadedDramaData.PackageName;

            // The server is asked for download details of these hashes; the reply is then read
            // from MasterDataManager.
            ApiManager.Instance.RequestDramaResource(dramaId, packageName, hashList.ToList(), () =>
            {
                isSuccess = true;
                isRequesting = false;
            }, () =>
            {
                isRequesting = false;
            });

            while (isRequesting)
            {
                yield return null;
            }

            if (!isSuccess)
            {
                yield return "failed";
                yield break;
            }


            int total = hashList.Count;
            int cnt = 0;

            // The reply must list exactly one resource per unique hash; any other count fails
            // before a download begins.
            if (MasterDataManager.Instance.DramaResourceResponseData.resources.Count != hashList.Count)
            {
                yield return "failed";
                yield break;
            }

            List<DramaResourceMasterData> resources = MasterDataManager.Instance.DramaResourceResponseData.resources;

            // All downloads start at once, and each success raises the progress bar, e.g. 3 of 4
            // done shows 0.75.
            foreach (DramaResourceMasterData resource in resources)
            {
                // Files are saved under the package name taken from the drama master data.
                string path = ToDramaAssetPath(resource.Hash, LoadedDramaData.PackageName);
                Dictionary<string, object> param = new Dictionary<string, object>();

                param.Add("s3_encryption_key", resource.EncryptionKey);
                param.Add("retry", 3);

                DownloadManager.Instance.DownloadAsset(resource.Url, path, param, () =>
                {
                    cnt++;

                    float progress = (float)cnt / (float)total;

                    GameUIManager.Instance.Loading.Progress(progress);
                }, () =>
                {
                    isSuccess = false;
                });
            }


            // Waits until every download has succeeded, or stops waiting at the first failure.
            while (total != cnt && isSuccess)
            {
                yield return null;
            }

            if (!isSuccess)
            {
                yield return "failed";
                yield break;
            }

            GameUIManager.Instance.Loading.Progress(1f);

            yield return null;
        }

        public void JumpCommand(int commandId)
        {
            // Ignored when no thread is running.
            if (ActiveThread != null)
            {
                ActiveThread.Jump(commandId);
            }
        }

        private IEnumerator FadeAnimation()
        {
            // Without a game UI or fade screen this ends after one frame without calling Run.
            if (!GameUIManager.IsInstantiated() || GameUIManager.Instance.FadeScreen == null)
            {
                yield return null;
                yield break;
            }

            // Fades to black over 0.5 seconds, then hides the loading screen behind the black.
            yield return GameUIManager.Instance.FadeScreen.FadeTask(FadeScreenUI.FADE_TYPE.OUT, 0.5f, FadeScreenUI.FADE_COLOR.BLACK);

            if (GameUIManager.Instance.Loading != null)
            {
                GameUIManager.Instance.Loading.Hide();
            }

            float duration = 0f;

            // 準備完了か最大スリープ時間超過を待つ
            while (!activeThread.IsReadyToPlay)
            {
                // Once more than 5 seconds of frame time have accumulated it stops waiting, then
                // fades in and runs the thread even if it is not ready.
                if (duration > maxFadeDuration)
                {

                    break;
                }
                duration += Time.deltaTime;
                yield return null;
            }

            yield return GameUIManager.Instance.FadeScreen.FadeTask(FadeScreenUI.FADE_TYPE.IN, 0.5f);

            // Run is the last step, so the thread starts only after the fade-in finishes.
            activeThread.Run();
        }

        private bool IsEndEpisode()
        {
            // The episode has ended when its chapter list has no chapter numbered one above the
            // current. With chapters 1 to 3, chapter 3 returns true and chapter 2 false; an
            // episode id missing from the manifest also returns true.
            foreach (EpisodeManifest ep in engine.Manifest.Episodes)
            {
                if (ep.EpisodeId == LoadedSaveData.StoryId)
                {
                    foreach (ChapterManifest chapter in ep.Chapters)
                    {
                        if (chapter.ChapterId == LoadedSaveData.ChapterId + 1)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public void Stop()
        {
            // Destroys the thread object if present, then resets scene state and clears all game
            // objects.
            if (ActiveThread)
            {
                Destroy(ActiveThread.gameObject);
                activeThread = null;
            }

            GameManager.Instance.InitAllGameObjects();
        }

        public void EndChapter()
        {
            // The thread is removed first, so a repeated call after a failed request skips this
            // step.
            if (activeThread != null)
            {
                Destroy(activeThread.gameObject);
                activeThread = null;
            }

            // In editor mode the editor is told the drama finished and the game stops, with no
            // analytics, save write or server call.
            if (EditorInteractManager.IsInEditorMode())
            {
                EditorInteractManager.OnDramaFinish();
                Stop();

                return;
            }

            // プロローグ終了時
            if (LoadedDramaData.PrologueEpisodeId == LoadedSaveData.EpisodeId)
            {
                FirebaseManager.LogFirstChapterEnd();
            }
            else
            {
                FirebaseManager.LogChapterEnd(LoadedSaveData.ChapterId);
            }


            // Records the chapter as the save's Point and writes it to disk before any server
            // call.
            ReachChapterEnd();

            string message = string.Empty;

            // 最終チャプターの場合エピソードエンドメッセージ
            if (IsEndEpisode())
            {
                // プロローグ読了時
                if (LoadedDramaData.PrologueEpisodeId == LoadedSaveData.EpisodeId && LoadedDramaData.EpisodeList.Count > 1)
                {
                    // Prologue end with more than one episode: after the story-end request
                    // succeeds the server story is reset, then a message leads to episode
                    // selection if a type-1 episode exists, else to EndGame. If the reset fails,
                    // the same choice is made without the message.
                    Action apiSuccess = () =>
                    {
                        // プロローグを最初からへの更新処理を行う
                        ApiManager.Instance.RequestUserStoryReset(LoadedSaveData, () =>
                        {
                            // プロローグ用のメッセージを表示する
                            message = SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("PROLOGUE_END_MESSAGE");
                            GameUIManager.Instance.OpenPopupConfirm(null, message, () =>
                            {
                                // 本編エピソードが存在するか
                                if (LoadedDramaData.EpisodeList.Any(ep => ep.EpisodeTypeId == 1))
                                {
                                    GameUIManager.ShowModal(ModalName.MODAL_EPISODE_SELECT, null, (param) =>
                                    {

                                    });
                                }
                                else
                                {
                                    GameManager.Instance.EndGame();
                                }
                            });
                        }, () =>
                        {
                            // 本編エピソードが存在するか
                            if (LoadedDramaData.EpisodeList.Any(ep => ep.EpisodeTypeId == 1))
                            {
                                GameUIManager.ShowModal(ModalName.MODAL_EPISODE_SELECT, null, (param) =>
                                {

                                });
                            }
                            else
                            {
                                GameManager.Instance.EndGame();
                            }
                        });
                    };

                    // If the story-end request fails, EndChapter runs again, repeating the
                    // logging, save write and request.
                    ApiManager.Instance.RequestStoryEnd(LoadedSaveData.DramaId, LoadedSaveData.EpisodeId, LoadedSaveData.ChapterId, apiSuccess, () =>
                    {
                        EndChapter();
                    });
                }
                else
                {
                    // Last chapter of any other episode: the review modal, when
                    // ModalReview.IsOpenPopup is true, or a chapter-end message comes before
                    // EndGame.
                    Action apiSuccess = () =>
                    {
                        if (ModalReview.IsOpenPopup())
                        {
                            GameUIManager.ShowModal(ModalName.MODAL_REVIEW, null, (param) =>
                            {
                                GameManager.Instance.EndGame();
                            });
                        }
                        else
                        {
                            message = SingletonMonoBehaviour<MasterDataManager>.Instance.I18N("CHAPTER_END_MESSAGE");

                            GameUIManager.Instance.OpenPopupConfirm(null, message, () =>
                            {
                                GameManager.Instance.EndGame();
                            });
                        }
                    };

                    ApiManager.Instance.RequestStoryEnd(LoadedSaveData.DramaId, LoadedSaveData.EpisodeId, LoadedSaveData.ChapterId, apiSuccess, () =>
                    {
                        EndChapter();
                    });
                }
            }
            else
            {
                // Not the last chapter: sound stops at once and the game ends after the server
                // accepts the story end, with no message.
                SoundManager.Instance.StopAll();

                // 投げたら戻る
                ApiManager.Instance.RequestStoryEnd(LoadedSaveData.DramaId, LoadedSaveData.EpisodeId, LoadedSaveData.ChapterId, () =>
                {
                    GameManager.Instance.EndGame();
                }, () =>
                {
                    EndChapter();
                });
            }
        }

        public void EndGame()
        {
            if (EditorInteractManager.IsInEditorMode())
            {
                // In editor mode the game just stops, with no save upload or scene change.
                Stop();

                return;
            }

            UserSaveData save = LoadedSaveData;

            // 無料エピソードは保存されないので
            if (GameManager.Instance.ExistsSaveData(LoadedDramaData.DramaId, save.EpisodeId, 1) == false)
            {
                // With no slot-1 save on disk, nothing is sent to the server and the player goes
                // straight home.
                BackToHome();
                return;
            }

            GNUIBase loading = GlobalSceneManager.ShowLoading();

            // Home is reached whether the save upload succeeds or fails, and the loading screen is
            // hidden in both cases.
            ApiManager.Instance.RequestSaveUserData(save, LoadedDramaSaveData, () =>
            {
                loading.Hide();
                BackToHome();
            }, () =>
            {
                loading.Hide();
                BackToHome();
            });
        }

        private void BackToHome()
        {
            // コンテンツ編集者向けモードの場合の処理分岐
            if (EditorInteractManager.IsInEditorMode())
            {
                Stop();
                return;
            }

            // Game objects are cleared before the scene switch.
            InitAllGameObjects();

            // After a chapter end the persisted in-game flag stays set; only an exit before the
            // end clears it.
            if (LoadedSaveData.IsReachChapterEnd == false)
            {
                SetOutGameFlg();
            }

            // ゲームシーン用UIを非表示にする
            if (GameUIManager.IsInstantiated())
            {
                GameUIManager.Instance.Activate(false);
            }

            // 履歴に表示する情報を取得したドラマに詰める
            MasterDataManager.Instance.PutTopToQuavoTo(LoadedSaveData.DramaId);

            // After the main scene loads the drama page opens, with the episode page on top unless
            // the finished episode is the prologue.
            GlobalSceneManager.LoadMainScene(() =>
            {
                // 終了したドラマへの遷移
                UIManager.OpenDramaPage(LoadedSaveData.DramaId);

                // プロローグ終了時はドラマページのみの表示。
                // それ以外はドラマページにエピソードページを重ねた画面
                if (LoadedDramaData.PrologueEpisodeId != LoadedSaveData.EpisodeId)
                {
                    // そのドラマのエピソードのページに遷移
                    UIManager.OpenEpisodePage(LoadedSaveData.EpisodeId);
                }
            }
            );
        }

        public void InitAllGameObjects()
        {
            // ゲーム画面のReset
            SceneStateManager.ResetState();
            // Scene state is reset and applied with the current engine before Clear nulls the
            // engine field, so this order matters.
            SceneStateManager.ApplyState(this.engine);
            SceneStateManager.Init();
            SoundManager.Instance.StopAll();

            // アクティブなオブジェクトの全破壊
            GameManager.Instance.Clear();
            if (GameUIManager.IsInstantiated())
            {
                GameUIManager.Instance.Clear();
            }

            if (UIManager.IsInstantiated())
            {
                // メインシーンのEventSystem無効化を解除
                UIManager.Instance.ResumeActiveWindow();
            }

            // Shared texture and audio caches are dropped before Unity unloads unused assets, so
            // the unload can release them if nothing else holds them.
            SharedResources<Texture2D>.ClearAll();
            SharedResources<AudioClip>.ClearAll();
            Resources.UnloadUnusedAssets();
        }

        public void Pause()
        {
            if (ActiveThread != null)
            {
                ActiveThread.Pause();
            }

        }

        public void Next()
        {
            if (ActiveThread != null)
            {
                // 自動モードはオフにしてUIも切り替える
                ActiveThread.StopAuto();
                ActiveThread.Next();
            }
        }

        public void AutoStop()
        {
            if (ActiveThread != null)
            {
                ActiveThread.StopAuto();
            }
        }

        public void Auto()
        {
            if (ActiveThread != null)
            {
                ActiveThread.StartAuto();
            }
        }

        void Update()
        {

            // Polls the resolved orientation every frame; the rotation callback fires only on a
            // change and only while in game.
            DeviceOrientation orientation = getOrientation();

            if (m_orientation != orientation)
            {
                m_orientation = orientation; // 方向を記録

                if (IsInGame && m_deviceRotateCB != null)
                {
                    m_deviceRotateCB();
                }
            }
        }

        /// <summary>
        /// nameをプレイヤー名に置き換えた文字列を生成する
        /// </summary>
        public static string ReplacePlayerName(string text)
        {
            // Both "[name]" and "[namae]" become the player name: the first is rewritten to the
            // second, then every "[namae]" is replaced. "Hi [name]" with nickname Sam gives "Hi
            // Sam", and null text returns null.
            return text?.Replace("[name]", "[namae]")
                .Replace("[namae]", GameManager.Instance.PlayerName);
        }

        /// <summary>
        /// リモート上のユーザーセーブデータを更新する
        /// </summary>
        public void UpdateRemoteUserData()
        {
            // Nothing is sent in editor mode or before both records are loaded.
            if (EditorInteractManager.IsInEditorMode())
            {
                return;
            }

            if (LoadedSaveData != null && LoadedDramaSaveData != null)
            {
                ApiManager.Instance.RequestSaveUserData(LoadedSaveData, LoadedDramaSaveData);
            }
        }

        private void ReachChapterEnd()
        {
            // Point takes the current chapter number, e.g. finishing chapter 2 sets Point to 2.
            LoadedSaveData.Point = LoadedSaveData.ChapterId;

            WriteData(LoadedSaveData);
        }

        public void AutoSave()
        {
            if (EditorInteractManager.IsInEditorMode())
            {
                return;
            }

            // Only engine version 1 saves: the thread's current command id becomes the resume
            // position written to disk.
            if (int.Parse(engine.Manifest.Engine.Version) == 1)
            {
                LoadedSaveData.CommandId = activeThread.CommandId;
                WriteData(LoadedSaveData);
            }
        }

        // ゲーム中にUIを出して欲しい時にはこの参照をとるようにする。
        public bool IsPortrait
        {
            get
            {
                DeviceOrientation orientation = getOrientation();
                // Both portrait directions count as portrait; flat or unknown readings are
                // resolved by getOrientation.
                if (orientation == DeviceOrientation.Portrait || orientation == DeviceOrientation.PortraitUpsideDown)
                {
                    return true;
                }

                return false;
            }
        }

        private DeviceOrientation getOrientation()
        {
            var tmpDI = Input.deviceOrientation;

            // めったに使われないパターンは弾く
            if (tmpDI == DeviceOrientation.Unknown || tmpDI == DeviceOrientation.FaceDown || tmpDI == DeviceOrientation.FaceUp)
            {
                // tmpDI変数の中身はScreen.widthとScreen.heightから推測する 横長ならLandscapeLeftで縦長ならPortrait
                if (Screen.width < Screen.height)
                {
                    // Unknown, face-up and face-down readings are replaced by the screen's shape:
                    // 1080 by 1920 gives Portrait, while 1920 by 1080 or a square screen gives
                    // LandscapeLeft.
                    tmpDI = DeviceOrientation.Portrait;
                }
                else
                {
                    tmpDI = DeviceOrientation.LandscapeLeft;
                }

            }

            return tmpDI;
        }

        public static void FixLandScape()
        {
            // Locks the screen to landscape while allowing rotation between the two landscape
            // sides only.
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToLandscapeLeft = true;
        }

        public static void FixPortrait()
        {
            // Locks the screen to portrait while allowing rotation between upright and upside-down
            // only.
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToLandscapeLeft = false;
        }

        /// <summary>
        /// Folder names under the persistent data path: the root for user saves, then the folders
        /// for episode saves, drama saves and backups.
        /// </summary>
        private const string USER_SAVE_DATA_ROOT = "data";
        private const string USER_EPISODE_SAVE_DATA_DIRECTORY = "ep";
        private const string USER_DRAMA_SAVE_DATA_DIRECTORY = "dm";
        private const string USER_SAVE_BACKUP_DIRECTORY = "bk";

        /// <summary>
        /// Folder names under the temporary cache path for downloaded assets and manifests, each
        /// split further by package name.
        /// </summary>
        private const string DRAMA_ASSET_DIRECTORY = "assets";
        private const string DRAMA_MANIFEST_DIRECTORY = "manifests";

        public static string ToBackupPath(int dramaId, int episodeId, int chapterId, int slot)
        {
            // One backup per chapter and slot inside the episode's backup folder: drama 12,
            // episode 3, chapter 2, slot 1 gives the segments data, bk, 12, 3, 2, 1.
            return FileUtil.CombinePath(
                ToBackupDirectory(dramaId, episodeId),
                chapterId.ToString(),
                slot.ToString()
            );
        }

        public static string ToBackupDirectory(int dramaId, int episodeId)
        {
            return FileUtil.CombinePath(
                FileIOManager.PersistentDataPath,
                USER_SAVE_DATA_ROOT,
                USER_SAVE_BACKUP_DIRECTORY,
                dramaId.ToString(),
                episodeId.ToString()
            );
        }

        public static string ToSaveDataPath(int dramaId, int episodeId, int slot)
        {
            // Episode save path: drama 12, episode 3, slot 1 gives data, ep, 12, 3, 1 under the
            // persistent data path.
            return FileUtil.CombinePath(
                FileIOManager.PersistentDataPath,
                USER_SAVE_DATA_ROOT,
                USER_EPISODE_SAVE_DATA_DIRECTORY,
                dramaId.ToString(),
                episodeId.ToString(),
                slot.ToString()
            );
        }

        public static string ToDramaSaveDataPath(int dramaId)
        {
            // One drama save per drama: data, dm, then the drama id.
            return FileUtil.CombinePath(
                FileIOManager.PersistentDataPath,
                USER_SAVE_DATA_ROOT,
                USER_DRAMA_SAVE_DATA_DIRECTORY,
                dramaId.ToString()
            );
        }

        public bool ExistsBackupData(int dramaId, int episodeId, int chapterId, int slot)
        {
            // A backup counts as existing only when it reads successfully.
            string path = ToBackupPath(dramaId, episodeId, chapterId, slot);
            UserSaveData data = new UserSaveData(path);

            if (ReadData(data))
            {
                return true;
            }

            return false;
        }

        public void WriteBackupData(UserSaveData data)
        {
            // Written to the backup path built from the record's own ids and slot.
            FileIOManager.Instance.WriteBinary(ToBackupPath(data.DramaId, data.EpisodeId, data.ChapterId, data.SaveSlot), data.Write);
        }

        public bool CopyBackupToSaveIfExists(int dramaId, int episodeId, int chapterId, int slot)
        {
            string path = ToBackupPath(dramaId, episodeId, chapterId, slot);
            UserSaveData data = new UserSaveData(path);

            if (ReadData(data))
            {
                // The backup is copied only when its stored drama, episode, chapter and slot all
                // equal the requested ones; the record is pointed at the save path and written
                // there, and the backup file stays.
                if (data.DramaId == dramaId && data.EpisodeId == episodeId && data.ChapterId == chapterId && data.SaveSlot == slot)
                {
                    string savePath = ToSaveDataPath(dramaId, episodeId, slot);
                    data.Path = savePath;

                    WriteData(data);

                    return true;
                }
            }

            return false;
        }

        public void DeleteBackupData(int dramaId, int episodeId, int slot)
        {
            // A missing backup folder is a no-op; otherwise every chapter folder inside it is
            // deleted, then the folder itself.
            string dirPath = ToBackupDirectory(dramaId, episodeId);

            if (!Directory.Exists(dirPath))
            {
                return;
            }

            // サブファイルは全部消す
            string[] subDirs = Directory.GetDirectories(dirPath);

            foreach (string subDir in subDirs)
            {
                FileUtil.Delete(subDir);
            }

            // ディレクトリ削除
            Directory.Delete(dirPath);
        }

        public void DeleteBackupData(int dramaId, int episodeId, int chapterId, int slot)
        {
            // Deletes the backup file for one chapter and slot if it exists.
            string path = ToBackupPath(dramaId, episodeId, chapterId, slot);

            if (SingletonMonoBehaviour<FileIOManager>.Instance.Exists(path))
            {
                File.Delete(path);
            }
        }

        public bool WriteData(IBinaryIOItem data)
        {
            // Records are built with their own path, so reading and writing take only the record.
            return SingletonMonoBehaviour<FileIOManager>.Instance.WriteBinary(data);
        }

        public bool ReadData(IBinaryIOItem data)
        {
            return SingletonMonoBehaviour<FileIOManager>.Instance.ReadBinary(data);
        }

        public bool ExistsSaveData(int dramaId, int episodeId, int slot = 1)
        {
            // True only when the file exists and also reads successfully.
            string path = ToSaveDataPath(dramaId, episodeId, slot);

            if (SingletonMonoBehaviour<FileIOManager>.Instance.Exists(path))
            {
                UserSaveData data = new UserSaveData(path);

                return ReadData(data);
            }


            return false;
        }

        public UserDramaSaveData LoadDramaSaveData(int dramaId)
        {
            string path = ToDramaSaveDataPath(dramaId);

            UserDramaSaveData data = new UserDramaSaveData(path);

            // Returns null when the drama save cannot be read.
            if (ReadData(data))
            {
                return data;
            }

            return null;
        }


        public UserDramaSaveData LoadDramaSaveDataCreateIfMissing(int dramaId)
        {
            string path = ToDramaSaveDataPath(dramaId);

            UserDramaSaveData data = new UserDramaSaveData(path);

            // An unreadable drama save becomes a fresh record carrying only the drama id, so
            // callers always get an object.
            if (!ReadData(data))
            {
                data.DramaId = dramaId;
            }

            return data;
        }

        public void DeleteDramaSaveData(int dramaId)
        {
            string path = ToDramaSaveDataPath(dramaId);

            if (SingletonMonoBehaviour<FileIOManager>.Instance.Exists(path))
            {
                File.Delete(path);
            }
        }

        public UserSaveData LoadSaveData(int dramaId, int episodeId, int slot = 1)
        {
            string path = ToSaveDataPath(dramaId, episodeId, slot);

            UserSaveData data = new UserSaveData(path);

            // Returns null when the save cannot be read.
            if (ReadData(data))
            {
                return data;
            }

            return null;
        }



        public UserSaveData LoadSaveDataCreateIfMissing(int dramaId, int episodeId, int slot)
        {
            string path = ToSaveDataPath(dramaId, episodeId, slot);

            UserSaveData data = new UserSaveData(path);

            // An unreadable save becomes a fresh record with the given drama and episode ids and
            // slot 1; nothing is written to disk here.
            if (!ReadData(data))
            {
                data.DramaId = dramaId;
                data.EpisodeId = episodeId;
                data.SaveSlot = 1;
            }

            return data;
        }

        public void DeleteSaveData(int dramaId, int episodeId, int slot)
        {
            string path = ToSaveDataPath(dramaId, episodeId, slot);

            if (SingletonMonoBehaviour<FileIOManager>.Instance.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 指定したファイル名アセットの保存場所を返却する
        /// </summary>
        public static string ToDramaAssetPath(string fileName)
        {
            // Takes the package name from the engine's current manifest, so it needs a loaded
            // manifest; the two-argument overload takes the package explicitly.
            return FileUtil.CombinePath(FileIOManager.TemporaryCachePath, DRAMA_ASSET_DIRECTORY, SingletonMonoBehaviour<GameManager>.Instance.Engine.Manifest.PackageName, fileName);
        }

        /// <summary>
        /// 指定したファイル名アセットの保存場所を返却する
        /// </summary>
        public static string ToDramaAssetPath(string fileName, string packageName)
        {
            return FileUtil.CombinePath(FileIOManager.TemporaryCachePath, DRAMA_ASSET_DIRECTORY, packageName, fileName);
        }

        /// <summary>
        /// ドラマのマニフェストファイルの保存場所を返却する
        /// </summary>
        public string GetDramaManifestPath(string packageName, string hash)
        {
            return FileUtil.CombinePath(FileIOManager.TemporaryCachePath, DRAMA_MANIFEST_DIRECTORY, packageName, hash);
        }

        /// <summary>
        /// アセットがあるかを調べる
        /// </summary>
        public static bool ExistAssets(string packageName)
        {
            // Builds an asset path for the name "tmp" only to take its folder, the package's asset
            // folder.
            string path = ToDramaAssetPath("tmp", packageName);
            string dirPath = FileUtil.GetDirectoryPath(path);

            return Directory.Exists(dirPath);
        }

        /// <summary>
        /// アセットを削除する
        /// </summary>
        public static void DeleteAssets(string packageName)
        {
            string path = ToDramaAssetPath("tmp", packageName);
            string dirPath = FileUtil.GetDirectoryPath(path);

            // Deletes that whole package asset folder.
            FileUtil.Delete(dirPath);
        }

        /// <summary>
        /// エンジンバージョン１の開始時
        /// </summary>
        private IEnumerator StartGameV1(AssetManifest asset)
        {
            bool isSuccess = true;

            try
            {
                // オーバーライドの前に、ダウンロードアセットをコピーする。
                // エクスポート機能が有効か
                if (DebugManager.Instance.ExportCurrentDrama)
                {
                    // With export on, each downloaded asset not already overridden is copied to
                    // its override path before RefreshOverride, so the export holds the overrides
                    // plus the downloads.
                    List<AssetManifest> assetList = engine.Manifest.GetAssets();
                    // アセットファイルをパスへコピーする
                    foreach (AssetManifest asset_ in assetList)
                    {
                        string dlFile = ToDramaAssetPath(asset_.Hash, LoadedDramaData.PackageName);
                        if (File.Exists(dlFile))
                        {
                            // すでに、オーバーライドされてたら、パスを指定しない
                            if (!DebugManager.Instance.IsOverridable(LoadedDramaData.PackageName, asset_.Path))
                            {
                                // 最終的にオーバーライドされた、ファイルをエクスポートさせる
                                string path = DebugManager.Instance.getOverridablePath(LoadedDramaData.PackageName, asset_.Path);
                                FileUtil.CreateDirectoryIfNotExist(path);
                                // File.Copy without overwrite throws when the target exists; that
                                // exception, like any other here, becomes "failed".
                                File.Copy(dlFile, path);

                            }
                        }
                    }

                }

                // エクスポートされたファイル群を取得する
                DebugManager.Instance.RefreshOverride(LoadedDramaData.PackageName);

                // The script is loaded after the override refresh, so an override file for its
                // path wins over the download.
                string text = ResourcesProvider.LoadText(asset.Path);

                StartGameV1(text, asset.Hash);
            }
            catch (Exception)
            {
                isSuccess = false;
            }

            if (!isSuccess)
            {
                yield return "failed";
            }
        }

        /// <summary>
        /// エンジンバージョン１のスタート
        /// </summary>
        private void StartGameV1(string text, string hash)
        {
            // The saved command id is both the thread's initial position and the command it loads.
            int start = LoadedSaveData.CommandId;

            // ゲームエンジンに介入するコンポーネント追加
            activeThread = Engine.transform.AddChildGameObjectComponent<V1.CommandThreadV1>(hash);

            activeThread.Init(Engine, text, start);

            activeThread.Load(start);

            // The thread is not run here; FadeAnimation runs it after the fade, once it is ready
            // or the wait times out.
            StartCoroutine(FadeAnimation());
        }


        /// <summary>
        /// ゲームで使うリソースローダー
        /// </summary>
        private class GameResProvider : ResourcesProvider, ResourceMeta.Provider
        {
            /// <summary>
            /// Asset pack headers keyed by requested name. LoadDataImplementation fills them and
            /// GetMeta reads them, so meta exists only after the data has been loaded once.
            /// </summary>
            private Dictionary<string, AssetPack.Header> m_headers = new Dictionary<string, AssetPack.Header>();

            protected override byte[] LoadDataImplementation(string name)
            {
                if (string.IsNullOrEmpty(name))
                    return null;

                string path;
                // A name found in the engine manifest resolves to its cached file by hash; any
                // other name is used as a file path.
                AssetManifest asset = (GameManager.Instance.Engine != null) ? GameManager.Instance.Engine.Manifest.GetAsset(name) : null;
                if (asset != null)
                {
                    path = GameManager.ToDramaAssetPath(asset.Hash);
                    if (string.IsNullOrEmpty(path))
                        return null;
                    // The cached download must exist even when an override is used, since this
                    // check runs before the override lookup.
                    if (!File.Exists(path))
                    {
                        return null;
                    }
                    // オーバーライド済みのファイルを読む
                    if (DebugManager.Instance.IsOverridable(GameManager.Instance.LoadedDramaData.PackageName, asset.Path))
                    {
                        path = DebugManager.Instance.getOverridablePath(GameManager.Instance.LoadedDramaData.PackageName, asset.Path);
                    }
                }
                else
                {
                    path = name;
                }

                if (!File.Exists(path))
                {
                    return null;
                }

                byte[] buffer = File.ReadAllBytes(path);
                if (buffer == null)
                    return null;

                AssetPack assetPack = new AssetPack();
                // Bytes that do not open as an asset pack are returned as read; for a pack the
                // header is stored under the name and only its payload is returned.
                if (!assetPack.Open(buffer))
                    return buffer;

                // ヘッダを取っておく
                m_headers[name] = assetPack.ReadHeader();

                return assetPack.ReadData();
            }

            public ResourceMeta GetMeta(string name)
            {
                AssetPack.Header header;
                // Null when the name was never loaded as a pack or its header has no meta.
                if (m_headers.TryGetValue(name, out header) && header != null && header.meta != null)
                    return new ResourceMeta(header.meta);
                else
                    return null;
            }
        }
    }
}
