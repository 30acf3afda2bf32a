/*
 * Runs the player character each frame and connects it to physics, weapons, loot and the HUD.
 * Update is the hub: it refreshes body properties from stats, regenerates health, applies
 * movement, resolves the aim direction, fires, and uses props. It then handles timed pickups,
 * reload on release, weapon cycling, the comparison preview and minimap zoom, and finally records
 * the input so the next frame can detect button edges. LoadContent must run before Update because
 * it creates the model and sets up the body and weapons. Stats, weapons and selection changes are
 * reported to listeners through events that the property setters raise.
 */
using System;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;
using ZomLib.Weapons;
using System.Xml.Serialization;
using ZomLib.Stats;
using ZomLib.Items;
using GameStateManagement;
using ZomLib.Level.Props;
using ZomLib.Input;
using ZomLib.HUD;
using ZomDataTypes;
using Microsoft.Xna.Framework.Audio;
using ZomLib.Audio;

namespace ZomLib
{
    /// <summary>
    /// A physics-backed character that also acts as the weapon user: weapons call back into it for
    /// stats, ammo, muzzle position, aim and audio.
    /// </summary>
    public class Player : PhysicsObject, IWeaponUser
    {
        public delegate void NearestItemChangedHandler(AbstractPickup nearestPickup);
        public delegate void LastTargetChangedHandler(Monsters.Monster monster);
        public delegate void NearestPropChangedHandler(Prop nearestProp);
        public delegate void ItemHighlightChangedHandler(bool activated);
        public delegate void WeaponChangedHandler(Weapon currentWeapon);

        public event NearestItemChangedHandler NearestItemChanged;
        public event LastTargetChangedHandler LastTargetChanged;
        public event NearestPropChangedHandler NearestPropChanged;
        public event ItemHighlightChangedHandler ItemHighlightChanged;
        public event WeaponChangedHandler WeaponChanged;
        public event EventHandler MinimapZoomIn;
        public event EventHandler MinimapZoomOut;
        public event EventHandler PlayerDied;

        /// <summary>
        /// Radius of the collision body in world units. It is also used as the muzzle distance from
        /// the body centre.
        /// </summary>
        public static readonly float PHYSICS_SIZE = 0.9f;
        /// <summary>
        /// Half of the drawn width and height. LoadContent doubles it to get a 3 by 3 render size.
        /// </summary>
        public static readonly float RENDER_SIZE = 1.5f;
        private static float PLAYER_FRICTION = 0.0f;
        private static float PLAYER_RESTITUTION = 0.0f;
        /// <summary>
        /// High damping makes the body stop quickly once impulses from input end.
        /// </summary>
        private static float PLAYER_LINEAR_DAMPING = 10.0f;

        /// <summary>
        /// Number of consecutive Update calls the pickup button must be held, with an item nearby,
        /// before the item is taken.
        /// </summary>
        private static readonly int PICKUP_COUNTER_REQUIRED = 15;

        //these must be set properly, or you'll get null references when initializing the player
        private static string STARTING_PRIMARY = "Shotgun";
        /// <summary>
        /// Loot names passed to the loot manager in GiveDefaultWeapons. The returned weapons are
        /// dereferenced at once.
        /// </summary>
        private static string STARTING_SECONDARY = "Pistol";
        private static string STARTING_MELEE = "Bat";

        [XmlIgnore]
        public Scene Scene { get; set; }

        [XmlIgnore]
        public bool IsMotionInputEnabled { get; set; }
        [XmlIgnore]
        public bool CanAttack { get; set; }
        public bool HasBeenInitialized { get; set; }

        public CarryTypeEnum CurrentWeaponType { get; set; }

        protected Vector2 lastAimingVector;
        [XmlIgnore]
        public Vector2 LastAimingVector
        {
            get { return lastAimingVector; }
        }

        protected PlayerInput lastPlayerInput;
        [XmlIgnore]
        public PlayerInput PlayerInput { get; set; }

        [XmlAttribute]
        protected Weapon primaryWeapon;
        /// <summary>
        /// Assigning through the property also makes this player the weapon's owner, so the value
        /// must not be null. Writes to the field skip this step.
        /// </summary>
        public Weapon PrimaryWeapon
        {
            get { return primaryWeapon; }
            set 
            { 
                primaryWeapon = value;
                primaryWeapon.Owner = this;
            }
        }

        [XmlAttribute]
        protected Weapon secondaryWeapon;
        public Weapon SecondaryWeapon
        {
            get { return secondaryWeapon; }
            set
            {
                secondaryWeapon = value;
                secondaryWeapon.Owner = this;
            }
        }

