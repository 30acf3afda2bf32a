/*
 * Runs a boss fight in which the boss cannot be hurt while it hides and sends waves of monsters. A
 * wave is a list of spawn groups played one after another; each group spawns its monsters on a
 * timer and finishes when all are spawned and dead. When a wave ends, the boss taunts, teleports
 * back into the arena and becomes vulnerable, and each hit costs one health point and starts the
 * next wave. LoadContent must run before StartFight because it builds the waves, and
 * UpdateDrOdiousScript must be called every frame to advance them.
 */
namespace ZomLib.Monsters
{
    using System.Collections.Generic;
    using Core;
    using FarseerPhysics.Dynamics;
    using HUD;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Weapons;

    public class DrOdious: Monster
    {
        /// <summary>
        /// Intro is the state before StartFight, WaveFighting holds while a wave runs, and
        /// WaveComplete holds while the taunt plays and after the boss returns.
        /// </summary>
        public enum OdiousState
        {
            Intro,
            WaveFighting,
            WaveComplete
        }

        /// <summary>
        /// Spawn coordinates in each SpawnDef are relative. These offsets shift them into the map
        /// cells used for spawning and for the return teleport, so def (0,0) lands at cell (28,1).
        /// </summary>
        protected static int CELL_OFFSET_X = 28;
        protected static int CELL_OFFSET_Y = 1;

        /// <summary>
        /// One scheduled monster: its relative cell, the seconds after its group is enabled, the
        /// monster name, and whether it has already appeared.
        /// </summary>
        protected class SpawnDef
        {
            public int X;
            public int Y;
            public float Delay;
            public string Name;
            public bool Spawned;
        }

        protected class SpawnGroup
        {
            public  List<SpawnDef> Defs = new List<SpawnDef>();

            protected List<Monster> monsters = new List<Monster>();
            protected float timer;
            protected int spawnCount;

            public bool Enabled;

            /// <summary>
            /// An empty Defs list counts as all spawned at once, so such a group completes
            /// immediately.
            /// </summary>
            protected bool AllSpawned
            {
                get { return spawnCount == Defs.Count; }
            }

            /// <summary>
            /// Returns true only after every def has spawned and every monster it spawned is no
            /// longer alive.
            /// </summary>
            public bool IsGroupComplete()
            {
                var ret = AllSpawned;
                if (AllSpawned)
                {
                    foreach (var monster in monsters)
                    {
                        if (monster.IsAlive)
                        {
                            ret = false;
                            break;
                        }
                    }
                }

                return ret;
            }

            public void Update(GameTime gameTime)
            {
                if (Enabled && !AllSpawned)
                {
                    var scene = Singleton<SceneManager>.Instance.CurrentScene;
                    var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // The timer advances only while the group is enabled and still spawning, so
                    // delays count from when the group is enabled, not from level start.
                    timer += elapsed;
                    // Every due def spawns in the same frame, so defs with equal delays, like the
                    // four Vanguards at 1 s, appear together.
                    foreach (var def in Defs)
                    {
                        if (timer > def.Delay && !def.Spawned)
                        {
                            var worldPos = scene.Map.GetWorldPositionFromCell(def.X + CELL_OFFSET_X, def.Y + CELL_OFFSET_Y);
                            var newMonster = scene.MonsterManager.SpawnBasicMonsterByName(def.Name, worldPos, true);
                            newMonster.LoadContent(scene.ContentManager);
                            monsters.Add(newMonster);

                            // Marking the def as spawned stops it from spawning again on later
                            // frames, and spawnCount drives AllSpawned.
                            def.Spawned = true;
                            spawnCount++;

                            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddSmoke(
                                    worldPos,
                                    Vector2.Zero,
                                    1.5f, Color.White);
                        }
                    }
                }
            }
        }

        protected class Wave
        {
            public string TauntString;
            public string PainString;

            protected int currentGroup;
            public List<SpawnGroup> Groups = new List<SpawnGroup>();

            /// <summary>
            /// A wave is complete only when its last group is the current one and that group is
            /// complete.
            /// </summary>
            public bool IsWaveComplete()
            {
                return currentGroup == Groups.Count - 1 && Groups[currentGroup].IsGroupComplete();
            }

            public void Start()
            {
                Groups[currentGroup].Enabled = true;
            }

            /// <summary>
            /// When the current group finishes, it is disabled and the next one is enabled, and
            /// that group's own timer starts from zero. On the last group nothing advances, which
            /// leaves IsWaveComplete to report the end.
            /// </summary>
            internal void Update(GameTime gameTime)
            {
                if (Groups[currentGroup].IsGroupComplete())
                {
                    if (currentGroup < Groups.Count - 1)
                    {
                        Groups[currentGroup].Enabled = false;
                        currentGroup++;
                        Groups[currentGroup].Enabled = true;
                    }
                }
                else
                {
                    Groups[currentGroup].Update(gameTime);
                }
            }
        }

