/*
 * Owns every visual effect in the scene and gives game code one place to spawn them, while the
 * host loop calls Update and the various Draw methods. LoadContent must run first, since it builds
 * every system these methods use. The spawn methods mostly forward to one of nine particle
 * systems, scaling the given direction by a fixed speed. Splats, corpses and decals all go to one
 * splat system, which keeps static wall and floor decals apart so each set can be drawn in its own
 * pass. Camera shake, strobe and fade, popups and the low-health warning each sit in their own
 * object and are reached only through these forwarders.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tweaker;
using Particles;
using Core;
using ZomDataTypes;

namespace ZomLib.Effects
{
    public class EffectsManager
    {
        [TweakFloat(0.1f, 30.0f)]
        static float BLOOD_SPEED = 7f;
        /// <summary>
        /// Debris flies at this multiple of the given direction, and the smoke released with it at
        /// half of it.
        /// </summary>
        static float DEBRIS_SPEED = 6f;
        static float MIN_SPLAT_SIZE = 0.5f;
        static float MAX_SPLAT_SIZE = 1.75f;

        /// <summary>
        /// Holds the nine particle systems in creation order, so Update and DrawParticles can walk
        /// them all in one loop; systems kept outside this list would never update or draw.
        /// </summary>
        protected List<ParticleSystem> particleSystems;
        protected ParticleSystem explosionSystem;
        protected ParticleSystem bloodSystem;
        protected ParticleSystem debrisSystem;
        protected ParticleSystem smokeSystem;
        protected ParticleSystem vomitSystem;
        protected ParticleSystem laserSystem;
        protected ParticleSystem levelUpSystem;
        protected ParticleSystem championSystem;
        protected ParticleSystem gibSystem;
        /// <summary>
        /// Despite its name, this system also stores corpses and both static decal sets, not just
        /// blood splats.
        /// </summary>
        protected SplatSystem bloodSplatSystem;
        protected PopupSystem popupSystem;
        protected CameraShake cameraShake;
        protected ScreenStrobe screenStrobe;
        protected HealthWarning healthWarning;
        /// <summary>
        /// Does nothing; every field stays null until LoadContent runs.
        /// </summary>
        public EffectsManager()
        {
        }
        
        /// <summary>
        /// Needs a current scene in SceneManager, because its sprite sheet is handed to every
        /// particle system.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            particleSystems = new List<ParticleSystem>();

            explosionSystem = new ParticleSystem("ExplosionSettings");
            particleSystems.Add(explosionSystem);

            bloodSystem = new ParticleSystem("BloodSettings", 100);
            particleSystems.Add(bloodSystem);

            debrisSystem = new ParticleSystem("DebrisSettings");
            particleSystems.Add(debrisSystem);

            smokeSystem = new ParticleSystem("ExplosionSmokeSettings");
            particleSystems.Add(smokeSystem);

            vomitSystem = new ParticleSystem("VomitSettings");
            particleSystems.Add(vomitSystem);

            laserSystem = new ParticleSystem("LaserSettings");
            particleSystems.Add(laserSystem);

            levelUpSystem = new ParticleSystem("ShowerSettings");
            particleSystems.Add(levelUpSystem);

            championSystem = new ParticleSystem("ChampionSettings", 150);
            particleSystems.Add(championSystem);

            gibSystem = new ParticleSystem("GibSettings", 150);
            particleSystems.Add(gibSystem);


            // Runs only after all nine systems are in the list, so each one gets its content
            // loaded.
            foreach (ParticleSystem p in particleSystems)
                p.LoadContent(content, Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet);

            bloodSplatSystem = new SplatSystem();
            bloodSplatSystem.LoadContent(content);

            popupSystem = new PopupSystem();
            popupSystem.LoadContent(content);

            cameraShake = new CameraShake();
            screenStrobe = new ScreenStrobe();

            healthWarning = new HealthWarning();
            healthWarning.LoadContent(content);
        }

        public void FadeToColor(Color color, float time)
        {
            screenStrobe.FadeToColor(color, time);
        }

        public void StartScreenStrobe(Color color, float pulseRate)
        {
            screenStrobe.StartStrobe(color, pulseRate);
        }

        public void StopScreenStrobe()
        {
            screenStrobe.StopStrobe();
        }

        public void AddCameraShake(float intensity, float duration)
        {
            cameraShake.AddCameraShake(intensity, duration);
        }

        public void AddXPPopup(Vector2 position, int val)
        {
            // Negative values fail this test too, so only positive XP produces a popup.
            if (val > 0)//don't bother showing zero xp
                popupSystem.AddXPPopup(position, val);
        }

        internal void AddLevelUpPopup(Vector2 position)
        {
            popupSystem.AddLevelUpPopup(position);
        }

        public void AddExplosion(Vector2 position, Vector2 baseVelocity, float scaleModifier)
        {
            explosionSystem.AddParticles(position, baseVelocity, scaleModifier, Color.White);                
        }

        public void AddChampionParticles(Vector2 position, Vector2 direction, Color tint, float quantity)
        {
            // Makes one AddParticles call per unit of quantity, so zero or a negative quantity
            // adds nothing.
            for (int i = 0; i < quantity; i++)
                championSystem.AddParticles(position, direction, 1f, tint);
        }

        public void AddGibs(Vector2 position, Vector2 direction)
        {
            gibSystem.AddParticles(position, direction);
        }

        public void AddBlood(Vector2 position, Vector2 direction, Color tint)
        {
            // The direction is scaled by BLOOD_SPEED, so a unit direction (1,0) gives an initial
            // velocity of (7,0).
            bloodSystem.AddParticles(position, direction * BLOOD_SPEED, 1f, tint);
        }

        public void AddSmallBlood(Vector2 position, Vector2 direction, Color tint)
        {
            // Same blood system at half speed and half scale: direction (1,0) gives velocity
            // (3.5,0) at scale 0.5.
            bloodSystem.AddParticles(position, direction * BLOOD_SPEED / 2f, 0.5f, tint);
        }

        public void AddVomitSplatter(Vector2 position, float scale)
        {
            vomitSystem.AddParticles(position, Vector2.Zero, scale, Color.White);
        }

        public void AddLaserExplosion(Vector2 position, float scale, Color color)
        {
            laserSystem.AddParticles(position, Vector2.Zero, scale, color);
        }

        public void AddLevelUpShower(Vector2 position)
        {
            levelUpSystem.AddParticles(position, Vector2.Zero);
        }

        public void AddDecal(Vector2 position, float scale, string textureName, Color tint)
        {
            // Uses the scene's main sprite sheet, while AddCorpse differs only by taking the
            // monster sprite sheet.
            bloodSplatSystem.AddDecal(position, scale, textureName, tint, Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet);
        }

        public void AddCorpse(Vector2 position, float scale, string textureName, Color tint)
        {
            bloodSplatSystem.AddDecal(position, scale, textureName, tint, Singleton<SceneManager>.Instance.CurrentScene.AssetManager.MonsterSpriteSheet);
        }

        /// <summary>
        /// Lets the caller pick the sprite sheet the texture name is looked up in.
        /// </summary>
        public void AddDecal(Vector2 position, float scale, string textureName, Color tint, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            bloodSplatSystem.AddDecal(position, scale, textureName, tint, spriteSheet);
        }

        /// <summary>
        /// ValidOnFloor picks the floor or wall set, which are drawn by separate passes; both use a
        /// fixed scale of 6 and a white tint.
        /// </summary>
        public void AddStaticDecal(StaticDecalDefinition definition, Vector2 position)
        {
            if (definition.ValidOnFloor)
                bloodSplatSystem.AddStaticFloorDecal(position, 6.0f, definition.TextureName, Color.White, Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet);
            else
                bloodSplatSystem.AddStaticWallDecal(position, 6.0f, definition.TextureName, Color.White, Singleton<SceneManager>.Instance.CurrentScene.AssetManager.SpriteSheet);
        }

        /// <summary>
        /// Places one splat at a random offset near the given position, using the scene's shared
        /// random source.
        /// </summary>
        public void AddBloodSplat(Vector2 position, float sourceRadius, Color color)
        {
            var rand = Singleton<SceneManager>.Instance.CurrentScene.Rand;
            var splatSize = MIN_SPLAT_SIZE + ((float)rand.NextDouble() * (MAX_SPLAT_SIZE - MIN_SPLAT_SIZE));
            // Each offset component starts in the range 0 up to half of sourceRadius; with
            // sourceRadius 4 and draws 0.5 and 0.25 the offset is (1, 0.5).
            var splatPos = new Vector2((float)rand.NextDouble(), (float)rand.NextDouble()) * (sourceRadius / 2f);
            // Flipping each sign on its own coin toss spreads splats over all four quadrants, so
            // the example offset may become (-1, 0.5), (1, -0.5) or (-1, -0.5).
            if (rand.NextDouble() > .5)
                splatPos = new Vector2(-splatPos.X, splatPos.Y);
            if (rand.NextDouble() > .5)
                splatPos = new Vector2(splatPos.X, -splatPos.Y);

            bloodSplatSystem.AddSplat(position + splatPos, splatSize, color);
        }

        public void AddDebris(Vector2 position, Vector2 direction)
        {
            // One call adds both debris at full debris speed and smoke at half of it, so direction
            // (1,0) gives velocities (6,0) and (3,0).
            debrisSystem.AddParticles(position, direction * DEBRIS_SPEED);
            smokeSystem.AddParticles(position, direction * DEBRIS_SPEED/2f);
        }

        public void AddSmoke(Vector2 position, Vector2 direction)
        {
            // Forwards with scale 1 and a white tint, so this matches the smoke that AddDebris
            // releases.
            AddSmoke(position, direction, 1, Color.White);
        }

        public void AddSmoke(Vector2 position, Vector2 direction, float scale, Color tint)
        {
            smokeSystem.AddParticles(position, direction * DEBRIS_SPEED / 2f, scale, tint);
        }

        public void Update(GameTime gameTime)
        {
            // Steps every particle system in the list; the splats, camera shake and health warning
            // are stepped after it.
            foreach (ParticleSystem p in particleSystems)
                p.Update(gameTime);

            bloodSplatSystem.Update(gameTime);
            cameraShake.Update(gameTime);
            healthWarning.Update(gameTime);
        }

        public Vector2 GetCameraShake()
        {
            return cameraShake.GetOffset();
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
        }

        public void DrawSplats(GameTime gameTime, SpriteBatch spriteBatch)
        {
            bloodSplatSystem.Draw(gameTime, spriteBatch);
        }

        public void DrawStaticWallDecals(GameTime gameTime, SpriteBatch spriteBatch)
        {
            bloodSplatSystem.DrawStaticWallDecals(gameTime, spriteBatch);
        }

        public void DrawStaticFloorDecals(GameTime gameTime, SpriteBatch spriteBatch)
        {
            bloodSplatSystem.DrawStaticFloorDecals(gameTime, spriteBatch);
        }

        public void DrawParticles(GameTime gameTime, SpriteBatch spriteBatch, DepthStencilState depthState, Effect effect)
        {
            // The same depth state and effect go to every system, which are drawn in the order
            // they were added, from explosions through to gibs.
            foreach (ParticleSystem p in particleSystems)
                p.Draw(gameTime, spriteBatch, depthState, effect);
        }

        public void DrawPopups(GameTime gameTime, SpriteBatch spriteBatch)
        {
            popupSystem.Draw(gameTime, spriteBatch);
        }

        public void DrawScreenEffects(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draws the strobe or fade set up by FadeToColor and StartScreenStrobe.
            screenStrobe.Draw(gameTime, spriteBatch);
        }

        internal void Reset()
        {

        }

        internal void DrawHealthWarning(SpriteBatch spriteBatch)
        {
            healthWarning.Draw(spriteBatch);
        }
    }
}
