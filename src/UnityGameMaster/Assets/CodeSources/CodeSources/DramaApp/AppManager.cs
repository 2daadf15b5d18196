/*
 * Tracks application pause and resume and decides which scene opens first at launch. When the app
 * comes back from a real pause and more than an hour has passed since the last login, it either
 * requests a login again (in game) or reloads the login scene (on the main scene). Commands keyed
 * "drama" or "episode" open UI pages; AddCommand runs them at once if the app has already resumed
 * onto the main scene, otherwise it queues them in the shared commands dictionary. OnSceneLoaded
 * then runs the queue when a main scene loads, keeping only the ones that fail.
 */
namespace QuavoTo
{
    using Facebook.Unity;
    using System.Collections.Generic;
    using UnityEngine;

    public class AppManager : SingletonMonoBehaviour<AppManager>, GlobalSceneResponder
    {
        /// <summary>
        /// 3600s loginAPI再取得
        /// </summary>
        const double refreshDuration = 3600.0;

        /// <summary>
        /// アプリケーションのポーズ中判定
        /// </summary>
        bool pause = false;

        /// <summary>
        /// レジューム中判定
        /// </summary>
        bool resume = false;

        /// <summary>
        /// アプリのポーズからの再開で実行するコマンドのリスト
        /// </summary>
        Dictionary<string, AppCommand> commands = new Dictionary<string, AppCommand>();