        [XmlAttribute]
        protected Weapon meleeWeapon;
        public Weapon MeleeWeapon
        {
            get { return meleeWeapon; }
            set
            {
                meleeWeapon = value;
                meleeWeapon.Owner = this;
            }
        }

        [XmlAttribute]
        protected Weapon currentWeapon;
        /// <summary>
        /// Every assignment through this setter raises WeaponChanged, even when the value is
        /// unchanged. Direct writes to currentWeapon, as in RemoveAllWeapons and
        /// GiveWeaponForCharacterScreen, raise nothing.
        /// </summary>
        public Weapon CurrentWeapon
        {
            get { return currentWeapon; }
            set 
            { 
                currentWeapon = value;

                if (WeaponChanged != null)
                {
                    WeaponChanged(currentWeapon);
                }
            }
        }

        protected AbstractPickup nearestPickup;
        [XmlIgnore]
        public AbstractPickup NearestPickupItem
        {
            get { return nearestPickup; }
            set 
            {
                nearestPickup = value;

                if (NearestItemChanged != null)
                {
                    NearestItemChanged(nearestPickup);
                }
            }
        }

        protected Prop nearestProp;
        [XmlIgnore]
        public Prop NearestProp
        {
            get { return nearestProp; }
            set 
            { 
                nearestProp = value;

                if (NearestPropChanged != null)
                {
                    NearestPropChanged(nearestProp);
                }
            }
        }

        protected Monsters.Monster lastTarget;
        [XmlIgnore]
        public Monsters.Monster LastTarget
        {
            get { return lastTarget; }
            set 
            { 
                lastTarget = value;

                if (LastTargetChanged != null)
                {
                    LastTargetChanged(lastTarget);
                }
            }
        }

        protected bool highlightItems;
        [XmlIgnore]
        public bool HighlightItems
        {
            get { return highlightItems; }
            // Unlike the other notifying setters, this one raises ItemHighlightChanged only when
            // the value actually flips. Update can therefore write it every frame without flooding
            // listeners.
            set 
            {
                bool oldVal = highlightItems;

                highlightItems = value;

                if (highlightItems != oldVal)
                {
                    if (ItemHighlightChanged != null)
                    {
                        ItemHighlightChanged(highlightItems);
                    }
                }
            }
        }

        public float Radius
        {
            get { return PHYSICS_SIZE; }
        }

        [XmlIgnore]
        public Vector2 Position
        {
            get { return this.Fixture.Body.Position; }
        }

        protected PlayerStats stats;
        public PlayerStats Stats
        {
            get
            {
                return stats;
            }
            // The handler is detached from the previous stats before it is attached to the new
            // ones, so a replaced stats object can no longer trigger level-up effects. The new
            // value must not be null.
            set
            {
                if (stats != null)
                {
                    stats.LevelUpEvent -= HandleLevelUp;
                }

                stats = value;
                stats.LevelUpEvent += HandleLevelUp;
            }
        }

        /// <summary>
        /// Fractional hit points gathered between whole-point payouts in UpdateHealthRegen.
        /// </summary>
        protected float partialHPRegen;
        /// <summary>
        /// Seconds since the last regeneration payout. It keeps any leftover past one second.
        /// </summary>
        protected float healthRegenTimer;

        protected bool isAlive;
        public bool IsAlive
        {
            get { return isAlive; }
        }

        /// <summary>
        /// The constructor starts the player alive with fresh stats, facing right, with movement
        /// and attacks enabled.
        /// </summary>
        public Player()
        {
            this.Stats = new PlayerStats();
            lastAimingVector = Vector2.UnitX;
            this.isAlive = true;
            this.HasBeenInitialized = false;

            this.IsMotionInputEnabled = true;
            this.CanAttack = true;

            this.emitter = new AudioEmitter();
        }

        /// <summary>
        /// A level-up fully heals the player and shows popup, particle and sound effects at the
        /// current body position. Scene must be set before stats can level.
        /// </summary>
        public void HandleLevelUp(object sender, EventArgs e)
        {
            this.stats.Health = stats.MaxHealth;
            this.Scene.EffectsManager.AddLevelUpPopup(Position);
            this.Scene.EffectsManager.AddLevelUpShower(Position);
            Core.Singleton<AudioManager>.Instance.PlayCue("level_up", GetAudioEmitter());
        }