        protected OdiousState odiousState;
        protected List<Wave> waves;
        protected int currentWave;
        /// <summary>
        /// Starts true, so the boss cannot be hit before the first wave ends.
        /// </summary>
        protected bool invulnerable =true;

        public DrOdious(
            Fixture fixture, 
            Hitbox hitbox) 
            : base(fixture, hitbox)
        {
            fixture.Body.BodyType = BodyType.Dynamic;
            fixture.Body.FixedRotation = true;
            ChangeState(Monster.State.Sleeping);
        }

        public override void LoadContent(ContentManager content)
        {
            var rand = Singleton<SceneManager>.Instance.CurrentScene.Rand;
            renderDimensions = new Vector2(SizeRadius * 2);
            base.LoadContent(content);

            waves = new List<Wave>();

            var oldBones = new Wave()
                {
                    TauntString = "Ha! Those were just the bones of my monsters! Imagine if they had skin!" ,
                    PainString = "OWWWW!"
                };
            var startupGroup = new SpawnGroup()
                {
                    Defs = new List<SpawnDef>
                        {
                           new SpawnDef   {Delay= 0.01f,  Name="Skeleton Archer",X = 0, Y=0 },
                           new SpawnDef   {Delay= 1f,  Name="Skeleton Archer",X = 6, Y=0 },
                           new SpawnDef   {Delay= 2f,  Name="Skeleton Archer",X = 6, Y=6 },
                           new SpawnDef   {Delay= 3f,  Name="Skeleton Archer",X = 0, Y=6 }
                        }
                };
            var monsterGroup2 = new SpawnGroup();
            // Twenty-five Bone Terrors spawn 1.2 s apart, the last at 28.8 s, cycling over the 7x7
            // grid: i=0 gives (3,0), i=1 gives (6,3), and i=2 gives (9 % 7 = 2, 6).
            for (int i = 0; i < 25; i++)
            {
                var groupDef =
                new SpawnDef()
                    {
                        Delay = 1.2f * i,
                        Name = "Bone Terror",
                        X = ((i + 1)*3)%7,
                        Y = (i * 3)%7
                    };
                monsterGroup2.Defs.Add(groupDef);
            }
            oldBones.Groups.Add(startupGroup);
            oldBones.Groups.Add(monsterGroup2);

            var robots = new Wave()
                {
                    TauntString = "Evil help is so hard to find these days...",
                    PainString = "GAAAH!"
                };
            var turretGroup1 = new SpawnGroup();
            turretGroup1.Defs.Add(new SpawnDef()
                {
                    Delay = 1f,
                    Name = "Rocket Turret",
                    X = 3,
                    Y = 3
                });

            // The paired offsets give the four diagonals, starting with (-1,1) for i=0. Turrets
            // sit one cell from the centre (3,3), for example at (2,4), and Vanguards sit three
            // cells out, for example at (0,6).
            var xSpot = new List<int> { -1, -1, 1, 1 };
            var ySpot = new List<int> { 1, -1, 1, -1 };
            for (int i = 0; i < 4; i++)
            {
                var robotTurret =
                    new SpawnDef()
                        {
                            Delay = i + 1,
                            Name = "Advanced Turret",
                            X = xSpot[i] + 3,
                            Y = ySpot[i] + 3
                        };
                turretGroup1.Defs.Add(robotTurret);
            }

            var robotGroup1 = new SpawnGroup();

            for (int i = 0; i < 4; i++)
            {
                var vanguardRobot =
                    new SpawnDef()
                        {
                            Delay = 1,
                            Name = "Vanguard",
                            X = xSpot[i] * 3 + 3,
                            Y = ySpot[i] * 3 + 3
                        };
                robotGroup1.Defs.Add(vanguardRobot);
            }

            var robotGroup2 = new SpawnGroup();
            // Thirty Nibblers spawn every 0.5 s from 4 s on, on random cells from 0 to 5 in each
            // axis, because the upper bound of Next is exclusive.
            for (int i = 0; i < 30; i++)
            {
                var monsterGroup3 =
                new SpawnDef()
                    {
                        Delay = 0.5f * i + 4f,
                        Name = "Nibbler",
                        X = rand.Next(0,6),
                        Y = rand.Next(0,6)
                    };
                robotGroup2.Defs.Add(monsterGroup3);
            }


            robots.Groups.Add(turretGroup1);
            robots.Groups.Add(robotGroup1);
            robots.Groups.Add(robotGroup2);

            var bigRobots = new Wave()
                {
                    TauntString = "Is that supposed to impress me? I have a doctorate you know!",
                    PainString = string.Empty,
                };

            var bigRobotGroup = new SpawnGroup();
            var bigRobot = new SpawnDef()
                {
                    Delay = 1.5f,
                    Name = "Devastator Prime",
                    X = 5,
                    Y = 3
                };
            var bigRobot2 = new SpawnDef()
            {
                Delay = 1.5f,
                Name = "Devastator Prime",
                X = 0,
                Y = 3
            };
            bigRobotGroup.Defs.Add(bigRobot);
            bigRobotGroup.Defs.Add(bigRobot2);

            // Fifteen extra spawns come every 4 s from 6 s to 62 s along column 0. Next(0,2)
            // returns 0 or 1, so each one is a Zoombie or a Skeleton Archer with even odds.
            for (int i = 0; i < 15; i++)
            {
                var finalWaveGroup =
                    new SpawnDef()
                        {
                            Delay = 4 * i + 6,
                            Name = rand.Next(0,2) > 0? "Zoombie" : "Skeleton Archer",
                            X = 0,
                            Y = rand.Next(0,6)
                        };
                bigRobotGroup.Defs.Add(finalWaveGroup);
            }
            bigRobots.Groups.Add(bigRobotGroup);

            waves.Add(oldBones);
            waves.Add(robots);
            waves.Add(bigRobots);

            // There is one health point per wave, so health matches the number of hits the fight
            // takes.
            MaxHealth = waves.Count;
            Health = MaxHealth;
        }