        /// <summary>
        /// The SDK init callback activates the app only once initialisation has finished;
        /// registering with GlobalSceneManager is what makes OnSceneLoaded get called, and
        /// OnDestroy removes that registration.
        /// </summary>
        void Start()
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });

            GlobalSceneManager.RegisterResponder(this);
        }

        void OnDestroy()
        {
            GlobalSceneManager.UnregisterResponder(this);
        }

        #region ライフサイクル関連

        /// <summary>
        /// loginApiの再取得が必要かを取得
        /// </summary>
        /// <returns></returns>
        public bool IsNeedLoginRequest()
        {
            // 1時間経過していたら
            double duration = TimeUtil.SecondsSinceEpoch - SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.LastLoginAt;
            // Strictly greater than: with now at 10000 and LastLoginAt at 6400 the gap is exactly
            // 3600 and gives false, while 6000 gives 4000 and true.
            return duration > refreshDuration;
        }

        /// <summary>
        /// Unity passes true when the app goes to the background and false when it returns; in
        /// editor mode nothing runs, so both flags keep their values.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (EditorInteractManager.IsInEditorMode())
            {
                return;
            }

            // pauseCallbackが、resumeの前に呼ばれることがあるので、isPauseのステータスをチェックして抑止する。
            if (pause && !pauseStatus)
            {
                // resume becomes true only on a change from paused to unpaused, so an unpause
                // callback that arrives without a preceding pause does not count as a resume.
                resume = true;
            }

            // Stored after the check above so that the check compares against the previous state.
            pause = pauseStatus;

            if (pauseStatus)
            {
                // ポーズされたらresume判定を無くす。
                resume = false;

                if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
                {
                    // ゲーム中だったら進捗を送信
                    SingletonMonoBehaviour<GameManager>.Instance.UpdateRemoteUserData();
                }
            }
            else
            {
                // resume is not cleared here; it stays true until the next pause, and AddCommand
                // relies on it to decide whether to run a command at once.
                if (resume && IsNeedLoginRequest())
                {
                    // イベントから復帰し、前回のログインから1時間以上経過していた場合、ログイン要求を行う。
                    if (SingletonMonoBehaviour<GameManager>.Instance.IsInGame)
                    {
                        // Both callbacks are null, so neither success nor failure triggers
                        // anything from here.
                        SingletonMonoBehaviour<ApiManager>.Instance.RequestLogin(null, null);
                    }
                    else if (SingletonMonoBehaviour<GlobalSceneManager>.Instance.IsMainScene())
                    {
                        // If the app is neither in game nor on the main scene, nothing happens
                        // even when the hour has passed.
                        GlobalSceneManager.ReloadLoginScene();
                    }
                }
            }
        }

        void OnApplicationQuit()
        {
        }

        /// <summary>
        /// シーンのロード時にイベントを受け取る。(GlobalSceneManager.OnSceneLoadedより呼ばれる)
        /// </summary>
        /// <param name="sceneName"></param>
        public void OnSceneLoaded(string sceneName)
        {
            if (EditorInteractManager.IsInEditorMode())
            {
                return;
            }

            // Loading the game scene does nothing, so queued commands stay in the dictionary until
            // a main scene loads.
            if (string.Equals(sceneName, "GameScene"))
            {
                // ゲームシーンは未対応
            }
            else if (string.Equals(sceneName, "MainScene") || string.Equals(sceneName, "TabletMainScene"))
            {
                // メインシーンがロードされたらポーズ中に実行するはずだったコマンドを実行
                string[] cmds = { "drama", "episode" };
                // Only these two keys are looked up; a queued command under any other key is never
                // run or removed here.
                ExecuteCommands(cmds);
            }
        }

        #endregion 

        /// <summary>
        /// Runs each named command that is queued and removes it only if Execute reports success,
        /// so a command that fails, for example because UIManager is not instantiated yet, stays
        /// queued for the next main scene load.
        /// </summary>
        void ExecuteCommands(string[] list)
        {
            if (list.Length == 0)
            {
                return;
            }

            foreach (string cmd in list)
            {
                if (commands.ContainsKey(cmd))
                {
                    if (Execute(commands[cmd]))
                    {
                        // The loop walks the list array rather than the dictionary, so removing
                        // entries here does not disturb the iteration.
                        commands.Remove(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// 対応するシーンに戻った時に実行するコマンドを追加する。
        /// </summary>
        /// <param name="_command"></param>
        /// <param name="_args"></param>
        public void AddCommand(string _command, Dictionary<string, string> _args)
        {
            // A null or empty command name is ignored.
            if (string.IsNullOrEmpty(_command))
            {
                return;
            }

            // A second command under an existing key is ignored, so the first queued args are
            // kept.
            if (commands.ContainsKey(_command))
            {
                return;
            }

            if (resume)
            {
                // すでにレジュームしていたら
                if (SingletonMonoBehaviour<GlobalSceneManager>.Instance.IsMainScene())
                {
                    // メインシーンにいたらすぐに実行する。
                    string[] cmds = { "drama", "episode" };
                    // If the command is neither "drama" nor "episode", the method returns without
                    // queuing it; if it is one of them and Execute fails, control falls through
                    // and it is queued.
                    if (!System.Linq.Enumerable.Any(cmds, v => string.Equals(v, _command))
                        || Execute(new AppCommand { command = _command, args = _args }))
                    {
                        return;
                    }
                }
            }

            // すぐに実行しなかったコマンドは、メインシーンがロードされた時に実行する
            commands.Add(_command, new AppCommand { command = _command, args = _args });
        }

        /// <summary>
        /// Returns true only when the command name is recognised, every required arg is present and
        /// parses as an int, and UIManager is instantiated; for example args {"id":"12"} on "drama"
        /// open drama page 12, while "12a" or a missing key gives false.
        /// </summary>
        bool Execute(AppCommand cmd)
        {
            if (string.Equals(cmd.command, "drama"))
            {
                int id;
                if (cmd.args.ContainsKey("id")
                    && int.TryParse(cmd.args["id"], out id)
                    && SingletonMonoBehaviour<UIManager>.IsInstantiated())
                {
                    UIManager.OpenDramaPage(id);
                    return true;
                }
            }
            else if (string.Equals(cmd.command, "episode"))
            {
                int dramaId;
                int episodeId;
                if (cmd.args.ContainsKey("drama_id")
                    && cmd.args.ContainsKey("episode_id")
                    && int.TryParse(cmd.args["drama_id"], out dramaId)
                    && int.TryParse(cmd.args["episode_id"], out episodeId)
                    && SingletonMonoBehaviour<UIManager>.IsInstantiated())
                {
                    // The drama page is opened before the episode page.
                    UIManager.OpenDramaPage(dramaId);
                    UIManager.OpenEpisodePage(episodeId);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// アプリが起動した時に最初に開くシーン
        /// </summary>
        public void OpenFirstScene()
        {
            // Pending commands take priority over resuming an unfinished game; loading the main
            // scene leads to OnSceneLoaded, which runs them.
            if (commands.Count > 0)
            {
                // ロード時にコマンドがある場合はメインシーンを開いて実行する
                GlobalSceneManager.LoadMainScene(null);
                return;
            }

            if (SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.InGame)
            {
                // ロード時にゲーム中だった場合はゲームをロードする
                int dramaId = SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.LastPlayedDramaId;
                int episodeId = SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.LastPlayedEpisodeId;

                // Kept as a delegate so it can run either immediately when the drama master data
                // is already present or as the success callback of RequestProductPage.
                System.Action loadAction = delegate
                {
                    var dmd = SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(dramaId);
                    UserSaveData saveData = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveData(dramaId, episodeId, 1);
                    if (saveData != null)
                    {
                        // 再生情報を再度要求する（攻略チャートID不整合対応）
                        SingletonMonoBehaviour<ApiManager>.Instance.RequestEpisodeStart
                            (
                            dramaId,
                            episodeId,
                            saveData.ChapterId,
                            1,
                            () =>
                            {
                                // リクエスト完了であれば、ゲーム途中データを読み込む
                                saveData = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveData(dmd.DramaId, episodeId, 1);
                                // The save data is read again after the request succeeds, so
                                // StartGame receives the data as it stands after the episode start
                                // request.
                                SingletonMonoBehaviour<GameManager>.Instance.StartGame(dmd, saveData, null, null);
                            },
                            () =>
                            {
                                // 失敗したらメインシーンに戻る
                                GlobalSceneManager.LoadMainScene(null);
                                // Every failure path in this method loads the main scene and calls
                                // SetOutGameFlg, so the next launch does not try to resume the
                                // game again.
                                SingletonMonoBehaviour<GameManager>.Instance.SetOutGameFlg();
                            });
                    }
                    else
                    {
                        GlobalSceneManager.LoadMainScene(null);
                        SingletonMonoBehaviour<GameManager>.Instance.SetOutGameFlg();
                    }
                };

                // Without master data for the last played drama, the product page request must
                // come first, and loadAction runs only if it succeeds.
                if (SingletonMonoBehaviour<MasterDataManager>.Instance.GetDramaMasterData(dramaId) != null)
                {
                    loadAction();
                }
                else
                {
                    SingletonMonoBehaviour<ApiManager>.Instance.RequestProductPage(
                        dramaId,
                        loadAction,
                        () =>
                        {
                            GlobalSceneManager.LoadMainScene(null);
                            SingletonMonoBehaviour<GameManager>.Instance.SetOutGameFlg();
                        });

                }
            }
            else
            {
                // その他はメインシーン
                GlobalSceneManager.LoadMainScene(null);
                SingletonMonoBehaviour<GameManager>.Instance.SetOutGameFlg();
            }
        }

        /// <summary>
        /// Pairs a command key with its string arguments; the key is also the dictionary key in
        /// commands.
        /// </summary>
        private class AppCommand
        {
            public string command;
            public Dictionary<string, string> args;
        }


    }

}
