/*
 * Static game state. Awake caches the main camera, caps the frame rate at 60 and loads the card
 * configs. LoadMap starts the battle task, instantiates the level map, loads surfaces, and builds
 * and starts a BattleProgress before setting InBattle. Unloading reverses these steps.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.AddressableAssets;

namespace Cores
{
	public class TDGame : MonoBehaviour
	{
		public static Camera MainCamera;
		static bool _InBattle;
		public static bool InBattle
		{
			get
			{
				return _InBattle;
			}
			set
			{
				// Only a change to false ends the battle task and raises OnBattleEnd; repeated
				// values are ignored.
				if (_InBattle == value) return;
				_InBattle = value;
				if (!InBattle)
				{
					BattleTask.End();

					OnBattleEnd?.Invoke();
				}
			}
		}
		public static Action OnBattleEnd;
		public static int LevelID { get; private set; }
		static GameObject Map;
		public static BattleProgress Battle { get; private set; }

		public void TestAgent()
		{
			new GameObject().AddComponent<NavMeshAgent>();
		}

		private async void Awake()
		{
			MainCamera = Camera.main;
			Application.targetFrameRate = 60;

			await GameConfig.LoadCardConfigs();
		}

		public static async void LoadMap(int levelID)
		{
			LevelID = levelID;

			BattleTask.Start();

			Map = await Addressables.InstantiateAsync($"map_{LevelID}");

			await Maps.LevelSurfaces.Load();

			Battle = new BattleProgress();

			await Battle.StartGame();

			InBattle = true;
		}

		public static async UniTask UnloadMap()
		{
			// InBattle is cleared first so that end callbacks run while Battle is still set.
			InBattle = false;
			Battle.Clear();
			Battle = null;

			Addressables.ReleaseInstance(Map);
		}

		public static async UniTask ReloadMap()
		{
			await UnloadMap();
			// LoadMap is async void, so ReloadMap returns before the new map has finished loading.
			LoadMap(LevelID);
		}
	}
}
