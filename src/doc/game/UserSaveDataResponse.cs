/*
 * Merges the server's save records into the local saves kept by GameManager. Each record under
 * "050005" is matched with the local save for the same drama, episode and slot, which is created
 * if missing. If the chapters differ, the server copy replaces the local one; if they match and
 * the server's CommandId is 0, the local backup is restored. Records under "050014" then copy
 * their nickname into the per-drama local save.
 */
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
            // Key "050005" is read without the presence check that "050014" gets below.
            var saveData = dic.FirstOrDefault(D => D.Key == "050005").Value.AsList().ToList();

            saveData.ForEach(save =>
            {
                var response = UserSaveData.Unpack(save);
                {
                    var localSaveData = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveDataCreateIfMissing(response.DramaId, response.EpisodeId, response.SaveSlot);
                    // Every field is copied from the server when the chapter differs; a record
                    // that matches the local chapter with a server CommandId other than 0 writes
                    // nothing.
                    if (localSaveData.DramaId == response.DramaId && localSaveData.EpisodeId == response.EpisodeId && localSaveData.ChapterId != response.ChapterId)
                    {
                        // ローカルにあるセーブデータとサーバ側のチャプターIDが異なる場合はサーバ側をコピー
                        localSaveData.DramaId = response.DramaId;
                        localSaveData.EpisodeId = response.EpisodeId;
                        localSaveData.StoryId = response.StoryId;
                        localSaveData.ChapterId = response.ChapterId;
                        localSaveData.LanguageId = response.LanguageId;
                        localSaveData.CommandId = response.CommandId;
                        localSaveData.SaveSlot = response.SaveSlot;
                        localSaveData.LastPlayedAt = response.LastPlayedAt;
                        localSaveData.Serial = response.Serial;
                        localSaveData.Version = response.Version;
                        // Point is set one below the chapter, so server ChapterId 5 stores Point
                        // 4.
                        localSaveData.Point = response.ChapterId - 1;
                        SingletonMonoBehaviour<GameManager>.Instance.WriteData(localSaveData);
                        // コピーしたものがオートセーブだったらバックアップもコピーする
                        if (localSaveData.CommandId == 1)
                        {
                            // When the copied save has CommandId 1, it is also written as the
                            // backup.
                            SingletonMonoBehaviour<GameManager>.Instance.WriteBackupData(localSaveData);
                        }
                    }
                    else if (localSaveData.DramaId == response.DramaId && localSaveData.EpisodeId == response.EpisodeId && localSaveData.ChapterId == response.ChapterId && response.CommandId == 0)
                    { 
                        // 要求と一緒だけどコマンドが違う場合（ローカルファイルにオートセーブの可能性があるため、バックアップを戻す）
                        SingletonMonoBehaviour<GameManager>.Instance.CopyBackupToSaveIfExists(response.DramaId, response.EpisodeId, response.ChapterId, response.SaveSlot);
                        // This reloads the save because the backup copy may have replaced the
                        // file, which leaves the object loaded earlier out of date.
                        localSaveData = SingletonMonoBehaviour<GameManager>.Instance.LoadSaveDataCreateIfMissing(response.DramaId, response.EpisodeId, response.SaveSlot);
                        localSaveData.CommandId = 1;
                        localSaveData.Serial = response.Serial;
                        localSaveData.LastPlayedAt = response.LastPlayedAt;
                        localSaveData.Point = response.ChapterId - 1;
                        SingletonMonoBehaviour<GameManager>.Instance.WriteData(localSaveData);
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
