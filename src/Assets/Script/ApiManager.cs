/*
 * Sends the game's server calls as batched MessagePack requests through NetworkManager, to the API
 * endpoint or, in debug builds, a development one. Each Request method fills a request object,
 * sometimes builds extra headers, and passes its packed list to SendRequest. SendRequest adds the
 * advertising ID and any pending analytics batch before posting. On success, the callbacks unpack
 * sections of the shared response into the data singletons and then call the caller's success
 * action. On failure, they only forward to the failure action.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MsgPack;
using System;
using Facebook.Unity;

namespace QuavoTo
{
	/// <summary>
	/// A singleton component: a duplicate instance removes itself in Awake, so only the registered
	/// Instance runs Init and holds the advertising ID.
	/// </summary>
	public class ApiManager : SingletonMonoBehaviour<ApiManager>
	{
		/// <summary>
		/// The advertising ID sent as the X-adid header; while it is empty no header is added. Init
		/// fills it asynchronously when tracking is enabled, and the first successful response
		/// empties it, so it goes out only until one request succeeds.
		/// </summary>
		private string adId = string.Empty;

		/// <summary>
		/// Selects which one of the four timestamp flags UpdateTimeStamp sends as true; the other
		/// three are sent as false.
		/// </summary>
		public enum TimeStampType
		{
			LOGIN,
			TICKET_CONSUMED,
			LOCAL_PURCHASE,
			REMOTE_PURCHASE,
		}

		public void Awake()
		{
			// A second copy destroys only this component, not its GameObject, and returns before
			// Init, so it never starts its own advertising ID lookup.
			if (this != SingletonMonoBehaviour<ApiManager>.Instance)
			{
				Destroy(this);
				return;
			}

			Init();
		}

		public void Init()
		{
			// Reset first so a repeated Init does not keep sending an old ID while the new lookup
			// is pending.
			adId = string.Empty;

			// The callback may arrive after requests have already started; those requests go out
			// without X-adid. If tracking is disabled, adId stays empty and errorMsg is not read.
			Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string errorMsg) => {
				if (trackingEnabled)
				{
					adId = advertisingId;
				}
			});
		}

		/// <summary>
		/// headers may be null, in which case a fresh dictionary is made; otherwise the caller's
		/// dictionary is modified in place. The request list is also modified, since an analytics
		/// entry may be appended to it. Both callbacks capture the same headers object and use the
		/// presence of X-analytics to decide whether to close the analytics sync.
		/// </summary>
		public void SendRequest(IList<MessagePackObject> request, Action<MessagePackObject> cbSuccess = null, Action cbFailed = null, Dictionary<string, string> headers = null)
		{
			if(headers == null) headers = new Dictionary<string, string>();

			// Overwrites any X-adid the caller already set whenever an ID is held.
			if (!String.IsNullOrEmpty(adId)) headers["X-adid"] = adId;

			// Runs only when AnalyticsHelper has data ready. It marks the request with
			// X-analytics, opens a sync, and appends one extra call with id "011002" whose "json"
			// field carries the picked data. Each callback below ends that sync.
			if (AnalyticsHelper.IsPickable())
			{
				headers["X-analytics"] = "1";
				AnalyticsHelper.SyncStart();
				string json = AnalyticsHelper.PickData();
				var analyticsRequest = new MessagePackObjectDictionary();
				analyticsRequest.Add( new MessagePackObject("id"), new MessagePackObject("011002") );
				analyticsRequest.Add( new MessagePackObject("json"), new MessagePackObject(json) );
				request.Add( new MessagePackObject(analyticsRequest) );
			}

			// Wraps the whole list, including any appended analytics call, as one MessagePack
			// array so the server receives every call in a single post.
			var packed = new MessagePackObject(request);
			var apiUrl = "https://api.dramaapp.example/api";
			// The development endpoint is chosen only when both the debug build flag and the
			// user's UseDev setting are true; any other combination keeps the production endpoint.
			if (SingletonMonoBehaviour<DebugManager>.Instance.IsDebugBuild && SingletonMonoBehaviour<UserDataManager>.Instance.UseDev)
			{
				apiUrl = "https://dev-api.dramaapp.example/api";
			}

			SingletonMonoBehaviour<NetworkManager>.Instance.RequestMsgPack(
				apiUrl,
				packed,
				headers,
				response => {
					// The header check tells this callback whether analytics was attached to this
					// particular request; if so, the analytics part of the same response is
					// unpacked before the sync is closed.
					if(headers.ContainsKey("X-analytics"))
					{
						AnalyticsHelper.Unpack(response);
						AnalyticsHelper.SyncEnd();
					}

					// Clearing the ID after a success means later requests omit X-adid unless Init
					// runs again and the lookup succeeds.
					if (!String.IsNullOrEmpty(adId)) adId = string.Empty;

					// Runs after analytics handling, so caller code sees the sync already ended.
					if(cbSuccess != null) cbSuccess(response);
				},
				() => {
					// On failure the sync is closed without any unpacking, because there is no
					// response to read.
					if(headers.ContainsKey("X-analytics"))
					{
						AnalyticsHelper.SyncEnd();
					}

					if(cbFailed != null) cbFailed();
				});
		}
		/// <summary>
		/// X-ignoreError is set for this call. The unpacked result is stored on
		/// MasterDataManager.DramaResourceResponseData before cbSuccess runs, so callers read the
		/// result from there rather than from a callback argument.
		/// </summary>
		public void RequestDramaResource(int dramaId, string packageName, List<string> hashList, Action cbSuccess = null, Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();
			headers["X-ignoreError"] = "1";

			DramaResourceRequest request = new DramaResourceRequest();
			request.drama_id = dramaId;
			request.package_name = packageName;
			request.hash_list = hashList;

			SendRequest(request.packed,
                response => {
                    var responseData = DramaResourceResponse.Unpack(response);
                    SingletonMonoBehaviour<MasterDataManager>.Instance.DramaResourceResponseData = responseData;
                    if (cbSuccess != null) cbSuccess();
                },
                () => {
                    if (cbFailed != null) cbFailed();
                },
                headers
            );
		}
		public void RequestArchivedManifest(int drama_id, int serial, Action cbSuccess = null, Action cbFailed = null)
		{
			ArchivedManifestRequest request = new ArchivedManifestRequest();
			request.drama_id = drama_id;
			request.serial = serial;

			SendRequest(request.packed,
                response => {
                    // The return value is not kept, so any result must come from what Unpack
                    // itself stores.
                    ArchivedManifestResponse.Unpack(response);

                    if (cbSuccess != null) cbSuccess();
                },
                () => {
                    if (cbFailed != null) cbFailed();
                }
            );
		}
		/// <summary>
		/// Sends version-check headers (app version, OS type and X-versionCheck). The success
		/// handler reads local products, user status and save data from one response, in that
		/// order. It then hands the whole response to UserDataManager for the episode schedule
		/// before cbSuccess.
		/// </summary>
		public void RequestEpisodeStart(int dramaId, int episodeId , int chapterId, int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();
			headers["X-appVersion"] = DeviceUtil.GetAppVersion();
			headers["X-osType"] = DeviceUtil.GetOSType();
			headers["X-versionCheck"] = "1";

			EpisodeStartRequest request = new EpisodeStartRequest();
			request.DramaId = dramaId;
			request.EpisodeId = episodeId;
			request.ChapterId = chapterId;
			request.SaveSlot = saveSlot;

			SendRequest(request.packed,
						response => {
							LocalProductsResponse.Unpack(response);
							UserStatusResponse.Unpack(response);
							UserSaveDataResponse.Unpack(response);
							SingletonMonoBehaviour<UserDataManager>.Instance.ResponseEpisodeSchedule(response);

							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						},
						headers
						);
		}
		/// <summary>
		/// Only the drama part of the product page reply is kept, passed on as drama master data
		/// before cbSuccess runs.
		/// </summary>
		public void RequestProductPage(int drama_id, Action cbSuccess = null, Action cbFailed = null)
		{
			ProductPageRequest request = new ProductPageRequest();
			request.drama_id = drama_id;

			SendRequest(request.packed,
                response => {
                var responseData = ProductPageResponse.Unpack(response);
                SingletonMonoBehaviour<MasterDataManager>.Instance.SetDramaMasterData(responseData.drama);

                if (cbSuccess != null) cbSuccess();
            },
                () => {
                if (cbFailed != null) cbFailed();
            }
                );
		}
		/// <summary>
		/// Builds a one-item call list with "050001" and reads user status from the reply.
		/// </summary>
		public void RequestUserStatus(Action cbSuccess = null, Action cbFailed = null)
		{
			List<string> ApiIdList = new List<string>();
			ApiIdList.Add("050001");

			SimpleApiRequest request = new SimpleApiRequest();
			request.ApiIdList = ApiIdList;

			SendRequest(request.packed,
						response => {
							UserStatusResponse.Unpack(response);
							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}
		/// <summary>
		/// Sends a refill request with AssetID 0 and walks every top-level entry of the reply. Only
		/// the entry keyed "050011" is acted on; any other key is ignored, and cbSuccess runs
		/// either way.
		/// </summary>
		public void RequestTicketRefill(Action cbSuccess = null, Action cbFailed = null)
		{
			RefillAssetRequest request = new RefillAssetRequest();
			request.AssetID = 0;

			SendRequest(request.packed,
                response => {
                    var responseData = response.AsDictionary();
                    foreach(var entry in responseData)
                    {
                        string key = entry.Key.AsString();

                        switch (key)
                        {
                            case "050011":
                                {
                                    // A false value skips both the status update and the log
                                    // event, yet success is still reported to the caller.
                                    if(entry.Value.AsBoolean())
                                    {
                                        if(SingletonMonoBehaviour<GameManager>.Instance != null && !SingletonMonoBehaviour<GameManager>.Instance.IsInGame)

                                        {
                                            UserStatusResponse.Unpack(response);
                                        }
                                        else
                                        {
                                            UserStatusResponse.Unpack(response);
                                        }

                                        FirebaseManager.LogRefillTicket();
                                    }
                                }
                                break;
                        }
                    }
                    if(cbSuccess != null) cbSuccess();
                },
                () => {
                    if(cbFailed != null) cbFailed();
                }
                );
		}
		/// <summary>
		/// Takes the same four fields as the story-open request but sends no version-check headers.
		/// The reply refreshes user status and then save data.
		/// </summary>
		public void RequestUserStoryRestart(int dramaId, int episodeId, int chapterId,
			int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();

			UserStoryRestartRequest request = new UserStoryRestartRequest();

			request.DramaId = dramaId;
			request.EpisodeId = episodeId;
			request.ChapterId = chapterId;
			request.SaveSlot = saveSlot;

			SendRequest(request.packed,
				response => {
					UserStatusResponse.Unpack(response);
					UserSaveDataResponse.Unpack(response);

					if(cbSuccess != null) cbSuccess();
				},
				() => {
					if(cbFailed != null) cbFailed();
				}
				, headers
				);
		}
		/// <summary>
		/// Opens a story slot with version-check headers. On success, user status is unpacked
		/// before save data, and then cbSuccess runs.
		/// </summary>
		public void RequestUserStoryOpen(int dramaId, int episodeId, int chapterId,
			int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();
			headers["X-appVersion"] = DeviceUtil.GetAppVersion();
			headers["X-osType"] = DeviceUtil.GetOSType();
			headers["X-versionCheck"] = "1";

			UserStoryOpenRequest request = new UserStoryOpenRequest();
			request.DramaId = dramaId;
			request.EpisodeId = episodeId;
			request.ChapterId = chapterId;
			request.SaveSlot = saveSlot;
			SendRequest(request.packed,
						response => {
							UserStatusResponse.Unpack(response);
							UserSaveDataResponse.Unpack(response);

							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						},
						headers
						);
		}

		/// <summary>
		/// Uses the debug open request type with an empty header dictionary; the response handling
		/// matches RequestUserStoryOpen.
		/// </summary>
		public void RequestDummyUserStoryOpen(int dramaId, int episodeId, int chapterId,
			int saveSlot, Action cbSuccess = null, Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();

			UserDebugStoryOpenRequest request = new UserDebugStoryOpenRequest();
			request.DramaId = dramaId;
			request.EpisodeId = episodeId;
			request.ChapterId = chapterId;
			request.SaveSlot = saveSlot;
			SendRequest(request.packed,
						response => {
							UserStatusResponse.Unpack(response);
							UserSaveDataResponse.Unpack(response);

							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						},
						headers
						);
		}
		/// <summary>
		/// After the story-end result and user status are unpacked, the episode bonus check decides
		/// where cbSuccess goes. With a bonus, cbSuccess is handed to AnnounceEpisodeBonus instead
		/// of being called here; without one, it is called directly.
		/// </summary>
		public void RequestStoryEnd(int dramaId, int episodeId, int chapterId, Action cbSuccess = null, Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();

			UserStoryEndRequest request = new UserStoryEndRequest();
			request.drama_id = dramaId;
			request.episode_id = episodeId;
			request.chapter_id = chapterId;

			SendRequest(request.packed,
                response => {
                    UserStoryEndResponse.Unpack(response);
                    UserStatusResponse.Unpack(response);
                    if(SingletonMonoBehaviour<UserDataManager>.Instance.HasEpisodeBonus() == true)
                    {
                        SingletonMonoBehaviour<UserDataManager>.Instance.AnnounceEpisodeBonus(cbSuccess);
                    }
                    else
                    {
                        if (cbSuccess != null) cbSuccess();
                    }
                },
                () => {
                    if (cbFailed != null) cbFailed();
                },
                headers
            );
		}
		/// <summary>
		/// Sends only if saveData or a non-null dramaSaveData is dirty; otherwise it reports
		/// success at once without any network call. saveData is dereferenced unconditionally,
		/// while dramaSaveData may be null.
		/// </summary>
		public void RequestSaveUserData(UserSaveData saveData, UserDramaSaveData dramaSaveData, Action cbSuccess = null, Action cbFailed = null)
		{
			if (saveData.IsDirty || (dramaSaveData != null && dramaSaveData.IsDirty))
			{
				var headers = new Dictionary<string, string>();
				headers["X-ignoreError"] = "1";

				UserStorySaveRequest request = new UserStorySaveRequest();
				request.SaveData = saveData;
				request.DramaSaveData = dramaSaveData;
				SendRequest(request.packed,
                    response => {
                        // The dirty flags cleared are those of GameManager's loaded save objects,
                        // read when the response arrives, not those of the passed arguments;
                        // either loaded object may be null and is then skipped.
                        var saveDataFromGameManager = SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData;
                        var dramaSaveDataFromGameManager = SingletonMonoBehaviour<GameManager>.Instance.LoadedDramaSaveData;
                        if (saveDataFromGameManager != null) saveDataFromGameManager.IsDirty = false;
                        if (dramaSaveDataFromGameManager != null)
                            dramaSaveDataFromGameManager.IsDirty = false;
                        if (cbSuccess != null) cbSuccess();
                    },
					() => {
					    if (cbFailed != null) cbFailed();
					},
					headers
					);
			}
			else
			{
				if (cbSuccess != null) cbSuccess();
			}
		}

		public void RequestUserChoice(UserChoiceRequest request, Action cbSuccess = null, Action cbFailed = null)
		{
			// In editor interaction mode nothing is sent and neither callback runs, so a caller
			// that continues from a callback does not continue.
			if (EditorInteractManager.IsInEditorMode())
			{
				return;
			}

			var headers = new Dictionary<string, string>();
			headers["X-ignoreError"] = "1";
			SendRequest(request.packed,
				response => {
					if(cbSuccess != null) cbSuccess();
				},
				() => {
					if(cbFailed != null) cbFailed();
				},
				headers
				);
		}

		/// <summary>
		/// cbFailed receives a string: the server's message when the update is rejected, or a fixed
		/// message when the request itself fails.
		/// </summary>
		public void RequestUpdateEmail(string email, Action cbSuccess = null, Action<string> cbFailed = null)
		{
			var headers = new Dictionary<string, string>();
			headers["X-ignoreError"] = "1";

			UpdateEmailRequest request = new UpdateEmailRequest();
			request.email = email;

			SendRequest(request.packed,
                response => {
                    var dictResponse = response.AsDictionary();
                    dictResponse.Keys.ToList().ForEach(K => {
                    });
                    // Reads "050001" and "050012" directly by key. User status is refreshed before
                    // the email result is examined, so it updates even when the update is
                    // rejected.
                    SingletonMonoBehaviour<UserDataManager>.Instance.ResponseUserStatusRequest(dictResponse["050001"]);


                    // Element 0 is read as the outcome flag and element 1 as the message. For
                    // example, a reply [false, "msg"] calls cbFailed("msg") and skips cbSuccess,
                    // while [true, ...] calls only cbSuccess.
                    IList<MessagePackObject> updateMailResponse = dictResponse["050012"].AsList();
                    if (cbSuccess != null)
                    {
                        if (updateMailResponse[0].AsBoolean())
                        {
                            cbSuccess();
                        }
                    }
                    if (cbFailed != null)
                    {
                        if (!updateMailResponse[0].AsBoolean())
                        {
                            cbFailed(updateMailResponse[1].AsString());
                        }
                    }
                },
                () => {
                    if (cbFailed != null) cbFailed("Update fail. Please try again later or check your connection.");
                },
                headers
            );
		}
		/// <summary>
		/// Sends the fullest header set: version check plus country code, device name and referrer.
		/// The login and retention events are logged before the request is sent, so they are logged
		/// even when it fails.
		/// </summary>
		public void RequestLogin(Action cbSuccess = null, Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();
			headers["X-appVersion"] = DeviceUtil.GetAppVersion();
			headers["X-osType"] = DeviceUtil.GetOSType();
			headers["X-versionCheck"] = "1";
			headers["X-countryCode"] = DeviceUtil.GetLocalCountryCode();
			headers["X-deviceName"] = DeviceUtil.GetDeviceName();
			headers["X-referrer"] = DeviceUtil.GetReferrer();

			FirebaseManager.LogLoginEvent();
			FirebaseManager.LogRetention();
			SendRequest(
						new LoginRequest().packed,
						response => {
							// Shop product data from the login reply is stored before
							// InitializePurchasing runs, the same order RequestShopProduct uses.
							LoginResponse.Unpack(response);
                            var responseData = ShopProductResponse.Unpack(response);
                            SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData = responseData;
							SingletonMonoBehaviour<PurchaseManager>.Instance.InitializePurchasing();

							// Records the login time as seconds since the epoch and saves local
							// user data immediately, before cbSuccess.
							SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.LastLoginAt = TimeUtil.SecondsSinceEpoch;
							SingletonMonoBehaviour<UserDataManager>.Instance.SaveUserLocalData();

							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						},
						headers
						);
		}
		/// <summary>
		/// Only after the server confirms are the backup and then the save data deleted locally,
		/// for the slot given by saveData's drama, episode and save slot.
		/// </summary>
		public void RequestUserStoryReset(UserSaveData saveData, System.Action cbSuccess = null, System.Action cbFailed = null)
		{
			UserStoryResetRequest request = new UserStoryResetRequest();
			request.SaveData = saveData;
			SendRequest(request.packed,
				response => {
					UserStoryResetResponse.Unpack(response);
					SingletonMonoBehaviour<GameManager>.Instance.DeleteBackupData(saveData.DramaId, saveData.EpisodeId, saveData.SaveSlot);
					SingletonMonoBehaviour<GameManager>.Instance.DeleteSaveData(saveData.DramaId, saveData.EpisodeId, saveData.SaveSlot);
					if(cbSuccess != null) cbSuccess();
				},
				() => {
					if(cbFailed != null) cbFailed();
				}
			    );
		}
		/// <summary>
		/// The search result is stored on MasterDataManager.DramaSearchResponseData, for callers to
		/// read after cbSuccess.
		/// </summary>
		public void RequestDramaSearch(string keyword, System.Action cbSuccess = null, System.Action cbFailed = null)
		{
			DramaSearchRequest request = new DramaSearchRequest();
			request.keyword = keyword;
			SendRequest(request.packed,
                response => {
                    var responseData = DramaSearchResponse.Unpack(response);
                    SingletonMonoBehaviour<MasterDataManager>.Instance.DramaSearchResponseData = responseData;
                    if (cbSuccess != null) cbSuccess();
                },
                () => {
                    if (cbFailed != null) cbFailed();
                }
            );
		}
		/// <summary>
		/// User status is unpacked first. Then any "070002" entry in the same reply goes to the
		/// I18N list loader, the same handling RequestI18nMaster applies.
		/// </summary>
		public void RequestLanguageSelect(int language_id, Action cbSuccess = null, Action cbFailed = null)
		{
			LanguageSelectRequest request = new LanguageSelectRequest();
			request.language_id = language_id;
			SendRequest(request.packed,
                response => {
                    UserStatusResponse.Unpack(response);

                    var responseData = response.AsDictionary();
                    foreach (var entry in responseData)
                    {
                        string key = entry.Key.AsString();
                        MessagePackObject value = entry.Value;

                        switch (key)
                        {
                            case "070002":
                                {
                                    SingletonMonoBehaviour<MasterDataManager>.Instance.ResponseI18NList(value);
                                }
                                break;
                        }
                    }
                    if (cbSuccess != null)
                        cbSuccess();
                },
                () => {
                    if (cbFailed != null)
                        cbFailed();
                }
            );
		}
		/// <summary>
		/// Refreshes the shop catalogue and then re-initialises purchasing with it; RequestLogin
		/// performs the same two steps on its own reply.
		/// </summary>
		public void RequestShopProduct(Action cbSuccess = null, Action cbFailed = null)
		{
			SendRequest(new ShopProductRequest().packed,
				response => {
					var responseData = ShopProductResponse.Unpack(response);
					SingletonMonoBehaviour<MasterDataManager>.Instance.ShopProductResponseData = responseData;
					SingletonMonoBehaviour<PurchaseManager>.Instance.InitializePurchasing();

					if(cbSuccess != null) cbSuccess();
				},
				() => {
					if(cbFailed != null) cbFailed();
				}
			);
		}
		/// <summary>
		/// Copies the four exchange fields from the master data entry and refreshes user status on
		/// success.
		/// </summary>
		public void RequestExchangeAsset(ExchangeProductMasterData data, Action cbSuccess = null, System.Action cbFailed = null)
		{
			ExchangeAssetRequest request = new ExchangeAssetRequest();
			request.asset_id = data.AssetId;
			request.asset_num = data.AssetNum;
			request.exchange_asset_group_id = data.ExchangeAssetGroupId;
			request.exchange_asset_num = data.ExchangeAssetNum;
			SendRequest(request.packed,
                response => {
                    UserStatusResponse.Unpack(response);
                    if (cbSuccess != null) cbSuccess();
                },
                () => {
                    if (cbFailed != null) cbFailed();
                }
            );
		}
		/// <summary>
		/// Sends only ShopProductId, with no receipt, and refreshes user status on success.
		/// </summary>
		public void RequestDummyPurchase(ShopProductMasterData data, System.Action cbSuccess = null, System.Action cbFailed = null)
		{
			DummyPurchaseRequest request = new DummyPurchaseRequest();
			request.ShopProductId = data.ShopProductId;

			SendRequest(request.packed,
				response => {
					UserStatusResponse.Unpack(response);

					if(cbSuccess != null) cbSuccess();
				},
				() => {
					if(cbFailed != null) cbFailed();
				}
			);
		}
		/// <summary>
		/// Sends version-check headers with the receipt. Each entry returned by
		/// AndroidPurchaseResponse.Unpack is passed to CompleteReceipt before user status is
		/// refreshed. An empty result completes nothing but still reports success.
		/// </summary>
		public void RequestPurchase(string receipt, System.Action cbSuccess = null, System.Action cbFailed = null)
		{
			var headers = new Dictionary<string, string>();
			headers["X-appVersion"] = DeviceUtil.GetAppVersion();
			headers["X-osType"] = DeviceUtil.GetOSType();
			headers["X-versionCheck"] = "1";

			PurchaseAndroidRequest request = new PurchaseAndroidRequest();
			request.Receipt = receipt;

			SendRequest(request.packed,
						response => {
							var responseData = AndroidPurchaseResponse.Unpack(response);
							foreach (var complete in responseData)
							{
							    SingletonMonoBehaviour<PurchaseManager>.Instance.CompleteReceipt(complete);
							}
							UserStatusResponse.Unpack(response);

							if (cbSuccess != null) cbSuccess();
						},
						() => {
							if (cbFailed != null) cbFailed();
						},
						headers
						);
		}

		/// <summary>
		/// Sends the single call "012001" and reads nothing from the reply.
		/// </summary>
		public void RequestDebugInit(System.Action cbSuccess = null, System.Action cbFailed = null)
		{
			List<string> ApiIdList = new List<string>();
			ApiIdList.Add("012001");

			SimpleApiRequest request = new SimpleApiRequest();
			request.ApiIdList = ApiIdList;

			SendRequest(request.packed,
						response => {
							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}
		/// <summary>
		/// Grants assetNum units of assetId through the debug request and refreshes user status
		/// from the reply.
		/// </summary>
		public void RequestDebugAssetGrant(int assetId, int assetNum, Action cbSuccess = null, Action cbFailed = null)
		{
			DebugAssetGrantRequest request = new DebugAssetGrantRequest();
			request.asset_id = assetId;
			request.asset_num = assetNum;
			SendRequest(request.packed,
						response => {
							UserStatusResponse.Unpack(response);

							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}
		/// <summary>
		/// Batches two calls in one request, "012002" followed by "050001", and reads only user
		/// status from the reply.
		/// </summary>
		public void RequestDebugAssetInit(Action cbSuccess = null, Action cbFailed = null)
		{
			List<string> ApiIdList = new List<string>();
			ApiIdList.Add("012002");
			ApiIdList.Add("050001");

			SimpleApiRequest request = new SimpleApiRequest();
			request.ApiIdList = ApiIdList;

			SendRequest(request.packed,
						response => {
							UserStatusResponse.Unpack(response);
							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}
		/// <summary>
		/// Only the "070001" entry of the reply is forwarded to ResponseLanguageList; a reply
		/// without it still reports success.
		/// </summary>
		public void RequestLanguageList(Action cbSuccess = null, Action cbFailed = null)
		{
			List<string> ApiIdList = new List<string>();
			ApiIdList.Add("070001");

			SimpleApiRequest request = new SimpleApiRequest();
			request.ApiIdList = ApiIdList;

			SendRequest(request.packed,
						response => {
							var responseData = response.AsDictionary();
							foreach(var entry in responseData)
							{
								string key = entry.Key.AsString();

								MessagePackObject value = entry.Value;

								switch (key)
								{
									case "070001":
										SingletonMonoBehaviour<MasterDataManager>.Instance.ResponseLanguageList(value);
										break;
							}
							}
							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}
		/// <summary>
		/// The "070002" entry is handed to ResponseI18NList. Its absence is not treated as a
		/// failure, and cbSuccess still runs.
		/// </summary>
		public void RequestI18nMaster(int languageId, Action cbSuccess = null, Action cbFailed = null)
		{
			I18nMasterRequest request = new I18nMasterRequest();
			request.LanguageId = languageId;
			SendRequest(request.packed,
				response => {
					var responseData = response.AsDictionary();
					foreach (var entry in responseData)
					{
						string key = entry.Key.AsString();

						MessagePackObject value = entry.Value;

						switch (key)
						{
							case "070002":
							    {
							        SingletonMonoBehaviour<MasterDataManager>.Instance.ResponseI18NList(value);
							    }							
								break;
						}
					}
					if (cbSuccess != null) cbSuccess();
				},
				() => {
					if (cbFailed != null) cbFailed();
				}
			);
		}
		/// <summary>
		/// Copies the five IDs into the request and unpacks local product data from the reply.
		/// </summary>
		public void RequestLocalProductList(int TypeID, int UserID, int DramaID, int EpisodeID, int ChapterID, Action cbSuccess = null, Action cbFailed = null)
		{
			LocalProductsRequest request = new LocalProductsRequest();
			request.TypeID = TypeID;
			request.UserID = UserID;
			request.DramaID = DramaID;
			request.EpisodeID = EpisodeID;
			request.ChapterID = ChapterID;
			SendRequest(request.packed,
						response => {
							LocalProductsResponse.Unpack(response);
							
							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}
		/// <summary>
		/// productNum defaults to 1. After success, user status and then local product data are
		/// refreshed from the same reply.
		/// </summary>
		public void RequestLocalPurchase(LocalProductMasterData product, int productNum = 1, Action cbSuccess = null, Action cbFailed = null)
		{
			LocalPurchaseRequest request = new LocalPurchaseRequest();
			request.Data = product;
			request.productNum = productNum;
			SendRequest(request.packed,
						response => {
							UserStatusResponse.Unpack(response);
							LocalProductsResponse.Unpack(response);
							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}
		/// <summary>
		/// Each flag is set by comparing against timeStampType. For example, TICKET_CONSUMED sends
		/// LastTicketConsumed true and the other three false. The reply is not read.
		/// </summary>
		public void UpdateTimeStamp(TimeStampType timeStampType, Action cbSuccess = null, Action cbFailed = null)
		{
			var request = new TimeStampRequest();

			request.LastLogin = timeStampType == TimeStampType.LOGIN;
			request.LastTicketConsumed = timeStampType == TimeStampType.TICKET_CONSUMED;
			request.LastLocalPurchase = timeStampType == TimeStampType.LOCAL_PURCHASE;
			request.LastRemotePurchase = timeStampType == TimeStampType.REMOTE_PURCHASE;
			SendRequest(request.packed,
						response => {
							if(cbSuccess != null) cbSuccess();
						},
						() => {
							if(cbFailed != null) cbFailed();
						}
						);
		}

		/// <summary>
		/// Passes eventKey, userToken and remoteRegist (default true) through unchanged. The reply
		/// is not read; only success or failure is reported.
		/// </summary>
		public void RequestSubscribeEvent(string eventKey, string userToken, bool remoteRegist = true, System.Action cbSuccess = null, System.Action cbFailed = null)
		{
			var request = new EventSubscribeRequest();
			request.key = eventKey;
			request.token = userToken;
			request.remoteRegist = remoteRegist;

			SendRequest(
				request.packed,
				response => {
					if(cbSuccess != null) cbSuccess();
				},
				() => {
					if(cbFailed != null) cbFailed();
				}
				);
		}
	}
}