        public void StartFight()
        {
            ChangeOdiousState(OdiousState.WaveFighting);
        }

        public void ChangeOdiousState(OdiousState state)
        {
            odiousState = state;
            switch (state)
            {
               // Hiding the boss before the wave starts keeps it invulnerable for the whole wave.
               case OdiousState.WaveFighting:
                    TeleportAway();
                   StartWave(currentWave);
                   break;
                case OdiousState.WaveComplete:
                   // TeleportBack is the talking head's completion callback, so the boss returns
                   // only after the taunt finishes. The currentWave index is passed to Format as
                   // {0}.
                   GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
                       string.Format(waves[currentWave].TauntString, currentWave),
                       TeleportBack);
                   break;
            }
        }

        protected void TeleportAway()
        {
            // The old position is kept so the smoke appears where the boss vanished, not where it
            // lands.
            var worldPos = fixture.Body.Position ;
            invulnerable = true;

            // The hiding place is map cell (0,0), outside the offset spawn area.
            fixture.Body.Position = Singleton<SceneManager>.Instance.CurrentScene.Map.GetWorldPositionFromCell(0, 0);
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddSmoke(
                        worldPos,
                        Vector2.Zero,
                        2.5f, Color.White);
        }

        protected void TeleportBack(HUD.TalkingHeadPanel panel)
        {
            invulnerable = false;

            // Next(0,6) returns 0 to 5, so the boss reappears on a random cell with x from 28 to
            // 33 and y from 1 to 6.
            var x = Singleton<SceneManager>.Instance.CurrentScene.Rand.Next(0, 6) + CELL_OFFSET_X;
            var y = Singleton<SceneManager>.Instance.CurrentScene.Rand.Next(0, 6) + CELL_OFFSET_Y;

            fixture.Body.Position = Singleton<SceneManager>.Instance.CurrentScene.Map.GetWorldPositionFromCell(x,y);
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddSmoke(
                fixture.Body.Position,
                Vector2.Zero,
                2.5f, Color.White);
        }

        public override void TakeDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, 
            Vector2 direction, Vector2 hitPoint)
        {
            // Hits that land while the boss is hidden are ignored entirely.
            if (!invulnerable)
            {
                // Before the last wave, a hit plays the pain line, removes one health point and
                // immediately starts the next wave, which teleports the boss away again. On the
                // last wave, the hit only removes health.
                if (currentWave < waves.Count - 1)
                {
                    GameStateManagement.ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
                        string.Format(waves[currentWave].PainString, currentWave),
                        null);

                    ApplyDamage(1, damageType, weaponOwner, direction);
                    currentWave++;
                    ChangeOdiousState(OdiousState.WaveFighting);
                }
                else
                {
                    ApplyDamage(1, damageType, weaponOwner, direction);
                }
            }
        }

        /// <summary>
        /// Starts the wave at currentWave by enabling its first group.
        /// </summary>
        protected void StartWave(int waveNum)
        {
            waves[currentWave].Start();
        }

        /// <summary>
        /// While fighting, the wave either finishes, which switches to WaveComplete and so fires
        /// the taunt once, or advances. In any other state nothing happens, which also stops
        /// spawning during the taunt.
        /// </summary>
        public void UpdateDrOdiousScript(GameTime gameTime)
        {
            if (odiousState == OdiousState.WaveFighting)
            {
                if (waves[currentWave].IsWaveComplete())
                {
                    ChangeOdiousState(OdiousState.WaveComplete);
                }
                else
                {
                    waves[currentWave].Update(gameTime);
                }
            }
        }
    }
}
