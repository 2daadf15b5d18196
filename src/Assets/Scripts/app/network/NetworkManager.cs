/*
 * Talks to the server through Unity coroutines. OauthRequest posts device credentials as a form
 * and stores the parsed token in oauthResponse; RequestMsgPack packs a MessagePack body, sends it
 * with that token as a Bearer header, and decodes the reply. Both return at once and report
 * through their callbacks, and a token must be obtained before RequestMsgPack runs. Failures show
 * a confirm modal whose dismissal calls the failure callback, unless the caller's headers set
 * X-ignoreError to "1". The X-Status reply header chooses the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;

namespace QuavoTo
{
    /// <summary>
    /// Singleton component that holds the current OAuth token used by every request it sends.
    /// </summary>
    public class NetworkManager : SingletonMonoBehaviour<NetworkManager>
    {
        /// <summary>
        /// Null until an OAuth reply is parsed; each later successful reply replaces it.
        /// </summary>
        protected OauthResponse oauthResponse;

        public NetworkManager()
        {
        }

        public void Awake()
        {
            // A second NetworkManager component removes itself here, so only the singleton
            // instance keeps the token and runs request coroutines.
            if (this != SingletonMonoBehaviour<NetworkManager>.Instance)
            {
                Destroy(this);
                return;
            }
            // Starts with no token, so RequestMsgPack cannot build its Authorization header until
            // OauthRequest succeeds.
            oauthResponse = null;
        }

        /// <summary>
        /// Requests a token and calls itself again on failure, so it keeps retrying until an
        /// attempt succeeds. Each failed attempt first shows the error modal, and the next attempt
        /// starts only after the user confirms it.
        /// </summary>
        private void OAuthConnect(System.Action cbSuccess)
        {
            OauthRequest(() => {
                    if (cbSuccess != null) cbSuccess();
                },
                () => {
                    OAuthConnect(cbSuccess);
                }
            );
        }

        public void OauthRequest(System.Action cbSuccess = null, System.Action cbFailed = null)
        {
            // The coroutine runs on this MonoBehaviour, so it stops if the GameObject is
            // deactivated or the component is destroyed.
            StartCoroutine(_OauthRequest(cbSuccess, cbFailed));
        }

        private IEnumerator _OauthRequest(System.Action cbSuccess = null, System.Action cbFailed = null)
        {
            using (MemoryStream _ = new MemoryStream())
            {
                // リクエストデータ作成
                UnityEngine.WWWForm form = new UnityEngine.WWWForm();
                form.AddField("grant_type", "password");
                form.AddField("client_id", "YOUR_CLIENT_ID");
                form.AddField("client_secret", "YOUR_CLIENT_SECRET");
                form.AddField("username", DeviceUtil.GetOrCreateUUID());
                form.AddField("password", DeviceUtil.GetOrCreateGUID());
                form.AddField("scope", "*");
                byte[] body = form.data;
                string host = "https://api.storyapp.example/oauth/token";
                // The dev endpoint is used only when both the debug build flag and UseDev are set;
                // otherwise the default host stays.
                if (DebugManager.Instance.IsDebugBuild)
                {
                    if (UserDataManager.Instance.UseDev)
                    {
                        host = "https://dev-api.storyapp.example/oauth/token";
                    }
                }
                // No extra headers are added here. WWW sends a POST because a body is given, and
                // WWWForm.data is already form-encoded.
                Dictionary<string, string> headers = new Dictionary<string, string>();
                using WWW www = new WWW(host, body, headers);
                // WWW終了待ち
                yield return www;
                // A non-empty error string means the request failed. oauthResponse keeps its
                // earlier value, and cbFailed runs only after the user dismisses the modal.
                if (!string.IsNullOrEmpty(www.error))
                {
                    GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("NETWORK_DEFAULT_ERROR"), () =>
                    {
                        if (cbFailed != null) cbFailed();
                    });
                }
                else
                {
                    // JsonUtility fills the public fields of OauthResponse by matching their names
                    // to the JSON keys. The previous token is replaced before cbSuccess runs.
                    oauthResponse = JsonUtility.FromJson<OauthResponse>(www.text);
                    if (cbSuccess != null) cbSuccess();
                }
            }
        }

        /// <summary>
        /// Marked Serializable so JsonUtility can map it; its field names must match the JSON keys
        /// exactly.
        /// </summary>
        [Serializable]
        public class OauthResponse
        {
            public string token_type;
            public int expires_in;
            public string access_token;
            public string refresh_token;
        }

        /// <summary>
        /// Starts the request coroutine and returns at once. cbSuccess receives the decoded reply
        /// only when the reply's X-Status is 1.
        /// </summary>
        public void RequestMsgPack(string url, MessagePackObject request, Dictionary<string, string> headers, System.Action<MessagePackObject> cbSuccess = null, System.Action cbFailed = null) {
            StartCoroutine(_RequestMsgPack(url, request, headers, cbSuccess, cbFailed));
        }

        private IEnumerator _RequestMsgPack(string url, MessagePackObject request, Dictionary<string, string> headers, System.Action<MessagePackObject> cbSuccess, System.Action cbFailed) {
            using (MemoryStream ms = new MemoryStream())
            {
                MessagePackSerializer<MessagePackObject> serializer = MessagePackSerializer.Get<MessagePackObject>();
                // The whole request is packed into memory first, and ms.ToArray copies it into the
                // body array.
                serializer.Pack(ms, request);
                byte[] body = ms.ToArray();

                // A null headers argument gets a fresh dictionary. A dictionary the caller passes
                // in is changed in place by the three Adds below, so it must not already hold
                // those keys, since Add throws on a duplicate.
                if (headers == null)
                {
                    headers = new Dictionary<string, string>();
                }
                headers.Add("Content-Type", "application/x-msgpack");
                headers.Add("Accept", "application/json");
                // oauthResponse must already be set by a successful OauthRequest, because its
                // access_token is read here.
                headers.Add("Authorization", "Bearer " + oauthResponse.access_token);

                using WWW www = new WWW(url, body, headers);
                // WWW終了待ち
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    // X-ignoreError is read from the request headers the caller passed, not from
                    // the reply. When it is "1", the failure skips the modal and calls cbFailed
                    // right away.
                    if (headers.ContainsKey("X-ignoreError") && headers["X-ignoreError"] == "1")
                    {
                        if (cbFailed != null) cbFailed();
                    }
                    else
                    {
                        GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("NETWORK_DEFAULT_ERROR"), () =>
                        {
                            if (cbFailed != null) cbFailed();
                        });
                    }
                }
                else
                {
                    // When cbSuccess is null, a reply without a transport error is not inspected
                    // and neither callback runs.
                    if (cbSuccess != null)
                    {
                        try
                        {
                                // response status判定
                            if (www.responseHeaders.ContainsKey("X-Status")) {
                                // int.Parse throws on a non-numeric value, and the catch below
                                // turns that into the generic failure path.
                                int xstatus = int.Parse(www.responseHeaders["X-Status"]);
                                string message = string.Empty;
                                    // Only status 1 counts as success; every other value picks a
                                    // message and moves on to the failure handling below.
                                    if (xstatus == 1) {
                                        // x-analytics
                                        if (www.responseHeaders.ContainsKey("X-analytics") && string.Equals(www.responseHeaders["X-analytics"], "0"))
                                        {
                                            // A value of "0" in X-analytics turns analytics off
                                            // before the body is decoded; any other value, or no
                                            // header, leaves analytics as it is.
                                            AnalyticsHelper.Deactivate();
                                        }
                                        // ok
                                        using (MemoryStream responseStream = new MemoryStream(www.bytes))
                                        {
                                            MessagePackSerializer<MessagePackObject> responseSerializer = MessagePackSerializer.Get<MessagePackObject>(SerializationContext.Default);
                                            MessagePackObject responseData = responseSerializer.Unpack(responseStream);
                                            // cbSuccess runs inside the try, so an exception it
                                            // throws is caught below, which then also shows the
                                            // error modal and calls cbFailed.
                                            cbSuccess(responseData);
                                        }
                                        // Ends the coroutine here, so the failure handling after
                                        // the status chain does not run.
                                        yield break;
                                    }
                                    else if (xstatus == 2) {
                                        // Statuses 2 and 4 and any unknown value share the default
                                        // error text; 3 and 100 each get their own message.
                                        message = MasterDataManager.Instance.I18N("NETWORK_DEFAULT_ERROR");                    
                                    } else if (xstatus == 3) {
                                        message = MasterDataManager.Instance.I18N("FORCE_UPDATE_MESSAGE");
                                    } else if (xstatus == 100) {
                                        message = MasterDataManager.Instance.I18N("MAINTENANCE_MESSAGE");
                                    } else if (xstatus == 4) {
                                        message = MasterDataManager.Instance.I18N("NETWORK_DEFAULT_ERROR");
                                    } else {
                                        message = MasterDataManager.Instance.I18N("NETWORK_DEFAULT_ERROR");
                                    }

                                // Status 4 first obtains a new token, retrying the way
                                // OAuthConnect does until it succeeds. Only then does it show the
                                // message and call cbFailed; the original request is not sent
                                // again here.
                                if (xstatus == 4)
                                {
                                    // token expired
                                    OAuthConnect(() =>
                                    {
                                        GlobalSceneManager.ShowConfirmModal(message, () => {
                                            if (cbFailed != null) cbFailed();
                                        });
                                    });
                                } else if (xstatus == 3) {
                                    // force update
                                    GlobalSceneManager.ShowConfirmModal(message, () => {
                                        // On confirmation, this opens the store page and then
                                        // calls cbFailed.
                                        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.storyapp");
                                        if (cbFailed != null) cbFailed();
                                    });
                                } else
                                {
                                    // Statuses 2 and 100 and any unknown value honour
                                    // X-ignoreError in the same way as a transport error.
                                    if (headers.ContainsKey("X-ignoreError") && headers["X-ignoreError"] == "1")
                                    {
                                        if (cbFailed != null) cbFailed();
                                    }
                                    else
                                    {
                                        GlobalSceneManager.ShowConfirmModal(message, () => {
                                            if (cbFailed != null) cbFailed();
                                        });
                                    }
                                }
                            }
                            else
                            {
                                // ステータスのない応答は読めない応答と同じく失敗
                                throw new InvalidDataException("X-Status");
                            }
                        }
                        catch (Exception) {
                            // Reached when X-Status is missing or not a number, when the body
                            // fails to unpack, or when the analytics call or cbSuccess throws.
                            if (headers.ContainsKey("X-ignoreError") && headers["X-ignoreError"] == "1")
                            {
                                if (cbFailed != null) cbFailed();
                            }
                            else
                            {
                                GlobalSceneManager.ShowConfirmModal(MasterDataManager.Instance.I18N("NETWORK_DEFAULT_ERROR"), () =>
                                {
                                    if (cbFailed != null) cbFailed();
                                });
                            }
                        }
                    }
                }
            }
        }
    }
}
