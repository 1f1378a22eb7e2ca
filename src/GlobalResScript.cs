using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Holoville.HOTween;

public class GlobalResScript : AdvancedMonoBehaviour {
	
	public event ProgressHandler progressEvent;
	public delegate void ProgressHandler (float progressValue, int currentPart, int totalParts);
	
	public delegate void ResourcesInitializationHandler ();

	//Main atlases in Global Resources
	public 	GameObject spritePrefab;
	public 	GameObject SlotsUIAtlas;
	public 	GameObject LinesAtlas;
	public	GameObject BonusGameHintPrefab;
	
	public	DefaultPrefabs defaultPrefabs;	
	
	//Global operative variables
	public 	static int 			ICON_WILD_ID;
	public 	static int 			ICON_BONUS_ID;
	public 	static int 			ICON_SCATTER_ID;

	public	GameObject			StaticSpritePrefab;
	public	Vector2				IconSize;
	
	public	tk2dSpriteCollectionData	SlotMachineAtlas;
	public	tk2dSpriteCollectionData	SlotLinesAtlas;
	
	public static GlobalResScript instance;
	private string OS_RES_CODE = "ios";
	
	public SlotResourcesScript currentSlotRes;
	private UnityEngine.Object loadedAsset;
	
	public int totalParts;

	public	IconsResScript		iconRes;
	private SlotDescriptionData _slotInProgress;
	
	//Извлечение объектов из уже загруженных ресурсов
	private WWW resourceObjectLoader;
	public WWW currentLoadingWWW {
		get {
			return currentRemoteLoadingWWW;
		}
	}
	private WWW currentRemoteLoadingWWW;
	private int currentRemoteLoadingId;
	private AssetBundleRequest resourceObjectExtractor;
	private List<string> extractPrefabs;
	private int extractIteration;
	
	//Возвратная функция по результату инициализации
	private ResourcesInitializationHandler _resourcesCallback;
	
	//Для каждого загружаемого ресурса будет заведен объект очереди.
	//В нем будем отмечать индек слота, прогрессив загрузки и _inQuery
	private Dictionary<int, LoadProgressData> _loadingInProgress;
	private Dictionary<int, bool> _downloadedSlots;
	
	private bool _hasMemoryWarning;

	protected override void Awake () {
		base.Awake();
		Debug.Log("Global res awake: " + localInstanceId);
		
		_destoyOnRestart = true;
		#if UNITY_ANDROID
			OS_RES_CODE = "android/4.6";
		#endif
		totalParts = 5;
		
		instance		= this;
		
		RequestInitialization();
		
		iconRes = gameObject.AddComponent<IconsResScript>();
		iconRes.Init();
	}

	protected override void InitInstance () {
		base.InitInstance();
		
		StaticSpritePrefab = spritePrefab;
		Vector3 spriteSize = spritePrefab.GetComponent<tk2dSprite>().GetBounds().size;
		float iconPadding = 0.15f;
		IconSize = new Vector2(spriteSize.x + iconPadding, spriteSize.y + iconPadding);
		
		//Atlas link
		SlotMachineAtlas 			= SlotsUIAtlas.GetComponent<tk2dSpriteCollection>().spriteCollection;
		SlotLinesAtlas 				= LinesAtlas.GetComponent<tk2dSpriteCollection>().spriteCollection;
		
		ICON_WILD_ID				= 0;
		ICON_BONUS_ID				= 100;
		ICON_SCATTER_ID				= 110;
		
		_loadingInProgress			= new Dictionary<int, LoadProgressData>();
		_downloadedSlots			= new Dictionary<int, bool>();

		Debug.Log("RECREATE LISTS");
	}
	
	public void DeleteSlotsCache () {
		Directory.Delete(AppInitializer.SLOTS_CACHE_PATH, true);
	}

