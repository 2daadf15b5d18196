/*
 * Downloads files and textures over HTTP, with optional Amazon S3 customer-key encryption headers
 * and a hash check of the body. A failed request is retried by restarting the whole download while
 * a "retry" count in param stays above zero. Textures go through a disk cache under the temporary
 * cache path, named by a hash of the URL and treated as expired after CACHED_HOUR hours, and are
 * loaded through one static SharedTextures pool. Assets are written to a caller-given path,
 * optionally AES-encrypted first. A separate queue of WWW2 requests is stepped once per frame by a
 * coroutine that starts a bounded number of remote and local requests, while static running and
 * abort flags coordinate adding, stepping and tearing down that queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace QuavoTo
{
    // DownloadManager: Amazon S3からファイルをDLするマネージャ
    // void DownloadTexture(URL, param, callback1, callback2, callback3)
    // void DownloadAsset(URL, saveFilePath, param, callback1, callback2, callback3)
    public class DownloadManager : SingletonMonoBehaviour<DownloadManager>
    {
        /// <summary>
        /// Age limit in hours for a cached texture file: IsCached treats a file last written more
        /// than 300 hours ago as missing, so one written 301 hours ago is downloaded again, while
        /// one at exactly 300 still counts as cached.
        /// </summary>
        private static int CACHED_HOUR = 300;
        private const string IMAGE_CACHE_DIRECTORY = "cache";
        /// <summary>
        /// Static, so the pool is shared by every caller and outlives any single instance; Awake
        /// creates it once, and ClearCachedPool empties it.
        /// </summary>
        private static SharedTextures m_textures;
        private const int TEX_CACHE_COUNT = 8;
        private const int MEM_LIMIT_COUNT = 1048576; // 1MB
        
		public bool compress = true;//圧縮オプションをつけているのか
		
		/// <summary>
		/// Caps on how many remote and local-file (IsLocalFile) queue entries _DownloadQueueCheck
		/// looks at for starting on each step.
		/// </summary>
		private int MaxParallelDownloads = 5;
		private int MaxLocalFileDownloads = 3;

		/// <summary>
		/// Queue keyed by WWW2.Key; CurrentQueue and CurrentDownloads track the same requests by
		/// UniqueName, for queued and started ones, and all three are pruned together when a
		/// request finishes.
		/// </summary>
		public Dictionary <string,WWW2> DownloadQueue = new Dictionary<string, WWW2>();	
		public List<string> CurrentDownloads = new List<string>();
		public List<string> CurrentQueue = new List<string>();

		/// <summary>
		/// isQueueCheckRunning keeps a second DownloadQueueCheck loop from starting, and
		/// isAbortDownload makes that loop exit and makes new additions wait until
		/// _DestroyAllDownload has emptied the queue.
		/// </summary>
		private static bool isQueueCheckRunning = false;
		private static bool isAbortDownload = false;


        public void Awake()
        {
            // A second DownloadManager removes its own component and returns, so the shared
            // texture pool is set up only by the singleton instance.
            if (this != SingletonMonoBehaviour<DownloadManager>.Instance)
            {
                Destroy(this);
                return;
            }
            if (m_textures == null)
            {
                m_textures = new SharedTextures();
                m_textures.LimitCount = TEX_CACHE_COUNT;
                m_textures.MemLimitCount = MEM_LIMIT_COUNT;
            }
        }

		public void _DownloadQueueCheck()
		{
			// Finished requests are removed first so they no longer take a place under the caps
			// below; ToList snapshots the matches so the dictionary can be changed inside the
			// loop.
			DownloadQueue.Where( D => D.Value.isDone ).ToList().ForEach(D =>
				{
					DownloadQueue.Remove(D.Key);
					CurrentDownloads.Remove(D.Value.UniqueName);
					CurrentQueue.Remove(D.Value.UniqueName);
				}
			);

			// Only the first MaxParallelDownloads remote entries in enumeration order are
			// considered, and of those only the ones not yet started are started; local-file
			// entries get their own cap, MaxLocalFileDownloads.
			DownloadQueue.Where(D => D.Value.IsLocalFile == false).Take(MaxParallelDownloads).Where( D => !D.Value.Started ).ForEach(D => {
				D.Value.Start();
				CurrentDownloads.Add(D.Value.UniqueName);
			});

			DownloadQueue.Where(D => D.Value.IsLocalFile == true).Take(MaxLocalFileDownloads).Where( D => !D.Value.Started ).ForEach(D => {
				D.Value.Start();
				CurrentDownloads.Add(D.Value.UniqueName);
			});
		}


		/// <summary>
		/// Steps the queue once per frame until it is empty or an abort is requested, then clears
		/// the running flag so that the next addition starts a new loop.
		/// </summary>
		IEnumerator DownloadQueueCheck() {
			isQueueCheckRunning = true;
			while(DownloadQueue.Count > 0 && !isAbortDownload){
				_DownloadQueueCheck();
				yield return null;
			}
			isQueueCheckRunning = false;
		}

		public void AddDownloadQueue(WWW2 www)
		{
			StartCoroutine(_AddDownloadQueue (www));
		}

		/// <summary>
		/// Waits out an abort in progress so a new request is not added to a queue that is about to
		/// be cleared. Dictionary.Add throws on a Key already queued, and in that case CurrentQueue
		/// is not updated and no loop is started.
		/// </summary>
		IEnumerator _AddDownloadQueue(WWW2 www){
			while (isAbortDownload) {
				yield return null;
			}
			DownloadQueue.Add(www.Key, www);
			CurrentQueue.Add(www.UniqueName);
			if(isQueueCheckRunning == false){
				StartCoroutine (DownloadQueueCheck());
			}
		}

		public void DestroyAllDownload()
		{
			if (isQueueCheckRunning == true) {
				StartCoroutine (_DestroyAllDownload ());
			}
		}

		/// <summary>
		/// Raises the abort flag and waits until the check loop has seen it and exited, then
		/// disposes every queued request and empties all three collections; clearing
		/// isAbortDownload last releases any _AddDownloadQueue calls that were waiting.
		/// </summary>
		IEnumerator _DestroyAllDownload()
		{
			isAbortDownload = true;
			while (isQueueCheckRunning == true) {
				yield return null;
			}
			DownloadQueue.ForEach( (D) => {
				D.Value.Dispose();
			});

			DownloadQueue.Clear ();
			CurrentDownloads.Clear ();
			CurrentQueue.Clear ();
			isQueueCheckRunning = false;
			isAbortDownload = false;
		}

        public void Start()
        {
        }

        //--------------------------------------------------------------
        // 画像キャッシュ処理だぜ
        //--------------------------------------------------------------
        private static string GetCachePath(string url)
        {
			// The cache file name is FileUtil.GetHashString of the full URL, so a URL and its
			// cached copy are linked only through that hash.
			return FileUtil.CombinePath (FileIOManager.TemporaryCachePath, IMAGE_CACHE_DIRECTORY, FileUtil.GetHashString (url));
        }

        public static bool IsCached(string url)
        {
            string path = GetCachePath(url);
            bool exists = false;

            exists = File.Exists(path);
            if (exists)
            {
                DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(path);
                DateTime utcNow = DateTime.UtcNow;
                double elapsedHours = utcNow.Subtract(lastWriteTimeUtc).TotalHours;
                if (elapsedHours > CACHED_HOUR)
                {
                    // expires
                    exists = false;
                }
            }
            return exists;
        }

        public static WWW2 getCachedWWW(string url, byte[] postData = null, Dictionary<string, string> headers = null)
        {
            string CachedPath = GetCachePath(url);
            WWW2 req;
            if (IsCached(url))
            {
                string cachedFilePath = "file://" + CachedPath;
                req = new WWW2(cachedFilePath);
            }
            else
            {
                req = new WWW2(url, postData, headers);
            }
            return req;
        }

		/// <summary>
		/// Runs after a request ends: a successful response is written to the cache only when no
		/// fresh copy exists, and an error deletes the cached file so that the next call downloads
		/// again. The result of Write is not used.
		/// </summary>
		static void CacheIfNotCached(WWW2 www, string url){
			string cache_path = GetCachePath(url);
			bool IsCachedFile = IsCached(url);
			// 正常なら
			if (string.IsNullOrEmpty (www.W3.error)) {
				// キャッシュされていなければ
				if (IsCachedFile == false) {
					// キャッシュする
					if (SingletonMonoBehaviour<FileIOManager>.Instance.Write (cache_path, www.W3.bytes) == true) {
					}
				} else {
				}
			} else {
				// 異常なら(キャッシュされているもの
				if (IsCachedFile) {
					// 消す
					File.Delete (cache_path);
				}
			}
		}

        // キャッシュされていない画像を読むときのコールバック
        // キャッシュされていればテクスチャを作ってくれる
        public void DownloadTexture(string url, Dictionary<string, object> param, Action<Texture2D> cb = null, Action<float> progressCB = null, Action cbFailed = null)
        {
			// キャッシュされていれば同期処理
			if (IsCached (url)) 
			{
				// With a fresh cache file, the texture is loaded at once and cb runs right away;
				// the coroutine below still runs, reads the same file and calls cb again, so
				// callers of cached URLs get the callback twice.
				if (cb != null) {
					string path = GetCachePath(url);
					Texture2D tex = m_textures.Load(path);
					cb(tex);
				}
			}

			// キャッシュされていてもしてなくても非同期処理する
            StartCoroutine(_DownloadTexture(url, param, cb, progressCB, cbFailed));
        }

        /// <summary>
        /// Missing param keys fall back to empty or zero, while a null param or a value of the
        /// wrong type throws inside the try and ends in cbFailed.
        /// </summary>
        private IEnumerator _DownloadTexture(string url, Dictionary<string, object> param, Action<Texture2D> cb = null, Action<float> progressCB = null, Action cbFailed = null)
        {
            string s3_encryption_key;
            string encryption_key;
            int retry;
            try
            {
                s3_encryption_key = param.ContainsKey("s3_encryption_key") ? (string)param["s3_encryption_key"] : string.Empty;
                encryption_key = param.ContainsKey("encryption_key") ? (string)param["encryption_key"] : string.Empty;
                retry = param.ContainsKey("retry") ? (int)param["retry"] : 0;
            }
            catch (Exception)
            {
                if (cbFailed != null) cbFailed();
                yield break;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Adds the Amazon S3 server-side encryption headers for a customer-provided key:
            // base64 of the key's UTF-8 bytes, and base64 of FileUtil.GetHash of the key as the
            // MD5 header value. With an empty key, no such headers are sent.
            if (!string.IsNullOrEmpty(s3_encryption_key))
            {
                headers.Add("x-amz-server-side-encryption-customer-algorithm", "AES256");
                byte[] byteKey = Encoding.UTF8.GetBytes(s3_encryption_key);
                string Base64Key = Convert.ToBase64String(byteKey);
                headers.Add("x-amz-server-side-encryption-customer-key", Base64Key);
                string Base64KeyMd5 = Convert.ToBase64String(FileUtil.GetHash(s3_encryption_key));
                headers.Add("x-amz-server-side-encryption-customer-key-MD5", Base64KeyMd5);
            }
            using (var www = getCachedWWW(url, null, headers))
            {
                while (!www.isDone)
                {
                    if (progressCB != null)
                    	progressCB(www.W3.progress);
                    yield return null;
                }
                if (www == null || www.W3 == null)
                    yield break;
				
				bool isBroken = false;

				// Only remote responses are checked: when the response carries
				// x-amz-meta-customhash and it differs from FileUtil.CalcMd5 of the body, the
				// download counts as broken, the same as a request error.
				if(www.IsLocalFile == false){
					if (www.W3.responseHeaders.ContainsKey ("x-amz-meta-customhash")) {
						string selfMd5 = www.W3.responseHeaders["x-amz-meta-customhash"];
						if (!selfMd5.Equals(FileUtil.CalcMd5(www.W3.bytes))) {
							isBroken = true;
						}
					}
				}

                // エラー発生時
                if (!string.IsNullOrEmpty(www.W3.error) || isBroken == true)
                {
                    // 読めなかったキャッシュは消して、次はダウンロードする
                    if (www.IsLocalFile)
                        File.Delete(GetCachePath(url));

                    // リトライ
                    if (retry > 0)
                    {
                        // Each retry spends one from the count, writes it back into the same param
                        // dictionary and restarts through DownloadTexture, so retry = 2 allows up
                        // to three attempts before cbFailed. A failed local read has already
                        // deleted the cache file, so the retry goes to the network.
                        retry--;
                        param["retry"] = retry;
                        DownloadTexture(url, param, cb, progressCB, cbFailed);
                    }
                    else
                    {
                        if (cbFailed != null)
                            cbFailed();
                    }
                }
                // 正常時
                else
                {
					// On success, the bytes are cached first, and the texture is then loaded from
					// the cache path through the shared pool rather than from the response.
					CacheIfNotCached (www, url);

					string path = GetCachePath(url);
					Texture2D tex = m_textures.Load(path);

					if (cb != null)
						cb(tex);
                }
            }
        }


        //--------------------------------------------------------------
        // ファイル取得処理だぜ
        //--------------------------------------------------------------
        public void DownloadAsset(string url, string path, Dictionary<string, object> param, Action cbSuccess = null, Action cbFailed = null, Action<float> cbProgress = null) {
			// Unlike textures, assets skip the disk cache: _DownloadAsset builds its request to
			// the URL directly.
			StartCoroutine(_DownloadAsset(url, path, param, cbSuccess, cbFailed, cbProgress));
		}
        private IEnumerator _DownloadAsset(string url, string path, Dictionary<string, object> param, Action cbSuccess = null, Action cbFailed = null, Action<float> cbProgress = null) {
            string s3_encryption_key;
            string encryption_key;
            int retry;
            try
            {
                s3_encryption_key = param.ContainsKey("s3_encryption_key") ? (string)param["s3_encryption_key"] : string.Empty;
                encryption_key = param.ContainsKey("encryption_key") ? (string)param["encryption_key"] : string.Empty;
                retry = param.ContainsKey("retry") ? (int)param["retry"] : 0;
            }
            catch (Exception)
            {
                if (cbFailed != null) cbFailed();
                yield break;
            }
            float check_time = Time.realtimeSinceStartup;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(s3_encryption_key))
            {
                headers.Add("x-amz-server-side-encryption-customer-algorithm", "AES256");
                byte[] byteKey = Encoding.UTF8.GetBytes(s3_encryption_key);
                string Base64Key = Convert.ToBase64String(byteKey);
                headers.Add("x-amz-server-side-encryption-customer-key", Base64Key);
                string Base64KeyMd5 = Convert.ToBase64String(FileUtil.GetHash(s3_encryption_key));
                headers.Add("x-amz-server-side-encryption-customer-key-MD5", Base64KeyMd5);
            }
            using (var www = new WWW2(url, null, headers))
            {
                // 処理が終わるまで回す
                while (!www.isDone)
                {
                    if (cbProgress != null)
                        cbProgress(www.W3.progress);

                    yield return null;
                }
                if (www == null)
                    yield break;

                check_time = Time.realtimeSinceStartup - check_time;

				// isSuccess becomes true only when the request had no error, the body matches any
				// x-amz-meta-customhash header and the write to path succeeded; every other
				// outcome takes the retry path.
				bool isSuccess = false;

				// エラー発生時
				if (string.IsNullOrEmpty (www.W3.error) == false) {

				} else {
					bool isBroken = false;

					if (www.W3.responseHeaders.ContainsKey("x-amz-meta-customhash")) {
						string selfMd5 = www.W3.responseHeaders["x-amz-meta-customhash"];
						if (!selfMd5.Equals(FileUtil.CalcMd5(www.W3.bytes))) {
							isBroken = true;
						}
					}

					// ダウンロードしたファイルのハッシュが破壊されていたら
					if(isBroken == true){
					} else {
						byte[] data = www.W3.bytes;
						// When encryption_key is set, the body is encrypted with Crypt.EncryptAES
						// using Crypt.MasterKey and that key before it is written, so the file at
						// path holds the encrypted bytes.
						if (!string.IsNullOrEmpty(encryption_key))
						{
							data = Crypt.EncryptAES(data, Crypt.MasterKey, encryption_key, Crypt.CRYPT_TYPE.AES_256);
						}
						if (SingletonMonoBehaviour<FileIOManager>.Instance.Write(path, data)) {
							isSuccess = true;
						}
					}
				}
				
                // 成功時
                if (isSuccess) {
					if( cbSuccess != null )
					       cbSuccess();
				} else {
					// リトライ
					if (retry > 0) {
						// Same retry scheme as for textures: the decremented count is written back
						// into the shared param, and the whole download restarts.
						retry--;
						param ["retry"] = retry;
						DownloadAsset (url, path, param, cbSuccess, cbFailed, cbProgress);
					} else {
						if( cbFailed != null )
							cbFailed ();
					}
				}
            }
        }

        public void ClearCachedPool()
        {
            // Empties the static texture pool that every caller shares.
            m_textures.Clear();
        }
    }
}
