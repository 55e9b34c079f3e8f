/*
 * Loads IAP preview and content images as promised textures, trying bundled resources first, then
 * a local file cache, then a download that refills the cache. Start creates the cache folder that
 * the download path writes into, and ClearCache empties it from the inspector context menu.
 */
using System;
using System.IO;
using UnityEngine;

using BestHTTP;

namespace Assets._GarvoVoSharedScripts.IAP
{
	public class IAPDownloadManager : zfMonoBehaviourSingleton<IAPDownloadManager>
	{
		private string piccache = "iapcache";

		[ContextMenu("ClearCache")]
		void ClearCache() {
			UnifiedIO.Directory.DeleteContents(piccache);
		}

		private void Start () {
			UnifiedIO.Directory.Create(piccache);
		}
		
		public Promises.Promise<Texture2D> GetPreview(string id)
		{
			// For example, id "gem" becomes "gem.preview", so the cache file and URL end in
			// "gem.preview.png".
			id += ".preview";
			return GetIAP(id);
		}

		public Promises.Promise<Texture2D> GetIAP( string id ) {
			var _baseUrl = WebServiceHelper._.BaseUrlContent + garvoVoIdentityManager.Instance.GamePrefix + "-iap/";

			var def = new Promises.Deferred<Texture2D>();
			// Registered before any Resolve or Reject so unused assets get unloaded after success
			// or failure alike.
			def.Always(()=>{
				Resources.UnloadUnusedAssets();
			});
			var tex = Resources.Load<Texture2D> (id);
			if (tex != null) {
				def.Resolve( tex );
			} else {
				// Resources.Load above used the bare id; the cache path and download URL use the
				// id with ".png".
				if (!id.EndsWith (".png"))
					id += ".png";

				if (UnifiedIO.File.Exists (piccache + "/" + id)) {
					global::_GarvoVoLibs.Db.Log ("File exixts: " + id, this);
					byte[] data = UnifiedIO.File.ReadBytes (piccache + "/" + id);
					// LoadImage replaces the 256x256 placeholder size with the decoded image's
					// size.
					Texture2D result = new Texture2D (256, 256, TextureFormat.ARGB32, true);
					bool success = result.LoadImage (data);
					if (success) {
						def.Resolve (result);
					}
					else
						def.Reject ();
				}
				else
				{

					var uri = new Uri(_baseUrl + id);
					global::_GarvoVoLibs.Db.Log ("Try to download iapcontent: " + uri, this);

					var request = new HTTPRequest (uri, (req, resp) => {
						Debug.Log("Requeststate: "+req.State);
						switch (req.State) {
							case HTTPRequestStates.Finished:
								if (resp.IsSuccess) {
									Texture2D tex2 = new Texture2D (256, 256, TextureFormat.ARGB32, true);
									var imagedata = resp.Data;

									// Only bytes that decode as an image are cached; a failed
									// cache write is logged and the texture is still resolved.
									if (tex2.LoadImage (imagedata)) {
										try {
											UnifiedIO.File.WriteBytes (piccache + "/" + id, resp.Data);
										} catch (Exception e) {
											global::_GarvoVoLibs.Db.LogException ("WriteBytes Exception", e, this);
										}
										def.Resolve (tex2);
									} else {
										def.Reject ();
									}									
								}
								else
									def.Reject ();								
								break;
							case HTTPRequestStates.Error:
							case HTTPRequestStates.Aborted:
							case HTTPRequestStates.ConnectionTimedOut:
							case HTTPRequestStates.TimedOut:
								def.Reject ();
								break;
						}
					});
					request.Send ();
				}
			}
				return def.Promise();
		}
    }
}