	public void InitSlotList (ResourcesInitializationHandler callback) {
		Debug.Log("Init slot List");
		//После загрузки списка игровых автоматов, несем в ресурсы информацию по кешу
		_resourcesCallback = callback;
		
		foreach (SlotDescriptionData slotData in MainScript.gameData.slotList) {
			bool cached = HasSlotInCache(slotData.id);
			
			bool hasNewVersion = slotData.mobileResourceVersion != "dev";
			
			if (cached &&  hasNewVersion) {
				//Проверяем, что ресурсы из кэша соответствуют последней версии. Иначе перезаписываем
				String slotCacheDir = AppInitializer.SLOTS_CACHE_PATH + "/" + slotData.id;
			
				String slotResourceVersion = slotData.mobileResourceVersion;
				if (File.Exists(slotCacheDir + "/version")) {
					FileStream versionFile = File.OpenRead(slotCacheDir + "/version");
					BinaryReader reader = new BinaryReader(versionFile);
					
					try {
						slotResourceVersion = reader.ReadString();
					} finally {
						reader.Close();
					}
				}
				
				if (slotResourceVersion != slotData.mobileResourceVersion) {
					File.Delete(slotCacheDir + "/resources.unity3d");
					File.Delete(slotCacheDir + "/version");
					cached = false;
				}
			}
			
			
			_downloadedSlots.Add(slotData.id, cached);
			if (cached) {
				slotData.hasMobileResources = true;
			}
			
			iconRes.AddSlotDataFromCache(slotData.id);
		}
		
		
		
		Debug.Log("InitSlot ends: "+_resourcesCallback);
		if (_resourcesCallback != null) {
			
			_resourcesCallback();
			
			_resourcesCallback = null;
		}
	}
	
	public void LoadSlotResourcesInBackground (int slotId) {
		if (!HasSlotInCache(slotId) && !_loadingInProgress.ContainsKey(slotId)) {
			//Заводим объект состояния в очереди и пытаемся его сразу загрузить, если текущие закачки пусты
			
			LoadProgressData progressData = new LoadProgressData(slotId);
			_loadingInProgress.Add(slotId, progressData);
			
			if (currentRemoteLoadingWWW == null) {
				StartLoadingSlotResource(slotId);
			} else {
				progressData.inQuery = true;
			}
		}
		
	}
	
	private void StartLoadingSlotResource (int slotId) {
		Debug.Log("Start loading res");
		StartCoroutine(DirectlyStartSlotResourceLoading(slotId));
		
		StopCoroutine("WatchLoadingProcess");
		StartCoroutine("WatchLoadingProcess");
	}
	
	private IEnumerator DirectlyStartSlotResourceLoading (int slotId) {
		Debug.Log("StartLoading WWW");
		TrackersModel.Instance.DoSimpleTrack("slot:download:start", new Hashtable() {{"slot", MainScript.gameData.GetSlotDescription(slotId).name}});
		
		currentRemoteLoadingId = slotId;
		currentRemoteLoadingWWW = new WWW("http://cdn.slotgame.example/slots240/mobile/bundles/slots/"+slotId+"/"+OS_RES_CODE+"/resources.unity3d");
		yield return currentRemoteLoadingWWW;
		// Already ended and followed by the next download when WatchLoadingProcess saw its error.
		if (currentRemoteLoadingId != slotId) yield break;
		
		StopCoroutine("WatchLoadingProcess");
				
		if (currentRemoteLoadingWWW.error == null) {
			TrackersModel.Instance.DoSimpleTrack("slot:download:complete", new Hashtable() {{"slot", MainScript.gameData.GetSlotDescription(currentRemoteLoadingId).name}});
			SaveSlotResourceToFile(currentRemoteLoadingWWW, currentRemoteLoadingId);
			_downloadedSlots[currentRemoteLoadingId] = true;
		} else {
			Debug.Log("WWW Error: "+currentRemoteLoadingWWW.error);
		}
		
		RemoveCurrentLoadingAndProceed();
	}
	
	private void RemoveCurrentLoadingAndProceed () {
		//Удаляем данные из очереди, прогружаем остальные по идентификаторам
		
		_loadingInProgress.Remove(currentRemoteLoadingId);
		MainScript.gameData.GetSlotDescription(currentRemoteLoadingId).DispatchUpdate();
		
		//Просмотрим остальные объекты и запустим следующую закачку
		foreach (LoadProgressData progressData in _loadingInProgress.Values) {
			if (progressData.inQuery) {
				progressData.inQuery = false;
				
				StartLoadingSlotResource(progressData.slotId);
				return;
			}
		}
		
		currentRemoteLoadingId = -1;
		currentRemoteLoadingWWW = null;
	}
	
	public LoadProgressData GetSlotProgressData (int slotId) {
		if (_loadingInProgress.ContainsKey(slotId)) {
			return _loadingInProgress[slotId];
		}
		return null;
	}
	
