/*
 * Runs a shared enemy state machine on top of a physics body. Update dispatches on the private
 * state, moving a monster from Sleeping through WakingUp and Following into Attacking, Firing,
 * Cooldown or Reloading and back to Following, with many steps deferred through scene timers. A
 * sleeping monster wakes when a throttled line-of-sight raycast reaches the player, or when it
 * takes damage. Incoming damage passes through each attached MonsterAttribute before ApplyDamage
 * subtracts it, and a kill removes the monster from the scene, drops loot, runs Die and may spawn
 * gibs. Attributes must be added before LoadContent, which creates the weapon and applies them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using ZomDataTypes;
using Core;
using Tweaker;
using ZomLib.Audio;
using ZomLib.Monsters.MonsterAttributes;
using ZomLib.Weapons;
using ZomLib.Stats;

namespace ZomLib.Monsters {
    public abstract class Monster : PhysicsObject, IWeaponUser {
        /// <summary>
        /// Length of the melee immunity window that TakeDamage opens after each melee hit, so one
        /// swing cannot land damage several times in quick succession.
        /// </summary>
        private static readonly float MELEE_INVULNERABLE_TIME = 0.2f;
        /// <summary>
        /// Lower bound for an explosive-death attribute's MaxDamage, so monsters with little health
        /// still explode with some force.
        /// </summary>
        private static int MIN_EXPLOSIVE_DAMAGE = 70;
        /// <summary>
        /// The bounds given to TweakFloat limit the value that can be set for the half-length of
        /// one bounce, in seconds.
        /// </summary>
        [TweakFloat(0.01f, 3f)]
        protected static float HALF_BOUNCE_TIME = 0.1f;
        [TweakFloat(0.01f, 2.0f)]
        protected static float BOUNCE_HEIGHT = 0.5f;
        /// <summary>
        /// Seconds between champion trail particles; CreateParticleTrail keeps at most one pending
        /// timer of this length.
        /// </summary>
        protected static float PARTICLE_RATE = 0.3f;
        /// <summary>
        /// A kill gibs when health would fall below minus this fraction of MaxHealth; with
        /// MaxHealth 100, the killing hit must push health below -25.
        /// </summary>
        protected static float GIB_THRESHOLD = 0.25f;

        protected int health;
        /// <summary>
        /// Update and Draw switch on this value; only ChangeState writes it.
        /// </summary>
        protected enum State {
            Following,
            Attacking,
            Firing,
            Cooldown,
            Reloading,
            Sleeping,
            WakingUp,
        }
        private State state = State.Following;
        private bool attackPending;

        protected List<MonsterAttributes.MonsterAttribute> attributes;
        protected bool invulnerableToMelee;

        // follow/rotate
        protected float desiredRotation;

        // animation
        protected Vector2 animationOffset;

        // sleep
        protected bool seeSomething;
        /// <summary>
        /// Written by LineOfSightRaycastCallback during a sleeping raycast and read right after the
        /// cast; both are reset before each cast.
        /// </summary>
        protected Fixture seenFixture;
        protected RayCastCallback losRayCastCallback;

        // animation
        protected Interpolator animationInterpolator;
        /// <summary>
        /// Non-null while a trail particle is pending; the timer callback clears it so the next
        /// Update can schedule another.
        /// </summary>
        protected Timer particleTimer;
        public string AttackSpriteIndexName = null;
        public string CooldownSpriteIndexName = null;

        // xact
        protected AudioEmitter emitter;

	    // over-throttle sleep LOS checks.
        protected bool canRaycast;

	    /// <summary>
	    /// Separate hit fixture whose Owner is set to this monster in the constructor.
	    /// </summary>
	    protected Hitbox hitboxFixture;

        #region Properties
        public string Name { get; set; }
        public int Level { get; set; }
        public float SizeRadius { get; set; }
        public PhysicsObject Target { get; set; }

        public ReadOnlyCollection<MonsterAttribute> Attributes {
            get { return attributes.AsReadOnly(); }
        }

        public string WeaponName { get; set; }
        public string TreasureClass { get; set; }
        public string ChampionTreasureClass { get; set; }
        public bool IsChampion { get; set; }

        public Weapon Weapon { get; set; }
        public float AttackRadius { get; set; }
        public float AttackDelay { get; set; }
        public float WakeUpDelay { get; set; }
        public float AttackCooldown { get; set; }
        public Vector2 AimingVector { get; set; }
        public float MovementSpeed { get; set; }
        public bool Bounces { get; set; }
        public float RotationSpeed { get; set; }
        public bool RotateWithAim { get; set; }
        public int RewardXP { get; set; }
        public int BossID { get; set; }
        public bool CanFlip { get; set; }
        public bool ForceSleep { get; set; }
        public float GunWeaponRange { get; set; }
        public bool JustDied { get; set; }
        public string TakeDamageCueName { get; set; }
        public string WakeUpCueName { get; set; }
        public string DieCueName { get; set; }
        public string AttackCueName { get; set; }

        /// <summary>
        /// The setter clamps at zero, so assigning -30 stores 0; code that tests for death must
        /// therefore use health &lt;= 0.
        /// </summary>
        public int Health {
            get { return health; }
            set { health = Math.Max(0, value); }
        }

        public int MaxHealth { get; set; }

        public Hitbox Hitbox {
            get { return hitboxFixture; }
        }
        #endregion

        /// <summary>
        /// Private backing delegate behind the OnDeath accessors; Die invokes it once per death.
        /// </summary>
        private event EventHandler deathHandlers;
        public event EventHandler OnDeath {
            add { deathHandlers += value; }
            remove { deathHandlers -= value; }
        }

        public Color BloodColor;

        /// <summary>
        /// Stays false until LoadContent finishes setup, and Die sets it false again; TakeDamage
        /// and FireWeapon do nothing while it is false.
        /// </summary>
        public bool IsAlive = false;

        public Monster(Fixture fixture, Hitbox hitbox)
            : base(fixture) {
            // as far as marking collision groups and stuff in this game,
            // "Monsters" are the player;
            this.fixture.CollisionFilter.CollisionCategories = Category.Cat3;
            this.fixture.CollisionFilter.CollidesWith = Category.None;
            this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat1);
            this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat2);
            // Colliding with its own category also makes monsters visible to each other's
            // raycasts.
            this.fixture.CollisionFilter.AddCollidesWithCategory(Category.Cat3); // so monster-monster LOS works.
            this.fixture.OnCollision += OnCollision;
            // Hitscan rays pass through the body fixture; hits are expected to land on the
            // separate hitbox.
            SolidToRayProjectiles = false;
            hitboxFixture = hitbox;
            hitboxFixture.Owner = this;
            Tint = Color.White;
            attributes = new List<MonsterAttribute>();
            RotationSpeed = 100;
            BossID = -1;
            BloodColor = Color.Red;
            CanFlip = true;
            emitter = new AudioEmitter();
            GunWeaponRange = 18.0f;

            canRaycast = true;
        }

        public override void LoadContent(ContentManager content) {
            // The raycast delegate is created once here instead of on each sleeping check.
            losRayCastCallback = LineOfSightRaycastCallback;

            SpriteSheet = Singleton<SceneManager>.Instance.CurrentScene.AssetManager.MonsterSpriteSheet;

            // The weapon comes from the loot manager by WeaponName, and it is filled, owned and
            // bound to the physics world before attributes run, so an attribute's Apply can change
            // a weapon that is already set up.
            Weapon = Singleton<SceneManager>.Instance.LootManager.CreateMonsterWeapon(this.WeaponName, Singleton<SceneManager>.Instance.CurrentScene.Rand);
            Weapon.ResetToFull();
            Weapon.Owner = this;
            Weapon.BindToWorld(Singleton<SceneManager>.Instance.CurrentScene.World);
            Weapon.UpdateState();

            ApplyAllAttributes();

            if (IsChampion) {
                ShouldDrawShadow = false;
            }

            // IsAlive turns true only after weapon and attributes are ready, which opens the
            // damage and firing paths.
            IsAlive = true;
            LoadContent(content, SpriteSheet);
        }

        /// <summary>
        /// Called every Update for champions, but schedules only when no particle is pending,
        /// giving one particle every PARTICLE_RATE seconds. The particle is placed half the render
        /// height below the body position.
        /// </summary>
        private void CreateParticleTrail() {
            if (particleTimer == null) {
                particleTimer = Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(
                    PARTICLE_RATE, false, (emitParticle) => {
                        var velocity = -fixture.Body.LinearVelocity;
                        velocity.Normalize();
                        velocity *= 2;

                        Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddChampionParticles(
                            fixture.Body.Position + new Vector2(0, renderDimensions.Y / 2.0f),
                            Vector2.Zero, Tint, 1);

                        particleTimer = null;
                    });
            }
        }

        /// <summary>
        /// Filter for the wake-up raycast. Returning -1 makes Farseer skip the fixture and keep
        /// going, so sensors, bodiless data, fixtures not solid to rays, other monsters and shields
        /// never block sight. Returning fraction clips the ray at that hit, so every later report
        /// is nearer, and seenFixture ends up as the closest solid thing along the ray.
        /// </summary>
        protected float LineOfSightRaycastCallback(Fixture hitFixture, Vector2 hitPoint, Vector2 hitNormal, float fraction) {
            if (
                hitFixture == null ||
                hitFixture.UserData == null ||
                hitFixture.IsSensor ||
                !((PhysicsObject)hitFixture.UserData).SolidToRayProjectiles ||
                hitFixture.UserData is Monster ||
                hitFixture.UserData is Shield
            ) {
                return -1;
            }

            seeSomething = true;
            seenFixture = hitFixture;
            return fraction;
        }

        /// <summary>
        /// The muzzle sits SizeRadius along the aiming direction from the body centre; with
        /// SizeRadius 1 aiming right from (4,2), the world muzzle is (5,2).
        /// </summary>
        public Vector2 GetLocalMuzzlePosition() {
            return Fixture.Body.LocalCenter + SizeRadius * AimingVector;
        }

        public Vector2 GetWorldMuzzlePosition() {
            return Fixture.Body.WorldCenter + SizeRadius * AimingVector;
        }

        public Vector2 GetAimingVector() {
            return AimingVector;
        }

        public AudioEmitter GetAudioEmitter() {
            return emitter;
        }

        /// <summary>
        /// Maps an attribute type to an instance, sometimes substituting: turrets get ExtraHealth
        /// instead of ExtraFast, a second projectile immunity becomes ExtraHealth, and a turret
        /// that already has any attribute gets ExtraHealth instead of an explosive death. Instances
        /// are only stored here; ApplyAllAttributes activates them during LoadContent. An
        /// unrecognised type throws.
        /// </summary>
        public void AddAttribute(MonsterAttributeType attributeType) {
            switch (attributeType) {
                case MonsterAttributeType.ExtraStrong:
                    attributes.Add(new ExtraStrongAttribute(this));
                    break;
                case MonsterAttributeType.ExtraFast:
                    if (this is Turret) {
                        attributes.Add(new ExtraHealthAttribute(this));
                    } else {
                        attributes.Add(new ExtraFastAttribute(this));
                    }
                    break;
                case MonsterAttributeType.ExtraHealth:
                    attributes.Add(new ExtraHealthAttribute(this));
                    break;
                case MonsterAttributeType.ImmuneToProjectile:
                    if (AlreadyHasAttribute(typeof(ImmuneToProjectileAttribute))) {
                        attributes.Add(new ExtraHealthAttribute(this));
                    } else {
                        attributes.Add(new ImmuneToProjectileAttribute(this));
                    }
                    break;
                case MonsterAttributeType.Explosive:
                    if (this is Turret && attributes.Count > 0) {
                        attributes.Add(new ExtraHealthAttribute(this));
                        break;
                    }
                    var attribute = new ExplosiveAttribute(this);
                    // MaxHealth must be set before this call. With MaxHealth 300 MaxDamage is 200
                    // and MaxForce 300; with MaxHealth 60 MaxDamage rises to the 70 floor and
                    // MaxForce to its 100 floor.
                    attribute.MaxDamage = (int)Math.Max(MIN_EXPLOSIVE_DAMAGE, (float)MaxHealth / 1.5f);
                    attribute.MaxForce = MathHelper.Clamp(MaxHealth, 100, 3000);
                    attributes.Add(attribute);
                    break;
                case MonsterAttributeType.None:
                    break;
                default:
                    throw new Exception("Unknown attribute type!");
            }
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of attributeType does not count.
        /// </summary>
        protected bool AlreadyHasAttribute(Type attributeType) {
            bool hasAttribute = false;
            foreach (MonsterAttribute attribute in attributes) {
                if (attribute.GetType().Equals(attributeType)) {
                    hasAttribute = true;
                    break;
                }
            }
            return hasAttribute;
        }

        protected void ApplyAllAttributes() {
            foreach (MonsterAttribute attribute in attributes) {
                attribute.Apply();
            }
        }

        /// <summary>
        /// A forced sleeper ignores every wake-up call, including the one from TakeDamage. With a
        /// WakeUpDelay the monster sits in WakingUp, which does nothing per frame, until the timer
        /// switches it to Following.
        /// </summary>
        public virtual void Awaken() {
            if (ForceSleep) {
                // boss room guy can't wake up until bosses are dead.
                return;
            }

            if (WakeUpDelay > 0) {
                ChangeState(State.WakingUp);
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(
                    WakeUpDelay, false, (wakeUpDelay) => {
                        ChangeState(State.Following);
                });
            } else {
                ChangeState(State.Following);
            }
        }

        /// <summary>
        /// Order matters: dead monsters ignore hits, sleeping ones wake first, and then each
        /// attribute transforms the damage in list order. If any attribute returns 0 the hit counts
        /// as a metal hit, and no damage or blood is applied. The player's LastTarget is set even
        /// when the hit does nothing.
        /// </summary>
        public override void TakeDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, Vector2 direction, Vector2 hitPoint) {
            if (!IsAlive) {
                return;
            }
            if (state == State.Sleeping) {
                Awaken();
            }

            bool metalHit = false;
            foreach (MonsterAttribute ma in attributes) {
                damage = ma.ModifyDamageTaken(damage, damageType);
                if (damage == 0) {
                    metalHit = true;
                }
            }

            bool doDamage = true;
            bool melee = (damageType & DamageType.Melee) == DamageType.Melee;
            // Because && binds tighter than ||, this reads as (melee while melee-immune) or metal
            // hit.
            if (melee && invulnerableToMelee || metalHit) {
                doDamage = false;
            }

            if (doDamage) {
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddBlood(fixture.Body.Position, direction, BloodColor);
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddBloodSplat(fixture.Body.Position, SizeRadius, BloodColor);
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddSmallBlood(hitPoint, -direction, BloodColor);
                Singleton<AudioManager>.Instance.PlayCue(TakeDamageCueName, GetAudioEmitter());
                ApplyDamage(damage, damageType, weaponOwner, direction);
                // Every melee hit that does damage starts a new immunity window of
                // MELEE_INVULNERABLE_TIME seconds; the timer clears the flag afterwards.
                if (melee) {
                    invulnerableToMelee = true;
                    Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(
                        MELEE_INVULNERABLE_TIME, false, (endStun) => {
                        invulnerableToMelee = false;
                    });
                }
            } else if(metalHit) {
                Singleton<AudioManager>.Instance.PlayCue("metal_hit", GetAudioEmitter());
            }
            if (weaponOwner is Player) {
                (weaponOwner as Player).LastTarget = this;
            }
        }

        /// <summary>
        /// In Farseer, returning false cancels the contact, so bodies in category 5 pass through
        /// the monster and all other contacts resolve normally.
        /// </summary>
        public override bool OnCollision(Fixture fixtureA, Fixture fixtureB, Contact manifold) {
            // solid to portals ONLY when dead
            var isPortal = fixtureB.CollisionFilter.IsInCollisionCategory(Category.Cat5);
            return !isPortal;
        }

        public override void OnRayCollision(RayCollisionData data, IWeaponUser weaponOwner) {
            // do nothing.
        }

        /// <summary>
        /// The gib test uses health from before the hit. With MaxHealth 100, health 10 and damage
        /// 40, (10-40)/100 = -0.3 is below -0.25, so the kill gibs; damage 30 gives -0.2 and does
        /// not.
        /// </summary>
        protected void ApplyDamage(int damage, DamageType damageType, IWeaponUser weaponOwner, Vector2 direction) {
            var gib = (float)(health - damage) / (float)MaxHealth < -GIB_THRESHOLD;

            Health = health - damage;

            // Only a hit that takes health to zero or below runs the death sequence: remove from
            // the scene, drop loot from the champion or normal treasure class, then Die.
            if (health <= 0) {
                // unregister us!
                Singleton<SceneManager>.Instance.CurrentScene.RemoveMonster(this);

                // put loot in the world!
                Singleton<SceneManager>.Instance.LootManager.DropLoot(fixture.Body.Position,
                    Singleton<SceneManager>.Instance.CurrentScene.Rand,
                    IsChampion ? ChampionTreasureClass : TreasureClass);

                Die(weaponOwner);

                // Gibs and their sound only play for red-blooded monsters.
                if(gib && this.BloodColor == Color.Red) {
                    Singleton<AudioManager>.Instance.PlayCue("gib", GetAudioEmitter());
                    Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddGibs(fixture.Body.Position,
                        direction);
                }
            }
        }

        /// <summary>
        /// Marks the monster dead, plays the death cue, and gives RewardXP only when the killer is
        /// a Player or Fairy. It then leaves a corpse drawn from the sprite name plus "_corpse",
        /// lets each attribute react, and raises OnDeath. JustDied stays true until HandlePostDeath
        /// clears it.
        /// </summary>
        public virtual void Die(IWeaponUser source) {
            IsAlive = false;

            Singleton<AudioManager>.Instance.PlayCue(this.DieCueName, GetAudioEmitter());

            if (source is Player || source is Fairy) {
                // who killed you?
                Singleton<SceneManager>.Instance.CurrentScene.Player.Stats.AddXP(RewardXP);
                Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddXPPopup(fixture.Body.Position,
                    RewardXP);
            }
            Singleton<SceneManager>.Instance.CurrentScene.EffectsManager.AddCorpse(fixture.Body.Position, RenderDimensions.X,
                SpriteSheetIndexName + "_corpse", this.Tint);

            foreach (var attr in Attributes) {
                attr.OnDeath(source);
            }

            if (deathHandlers != null) {
                deathHandlers(this, EventArgs.Empty);
            }

            JustDied = true;
        }

        /// <summary>
        /// Clears the JustDied flag set by Die; a melee weapon also has its damage circle switched
        /// off here.
        /// </summary>
        public virtual void HandlePostDeath() {
            if (this.Weapon.WeaponType == CarryTypeEnum.Melee) {
                (this.Weapon as MeleeWeapon).DeactivateDamageCircle();
            }

            JustDied = false;
        }

        /// <summary>
        /// Update calls this only while Target is null; the base version always returns the scene's
        /// player.
        /// </summary>
        protected virtual PhysicsObject AcquireNewTarget() {
            return Singleton<SceneManager>.Instance.CurrentScene.Player;
        }

        public virtual void Update(GameTime gameTime) {
            #region Find Something To Attack
            if (Target == null) {
                Target = AcquireNewTarget();
            }
            #endregion

            #region Audio
            // The audio emitter follows the body each frame, with height fixed at 10.
            emitter.Position = new Vector3(fixture.Body.Position, 10);
            #endregion

            if (IsChampion) {
                CreateParticleTrail();
            }

            // Each state has its own virtual handler; Firing, Cooldown and WakingUp do nothing
            // here, since timers started elsewhere move the monster out of them.
            switch (state) {
                case State.Sleeping:
                    Update_Sleeping();
                    break;
                case State.WakingUp:
                    Update_WakingUp();
                    break;
                case State.Following:
                    Update_Following();
                    break;
                case State.Attacking:
                    Update_Attacking();
                    break;
                case State.Firing:
                    Update_Firing();
                    break;
                case State.Cooldown:
                    Update_Cooldown();
                    break;
                case State.Reloading:
                    Update_Reloading();
                    break;
            }
        }

        protected virtual void Update_Firing() {
        }

        /// <summary>
        /// Leaves Reloading as soon as the weapon no longer reports Reloading.
        /// </summary>
        protected virtual void Update_Reloading() {
            if (Weapon.WeaponState != WeaponState.Reloading) {
                ChangeState(State.Following);
            }
        }

        protected virtual void Update_Cooldown() {
        }

        /// <summary>
        /// Attacking waits here until the weapon is Ready, then attacks; an Empty weapon starts a
        /// reload instead.
        /// </summary>
        protected virtual void Update_Attacking() {
            if (Weapon.WeaponState == WeaponState.Ready) {
                PerformAttack();
            } else if (Weapon.WeaponState == WeaponState.Empty) {
                WeaponReload();
            }
        }

        protected virtual void Update_WakingUp() {
        }

        protected void ChangeState(State newState) {
            state = newState;
        }

        /// <summary>
        /// Turns the aim by the signed angle to the target, clamped to plus or minus
        /// maxRotationSpeed, and rebuilds AimingVector as a unit vector from the new angle. With
        /// RotateWithAim the body is also spun by an angular impulse scaled by mass and SizeRadius,
        /// so the current angle comes from the body.
        /// </summary>
        protected virtual void UpdateAimingVector(float maxRotationSpeed) {
            float deltaRotation = RotationToTarget();

            deltaRotation = MathHelper.Clamp(deltaRotation, -maxRotationSpeed, maxRotationSpeed);

            float curRotation = Units.WrapAngle(GetCurrentRotation() + deltaRotation);
            AimingVector = new Vector2((float)Math.Cos(curRotation), (float)Math.Sin(curRotation));

            if (RotateWithAim) {
                fixture.Body.ApplyAngularImpulse(deltaRotation * GetMass() * SizeRadius);
            }
        }

        /// <summary>
        /// The current facing is the body angle when the body turns with its aim, otherwise the
        /// angle of AimingVector.
        /// </summary>
        private float GetCurrentRotation() {
            float curRotation = 0.0f;
            if (RotateWithAim) {
                curRotation = Units.WrapAngle(fixture.Body.Rotation);
            } else {
                curRotation = (float)Math.Atan2(AimingVector.Y, AimingVector.X);
            }
            return curRotation;
        }

        /// <summary>
        /// Also stores desiredRotation as a side effect; the result is the wrapped difference
        /// between the angle to the target and the current facing.
        /// </summary>
        protected float RotationToTarget() {
            float curRotation = GetCurrentRotation();

            // how much do we have to rotate?
            Vector2 playerPos = Target.Fixture.Body.Position;
            Vector2 betweenVector = playerPos - fixture.Body.Position;
            betweenVector.Normalize();
            desiredRotation = (float)Math.Atan2(betweenVector.Y, betweenVector.X);

            return Units.WrapAngle(desiredRotation - curRotation);
        }

        protected virtual float GetMass() {
            return fixture.Body.Mass;
        }

        /// <summary>
        /// One following step: turn toward the target, push along the new aim, then switch to
        /// Attacking once the target is in range.
        /// </summary>
        protected virtual void Update_Following() {
            UpdateAimingVector(RotationSpeed);

            MoveTowardsTarget();

            bool canAttack = CheckRange();

            if (canAttack) {
                Attack();
            }
        }

        protected void MoveTowardsTarget() {
            // The impulse is scaled by body mass, so MovementSpeed sets the change in velocity per
            // step whatever the monster's mass.
            var pullVector = AimingVector * MovementSpeed * Fixture.Body.Mass;
            fixture.Body.ApplyLinearImpulse(ref pullVector);

            if (Bounces) {
                this.AnimateBounce();
            }
        }

        /// <summary>
        /// Runs a two-part bounce: the offset eases from 0 up to -BOUNCE_HEIGHT, then a second
        /// interpolator brings it back toward 0, and the cleanup clears the field so the next move
        /// can start another. Half time is HALF_BOUNCE_TIME plus a lerp by SizeRadius clamped to
        /// 0.5..2, so with the default 0.1 a radius of 0.5 gives 0.15 s and a radius of 2 gives 0.3
        /// s.
        /// </summary>
        protected void AnimateBounce() {
            float halfBounceTime = HALF_BOUNCE_TIME + MathHelper.Lerp(0.0f, HALF_BOUNCE_TIME,
                MathHelper.Clamp(SizeRadius, 0.5f, 2.0f));

            if (animationInterpolator == null) {
                animationInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(
                    0, -BOUNCE_HEIGHT, halfBounceTime, InterpolatorScales.Quadratic, (stepUp) => {
                        animationOffset = new Vector2(0, stepUp.Value);
                    }, (goDown) => {
                        // when that's done...
                        animationInterpolator = Singleton<SceneManager>.Instance.CurrentScene.Interpolators.Create(
                            0, -BOUNCE_HEIGHT, halfBounceTime, InterpolatorScales.Quadratic, (stepDown) => {
                                animationOffset = new Vector2(0, -BOUNCE_HEIGHT - stepDown.Value);
                            }, (cleanup) => {
                                animationInterpolator = null;
                            });
                    });
            }
        }

        /// <summary>
        /// Compares squared values: squared distance from the muzzle to the target centre, minus
        /// the target radius squared, against range squared. Distance 5 and radius 1 give 24, well
        /// inside the default gun range of 18 (324).
        /// </summary>
        protected virtual bool CheckRange() {
            Vector2 targetPos = Target.Fixture.Body.Position;
            Vector2 muzzlePos = GetWorldMuzzlePosition();
            float targetSize = Target.Fixture.Shape.Radius;

            float distSq = (targetPos - muzzlePos).LengthSquared() - (targetSize * targetSize);

            float range = GetRange();
            range *= range;

            return distSq < range;
        }

        protected void Attack() {
            ChangeState(State.Attacking);
        }

        /// <summary>
        /// Gun users use GunWeaponRange; melee users use 65% of the weapon's reach, so a melee
        /// Range of 4 gives 2.6.
        /// </summary>
        protected virtual float GetRange() {
            float weaponRange = this.GunWeaponRange;

            if (this.Weapon.WeaponType == CarryTypeEnum.Melee) {
                weaponRange = (this.Weapon as MeleeWeapon).Range * .65f;
            }

            return weaponRange;
        }

        /// <summary>
        /// The sight check runs only when canRaycast is set, then waits a random 0 to 0.5 seconds.
        /// This spreads the checks out so sleeping monsters do not all cast in the same frame. The
        /// monster wakes only if the closest blocking fixture found is the player.
        /// </summary>
        protected virtual void Update_Sleeping() {
            Vector2 targetPos = Target.Fixture.Body.Position;

            seeSomething = false;
            seenFixture = null;
            if (canRaycast) {
                Singleton<SceneManager>.Instance.CurrentScene.World.RayCast(losRayCastCallback, fixture.Body.Position, targetPos);
                if (seeSomething && seenFixture != null && seenFixture.UserData is Player) {
                    Awaken();
                }

                canRaycast = false;
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create((float)(Singleton<SceneManager>.Instance.CurrentScene.Rand.NextDouble() * .5), false, (tick) => {
                    canRaycast = true;
                });
            }
        }

        /// <summary>
        /// With an AttackDelay the shot is deferred through a timer; FireWeapon checks again
        /// whether it may fire when the timer runs.
        /// </summary>
        protected void PerformAttack() {
            if (AttackDelay > 0f) {
                if (!attackPending) {
                    attackPending = true;
                    Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(AttackDelay, false, (attack) => {
                        attackPending = false;
                        FireWeapon();
                    });
                }
            } else {
                FireWeapon();
            }
        }

        protected virtual void FireWeapon() {
            // The monster may have died or the weapon changed state between scheduling and firing,
            // so both are checked again here.
            if (this.IsAlive && Weapon.WeaponState == WeaponState.Ready) {
                var toFire = AimingVector;
                Weapon.Fire(toFire);
                ChangeState(State.Firing);

                // A melee weapon stays in Firing for its DamageTime before cooldown starts; a
                // ranged weapon goes straight to cooldown.
                if (this.Weapon.WeaponType == CarryTypeEnum.Melee) {
                    Singleton<SceneManager>.Instance.CurrentScene.Timers.Create((this.Weapon as MeleeWeapon).DamageTime, false,
                        (attackComplete) => {
                            WeaponCooldown();
                    });
                } else {
                    WeaponCooldown();
                }
            }
        }

        protected virtual void WeaponReload() {
            ChangeState(State.Reloading);
            Weapon.Reload();
        }

        /// <summary>
        /// Cooldown lasts AttackCooldown seconds, or ends at once when that is zero or less, after
        /// which AfterCooldown returns the monster to Following.
        /// </summary>
        protected virtual void WeaponCooldown() {
            ChangeState(State.Cooldown);
            if (AttackCooldown > 0f) {
                Singleton<SceneManager>.Instance.CurrentScene.Timers.Create(AttackCooldown, false,
                    (cooldown) => {
                        AfterCooldown();
                    });
            } else {
                AfterCooldown();
            }
        }

        protected virtual void AfterCooldown() {
            ChangeState(State.Following);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
            // The sprite is mirrored whenever it aims left, unless CanFlip is off.
            var flip = CanFlip && AimingVector.X < 0.0f;

            // The champion halo is drawn at double scale with no rotation, behind the main sprite
            // at the same position.
            if (IsChampion) {
                spriteBatch.Draw(spriteSheet.Texture, fixture.Body.Position,
                    spriteSheet.SourceRectangle("champion_halo"), Tint, 0, textureOrigin, scale * 2, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, -0.5f);
            }

            // Attacking and Firing use the attack sprite and Cooldown uses the cooldown sprite;
            // every other state uses the base sprite name.
            var animationName = this.spriteSheetIndexName;
            if (this.state == State.Attacking || this.state == State.Firing) {
                animationName = this.AttackSpriteIndexName;
            } else if (this.state == State.Cooldown) {
                animationName = this.CooldownSpriteIndexName;
            }

            // The bounce offset is added only to the main sprite, not to the halo or the weapon.
            spriteBatch.Draw(spriteSheet.Texture, fixture.Body.Position + animationOffset,
                spriteSheet.SourceRectangle(animationName),
                Tint, fixture.Body.Rotation, textureOrigin, scale,
                flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, -0.5f);

            if (Weapon != null) {
                Weapon.Draw(gameTime, spriteBatch);
            }
        }

        public void OnFire(Weapon weapon) {
        }

        /// <summary>
        /// Monsters report zero for every stat through this interface.
        /// </summary>
        public int GetStat(StatType statType) {
            return 0;
        }

        /// <summary>
        /// Monster damage scales with Level through CalcUtil instead of with stats.
        /// </summary>
        public float GetCharacterMeleeDamage() {
            var meleeDmg = CalcUtil.GetMeleeDmgFromStr(this.Level);
            return meleeDmg;
        }

        public float GetCharacterRangeDamage() {
            var rangeDmg = CalcUtil.GetRangeDamgeFromDex(Level);
            return rangeDmg;
        }

        public float GetCharacterAccuracyPenalty() {
            return 0;
        }

        /// <summary>
        /// Ammo queries return -1, and SetAmmo and AddAmmo ignore their input, so monsters keep no
        /// ammo counts of their own.
        /// </summary>
        public int GetAmmo(AmmoTypeEnum ammoType) {
            return -1;
        }

        public int GetMaxAmmo(AmmoTypeEnum ammoType) {
            return -1;
        }

        public void SetAmmo(AmmoTypeEnum ammoType, int num) {
            
        }

        public void AddAmmo(AmmoTypeEnum ammoType, int num) {
            
        }
    }
}