        /// <summary>
        /// Counts frames, not seconds, toward PICKUP_COUNTER_REQUIRED.
        /// </summary>
        protected float pickupCounter;
        /// <summary>
        /// Set after a pickup and cleared only when the pickup button is released. This stops one
        /// long press from taking several items and stops the release from also counting as a
        /// reload.
        /// </summary>
        protected bool justPickedUpAnItem;

        protected PlayerModel playerModel;

        protected AudioEmitter emitter;

        protected string armSpriteIndex;
        protected Vector2 armTextureOrigin;
        protected Vector2 armAnchor;
        protected Vector2 localMeleeAnchor;

        /// <summary>
        /// Damage taken while dead is ignored, so death is processed once.
        /// </summary>
        public override void TakeDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, Vector2 direction, Vector2 hitPoint)
        {
            if (this.isAlive)
            {
                int defrat = CalcUtil.GetDefenseFromDef(stats.Defense);
                // Defense reduction is capped at 90 percent, so every hit does at least a tenth of
                // its damage. A rating of 30 gives a factor of 0.7. A rating of 150 is capped and
                // gives 0.1.
                float percentreduction = 1f - Math.Min(.90f, ((float)defrat / 100f));
                // At least one point is always lost. For example, 10 damage with a factor of 0.7
                // truncates to 7. 5 damage with a factor of 0.1 is 0.5, which is raised to 1.
                int adjustedDamage = (int)Math.Max(1, (float)damage * percentreduction);
                // This line writes a debug trace of each hit to the console.
                Console.Out.WriteLine("Hit for {0}. DEF={1}, defRating={2}, Reduction={3}, Final dmg={4}", damage, stats.Defense, defrat, percentreduction, adjustedDamage);
                stats.Health -= adjustedDamage;
                // The intensity is measured against the health left after the hit and capped at 1.
                // For example, 7 damage with 50 health left gives 21 / 50 = 0.42, which drives
                // both the camera shake and the controller rumble.
                float splatterIntensity = Math.Min((float)(adjustedDamage * 3) / (float)stats.Health, 1f);
                Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddBlood(Fixture.Body.Position, direction, Color.Red);
                Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddBloodSplat(Fixture.Body.Position, Radius, Color.Red);
                Core.Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddCameraShake(splatterIntensity, 0.3f);
                Core.Singleton<RumbleManager>.Instance.AddRumble(
                    ScreenManager.Instance.GetControllingPlayer().Value,
                    splatterIntensity, //x
                    splatterIntensity, //y
                    0.3f);
                Core.Singleton<AudioManager>.Instance.PlayCue("hurt", GetAudioEmitter());
                // The base class receives the unreduced damage value, not adjustedDamage.
                base.TakeDamage(damage, damageType, weaponOwner, direction, hitPoint);
                // On death the body is made static so it no longer moves or gets pushed. Any
                // reload in progress is cancelled before PlayerDied is raised.
                if (stats.Health <= 0)
                {
                    this.isAlive = false;
                    Fixture.Body.IsStatic = true;
                    if (CurrentWeapon != null)
                    {
                        CurrentWeapon.CancelReload();
                    }
                    if (PlayerDied != null)
                    {
                        PlayerDied(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The muzzle point is one body radius from the centre along the aim, shifted by the render
        /// offset. With the default radius of 0.9 and aim (1, 0), it sits 0.9 units to the right.
        /// </summary>
        public Vector2 GetWorldMuzzlePosition()
        {
            return Fixture.Body.WorldCenter + Radius * LastAimingVector + this.renderOffset;
        }

        /// <summary>
        /// The muzzle point used for drawing is pushed half a radius further out. With radius 0.9
        /// it sits 1.35 units along the aim.
        /// </summary>
        public Vector2 GetWorldMuzzlePositionForRendering()
        {
            return Fixture.Body.WorldCenter + Radius * 1.5f * LastAimingVector + this.renderOffset;
        }

        public Vector2 GetLocalMuzzlePosition()
        {
            return Fixture.Body.LocalCenter + Radius * LastAimingVector + this.renderOffset;
        }

        public Vector2 GetAimingVector()
        {
            return LastAimingVector;
        }

        public AudioEmitter GetAudioEmitter()
        {
            return this.emitter;
        }

        /// <summary>
        /// The scene's asset manager must be loaded first, because both the model and the sprite
        /// sheet come from it.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            this.renderDimensions = new Vector2(RENDER_SIZE * 2);

            //model
            playerModel = new PlayerModel();
            playerModel.LoadContent(
                content,
                this,
                Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.PlayerSpriteSheet);
            this.spriteSheet = Core.Singleton<SceneManager>.Instance.CurrentScene.AssetManager.PlayerSpriteSheet;

            // Fixed rotation keeps the body from spinning on contact, since facing comes only from
            // the aim vector.
            Fixture.Body.BodyType = BodyType.Dynamic;
            Fixture.Body.FixedRotation = true;

            UpdateFixtureProperties();
            
            // The player is placed in category 2 and collides only with categories 1, 3, 4, 5 and
            // 6. It starts from None, so anything not added, including other category 2 fixtures,
            // is ignored.
            Fixture.CollisionFilter.CollisionCategories = Category.Cat2;
            Fixture.CollisionFilter.CollidesWith = Category.None;
            Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat1);
            Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat3);
            Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat5);
            Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat4);
            Fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat6);

