/*
 * Runs a pooled 2D particle emitter whose look and motion come from a ParticleSystemSettings
 * asset. The constructor preallocates every Particle and queues it as free. LoadContent must then
 * run to load the settings, set the sprite origin, build the blend state and rescale the size
 * range. AddParticles takes particles off the free queue and initialises them around a point.
 * Update advances the active ones and returns each to the queue on the frame it expires, and Draw
 * renders them with a fade and growth based on lifetime. The pool never grows, so a burst larger
 * than the free count is cut short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Core;
using ZomLib;
using ZomDataTypes;

namespace Particles {
	public class ParticleSystem {
		
		public const int AlphaBlendDrawOrder = 100;
		public const int AdditiveDrawOrder = 200;
		
		private SpriteBatch spriteBatch;
		private SpriteSheet spriteSheet;
		private List<string> spriteSheetIndexNames;
        private Vector2 origin;

		private List<Particle> particles;
		/// <summary>
		/// Holds exactly the particles not in use; each of them is also in particles, the list that
		/// Update and Draw walk.
		/// </summary>
		private Queue<Particle> freeParticles;

		public static string SettingsDirectory = @"data\particle\";
		public static string TextureDirectory = @"texture\particle\";

		public ParticleSystemSettings settings;
		private string settingsAssetName;
		
		private BlendState blendState;

		public int FreeParticleCount { get { return freeParticles.Count; } }

		public ParticleSystem(string settingsAssetName) : this(settingsAssetName, 50) {			
		}

		/// <summary>
		/// The pool size is fixed here: nothing else adds to particles, so this count caps how many
		/// can be alive at once.
		/// </summary>
		public ParticleSystem(string settingsAssetName, int initialParticleCount) {
			this.settingsAssetName = settingsAssetName;

			particles = new List<Particle>(initialParticleCount);
			freeParticles = new Queue<Particle>(initialParticleCount);

			for(int i = 0;i < initialParticleCount;i++) {
				particles.Add(new Particle());
				freeParticles.Enqueue(particles[i]);
			}
		}

		public void LoadContent(ContentManager content, SpriteSheet spriteSheet) {
			settings = content.Load<ParticleSystemSettings>(SettingsDirectory + settingsAssetName);
			
			spriteSheetIndexNames = settings.TextureFilenames;
			this.spriteSheet = spriteSheet;

            Rectangle sourceRect = spriteSheet.SourceRectangle(spriteSheetIndexNames[0]);
            // Every particle rotates and scales around the centre of the first listed sprite, even
            // when a different sprite is picked for it later.
            origin.X = sourceRect.Width / 2;
            origin.Y = sourceRect.Height / 2;
			
			spriteBatch = new SpriteBatch(Singleton<RenderManager>.Instance.GraphicsDevice);

			//Create Blend State
			blendState = new BlendState();
			// Colour and alpha use the same source and destination factors from the settings.
			blendState.AlphaSourceBlend = settings.SourceBlend;
			blendState.ColorSourceBlend = blendState.AlphaSourceBlend;
            blendState.AlphaDestinationBlend = settings.DestinationBlend;
			blendState.ColorDestinationBlend = blendState.AlphaDestinationBlend;

            // Convert pixel measurements to normalized values.
            settings.MinSize = (float)settings.MinSize / sourceRect.Width;
            settings.MaxSize = (float)settings.MaxSize / sourceRect.Width;
		}

		private Vector2 PickRandomDirection() {
			float randAngle = ParticleHelpers.RandomBetween(settings.MinDirectionAngle, settings.MaxDirectionAngle);
			randAngle = MathHelper.ToRadians(randAngle);

			return new Vector2((float)Math.Cos(randAngle), (float)Math.Sin(randAngle));
		}

		public void AddParticles(Vector2 where, Vector2 velocity) {
			AddParticles(where, velocity, 1.0f, Color.White);
		}

		public void AddParticles(Vector2 where, Vector2 velocity, float scaleModifier, Color tint) {
			// One start angle is drawn for the whole burst, and the even-spread branch below
			// offsets every particle from it.
			int numParticles = ParticleHelpers.Random.Next(settings.MinNumParticles, settings.MaxNumParticles);
			float angle = ParticleHelpers.RandomBetween(settings.MinDirectionAngle, settings.MaxDirectionAngle);

			for(int i = 0;i < numParticles;i++) {
				// When the free queue runs dry, the rest of the burst is dropped instead of
				// growing the pool.
				if(freeParticles.Count == 0) {
					return;
				}

				Particle p = freeParticles.Dequeue();

				Vector2 direction;
				float angleRad = 0.0f;

				if(settings.EqualDirectionAngle) {
					// Spreads the burst evenly across the angle range from the shared start: a 0
					// to 360 range, 4 particles and a start of 30 give 30, 120, 210 and 300
					// degrees. Each particle's rotation then matches its direction.
					float increment = i * ((1.0f * (settings.MaxDirectionAngle - settings.MinDirectionAngle) / numParticles));
					float increment_angle = angle + increment;

					increment_angle = MathHelper.ToRadians(increment_angle);
                    direction = new Vector2((float)Math.Cos(increment_angle), (float)Math.Sin(increment_angle));

					angleRad = increment_angle;
				} else {
					// Otherwise each particle gets its own random direction and an unrelated
					// random rotation between 0 and 2 pi.
					direction = PickRandomDirection();
					angleRad = ParticleHelpers.RandomBetween(0.0f, MathHelper.TwoPi);
				}

                

				InitializeParticle(p, where, direction, velocity, scaleModifier, angleRad, tint);
			}
		}


		private void InitializeParticle(Particle p, Vector2 where, Vector2 direction, Vector2 velocity) {
			InitializeParticle(p, where, direction, velocity, 1.0f, 0.0f, Color.White);
		}

		private void InitializeParticle(Particle p, Vector2 where, Vector2 direction, Vector2 velocity, float scaleModifier, float rotation, Color tint) {
			// The emitter's velocity is scaled by EmitterVelocitySensitivity before the particle's
			// own random speed along its direction is added.
			velocity *= settings.EmitterVelocitySensitivity;

			float speed = ParticleHelpers.RandomBetween(settings.MinInitialSpeed, settings.MaxInitialSpeed);
			velocity += direction * speed;

			float lifetime = ParticleHelpers.RandomBetween(settings.MinLifetime, settings.MaxLifetime);
			float scale = ParticleHelpers.RandomBetween(settings.MinSize, settings.MaxSize) * scaleModifier;

			float rotationSpeed = ParticleHelpers.RandomBetween(settings.MinRotationSpeed, settings.MaxRotationSpeed);
			rotationSpeed = MathHelper.ToRadians(rotationSpeed);

			Vector2 acceleration = Vector2.Zero;

			switch(settings.AccelerationMode) {
				case AccelerationMode.Scalar:
					float accelerationScale = ParticleHelpers.RandomBetween(settings.MinAccelerationScale, settings.MaxAccelerationScale);
					acceleration = direction * accelerationScale;
					break;
				case AccelerationMode.EndVelocity:
					// Chosen so that velocity plus acceleration times lifetime equals velocity
					// times EndVelocity: with EndVelocity 0.5 and lifetime 2, a velocity of 10
					// gets acceleration -2.5 and reaches 5 after 2 seconds.
					acceleration = velocity * (settings.EndVelocity - 1.0f) / lifetime;
					break;
				case AccelerationMode.Vector:
					acceleration = new Vector2(
						ParticleHelpers.RandomBetween(settings.MinAccelerationVector.X, settings.MaxAccelerationVector.X),
						ParticleHelpers.RandomBetween(settings.MinAccelerationVector.Y, settings.MaxAccelerationVector.Y));
					break;
			}

			// Gravity is a constant pull added once to the particle's acceleration.
			acceleration += settings.Gravity;

			// The sprite is picked per particle from all listed names, while the draw origin came
			// from the first one only.
			int randomTextureElement = ParticleHelpers.Random.Next(0, spriteSheetIndexNames.Count);
			p.Initialize(where, velocity, acceleration, lifetime, scale, rotationSpeed, rotation, tint, settings.FadeInFadeOut, spriteSheet.SourceRectangle(spriteSheetIndexNames[randomTextureElement]));
		}

		public void Update(GameTime gameTime) {
			float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
			foreach(Particle particle in particles) {
				if(particle.active) {
					particle.Update(dt);

					// A particle is queued as free only on the frame it turns inactive, so it is
					// never queued twice.
					if(!particle.active) {
						freeParticles.Enqueue(particle);
					}
				}
			}
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch, DepthStencilState depthState, Effect effect) {

			SpriteBatch spriteBatchToUse = spriteBatch;
			// This overload applies the blend state built from the settings, together with the
			// caller's depth state and effect.
			spriteBatchToUse.Begin(SpriteSortMode.Deferred, blendState, null, depthState, null, effect);

			DrawParticles(spriteBatchToUse);
			spriteBatchToUse.End();
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch) {
			SpriteBatch spriteBatchToUse = spriteBatch;
			// This overload uses the SpriteBatch defaults, so the blend state from the settings is
			// not applied.
			spriteBatchToUse.Begin();

			DrawParticles(spriteBatchToUse);
			spriteBatchToUse.End();
		}

        public void DrawParticles(SpriteBatch spriteToUse) {
			foreach(Particle particle in particles) {
                if (particle.active) {
                    // lifetimeRatio runs from 0 at spawn toward 1 at expiry, and it drives both
                    // the fade and the growth.
                    float lifetimeRatio = particle.TimeSinceStart / particle.Lifetime;

                    // fade 
                    float alpha = 1.0f;
                    if (particle.FadeInFadeOut) {
                        // 4* is x*(1-x) ranges from 0.0f-1.0f then back to 0.0f (so 50% of the time its visible)
                        alpha = 4 * lifetimeRatio * (1 - lifetimeRatio);
                    } else {
                        // fase out 
                        alpha = 1.0f - lifetimeRatio;
                    }

                    // Multiplying the colour by alpha scales all four channels, RGB as well as A.
                    Color tint = (particle.tint * alpha);

                    // Grow
                    // we use 75% - 100% of Scale
                    float scale = particle.Scale * (0.75f + 0.25f * lifetimeRatio);

                    spriteToUse.Draw(spriteSheet.Texture, particle.Position, particle.SpriteRect, tint, particle.Rotation, origin, scale, SpriteEffects.None, 0);
                }
			}
		}
	}
}
