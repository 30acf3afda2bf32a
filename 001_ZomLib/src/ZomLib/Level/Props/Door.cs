/*
 * Models doors as fixed-size rectangular physics props that block bodies and ray projectiles only
 * while closed, with sprite and silhouette textures chosen from orientation and open state.
 * SetState is the single place that changes state: it sets the collision category, projectile
 * solidity, display name and textures, and it raises OnDoorOpen on each opening. BossDoor adds a
 * lock that ignores player activation, and puts back its own names after SetState. Bosses
 * register through ReportBossSpawn, and HandleBossDeath counts their deaths; once every registered
 * boss with the door's ID has died, the door unlocks, still closed, for the player to open.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ZomLib.Weapons;
using ZomLib.Audio;
using System;
using FarseerPhysics.Factories;
using ZomLib.Render;

namespace ZomLib.Level.Props {
    /// <summary>
    /// Represents either a vertically or horizontally oriented door.
    /// </summary>
    public class DoorProp : Prop, IShadowCaster {
        public enum OrientationEnum { Horizontal, Vertical };

        /// <summary>
        /// Event fired when the door opens.
        /// </summary>
        public event EventHandler OnDoorOpen;

        /// <summary>
        /// The orientation of the door.
        /// </summary>
        public OrientationEnum Orientation { get; set; }

        /// <summary>
        /// The physics rectangle is always 10 by 3 in local axes; vertical doors turn the body
        /// rather than swap the sizes.
        /// </summary>
        protected static readonly float DOOR_PHYSICS_WIDTH = 10;
        protected static readonly float DOOR_RENDER_WIDTH_HORZ = 9;
        protected static readonly float DOOR_RENDER_HEIGHT_HORZ = 6;

        protected static readonly float DOOR_RENDER_HEIGHT_VERT = 6;
        protected static readonly float DOOR_RENDER_WIDTH_VERT = 12;

        protected static readonly float DOOR_THICKNESS = 3;

        protected static string CLOSED_NAME = "Open Door";
        protected static string OPEN_NAME = "Close Door";

        protected static string CLOSED_HORZ_TEXTURE = "door_horz_closed";
        protected static string CLOSED_HORZ_TEXTURE_SIL = "door_horz_closed_sil";

        protected static string OPEN_HORZ_TEXTURE = "door_horz_open";
        protected static string OPEN_HORZ_TEXTURE_SIL = "door_horz_open_sil";

        protected static string CLOSED_VERT_TEXTURE = "door_vert_closed";
        protected static string CLOSED_VERT_TEXTURE_SIL = "door_vert_closed_sil";

        protected static string OPEN_VERT_TEXTURE = "door_vert_open";
        protected static string OPEN_VERT_TEXTURE_SIL = "door_vert_open_sil";

        /// <summary>
        /// Only SetState writes this; the other methods read it to choose textures, the shadow and
        /// the toggle direction.
        /// </summary>
        protected bool isOpen;

        /// <summary>
        /// UpdateTextureName keeps this in step with spriteSheetIndexName; the silhouette and
        /// minimap drawing use it.
        /// </summary>
        protected string silhouetteSpriteIndexName;

        /// <summary>
        /// Matches the size passed to the factory, although the constructor uses the constants
        /// directly.
        /// </summary>
        protected Vector2 physicsSize = new Vector2(DOOR_PHYSICS_WIDTH, DOOR_THICKNESS);

        /// <summary>
        /// Creates a new door.
        /// </summary>
        /// <param name="position">The world position.</param>
        /// <param name="orientation">Which orientation the door should take.</param>
        public DoorProp(Vector2 position, OrientationEnum orientation, bool isOpen) : base(FixtureFactory.CreateRectangle(SceneManager.Instance.CurrentScene.World,DOOR_PHYSICS_WIDTH, DOOR_THICKNESS, 1, position)) {
            this.Orientation = orientation;

            if (orientation == OrientationEnum.Horizontal) {
                this.renderDimensions = new Vector2(DOOR_RENDER_WIDTH_HORZ, DOOR_RENDER_HEIGHT_HORZ);
            } else {
                this.renderDimensions = new Vector2(DOOR_RENDER_WIDTH_VERT, DOOR_RENDER_HEIGHT_VERT );
            }

            // A vertical door gives the 10-by-3 body a quarter turn, so it spans 3 along X and 10
            // along Y.
            float rot = orientation == OrientationEnum.Horizontal ? 0 : MathHelper.PiOver2;
            fixture.Body.Rotation = rot;

            this.ShouldDrawInFogOfWar = true;
            // SetState runs last so that the name, collision filter and textures all match the
            // starting state.
            SetState(isOpen);
        }

        /// <summary>
        /// Each of the four combinations of orientation and open state maps to a sprite and its
        /// matching silhouette.
        /// </summary>
        protected void UpdateTextureName() {
            if (this.Orientation == OrientationEnum.Horizontal) {
                if (isOpen) {
                    spriteSheetIndexName = OPEN_HORZ_TEXTURE;
                    silhouetteSpriteIndexName = OPEN_HORZ_TEXTURE_SIL;
                } else {
                    spriteSheetIndexName = CLOSED_HORZ_TEXTURE;
                    silhouetteSpriteIndexName = CLOSED_HORZ_TEXTURE_SIL;
                }
            } else {
                if (isOpen) {
                    spriteSheetIndexName = OPEN_VERT_TEXTURE;
                    silhouetteSpriteIndexName = OPEN_VERT_TEXTURE_SIL;
                } else {
                    spriteSheetIndexName = CLOSED_VERT_TEXTURE;
                    silhouetteSpriteIndexName = CLOSED_VERT_TEXTURE_SIL;
                }
            }
        }

        /// <summary>
        /// Turns the door either open or closed.
        /// </summary>
        /// <param name="open">If true, the door becomes open.</param>
        public void SetState(bool open) {
            this.isOpen = open;

            // Category.None makes the fixture collide with nothing, so bodies pass through an open
            // door; Cat1 restores blocking once it closes.
            if (isOpen) {
                this.fixture.CollisionFilter.CollisionCategories = Category.None;
                this.SolidToRayProjectiles = false;

                // This is raised whenever SetState(true) runs, even if the door was already open.
                if (OnDoorOpen != null)
                    OnDoorOpen(this, EventArgs.Empty);
            } else {
                this.fixture.CollisionFilter.CollisionCategories = Category.Cat1;
                this.SolidToRayProjectiles = true;
            }

            if (isOpen) {
                // The name shows the next action the player can take, so an open door offers to
                // close.
                this.Name = OPEN_NAME;
            } else {
                this.Name = CLOSED_NAME;
            }

            UpdateTextureName();
        }

        /// <summary>
        /// Opens or closes the door (depending on its current state).
        /// </summary>
        /// <param name="player"></param>
        public override void Activate(Player player) {
            // The cue is chosen from the state before the toggle, so opening a closed door plays
            // door_open.
            if (isOpen) {
                AudioManager.Instance.PlayCue("door_close", this.fixture.Body.Position);
            } else {
                AudioManager.Instance.PlayCue("door_open", this.fixture.Body.Position);
            }
            SetState(!isOpen);
        }

        public override void DrawShadow(GameTime gameTime, SpriteBatch spriteBatch) {
            // Open doors cast no shadow. The offset is a quarter of the render height; both
            // orientations render 6 high, so it is 6 × 0.5 / 2 = 1.5.
            if (!isOpen) {
                this.shadowRenderOffset = new Vector2(0, (renderDimensions.Y * 0.50f) / 2.0f);

                spriteBatch.Draw(
                    spriteSheet.Texture,
                    fixture.Body.Position + shadowRenderOffset,
                    spriteSheet.SourceRectangle("shadow"),
                    Color.White,
                    fixture.Body.Rotation,
                    shadowTextureOrigin,
                    shadowScale,
                    SpriteEffects.None,
                    ENTITY_SHADOW_DEPTH
                );
            }
        }

        /// <summary>
        /// Draws the current silhouette in solid black at depth -0.5, using the door's position,
        /// rotation, origin and scale.
        /// </summary>
        public void DrawSilhouette(GameTime gameTime, SpriteBatch spriteBatch) {
            spriteBatch.Draw(
                spriteSheet.Texture,
                fixture.Body.Position,
                spriteSheet.SourceRectangle(silhouetteSpriteIndexName),
                Color.Black,
                fixture.Body.Rotation,
                textureOrigin,
                scale,
                SpriteEffects.None,
                -0.5f
            );
        }

        /// <summary>
        /// Left empty, so the door adds nothing to the minimap silhouette pass; DrawMinimapIcon
        /// draws its minimap mark instead.
        /// </summary>
        public void DrawSilhouetteForMinimap(GameTime gameTime, SpriteBatch spriteBatch) {
            // No silhouette when on minimap.
        }

        /// <summary>
        /// In fog of war the silhouette is gray; otherwise it takes Tint, which BossDoor sets to
        /// red or green.
        /// </summary>
        public void DrawSilhouetteColor(GameTime gameTime, SpriteBatch spriteBatch, bool isFogOfWar) {
            spriteBatch.Draw(
                spriteSheet.Texture,
                fixture.Body.Position,
                spriteSheet.SourceRectangle(silhouetteSpriteIndexName),
                isFogOfWar ? Color.Gray : Tint,
                fixture.Body.Rotation,
                textureOrigin,
                scale,
                SpriteEffects.None,
                -0.5f
            );
        }

        /// <summary>
        /// Draws the silhouette in lime green at twice the normal scale.
        /// </summary>
        public override void DrawMinimapIcon(GameTime gameTime, SpriteBatch spriteBatch) {
            spriteBatch.Draw(
                spriteSheet.Texture,
                fixture.Body.Position,
                spriteSheet.SourceRectangle(silhouetteSpriteIndexName),
                Color.LimeGreen,
                fixture.Body.Rotation,
                textureOrigin,
                scale * new Vector2(2.0f),
                SpriteEffects.None,
                -0.5f
            );
        }
    }

    /// <summary>
    /// A door that unlocks when all registered bosses die.
    /// </summary>
    public class BossDoor : DoorProp {
        protected static string CLOSED_NAME = "Boss Door - Unlocked"; // Name to show when door is not locked.
        protected static string OPEN_NAME = string.Empty; // The door itself is not interactable when it is open.
        protected static string LOCKED_NAME = "Boss Door - Locked"; // Name to show when door is locked.

        /// <summary>
        /// The constructor sets this true through Lock, and only Unlock clears it; while it is
        /// true, Activate does nothing.
        /// </summary>
        protected bool isLocked;

        /// <summary>
        /// The boss ID for this door. Only bosses with this ID will unlock this door when they die.
        /// </summary>
        protected int bossID;

        /// <summary>
        /// The number of bosses registered with this door.
        /// </summary>
        protected int numBossesTotal;

        /// <summary>
        /// The number of registered bosses that have died.
        /// </summary>
        protected int numDeadBosses;
        
        /// <summary>
        /// Whether or not the door is locked. Locked doors are not interactable.
        /// </summary>
        public bool IsLocked {
            get {
                return isLocked;
            }
        }

        /// <summary>
        /// Create a boss door.
        /// </summary>
        /// <param name="position">World position of the door.</param>
        /// <param name="orientation">Orientation of door.</param>
        /// <param name="isOpen">Whether or not the door starts out open.</param>
        /// <param name="bossIndex">The boss number associated with the door. Only bosses of that ID's death will lead to the door unlocking.</param>
        public BossDoor(Vector2 position, DoorProp.OrientationEnum orientation, bool isOpen, int bossIndex) : base(position, orientation, isOpen) {
            // Lock then applies the same red tint and replaces the name that SetState gave in the
            // base constructor, so every new boss door starts locked, even one created open.
            Tint = Color.Red;
            bossID = bossIndex;
            Lock();
        }

        /// <summary>
        /// Locks the door and prevents it from opening.
        /// </summary>
        public void Lock() {
            // Locking leaves the open state and collision untouched, so a door that is open when
            // locked stays passable.
            this.isLocked = true;
            this.Tint = Color.Red;
            this.Name = LOCKED_NAME;
        }

        /// <summary>
        /// Unlocks the door. Door must be opened manually.
        /// </summary>
        public void Unlock() {
            // SetState(false) closes the door if it is open, restores collision and swaps the
            // locked name for the closed one; the player must then activate the door to open it.
            this.isLocked = false;
            this.Tint = Color.Green;
            SetState(false);
            this.Name = CLOSED_NAME;
        }

        /// <summary>
        /// Opens or closes the door (depending on its current state).
        /// </summary>
        /// <param name="player"></param>
        public override void Activate(Player player) {
            // Boss Doors cannot be opened manually when locked - can only be unlocked programmatically from gameplay behavior.
            if (!this.isLocked) {
                base.Activate(player);
                this.Name = isOpen ? OPEN_NAME : CLOSED_NAME;
            }
        }

        /// <summary>
        /// Unlike the base icon, this one adds renderOffset, draws at ENTITY_DEPTH and shows red
        /// while locked and green once unlocked.
        /// </summary>
        public override void DrawMinimapIcon(GameTime gameTime, SpriteBatch spriteBatch) {
            spriteBatch.Draw(
                spriteSheet.Texture,
                fixture.Body.Position + renderOffset,
                spriteSheet.SourceRectangle(silhouetteSpriteIndexName),
                isLocked ? Color.Red : Color.Green,
                fixture.Body.Rotation,
                textureOrigin,
                scale * new Vector2(2.0f),
                SpriteEffects.None,
                ENTITY_DEPTH
            );
        }

        /// <summary>
        /// Called by bosses when they spawn - upates the total number of registered bosses and registers this door to hear about their death.
        /// </summary>
        /// <param name="boss">The boss object reporting its spawn.</param>
        internal void ReportBossSpawn(ZomLib.Monsters.Monster boss) {
            // A boss with a different ID changes nothing, so each door counts and listens only to
            // its own bosses.
            if (boss.BossID == bossID) {
                numBossesTotal++;
                boss.OnDeath += HandleBossDeath;
            }
        }

        /// <summary>
        /// Handles the death of a boss object that spawned in the scene.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleBossDeath(object sender, EventArgs e) {
            // The type and ID are checked again because this public handler can be attached to any
            // event. The door unlocks the moment deaths equal the bosses registered so far: with
            // two registered, the first death gives 1 of 2 and the second gives 2 of 2 and
            // unlocks; a later death pushes the count past the total and does not unlock again.
            if (sender is ZomLib.Monsters.Monster && ((ZomLib.Monsters.Monster)sender).BossID == bossID) {
                numDeadBosses++;

                if (numDeadBosses == numBossesTotal) {
                    Unlock();
                }
            }
        }
    }
}
