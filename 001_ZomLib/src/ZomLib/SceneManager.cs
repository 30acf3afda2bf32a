/*
 * Holds the run's floor state and switches between floors. Reset's master seed fills floorSeeds,
 * so floors 0 to 18 always rebuild from the same seed and from the distribution loaded for that
 * index; floors from 19 up are endless and take both from the running rand. The floor-moving
 * methods snapshot the player, set up the floor through InitializeFloorData and mark
 * PendingSwitch. Update then starts a loading screen, and LoadFloor builds the Scene, gives it the
 * saved player and sets Playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ZomDataTypes;
using ZomLib.Level;
using GameStateManagement;
using System.Xml.Serialization;
using System.IO;
using ZomLib.Items;
using ZomLib.Level.Scripts;
using ZomLib.Audio;
using HUD;
using Core;
using System.Reflection;

namespace ZomLib
{
	//This class manages the current scene and operations to change scenes, like move to next floor, previous floor, etc
	public class SceneManager : Singleton<SceneManager>
	{
		public static readonly int NUM_FLOORS = 20;
		public const int FIRST_BASIC_LEVEL_INDEX = 13;  //the index of the first basic dungeon level. This offsets how the game displays floor numbers for how many floors were allocated to tutorial levels, etc

		protected static string LEVEL_DIST = @"data\table\levelDistribution";
		protected static string FLOOR_TITLES = @"data\misc\floorTitles";
		protected static string LEVEL_TAUNTS = @"data\misc\levelTaunts";

		protected static string TRIAL_LEVEL_DIST = @"data\table\trial_levelDistribution";
		protected static string TRIAL_FLOOR_TITLES = @"data\misc\trial_floorTitles";

		public CameraMan CameraMan
		{
			get{ return cameraMan; }
		}

		public LootManager LootManager
		{
			get { return lootManager; }
		}

		public int FloorNumber
		{
			get { return currentFloor; }
		}

		public bool WentDownStairs { get; protected set; }

		public Scene CurrentScene 
		{ 
			get { return currentScene; }
		}

		public int MasterSeed { get; protected set; }

		public int CurrentFloorSeed
		{
			get { return currentSeed; }
		}

		public bool IsFirstFloor
		{
			get { return currentFloor == 0; }
		}

		public bool IsLastFloor
		{
			get { return currentFloor == NUM_FLOORS - 2; }
		}

		/// <summary>
		/// The random number generator that controls all scene operations.
		/// </summary>
		protected Random rand;

		/// <summary>
		/// The state of the current scene
		/// </summary>
		protected SceneState sceneState;

		protected CameraMan cameraMan;
		protected LootManager lootManager;

		//player's inventory container between the game scene switching
		protected Player savedPlayer;

		//this is the list of seeds that we use to generate each floor in the game.
		//This ensures that if the player comes back to a floor, the level is generated the same
		protected List<int> floorSeeds;

		protected Dictionary<int, LevelDistribution> levelDistributions;

		//this is the current scene that loads the current floor
		protected Scene currentScene;
		protected int currentFloor;
		protected int currentSeed;
		protected LevelDistribution currentLevelDistribution;
		protected Func<LevelDistribution, int, Map> currentMapLoader;

		protected List<string> floorTitles;

		protected List<string> levelTaunts;

		public bool IsTrialCampaign { get; set; }

		/**
		 * Constructs a SceneManager; may only be called by the Singleton.
		 */
		public SceneManager()
			: base()
		{
			cameraMan = new CameraMan();
			floorSeeds = new List<int>(NUM_FLOORS);
			lootManager = new LootManager();
		}

		/// <summary>
		/// Loads the floor that we are about to play on
		/// </summary>
		public void LoadFloor(ContentManager content)
		{
			System.Console.Out.WriteLine("Loading floor {0} with seed {1}", currentFloor, currentSeed);
			currentScene = new Scene(currentSeed);
			currentScene.LoadContent(content, currentLevelDistribution, currentMapLoader);
			currentScene.Player = savedPlayer;
			// Once the scene has taken the saved player, savedPlayer is replaced by a serialized
			// copy. It stays a snapshot of the player as they entered this floor, and
			// LoadSameFloor restarts from it.
			savedPlayer = ClonePlayerState();
			SaveManager.Instance.SaveCurrentPlayer();
			sceneState = SceneState.Playing;

			currentScene.OnLevelLoadComplete();

			// Floors that have an entry in the loaded titles list show that title. The rest show
			// the display number; for example, floor 19 shows "Floor B0".
			if(currentFloor < floorTitles.Count)
			{
				ScreenManager.Instance.HudManager.MessageDisplay.ShowMessage(floorTitles[currentFloor], new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalMargin = 0.25f, AllowOutsideSafeArea = true});
			}
			else
			{
				ScreenManager.Instance.HudManager.MessageDisplay.ShowMessage("Floor " + ConvertFloorForDisplay(currentFloor), new AlignmentConstraints() { AlignmentType = Alignment.Center, VerticalMargin = 0.25f });
			}
			PauseMenuScreen.SetLastMessage(string.Empty);

			Singleton<AudioManager>.Instance.PlayMusic(currentLevelDistribution.MusicCueName1, false);
		}

		/// <summary>
		/// Loads content 
		/// </summary>
		/// <param name="content"></param>
		public void LoadContent(ContentManager content, bool isTrialGame)
		{
			//load the boss weapons--this should probably be somewhere else, but whatever
			IsTrialCampaign = isTrialGame;
			lootManager.LoadContent(content);

			// Trial games load the trial distribution and title tables instead, and do not load
			// the taunt list.
			if(isTrialGame)
			{
				levelDistributions = content.Load<Dictionary<int, LevelDistribution>>(TRIAL_LEVEL_DIST);
				floorTitles = content.Load<List<string>>(TRIAL_FLOOR_TITLES);
			}
			else
			{
				// Keyed by backend floor index; InitializeFloorData looks up every campaign floor
				// from 0 to 18, so a missing key throws KeyNotFoundException.
				levelDistributions = content.Load<Dictionary<int, LevelDistribution>>(LEVEL_DIST);
				floorTitles = content.Load<List<string>>(FLOOR_TITLES);
				levelTaunts = content.Load<List<string>>(LEVEL_TAUNTS);
			}
		}

		/// <summary>
		/// Call this to reset the game state back to beginning. Only call for new games
		/// </summary>
		/// <param name="seed"></param>
		public void Reset(int seed)
		{
			MasterSeed = seed;

			// The first NUM_FLOORS draws from this rand become the floor seeds, so the same master
			// seed always gives the same list.
			rand = new Random(seed);
			sceneState = SceneState.PendingSwitch;

			floorSeeds.Clear();

			for (int i = 0; i < NUM_FLOORS; i++)
			{
				floorSeeds.Add(rand.Next());
			}

			floorSeeds[0] = 0; //this is the first tutorial level and we always want to generate it the same way so the player doesn't miss anything
			currentFloor = 0;

			InitializeFloorData(currentFloor);
			WentDownStairs = true;
		}

		/**
		 * Returns true if the given floor number is part of the endless mode cycle.
		 * @param	backendFloorNumber	The backend floor number to test.
		 * @return						Whether the given floor belongs to endless mode.
		 */
		public bool IsEndlessMode(int backendFloorNumber)
		{
			// Uses the same arithmetic as ConvertFloorForDisplay: floor 18 gives 2, lowered to 1,
			// so it is not endless; floor 19 gives 1, lowered to 0, so it is endless.
			int floorDisplayIndex = NUM_FLOORS - backendFloorNumber;

			if(floorDisplayIndex <= FIRST_BASIC_LEVEL_INDEX)
				floorDisplayIndex--;

			if(floorDisplayIndex < 1)
				return (true);
			return (false);
		}

		public string ConvertFloorForDisplay(int backendFloorNumber)
		{
			// Counts down from the top: floor 0 shows 20 and floor 6 shows 14. Floor 7 gives 13,
			// which the step below lowers to 12, so 13 is never shown. Floor 19 shows B0 and floor
			// 20 shows B1.
			int floorDisplayNum = NUM_FLOORS - backendFloorNumber;

			if (floorDisplayNum <= FIRST_BASIC_LEVEL_INDEX)
				floorDisplayNum--;

			if (floorDisplayNum < 1)
				return "B" + Math.Abs(floorDisplayNum).ToString();

			return floorDisplayNum.ToString();
		}

		/// <summary>
		/// Convert the name of a static method in MapLoaderUtil to an associated delegate
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private Func<LevelDistribution, int, Map> GetMapLoaderByName(string name)
		{
			// GetMethod finds only public methods, and CreateDelegate binds a static one with the
			// Func's exact signature. If no method has the name, mi is null and CreateDelegate
			// throws.
			MethodInfo mi = typeof(MapLoaderUtil).GetMethod(name);

			var method = (Func<LevelDistribution, int, Map>)Delegate.CreateDelegate(typeof(Func<LevelDistribution, int, Map>), mi);
			return method;
		}

		/// <summary>
		/// Call this method to unload all of the game content for the current scene 
		/// </summary>
		public void UnloadCurrentScene()
		{
			if (currentScene != null)
			{
				currentScene.UnloadContent();
			}
		}

		/// <summary>
		/// Call this to go to the next floor
		/// </summary>
		public void LoadNextFloor()
		{
			//we need to save the current player data
			savedPlayer = ClonePlayerState();

			// The player was copied from currentScene just above, before the index moves; the next
			// LoadFloor gives that copy to the new scene.
			currentFloor += 1;

			InitializeFloorData(currentFloor);
			WentDownStairs = true;
			sceneState = SceneState.PendingSwitch;
		}

		/// <summary>
		/// Campaign mode is finished, show end game screen
		/// </summary>
		public void FinishCampaign()
		{
			//we need to save the current player data
			savedPlayer = ClonePlayerState();

			// The floor count still advances, and the player is saved before EndGame clears
			// savedPlayer. sceneState is not set to PendingSwitch here.
			currentFloor += 1;
			SaveManager.Instance.SaveCurrentPlayer();
			EndGame();
		}

		/// <summary>
		/// Call this to go to the previous floor
		/// </summary>
		public void LoadPreviousFloor()
		{
			//we need to save the current player data
			savedPlayer = ClonePlayerState();

			// currentFloor must be above 0, because floorSeeds has no entry for -1.
			currentFloor -= 1;

			InitializeFloorData(currentFloor);
			WentDownStairs = false;
			sceneState = SceneState.PendingSwitch;
		}

		/// <summary>
		/// Use this to reload a different map with the same seed
		/// </summary>
		public void LoadSameFloor()
		{
			// currentFloor and currentSeed are not changed, so the reload uses the same seed,
			// distribution and map loader.
			sceneState = SceneState.PendingSwitch;

			//replenish the player's stats
			savedPlayer.Stats.Health = savedPlayer.Stats.MaxHealth;
			savedPlayer.Stats.Ammo[0] = savedPlayer.Stats.MaxAmmo[0];
			savedPlayer.Stats.Ammo[1] = savedPlayer.Stats.MaxAmmo[1];
		}

		/// <summary>
		/// Calls update on the current scene if it's available
		/// </summary>
		/// <param name="gameTime"></param>
		public void Update(GameTime gameTime)
		{
			// In this class only LoadFloor sets Playing, so while PendingSwitch holds, every
			// Update calls LoadingScreen.Load.
			switch (sceneState)
			{
				case (SceneState.Playing):
					if (currentScene != null)
					{
						currentScene.Update(gameTime);
						CameraMan.Update(gameTime);
					}
					break;
				case SceneState.PendingSwitch:
					LoadingScreen.Load(ScreenManager.Instance, true, false,
						ScreenManager.Instance.GetControllingPlayer(), new GameplayScreen());
					break;
			}
		}

		/// <summary>
		/// Deep copy the player;s current state
		/// </summary>
		/// <returns></returns>
		private Player ClonePlayerState()
		{
			Player player = currentScene.Player;

			// An XmlSerializer round trip gives a deep copy, but only of public read/write fields
			// and properties; anything else comes back at its default. currentScene must not be
			// null.
			using (Stream stream = new MemoryStream())
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Player));
				serializer.Serialize(stream, player);
				stream.Seek(0, SeekOrigin.Begin);

				//we need to perform a deep copy of the player's equipment so his items don't get overwritten
				return (Player)serializer.Deserialize(stream);
			}
		}

		public void EndGame()
		{
			savedPlayer = null;
			RumbleManager.Instance.ClearAllRumbling();
		}

		internal void StartNewGame(Player player)
		{
			//when we start a new game, choose a new floor generation seed, and init it
			this.rand = new Random();
			// An unseeded Random picks the master seed, so each new game gets different floors.
			int randomSeed = rand.Next();
			Reset(randomSeed);

			LevelScript levelScript = new TutorialLevelScript();

			//set first level to load first
			currentFloor = 0;

			//set the first floor data
			InitializeFloorData(currentFloor);

			//inherit the values from the player's inventory
			savedPlayer = player;        
		}

		internal void LoadGame(PlayerSaveData saveData)
		{

			this.rand = new Random();
			int randomSeed = saveData.Seed;
			// Reset with the saved seed rebuilds the same floorSeeds as the saved run, so campaign
			// floors come back the same. Reset also replaces the Random created just above.
			Reset(randomSeed);

			//set the player item data
			savedPlayer = saveData.Player;

			//set the starting floor data
			InitializeFloorData(saveData.CurrentFloor);
		}

		protected void InitializeFloorData(int floorNum)
		{
			currentFloor = floorNum;

			// An endless floor's seed is the next rand draw plus the floor index, and rand is then
			// reseeded with it. The distribution drawn next therefore depends only on that seed,
			// and entering the same endless index again draws a new one.
			bool isEndless = currentFloor >= NUM_FLOORS - 1;
			if(isEndless)
			{
				currentSeed = rand.Next() + floorNum;
				rand = new Random(currentSeed);
				currentLevelDistribution = GenerateEndlessLevelDistribution(currentFloor);
				currentMapLoader = GetMapLoaderByName(currentLevelDistribution.MapLoaderFunctionName);
			}
			else
			{
				// Campaign floors use the fixed seed and the loaded distribution for this index,
				// and rand is not touched.
				currentSeed = floorSeeds[currentFloor];
				currentLevelDistribution = levelDistributions[currentFloor];
				currentMapLoader = GetMapLoaderByName(levelDistributions[currentFloor].MapLoaderFunctionName);
			}
		}

		/**
		 * Generates a random level for endless mode. Magic numbers, in this case,
		 * are largely arbitrary and have no meaning.
		 */
		protected LevelDistribution GenerateEndlessLevelDistribution(int floorNum)
		{
			// Floor 19 is bonus floor 0, and floor 24 is bonus floor 5.
			int bonusFloor = floorNum - (NUM_FLOORS - 1);  //0 based.

			// Members are evaluated in the order written, so rand draws for Width, Height, crate
			// and spike density, music, night mode, room template and theme in that order;
			// reordering them changes what a seed produces. Width and Height run from 16 to 40,
			// because Next excludes its upper bound. The budget grows by 100 per bonus floor from
			// 1900 up to its 3000 cap, which it reaches at bonus floor 11.
			LevelDistribution levelDist = new LevelDistribution()
			{
				Level = floorNum + 20,
				Width = rand.Next(16, 41),
				Height = rand.Next(16, 41),
				BaseLevelMin = Math.Min(bonusFloor + 27, 40),
				BaseLevelMax = Math.Min(bonusFloor + 27 + 3, 40),
				Budget = Math.Min(1900 + (bonusFloor * 100), 3000),
				BoobyTrapChance = MathHelper.Clamp(.2f + .05f * bonusFloor, .2f, .75f),
				ChampionPercentage = MathHelper.Clamp(.1f + .05f * bonusFloor, .1f, .7f),
				BossTemplates = new List<LevelDistribution.BossData>(), //no bosses because we want endless gameplay
				CrateDensity = (float)rand.NextDouble() * 0.3f,
				FloorSpikeDensity = (float)rand.NextDouble() * 0.2f,
				LevelScriptName = string.Empty,
				MapLoaderFunctionName = "GenerateRandomMap",
				MonsterTemplateNames = new List<string>(),
				MonsterTemplates = new List<MonsterTemplate>(),
				MusicCueName1 = GetRandomMusicCue(),
				NightMode = rand.NextDouble() > 0.75,
				RoomTemplateFileName = GetRandomRoomTemplate(),
				Theme = GetRandomTheme()
			};

			//levelstats
			levelDist.MinAmmo = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4;
			// The int cast applies to the Lerp result before the multiply. Bonus floor 0 gives 1,
			// so the minimum is 4 and the maximum 6; bonus floor 5 gives 0.5, truncated to 0, so 0
			// and 2. The counts below follow the same pattern.
			levelDist.MaxAmmo = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4 + 2;
			levelDist.MinBarrels = rand.Next(0, 9);
			levelDist.MaxBarrels = rand.Next(0, 13) + levelDist.MinBarrels;
			levelDist.MinContainers = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4;
			levelDist.MaxContainers = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4 + 2;
			levelDist.MinHealth = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4;
			levelDist.MaxHealth = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4 + 2;
			levelDist.MinWeapon = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4;
			levelDist.MaxWeapon = (int)MathHelper.Lerp(1f, 0f, (float)bonusFloor / 10) * 4 + 2;
			levelDist.MinNumMonsterTypes = rand.Next(3, 7);
			// Monster types: the minimum is 3 to 6, and the maximum is from that minimum up to the
			// minimum plus 6.
			levelDist.MaxNumMonsterTypes = rand.Next(0, 7) + levelDist.MinNumMonsterTypes;

			return (levelDist);
		}

		protected string GetRandomMusicCue()
		{
			List<string> musicCues = new List<string> { "music_lab_1", "music_escape", "music_dungeon_1", "music_dungeon_dark", "music_office_1", "music_office_2", "music_boss_tense" };

			return (musicCues[rand.Next(0, musicCues.Count)]);
		}

		protected ZomDataTypes.ThemeEnum GetRandomTheme()
		{
			// Splits one draw into rough thirds: below .33 gives dungeon, below .67 gives lab, and
			// anything else gives office.
			double randVal = rand.NextDouble();

			if (randVal < 0.33)
			{
				return (ZomDataTypes.ThemeEnum.Dungeon);
			}
			else if (randVal < 0.67)
			{
				return (ZomDataTypes.ThemeEnum.Lab);
			}

			return (ZomDataTypes.ThemeEnum.Office);
		}

		protected string GetRandomRoomTemplate()
		{
			List<string> templates = new List<string> { "labTemplate_small.txt", "labTemplate_large.txt", "dungeonTemplate_small.txt", "dungeonTemplate_large.txt", "officeTemplate_small.txt", "officeTemplate_large.txt" };

			return (templates[rand.Next(0, templates.Count)]);
		}

		/// <summary>
		/// Calls draw on the current scene if it's available
		/// </summary>
		/// <param name="gameTime"></param>
		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			switch (sceneState)
			{
				case SceneState.Playing:
					if (currentScene != null)
					{
						currentScene.Draw(gameTime, spriteBatch);
					}
					break;
			}
		}

		public void HandleInput(InputState input, int playerIndex)
		{
			//we want to delegate input handling to the scene for now
			currentScene.HandleInput(input, playerIndex);
		}

		internal string GetLevelTaunt()
		{
			String result = String.Empty;
			// Floors past the end of the taunt list get an empty string.
			if(currentFloor < this.levelTaunts.Count)
				result = this.levelTaunts[currentFloor];

			return result;
		}

		protected enum SceneState
		{
			Playing,
			PendingSwitch
		}
	}
}
