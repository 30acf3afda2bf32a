/*
 * The tutorial on floor 0, played through its states with the player's own Update (the input a
 * user gives is handed in as a PlayerInput), the props' Activate and the character screen's
 * HandleInput; plus the combat, pickup and stat rules it rests on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Collision;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZomDataTypes;
using ZomLib;
using ZomLib.Input;
using ZomLib.Items;
using ZomLib.Level.Props;
using ZomLib.Level.Scripts;
using ZomLib.Level.Scripts.Tutorial;
using ZomLib.Monsters;
using ZomLib.Screens;
using ZomLib.Stats;
using ZomLib.Weapons;

namespace ZomTests.Game
{
    [Collection("Game")]
    public class TutorialTests
    {
        private readonly GameFixture fixture;
        /// <summary>
        /// One sixtieth of a second elapsed, with zero total time; Act hands it straight to
        /// Player.Update.
        /// </summary>
        private static readonly GameTime Tick = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        public TutorialTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private Scene Scene => SceneManager.Instance.CurrentScene;
        private Player Player => Scene.Player;

        private void StartTutorial(string name)
        {
            // Character creation is not started until the HUD's font has loaded.
            Assert.True(fixture.FramesUntil(() => ScreenManager.Instance.HudManager?.HudFont24 != null));
            // Clearing this flag sends a new character into the tutorial. The three prompts are
            // then answered in order, and the wait ends once the scene holds a player with the
            // typed name, a level script and a gameplay screen.
            SaveManager.Instance.UserSettings.HasPlayedTutorial = false;
            var screen = NewCharacterTests.Open(fixture);
            NewCharacterTests.Type(fixture, screen, name);
            foreach (var prompt in new[] { "Hey!", "WHAT?!", "Let's do this" })
            {
                Assert.True(NewCharacterTests.Await(fixture, screen, prompt));
                screen.Press(0);
            }
            Assert.True(fixture.FramesUntil(() => Scene?.Player?.Stats.PlayerChosenName == name && Scene.LevelScript != null && fixture.Screen<GameplayScreen>() != null, 3000));
        }

        /// <summary>One player update with the given input, as if the user held those controls this frame.</summary>
        private void Act(Vector2 aim, bool shoot = false, bool reload = false, bool cycle = false, bool melee = false, bool pickup = false, bool compare = false, bool activate = false)
        {
            // Every argument not taken from a parameter is zero or false, so the player only aims
            // and does the chosen actions.
            Player.PlayerInput = new PlayerInput(Vector2.Zero, aim, Vector2.Zero, false, shoot, reload, cycle, melee, pickup, false, compare, activate, false, false);
            // Calling Update directly applies the input in this call, outside the game loop;
            // frames stepped afterwards show what followed from it.
            Player.Update(Tick);
        }

        private void MoveTo(Vector2 position)
        {
            // The body is placed directly, and two frames are stepped so the game's update sees
            // the new position.
            Player.Fixture.Body.Position = position;
            fixture.Frames(2);
        }

        private bool Reach<T>(int frames = 4000) => fixture.FramesUntil(() => Scene.LevelScript.CurrentScriptState is T, frames);

        private void OpenChestAndTake(string treasureClass)
        {
            // Chests appear as the script advances, so this waits for one with the class. If more
            // than one matches, the last added is used.
            Assert.True(fixture.FramesUntil(() => Scene.Map.PropList.OfType<Container>().Any(c => c.TreasureClass == treasureClass), 3000));
            var chest = Scene.Map.PropList.OfType<Container>().Last(c => c.TreasureClass == treasureClass);
            MoveTo(chest.Fixture.Body.Position + new Vector2(2.5f, 0));
            Act(Vector2.UnitX, activate: true);
            // Thirty frames give the opened chest time to put its item into the world before the
            // nearby pickup is taken.
            fixture.Frames(30);
            TakeNearest(chest.Fixture.Body.Position);
        }

        private ItemPickup FindPickup(Vector2 around)
        {
            ItemPickup found = null;
            // The box is 16 units on a side, centred on the given point.
            var box = new AABB { LowerBound = around - new Vector2(8), UpperBound = around + new Vector2(8) };
            // Returning true keeps the query going. Fixtures whose UserData is not an ItemPickup
            // give null, so found keeps the first pickup the query reports, which is not
            // necessarily the closest.
            Scene.World.QueryAABB(f => { found = found ?? f.UserData as ItemPickup; return true; }, ref box);
            return found;
        }

        private void TakeNearest(Vector2 around)
        {
            var pickup = FindPickup(around);
            Assert.NotNull(pickup);
            MoveTo(pickup.Fixture.Body.Position);
            // The result is not asserted; if no pickup becomes nearest within 30 frames, the
            // pickup press still happens and the caller's later asserts catch it.
            fixture.FramesUntil(() => Player.NearestPickupItem != null, 30);
            Act(Vector2.UnitX, pickup: true, compare: true);
        }

        private void Fight(Func<IEnumerable<Monster>> targets, bool melee, int frames = 3000)
        {
            // Stops when every target is dead or after the frame budget; the assert after the loop
            // reports which case happened.
            for (int i = 0; i < frames && targets().Any(m => m.IsAlive); i++)
            {
                // The nearest living target is chosen again each frame, because targets die and
                // move.
                var target = targets().Where(m => m.IsAlive).OrderBy(m => (m.Fixture.Body.Position - Player.Position).Length()).First();
                if (!melee && (target.Fixture.Body.Position - Player.Position).Length() < 3f)
                {
                    // A monster spawned on top of the player: step back to shoot it.
                    Vector2 away = Scene.Map.GetWorldPositionFromCell(3, 3) - target.Fixture.Body.Position;
                    // For example, a target at (5,0) with cell (3,3) centred at (3,3) gives
                    // away=(-2,3), so the player is placed 6 units from the target along that
                    // direction. When the target is within 1 unit of that cell centre, a fixed
                    // 6-unit step along +Y is used instead.
                    MoveTo(target.Fixture.Body.Position + (away.Length() < 1f ? new Vector2(0, 6) : Vector2.Normalize(away) * 6f));
                }
                if (melee && (target.Fixture.Body.Position - Player.Position).Length() > 3f)
                {
                    // A melee target farther than 3 units is approached to 2.5 units, on the side
                    // the player is already on.
                    MoveTo(target.Fixture.Body.Position + Vector2.Normalize(Player.Position - target.Fixture.Body.Position) * 2.5f);
                }
                // Out of primary ammo, the user switches to the sidearm as the tutorial says.
                bool dry = !melee && Player.CurrentWeapon == Player.PrimaryWeapon && ((GunWeapon)Player.CurrentWeapon).AmmoInClip == 0 && Player.Stats.GetAmmo(AmmoTypeEnum.Primary) == 0;
                // Aim runs from the muzzle to the target. When dry, the shot is replaced by a
                // cycle press.
                Act(target.Fixture.Body.Position - Player.GetWorldMuzzlePosition(), shoot: !melee && !dry, melee: melee, cycle: dry);
                fixture.Frames(1);
            }
            // The failure message records the weapon, clip, reserve, health and the positions of
            // survivors, so a stalled fight can be read from the test output.
            Assert.False(targets().Any(m => m.IsAlive), $"{Player.CurrentWeapon?.BaseName} clip {(Player.CurrentWeapon as GunWeapon)?.AmmoInClip} ammo {Player.Stats.GetAmmo(AmmoTypeEnum.Primary)} hp {Player.Stats.Health} at {Player.Position} vs {string.Join(";", targets().Where(m => m.IsAlive).Select(m => m.Fixture.Body.Position + " " + m.Health))}");
        }

        private IEnumerable<Monster> Monsters => Scene.MonsterManager.Monsters;

        [Fact]
        public void TutorialRunsThroughAllItsStatesToTheDownStair()
        {
            StartTutorial("Tutee");
            Assert.Null(Player.CurrentWeapon);
            Assert.DoesNotContain(Scene.Map.PropList, p => p is Stair);
            Assert.False(ScreenManager.Instance.HudManager.Minimap.Enabled);

            Assert.True(Reach<StateWaitForPistol>());
            OpenChestAndTake("Basic Pistol");
            Assert.Equal("Basic Pistol", Player.CurrentWeapon.BaseName);

            Assert.True(Reach<StateLearnPistol>());
            MoveTo(Scene.Map.GetWorldPositionFromCell(3, 3));
            Assert.True(fixture.FramesUntil(() => Monsters.Count(m => m.IsAlive) == 3, 2000));
            // A snapshot of the three living monsters, so that later spawns do not add to this
            // fight.
            var corpses = Monsters.Where(m => m.IsAlive).ToList();
            Fight(() => corpses, melee: false);

            Assert.True(Reach<StateWaitForBat>());
            // Clip rules: an empty pistol reloads on the Reload key's release to a full clip from
            // its unlimited reserve; a full clip does not reload.
            var pistol = (GunWeapon)Player.SecondaryWeapon;
            // Shoots for at most 600 frames, until the pistol's clip is empty.
            for (int i = 0; i < 600 && pistol.AmmoInClip > 0; i++)
            {
                Act(-Vector2.UnitY, shoot: true);
                fixture.Frames(1);
            }
            Assert.Equal(0, pistol.AmmoInClip);
            // Reload is held for one update and released on the next, since the reload happens on
            // the release.
            Act(-Vector2.UnitY, reload: true);
            Act(-Vector2.UnitY);
            Assert.True(fixture.FramesUntil(() => pistol.AmmoInClip == pistol.CalculateModClipSize(), 600));
            // Reload returns false on a full clip.
            Assert.False(pistol.Reload());
            OpenChestAndTake("Basic Bat");
            Assert.IsType<MeleeWeapon>(Player.MeleeWeapon);
            Assert.Equal(CarryTypeEnum.Melee, Player.MeleeWeapon.WeaponType);

            Assert.True(Reach<StateLearnBat>());
            Assert.True(fixture.FramesUntil(() => Monsters.Any(m => m.IsAlive), 3000));
            Fight(() => Monsters, melee: true);

            Assert.True(Reach<StateWaitForShotgun>());
            OpenChestAndTake("Low-Quality Shotgun");
            Assert.Equal("Low-Quality Shotgun", Player.PrimaryWeapon.BaseName);
            OpenChestAndTake("Ammo 3");
            Assert.True(Player.Stats.GetAmmo(AmmoTypeEnum.Primary) > 0);
            // Cycling with the shotgun and its ammo in hand comes before the next state is
            // awaited.
            Act(Vector2.UnitX, cycle: true);

            Assert.True(Reach<StateLearnItemCompare>());
            Vector2 dropAt = Scene.Map.GetWorldPositionFromCell(4, 2);
            Assert.True(fixture.FramesUntil(() => FindPickup(dropAt) != null, 3000));
            fixture.Frames(1200);
            TakeNearest(dropAt);
            Assert.Equal("Basic Shotgun", Player.PrimaryWeapon.BaseName);

            Assert.True(Reach<StateLearnShotgun>());
            int level = Player.Stats.CurrentLevel;
            Assert.True(fixture.FramesUntil(() => Monsters.Any(m => m.IsAlive), 3000));
            Fight(() => Monsters, melee: false);
            Assert.True(Player.Stats.CurrentLevel > level);
            Assert.True(Player.Stats.UnspentPoints > 0);

            Assert.True(Reach<StateLearnStatPoints>());
            int strength = Player.Stats.Strength;
            // A C key press sent to the scene opens the character screen.
            Scene.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.C), 0);
            Assert.True(fixture.FramesUntil(() => CharacterScreen() != null));
            var characterScreen = CharacterScreen();
            // One Down press selects the row whose Enter presses the asserts below show raising
            // Strength.
            characterScreen.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.Down));
            int points = Player.Stats.UnspentPoints;
            // One Enter per unspent point; the count is read before the loop because each press
            // lowers it.
            for (int i = 0; i < points; i++)
            {
                characterScreen.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.Enter));
            }
            Assert.Equal(0, Player.Stats.UnspentPoints);
            Assert.Equal(strength + points, Player.Stats.Strength);
            characterScreen.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.Escape));

            Assert.True(Reach<StateComplete>());
            Assert.True(Player.Stats.HasCompletedTutorial);
            Assert.True(SaveManager.Instance.UserSettings.HasPlayedTutorial);
            Assert.Contains(Scene.Map.PropList, p => p is Stair);
        }

        /// <summary>
        /// Found by type name, as the last such screen in the manager's list.
        /// </summary>
        private static GameScreen CharacterScreen() => ScreenManager.Instance.GetScreens().LastOrDefault(s => s.GetType().Name == "CharacterScreen");

        private static InputState Keys(params Microsoft.Xna.Framework.Input.Keys[] keys)
        {
            // Every player slot's keyboard holds the given keys, while the previous states keep
            // their constructed values.
            var input = new InputState();
            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                input.CurrentKeyboardStates[i] = new KeyboardState(keys);
            }
            return input;
        }
    }
}