	private IEnumerator WatchLoadingProcess () {
		while (!currentRemoteLoadingWWW.isDone) {
			if (currentRemoteLoadingWWW.error != null) {
				RemoveCurrentLoadingAndProceed();
				yield break;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	public bool HasSlotInCache (int slotId) {
		return File.Exists(AppInitializer.SLOTS_CACHE_PATH+"/"+slotId+"/resources.unity3d");
	}
	
	public bool IsSlotDownloaded (int slotId) {
		return _downloadedSlots[slotId];
	}
	
	public void LoadSlotResources (int slotId) {
		//Грузит ассет с ресурсами слота.
		//Если ассет есть в кэше загружает локально, иначе - из сети. При этом сохраняется локально
		//После загрузки ассета производится извлечение необходимых компонентов
		
		_hasMemoryWarning	= false;
		
		_slotInProgress		= MainScript.gameData.GetSlotDescription(slotId);
		Debug.Log("Loading slot resources: " + _slotInProgress.id + " / " + _slotInProgress.name);
		
		if (currentSlotRes != null) {
			Debug.Log("CurrentSlot: "+currentSlotRes + "; " + currentSlotRes.slotName + ", " + currentSlotRes.slotId);
		}
		
		if (currentSlotRes != null && currentSlotRes.slotId != _slotInProgress.id) {
			Debug.Log("calling unload for current");
			CleanUpSlotResources();
		}
		
		//Внутренняя проверка на загрузку того же ресурса
		if (currentSlotRes != null && currentSlotRes.slotId == _slotInProgress.id) {
			DispatchProgress(1.0f, totalParts, totalParts);
		} else if (HasSlotInCache(slotId)) {
			StartCoroutine(LoadSlotAsset(_slotInProgress.id, false));
			StartCoroutine(WatchLoadProgress(false));
		} else {
			StartCoroutine(LoadSlotAsset(_slotInProgress.id, true));
			StartCoroutine(WatchLoadProgress(true));
		}
	}
	
	private void DispatchProgress (float progress, int currentPart, int totalParts) {
		if (progressEvent != null) {
			progressEvent(progress, currentPart, totalParts);
		}
	}
	
	private IEnumerator WatchLoadProgress (bool loadingFromWeb) {
		
		while (true) {
			if (resourceObjectLoader != null) {
				
				if (resourceObjectLoader.isDone) {
					
					DispatchProgress(1.0f, 1, totalParts);
					
					if (resourceObjectLoader.error == null) {
						LoadingAssetDone(loadingFromWeb);
					} else {
						Debug.Log("LOAD ERROR: " + resourceObjectLoader.url +"\n"+ resourceObjectLoader.error);
						
						LoadSlotPrefabs();
					}
					
					break;
				} else {
					Debug.Log("Preloader progress is " + resourceObjectLoader.progress+" (loaded: "+resourceObjectLoader.bytesDownloaded+")");
					DispatchProgress(resourceObjectLoader.progress, 1, totalParts);
				}
			} else {
				break;
			}
			
			yield return true;
		}
	}
	
	private IEnumerator LoadSlotAsset (int slotId, bool loadFromWeb) {
		DispatchProgress(0, 1, totalParts);
		string pathToFile = string.Empty;
				
		if (loadFromWeb) {
			pathToFile = "http://cdn.slotgame.example/slots240/mobile/bundles/slots/"+slotId+"/"+OS_RES_CODE+"/resources.unity3d";
		} else {
			pathToFile = "file:///"+AppInitializer.SLOTS_CACHE_PATH+"/"+slotId+"/resources.unity3d";
		}
		resourceObjectLoader = new WWW(pathToFile);
		yield return resourceObjectLoader;
	}
	
	private void SaveSlotResourceToFile (WWW resourceToSave, int slotId) {
		Debug.Log("Save resource: "+resourceToSave+", size "+resourceToSave.bytesDownloaded+"/"+resourceToSave.bytes.Length);
		//Для сохранения ресурсов открываем соединение, записываем в файл и закрываем соединение
		String slotCacheDir = AppInitializer.SLOTS_CACHE_PATH+"/"+slotId;
		FileStream file = File.OpenWrite(slotCacheDir+"/resources.unity3d");
		file.Write(resourceToSave.bytes, 0, resourceToSave.bytes.Length);
		file.Close();
		TrackersModel.Instance.DoSimpleTrack("slot:download:saved", new Hashtable() {{"slot", MainScript.gameData.GetSlotDescription(slotId).name}});
		
		
		//Еще сохраняем инфу по версии ресурса в кэше
		SlotDescriptionData slotData = MainScript.gameData.GetSlotDescription(slotId);
		
		if (slotData != null) {
			FileStream versionFile = File.OpenWrite(slotCacheDir+"/version");
			BinaryWriter writer = new BinaryWriter(versionFile);
			
			writer.Write(slotData.mobileResourceVersion);
			writer.Close();
		}
	}
	
	//Обработчик окончания загрузки
	private void LoadingAssetDone (bool loadedFromWeb) {
		if (loadedFromWeb) {
			SaveSlotResourceToFile(resourceObjectLoader, _slotInProgress.id);
		}
		
		LoadSlotPrefabs();
	}
	
	
	
	private void LoadSlotPrefabs () {
		currentSlotRes					= new SlotResourcesScript();
		currentSlotRes.slotId			= _slotInProgress.id;
		currentSlotRes.slotName			= _slotInProgress.name;
		
		extractPrefabs					= new List<string>();
		extractPrefabs.Add("Graphic");
		extractPrefabs.Add("Icons");
		extractPrefabs.Add("BonusGame");
		extractPrefabs.Add("Animations");
		extractIteration				= 2;
		
		ExtractPrefabIteration();
	}
	
	//Запускает асинхронную загрузку компонента ассета и мониторинг прогресса
	private void ExtractPrefabIteration () {
		Debug.Log("Start extract prefab: ["+extractPrefabs[0]+"], part from global: "+extractIteration);
		
		if (resourceObjectLoader.assetBundle == null) {
			// The asset failed to load: each part takes its default.
			resourceObjectExtractor = null;
			InternalObjectExtracted();
			return;
		}
		resourceObjectExtractor = resourceObjectLoader.assetBundle.LoadAsync(extractPrefabs[0], typeof(GameObject));
		DispatchProgress(0.0f, extractIteration, totalParts);
		
		StartCoroutine(WatchExtractProgress());
	}
	
	private IEnumerator WatchExtractProgress () {
		while (true) {
			
			if (resourceObjectExtractor != null) {
				
				if (resourceObjectExtractor.isDone) {
					DispatchProgress(1.0f, extractIteration, totalParts);
					InternalObjectExtracted();
					break;
				} else {
					DispatchProgress(resourceObjectExtractor.progress, extractIteration, totalParts);
				}
				
			} else {
				//Ресурс выгружался
				break;
			}
			
			yield return true;
		}
	}
	
	//На данном этапе мы уверенны, что ассет полностью загружен, производим внутреннюю проверку на экстракцию prefab'а
	private void InternalObjectExtracted () {
		GameObject extractedObject = null;

		if (resourceObjectExtractor != null && (resourceObjectExtractor.asset as GameObject) != null) {
			extractedObject = resourceObjectExtractor.asset as GameObject;
		}

		Debug.Log("extracted prefab is "+extractedObject);
		
		switch (extractPrefabs[0]) {
		case "Graphic":
				currentSlotRes.SlotGraphicPrefab			= extractedObject != null ? extractedObject : defaultPrefabs.graphic;
				break;
		case "Icons":
				currentSlotRes.SlotIconsPrefab				= extractedObject != null ? extractedObject : defaultPrefabs.icons;
				break;
		case "BonusGame":
				currentSlotRes.SlotBonusGamePrefab			= extractedObject != null ? extractedObject : defaultPrefabs.bonusGame;
				break;
		case "Animations":
				currentSlotRes.SlotAnimationsPrefab			= extractedObject;
				break;
		}
		
		if (extractPrefabs.Count == 1) {
			DispatchProgress(1.0f, totalParts, totalParts);
			currentSlotRes.InitResources();
		} else {
			extractPrefabs.RemoveAt(0);
			extractIteration++;
			ExtractPrefabIteration();			
		}
	}
	
	public void CleanUpSlotResources ()	{
		
		Debug.LogWarning("Cleanup current resources! " + localInstanceId);
		
		if (currentSlotRes != null) {
			Debug.Log("Clear current slot res");
			currentSlotRes.ClearResources();
			
			Resources.UnloadUnusedAssets();
			
			loadedAsset		= null;
			currentSlotRes	= null;
		}
		
		//Сносим загрузчики и извлекатели 
		if (resourceObjectLoader != null) {
			Debug.Log("Clear resourceObjectLoader");
			
			if (resourceObjectLoader.assetBundle != null) {
				resourceObjectLoader.assetBundle.Unload(true);
			}
			resourceObjectLoader.Dispose();
			resourceObjectLoader = null;
		}
		
		if (resourceObjectExtractor != null) {
			Debug.Log("Clear resourceObjectExtractor");
			resourceObjectExtractor = null;
		}
	}
	
	public void ReceivedMemoryWarning (string message) {
		Debug.Log("INTERNATL MEMORY WARNING!!!!");
		Resources.UnloadUnusedAssets();
		_hasMemoryWarning	= true;
	}
	
	protected override void OnDestroy	() {
		Debug.Log("Destroy GLobalRes " + localInstanceId);
		StopAllCoroutines();
		
		if (currentSlotRes != null) {
			CleanUpSlotResources();
		}
		
		if (_resourcesCallback != null) {
			_resourcesCallback = null;
		}

		base.OnDestroy();
	}
}
