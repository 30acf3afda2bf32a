/*
 * Floors: a saved character enters a floor the way Select Game does it (SceneManager.LoadGame, then
 * LoadingScreen with a GameplayScreen); stairs, props, monsters and the scripted floors are then
 * used through the floor's own objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FarseerPhysics.Collision;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZomLib;
using ZomLib.Input;
using ZomLib.Items;
using ZomLib.Level.Props;
using ZomLib.Level.Scripts;
using ZomLib.Monsters;
using ZomLib.Weapons;

namespace ZomTests.Game
{
    /// <summary>
    /// In the xUnit "Game" collection, so these tests share the GameFixture and do not run in
    /// parallel with the other game tests.
    /// </summary>
    [Collection("Game")]
    public class FloorTests
    {
        private readonly GameFixture fixture;

        public FloorTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Builds the save, stored under the given name, and enters the given floor with the given
        /// seed; the very high health keeps the player alive through the traps, blasts and monster
        /// attacks below.
        /// </summary>
        private Scene EnterFloor(int floor, int seed = 4242, string name = "Floorwalker")
        {
            var save = new PlayerSaveData
            {
                SaveVersion = "1", CurrentFloor = floor, Seed = seed, SaveFilename = name,
                Player = new Player { Stats = { PlayerChosenName = name, PlayerGivenName = name, HasCompletedTutorial = true } },
            };
            Scene scene = fixture.EnterFloor(save);
            scene.Player.Stats.Health = 100000;
            return scene;
        }

        /// <summary>
        /// Returns the first prop of type T that passes the optional filter; First throws when none
        /// does.
        /// </summary>
        private static T Prop<T>(Scene scene, System.Func<T, bool> where = null) where T : Prop
        {
            return scene.Map.PropList.OfType<T>().First(p => where == null || where(p));
        }

        /// <summary>
        /// Counts the distinct active pickups whose fixtures overlap an 8 × 8 box centred on the
        /// given point.
        /// </summary>
        private static int PickupsNear(Scene scene, Vector2 at)
        {
            var found = new HashSet<object>();
            AABB box = new AABB { LowerBound = at - new Vector2(4), UpperBound = at + new Vector2(4) };
            // The set keeps a pickup from being counted twice when several of its fixtures are
            // found; returning true lets the query go on through all fixtures.
            scene.World.QueryAABB(f => { if (f.UserData is AbstractPickup && ((AbstractPickup)f.UserData).IsActive) found.Add(f.UserData); return true; }, ref box);
            return found.Count;
        }

        [Fact]
        public void DownStairLoadsTheNextFloorAtItsUpStairAndSavesIt()
        {
            Scene first = EnterFloor(1);
            Stair down = Prop<Stair>(first, s => s.stairType == Stair.StairType.Down);
            // The up stair on floor 1 cannot be activated.
            Assert.False(Prop<Stair>(first, s => s.stairType == Stair.StairType.Up).Activatable);

            down.Activate(first.Player);
            Assert.True(fixture.FramesUntil(() => SceneManager.Instance.CurrentScene != first && fixture.Screen<LoadingScreen>() == null));

            Scene second = SceneManager.Instance.CurrentScene;
            Assert.Equal(2, SceneManager.Instance.FloorNumber);
            Assert.IsType<GenericLevelScript>(second.LevelScript);
            // Reads the private stringBuilder field of the HUD message text through reflection to
            // get the floor title shown.
            object title = typeof(HUD.HUDText).GetField("stringBuilder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ScreenManager.Instance.HudManager.MessageDisplay.Text);
            Assert.Equal("Laboratory Level 2", title.ToString());
            Stair up = Prop<Stair>(second, s => s.stairType == Stair.StairType.Up);
            // The player arrives at the centre of the cell that holds the new floor's up stair.
            Assert.Equal(second.Map.GetCellFromWorldPosition(up.Fixture.Body.Position).Center, second.Player.Fixture.Body.Position);

            PlayerSaveData saved;
            Assert.True(SaveManager.Instance.LoadPlayer("Floorwalker", out saved));
            Assert.Equal(2, saved.CurrentFloor);
            // The save records the new floor and keeps the same seed, 4242.
            Assert.Equal(4242, saved.Seed);
            // GenericLevelScript's taunt for this floor follows five seconds in.
            Assert.True(fixture.FramesUntil(() => ScreenManager.Instance.HudManager.TalkingHead.Visible, 420));
        }

        [Fact]
        public void TheSameSaveRebuildsTheSameFloorAndAnotherSeedAnother()
        {
            // Describes a floor as each prop's type and position, in PropList order.
            System.Func<Scene, string> layout = s => string.Join(";", s.Map.PropList.Select(p => p.GetType().Name + p.Fixture.Body.Position));
            Scene a = EnterFloor(3);
            // Entering floor 3 again from the same save gives the same floor seed and layout; seed
            // 99 gives another layout.
            int seedA = SceneManager.Instance.CurrentFloorSeed;
            string mapA = layout(a);
            Scene b = EnterFloor(3);
            Assert.Equal(seedA, SceneManager.Instance.CurrentFloorSeed);
            Assert.Equal(mapA, layout(b));
            Assert.NotEqual(mapA, layout(EnterFloor(3, 99)));
        }

        [Fact]
        public void DoorsToggleAndTheBossDoorOpensOnlyWhenItsBossesDie()
        {
            Scene scene = EnterFloor(6);
            DoorProp door = Prop<DoorProp>(scene, d => !(d is BossDoor));
            // A plain door toggles between "Close Door" and "Open Door"; once open it no longer
            // blocks ray projectiles.
            door.Activate(scene.Player);
            Assert.Equal("Close Door", door.Name);
            Assert.False(door.SolidToRayProjectiles);
            door.Activate(scene.Player);
            Assert.Equal("Open Door", door.Name);

            BossDoor bossDoor = Prop<BossDoor>(scene);
            // The boss door stays locked and solid while its bosses live.
            bossDoor.Activate(scene.Player);
            Assert.True(bossDoor.IsLocked);
            Assert.True(bossDoor.SolidToRayProjectiles);

            List<Monster> bosses = scene.MonsterManager.Monsters.Where(m => m.BossID == 1).ToList();
            Assert.NotEmpty(bosses);
            // A monster moved to boss ID 2 and passed to HandleBossDeath directly must leave the
            // door locked.
            Monster bystander = scene.MonsterManager.Monsters.First(m => m.BossID != 1);
            bystander.BossID = 2;
            bossDoor.HandleBossDeath(bystander, System.EventArgs.Empty);
            Assert.True(bossDoor.IsLocked);
            // The door is still locked before each boss dies and opens only after the last one;
            // two frames let each death take effect.
            foreach (Monster boss in bosses)
            {
                Assert.True(bossDoor.IsLocked);
                boss.TakeDamage(1000000, DamageType.Projectile, scene.Player, Vector2.UnitX, boss.Fixture.Body.Position);
                fixture.Frames(2);
            }
            Assert.False(bossDoor.IsLocked);
            bossDoor.Activate(scene.Player);
            Assert.False(bossDoor.SolidToRayProjectiles);
        }

        [Fact]
        public void ChestsDropTheirTreasureClassOnceOrSpringTheirTrap()
        {
            Scene scene = EnterFloor(1);
            var chests = scene.Map.PropList.OfType<Container>().ToList();
            Assert.True(chests.Count >= 2);
            // The chest named "Open Chest" uses the floor 1 misc treasure class.
            Assert.Equal("MiscChestFloor1", chests.First(c => c.Name == "Open Chest").TreasureClass);

            // The Super chest's class always drops something; a misc chest may roll nothing.
            Container loot = chests.First(c => c.TreasureClass.StartsWith("Super"));
            Vector2 at = loot.Fixture.Body.Position;
            // The trap is turned off so that this chest drops its loot.
            loot.BoobyTrapped = false;
            loot.Activate(scene.Player);
            int dropped = PickupsNear(scene, at);
            Assert.True(dropped > 0);
            Assert.False(loot.Activatable);
            // A second Activate drops nothing more: the pickup count is unchanged.
            loot.Activate(scene.Player);
            Assert.Equal(dropped, PickupsNear(scene, at));

            // A second chest more than 10 units from the first one.
            Container trap = chests.First(c => c != loot && Vector2.Distance(c.Fixture.Body.Position, at) > 10);
            trap.BoobyTrapped = true;
            // The player is placed 1.5 units beside the trapped chest.
            scene.Player.Fixture.Body.Position = trap.Fixture.Body.Position + new Vector2(1.5f, 0);
            int before = PickupsNear(scene, trap.Fixture.Body.Position);
            int health = scene.Player.Stats.Health;
            trap.Activate(scene.Player);
            // A trapped chest drops no pickups; the player's health must fall within 120 frames.
            Assert.Equal(before, PickupsNear(scene, trap.Fixture.Body.Position));
            Assert.True(fixture.FramesUntil(() => scene.Player.Stats.Health < health, 120));
        }

        [Fact]
        public void SpikesHurtBarrelsExplodeAndCratesBreakIntoLoot()
        {
            Scene scene = EnterFloor(2);
            Player player = scene.Player;

            Barrel barrel = Prop<Barrel>(scene);
            // Moves a barrel 2 units beside the player.
            barrel.Fixture.Body.Position = player.Fixture.Body.Position + new Vector2(2, 0);
            fixture.Frames(2);
            int health = player.Stats.Health;
            // A first 5-point hit leaves the player's health unchanged; a second one makes the
            // barrel go off, hurting the player and leaving the barrel inactive.
            barrel.TakeDamage(5, DamageType.Projectile, player, Vector2.UnitX, barrel.Fixture.Body.Position);
            fixture.Frames(2);
            Assert.Equal(health, player.Stats.Health);
            barrel.TakeDamage(5, DamageType.Projectile, player, Vector2.UnitX, barrel.Fixture.Body.Position);
            Assert.True(fixture.FramesUntil(() => player.Stats.Health < health, 30));
            Assert.False(barrel.IsActive);

            Crate crate = Prop<Crate>(scene, c => c.IsActive);
            Assert.Equal("CrateFloor2", crate.TreasureClass);
            // The crate's class is changed to "Pistol" before it is broken open.
            crate.TreasureClass = "Pistol";
            Vector2 at = crate.Fixture.Body.Position;
            // A 100-point hit breaks the crate: it stops blocking ray projectiles and pickups
            // appear where it stood.
            crate.TakeDamage(100, DamageType.Projectile, player, Vector2.UnitX, at);
            Assert.False(crate.SolidToRayProjectiles);
            Assert.True(PickupsNear(scene, at) > 0);

            FloorSpike spike = Prop<FloorSpike>(scene);
            health = player.Stats.Health;
            spike.OnPlayerCollision(player);
            // The blast above left the player sliding; keep them standing on the spike.
            Assert.True(fixture.FramesUntil(() => { player.Fixture.Body.Position = spike.Fixture.Body.Position; return player.Stats.Health < health; }, 120));
        }

        [Fact]
        public void ComputerShowsAMessageWithLiveButtonNames()
        {
            Scene scene = EnterFloor(1);
            // Activating the computer opens a message box; its private message field, read through
            // reflection, must equal the message after button-name substitution, with no braces
            // left.
            ComputerProp computer = Prop<ComputerProp>(scene);
            Assert.NotNull(computer.Message);
            computer.Activate(scene.Player);
            fixture.Frames(2);
            MessageBoxScreen box = fixture.Screen<MessageBoxScreen>();
            Assert.NotNull(box);
            string shown = (string)typeof(MessageBoxScreen).GetField("message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            Assert.Equal(TextUtil.SubstituteButtonNames(computer.Message.MessageString), shown);
            Assert.DoesNotContain("{", shown);
        }

        [Fact]
        public void MonstersSpawnFromTheBudgetChaseAndDieWithXP()
        {
            Scene scene = EnterFloor(4);
            List<Monster> monsters = scene.MonsterManager.Monsters.ToList();
            Assert.NotEmpty(monsters);
            var kinds = new HashSet<string> { "Zombie", "Charger", "ShieldMonster", "Turret" };
            // Every monster on floor 4 is one of these four kinds.
            Assert.All(monsters, m => Assert.Contains(m.GetType().Name, kinds));

            // A non-turret monster, woken with the player 8 units away, must move more than 0.5
            // units within 120 frames.
            Monster target = monsters.First(m => !(m is Turret));
            Vector2 start = target.Fixture.Body.Position;
            scene.Player.Fixture.Body.Position = start + new Vector2(8, 0);
            target.Awaken();
            Assert.True(fixture.FramesUntil(() => Vector2.Distance(target.Fixture.Body.Position, start) > 0.5f, 120));

            // Killing it must raise the player's XP, or else leave the player above level 1.
            int xp = scene.Player.Stats.CurrentXP;
            target.TakeDamage(1000000, DamageType.Projectile, scene.Player, Vector2.UnitX, target.Fixture.Body.Position);
            Assert.True(fixture.FramesUntil(() => !scene.MonsterManager.Monsters.Contains(target), 300));
            Assert.True(scene.Player.Stats.CurrentXP > xp || scene.Player.Stats.CurrentLevel > 1);
        }

        [Fact]
        public void TheActivateKeyUsesTheNearestPropOncePerPress()
        {
            Scene scene = EnterFloor(2);
            DoorProp door = Prop<DoorProp>(scene, d => !(d is BossDoor));
            // The offset is perpendicular to the door: a horizontal door is approached along Y, a
            // vertical one along X.
            Vector2 side = door.Orientation == DoorProp.OrientationEnum.Horizontal ? Vector2.UnitY : Vector2.UnitX;
            scene.Player.Fixture.Body.Position = door.Fixture.Body.Position + side * 1.5f;
            // The player 1.5 units beside the door must find it as the nearest prop within 10
            // frames.
            Assert.True(fixture.FramesUntil(() => scene.Player.NearestProp == door, 10));

            // E goes down as a frame's input: the door toggles.
            string before = door.Name;
            // E is set down in player 0's current keyboard state and handed to SceneManager for
            // one frame.
            var input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(Keys.E);
            SceneManager.Instance.HandleInput(input, 0);
            fixture.Frames(1);
            Assert.NotEqual(before, door.Name);

            // Pressed again and held over two player updates, it toggles only once.
            var tick = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1 / 60.0));
            // The same input is handled twice with a player update after each; exactly one toggle
            // brings the name back to its first value.
            for (int held = 0; held < 2; held++)
            {
                SceneManager.Instance.HandleInput(input, 0);
                scene.Player.Update(tick);
            }
            Assert.Equal(before, door.Name);
        }

        [Fact]
        public void APropIsDiscoveredOnlyByItsOwnRayReachingThePlayer()
        {
            Scene scene = EnterFloor(2);
            DoorProp door = Prop<DoorProp>(scene, d => !(d is BossDoor));
            Stair down = Prop<Stair>(scene, s => s.stairType == Stair.StairType.Down);
            // Every prop but the door is marked as known, and the door must be discovered within
            // 10 frames from beside it.
            scene.KnownProps.AddRange(scene.Map.PropList);
            scene.KnownProps.RemoveAll(p => p == door);
            Vector2 side = door.Orientation == DoorProp.OrientationEnum.Horizontal ? Vector2.UnitY : Vector2.UnitX;
            scene.Player.Fixture.Body.Position = door.Fixture.Body.Position + side * 1.5f;
            Assert.True(fixture.FramesUntil(() => scene.KnownProps.Contains(door), 10));

            // On the down stair its ray starts inside the player and reports nothing, so the door's
            // earlier hit must not discover it; a step away, in sight, does.
            scene.KnownProps.RemoveAll(p => p == down);
            // 0.2 units from the stair's centre, one frame must not discover it.
            scene.Player.Fixture.Body.Position = down.Fixture.Body.Position + Vector2.UnitX * 0.2f;
            fixture.Frames(1);
            Assert.DoesNotContain(down, scene.KnownProps);
            // 1.5 units away the stair must be discovered within 10 frames.
            scene.Player.Fixture.Body.Position = down.Fixture.Body.Position + Vector2.UnitX * 1.5f;
            Assert.True(fixture.FramesUntil(() => scene.KnownProps.Contains(down), 10));
        }

        [Fact]
        public void AwakeMonstersInReachAttackAndHurtThePlayer()
        {
            // Floor 5 with a fixed seed, 12345.
            Scene scene = EnterFloor(5, 12345);
            Player player = scene.Player;
            // Checks one monster with a melee weapon and one turret.
            foreach (Monster monster in new[] { scene.MonsterManager.Monsters.First(m => m.Weapon is MeleeWeapon), scene.MonsterManager.Monsters.First(m => m is Turret) })
            {
                // Stands SizeRadius + 4 units to the side of the monster.
                Vector2 stand = monster.Fixture.Body.Position + new Vector2(monster.SizeRadius + 4, 0);
                monster.Awaken();
                int damage = 0;
                // Each frame refills health and pins the player in place, so the damage read is
                // that one frame's, for up to 300 frames.
                for (int i = 0; i < 300 && damage == 0; i++)
                {
                    player.Stats.Health = player.Stats.MaxHealth;
                    player.Fixture.Body.Position = stand;
                    fixture.Frames(1);
                    damage = player.Stats.MaxHealth - player.Stats.Health;
                }
                // On failure the message gives the monster's name, its private state and its
                // weapon's state.
                Assert.True(damage > 0, monster.Name + " " + StateOf(monster) + " " + monster.Weapon.WeaponState);
                // Moves the monster 1000 units along both axes before the next monster is checked.
                monster.Fixture.Body.Position += new Vector2(1000);
            }
        }

        [Fact]
        public void APickedUpWeaponDropsTheOldOneOfItsSlotAndThePenhorseGunSpawnsAFairy()
        {
            Scene scene = EnterFloor(1);
            Player player = scene.Player;
            var tick = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1 / 60.0));
            // Sets a PlayerInput whose flags depend on shoot and runs one player update of 1/60 s.
            System.Action<bool> act = shoot => { player.PlayerInput = new PlayerInput(Vector2.Zero, Vector2.UnitY, Vector2.Zero, false, shoot, false, false, false, !shoot, false, !shoot, false, false, false); player.Update(tick); };
            Weapon old = null;
            foreach (string name in new[] { "Shotgun", "Penhorse Gun" })
            {
                // The weapon's pickup is spawned at the player's position; stepping goes on until
                // it is the primary weapon, for up to 60 frames.
                Vector2 at = player.Fixture.Body.Position;
                Weapon weapon = SceneManager.Instance.LootManager.CreatePlayerWeapon(name, scene.Rand);
                scene.PickupManager.SpawnItemPickup(at, weapon, Vector2.Zero);
                Assert.True(fixture.FramesUntil(() => { act(false); return player.PrimaryWeapon == weapon; }, 60));
                fixture.Frames(30);
                // The slot was empty the first time: nothing but the new weapon's own pickup was there.
                Assert.Equal(old != null ? 1 : 0, PickupsNear(scene, at));
                // The weapon that was swapped out has no owner.
                if (old != null)
                    Assert.Null(old.Owner);
                old = weapon;
            }
            // One update with shoot set; a Fairy must appear within 300 frames.
            act(true);
            Assert.True(fixture.FramesUntil(() => scene.MonsterManager.Monsters.Any(m => m is Fairy), 300));
        }

        /// <summary>
        /// Reads Monster's private state field through reflection as text.
        /// </summary>
        private static string StateOf(Monster m)
        {
            return typeof(Monster).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m).ToString();
        }

        [Fact]
        public void ScriptedFloorsRunTheScriptTheLevelTableNames()
        {
            // Pairs of floor and the level script expected on it: 6, 12 and 17.
            foreach (var floor in new[] { (6, typeof(BossFight1LevelScript)), (12, typeof(DungeonBossLevelScript)), (17, typeof(StartEscapeLevelScript)) })
            {
                Scene scene = EnterFloor(floor.Item1);
                Assert.IsType(floor.Item2, scene.LevelScript);
                // Each scripted floor must show the talking head within 300 frames.
                Assert.True(fixture.FramesUntil(() => ScreenManager.Instance.HudManager.TalkingHead.Visible, 300));
                // On floor 12, no monster without ForceSleep may be in the Sleeping state.
                if (floor.Item1 == 12)
                    Assert.All(scene.MonsterManager.Monsters.Where(m => !m.ForceSleep), m => Assert.NotEqual("Sleeping", StateOf(m)));
            }
        }
    }
}
