using System;
using System.Linq;
using MsgPack;
using QuavoTo;

namespace QuavoTo
{
    /// <summary>
    /// ユーザセーブデータ取得
    /// </summary>
    public class UserSaveDataResponse : ApiResponse
    {
        public static void Unpack(MessagePackObject obj)
        {
            var dic = obj.AsDictionary();
            var saveData = dic.FirstOrDefault(D => D.Key == "050005").Value.AsList().ToList();

            saveData.ForEach(save =>
            {
                var response = UserSaveData.Unpack(save);
                {
                    var saveData2 = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveDataCreateIfMissing(response.DramaId, response.EpisodeId, response.SaveSlot);
                    if (saveData2.DramaId == response.DramaId && saveData2.EpisodeId == response.EpisodeId && saveData2.ChapterId != response.ChapterId)
                    {
                        // ローカルにあるセーブデータとサーバ側のチャプターIDが異なる場合はサーバ側をコピー
                        saveData2.DramaId = response.DramaId;
                        saveData2.EpisodeId = response.EpisodeId;
                        saveData2.StoryId = response.StoryId;
                        saveData2.ChapterId = response.ChapterId;
                        saveData2.LanguageId = response.LanguageId;
                        saveData2.CommandId = response.CommandId;
                        saveData2.SaveSlot = response.SaveSlot;
                        saveData2.LastPlayedAt = response.LastPlayedAt;
                        saveData2.Serial = response.Serial;
                        saveData2.Version = response.Version;
                        saveData2.Point = response.ChapterId - 1;
                        SingletonMonoBehaviour<GameManager>.Instance.WriteData(saveData2);
                        // コピーしたものがオートセーブだったらバックアップもコピーする
                        if (saveData2.CommandId == 1)
                        {
                            SingletonMonoBehaviour<GameManager>.Instance.WriteBackupData(saveData2);
                        }
                    }
                    else if (saveData2.DramaId == response.DramaId && saveData2.EpisodeId == response.EpisodeId && saveData2.ChapterId == response.ChapterId && response.CommandId == 0)
                    { 
                        // 要求と一緒だけどコマンドが違う場合（ローカルファイルにオートセーブの可能性があるため、バックアップを戻す）
                        SingletonMonoBehaviour<GameManager>.Instance.CopyBackupToSaveIfExists(response.DramaId, response.EpisodeId, response.ChapterId, response.SaveSlot);
                        saveData2 = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveDataCreateIfMissing(response.DramaId, response.EpisodeId, response.SaveSlot);
                        saveData2.CommandId = 1;
                        saveData2.Serial = response.Serial;
                        saveData2.LastPlayedAt = response.LastPlayedAt;
                        saveData2.Point = response.ChapterId - 1;
                        SingletonMonoBehaviour<GameManager>.Instance.WriteData(saveData2);
                    }
                }
            });

            if (dic.Any(D => D.Key == "050014"))
            {
                dic.FirstOrDefault(D => D.Key == "050014").Value.AsList().ToList().ForEach(save =>
                {
                    var response = UserDramaSaveData.Unpack(save);
                    {
                        var dramaSaveData = SingletonMonoBehaviour<GameManager>.Instance.LoadDramaSaveDataCreateIfMissing(response.DramaId);
                        if (dramaSaveData.DramaId == response.DramaId)
                        {
                            dramaSaveData.NickName = response.NickName;
                            SingletonMonoBehaviour<GameManager>.Instance.WriteData(dramaSaveData);
                        }
                    }
                });
            }
        }
    }
}
