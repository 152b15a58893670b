/*
 * Sets up persistent singletons before the first scene loads: it initializes the Facebook SDK,
 * then finds or instantiates the framework, database manager and PlayFab manager from a prefab
 * loaded from Resources under the class name. Each static getter repeats the find-or-create step,
 * so callers can rely on it lazily. The framework instance also times the session from Awake to
 * OnDestroy and adds it to the stored user settings.
 */
using System.Diagnostics;
using Facebook.Unity;

namespace GalnoDor
{
	using UnityEngine;
	using PlayFab;

	public class GameFramework : MonoBehaviour
	{
		#region GameFramework

		private const string IS_FIRST_EXECUTION_PREFS_KEY = "isFirstExecution";

		#region Prefabs

		private static GameFramework _prefab;

		public static GameFramework prefab
		{
			get
			{
				if (_prefab == null)
					_prefab = Resources.Load<GameFramework>(typeof(GameFramework).Name);
				return _prefab;
			}
		}

		[SerializeField] DbManagerBase dbManagerPrefab;
		[SerializeField] PlayFabManager playFabManagerPrefab;

		#endregion

		#region Singletons

		static GameFramework _singleton;

		public static GameFramework singleton
		{
			get
			{
				return GetOrCreateGameFramework();
			}
		}

		static PlayFabManager _playFabManager;

		public static PlayFabManager playFabManager
		{
			get
			{
				return GetOrCreatePlayFabManager();
			}
		}

		static DbManagerBase _dbManager;

		public static DbManagerBase dbManager
		{
			get
			{
				// Outside play mode it returns the prefab's own component, without instantiating
				// or marking anything persistent.
				return Application.isPlaying ? GetOrCreateDbManager() : prefab.dbManagerPrefab;
			}
		}

		#endregion

		#region Controllers

		static CoroutineManager _coroutineManager;

		public static CoroutineManager coroutineManager
		{
			get
			{
				return GetControllerInstance(ref _coroutineManager);
			}
		}

		#endregion

		#region MonoBehaviour callbacks

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void InitializeOnLoad()
		{
			FB.Init();

			// Instantiating the framework prefab runs its Awake, which starts the session
			// stopwatch.
			GetOrCreateGameFramework();

			GetOrCreateDbManager();

			GetOrCreatePlayFabManager();
		}

		void Awake()
		{
			chrono = new Stopwatch();
			chrono.Start();
		}

		void OnDestroy()
		{
			chrono.Stop();
			// Adds the time of this run to the stored total.
			dbManager.userSettings.totalPlayedTime += (float)chrono.Elapsed.TotalSeconds;
		}


		#endregion

		#endregion

		#region Private methods

		private static GameFramework GetOrCreateGameFramework()
		{
			return GetInstance(ref _singleton, prefab);
		}

		private static PlayFabManager GetOrCreatePlayFabManager()
		{
			return GetInstance(ref _playFabManager, prefab.playFabManagerPrefab);
		}

		private static DbManagerBase GetOrCreateDbManager()
		{
			return GetInstance(ref _dbManager, prefab.dbManagerPrefab);
		}

		private static T GetInstance<T>(ref T instance, T prefab) where T : MonoBehaviour
		{
			// Unity's null check is also true for destroyed objects, so a destroyed instance is
			// replaced; a scene object found first is reused as it is, without DontDestroyOnLoad.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					instance = Instantiate(prefab);
					// Copying the prefab name drops the "(Clone)" suffix Instantiate adds.
					instance.name = prefab.name;
					DontDestroyOnLoad(instance.gameObject);
				}
			}
			return instance;
		}

		private static T GetControllerInstance<T>(ref T instance) where T : MonoBehaviour
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					instance = CreateController<T>();
				}
			}
			return instance;
		}

		private static T CreateController<T>() where T : MonoBehaviour
		{
			// Controllers are bare GameObjects with one component, not prefab instances.
			var go = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(go);
			return go.AddComponent<T>();
		}

		#endregion

		private Stopwatch chrono;
	}
}
