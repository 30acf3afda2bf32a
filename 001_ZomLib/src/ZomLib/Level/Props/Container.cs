/*
 * Builds loot chests as rectangular physics props whose floor number sets both the treasure class
 * used for drops and the trap damage. Construction creates the fixture in the current scene's
 * world, then LoadContent fills in the name, treasure class and texture; Super chests also start a
 * self-rescheduling particle timer and draw a halo. Activating opens the chest once: it switches
 * to the open texture, stops being activatable, and then either drops loot or, if BoobyTrapped,
 * sets off a delayed explosion instead.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Core;
using FarseerPhysics;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Stats;
using ZomLib.Effects;
using ZomLib.Level.Props;
using ZomLib.Audio;

namespace ZomLib.Level.Props {
    public class Container : Prop {
        public enum ContainerTypeEnum { Misc, Ammo, Health, Weapon, Super };

        /// <summary>
        /// Set once by Activate and never cleared; it selects the open texture and ends the
        /// particle chain.
        /// </summary>
        protected bool opened;
        protected ContainerTypeEnum containerType;

        /// <summary>
        /// Created and initialized for every chest in LoadContent, but only used when the chest is
        /// booby trapped.
        /// </summary>
        protected Explosion explosionTrap;
        protected int damage;

        /// <summary>
        /// Holds the pending particle timer, or null between firings, so CreateParticleTrail never
        /// starts a second chain.
        /// </summary>
        protected Timer particleTimer;

        /// <summary>
        /// The treasuer-class corresponding to the contents of this chest.
        /// </summary>
        public string TreasureClass { get; set; }

        /// <summary>
        /// Whether or not the contents of this chest are booby trapped.
        /// </summary>
        public bool BoobyTrapped { get; set; }

        /// <summary>
        /// Side length of the square body made by the public constructor, and the distance along
        /// negative Y at which loot drops, whatever size was passed in.
        /// </summary>
        private static float CONTAINER_SIZE = 1.5f;
        private static float DENSITY = 500;

        /// <summary>
        /// Seconds between halo particles on a Super chest.
        /// </summary>
        protected static float PARTICLE_RATE = 0.3f;

        /// <summary>
        /// Seconds between the trap cue and the explosion.
        /// </summary>
        private static float TRIGGER_DELAY = 0.85f;

        private static float FORCE = 1000f;
        /// <summary>
        /// Base trap damage before LoadContent applies the floor multiplier.
        /// </summary>
        private static int DAMAGE = 30;
        private static float EXPLOSION_RADIUS = 7.5f;

        private static string CLOSED_NAME_MISC = "Open Chest";
        private static string OPEN_TEXTURE_MISC = "chest_open_64_64";
        private static string CLOSED_TEXTURE_MISC = "chest_closed_64_64";

        private static string CLOSED_NAME_SUPER = "Open Glowing Chest";
        private static string OPEN_TEXTURE_SUPER = "super_chest_open_64_64";
        private static string CLOSED_TEXTURE_SUPER = "super_chest_closed_64_64";

        private static string CLOSED_NAME_AMMO = "Open Ammo Box";
        private static string OPEN_TEXTURE_AMMO = "ammo_chest_open_64_64";
        private static string CLOSED_TEXTURE_AMMO = "ammo_chest_closed_64_64";

        private static string CLOSED_NAME_HEALTH = "Open Med Kit";
        private static string OPEN_TEXTURE_HEALTH = "health_chest_open_64_64";
        private static string CLOSED_TEXTURE_HEALTH = "health_chest_closed_64_64";

        private static string CLOSED_NAME_WEAPON = "Open Weapon Box";
        private static string OPEN_TEXTURE_WEAPON = "weapon_chest_open_64_64";
        private static string CLOSED_TEXTURE_WEAPON = "weapon_chest_closed_64_64";

        /// <summary>
        /// Creates a chest at the given position.
        /// </summary>
        /// <param name="position">The world position.</param>
        /// <param name="floorNumber">The floor on which the chest exists.</param>
        public Container(Vector2 position, int floorNumber, ContainerTypeEnum containerType) : this(position, floorNumber, new Vector2(CONTAINER_SIZE), containerType) { }

        /// <summary>
        /// LoadContent runs last, after containerType is stored, because its switch reads it;
        /// BoobyTrapped starts false and is set from outside.
        /// </summary>
        protected Container(Vector2 position, int floorNumber, Vector2 size, ContainerTypeEnum containerType) : base(FixtureFactory.CreateRectangle(SceneManager.Instance.CurrentScene.World, size.X, size.Y, DENSITY, position)) {
            this.renderDimensions = size;
            this.spriteSheetIndexName = CLOSED_TEXTURE_MISC;
            this.containerType = containerType;
            BoobyTrapped = false;
            
            LoadContent(floorNumber);
        }

        /// <summary>
        /// Load associated content for the chest at the given floor.
        /// </summary>
        /// <param name="floorNumber"></param>
        protected void LoadContent(int floorNumber) {
            explosionTrap = new Explosion();
            explosionTrap.Initialize();

            // Damage grows by 30% of the base per floor and is truncated to an int: floor 0 gives
            // 30, and floor 2 gives 30 × 1.6 = 48.
            damage = (int)(DAMAGE * (1.0f + floorNumber * 0.3f));

            // The treasure class is the type prefix plus the floor number; for example, an Ammo
            // chest on floor 2 gets "AmmoChestFloor2".
            switch (this.containerType) {
                case ContainerTypeEnum.Misc:
                    TreasureClass = "MiscChestFloor" + floorNumber;
                    Name = CLOSED_NAME_MISC;
                    break;
                case ContainerTypeEnum.Ammo:
                    TreasureClass = "AmmoChestFloor" + floorNumber;
                    Name = CLOSED_NAME_AMMO;
                    break;
                case ContainerTypeEnum.Health:
                    TreasureClass = "HealthChestFloor" + floorNumber;
                    Name = CLOSED_NAME_HEALTH;
                    break;
                case ContainerTypeEnum.Weapon:
                    TreasureClass = "WeaponChestFloor" + floorNumber;
                    Name = CLOSED_NAME_WEAPON;
                    break;
                case ContainerTypeEnum.Super:
                    TreasureClass = "SuperChestFloor" + floorNumber;
                    Name = CLOSED_NAME_SUPER;
                    CreateParticleTrail();
                    break;
            }

            // The constructor's placeholder is always the closed Misc texture, so this call
            // replaces it with the closed texture for the real type.
            SetTextureName();
        }

        /// <summary>
        /// Schedules a timer of PARTICLE_RATE seconds that emits one light-blue particle half the
        /// render height along Y from the body, then clears particleTimer and schedules itself
        /// again while the chest is closed, giving one particle per interval until it opens. The ??
        /// keeps a timer that is already pending instead of stacking a second one.
        /// </summary>
        private void CreateParticleTrail() {
            particleTimer = particleTimer ?? SceneManager.Instance.CurrentScene.Timers.Create(PARTICLE_RATE, false, (emitParticle) => {
                SceneManager.Instance.CurrentScene.EffectsManager.AddChampionParticles(
                    this.Fixture.Body.Position + new Vector2(0, renderDimensions.Y / 2),
                    Vector2.Zero,
                    Color.LightBlue,
                    1
                );

                // This must be cleared before rescheduling; otherwise the ?? would keep the spent
                // timer and the chain would stop.
                particleTimer = null;
                if (!opened) {
                    CreateParticleTrail();
                }
            });
        }

        /// <summary>
        /// Sets which texture index to render based on the container state.
        /// </summary>
        protected void SetTextureName() {
            switch (this.containerType) {
                case ContainerTypeEnum.Misc:
                    spriteSheetIndexName = opened ? OPEN_TEXTURE_MISC : CLOSED_TEXTURE_MISC;
                    break;
                case ContainerTypeEnum.Ammo:
                    spriteSheetIndexName = opened ? OPEN_TEXTURE_AMMO : CLOSED_TEXTURE_AMMO;
                    break;
                case ContainerTypeEnum.Health:
                    spriteSheetIndexName = opened ? OPEN_TEXTURE_HEALTH: CLOSED_TEXTURE_HEALTH;
                    break;
                case ContainerTypeEnum.Weapon:
                    spriteSheetIndexName = opened ? OPEN_TEXTURE_WEAPON : CLOSED_TEXTURE_WEAPON;
                    break;
                case ContainerTypeEnum.Super:
                    spriteSheetIndexName = opened ? OPEN_TEXTURE_SUPER : CLOSED_TEXTURE_SUPER;
                    break;
            }
        }

        /// <summary>
        /// Open the chest.
        /// </summary>
        /// <param name="player"></param>
        public override void Activate(Player player) {
            // The opened flag and Activatable = false together make a second activation do
            // nothing, so loot or the trap fires only once.
            if (!opened) {
                opened = true;
                SetTextureName();
                this.Activatable = false;
                this.ShowCallout = false;

                // A trapped chest drops no loot and plays only the trap cue, not the open cue.
                if (BoobyTrapped) {
                    TriggerTrap();
                } else {
                    // Super chests drop loot at quality 3 instead of 1.
                    float lootQuality = 1.0f;
                    if(containerType == ContainerTypeEnum.Super) {
                        lootQuality = 3.0f;
                    }
                    SceneManager.Instance.LootManager.DropLoot(Fixture.Body.Position + new Vector2(0, -CONTAINER_SIZE), SceneManager.Instance.CurrentScene.Rand, TreasureClass, lootQuality);
                    AudioManager.Instance.PlayCue("container_open", this.Fixture.Body.Position);
                }
            }
        }

        protected void TriggerTrap() {
            AudioManager.Instance.PlayCue("trap_trigger", this.Fixture.Body.Position);
            // The explosion has no weapon user and centres on the chest's position at the moment
            // the timer fires.
            SceneManager.Instance.CurrentScene.Timers.Create(TRIGGER_DELAY, false, delay => {
                explosionTrap.CreateExplosion(null, Fixture.Body.Position, 3.0f, EXPLOSION_RADIUS, FORCE, damage);
            });
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            // The halo is drawn before the chest sprite, at origin 128 and shifted half the render
            // height along negative Y, in the same light blue as the particles.
            if (containerType == ContainerTypeEnum.Super) {
                spriteBatch.Draw(
                    SceneManager.Instance.CurrentScene.AssetManager.MonsterSpriteSheet.Texture,
                    this.Fixture.Body.Position - new Vector2(0, renderDimensions.Y / 2),
                    SceneManager.Instance.CurrentScene.AssetManager.MonsterSpriteSheet.SourceRectangle("champion_halo"),
                    Color.LightBlue,
                    0.0f,
                    new Vector2(128),
                    scale,
                    SpriteEffects.None,
                    -0.5f
                );
            }

            base.Draw(gameTime, spriteBatch);
        }
    }
}