            // Weapons that were assigned straight to the fields, such as loaded ones, are tied
            // back to this player and bound to the current scene's physics world here.
            if (primaryWeapon != null)
            {
                primaryWeapon.Owner = this;
                primaryWeapon.BindToWorld(Core.Singleton<SceneManager>.Instance.CurrentScene.World);
            }

            if (secondaryWeapon != null)
            {
                secondaryWeapon.Owner = this;
                secondaryWeapon.BindToWorld(Core.Singleton<SceneManager>.Instance.CurrentScene.World);
            }

            if (meleeWeapon != null)
            {
                meleeWeapon.Owner = this;
                meleeWeapon.BindToWorld(Core.Singleton<SceneManager>.Instance.CurrentScene.World);
            }

            //shadow
            this.shadowTextureOrigin = new Vector2(64, 64);
            Vector2 shadowSize = new Vector2(this.renderDimensions.X + .75f);
            this.shadowScale =
                new Vector2(
                    (float)shadowSize.X / (float)128,
                    (float)shadowSize.Y / (float)128);
            // The shadow is moved down by just under half the render height: 3 × 0.95 / 2 = 1.425
            // units.
            shadowRenderOffset = new Vector2(0, renderDimensions.Y * .95f / 2f);
        }

        private void UpdateFixtureProperties()
        {
            Fixture.Friction = PLAYER_FRICTION;
            Fixture.Restitution = PLAYER_RESTITUTION;
            Fixture.Body.LinearDamping = PLAYER_LINEAR_DAMPING;

            //have to reset this each frame, since new item stats may change previously loaded stats
            Fixture.Body.Mass = stats.Mass;
        }

        /// <summary>
        /// This resets progression to level 1 at full health. Stats, not this method, decide what
        /// MaxHealth is at that level.
        /// </summary>
        public void GiveDefaultHealthAndXP()
        {
            stats.CurrentLevel = 1;
            stats.Health = stats.MaxHealth;
        }

        /// <summary>
        /// The fields are written directly, so WeaponChanged is not raised and the current
        /// selection is left alone. Scene must be set, because its random source is passed to the
        /// loot manager.
        /// </summary>
        public void GiveDefaultWeapons()
        {
            //give some default weapons
            primaryWeapon = Core.Singleton<SceneManager>.Instance.LootManager.CreatePlayerWeapon(STARTING_PRIMARY, this.Scene.Rand);
            primaryWeapon.Owner = this;
            primaryWeapon.BindToWorld(Core.Singleton<SceneManager>.Instance.CurrentScene.World);
            primaryWeapon.ResetToFull();
            this.SetAmmo(AmmoTypeEnum.Primary, 120);

            secondaryWeapon = Core.Singleton<SceneManager>.Instance.LootManager.CreatePlayerWeapon(STARTING_SECONDARY, this.Scene.Rand);
            secondaryWeapon.Owner = this;
            secondaryWeapon.BindToWorld(Core.Singleton<SceneManager>.Instance.CurrentScene.World);
            secondaryWeapon.ResetToFull();
            // GetAmmo always reports secondary ammo as unlimited (-1), and SetAmmo returns early
            // for Secondary, so the stored secondary count stays unchanged.
            this.SetAmmo(AmmoTypeEnum.Secondary, -1); //secondary = unlimited ammo

            meleeWeapon = Core.Singleton<SceneManager>.Instance.LootManager.CreatePlayerWeapon(STARTING_MELEE, this.Scene.Rand);
            meleeWeapon.Owner = this;
            meleeWeapon.BindToWorld(Core.Singleton<SceneManager>.Instance.CurrentScene.World);
            meleeWeapon.ResetToFull();
        }

        /// <summary>
        /// Ownership is released on each weapon before the slots are cleared. The selection is
        /// cleared through the field, so no WeaponChanged is raised.
        /// </summary>
        public void RemoveAllWeapons()
        {
            if (primaryWeapon != null)
            {
                primaryWeapon.Owner = null;
            }

            if (secondaryWeapon != null)
            {
                secondaryWeapon.Owner = null;
            }

            if (meleeWeapon != null)
            {
                meleeWeapon.Owner = null;
            }

            this.primaryWeapon = null;
            this.secondaryWeapon = null;
            this.meleeWeapon = null;
            this.currentWeapon = null;
        }

        /// <summary>
        /// This builds a bare shotgun for the character screen. It is not bound to any physics
        /// world and has no ammo set.
        /// </summary>
        public void GiveWeaponForCharacterScreen()
        {
            this.primaryWeapon = new ShotgunWeapon();
            this.primaryWeapon.ArmSideSpriteName = "arm_shotgun_side";
            this.primaryWeapon.Owner = this;
            this.currentWeapon = this.primaryWeapon;
        }

        public void Update(GameTime gameTime)
        {
            // The audio emitter follows the camera, raised 10 units on z, not the player body, so
            // every cue tied to the player is heard from the camera's position.
            this.emitter.Position = new Vector3(Core.Singleton<SceneManager>.Instance.CameraMan.Position, 10);

            if (isAlive)
            {
                // Body properties are refreshed before motion is applied so stat changes affect
                // this frame's impulse.
                UpdateFixtureProperties();

                float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

                UpdateHealthRegen(dt);
                UpdatePlayerMotion();

                // A zero aim from input keeps the previous direction. A zero direction overall
                // falls back to facing right, so Fire always receives a unit vector.
                Vector2 worldAimingVector = this.lastAimingVector; //just keep last vector unless there's new info
                if (PlayerInput.AimingVector.LengthSquared() > 0)
                {
                    worldAimingVector = PlayerInput.AimingVector;
                }
                if (worldAimingVector.LengthSquared() > 0)
                {
                    worldAimingVector.Normalize();
                }
                else
                {
                    worldAimingVector = new Vector2(1f, 0f); //facing right if no other orientation info
                }

                if (CanAttack)
                {
                    // Shooting takes priority, so melee is used only when Shoot is not held in the
                    // same frame.
                    if (PlayerInput.Shoot)
                    {
                        if (currentWeapon != null)
                        {
                            currentWeapon.Fire(worldAimingVector);
                        }
                    }
                    else if (PlayerInput.MeleeAttack)
                    {
                        if (meleeWeapon != null)
                        {
                            meleeWeapon.Fire(worldAimingVector);
                        }
                    }
                }

                // A prop is used only on the frame the button goes down, so holding it does not
                // activate the prop again each frame.
                if (PlayerInput.Activate && !lastPlayerInput.Activate)
                {
                    if (NearestProp != null)
                    {
                        NearestProp.Activate(this);
                    }
                }

                //pickup stuff
                this.HighlightItems = PlayerInput.HighlightItems;
                // Example: with an item in range, holding pickup picks it up on the 15th
                // consecutive frame. Holding ItemPreview as well picks it up at once. Any frame
                // without the button or without an item resets the count.
                if (PlayerInput.PickupWeapon && NearestPickupItem != null && !justPickedUpAnItem)
                {
                    pickupCounter++;
                    if (pickupCounter == PICKUP_COUNTER_REQUIRED || PlayerInput.ItemPreview)
                    {
                        PickupItem();
                        justPickedUpAnItem = true;
                    }
                }
                else
                {
                    pickupCounter = 0;
                }

                // Reload triggers on the frame the button is released, not when it is pressed. It
                // is skipped if that release ends a pickup.
                if (!PlayerInput.Reload && lastPlayerInput.Reload && !justPickedUpAnItem)
                {
                    if (currentWeapon != null)
                    {
                        currentWeapon.Reload();
                    }
                }

                //just to make sure this is false
                if (!PlayerInput.PickupWeapon)
                {
                    justPickedUpAnItem = false;
                }

                //weapon cycling
                if (PlayerInput.CycleWeapon && !lastPlayerInput.CycleWeapon)
                {
                    CycleWeapons();
                }

                // The stored aim changes only when input actually supplied one. Idle frames
                // therefore keep the last facing, while this frame's fire already used the new
                // direction.
                if (PlayerInput.AimingVector.LengthSquared() > 0)
                {
                    lastAimingVector = worldAimingVector;
                }

                if (PlayerInput.ItemPreview)
                {
                    this.ShowItemPreview();
                }
                else
                {
                    this.HideItemPreview();
                }

                // The zoom events fire on every frame the input is held, not only on the press.
                if (PlayerInput.MinimapZoomIn)
                {
                    if (this.MinimapZoomIn != null)
                    {
                        this.MinimapZoomIn(this, EventArgs.Empty);
                    }
                }

                if (PlayerInput.MinimapZoomOut)
                {
                    if (this.MinimapZoomOut != null)
                    {
                        this.MinimapZoomOut(this, EventArgs.Empty);
                    }
                }

                lastPlayerInput = PlayerInput;

                // This clears the nearest pickup for the next frame. See NearestPickupItem.
                this.NearestPickupItem = null;

                Cell currentCell = Core.Singleton<SceneManager>.Instance.CurrentScene.Map.GetCellFromWorldPosition(this.Position);
                // The nearest prop is refreshed only while the player is inside a map cell.
                // Outside the map it keeps its previous value.
                if (currentCell != null)
                {
                    NearestProp = this.Scene.GetNearestProp(Position);
                }
            }
            else
            {
                // While dead, the comparison panels are kept hidden, but the model still updates
                // below.
                this.HideItemPreview();
            }

            playerModel.Update(gameTime);
        }

        /// <summary>
        /// Both panels are switched off first and enabled again only when the nearest pickup wraps
        /// a weapon. Any other pickup leaves the comparison inactive.
        /// </summary>
        private void ShowItemPreview()
        {
            //hide weapon comparison
            ScreenManager.Instance.HudManager.RightWeaponDisplay.Enabled = false;
            ScreenManager.Instance.HudManager.LeftWeaponDisplay.Enabled = false;

            if (NearestPickupItem != null && NearestPickupItem is ItemPickup && ((ItemPickup)NearestPickupItem).Item is Weapon)
            {
                Weapon pickupWeapon = (Weapon)((ItemPickup)NearestPickupItem).Item;
                Weapon currentWeapon = null;
                // The pickup is compared with the weapon in the same carry slot. That slot may be
                // empty, so the left panel can be given null.
                switch (pickupWeapon.WeaponType)
                {
                    case CarryTypeEnum.Primary:
                        currentWeapon = this.primaryWeapon;
                        break;
                    case CarryTypeEnum.Secondary:
                        currentWeapon = this.secondaryWeapon;
                        break;
                    case CarryTypeEnum.Melee:
                        currentWeapon = this.meleeWeapon;
                        break;
                    default:
                        break;
                }
                ScreenManager.Instance.HudManager.LeftWeaponDisplay.SetMode(WeaponStatsPanel.DisplayModeEnum.CompareYourWeapon);
                ScreenManager.Instance.HudManager.LeftWeaponDisplay.SetWeapon(currentWeapon);
                ScreenManager.Instance.HudManager.LeftWeaponDisplay.Refresh();
                ScreenManager.Instance.HudManager.LeftWeaponDisplay.Enabled = true;

                ScreenManager.Instance.HudManager.RightWeaponDisplay.SetMode(WeaponStatsPanel.DisplayModeEnum.CompareOtherWeapon);
                ScreenManager.Instance.HudManager.RightWeaponDisplay.SetWeapon(pickupWeapon);
                ScreenManager.Instance.HudManager.RightWeaponDisplay.Refresh();
                ScreenManager.Instance.HudManager.RightWeaponDisplay.Enabled = true;

                // Each panel is compared against the other one's weapon, so each side can show
                // differences relative to the other.
                ScreenManager.Instance.HudManager.RightWeaponDisplay.CompareTo(currentWeapon);
                ScreenManager.Instance.HudManager.LeftWeaponDisplay.CompareTo(pickupWeapon);

                ScreenManager.Instance.HudManager.CompareWeaponsActive = true;
            }
            else
            {
                ScreenManager.Instance.HudManager.CompareWeaponsActive = false;
            }
        }

        /// <summary>
        /// Recoil and muzzle flash apply only to gun weapons. Every weapon, melee included, adds a
        /// short rumble on the y channel for 0.15 seconds.
        /// </summary>
        public void OnFire(Weapon weapon)
        {
            if (weapon is GunWeapon)
            {
                playerModel.AddRecoil(((GunWeapon)weapon).RecoilIntensity);
                if (((GunWeapon)weapon).HasMuzzleFlash)
                {
                    playerModel.AddMuzzleFlash();
                }
            }

            Core.Singleton<RumbleManager>.Instance.AddRumble(
                    ScreenManager.Instance.GetControllingPlayer().Value,
                    0f, //x
                    weapon.RumbleAmount, //y
                    0.15f); //time
        }

        private void HideItemPreview()
        {
            ScreenManager.Instance.HudManager.RightWeaponDisplay.Enabled = false;
            ScreenManager.Instance.HudManager.LeftWeaponDisplay.Enabled = false;

            ScreenManager.Instance.HudManager.CompareWeaponsActive = false;
        }

        /// <summary>
        /// Regeneration builds up smoothly but pays out whole points at most once per second. For
        /// example, at 0.4 hit points per second, nothing is added for two seconds. After three
        /// seconds the pool holds 1.2, so 1 point is added and 0.2 is carried over.
        /// </summary>
        private void UpdateHealthRegen(float dt)
        {
            healthRegenTimer += dt;

            partialHPRegen += CalcUtil.GetHealthRegenAmount(this.stats.Vitality, dt);

            if (healthRegenTimer > 1)
            {
                healthRegenTimer -= 1;
                int hpToAdd = (int)Math.Floor(partialHPRegen);
                if (hpToAdd > 0)
                {
                    stats.Health += hpToAdd;
                    partialHPRegen -= (float)hpToAdd;
                }
            }
        }

        /// <summary>
        /// The impulse is input direction × Speed stat × a run/walk modifier taken from the melee
        /// weapon. Linear damping then slows the body again.
        /// </summary>
        private void UpdatePlayerMotion()
        {
            if (IsMotionInputEnabled)
            {
                //motion
                Fixture.Body.ApplyLinearImpulse(new Vector2(PlayerInput.MovementVector.X, PlayerInput.MovementVector.Y) *
                    stats.Speed * ItemUtil.GetRunWalkPercentMod(this.meleeWeapon));
            }
        }

        private void ActivateNearestProp()
        {
            if (nearestProp != null)
            {
                nearestProp.Activate(this);
            }
        }

        /// <summary>
        /// Fixtures without user data always collide. Otherwise the other object decides through
        /// OnPlayerCollision, so any user data on such fixtures must implement IPhysical.
        /// </summary>
        public override bool OnCollision(Fixture fixtureA, Fixture fixtureB, Contact manifold)
        {
            return fixtureB.UserData == null || ((IPhysical)fixtureB.UserData).OnPlayerCollision(this);
        }

        /// <summary>
        /// This toggles only between primary and secondary. The melee slot is never selected here.
        /// Any reload is cancelled before switching, even if the selection ends up unchanged.
        /// </summary>
        public void CycleWeapons()
        {
            Weapon oldWeapon = currentWeapon; //only play cue if we actually changed weapons
            if (currentWeapon != null)
            {
                CurrentWeapon.CancelReload();
            }
            if (currentWeapon == null)
            {
                //try primary first, then secondary
                CurrentWeapon = primaryWeapon != null ? primaryWeapon : secondaryWeapon; //if both null, currentWeapon is still null
            }
            else if (primaryWeapon != null && currentWeapon == primaryWeapon)
            {
                if (secondaryWeapon != null)
                {
                    CurrentWeapon = secondaryWeapon;
                }
            }
            else if (secondaryWeapon != null && currentWeapon == secondaryWeapon && primaryWeapon != null)
            {
                CurrentWeapon = primaryWeapon;
            }

            //this is done specifically to preserve the uimenuselector's position in the list when you switch characters with a different equip structure
            if (currentWeapon != null)
            {
                // The carry type is recorded only when a weapon is selected, so clearing the
                // selection keeps the previous type.
                this.CurrentWeaponType = currentWeapon.WeaponType;
            }

            if (currentWeapon != oldWeapon)
            {
                Core.Singleton<AudioManager>.Instance.PlayCue("cycle_weapon", this.GetAudioEmitter());
            }
        }

        /// <summary>
        /// Only primary and secondary can be selected. Melee and any other value leave the
        /// selection unchanged. An empty slot selects null. Unlike CycleWeapons, this neither
        /// cancels reloads nor updates CurrentWeaponType.
        /// </summary>
        public void SetSelectedWeapon(CarryTypeEnum carryType)
        {
            switch (carryType)
            {
                case CarryTypeEnum.Primary:
                    CurrentWeapon = primaryWeapon;
                    break;
                case CarryTypeEnum.Secondary:
                    CurrentWeapon = secondaryWeapon;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A weapon pickup replaces the weapon in its carry slot and drops the old one back into
        /// the world. Every kind of pickup, weapon or not, then has its own Pickup called.
        /// </summary>
        protected void PickupItem()
        {
            if (NearestPickupItem != null)
            {
                //special handling for weapons
                if (NearestPickupItem is ItemPickup && ((ItemPickup)NearestPickupItem).Item is Weapon)
                {
                    Weapon newWeapon = (Weapon)((ItemPickup)NearestPickupItem).Item;
                    Weapon oldWeapon = null;

                    switch (newWeapon.WeaponType)
                    {
                        case CarryTypeEnum.Primary:
                            oldWeapon = this.primaryWeapon;
                            this.primaryWeapon = newWeapon;
                            //also pick this weapon up if our primary weapon was selected as your active weapon
                            if (currentWeapon == oldWeapon || oldWeapon == null)
                            {
                                CurrentWeapon = newWeapon;
                            }
                            break;
                        case CarryTypeEnum.Secondary:
                            oldWeapon = this.secondaryWeapon;
                            this.secondaryWeapon = newWeapon;
                            //also pick this weapon up if our secondary weapon was selected as your active weapon
                            if (currentWeapon == oldWeapon)
                            {
                                CurrentWeapon = newWeapon;
                            }
                            break;
                        case CarryTypeEnum.Melee:
                            oldWeapon = this.meleeWeapon;
                            // A melee weapon is never made the current weapon.
                            this.meleeWeapon = newWeapon;
                            break;
                        default:
                            break;
                    }

                    // The displaced weapon loses its owner and any reload in progress before it is
                    // dropped.
                    if (oldWeapon != null)
                    {
                        oldWeapon.Owner = null;
                        oldWeapon.CancelReload();
                    }

                    //at this point, newWeapon is now the player's weapon of that type
                    newWeapon.Owner = this;
                    newWeapon.BindToWorld(Core.Singleton<SceneManager>.Instance.CurrentScene.World);

                    //if oldWeapon isn't null, that should imply that it's been replaced by newWeapon
                    if (oldWeapon != null)
                    {
                        // The dropped weapon is spawned at the player's position and given the
                        // facing direction scaled by 50.
                        this.Scene.PickupManager.SpawnItemPickup(this.Position, oldWeapon, lastAimingVector * 50f);
                    }

                    Core.Singleton<AudioManager>.Instance.PlayCue("pickup_weapon", this.GetAudioEmitter());
                }
                
                NearestPickupItem.Pickup(this);        
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            playerModel.Draw(gameTime, spriteBatch);
        }

        public void DrawMinimapIcon(GameTime gameTime, SpriteBatch spriteBatch)
        {
            playerModel.DrawMinimapIcon(gameTime, spriteBatch);
        }

        //IWeaponUser methods

        public int GetStat(StatType statType)
        {
            return stats.GetStat(statType);
        }

        public float GetCharacterMeleeDamage()
        {
            return CalcUtil.GetMeleeDmgFromStr(stats.Strength);
        }

        public float GetCharacterRangeDamage()
        {
            return CalcUtil.GetRangeDamgeFromDex(stats.Dexterity);
        }

        public float GetCharacterAccuracyPenalty()
        {
            return CalcUtil.GetAccuracyPenaltyFromDex(stats.Dexterity);
        }

        /// <summary>
        /// For the player, secondary ammo is unlimited. Getters report -1 for it, and setters and
        /// adders ignore it before the stats object is ever reached.
        /// </summary>
        public int GetAmmo(AmmoTypeEnum ammoType)
        {
            if (ammoType == AmmoTypeEnum.Secondary)
            {
                return -1; //player secondary ammo is just unlimited
            }
            return stats.GetAmmo(ammoType);
        }
            
        public int GetMaxAmmo(AmmoTypeEnum ammoType)
        {
            if (ammoType == AmmoTypeEnum.Secondary)
            {
                return -1; //player secondary ammo is just unlimited
            }
            return stats.GetMaxAmmo(ammoType);
        }
            
        public void SetAmmo(AmmoTypeEnum ammoType, int num)
        {
            if (ammoType == AmmoTypeEnum.Secondary)
            {
                return; //player secondary ammo is just unlimited
            }
            stats.SetAmmo(ammoType, num);
        }
            
        public void AddAmmo(AmmoTypeEnum ammoType, int num)
        {
            if (ammoType == AmmoTypeEnum.Secondary)
            {
                return; //player secondary ammo is just unlimited
            }
            stats.AddAmmo(ammoType, num);
        }
    }
}
