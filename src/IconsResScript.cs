/*
 * Tracks, per slot id, whether the slot's lobby icon file exists in the on-disk cache, loads
 * cached icons into textures and downloads missing ones. Init must run first to create the
 * collections. LoadIconToTexture reads the cached file, or else passes the slot to
 * LoadSlotIconFromWeb. That method runs at most LOAD_AMOUNT downloads at once and queues the rest.
 * Each successful download writes the cache file, marks the record as cached, raises
 * iconLoadedEvent and starts the next queued id.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class IconsResScript :AdvancedMonoBehaviour {

	public delegate void IconLoadedHandler (SlotIconsData data);

	public event IconLoadedHandler iconLoadedEvent;

	private const int LOAD_AMOUNT = 5;

	private Dictionary<int, SlotIconsData> _loadedData;
	private Dictionary<int, WWW> _iconsInProgress;
	/// <summary>
	/// Waiting slot ids, served first in, first out.
	/// </summary>
	private List<IconLoadQueryItem> _iconsQuery;

	public void Init(){
		_loadedData = new Dictionary<int, SlotIconsData>();
		_iconsInProgress = new Dictionary<int, WWW>();
		_iconsQuery = new List<IconLoadQueryItem>();
	}

	public void AddSlotDataFromCache(int slotId){
		SlotIconsData sd = new SlotIconsData(slotId);
		if (!Directory.Exists(AppInitializer.SLOTS_CACHE_PATH+"/"+slotId))
		{
			Directory.CreateDirectory(AppInitializer.SLOTS_CACHE_PATH+"/"+slotId);
		}
		sd.iconInCache = File.Exists(AppInitializer.SLOTS_CACHE_PATH+"/"+slotId+"/lobbyIcon_v2.png");

		// Dictionary.Add throws on a repeated slot id, so each slot is added once.
		_loadedData.Add(slotId, sd);
	}

	/// <summary>
	/// Loads the icon to texture. Returns true if icon exists.
	/// </summary>
	/// <param name="targetTexture">Target texture.</param>
	/// <param name="slotId">Slot Id.</param>
	public bool LoadIconToTexture(Texture2D targetTexture, int slotId){
		if (_loadedData.ContainsKey(slotId) && _loadedData[slotId].iconInCache)
		{
			string iconCachePath = AppInitializer.SLOTS_CACHE_PATH+"/"+slotId+"/lobbyIcon_v2.png";
			FileStream stream = File.OpenRead(iconCachePath);
			FileInfo finfo = new FileInfo(iconCachePath);
			// The buffer is sized from the file length and filled in one read; Convert.ToInt32
			// throws for a file larger than int.MaxValue bytes.
			byte[] buffer = new byte[finfo.Length];
			stream.Read(buffer, 0, Convert.ToInt32(finfo.Length));
			targetTexture.LoadImage(buffer);
			targetTexture.Compress(true);
			stream.Close();

			return true;
		}

		// The caller gets false; if a download is started, the icon arrives later through
		// iconLoadedEvent.
		if (!_iconsInProgress.ContainsKey(slotId))
		{
			LoadSlotIconFromWeb(slotId);
		}

		return false;
	}

	/// <summary>
	/// Loads the slot icon from web.
	/// </summary>
	/// <param name="slotId">Slot Id.</param>
	public void LoadSlotIconFromWeb(int slotId){
		// Example: with five downloads running, a request for slot 12 is queued only once; when
		// any download ends, LoadNextFromQuery takes 12 off the queue and calls this method again.
		if (_iconsInProgress.Count < LOAD_AMOUNT)
		{
			string fileName = "lobbyIcon_v2.png";

			//checking value in cache anyway
			if (File.Exists(AppInitializer.SLOTS_CACHE_PATH+"/"+slotId+"/"+fileName))
			{
				// The file is already on disk, so no download starts and the free capacity goes to
				// the next queued id.
				LoadNextFromQuery();
				return;
			}
			StartCoroutine(LoadIconIteration(slotId,"http://cdn5.iconhost.example/slots240/mobile/bundles/slots/"+slotId+"/"+fileName,true));
		}
		else if (_iconsQuery.Find((IconLoadQueryItem x) =>{
			return x.id == slotId;
		}) == null)
		{
			_iconsQuery.Add(new IconLoadQueryItem(slotId));
		}
	}

	private IEnumerator LoadIconIteration(int slotId, string path, bool saveToCache){
		WWW request = new WWW(path);
		// Registered before yielding so the LOAD_AMOUNT check counts this download while it runs.
		_iconsInProgress.Add (slotId, request);
		yield return request;
		if (request.error == null)
		{
			if (saveToCache)
			{
				string fileName = "lobbyIcon_v2.png";
				// A slot never added from cache has no folder yet.
				Directory.CreateDirectory(AppInitializer.SLOTS_CACHE_PATH+"/"+slotId);
				FileStream cacheFile = File.OpenWrite(AppInitializer.SLOTS_CACHE_PATH+"/"+slotId+"/"+fileName);
				cacheFile.Write(request.bytes, 0, request.bytes.Length);
				cacheFile.Close();
			}

			// The slot is removed from the running set and marked cached before the event, so a
			// handler that calls LoadIconToTexture reads the file instead of starting a new
			// download.
			_iconsInProgress.Remove(slotId);

			SlotIconsData slotData;
			if (_loadedData.ContainsKey(slotId))
			{
				slotData = _loadedData[slotId];
			}
			else
			{
				slotData = new SlotIconsData(slotId);
				_loadedData.Add(slotId, slotData);
			}
			slotData.iconInCache = true;
			if (iconLoadedEvent != null)
				iconLoadedEvent(_loadedData[slotId]);
			LoadNextFromQuery();
		}
		else
		{
			// A failed slot is only dropped, so a later request retries it; the queue still
			// advances.
			_iconsInProgress.Remove(slotId);
			LoadNextFromQuery();
		}
	}

	private void LoadNextFromQuery(){
		if (_iconsQuery.Count > 0)
		{
			IconLoadQueryItem newItem = _iconsQuery[0];
			_iconsQuery.RemoveAt(0);
			LoadSlotIconFromWeb(newItem.id);
		}
	}

	private Sprite CreateIconSprite(Texture2D texture){
		texture.Compress(false);
		return Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Removes every handler so subscribers are no longer referenced.
	/// </summary>
	protected override void OnDestroy(){
		_iconsQuery.Clear();
		_iconsInProgress.Clear();
		_loadedData.Clear();
		if (iconLoadedEvent != null)
		{
			foreach (IconLoadedHandler handler in iconLoadedEvent.GetInvocationList())
			{
				iconLoadedEvent -= handler;
			}
		}
		base.OnDestroy();
	}
}

[System.Serializable]
public class SlotResourcePair{
	public int slotId;
	public string slotResourceName;
}

/// <summary>
/// Base for data filled from a server Hashtable.
/// </summary>
public abstract class ServerData{
	public abstract void ReadFromHash(Hashtable data);

}
