/*
 * Keeps the player's data for the session as a singleton component. Status, local settings and
 * analytics are each loaded from and saved to a file under the usr directory of the persistent
 * data path, alongside in-memory local product counts. Awake loads those files, then the language
 * master for the loaded language, and schedules a reminder. Server responses feed the Response
 * methods, which store bonuses and the episode schedule for the Has and Announce methods to read
 * and clear. A new user status replaces the old one, is saved, and restarts the ticket refill
 * countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MsgPack;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuavoTo
{
	public class UserDataManager : SingletonMonoBehaviour<UserDataManager>
	{
		private const string USER_STATUS_DATA_KEY   = "user_status";
		private const string USER_LOCAL_DATA_KEY    = "user_local";
		private const string USER_ANALYTICS_DATA_KEY = "analytics";
		private const string USER_DATA_DIRECTORY    = "usr";

		private IDictionary<int, int> localProducts { get; set; }
		/// <summary>
		/// Like the other lazily built properties here, the getter never returns null: a missing
		/// value is replaced by a new empty one and stored. Setting null only yields a fresh object
		/// on the next read.
		/// </summary>
		public IDictionary<int, int> LocalProducts {
			get {
				IDictionary<int, int> properLocalProducts = localProducts ?? new Dictionary<int, int>();
				localProducts = properLocalProducts;
				return properLocalProducts;
			}
			set { localProducts = value; }
		}

		/// <summary>
		/// True only when the saved environment pref is "development" and the build is a debug
		/// build, so setting true has no effect in a release build. Setting false stores
		/// "production".
		/// </summary>
		public bool UseDev {
			get {
				return string.Equals(PlayerPrefs.GetString("environment"), "development") && Debug.isDebugBuild;
			}
			set {
				string str = value ? "development" : "production";
				PlayerPrefs.SetString("environment", str);
			}
		}

		private bool isAnalyticsSyncing;
		public bool IsAnalyticsSyncing {
			get { return isAnalyticsSyncing; }
			set { isAnalyticsSyncing = value; }
		}

		private AnalyticsData analytics { get; set; }
		public AnalyticsData Analytics {
			get {
				AnalyticsData properAnalyticsData = analytics ?? new AnalyticsData();
				analytics = properAnalyticsData;
				return properAnalyticsData;
			}
			set { analytics = value; }
		}

		struct BonusAsset
		{
			public int ruby;
			public int ticket;
		}
		BonusAsset loginBonus;
		BonusAsset episodeBonus;

		public struct StoryStatus
		{
			public int ruby;
			public int day;
			public bool available;
			public int nextTimestamp;
		}
		StoryStatus storyStatus;
		/// <summary>
		/// StoryStatus is a struct, so callers receive a copy, and changes to it never reach the
		/// manager.
		/// </summary>
		public StoryStatus UserStoryStatus
		{
			get { return storyStatus; }
		}

		public string AnalyticsDataPath {
			get {
				return FileUtil.CombinePath(
					FileIOManager.PersistentDataPath,
					USER_DATA_DIRECTORY,
					USER_ANALYTICS_DATA_KEY
				);
			}
		}

		private UserLocalData userLocal { get; set; }
		public UserLocalData UserLocal {
			get {
				UserLocalData properUserLocal = userLocal ?? new UserLocalData();
				userLocal = properUserLocal;
				return properUserLocal;
			}
			set { userLocal = value; }
		}

		public string UserLocalDataPath {
			get {
				return FileUtil.CombinePath(
					FileIOManager.PersistentDataPath,
					USER_DATA_DIRECTORY,
					USER_LOCAL_DATA_KEY
				);
			}
		}

		private UserStatusData userStatus { get; set; }
		public UserStatusData UserStatus {
			get {
				UserStatusData properUserStatus = userStatus ?? new UserStatusData();
				userStatus = properUserStatus;
				return properUserStatus;
			}
			set { userStatus = value; }
		}

		public string UserStatusDataPath {
			get {
				return FileUtil.CombinePath(
					FileIOManager.PersistentDataPath,
					USER_DATA_DIRECTORY,
					USER_STATUS_DATA_KEY
				);
			}
		}

		public void Awake()
		{
			// A second instance removes its component before loading anything, so the files and
			// notifications are handled once.
			if (this != Instance) {
				Destroy(this);
				return;
			}

			// User status goes first because its LanguageId selects the I18n master, and that
			// master must be loaded before the I18N lookups below.
			LoadUserStatusData();
			LoadUserLocalData();
			LoadAnalyticsData();
			MasterDataManager.Instance.LoadI18nMaster(UserStatus.LanguageId);

			// Notification id 10002 is cleared and then scheduled again with 604800 seconds (7 ×
			// 24 × 3600), in line with the one-week reminder text.
			NotificationManager.Instance.ClearNotification(10002);
			string title = MasterDataManager.Instance.I18N("REMIND_USER_IN_A_WEEK_TITLE");
			string message = MasterDataManager.Instance.I18N("REMIND_USER_IN_A_WEEK");
			NotificationManager.Instance.Notify(
				message,
				title, 
				604800L,
				10002
			);
		}

		public bool HasLoginBonus()
		{
			return loginBonus.ticket > 0 || loginBonus.ruby > 0;
		}
		public void AnnounceLoginBonus(Action cb = null)
		{
			// Only a ruby bonus produces the modal; a ticket-only bonus is neither shown nor
			// cleared. One ruby uses the singular text, and more use the plural text formatted
			// with the count, e.g. 5 fills {0} with 5.
			if (HasLoginBonus() && loginBonus.ruby > 0) {
				var param = new Dictionary<string, object>();
				param.Add("cbOk", cb);
				param.Add("title", MasterDataManager.Instance.I18N("LOGIN_BONUS_TITLE"));
				if (loginBonus.ruby == 1) {
					param.Add("message", MasterDataManager.Instance.I18N("LOGIN_BONUS_RUBY_MESSAGE"));
				} else {
					param.Add("message", String.Format(MasterDataManager.Instance.I18N("LOGIN_BONUS_RUBIES_MESSAGE"), loginBonus.ruby));
				}

				UIManager.ShowModal(ModalName.MODAL_RUBY_PRIZE, param);

				// Cleared after showing, so a second call shows nothing until a new response
				// arrives.
				loginBonus.ruby = 0;
				loginBonus.ticket = 0;
			}
		}

		public void ResponseEpisodeSchedule(MessagePackObject obj)
		{
			// Defaults are set first, so a response without the "040002" map, or with some keys
			// missing, leaves the story available with zero ruby, day and timestamp.
			storyStatus.available = true;
			storyStatus.ruby = 0;
			storyStatus.day = 0;
			storyStatus.nextTimestamp = 0;

			MessagePackObjectDictionary dict = obj.AsDictionary();

			foreach (var kv in dict) {
				string key = kv.Key.AsString();
				MessagePackObject attr_val = kv.Value;

				if (String.Equals("040002", key)) {
					MessagePackObjectDictionary schedule = attr_val.AsDictionary();
					foreach (KeyValuePair<MessagePackObject, MessagePackObject> pair in schedule) {
						var scheduleKey = pair.Key.AsString();
						var scheduleVal = pair.Value;
						if (String.Equals("available", scheduleKey)) {
							storyStatus.available = scheduleVal.AsBoolean();
						} else if (String.Equals("ruby", scheduleKey)) {
							storyStatus.ruby = scheduleVal.AsInt32();
						} else if (String.Equals("day", scheduleKey)) {
							storyStatus.day = scheduleVal.AsInt32();
						} else if (String.Equals("next_ts", scheduleKey)) {
							storyStatus.nextTimestamp = scheduleVal.AsInt32();
						}
					}
				}
			}
			
		}

		public void ResponseLoginBonus(MessagePackObject obj)
		{
			// Anything but a map is ignored. Inside it, only the "bonus" map is read, and a
			// missing "ticket" or "ruby" key keeps the previous amount.
			if (obj.IsDictionary) {
				MessagePackObjectDictionary dict = obj.AsDictionary();

				foreach (KeyValuePair<MessagePackObject, MessagePackObject> kv in dict) {
					string key = kv.Key.AsString();
					MessagePackObject value = kv.Value;

					if (String.Equals("bonus", key)) {
						dict = value.AsDictionary();
						foreach (KeyValuePair<MessagePackObject, MessagePackObject> bonusKV in dict) {
							if (String.Equals("ticket", bonusKV.Key.AsString())) {
								loginBonus.ticket = bonusKV.Value.AsInt32();
							} else if (String.Equals("ruby", bonusKV.Key.AsString())) {
								loginBonus.ruby = bonusKV.Value.AsInt32();
							}
						}
					}
				}
			}
		}

		public bool HasEpisodeBonus()
		{
			return episodeBonus.ticket > 0 || episodeBonus.ruby > 0;
		}
		public void AnnounceEpisodeBonus(Action cb = null)
		{
			// Same rules as AnnounceLoginBonus, but with the chapter completion texts and shown
			// through GameUIManager instead of UIManager.
			if (HasEpisodeBonus() && episodeBonus.ruby > 0) {
				var param = new Dictionary<string, object>();
				param.Add("cbOk", cb);
				param.Add("title", MasterDataManager.Instance.I18N("CHAPTER_COMPLETE_BONUS_TITLE"));
				if (episodeBonus.ruby == 1) {
					param.Add("message", MasterDataManager.Instance.I18N("CHAPTER_COMPLETE_BONUS_RUBY_MESSAGE"));
				} else {
					param.Add("message", String.Format(MasterDataManager.Instance.I18N("CHAPTER_COMPLETE_BONUS_RUBIES_MESSAGE"), episodeBonus.ruby));
				}

				GameUIManager.ShowModal(ModalName.MODAL_RUBY_PRIZE, param);

				episodeBonus.ruby = 0;
				episodeBonus.ticket = 0;
			}
		}
		public void ResponseEpisodeBonus(MessagePackObject obj)
		{
			if (obj.IsDictionary) {
				MessagePackObjectDictionary dict = obj.AsDictionary();

				foreach (KeyValuePair<MessagePackObject, MessagePackObject> kv in dict) {
					string key = kv.Key.AsString();
					MessagePackObject value = kv.Value;

					if (String.Equals("bonus", key)) {
						dict = value.AsDictionary();
						foreach (KeyValuePair<MessagePackObject, MessagePackObject> bonusKV in dict) {
							if (String.Equals("ticket", bonusKV.Key.AsString())) {
								episodeBonus.ticket = bonusKV.Value.AsInt32();
							} else if (String.Equals("ruby", bonusKV.Key.AsString())) {
								episodeBonus.ruby = bonusKV.Value.AsInt32();
							}
						}
					}
				}
			}
		}

		public void ResponseUserStatusRequest(MessagePackObject value) {
			// Read before the status is replaced, so the difference gives the points gained by
			// this response.
			int prevPoint = Instance.UserStatus.Point;

			Instance.UserStatus = UserStatusData.Unpack(value);
			int pointPrize = Instance.UserStatus.Point - prevPoint;
			// Only a gain shows a modal: 100 points before and 130 after give a message with 30,
			// while a drop or no change shows nothing.
			if (pointPrize > 0) {
				string msg = String.Format(MasterDataManager.Instance.I18N("POINT_GET_COMPLETE"),pointPrize.ToString());
				GlobalSceneManager.ShowConfirmModal(msg,() => {});
			}
			SaveUserStatusData();

			// カウントダウンはこのマネージャの唯一のコルーチンなので、前のものを止めてから始める
			StopAllCoroutines();
			StartCoroutine(GiftTicketCountDownTimer());
		}

		public void LoadAnalyticsData()
		{
			// In editor mode, when no file exists, or when reading it fails, analytics start
			// empty.
			if (
				EditorInteractManager.IsInEditorMode() == false &&
				FileIOManager.Instance.Exists(AnalyticsDataPath)
			) {
				var data = new AnalyticsData();
				if (FileIOManager.Instance.ReadBinary(AnalyticsDataPath, data.Read)) {
					analytics = data;

					string json;
					if (Debug.isDebugBuild && analytics.ToJson(out json)) {
						var byteSize = System.Text.Encoding.UTF8.GetByteCount(json);
						var capacity = analytics.list.Count;
					}

					// Data that fails the size check is discarded and replaced by an empty object.
					if (AnalyticsHelper.ValidateSize(Analytics) == false) {
						analytics = new AnalyticsData();
					}
					return;
				}
			}

			analytics = new AnalyticsData();
		}
		public void SaveAnalyticsData()
		{
			if (
				EditorInteractManager.IsInEditorMode() == false &&
				Analytics != null
			) {
				FileIOManager.Instance.WriteBinary(AnalyticsDataPath, Analytics.Write);

				string json;
				if (Debug.isDebugBuild && Analytics.ToJson(out json)) {
					var byteSize = System.Text.Encoding.UTF8.GetByteCount(json);
					var capacity = Analytics.list.Count;
				}
			}
		}

		public void LoadUserLocalData()
		{
			if (
				EditorInteractManager.IsInEditorMode() == false &&
				FileIOManager.Instance.Exists(UserLocalDataPath)
			) {
				// Local data is stored as JSON text, unlike the binary status and analytics files.
				// JSON that does not parse falls back to a new empty object.
				var json = File.ReadAllText(UserLocalDataPath);
				UserLocalData data;
				if (UserLocalData.FromJson(json, out data)) {
					userLocal = data;

					return;
				}
			}

			userLocal = new UserLocalData();
		}
		public void SaveUserLocalData()
		{
			if (
				EditorInteractManager.IsInEditorMode() == false &&
				UserLocal != null
			) {
				string json = string.Empty;
				// The file is written only if serialization succeeds, so a failed ToJson leaves
				// the previous file in place.
				if (UserLocal.ToJson(out json)) {
					FileUtil.CreateDirectoryIfNotExist(UserLocalDataPath);
					File.WriteAllText(UserLocalDataPath, json);
				}
			}
		}

		private void SaveUserStatusData() {
			FileIOManager.Instance.WriteBinary(UserStatusDataPath, UserStatus.Write);
		}

		public void LoadUserStatusData() {
			// The UserStatus getter supplies an object first, so Read fills either the existing
			// status or a new empty one.
			FileIOManager.Instance.ReadBinary(UserStatusDataPath, UserStatus.Read);
		}

		public int GetLocalProductNum(LocalProductMasterData product)
		{
			if (product == null) {
				return 0;
			}
			// A null product, or one with no entry, counts as 0.
			return LocalProducts.ContainsKey(product.ID) ? LocalProducts[product.ID] : 0;
		}


		public void SetCharacterName(string newName = "")
		{
			// The name is stored locally first, then written to the loaded drama save and sent
			// remotely, and finally SceneStateManager reapplies state for the engine.
			Instance.UserLocal.DefaultName = newName;
			Instance.SaveUserLocalData();

			// Write as dirty and send to server on next commmit
			GameManager.Instance.LoadedDramaSaveData.NickName = newName;
			GameManager.Instance.LoadedDramaSaveData.IsDirty = true;
			GameManager.Instance.WriteData(GameManager.Instance.LoadedDramaSaveData);
			GameManager.Instance.UpdateRemoteUserData();

			SceneStateManager.ReapplyState(GameManager.Instance.Engine);
		}

		public void SetEpisodeSaveDirty(bool isDirty = true)
		{
			GameManager.Instance.LoadedDramaSaveData.IsDirty = isDirty;
		}
		private IEnumerator GiftTicketCountDownTimer() {
			// Without a pending refill timestamp, the coroutine ends at once and no notification
			// is scheduled.
			if (IsRefillingTicket() == false) {
				yield break;
			}

			NotificationManager.Instance.ClearNotification(10001);

			string title = MasterDataManager.Instance.I18N("TICKET_REFILL_TITLE");
			string message = MasterDataManager.Instance.I18N("TICKET_REFILL_MESSAGE");
			// Notification id 10001 is cleared and rescheduled for the remaining seconds of the
			// refill wait.
			NotificationManager.Instance.Notify(message, title, GetTimeTillRefillTicket(), 10001);

			// Polls every half second of real time, so a paused time scale does not stall it. Once
			// the wait reaches zero or below, it asks the server for the refill.
			while (GetTimeTillRefillTicket() > 0) {
				yield return new WaitForSecondsRealtime(0.5f);
			}

			ApiManager.Instance.RequestTicketRefill(null, null);
		}

		public bool IsRefillingTicket() {
			// Any positive timestamp counts as refilling; 0 or less means none is pending.
			return UserStatus.NextTicketTimeStamp > 0;
		}
		public long GetTimeTillRefillTicket() {
			// The fractional part of the epoch seconds is dropped: a timestamp of 1000 at 940.7
			// seconds leaves 1000 - 940 = 60 seconds.
			double seconds = TimeUtil.SecondsSinceEpoch;
			return UserStatus.NextTicketTimeStamp - (long)seconds;
		}
	}
}
