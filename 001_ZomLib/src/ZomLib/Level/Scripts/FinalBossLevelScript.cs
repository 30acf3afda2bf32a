/*
 * Runs the final-boss floor as a chain of timed steps. OnLevelLoad builds four locked boss doors
 * and removes the down stairs. The first Update schedules the intro line, and after that each
 * talking-head callback or door-open event schedules the next step on a 2.0 timer. Doors one to
 * three unlock in turn, each paired with a spoken line. Opening door three turns off player
 * attacks and enters StateMoveToDoctor, which Update then drives every frame. The final door is
 * created here but only exposed through FinalDoor.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.HUD;
using ZomLib.Level.Props;
using Core;
using ZomLib.Effects;
using ZomLib.Level.Scripts.EndGame;

namespace ZomLib.Level.Scripts
{
	public class FinalBossLevelScript : LevelScript
	{
		protected BossDoor door1;

		protected BossDoor door2;

		protected BossDoor door3;

		protected BossDoor finalDoor;

		public BossDoor FinalDoor 
		{ 
			get
			{
				return finalDoor;
			}
		}

		public BossDoor Door3  
		{ 
			get 
			{ 
				return door3; 
			} 
		}

		/// <summary>
		/// Cleared on the first Update so that the intro timer is created exactly once.
		/// </summary>
		protected bool firstUpdate = true;

		public FinalBossLevelScript()
		{
		}

        public override void Update(GameTime gameTime)
		{
			if (firstUpdate)
			{
				firstUpdate = false;

				Scene.Timers.Create(
					2.0f,
					false,
					delegate(Timer delay) { StartTalkingHead(); }
				);
				// Returning here skips the state update on that first frame, so currentState is
				// only driven from the next frame on.
				return;
			}

			if (currentState != null)
			{
				currentState.Update(gameTime);
			}
		}

		public override void OnLevelLoad()
		{
			Scene = SceneManager.Instance.CurrentScene;
			Map = Scene.Map;
			Player = Scene.Player;
			// Content has to be set before the doors are built, because CreateBossDoor loads each
			// door's content.
			Content = ScreenManager.Instance.Game.Content;

			door1 = CreateBossDoor(5, 8);
			door2 = CreateBossDoor(15, 4);
			door3 = CreateBossDoor(27, 4);
			finalDoor = CreateBossDoor(35, 4);

			RemoveDownStairs();
		}

		private void StartTalkingHead()
		{
			ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
				String.Format("Well {0}, I did not think you would make it this far.", Player.Stats.PlayerGivenName),
				OnIntroComplete
			);
		}

		private void OnIntroComplete(TalkingHeadPanel talkingHead)
		{
			Scene.Timers.Create(
				2.0f,
				false,
				delegate(Timer doorDelay)
				{
					door1.Unlock();
					// The handler is attached when the door unlocks and detached again in
					// OnDoor1Open, so each door moves the chain forward only once.
					door1.OnDoorOpen += new EventHandler(OnDoor1Open);
				}
			);
		}

		private void OnDoor1Open(object sender, EventArgs e)
		{
			// A fresh delegate still removes the earlier one, because delegates with the same
			// target and method compare equal.
			door1.OnDoorOpen -= new EventHandler(OnDoor1Open);

			Scene.Timers.Create(
				2.0f,
				false,
				delegate(Timer speechDelay)
				{
					ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
						"Still, it does not matter.",
						OnDoor1Complete
					);
				}
			);
		}

		private void OnDoor1Complete(TalkingHeadPanel talkingHead)
		{
			Scene.Timers.Create(
				2.0f,
				false,
				delegate(Timer doorDelay)
				{
					door2.Unlock();
					door2.OnDoorOpen += new EventHandler(OnDoor2Open);
				}
			);
		}

		private void OnDoor2Open(object sender, EventArgs e)
		{
			door2.OnDoorOpen -= new EventHandler(OnDoor2Open);

			Scene.Timers.Create(
				2.0f,
				false,
				delegate(Timer speechDelay)
				{
					ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
						"You will never escape this lair!",
						OnDoor2Complete
					);
				}
			);
		}

		private void OnDoor2Complete(TalkingHeadPanel talkingHead)
		{
			Scene.Timers.Create(
				2.0f,
				false,
				delegate(Timer doorDelay)
				{
					door3.Unlock();
					door3.OnDoorOpen += new EventHandler(OnDoor3Open);
				}
			);
		}

		private void OnDoor3Open(object sender, EventArgs e)
		{
			door3.OnDoorOpen -= new EventHandler(OnDoor3Open);

			// Attacks are turned off before the scripted StateMoveToDoctor sequence takes over.
			Player.CanAttack = false;
			EnterState(new StateMoveToDoctor(this));

		}

		private BossDoor CreateBossDoor(int x, int y)
		{
			BossDoor door = new BossDoor(Map.GetWorldPositionFromCell(x, y), DoorProp.OrientationEnum.Vertical, false, -1);
			door.LoadContent(Content);
			Map.PropList.Add(door);
			return door;
		}

		private void RemoveDownStairs()
		{
			// Walking backward keeps RemoveAt from shifting entries not yet visited. With down
			// stairs at 0 and 2, index 2 is removed first and index 0 is still in place.
			for (int i = Map.PropList.Count - 1; i >= 0; i--)
			{
				if (Map.PropList[i] is Stair && ((Stair)Map.PropList[i]).stairType == Stair.StairType.Down)
				{
					// The stair's physics body is taken out of the world as well, so no collider
					// is left behind once the prop leaves the list.
					Scene.World.RemoveBody(Map.PropList[i].Fixture.Body);
					Map.PropList.RemoveAt(i);
				}
			}
		}
	}
}
